/*
 * A node in a selection tree: parent, children and related items, the selection type used when
 * parent, self or child is selected, and a settable current SelectionType.
 */
using System.Collections.Generic;

namespace SelleVan.EditingUI
{
    public interface ISelectable
    {
        ISelectable SelectableParent { get; }

        IEnumerable<ISelectable> SelectableChildren { get; }

        IEnumerable<ISelectable> SelectableRelateds { get; }

        SelectionType TypeAsParentSelected { get; }

        SelectionType TypeAsThisSelected { get; }

        SelectionType TypeAsChildSelected { get; }

        SelectionType SelectionType { get; set; }
    }
}
