/*
 * An entry of an options string list: Value is the only member the XML serializer keeps, and the
 * delete button's command raises DeleteSelectedItemEvent with the item as sender, leaving the
 * removal to whoever listens.
 */
using System;
using System.Xml.Serialization;
using Ellemex.Recode.Helper;

namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// A string in an options list whose delete button raises DeleteSelectedItemEvent.
    /// </summary>
    public class StringListItemWithDeleteButton
    {
        private RelayCommand _deleteCommand;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor, since another one exists.
        /// </summary>
        public StringListItemWithDeleteButton()
        {
        }

        public StringListItemWithDeleteButton(string value)
        {
            Value = value;
        }

        public event EventHandler DeleteSelectedItemEvent;

        public string Value { get; set; }

        [XmlIgnore]
        public RelayCommand DeleteCommand
        {
            get
            {
                // Made once on first read and reused; with no predicate, CanExecute is always
                // true.
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(param =>
                {
                    EventHandler handler = DeleteSelectedItemEvent;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }));
            }
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
