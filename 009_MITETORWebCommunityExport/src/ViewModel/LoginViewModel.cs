/*
 * Backs the credential sign-in screen for communities that take a user name and password.
 * LoginCommand runs DoLogin, which packs Username and Password into a dictionary and passes it to
 * the authentication manager's StartAuthentication on a thread-pool thread. Back on the UI thread,
 * it either runs the command given as its parameter with the community id or shows the sign-in
 * failure message. The sign-up and what-is commands open the community's account-creation and home
 * pages in the default browser.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using MITETOR.StringResources;
using MITETOR.Utils.Client.Abstract;
using MITETOR.Utils.Client.Tools;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;

namespace MITETOR.WebCommunity.Export.ViewModel
{
    public class LoginViewModel : ViewModelBase, ILoginViewModel
    {

        #region Private properties
        private ICommunity Community { get; set; }
        #endregion

        #region Constructors
        public LoginViewModel(ICommunity community)
        {
            Community = community;
        }
        #endregion 
        #region Public properties
        public string CredentialTypeLabel
        {
            // Shows the credential type's string form followed by a colon.
            get { return string.Format("{0}:", Community.CredentialType); }
        }
        
        public string CommunityName
        {
            get { return Community.FriendlyName; }
        }

        /// <summary>
        /// Username and Password raise no change notification; they are read only when DoLogin
        /// runs.
        /// </summary>
        public string Username
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public string Benefits
        {
            // Turns stored backslash-n and backslash-t escapes into real line breaks and tabs.
            get { return Community.Benefits.Replace("\\n", "\n").Replace("\\t", "\t"); }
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
                if (_cursor == value)
                    return;
                _cursor = value;

                OnPropertyChanged("Cursor");
            }
        }

        private ICommand _loginCommand;

        public ICommand LoginCommand
        {
            get
            {
                // Created on first read and reused afterwards, so every binding gets the same
                // command instance.
                if (_loginCommand == null)
                {
                    _loginCommand = new RelayCommand(DoLogin);
                }
                return _loginCommand;
            }
        }

        private ICommand _signupCommand;

        public ICommand SignupCommand
        {
            get
            {
                if(_signupCommand == null)
                {
                    _signupCommand = new RelayCommand(param =>
                                                          {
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
                if(_whatisCommand == null)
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
        /// didLoginCommand must be an ICommand. It is executed with the community id after sign-in succeeds.
        /// </summary>
        private void DoLogin(object didLoginCommand)
        {
            // The values are captured before the work is queued, so edits to the fields while
            // sign-in runs do not change what is sent. The keys username and password are the
            // names the authentication manager receives.
            var data = new Dictionary<string, string>()
            {
                {"username", Username},
                {"password", Password}
            };

            // Set on the UI thread before queuing; each of the three outcomes below dispatches a
            // reset to Arrow.
            Cursor = Cursors.Wait;

            ThreadPool.QueueUserWorkItem(x =>
            {
                try
                {
                    // Any exception from StartAuthentication skips the success dispatch and goes
                    // to one of the handlers below.
                    Community.AuthenticationManager.StartAuthentication(data);
                    MainThread.BeginInvoke(DispatcherPriority.Normal, new Action(()=>
                                                                              {
                                                                                  Cursor = Cursors.Arrow;
                                                                                  //lets close the login window
                                                                                  (didLoginCommand as ICommand).Execute(Community.Id);
                                                                              }));
                }
                catch (ApplicationException )
                {
                    MainThread.BeginInvoke(DispatcherPriority.Normal, new Action(()=> 
                                                                              {
                                                                                  Cursor = Cursors.Arrow;
                                                                                  // chci zobrazit chybové hlášení
                                                                                  HandleError(Strings.IDS_AUTHENTICATION_LOGOIN_FAILED, null,true);
                                                                              }));
                    
                }
                catch (Exception exp)
                {
                    // Unexpected exceptions show the same sign-in failure text as
                    // ApplicationException; the only difference is that the exception is passed to
                    // HandleError.
                    MainThread.BeginInvoke(DispatcherPriority.Normal, new Action(()=>
                    {
                        Cursor = Cursors.Arrow;
                        // chci zobrazit chybové hlášení
                        HandleError(Strings.IDS_AUTHENTICATION_LOGOIN_FAILED, exp,true);
                    }));
                }
            });
        }
        #endregion

    }
}
