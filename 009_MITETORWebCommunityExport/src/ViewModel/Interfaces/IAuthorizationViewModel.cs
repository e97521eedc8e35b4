using System.Windows.Input;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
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
