/*
 * Keeps the tags of one file in an observable list and writes each change through to TagManager,
 * so the list and the stored tags move together. The constructor loads the file's current tags and
 * registers a remove command under this instance's hash code. Setting TagInEdit adds a tag, and
 * the registered command removes one. Dispose unregisters the command with the same hash code, so
 * it must run before the instance is dropped.
 */
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using System.Collections.ObjectModel;
using System.Windows;
using System.Collections.Generic;

namespace SelleVan.EditingUI
{
    public class AutoSuggestionViewModel : ViewModeBase
    {
        private ObservableCollection<TagEntry> _taglist = new ObservableCollection<TagEntry>();
        public ObservableCollection<TagEntry> TagList 
		{
			get
			{
				return _taglist;
			}
			set
			{
				_taglist = value;
			}
		}
        
        private TagSuggestionProvider _suggestionProvider = new TagSuggestionProvider();
        public TagSuggestionProvider SuggestionProvider
		{
			get
			{
				return _suggestionProvider;
			}
		}

        private string _targetFilePath;
        private string _tagInEdit;
        public string TagInEdit
        {
            get { return _tagInEdit; }
            // Each assignment is treated as a request to add a tag, so setting the same text again
            // is a no-op only because AddTag rejects duplicates.
            set
            {
                _tagInEdit = value;
                AddTag(_tagInEdit);
            }
        }

        private Visibility _visible = Visibility.Hidden;
        public Visibility Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
            }
        }


        public AutoSuggestionViewModel(string filePath)
        {
            _targetFilePath = filePath;
            InitializeTagList();
        }


        /// <summary>
        /// The duplicate check uses List.Contains, so it is case-sensitive: with "Beach" present,
        /// "beach" is still added. Removal below matches names ignoring case.
        /// </summary>
        private void AddTag(string newTag)
        {
            List<string> tagStrings = new List<string>();
            foreach (TagEntry tag in TagList)
            {
                tagStrings.Add(tag.Name);
            }

            if (tagStrings.Contains(newTag))
            {
                return;
            }

            tagStrings.Add(newTag);
            // Only a new tag reaches the file store, the visible list and the suggestion provider,
            // in that order.
            TagManager.AddTagsToFile(_targetFilePath, new List<string>() { newTag });

            TagEntry tagEntry = new TagEntry(newTag);
            TagList.Add(tagEntry);
            SuggestionProvider.AddSuggestion(newTag);
        }

        /// <summary>
        /// Removes the first entry whose name matches the parameter's name ignoring case, then asks
        /// TagManager to remove the parameter's name from the file even when no entry matched.
        /// </summary>
        private void RemoveTag(object param)
        {
            TagEntry para = (TagEntry)param;
            TagEntry removeObj = null;
            foreach (TagEntry tag in TagList)
            {
                if (string.Compare(tag.Name, para.Name, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    removeObj = tag;
                    break;
                }
            }

            TagList.Remove(removeObj);
            TagManager.RemoveTagsFromFile(_targetFilePath, new List<string>() { para.Name });
        }

        private void InitializeTagList()
        {
            IList<string> tags = TagManager.GetTagsForFile(_targetFilePath);
            // With no tags returned, the list starts empty and the remove command is still
            // registered.
            if (tags == null)
            {
                tags = new List<string>();
            }

            foreach (string tag in tags)
            {
                TagList.Add(new TagEntry(tag));
            }
			
			// Keyed by GetHashCode so Dispose can unregister this exact registration.
			PreTrimCommands.RemoveTagCommand.RegisterOnlyCommand(this.GetHashCode(), new DelegateCommand<object>(param => this.RemoveTag(param), param => true));
        }
		
		protected override void Dispose (bool disposing)
		{
			PreTrimCommands.RemoveTagCommand.UnregisterCommand(this.GetHashCode());
			
			base.Dispose (disposing);
		}
    }    
}
