/*
 * Drives browser-based sign-in to a community from the authorization screen. AuthorizeCommand runs
 * DoAuthorization, which asks the community's authentication manager for an authorization URL on a
 * thread-pool thread, then switches to the UI thread through MainThread to show a modal web view
 * at that URL. When the web view closes, its final address and page title are committed back to
 * the manager. The command passed as the parameter runs only if that commit succeeds. Failures
 * restore the arrow cursor and report through HandleError.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using MITETOR.StringResources;
using MITETOR.Utils.Client.Abstract;
using MITETOR.Utils.Client.Tools;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.View;
using MITETOR.WebCommunity.Core.ViewModel.Interfaces;
using MITETOR.WebCommunity.Export.View.Interfaces;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;

namespace MITETOR.WebCommunity.Export.ViewModel
{
    public class AuthorizationViewModel : ViewModelBase, IAuthorizationViewModel
    {

        #region Private properties
        private ICommunity Community { get; set; }
        private IViewFactory ViewFactory { get; set; }
        private IViewModelFactory ViewModelFactory { get; set; }
        #endregion

        #region Constructors
        public AuthorizationViewModel(ICommunity community, IViewFactory viewFactory, IViewModelFactory viewModelFactory)
        {
            Community = community;
            ViewFactory = viewFactory;
            ViewModelFactory = viewModelFactory;
        }
        #endregion

        #region Public properties
        public string CommunityName
        {
            get { return Community.FriendlyName; }
        }

        private Cursor _cursor;

        public Cursor Cursor
        {
            get
            {
                return _cursor;
            }
            set
            {
                // The equality check skips redundant PropertyChanged notifications when the same
                // cursor is set again, as happens when several paths reset it to Arrow.
                if (_cursor == value)
                    return;
                _cursor = value;

                OnPropertyChanged("Cursor");
            }
        }

        public string Benefits
        {
            // The community text stores line breaks and tabs as two-character escapes, which
            // become real characters here. For example, a stored backslash-n between two words
            // puts them on separate lines.
            get { return Community.Benefits.Replace("\\n", "\n").Replace("\\t", "\t"); }
        }

        private ICommand _authorizeCommand;

        public ICommand AuthorizeCommand
        {
            get
            {
                // The command is created on first read and then reused, so bindings that read the
                // property repeatedly get the same instance.
                if (_authorizeCommand == null)
                {
                    _authorizeCommand = new RelayCommand(DoAuthorization);
                }
                return _authorizeCommand;
            }
        }

        private ICommand _signupCommand;

        public ICommand SignupCommand
        {
            get
            {
                if (_signupCommand == null)
                {
                    _signupCommand = new RelayCommand(param =>
                                                          {
                                                              // Opens the sign-up address through the shell, which
                                                              // hands a URL to the default browser; the command
                                                              // parameter is ignored.
                                                              Process.Start(Community.CreateAccount.ToString());
                                                          });
                }
                return _signupCommand;
            }
        }

        private ICommand _whatisCommand;

        public ICommand WhatIsCommand
        {
            get
            {
                if (_whatisCommand == null)
                {
                    _whatisCommand = new RelayCommand(param =>
                    {
                        Process.Start(Community.HomePage.ToString());
                    });
                }
                return _whatisCommand;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// didLoginCommand must be an ICommand. It is executed with the community id once sign-in has been
        /// committed.
        /// </summary>
        private void DoAuthorization(object didLoginCommand)
        {
            // The wait cursor is set on the calling UI thread before work is queued. Every outcome
            // below resets it to Arrow; on the success path this happens only when the web view
            // closes.
            Cursor = Cursors.Wait;
            
            ThreadPool.QueueUserWorkItem(x =>
                                             {
                                                 try
                                                 {
                                                     string authorizationUri = string.Empty;
                                                     // Passing null starts the flow without credentials.
                                                     // The returned dictionary must carry the
                                                     // authorization address under the key url; a missing
                                                     // key or an empty value counts as failure.
                                                     var result = Community.AuthenticationManager.StartAuthentication(null);
                                                     if (result.ContainsKey("url")) 
                                                         authorizationUri = result["url"];

                                                     if (string.IsNullOrEmpty(authorizationUri))
                                                     {
                                                         AuthenticationFailed();
                                                         return;
                                                     }
                                                
                                                     string title = string.Format(Strings.IDS_AUTHENTICATION_WEBVIEW_TITLE, Community.FriendlyName);
                                                     // Windows must be created on the UI thread, so the
                                                     // web view model and window are built inside this
                                                     // dispatched action. Exceptions raised in it occur
                                                     // later on the UI thread, outside the handlers of
                                                     // this worker-thread try block.
                                                     MainThread.BeginInvoke(DispatcherPriority.Normal, new Action(()=>
                                                         {
                                                             IWebViewModel viewModel = ViewModelFactory.CreateWebViewModel(title, new Uri(authorizationUri),
                                                                                                                         Community.AccessTokenParameterName);
                                                             // The close handler is attached before the window is
                                                             // shown because ShowDialog does not return until the
                                                             // dialog closes.
                                                             viewModel.DoWhenClosed += ()=>
                                                                             {
                                                                                 Cursor = Cursors.Arrow;
                                                                                 Uri webAddress = viewModel.WebAddress;
                                                                                 string webTitle = viewModel.WebTitle;
                                                                                 // The authentication manager checks the address and
                                                                                 // title the browser ended on. Only a true result
                                                                                 // runs the caller's command with the community id.
                                                                                 if (DidUserAuthorizeUs(webAddress.OriginalString, webTitle))
                                                                                 {
                                                                                    (didLoginCommand as ICommand).Execute(Community.Id);
                                                                                 }
                                                                             };
                                                             var window = ViewFactory.CreateWebView(viewModel);
                                                             
                                                             window.ShowDialog();
                                                             
                                                         }));
                                                 }
                                                 catch (ApplicationException)
                                                 {
                                                     // ApplicationException is the expected failure
                                                     // signal. Any other exception is reported on the
                                                     // UI thread.
                                                     AuthenticationFailed();
                                                 }
                                                 catch (Exception exp)
                                                 {
                                                     // Unexpected exceptions show the generic error text
                                                     // with the exception attached and false as the last
                                                     // argument. AuthenticationFailed, by contrast,
                                                     // passes no exception and true.
                                                     MainThread.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                                                         {
                                                             Cursor = Cursors.Arrow;
                                                             HandleError(Strings.IDS_ERROR, exp, false);
                                                         }));
                                                 }
                                             }
                );
        }

        /// <summary>
        /// Can be called from any thread, since the cursor reset and the error message are both
        /// dispatched to the UI thread.
        /// </summary>
        private void AuthenticationFailed()
        {
            MainThread.BeginInvoke(DispatcherPriority.Normal, new Action(()=>
                             {
                                 Cursor = Cursors.Arrow;
                                 HandleError(Strings.IDS_AUTHENTICATION_AUTHOR_FAILED, null,true);
                             }));
        }


        /// <summary>
        /// Returns false, without any message, when CommitAuthentication rejects the result with
        /// ApplicationException. Any other exception is reported through HandleError and then
        /// rethrown to the code that raised the close handler.
        /// </summary>
        private bool DidUserAuthorizeUs(string url, string webTitle)
        {
            try
            {
                Community.AuthenticationManager.CommitAuthentication(url, webTitle);
            }
            catch (ApplicationException)
            {
                return false;
            }
            catch (Exception exp)
            {
                HandleError(Strings.IDS_ERROR, exp, false);
                throw;
            }
            return true;
        }
        #endregion
    }
}
