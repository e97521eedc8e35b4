using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.DragDrop;
using Ellemex.Recode.ViewModels;

namespace Ellemex.Recode.Views.ViewHelper
{
    /// <summary>
    /// Used as a markup extension so XAML can create the handler inline; ProvideValue hands back
    /// this same instance.
    /// </summary>
    public class JobListDropHandler : MarkupExtension, IItemsControlDropHandler
    {
        public JobListDropHandler()
        {
        }

        public DataTemplate DataTemplate
        {
            get;
            set;
        }

        public DragDropEffects OnQueryDragDropEffects(IDataObject data)
        {
            // Only file lists from the shell are accepted; any other payload, or null, gets no
            // drop effect.
            if (data == null || !data.GetDataPresent(DataFormats.FileDrop))
            {
                return DragDropEffects.None;
            }
            else
            {
                return DragDropEffects.Copy;
            }
        }

        public void OnDrop(IDataObject data, int insertionIndex)
        {
            // The second argument allows format conversion; anything that is not a string array
            // gives null and the drop is ignored.
            var fileNames = data.GetData(DataFormats.FileDrop, true) as string[];
            if (fileNames != null)
            {
                // Files go to whichever job list view is current, not to the control that got the
                // drop; nothing is imported if that view is not a job list.
                JobListVMBase jobList = Locator.Instance.MasterVM.CurrentViewModel as JobListVMBase;
                if (jobList != null)
                {
                    jobList.StartImport(fileNames, insertionIndex);
                }
            }
        }

        /// <summary>
        /// When implemented in a derived class, returns an object that is provided as the
        /// value of the target property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider">A service provider helper that can provide services
        /// for the markup extension.</param>
        /// <returns>
        /// The object value to set on the property where the extension is applied.
        ///
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
