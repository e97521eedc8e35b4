using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// UI helper class which is a tool window with additional navigation capabilities.
    /// </summary>
    public class NavigationToolWindow : ToolWindow
    {
        const string ARROW_STRING = " > ";
        /// <summary>
        /// When true, closing this window rolls back and closes the whole chain; CloseSelf clears
        /// it for a one-step close.
        /// </summary>
        protected bool closeAll = true;

        /// <summary>
        /// A list of NavigationToolWindow used to track the show navigation order for NavigationToolWindow.
        /// </summary>
        public List<Window> DlgList
        {
            get; set;
        }
        /// <summary>
        /// Used to ajust the window at correct place before ShowDialog.
        /// If many windows are shown by navigation, they are shown at the same location.
        /// Also don't want to show previouse dialog, make the dlgList[count - 1] opacity = 0.
        /// 
        /// </summary>
        public virtual void PrepareShow()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // A child opens exactly over its parent and hides the parent by setting Opacity to 0
            // rather than hiding it, so the parent keeps its position and dialog state.
            if(DlgList.Count > 0)
            {
                var prevDlg = DlgList[DlgList.Count - 1];
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                this.Left = prevDlg.Left;
                this.Top = prevDlg.Top;
                prevDlg.Opacity = 0;
            }
        }
        /// <summary>
        /// get the full title, it can be override in derived classes.
        /// </summary>
        /// <returns></returns>
        public virtual string GetCombineTitle()
        {
            string fullTitle = null;
            // Valid only once this window is last in DlgList; the title shows one level of the
            // path, for example "Font > Shadow".
            if(DlgList.Count > 0 && DlgList[DlgList.Count - 1] == this)
            {
                if(DlgList.Count > 1)
                {
                    fullTitle = DlgList[DlgList.Count - 2].Title + ARROW_STRING + this.Title;
                }
                else
                {
                    fullTitle = this.Title;
                }
            }
            else
            {
                throw new InvalidOperationException("Please assign the DlgList, and keep this window in the Dlglist!");
            }
            return fullTitle;
        }
        /// <summary>
        /// Close self and set the parent window's opacity to 1.
        /// </summary>
        public virtual void GoBack()
        {
            // We must store the location of parent window before closing self,
            // If we assgin Left and Top after closing self, the parent dialog maybe flick(desktop maybe captures the window when move the window).
            bool resume = CanGoBack();
            double currLeft = this.Left;
            double currTop = this.Top;
            CloseSelf();
           // The window count and position are captured before closing, because OnClosed removes
           // this window from DlgList.
           if(resume)
            {
                var prevDlg = DlgList[DlgList.Count - 1];
                // After the removal, the last entry is the parent, which is shown again at the
                // child's position, so a moved child moves its parent too.
                DlgList[DlgList.Count - 1].Opacity = 1;
                prevDlg.WindowStartupLocation = WindowStartupLocation.Manual;
                prevDlg.Left = currLeft;
                prevDlg.Top = currTop;
            }
        }
        /// <summary>
        /// Determine whether is the first window.
        /// </summary>
        /// <returns></returns>
        public bool IsFirstWindow()
        {
            return (DlgList.Count == 1 && DlgList[0] == this);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // A close from the window's own button or by the system rolls back every dialog in the
            // chain and closes the rest, newest first.
            if (closeAll)
            {
                // Restore the windows' data.
                foreach (Window w in DlgList)
                {
                    (w as NavigationToolWindow).RestoreData();
                }
                // close all navigation child windows.
                Window[] dlgs = DlgList.ToArray();
                DlgList.Clear();
                for (int i = dlgs.Length - 1; i >= 0; i--)
                {
                    // This window is skipped because it is already closing.
                    if (dlgs[i] != this)
                    {
                        dlgs[i].Close();
                    }
                }
                // clear all windows in the navigation window list
                DlgList.Clear();
            }
            else
            {
                // A one-step close assumes this window is the last entry.
                DlgList.RemoveAt(DlgList.Count - 1);
            }
        }

        public virtual void RestoreData()
        {
        }

        /// <summary>
        /// This is true only when this window is the newest and has a parent.
        /// </summary>
        private bool CanGoBack()
        {
            return (DlgList.Count > 1 && DlgList[DlgList.Count - 1] == this);
        }

        private void CloseSelf()
        {
            closeAll = false;
            this.Close();
            closeAll = true;
        }
    }

    public class OverGrid : Grid
    {
        public static readonly DependencyProperty OverCommandProperty =
            DependencyProperty.Register("OverCommand", typeof(System.Windows.Input.ICommand), typeof(OverGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty OverCommandParameterProperty =
            DependencyProperty.Register("OverCommandParameter", typeof(object), typeof(OverGrid), new PropertyMetadata(null));


        static OverGrid()
        {
            //This OverridemetaData call tells the system that this element wants to provide a style that is different than its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OverGrid), new FrameworkPropertyMetadata(typeof(OverGrid)));
        }
        public OverGrid()
        {
            System.ComponentModel.DependencyPropertyDescriptor dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(IsMouseOverProperty, typeof(OverGrid));

            // IsMouseOver is read-only and has no overridable callback, so a value-changed handler
            // on the descriptor is used to detect it.
            this.Loaded += (s, e) => { dpd.RemoveValueChanged(this, new EventHandler(OnIsMouseOverChanged)); dpd.AddValueChanged(this, new EventHandler(OnIsMouseOverChanged)); };
            this.Unloaded += (s, e) => dpd.RemoveValueChanged(this, new EventHandler(OnIsMouseOverChanged));
        }

        void OnIsMouseOverChanged(object sender, EventArgs args)
        {
            // The command runs only on entering the grid, not on leaving it.
            if (this.IsMouseOver && OverCommand != null && OverCommand.CanExecute(OverCommandParameter))
                OverCommand.Execute(OverCommandParameter);
        }
        /// <summary>
        /// The command that is invoked when the mouse moves over this grid.
        /// </summary>
        public System.Windows.Input.ICommand OverCommand
        {
            get { return (System.Windows.Input.ICommand)this.GetValue(OverCommandProperty); }
            set { this.SetValue(OverCommandProperty, value); }
        }

        public object OverCommandParameter
        {
            get
            {
                return this.GetValue(OverCommandParameterProperty);
            }

            set
            {
                this.SetValue(OverCommandParameterProperty, value);
            }
        }
    }
}
