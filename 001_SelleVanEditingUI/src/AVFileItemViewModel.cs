/*
 * Abstract view-model for source items backed by an AVFileItem, whose StreamIndex property reads
 * and writes straight through to that model.
 */
using System.Windows;
using System.Windows.Media.Effects;
using SelleVan.Editing;
using SelleVan.NVResources;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public abstract class AVFileItemViewModel : SourceItemViewModel
    {
        public AVFileItemViewModel(AVFileItem item, TreeViewItemViewModel parent)
            : base(item,parent)
        {
        }

        public int StreamIndex
        {
            get { return (_model as AVFileItem).StreamIndex; }
            set { (_model as AVFileItem).StreamIndex = value; }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
