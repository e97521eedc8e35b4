/*
 * Warning dialog with two delete choices. Both buttons set DialogResult to true and record in
 * IsDeleteClipAll whether all clips were chosen, and the owner reads that flag after the dialog
 * returns.
 */
using System.Windows;
using Ellemex.Framework.UXLibrary.Controls;
using NrvNS = SelleVan.NVResources.Strings;

namespace SelleVan.EditingUI
{
    public partial class EffectDeleteWarningDlg : ToolWindow
    {
        public EffectDeleteWarningDlg(Window owner)
        {
            this.InitializeComponent();
            base.Owner = owner;
        }

        /// <summary>
        /// Meaningful only when DialogResult is true; it stays false if the window is closed any
        /// other way.
        /// </summary>
        public bool IsDeleteClipAll { get; private set; }

        private void DeleteClip_Click(object sender, RoutedEventArgs e)
        {
            this.IsDeleteClipAll = false;
            this.DialogResult = true;
            this.Close();
        }

        private void DeleteAllClips_Click(object sender, RoutedEventArgs e)
        {
            this.IsDeleteClipAll = true;
            this.DialogResult = true;
            this.Close();
        }
    }
}
