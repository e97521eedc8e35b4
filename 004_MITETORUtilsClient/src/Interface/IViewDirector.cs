/*
 * Contract for an object that builds, shows, hides, activates and closes one view, and signals
 * closure through ViewDidClose.
 */
namespace MITETOR.Utils.Client.Interface
{
    using System;
    using System.Windows;

    public interface IViewDirector
    {
        Action ViewDidClose { get; set; }

        void ComposeView(bool showModal, Window owner);

        void CloseView();
        void HideView();
        bool ActivateView();
    }
}
