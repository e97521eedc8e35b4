/*
 * Contract for disposable view models that notify property changes, report errors, and react to
 * their view loading and closing.
 */
namespace MITETOR.Utils.Client.Interface
{
    using System;
    using System.ComponentModel;

    public interface IViewModel : INotifyPropertyChanged, IDisposable
    {
        Action<string, Exception, bool> HandleError { get; set; }
        Action DoWhenClosed { get; set; }
        void ViewDidLoad();
        void ViewDidClose();
    }
}
