// Stand-in for the editing engine's TextItem: a title or subtitle on a track; its text is the FXPropertyText of its effect properties.

using System;
using System.Collections.Generic;
using SelleVan.Assets.Interface;

namespace SelleVan.Editing
{
    public class TextItem : SourceItem
    {
        private readonly PropertySet _textEffectProperty = new PropertySet();
        private readonly Dictionary<string, string> _savedProperties = new Dictionary<string, string>();

        public TextItem()
        {
            IsNeeVisible = true;
            _textEffectProperty.Properties.Add(new FXPropertyText());
        }

        public TextItem(AssetId assetId, Guid effectGuid, long startTime, long duration, double frameRate)
            : this()
        {
            AssetID = assetId;
            // A subtitle is an item of the kind the subtitle track takes; a title is of its asset's kind.
            AssetType = effectGuid == SelleVan.AssetsManager.EffectGuids.Subtitle ? AssetType.Subtitle : assetId != null ? assetId.Type : AssetType.None;
            EffectGuid = effectGuid;
            StartTime = startTime;
            Duration = duration;
            FrameRate = frameRate;
        }

        public Guid EffectGuid { get; private set; }

        /// <summary>
        /// The copy has copies of the text properties.
        /// </summary>
        public override VisualItem Clone()
        {
            TextItem copy = (TextItem)base.Clone();
            copy.EffectGuid = EffectGuid;
            copy.FrameRate = FrameRate;
            copy.IsCustom = IsCustom;
            copy.IsNeeVisible = IsNeeVisible;
            copy._textEffectProperty.Properties.Clear();
            foreach (FXProperty property in _textEffectProperty.Properties)
            {
                copy._textEffectProperty.Properties.Add(property.Clone());
            }
            return copy;
        }


        public bool IsCustom { get; set; }

        public Guid NeeGuid
        {
            get { return EffectGuid; }
        }

        public bool IsPropertyExpanded { get; set; }

        /// <summary>
        /// The title's frames as thumbnails; titles are drawn by the engine, absent here, so none.
        /// </summary>
        public SelleVan.Assets.Interface.FrameSource FirstFrame
        {
            get { return null; }
        }

        public SelleVan.Assets.Interface.FrameSource LastFrame
        {
            get { return null; }
        }

        private readonly System.Collections.ObjectModel.ObservableCollection<SelleVan.Assets.Interface.FrameSource> _serialFrames = new System.Collections.ObjectModel.ObservableCollection<SelleVan.Assets.Interface.FrameSource>();

        public System.Collections.ObjectModel.ObservableCollection<SelleVan.Assets.Interface.FrameSource> SerialFrames
        {
            get { return _serialFrames; }
        }

        /// <summary>
        /// Takes the text style (every text property but the text itself) of the other title.
        /// </summary>
        public void CopyTextStyleProperties(TextItem other)
        {
            if (other == null)
            {
                return;
            }
            string text = Text;
            _textEffectProperty.Properties.Clear();
            foreach (FXProperty property in other._textEffectProperty.Properties)
            {
                _textEffectProperty.Properties.Add(property.Clone());
            }
            foreach (FXProperty property in _textEffectProperty.Properties)
            {
                FXPropertyText textProperty = property as FXPropertyText;
                if (textProperty != null)
                {
                    textProperty.Value = text;
                }
            }
        }

        public bool IsNeeVisible { get; set; }

        public PropertySet TextEffectProperty
        {
            get { return _textEffectProperty; }
        }

        /// <summary>
        /// The item's text, from its first text property.
        /// </summary>
        public string Text
        {
            get
            {
                foreach (FXProperty property in _textEffectProperty.Properties)
                {
                    FXPropertyText text = property as FXPropertyText;
                    if (text != null)
                    {
                        return text.Value;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Keeps the current text under a name, to be read back with LoadMyProperties.
        /// </summary>
        public void SaveMyProperties(string name)
        {
            _savedProperties[name ?? string.Empty] = Text;
            LastSavedName = name;
        }

        public void LoadMyProperties()
        {
            string text;
            if (LastSavedName != null && _savedProperties.TryGetValue(LastSavedName, out text))
            {
                foreach (FXProperty property in _textEffectProperty.Properties)
                {
                    FXPropertyText textProperty = property as FXPropertyText;
                    if (textProperty != null)
                    {
                        textProperty.Value = text;
                        break;
                    }
                }
            }
        }

        public string LastSavedName { get; private set; }
    }
}
