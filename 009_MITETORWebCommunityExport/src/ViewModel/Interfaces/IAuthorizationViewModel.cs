/*
 * Contract for a sign-in view: it exposes a community name, a benefits text and a cursor the view
 * model can set, plus three commands the view binds to.
 */
using System.Windows.Input;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    /// <summary>
    /// The web sign-in screen of a community.
    /// </summary>
    public interface IAuthorizationViewModel : IViewModel
    {
        string CommunityName { get; }
        Cursor Cursor { get; set; }
        string Benefits { get; }
        ICommand AuthorizeCommand { get; }
        ICommand SignupCommand { get; }
        ICommand WhatIsCommand { get; }
    }
}
