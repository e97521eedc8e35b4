/*
 * Models one node of the transcoder's item tree as a media item whose settings live in the option
 * tree of a COM item configurator. Each node links itself into its parent, first-child and sibling
 * links at construction, so siblings must be created in order, each with its predecessor passed
 * in. Enabled, Index, Trim, Crop, chapters and the generic profile are read from or written to a
 * named option that is looked up on every access. Errors, including options an item lacks, are
 * swallowed so callers get defaults. Changing Enabled cascades down through child items, then asks
 * the root, if it is a media source, to update its size estimate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ellemex.Recode.Helper;

namespace Ellemex.Recode.Encoding
{
    /// <summary>
    /// Gives access to the COM configurator that holds an item's options.
    /// </summary>
    public interface IPttConfigurableItem
    {
        NMTTranscoderLib.INMTranscoderItemConfigurator PttConfigurator { get; set; }
    }

    public abstract class PttItem: Helper.NotifyPropertyBase, IPttConfigurableItem, CommonContracts.IMediaItem
    {
        /// <summary>
        /// Links the new node before anything else. For example, A created with parent P and no
        /// predecessor becomes P's first child. B then created with parent P and previous A becomes
        /// A's Next. Only the first child is stored on the parent.
        /// </summary>
        public PttItem(NMTTranscoderLib.INMTranscoderItemConfigurator configurator, PttItem parent, PttItem previous)
        {
            this._parent = parent;
            if ((null != _parent) && (null == _parent.FirstChild))
                _parent._firstChild = this;
            this._previous = previous;
            if (null != _previous)
                _previous._next = this;
            PttConfigurator = configurator;
            try
            {
                // Pushes the initial enabled state, which is true unless a subclass field
                // initialiser changes it, into the item's use-item option.
                var useItem = Helper.OptionsHelper.GetSafeOption<NMTTranscoderLib.INMTranscoderOptionUseItem>(PttConfigurator.GetItemOptions(),
                    "NMT.Option.UseItem..{CC15DC07-B626-4ee8-892C-9B5819C304DA}");
                if (null != useItem)
                    useItem.SetUseItem(_isEnabled ? NMTTranscoderLib.NMT_OPTION_USEITEM_STATE.NMT_OPTION_USEITEM_STATE_ON
                        : NMTTranscoderLib.NMT_OPTION_USEITEM_STATE.NMT_OPTION_USEITEM_STATE_OFF);
            }
            catch (Exception)
            {
                //Not all items of the recode framework support this option
            }
        }

        /// <summary>
        /// The base version always returns an empty crop rectangle.
        /// </summary>
        public virtual CommonContracts.CropRect GetAutoDetectedCrop()
        {
            return new CommonContracts.CropRect();
        }


        private PttItem _parent;
        private PttItem _next;
        private PttItem _previous;
        private PttItem _firstChild;
        protected bool _isEnabled = true;
        protected bool _canChangeEnabled = true;

        public virtual string Name { get; set; }
        public long Size { get; set; }

        /// <summary>
        /// Referenced property from IPttConfigurableItem
        /// </summary>
        public NMTTranscoderLib.INMTranscoderItemConfigurator PttConfigurator { get; set; }

        #region IItem
        public CommonContracts.IItem Next
        {
            get { return _next; }
        }

        public CommonContracts.IItem Parent
        {
            get { return _parent; }
        }

        public CommonContracts.IItem Previous
        {
            get { return _previous; }
        }

        public CommonContracts.IItem FirstChild
        {
            get { return _firstChild; }
        }

        /// <summary>
        /// Walks the sibling chain from FirstChild through Next. A child created without its
        /// predecessor is therefore never reached.
        /// </summary>
        public IEnumerable<CommonContracts.IItem> Children
        {
            get
            {
                CommonContracts.IItem item = _firstChild;
                while (null != item)
                {
                    yield return item;
                    item = item.Next;
                }
            }
        }

        public bool CanSetName { get; protected set; }

        /// <summary>
        /// Acts only on a real change. The size update runs once here, not once per child.
        /// </summary>
        public virtual bool Enabled
        {
            get { return _isEnabled; }
            set
            {
                if (value != _isEnabled)
                {
                    SetEnabled(value);
                    var source = GetRoot() as CommonContracts.IMediaSource;
                    if (null != source)
                        source.UpdateEstimatedSize();
                }
            }
        }

        /// <summary>
        /// Raises a change notification only when the value differs.
        /// </summary>
        public virtual bool CanChangeEnabled
        {
            get { return _canChangeEnabled; }
            set
            {
                if (value != _canChangeEnabled)
                {
                    _canChangeEnabled = value;
                    ReportPropertyChanged("CanChangeEnabled");
                }
            }
        }

        public bool IsRoot { get { return (Parent == null); } }
        #endregion

        public virtual string UniqueId { get; protected set; }

        /// <summary>
        /// Reads as 0 when no configurator is set. The setter raises the notification even when
        /// there is no configurator to store the order.
        /// </summary>
        public int Index
        {
            get { return (null != PttConfigurator) ? Helper.OptionsHelper.GetOrder(PttConfigurator.GetItemOptions()) : 0; }
            set
            {
                if (null != PttConfigurator)
                    Helper.OptionsHelper.SetOrder(PttConfigurator.GetItemOptions(), value);
                ReportPropertyChanged("Index");
            }
        }

        /// <summary>
        /// Calls SetEnabled directly on each PttItem child, and so skips the root size update.
        /// Children that are not PttItem are left alone.
        /// </summary>
        public virtual void EnableAll(bool enable)
        {
            foreach (CommonContracts.IItem item in CommonContracts.IEnumerableItem.ImmediateChildren(this))
                if (item is PttItem)
                    (item as PttItem).SetEnabled(enable);
        }

        /// <summary>
        /// Returns an empty sequence when the chapters option is missing or any call throws.
        /// </summary>
        public IEnumerable<PTT.Helpers.ChaptersHelper.Chapter> GetChapters()
        {
            try
            {
                var chapterOptions = Helper.OptionsHelper.GetSafeOption<NMTTranscoderLib.INMTranscoderOptionChapters>(
                    PttConfigurator.GetItemOptions(), "NMT.Option.Chapters..{C6394028-4D19-4B1B-9CBA-46DFA0923CEE}");
                if (null != chapterOptions)
                    return PTT.Helpers.ChaptersHelper.GetChapters(chapterOptions);
            }
            catch (Exception)
            {
            }

            return Enumerable.Empty<PTT.Helpers.ChaptersHelper.Chapter>();
        }

        /// <summary>
        /// Does nothing when the chapters option is missing, and swallows any failure.
        /// </summary>
        public void SetChapters(IEnumerable<PTT.Helpers.ChaptersHelper.Chapter> chapters)
        {
            try
            {
                var chapterOptions = Helper.OptionsHelper.GetSafeOption<NMTTranscoderLib.INMTranscoderOptionChapters>(
                    PttConfigurator.GetItemOptions(), "NMT.Option.Chapters..{C6394028-4D19-4B1B-9CBA-46DFA0923CEE}");
                if (null != chapterOptions)
                    PTT.Helpers.ChaptersHelper.SetChapters(chapterOptions, chapters);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Children are updated first, even when this item already has the requested state, so the
        /// cascade always reaches the whole subtree. _isEnabled and the notification change even if
        /// the option write failed.
        /// </summary>
        protected virtual void SetEnabled(bool value)
        {
            EnableAll(value);
            if (_isEnabled != value)
            {
                try
                {
                    var useItem = Helper.OptionsHelper.GetSafeOption<NMTTranscoderLib.INMTranscoderOptionUseItem>(PttConfigurator.GetItemOptions(),
                        "NMT.Option.UseItem..{CC15DC07-B626-4ee8-892C-9B5819C304DA}");
                    if (null != useItem)
                        useItem.SetUseItem(value ? NMTTranscoderLib.NMT_OPTION_USEITEM_STATE.NMT_OPTION_USEITEM_STATE_ON
                            : NMTTranscoderLib.NMT_OPTION_USEITEM_STATE.NMT_OPTION_USEITEM_STATE_OFF);
                }
                catch (Exception)
                {
                    //Not all items of the recode framework support this option
                }

                _isEnabled = value;
                ReportPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Applies the profile only when the generic-profile option exists. Any exception is
        /// swallowed.
        /// </summary>
        public virtual void SetProfile(NMTTranscoderLib.INMTranscoderProfileGeneric profile)
        {
            try
            {
                var options = PttConfigurator.GetItemOptions();
                if (Helper.OptionsHelper.IsOptionSupported(options, "NMT.Option.GenericProfile..{0C4FC8A3-7271-4791-99D7-197377058D9D}"))
                    Helper.OptionsHelper.SetGenericProfile(options, profile);
            }
            catch (Exception)
            {
                //NMT_OPTION_GENERICPROFILE probably didn't exist on our option tree
            }
        }

        /// <summary>
        /// Follows Parent links up to the node that has none. For a root, it returns the item
        /// itself.
        /// </summary>
        public CommonContracts.IItem GetRoot()
        {
            CommonContracts.IItem root = this;
            while (null != root.Parent)
                root = root.Parent;

            return root;
        }

        public long Duration { get; protected set; }
        public string StreamType { get; protected set; }

        /// <summary>
        /// Option values are TimeSpan ticks of 100 ns, so a start of 50,000,000 reads as 5 seconds.
        /// A missing option gives a default TrimRange.
        /// </summary>
        public CommonContracts.TrimRange Trim
        {
            get
            {
                var range = new CommonContracts.TrimRange();
                try
                {
                    var options = PttConfigurator.GetItemOptions();
                    if ((null != options) &&
                        Helper.OptionsHelper.IsOptionSupported(options, "NMT.Option.Range..{90A21290-3F23-4786-A246-3D4C8E64AB30}"))
                    {
                        long start = 0; long end = 0;
                        Helper.OptionsHelper.GetRange(options, ref start, ref end);
                        range.Start = TimeSpan.FromTicks(start);
                        range.End = TimeSpan.FromTicks(end);
                    }
                }
                catch (Exception)
                {
                    //NMT_OPTION_RANGE probably didn't exist on our option tree
                }

                return range;
            }
            set
            {
                // A null range is ignored, not passed to the option.
                if (null == value) return;

                try
                {
                    var options = PttConfigurator.GetItemOptions();
                    if ((null != options) &&
                        Helper.OptionsHelper.IsOptionSupported(options, "NMT.Option.Range..{90A21290-3F23-4786-A246-3D4C8E64AB30}"))
                    {
                        Helper.OptionsHelper.SetRange(options, value.Start.Ticks, value.End.Ticks);
                    }
                }
                catch (Exception)
                {
                    //NMT_OPTION_RANGE probably didn't exist on our option tree
                }
            }
        }

        /// <summary>
        /// One path serves both the Crop getter and setter. In get mode, the rectangle is filled in
        /// place through the ref parameter. A missing option leaves it unchanged.
        /// </summary>
        private void GetSetCrop(ref CommonContracts.CropRect rect, bool set)
        {
            try
            {
                var options = PttConfigurator.GetItemOptions();
                if ((null != options) &&
                    Helper.OptionsHelper.IsOptionSupported(options, "NMT.Option.Crop..{7CC64DC8-AA47-4825-9231-72CAD6B82E2A}"))
                {
                    if (set)
                        Helper.OptionsHelper.SetCrop(options, rect);
                    else
                        Helper.OptionsHelper.GetCrop(options, ref rect);
                }
            }
            catch (Exception)
            {
                //NMT_OPTION_CROP probably didn't exist on our option tree
            }
        }

        /// <summary>
        /// The getter returns a new empty rectangle when the crop option is absent.
        /// </summary>
        public CommonContracts.CropRect Crop
        {
            get
            {
                var rect = new CommonContracts.CropRect();
                GetSetCrop(ref rect, false);
                return rect;
            }
            set
            {
                if (null != value)
                    GetSetCrop(ref value, true);
            }
        }

        public CommonContracts.CropAspectRatio CropAspect { get; set; }
        public CommonContracts.CropMode CropMode { get; set; }
        public int Rotate { get; set; }
        public bool IsSpliteByChapter { get; set; }

        public void Dispose()
        {
        }

        /// <summary>
        /// Meant to run after a derived constructor has loaded its data. Name is then replaced by
        /// GetItemDisplayName, which by default returns Name unchanged.
        /// </summary>
        public virtual void PostConstruct()
        {
            Name = GetItemDisplayName();
        }

        protected virtual string GetItemDisplayName() { return Name; }

        /// <summary>
        /// Every branch returns the format's localized description.
        /// </summary>
        protected static string GetFormatDisplayString(CommonContracts.Encoding.AudioEncoding format)
        {
            switch (format)
            {
                case CommonContracts.Encoding.AudioEncoding.MP3:
                    return format.GetLocalizedDescription();
                case CommonContracts.Encoding.AudioEncoding.AAC:
                    return format.GetLocalizedDescription();
                default:
                    return format.GetLocalizedDescription();
            }
        }

        /// <summary>
        /// 1 and 2 channels load localized strings, 6 and 8 become "5.1" and "7.1", and any other
        /// count is the number plus a localized suffix. For example, 4 gives "4" followed by that
        /// suffix.
        /// </summary>
        protected static string GetChannelsDisplayString(int channels)
        {
            switch (channels)
            {
                case 1:
                    return Ellemex.Recode.Resources.StringLoader.Load("idsMono");
                case 2:
                    return Ellemex.Recode.Resources.StringLoader.Load("idsStereoShort");
                case 6:
                    return "5.1";
                case 8:
                    return "7.1";
                default:
                    return channels + Ellemex.Recode.Resources.StringLoader.Load("idsChannelSuffix");
            }
        }
    }

    /// <summary>
    /// Item whose Name, UniqueId, Duration and Size come from the configurator's metadata
    /// dictionary. If there is no dictionary, they keep their defaults.
    /// </summary>
    class PttBdItem : PttItem
    {
        public PttBdItem(NMTTranscoderLib.INMTranscoderItemConfigurator configurator, PttItem parent, PttItem previous, int internalIndex)
            : base(configurator, parent, previous)
        {
            InternalIndex = internalIndex;
            // Set the meta information from the configurator:
            NMCoFoundationLib.INMCFConstStringVariantDictionary metaInformation = PttConfigurator.GetItemMetaInformation();
            if (null != metaInformation)
            {
                this.Name = metaInformation.GetValue("BdItem.MetaData.Name").ToString();
                this.UniqueId = metaInformation.GetValue("BdItem.MetaData.Id").ToString();
                // Duration and Size go through Convert.ToInt64, so any numeric variant type is
                // accepted.
                this.Duration = System.Convert.ToInt64(metaInformation.GetValue("BdItem.MetaData.Duration"));
                this.Size = System.Convert.ToInt64(metaInformation.GetValue("BdItem.MetaData.Size"));
            }
        }

        public int InternalIndex { get; set; }
    }
}
