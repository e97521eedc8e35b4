using System.Windows.Input;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    /// <summary>
    /// The user name and password sign-in screen of a community.
    /// </summary>
    public interface ILoginViewModel : IViewModel
    {
        string CredentialTypeLabel { get; }
        string CommunityName { get; }
        string Username { get; set; }
        string Password { get; set; }
        string Benefits { get; }
        Cursor Cursor { get; set; }
        ICommand LoginCommand { get; }
        ICommand SignupCommand { get; }
        ICommand WhatIsCommand { get; }
    }
}
