/*
 * Holds the editable font, fill, outline and shadow settings for one TextItem and moves them
 * between the item's FXPropertyText entries and bindable properties. GetOrignalFontProperties
 * copies the first FXPropertyText into plain fields (packed uint colors, gradient colors, angles,
 * texture paths, shadow values), IsFontPropertiesChanged compares them with the loaded baseline
 * plus a dirty flag, and ApplyFontChange writes them back to every FXPropertyText. Color and
 * gradient view models are rebuilt from the stored uint colors and report edits back through
 * PropertyChanged handlers. Nested command classes drive the pickers, the texture hover preview
 * with its store and restore, and the clear-fill actions. Static collections cache texture
 * thumbnails and preset styles across instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using SelleVan.Editing;
using SelleVan.Common;
using DTTextEdit;
using System.Collections;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Media.Imaging;
using CustomControl = System.Windows.Forms.Control;          //Use CustomControl instead of Control keyword to avoid system ambiguity
using TextFillMode = SelleVan.Editing.TextFillMode;
using TextAlignment = SelleVan.Editing.TextAlignment;
using FXPropertyTextPreSetting = SelleVan.Editing.Serialization.FXPropertyTextPreSetting;


namespace SelleVan.EditingUI
{
    public partial class FontPropertyViewModel : ViewModeBase, IRealTimeApply
    {
        #region static variable definition

        /// <summary>
        /// Relative font resource folder; _xmlPath spells out the same segment inline.
        /// </summary>
        private const string TEXT_RESOURCE_FOLDER = @"\Texts\Fonts\";

        /// <summary>
        /// Font size kept as an int; SelectedFontSize exposes it as a string and parses it back.
        /// </summary>
        private int _selectedFontSize;
        /// <summary>
        /// Packed color values are the source of truth for text, outline and shadow colors: the
        /// color view models are rebuilt from them, and SetFontPropertiesToFXText writes them to
        /// the FXPropertyText.
        /// </summary>
        private uint _textColorValue;
        private uint _outlineColorValue;
        internal uint _shadowColorValue;

        private ColorValueViewModel _textColor;

        private GradientColorViewModel _textGradientColor;

        /// <summary>
        /// Set while code assigns the texture index properties itself (when loading or restoring),
        /// so the setters skip marking ClickApplied; only user-driven index changes set it.
        /// </summary>
        private bool fromInner;

        private ColorValueViewModel _outlineColor;

        GradientColorViewModel _outlineGradientColor;
        private double _outlineThickness;

        private ColorValueViewModel _shadowColor;

        private ShadowValueViewModel _shadowValue;

        private string _selectedFontFamily;
        private FXFontStyle _selectedFontStyle;

        /// <summary>
        /// Every gradient and shadow dialog opened by the commands is added here, and the same list
        /// is handed to that dialog as DlgList.
        /// </summary>
        private List<Window> _openDialogList = new List<Window>();

        /// <summary>
        /// Dirty flag for settings that IsFontPropertiesChanged does not compare one by one, such
        /// as fill modes, gradients, textures, tiling and shadow geometry; edits set it, and
        /// IsFontPropertiesChanged clears it after reading.
        /// </summary>
        private bool _textPropertyChanged;

        private TextItem _textItem;
        /// <summary>
        /// Baseline font captured by GetPropertiesFromFXText; IsFontPropertiesChanged compares
        /// name, style and size against it.
        /// </summary>
        private FXFontInfo _originalFont;

        /// <summary>
        /// The preset caches are static, so every instance shares them. The built-in list is only
        /// checked here for being non-empty, to compute the offset between user presets and their
        /// entries in _preSettingStyles.
        /// </summary>
        private static List<FXPropertyTextPreSetting> _preSettings = null;
        /// <summary>
        /// Built-in preset file under the effects configuration folder; _customerXmlPath is the
        /// user preset file that LoadCustomerPreSetting reads and SaveCustomerPreSetting rewrites.
        /// </summary>
        private string _xmlPath = AppData.EffectsConfigFolder + @"\Texts\Fonts\" + "PreSettingStyles.xml";
        private static List<FXPropertyTextPreSetting> _customerPreSettings = null;
        private string _customerXmlPath = AppData.AppCustomTextFolder + @"\" + "PreSettingStyles.xml";
        private static ObservableCollection<TextPreSetting> _preSettingStyles = null;
        private static ObservableCollection<TextTexture> _textures = null;

        /// <summary>
        /// COM interfaces released in Dispose.
        /// </summary>
        private IEffectManager _effectMgr;
        private IFXBase _thumbText;
        private IFXPropertyConfig _propConfig;
        private DTTextBox _textBox;

        /// <summary>
        /// Entry of the special-character list: DisplayName is the glyph shown, and Code is the
        /// character's UTF-16 value.
        /// </summary>
        public class SpecialCharacter
        {
            public string DisplayName { get; set; }
            public int Code { get; set; }
        }
        private List<SpecialCharacter> listSpecialCharacter;

        /// <summary>
        /// Fixed list of 20 sizes from 8 to 144. It is static, so all instances share the same list
        /// object through AvaliableFontSize. Other sizes can still be entered, because
        /// SelectedFontSize accepts any integer string.
        /// </summary>
        static IList<int> _fontSizeSet = new List<int>()
        {
            8,9,10,11,12,14,16,18,20,22,24,26,28,36,48,72,84,96,120,144
        };

        /// <summary>
        /// -1 means no library texture is selected; otherwise this is an index into Textures.
        /// </summary>
        int _selectedTextTextureIndex = -1;

        int _selectedOutlineTextureIndex = -1;

        private bool _isBold;
        private bool _isItalic;
        private bool _isUnderLine;
        private TextAlignment _alignment = (TextAlignment)(-1);  //when set it to invalid value, no value is selected
        private TextAlignment originalAlignment = (TextAlignment)(-1);  //when set it to invalid value, no value is selected
        /// <summary>
        /// Upper bound on custom preset entries, enforced by SaveNewStyle before it inserts a new
        /// one.
        /// </summary>
        public const int MaxFontSettingCount = 10000;
        #endregion

        #region method define
        /// <summary>
        /// Throws for a null item, then fills the static preset and texture caches only while they
        /// are still null. A load that leaves a cache null is therefore retried by the next
        /// instance constructed.
        /// </summary>
        public FontPropertyViewModel(TextItem textItem)
        {
            if (textItem == null)
            {
                throw new ArgumentNullException("textItem");
            }

            _textItem = textItem;

            if (_preSettingStyles == null)
            {
                LoadPreSetting();
            }

            // Loading Texture thumbnails
            if (_textures == null)
            {
                LoadTextures();
            }

            //When the effect is initialized, the texture should be set to null and the filling mode 
            //should not be set to texture. Otherwise, when render the text, a UI element should be set
            //to generate the texture. It will cause a hang.
            //Assume the effect is new added, nothing else is done. Initialize the property as following
            //otherwise, this information will be loaded from the xml database in further steps.
            this.Texture = null;
        }
        /// <summary>
        /// Releases the runtime-callable wrappers for the three COM fields before base disposal;
        /// each release is skipped when its field is null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_effectMgr != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(_effectMgr);
            if (_thumbText != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(_thumbText);
            if (_propConfig != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(_propConfig);

            base.Dispose(disposing);
        }
        #endregion

        #region Prpperty define
        /// <summary>
        /// Pending text for the editor. The setter raises no change notification, so
        /// AddSpecialCharacter raises it after assigning.
        /// </summary>
        private string mSendKeys = "";
        public string SendKeys
        {
            get { return mSendKeys; }
            set { mSendKeys = value; }
        }

        public TextItem TextItem
        {
            get
            {
                return _textItem;
            }
            set
            {
                _textItem = value;
            }
        }

        /// <summary>
        /// Write-only. Besides storing the flag, it raises a TextImage notification so anything
        /// bound to the preview image re-reads it; assigning false raises it too.
        /// </summary>
        public bool TextPropertyChanged
        {
            set
            {
                _textPropertyChanged = value;
                OnPropertyChanged("TextImage");
            }
        }
        /// <summary>
        /// The setter replaces the static collection, so every instance sees the change, but only
        /// this instance raises the notification.
        /// </summary>
        public ObservableCollection<TextTexture> Textures
        {
            get { return _textures; }
            set
            {
                _textures = value;
                OnPropertyChanged("Textures");
            }
        }

        public ObservableCollection<TextPreSetting> PreSettingStyles
        {
            get { return _preSettingStyles; }
            set
            {
                _preSettingStyles = value;
                OnPropertyChanged("PreSettingStyles");
            }
        }

        /// <summary>
        /// Family names come straight from FontManager; SelectedFontFamily validates against this
        /// list.
        /// </summary>
        public IList<string> Fonts
        {
            get { return FontManager.FontFamilies; }
        }

        /// <summary>
        /// Built lazily on first read and cached per instance: printable ASCII 32 to 126 (95
        /// entries), then the 27 listed characters, then 160 to 255 (96 entries), 218 entries in
        /// all.
        /// </summary>
        public IList<SpecialCharacter> ListSpecialCharacters
        {
            get
            {
                if (listSpecialCharacter == null)
                {
                    listSpecialCharacter = new List<SpecialCharacter>();
                    for (int i = 32; i < 127; i++)
                    {
                        SpecialCharacter sc = new SpecialCharacter();
                        string str = ((char)i).ToString();
                        sc.DisplayName = str;
                        sc.Code = i;
                        listSpecialCharacter.Add(sc);
                    }
                    // These characters are given literally and their Code is their UTF-16 value,
                    // so the codes are not contiguous and lie outside both loop ranges; the euro
                    // sign, for example, gets 8364.
                    char[] arrChars = new char[27]{'€','‚','ƒ','„','…','†','‡','ˆ','‰','Š','‹','Œ','Ž','‘','’','“','”','•','–','—','˜','™','š','›','œ','ž','Ÿ'};
                    foreach( char v in arrChars)
                    {
                        SpecialCharacter sc = new SpecialCharacter();
                        string str = v.ToString();
                        sc.DisplayName = str;
                        sc.Code = (int)v;
                        listSpecialCharacter.Add(sc);
                    }
                    for (int i = 160; i < 256; i++)
                    {
                        SpecialCharacter sc = new SpecialCharacter();
                        string str = ((char)i).ToString();
                        // U+00AD is the soft hyphen, which normally renders as nothing, so a plain
                        // hyphen is displayed while Code stays 173.
                        if (i == 0xAD)
                        {
                            str = "-";
                        }
                        sc.DisplayName = str;
                        sc.Code = i;
                        listSpecialCharacter.Add(sc);
                    }

                }
                return listSpecialCharacter;
            }
        }

        /// <summary>
        /// Any value not in Fonts, including null, falls back to Arial and always notifies. A known
        /// family is stored only when it differs ignoring case, so "arial" after "Arial" changes
        /// nothing. The membership test uses the Fonts list's own comparison.
        /// </summary>
        public string SelectedFontFamily
        {
            get
            {
                return _selectedFontFamily;
            }
            set
            {
                if (!this.Fonts.Contains(value))
                {
                    _selectedFontFamily = "Arial";
                    OnPropertyChanged("SelectedFontFamily");
                }
                else
                {
                    if (string.IsNullOrEmpty(_selectedFontFamily) ||
                        string.Compare(_selectedFontFamily, value, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        _selectedFontFamily = value;
                        OnPropertyChanged("SelectedFontFamily");
                    }
                }

            }
        }

        /// <summary>
        /// Round-trips through int: the getter formats the field and the setter parses with
        /// Convert.ToInt32. So "24" stores 24, null stores 0, and non-numeric text throws
        /// FormatException. A notification is raised only when the number actually changes.
        /// </summary>
        public string SelectedFontSize
        {
            get
            {
                return Convert.ToString(_selectedFontSize);
            }
            set
            {
                var selectedFontSize = Convert.ToInt32(value);
                if (_selectedFontSize != selectedFontSize)
                {
                    _selectedFontSize = selectedFontSize;
                    OnPropertyChanged("SelectedFontSize");
                }

            }
        }

        public FXFontStyle SelectedFontStyle
        {
            get
            {
                return _selectedFontStyle;
            }
            set
            {
                if (_selectedFontStyle != value)
                {
                    _selectedFontStyle = value;
                    OnPropertyChanged("SelectedFontStyle");
                }
            }
        }

        /// <summary>
        /// Adds or removes only the bold bit and keeps the others: with style Italic, true gives
        /// Italic|Bold, and a later false gives Italic again. The XOR runs only when the bit is
        /// set, so it always clears rather than toggles. SelectedFontStyle raises its own
        /// notification; IsBold raises none.
        /// </summary>
        public bool IsBold
        {
            get
            {
                return _isBold;
            }
            set
            {
                _isBold = value;
                FXFontStyle style = SelectedFontStyle;
                if (_isBold && (style & FXFontStyle.FXBold) != FXFontStyle.FXBold)
                {
                    style |= FXFontStyle.FXBold;
                }
                else if (!_isBold && (style & FXFontStyle.FXBold) == FXFontStyle.FXBold)
                {
                    style ^= FXFontStyle.FXBold;
                }
                SelectedFontStyle = style;
            }

        }

        /// <summary>
        /// Same bit handling as IsBold, applied to the italic bit.
        /// </summary>
        public bool IsItalic
        {
            get
            {
                return _isItalic;
            }
            set
            {
                _isItalic = value;
                FXFontStyle style = SelectedFontStyle;
                if (_isItalic && (style & FXFontStyle.FXItalic) != FXFontStyle.FXItalic)
                {
                    style |= FXFontStyle.FXItalic;
                }
                else if (!_isItalic && (style & FXFontStyle.FXItalic) == FXFontStyle.FXItalic)
                {
                    style ^= FXFontStyle.FXItalic;
                }
                SelectedFontStyle = style;
            }

        }

        /// <summary>
        /// Same bit handling as IsBold, applied to the underline bit.
        /// </summary>
        public bool IsUnderLine
        {
            get
            {
                return _isUnderLine;
            }
            set
            {
                _isUnderLine = value;
                FXFontStyle style = SelectedFontStyle;
                if (_isUnderLine && (style & FXFontStyle.FXUnderLine) != FXFontStyle.FXUnderLine)
                {
                    style |= FXFontStyle.FXUnderLine;
                }
                else if (!_isUnderLine && (style & FXFontStyle.FXUnderLine) == FXFontStyle.FXUnderLine)
                {
                    style ^= FXFontStyle.FXUnderLine;
                }
                SelectedFontStyle = style;
            }

        }

        /// <summary>
        /// Exposes the live list rather than a copy; the dialog commands add to it.
        /// </summary>
        public List<Window> OpenDialogList
        {
            get { return _openDialogList; }
        }

        /// <summary>
        /// The plain auto-properties that follow hold fill, shadow and gradient settings without
        /// change notification. GetPropertiesFromFXText fills them, commands and handlers edit
        /// them, and SetFontPropertiesToFXText writes them out.
        /// </summary>
        public TextFillMode ShadowFillMode
        {
            get;
            set;
        }
        /// <summary>
        /// Shadow values are kept in the units of FXPropertyText and copied across unscaled, unlike
        /// OutlineThickness, which is scaled by 100.
        /// </summary>
        public double mShadowOpacity
        {
            get;
            set;
        }

        public double mShadowAngle
        {
            get;
            set;
        }
        public double mShadowDistance
        {
            get;
            set;
        }
        public double mShadowSmooth
        {
            get;
            set;
        }
        public System.Windows.Media.Color mShadowGradientColor
        {
            get;
            set;
        }
        public double mShadowGradientAngle
        {
            get;
            set;
        }
        /// <summary>
        /// Copied to and from FXPropertyText unscaled, unlike text opacity, which TextOpacity
        /// presents as a percent.
        /// </summary>
        public double OutlineOpacity
        {
            get;
            set;
        }
        public System.Windows.Media.Color mOutlineGradientColor { get; set; }
        public double mOutlineGradientAngle { get; set; }
        public TextFillMode OutlineFillMode { get; set; }
        public TextFillMode FillMode { get; set; }
        public string OutlineTexture { get; set; }
        /// <summary>
        /// Path of the text fill texture. GetTextTextureIndex matches it against the library only
        /// while FillMode is FillModeTexture.
        /// </summary>
        public string Texture { get; set; }
        public System.Windows.Media.Color mTextGradientColor { get; set; }
        public double mTextGradientAngle { get; set; }
        public double Opacity { get; set; }

        /// <summary>
        /// Reuses the cached view model while its color still equals _textColorValue. Once the
        /// stored value has moved on, for example through the gradient handler, the old model is
        /// unhooked and disposed and a fresh one is built from the stored value. The setter adopts
        /// the given model's color but does not subscribe to it.
        /// </summary>
        public ColorValueViewModel TextColor
        {
            get
            {
                if (_textColor != null)
                {
                    if (_textColorValue != _textColor._color)
                    {
                        _textColor.PropertyChanged -= _textColor_PropertyChanged;
                        _textColor.Dispose();
                    }
                    else
                    {
                        return _textColor;
                    }
                }

                _textColor = new ColorValueViewModel(_textColorValue, null, this, false, false);
                _textColor.PropertyChanged += _textColor_PropertyChanged;
                return _textColor;
            }
            set
            {
                _textColor = value;
                _textColorValue = _textColor._color;
                OnPropertyChanged("TextColor");
            }
        }

        /// <summary>
        /// Every read disposes the previous gradient model and builds a new one: top color from
        /// _textColorValue, bottom from mTextGradientColor converted to a Win32 value, the stored
        /// angle, and the radial flag from FillMode. Callers therefore keep the instance they read,
        /// as the dialog command does, instead of reading it again.
        /// </summary>
        public GradientColorViewModel TextGradientColor
        {
            get
            {
                if (_textGradientColor != null)
                {
                    _textGradientColor.PropertyChanged -= _textGradientColor_PropertyChanged;
                    _textGradientColor.Dispose();
                }

                // The top colour is read from the stored _textColorValue.
                _textGradientColor = new GradientColorViewModel(
                    new ColorValueViewModel(_textColorValue, null, null, false, false),
                    new ColorValueViewModel((uint)ColorTranslator.TranslateMediaColorToWin32Color(mTextGradientColor), null, null, false, false),
                    mTextGradientAngle,
                    this.FillMode == TextFillMode.FillModeRadient,   //update gradient type radio button
                    this.FillMode,
                    true);
                _textGradientColor.PropertyChanged += _textGradientColor_PropertyChanged;
                return _textGradientColor;
            }
            set
            {
                _textGradientColor = value;
                _textColorValue = _textGradientColor.TopColor._color;
                OnPropertyChanged("TextGradientColor");
            }
        }
        /// <summary>
        /// Percent view of Opacity: an Opacity of 0.75 reads as 75, and setting 40 stores 0.4. No
        /// range clamping is done here.
        /// </summary>
        public double TextOpacity
        {
            get
            {
                return Opacity * 100;
            }
            set
            {
                Opacity = value / 100;
                OnPropertyChanged("TextOpacity");
            }
        }

        /// <summary>
        /// FillMode follows the gradient model on every notification, whatever property changed.
        /// Color and angle edits also copy the top color, bottom color and angle back into the
        /// stored fields. The TextColor notification then makes bindings rebuild the solid color
        /// model from the new top color.
        /// </summary>
        void _textGradientColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GradientColorViewModel vm = sender as GradientColorViewModel;
            this.FillMode = vm.CurrentFillMode;
            switch (e.PropertyName)
            {
                case "TopColor":
                case "BottomColor":
                case "Angle":
                case "SelectedAngleIndex":
                    _textColorValue = vm.TopColor._color;
                    // The bottom color is kept as a media color, so the packed Win32 value is
                    // converted back here, mirroring the conversion in the getter.
                    mTextGradientColor = ColorTranslator.TranslateWin32ColorToMediaColor((int)vm.BottomColor._color);
                    mTextGradientAngle = vm.Angle;

                    OnPropertyChanged("TextColor");
                    break;
            }
        }

        /// <summary>
        /// Goes through the TextColor setter, which stores the color but does not subscribe, so the
        /// handler is attached here. Because the model's color now matches the stored value, the
        /// getter returns this same subscribed instance.
        /// </summary>
        public void SetTextColor(uint colorValue)
        {
            ColorValueViewModel cvm = new ColorValueViewModel(colorValue, null, this, false, false);
            this.TextColor = cvm;
            this.TextColor.PropertyChanged += _textColor_PropertyChanged;
        }

        /// <summary>
        /// Removes every user preset and every listed style whose thumbnail path equals the given
        /// one, ignoring case. Both loops run backwards so that RemoveAt does not shift entries
        /// that are still to be checked. Nothing is written to disk here; SaveCustomerPreSetting
        /// persists the user list.
        /// </summary>
        public void DeleteCustomerFont(string thumbnailPath)
        {
            if (_customerPreSettings != null)
            {
                if (_customerPreSettings.Count > 0)
                {
                    //如果存在过滤掉（从列表中删除所有自定义级别节点）

                    for (int i = _customerPreSettings.Count - 1; i >= 0; i-- )
                    {
                        if (string.Compare(_customerPreSettings[i].Thumbnails, thumbnailPath, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            _customerPreSettings.RemoveAt(i);
                        }
                    }
                }
            }
            if (_preSettingStyles != null)
            {
                if (_preSettingStyles.Count > 0)
                {
                    //从列表中删除所有自定义级别节点
                    for (int i = _preSettingStyles.Count - 1; i >= 0; i--)
                    {
                        if (string.Compare(_preSettingStyles[i].ThumbnailPath, thumbnailPath, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            _preSettingStyles.RemoveAt(i);
                        }
                    }
                }
            }
            OnPropertyChanged("PreSettingStyles");
        }

        /// <summary>
        /// Same subscription pattern as SetTextColor, for the outline color.
        /// </summary>
        public void SetOutlineColor(uint colorValue)
        {
            ColorValueViewModel cvm = new ColorValueViewModel(colorValue, null, this, false, false);
            this.OutlineColor = cvm;
            this.OutlineColor.PropertyChanged += _outlineColor_PropertyChanged;
        }
        /// <summary>
        /// Same subscription pattern as SetTextColor, for the shadow color.
        /// </summary>
        public void SetShadowColor(uint colorValue)
        {
            ColorValueViewModel cvm = new ColorValueViewModel(colorValue, null, this, false, false);
            this.ShadowColor = cvm;
            this.ShadowColor.PropertyChanged += _shadowColor_PropertyChanged;
        }

        /// <summary>
        /// A non-negative value applies that library texture in texture mode. -1 only clears the
        /// selection and leaves Texture and FillMode as they are, and an index past the end of
        /// Textures throws. User-driven sets mark ClickApplied; sets made under fromInner do not.
        /// </summary>
        public int SelectedTextTextureIndex
        {
            get
            {
                return _selectedTextTextureIndex;
            }
            set
            {
                _selectedTextTextureIndex = value;
                if (value >= 0)
                {
                    UpdateFillingTexture(Textures[value].Texture, SelleVan.Editing.TextFillMode.FillModeTexture);
                }
                OnPropertyChanged("SelectedTextTextureIndex");
                if (!fromInner)
                {
                    this.ClickApplied = true;
                }
            }
        }

        /// <summary>
        /// Snapshot taken by the Store commands and read back by the Restore commands. Text and
        /// outline share these two fields, so storing one overwrites the other's snapshot.
        /// </summary>
        int oriSelectedTextureIndex = -1;
        TextFillMode oriFillMode = (TextFillMode)(-1);
        /// <summary>
        /// Like the index setter, but the caller chooses the fill mode and ClickApplied is never
        /// touched. RestoreFillingTextureCommand uses it for non-texture modes, where the texture
        /// path is reapplied while the fill mode stays as given.
        /// </summary>
        public void ChangeTextTextureIndex(int index, TextFillMode fillMode)
        {
            _selectedTextTextureIndex = index;
            if (index >= 0)
            {
                UpdateFillingTexture(Textures[index].Texture, fillMode);
            }
            OnPropertyChanged("SelectedTextTextureIndex");
        }

        public void ChangeOutlineTextureIndex(int index, TextFillMode fillMode)
        {
            _selectedOutlineTextureIndex = index;
            if (index >= 0)
            {
                UpdateOutlineTexture(Textures[index].Texture, fillMode);
            }
            OnPropertyChanged("SelectedOutlineTextureIndex");
        }
        /// <summary>
        /// Returns the first Textures entry whose path equals texturePath exactly, case-sensitive.
        /// It returns -1 when the path is null or empty, when nothing matches, or when FillMode is
        /// not texture, so callers that need a match set FillMode first.
        /// </summary>
        private int GetTextTextureIndex(string texturePath)
        {
            if (!string.IsNullOrEmpty(texturePath) && FillMode == TextFillMode.FillModeTexture)
            {
                for (int i = 0; i < Textures.Count; i++)
                {
                    if (Textures[i].Texture == texturePath)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Sets the dirty flag directly rather than through TextPropertyChanged, so only
        /// IsTextTilePicture is notified, not TextImage.
        /// </summary>
        bool _isTextTilePicture = false;
        public bool IsTextTilePicture
        {
            get
            {
                return _isTextTilePicture;
            }
            set
            {
                if (_isTextTilePicture != value)
                {
                    _isTextTilePicture = value;
                    OnPropertyChanged("IsTextTilePicture");
                    _textPropertyChanged = true;
                }
            }
        }

        bool _isOutlineTilePicture = false;
        public bool IsOutlineTilePicture
        {
            get
            {
                return _isOutlineTilePicture;
            }
            set
            {
                if (this.IsOutlineTilePicture != value)
                {
                    _isOutlineTilePicture = value;
                    OnPropertyChanged("IsOutlineTilePicture");
                    _textPropertyChanged = true;
                }
            }
        }

        /// <summary>
        /// Same caching rule as TextColor, keyed on _outlineColorValue.
        /// </summary>
        public ColorValueViewModel OutlineColor
        {
            get
            {
                if (_outlineColor != null)
                {
                    if (_outlineColorValue != _outlineColor._color)
                    {
                        _outlineColor.PropertyChanged -= _outlineColor_PropertyChanged;

                        _outlineColor.Dispose();
                    }
                    else
                    {
                        return _outlineColor;
                    }
                }

                _outlineColor = new ColorValueViewModel(_outlineColorValue, null, this, true, false);
                _outlineColor.PropertyChanged += _outlineColor_PropertyChanged;

                return _outlineColor;
            }
            set
            {
                _outlineColor = value;
                _outlineColorValue = _outlineColor._color;
                OnPropertyChanged("OutlineColor");
            }
        }

        /// <summary>
        /// Rebuilt on every read, like TextGradientColor, from the outline color, outline gradient
        /// color, outline angle and OutlineFillMode.
        /// </summary>
        public GradientColorViewModel OutlineGradientColor
        {
            get
            {
                if (_outlineGradientColor != null)
                {
                    _outlineGradientColor.PropertyChanged -= _outlineGradientColor_PropertyChanged;
                    _outlineGradientColor.Dispose();
                }

                _outlineGradientColor = new GradientColorViewModel(
                    new ColorValueViewModel(_outlineColorValue, null, null, false, false),
                    new ColorValueViewModel((uint)ColorTranslator.TranslateMediaColorToWin32Color(mOutlineGradientColor), null, null, false, false),
                    mOutlineGradientAngle,
                    this.OutlineFillMode == TextFillMode.FillModeRadient,
                    this.OutlineFillMode,
                    true);
                _outlineGradientColor.PropertyChanged += _outlineGradientColor_PropertyChanged;
                return _outlineGradientColor;
            }
            set
            {
                _outlineGradientColor = value;
                _outlineColorValue = _outlineColor._color;
                OnPropertyChanged("OutlineGradientColor");
            }
        }

        /// <summary>
        /// Mirrors the text gradient handler for the outline, but marks TextPropertyChanged instead
        /// of raising an OutlineColor notification.
        /// </summary>
        void _outlineGradientColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GradientColorViewModel vm = sender as GradientColorViewModel;
            this.OutlineFillMode = vm.CurrentFillMode;
            switch (e.PropertyName)
            {
                case "TopColor":
                case "BottomColor":
                case "Angle":
                case "SelectedAngleIndex":
                    _outlineColorValue = vm.TopColor._color;
                    mOutlineGradientColor = ColorTranslator.TranslateWin32ColorToMediaColor((int)vm.BottomColor._color);
                    mOutlineGradientAngle = vm.Angle;
                    this.TextPropertyChanged = true;
                    break;
            }
        }

        /// <summary>
        /// Same rules as SelectedTextTextureIndex for the outline. A one-argument call binds to the
        /// UpdateOutlineTexture overload that always applies texture mode.
        /// </summary>
        public int SelectedOutlineTextureIndex
        {
            get
            {
                return _selectedOutlineTextureIndex;
            }
            set
            {
                _selectedOutlineTextureIndex = value;
                if (value >= 0)
                {
                    UpdateOutlineTexture(Textures[value].Texture);
                }
                OnPropertyChanged("SelectedOutlineTextureIndex");
                if (!fromInner)
                {
                    this.ClickApplied = true;
                }
            }
        }

        /// <summary>
        /// Unlike GetTextTextureIndex, there is no empty-path check, so a null path can match an
        /// entry whose Texture is null. Otherwise it returns the first exact match, and only in
        /// texture mode.
        /// </summary>
        private int GetOutlineTextureIndex(string texturePath)
        {
            if (this.OutlineFillMode == TextFillMode.FillModeTexture)
            {
                for (int i = 0; i < Textures.Count; i++)
                {
                    if (Textures[i].Texture == texturePath)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Kept in UI units: GetPropertiesFromFXText multiplies the stored thickness by 100 and
        /// SetFontPropertiesToFXText divides by 100, so 0.05 in the effect reads as 5 here.
        /// </summary>
        public double OutlineThickness
        {
            get
            {
                return _outlineThickness;
            }
            set
            {
                _outlineThickness = value;
                OnPropertyChanged("OutlineThickness");
            }
        }

        /// <summary>
        /// Same caching rule as TextColor, keyed on _shadowColorValue. Here the model is built
        /// without the owner argument that the text and outline models receive.
        /// </summary>
        public ColorValueViewModel ShadowColor
        {
            get
            {
                if (_shadowColor != null)
                {
                    if (_shadowColorValue != _shadowColor._color)
                    {
                        _shadowColor.PropertyChanged -= _shadowColor_PropertyChanged;

                        _shadowColor.Dispose();
                    }
                    else
                    {
                        return _shadowColor;
                    }
                }

                _shadowColor = new ColorValueViewModel(_shadowColorValue, null, null, false, false);
                _shadowColor.PropertyChanged += _shadowColor_PropertyChanged;

                return _shadowColor;
            }
            set
            {
                _shadowColor = value;
                _shadowColorValue = _shadowColor._color;
                OnPropertyChanged("ShadowColor");
            }
        }

        /// <summary>
        /// Every read disposes the previous shadow model and creates a new one tied to this view
        /// model, so the shadow dialog command reads it once and keeps that instance.
        /// </summary>
        public ShadowValueViewModel ShadowValue
        {
            get
            {
                if (_shadowValue != null)
                {
                    _shadowValue.PropertyChanged -= _shadowValue_PropertyChanged;
                    _shadowValue.Dispose();
                }

                _shadowValue = new ShadowValueViewModel(this);
                _shadowValue.PropertyChanged += _shadowValue_PropertyChanged;

                return _shadowValue;
            }
            set
            {
                _shadowValue = value;
                OnPropertyChanged("ShadowValue");
            }
        }
        /// <summary>
        /// Geometry and opacity edits only set the dirty flag. A shadow color edit replaces
        /// ShadowColor through its setter, which stores the color and notifies, but the new model
        /// gets no handler. NoShadowGradient refreshes the preview, and any other property name is
        /// re-raised unchanged from this view model.
        /// </summary>
        void _shadowValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShadowValueViewModel vm = sender as ShadowValueViewModel;
            switch (e.PropertyName)
            {
                case "Distance":
                case "Smooth":
                case "Angle":
                case "Opacity":
                    this.TextPropertyChanged = true;
                    break;
                case "ShadowValueColor":
                    this.ShadowColor = new ColorValueViewModel(vm.ShadowValueColor._color, null, null, false, false);
                    break;
                case "NoShadowGradient":
                    this.OnPropertyChanged("TextImage");
                    break;
                default:
                    OnPropertyChanged(e.PropertyName);
                    break;
            }
        }

        /// <summary>
        /// Syncs the three check states from SelectedFontStyle after it is loaded. Setting each Is*
        /// property recomputes the same bits, so the style does not change. Those setters raise no
        /// notification of their own, hence the three explicit ones.
        /// </summary>
        private void UpdateFontStyleState()
        {
            IsBold = (SelectedFontStyle & FXFontStyle.FXBold) == FXFontStyle.FXBold;
            IsItalic = (SelectedFontStyle & FXFontStyle.FXItalic) == FXFontStyle.FXItalic;
            IsUnderLine = (SelectedFontStyle & FXFontStyle.FXUnderLine) == FXFontStyle.FXUnderLine;

            OnPropertyChanged("IsBold");
            OnPropertyChanged("IsItalic");
            OnPropertyChanged("IsUnderLine");
        }

        public IList<int> AvaliableFontSize
        {
            get
            {
                return _fontSizeSet;
            }
        }

        /// <summary>
        /// Starts at the invalid value -1 so that nothing is selected until GetPropertiesFromFXText
        /// loads a real alignment.
        /// </summary>
        public TextAlignment Alignment
        {
            get { return _alignment; }
            set
            {
                if (_alignment != value)
                {
                    _alignment = value;
                    OnPropertyChanged("Alignment");
                }
            }
        }
        /// <summary>
        /// Notifies even when the content equals the previous value, so inserting the same
        /// character twice still reaches the view.
        /// </summary>
        public void AddSpecialCharacter(string content)
        {
            this.SendKeys = content;
            this.OnPropertyChanged("SendKeys");
        }
        #endregion

        #region method implementation
        /// <summary>
        /// Only SelectedColor edits matter: the fill mode is taken from the color model, the packed
        /// color is stored, and TextColor is notified. A sender that is not a ColorValueViewModel
        /// is ignored.
        /// </summary>
        void _textColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ColorValueViewModel vm = sender as ColorValueViewModel;
            if (vm == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "SelectedColor":
                    this.FillMode = vm.CurrentFillMode;
                    _textColorValue = vm._color;
                    OnPropertyChanged("TextColor");
                    break;
            }
        }

        /// <summary>
        /// Outline counterpart of the text color handler, updating OutlineFillMode and
        /// _outlineColorValue.
        /// </summary>
        void _outlineColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ColorValueViewModel vm = sender as ColorValueViewModel;
            if (vm == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "SelectedColor":
                    this.OutlineFillMode = vm.CurrentFillMode;
                    _outlineColorValue = vm._color;
                    OnPropertyChanged("OutlineColor");
                    break;
            }
        }

        /// <summary>
        /// Unlike text and outline, a picked shadow color always forces solid shadow fill instead
        /// of reading the mode from the model.
        /// </summary>
        void _shadowColor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ColorValueViewModel vm = sender as ColorValueViewModel;
            if (vm == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "SelectedColor":
                    this.ShadowFillMode = TextFillMode.FillModeSolid;
                    _shadowColorValue = vm._color;
                    OnPropertyChanged("ShadowColor");
                    break;
            }
        }

        /// <summary>
        /// Sets path and mode together and marks the preview dirty. The mode defaults to texture,
        /// and callers restoring a non-texture mode pass it explicitly.
        /// </summary>
        public void UpdateFillingTexture(string fillTexture, TextFillMode fillMode = TextFillMode.FillModeTexture)
        {
            this.Texture = fillTexture;
            this.FillMode = fillMode;
            TextPropertyChanged = true;
        }

        public void UpdateOutlineTexture(string outlineTexture, TextFillMode fillMode = TextFillMode.FillModeTexture)
        {
            this.OutlineTexture = outlineTexture;
            this.OutlineFillMode = fillMode;
            TextPropertyChanged = true;
        }

        /// <summary>
        /// Calls with one argument bind to this overload rather than to the optional-parameter one;
        /// both give texture mode.
        /// </summary>
        public void UpdateOutlineTexture(string outlineTexture)
        {
            this.OutlineTexture = outlineTexture;
            this.OutlineFillMode = TextFillMode.FillModeTexture;
            TextPropertyChanged = true;
        }

        #region Apply Font Change

        /// <summary>
        /// Load texture thumbnails
        /// </summary>
        internal void LoadTextures()
        {
            // Thumbnails and full bitmaps are paired by position: the i-th thumbnail URI goes with
            // GetBitmap(Guid.Empty, i, true). If the provider returns null, the cache stays null
            // and the next constructed instance tries again. On an exception, the entries added so
            // far remain and the error is only traced.
            try
            {
                IList<string> thumbnails = FrameValueProvider.GetThumbnail(Guid.Empty);
                if (thumbnails != null)
                {
                    _textures = new ObservableCollection<TextTexture>();
                    int thumbIndex = 0;
                    foreach (var thumb in thumbnails)
                    {
                        _textures.Add(
                         new TextTexture
                         {
                             Texture = FrameValueProvider.GetBitmap(Guid.Empty, thumbIndex, true),
                             Thumbnail = new BitmapImage(new Uri(thumb))
                         });
                        thumbIndex++;
                    }
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
        }

        /// <summary>
        /// Reads the user preset file only if it exists and upgrades old entries in memory; the
        /// upgraded entries are not written back here. Any failure is traced and not rethrown,
        /// including a file that deserializes to null, which fails in the loop after the null has
        /// been assigned.
        /// </summary>
        internal void LoadCustomerPreSetting()
        {
            try
            {
                if (File.Exists(_customerXmlPath))
                {
                    using (FileStream sr = new FileStream(_customerXmlPath, FileMode.Open))
                    {
                        sr.Seek(0, SeekOrigin.Begin);

                        XmlSerializer sz = new XmlSerializer(typeof(List<FXPropertyTextPreSetting>));

                        _customerPreSettings = sz.Deserialize(sr) as List<FXPropertyTextPreSetting>;
                        foreach (var setting in _customerPreSettings)
                        {
                            // Entries of version 1 or lower carry only the font fields, so
                            // FontInfo is built from them. Three known face names are remapped to
                            // their Bold-named faces, compared ignoring case; any other name is
                            // kept as it is.
                            if (setting.Version <= 1)
                            {
                                //Old version setting has the .lfHeight and FontWeight and lfItalic and UnderLine and StrikeOut
                                //convert them to new version setting FontInfo
                                FXFontInfo fontInfo = new FXFontInfo();

                                //Font name should be changed for variable font
                                if (string.Compare(setting.Font.lfFaceName, "Caledo", true) == 0)      //Ignore case
                                    fontInfo.fontName = "Caledo Bold";
                                else if (string.Compare(setting.Font.lfFaceName, "Xolonium", true) == 0)
                                    fontInfo.fontName = "Xolonium Bold";
                                else if (string.Compare(setting.Font.lfFaceName, "Comic Neue Angular", true) == 0)
                                    fontInfo.fontName = "Comic Neue Angular Bold";
                                else
                                    fontInfo.fontName = setting.Font.lfFaceName;

                                // LOGFONT heights may be negative, so the absolute value is used:
                                // -24 becomes size 24.
                                fontInfo.fontSize = (uint)Math.Abs(setting.Font.lfHeight);
                                fontInfo.fontStyle = 0;
                                // A weight above 500 counts as bold: 600 and 700 set the bold bit,
                                // while 400 and 500 do not. The italic, underline and strike-out
                                // flags count only when they equal exactly 1.
                                if (setting.Font.lfWeight > 400 + 100)
                                {
                                    fontInfo.fontStyle |= (uint)FXFontStyle.FXBold;
                                }
                                if (setting.Font.lfItalic == 1)
                                {
                                    fontInfo.fontStyle |= (uint)FXFontStyle.FXItalic;
                                }
                                if (setting.Font.lfUnderline == 1)
                                {
                                    fontInfo.fontStyle |= (uint)FXFontStyle.FXUnderLine;
                                }
                                if (setting.Font.lfStrikeOut == 1)
                                {
                                    fontInfo.fontStyle |= (uint)FXFontStyle.FXStrikeOut;
                                }

                                setting.FontInfo = fontInfo;
                            }
                        }

                        sr.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
        }

        /// <summary>
        /// Serializes into memory first and opens the file with FileMode.Create only afterwards, so
        /// a serialization failure leaves the existing file untouched. Nothing happens while no
        /// user presets are loaded, and write failures are traced, not rethrown.
        /// </summary>
        internal void SaveCustomerPreSetting()
        {
            if (_customerPreSettings == null)
            {
                return;
            }

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    XmlSerializer sz = new XmlSerializer(typeof(List<FXPropertyTextPreSetting>));
                    sz.Serialize(ms, _customerPreSettings);
                    ms.Seek(0, SeekOrigin.Begin);

                    using (Stream stream = new FileStream(_customerXmlPath, FileMode.Create, FileAccess.ReadWrite))
                    {
                        stream.Write(ms.ToArray(), 0, (int)ms.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
        }

        /// <summary>
        /// Loads from the first FXPropertyText only. The index lookups have to follow
        /// GetPropertiesFromFXText because they depend on the FillMode, OutlineFillMode and texture
        /// paths it sets. fromInner keeps these programmatic selections from setting ClickApplied.
        /// </summary>
        internal void GetOrignalFontProperties()
        {

            foreach (FXProperty p in _textItem.TextEffectProperty.Properties)
            {
                FXPropertyText fxText = p as FXPropertyText;
                if (fxText != null)
                {
                    GetPropertiesFromFXText(fxText);
                    break;
                }
            }

            fromInner = true;
            this.SelectedTextTextureIndex = GetTextTextureIndex(this.Texture);
            this.SelectedOutlineTextureIndex = GetOutlineTextureIndex(this.OutlineTexture);
            fromInner = false;
        }

        /// <summary>
        /// Compares the font with the loaded baseline and the three packed colors with the item's
        /// current FXPropertyText colors, then ORs in the dirty flag. Reading clears the flag, so a
        /// second call returns false unless a compared value still differs. SelectedFontSize has to
        /// parse as a uint here.
        /// </summary>
        internal bool IsFontPropertiesChanged()
        {
            bool changed = string.Compare(_originalFont.fontName, SelectedFontFamily, StringComparison.OrdinalIgnoreCase) != 0 ||
                ((uint)SelectedFontStyle) != _originalFont.fontStyle ||
                _originalFont.fontSize != uint.Parse(this.SelectedFontSize, CultureInfo.InvariantCulture) ||
                !_textColorValue.Equals(GetRealColor(0)) ||
                !_outlineColorValue.Equals(GetRealColor(1)) ||
                !_shadowColorValue.Equals(GetRealColor(2)) ||
                this.Alignment != originalAlignment ||
                _textPropertyChanged;

            _textPropertyChanged = false;
            return changed;
        }

        /// <summary>
        /// Writes to every FXPropertyText on the item, whereas loading reads only the first.
        /// </summary>
        internal void ApplyFontChange()
        {
            foreach (FXProperty p in _textItem.TextEffectProperty.Properties)
            {
                FXPropertyText fxText = p as FXPropertyText;
                if (fxText != null)
                {
                    SetFontPropertiesToFXText(fxText);
                }
            }
        }

        /// <summary>
        /// Index 0 is text, 1 is outline and 2 is shadow, taken from the first FXPropertyText. Any
        /// other index, or an item with no FXPropertyText, yields 0.
        /// </summary>
        private uint GetRealColor(int index)
        {
            foreach (FXProperty p in _textItem.TextEffectProperty.Properties)
            {
                FXPropertyText fxText = p as FXPropertyText;
                if (fxText != null)
                {
                    switch (index)
                    {
                        case 0: return fxText.Color;
                        case 1: return fxText.OutlineColor;
                        case 2: return fxText.ShadowColor;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Copies the item's background color and opacity into the render parameter, matching
        /// properties by internal or display name and ignoring case. Opacity is stored as a
        /// percent, so 60 becomes 0.6, and if several properties match, the last one wins. A
        /// missing item or property list leaves textParam unchanged.
        /// </summary>
        private void ApplyStaticTextBackgroundToTextParameter(ref FXTextParameter textParam)
        {
            if (_textItem == null || _textItem.TextEffectProperty == null)
            {
                return;
            }

            foreach (FXProperty p in _textItem.TextEffectProperty.Properties)
            {
                FXPropertyColor colorProperty = p as FXPropertyColor;
                if (colorProperty != null && IsPropertyNamed(p, "Background Color"))
                {
                    textParam.backgroundColor = colorProperty.Value;
                    // Once a color property has matched, the long-property test is skipped for it.
                    continue;
                }

                FXPropertyLong longProperty = p as FXPropertyLong;
                if (longProperty != null && IsPropertyNamed(p, "Background Opacity"))
                {
                    textParam.backgroundOpacity = longProperty.Value / 100.0;
                }
            }
        }

        private static bool IsPropertyNamed(FXProperty property, string name)
        {
            return string.Equals(property.InternalName, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Writes in the effect's units: colors as packed Win32 values converted from the media
        /// colors, outline thickness divided by 100, and opacities and shadow geometry unchanged.
        /// Only ArgumentException is caught. Fields assigned before such an exception stay written,
        /// so a failure can leave the property partly updated.
        /// </summary>
        private void SetFontPropertiesToFXText(FXPropertyText fpt)
        {
            try
            {
                FXFontInfo newFont = new FXFontInfo();
                newFont.fontName = this.SelectedFontFamily;
                // Parsed with the invariant culture, matching how GetPropertiesFromFXText formats
                // the size.
                newFont.fontSize = uint.Parse(this.SelectedFontSize, CultureInfo.InvariantCulture);
                newFont.fontStyle = (uint)this.SelectedFontStyle;

                fpt.FontInfo = newFont;
                fpt.Opacity = Opacity;
                fpt.FillMode = FillMode;
                fpt.ShadowFillMode = this.ShadowFillMode;
                fpt.Color = _textColorValue;
                fpt.GradientColor = (uint)ColorTranslator.TranslateMediaColorToWin32Color(mTextGradientColor);
                fpt.GradientAngle = mTextGradientAngle;
                fpt.Texture = Texture;
                fpt.TileTex = IsTextTilePicture ? 1 : 0;

                fpt.ShadowOpacity = mShadowOpacity;
                fpt.ShadowColor = _shadowColorValue;
                fpt.ShadowGradientColor = (uint)ColorTranslator.TranslateMediaColorToWin32Color(mShadowGradientColor);
                fpt.ShadowGradientAngle = mShadowGradientAngle;
                fpt.ShadowDistance = mShadowDistance;
                fpt.ShadowAngle = mShadowAngle;
                fpt.ShadowSmooth = mShadowSmooth;
                fpt.ShadowGradientColor = (uint)ColorTranslator.TranslateMediaColorToWin32Color(mShadowGradientColor);
                fpt.ShadowGradientAngle = mShadowGradientAngle;

                fpt.OutlineTileTex = IsOutlineTilePicture ? 1 : 0;
                fpt.OutlineFillMode = this.OutlineFillMode;
                fpt.OutlineOpacity = this.OutlineOpacity;
                fpt.OutlineColor = _outlineColorValue;
                fpt.OutlineGradientColor = (uint)ColorTranslator.TranslateMediaColorToWin32Color(mOutlineGradientColor);
                fpt.OutlineGradientAngle = mOutlineGradientAngle;
                // Inverse of the multiplication in GetPropertiesFromFXText: a UI thickness of 5 is
                // stored as 0.05.
                fpt.OutlineThickness = OutlineThickness / 100;
                fpt.OutlineTexture = OutlineTexture;

                fpt.Opacity = Opacity;
                fpt.Alignment = this.Alignment;

            }
            catch (ArgumentException ex)
            {
                NVTrace.ExceptionOutput(ex);
                return;
            }
        }

        /// <summary>
        /// Reverse of SetFontPropertiesToFXText. Colors go into the backing fields and are then
        /// notified, so the color getters see a changed value and rebuild their models. The loaded
        /// alignment also becomes the baseline for IsFontPropertiesChanged. The final
        /// TextPropertyChanged marks the state dirty, so the first IsFontPropertiesChanged after a
        /// load reports a change.
        /// </summary>
        private void GetPropertiesFromFXText(FXPropertyText fpt)
        {
            _originalFont = fpt.FontInfo;
            this.SelectedFontFamily = _originalFont.fontName;
            this.SelectedFontStyle = (FXFontStyle)_originalFont.fontStyle;
            this.SelectedFontSize = Convert.ToString(_originalFont.fontSize, CultureInfo.InvariantCulture);
            // Runs after SelectedFontStyle is assigned so the check states reflect the loaded
            // style.
            UpdateFontStyleState();
            this.Alignment = originalAlignment = fpt.Alignment;

            FillMode = fpt.FillMode;
            Texture = fpt.Texture;
            _textColorValue = fpt.Color;
            OnPropertyChanged("TextColor");
            mTextGradientColor = ColorTranslator.TranslateWin32ColorToMediaColor((int)fpt.GradientColor);
            mTextGradientAngle = fpt.GradientAngle;
            // Only the value 1 counts as tiled; any other stored value reads as not tiled.
            IsTextTilePicture = fpt.TileTex == 1 ? true : false;
            Opacity = fpt.Opacity;

            ShadowFillMode = fpt.ShadowFillMode;
            mShadowOpacity = fpt.ShadowOpacity;
            _shadowColorValue = fpt.ShadowColor;
            OnPropertyChanged("ShadowColor");
            mShadowGradientColor = ColorTranslator.TranslateWin32ColorToMediaColor((int)fpt.ShadowGradientColor);
            mShadowGradientAngle = fpt.ShadowGradientAngle;
            mShadowDistance = fpt.ShadowDistance;
            mShadowAngle = fpt.ShadowAngle;
            mShadowSmooth = fpt.ShadowSmooth;

            IsOutlineTilePicture = fpt.OutlineTileTex == 1 ? true : false;
            OutlineFillMode = fpt.OutlineFillMode;
            OutlineOpacity = fpt.OutlineOpacity;
            _outlineColorValue = fpt.OutlineColor;
            OnPropertyChanged("OutlineColor");
            mOutlineGradientColor = ColorTranslator.TranslateWin32ColorToMediaColor((int)fpt.OutlineGradientColor);
            mOutlineGradientAngle = fpt.OutlineGradientAngle;
            OutlineThickness = fpt.OutlineThickness * 100;
            OutlineTexture = fpt.OutlineTexture;
            TextPropertyChanged = true;
        }
        #endregion Apply Font Change

        /// <summary>
        /// Picks the first free name in the thumbnails folder by counting up from 0: with
        /// CustomStyle0.bmp and CustomStyle1.bmp present, it returns CustomStyle2.bmp. Only the
        /// file name is returned, and callers add the folder. The name is not reserved, so it stays
        /// free only until another file takes it.
        /// </summary>
        public string GetNewStyleThumbName()
        {
            string outputFilePathBase = AppData.AppCustomTextFolder + "\\Thumbnails\\";

            string nameBase = "CustomStyle";
            string nameCandidate;
            int counter = -1;
            do
            {
                nameCandidate = nameBase;
                counter++;
                nameCandidate  += counter.ToString(CultureInfo.InvariantCulture);
                nameCandidate += ".bmp";
            } while (File.Exists(outputFilePathBase + nameCandidate));

            return nameCandidate;
        }

        /// <summary>
        /// Renders an "Aa" sample of the current settings to a 100 by 100 bitmap and trims custom
        /// presets above the limit. It then saves the thumbnail, adds the new preset to both lists
        /// and rewrites the user preset file. COM, null-argument, out-of-range and
        /// invalid-operation errors are swallowed silently; any other exception is wrapped in
        /// NVComInitFailedException.
        /// </summary>
        public void SaveNewStyle()
        {
            try
            {
                System.Drawing.Bitmap bmp = RenderNewStyleText("Aa", _textBox, true, true, 100, 100);

                if (_customerPreSettings != null)
                {
                    const int MaxCustomCount = MaxFontSettingCount;
                    // Indices of custom entries in ascending order, so the last ones in this list
                    // are the highest indices.
                    List<int> arrCustomerPreset = new List<int>();
                    for (int i = 0; i < _customerPreSettings.Count; i++)
                    {
                        if (_customerPreSettings[i].IsCustom)
                        {
                            arrCustomerPreset.Add(i);
                        }
                    }
                    if (arrCustomerPreset.Count > MaxCustomCount)
                    {
                        // Removes the excess from the highest custom index downwards, so each
                        // RemoveAt leaves the lower indices still to be removed unchanged. With
                        // 10003 custom entries, the loop removes the three with the largest
                        // indices.
                        for (int i = 0; i < arrCustomerPreset.Count - MaxCustomCount; i++)
                        {
                            //每次删除一个
                            int lastIndexInArr = arrCustomerPreset[arrCustomerPreset.Count - 1 - i];

                            FXPropertyTextPreSetting p = _customerPreSettings[lastIndexInArr];
                            string path = AppData.AppCustomTextFolder + "\\" + p.Thumbnails;

                            _customerPreSettings.RemoveAt(lastIndexInArr);

                            // The styles list is treated as shifted by one whenever built-in
                            // presets exist, so a user preset at index k is removed from index k+1
                            // there.
                            int skipLength = 0;
                            if (_preSettings != null && _preSettings.Count > 0)
                            {
                                skipLength = 1;
                            }

                            _preSettingStyles.RemoveAt(lastIndexInArr + skipLength);

                            // The thumbnail is deleted after its entries are gone; a failed delete
                            // is ignored and leaves the file on disk.
                            if (File.Exists(path))
                            {
                                try
                                {
                                    File.Delete(path);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                }

                string outputFileName = GetNewStyleThumbName();
                bmp.Save(AppData.AppCustomTextFolder + "\\Thumbnails\\" + outputFileName);

                FXPropertyTextPreSetting newPreSetting = new FXPropertyTextPreSetting();
                // Copies the current settings into the preset; the thumbnail path is stored
                // relative to the custom text folder.
                SyncPreSetting(ref newPreSetting);
                newPreSetting.Thumbnails = @"Thumbnails\" + outputFileName;

                if (_customerPreSettings == null)
                {
                    _customerPreSettings = new List<FXPropertyTextPreSetting>();
                }

                // Newest first: the preset goes to index 0 in the user list and to index 1 in the
                // styles list.
                _customerPreSettings.Insert(0, newPreSetting);
                _preSettingStyles.Insert(1, new TextPreSetting(this, newPreSetting.Thumbnails)
                {
                    TextSetting = newPreSetting,
                    IsCustom = true,
                    Thumbnail = LocImage.BitmapFromUri(new Uri(AppData.AppCustomTextFolder + "\\" + newPreSetting.Thumbnails))
                });
                SaveCustomerPreSetting();

                OnPropertyChanged("PreSettingStyles");
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            catch (Exception ex)
            {
                throw new NVComInitFailedException("Ellemex Effects", ex);
            }
        }

        /// <summary>
        /// Snapshot of every shadow setting, with both gradient colors held as packed Win32 values.
        /// </summary>
        private class ShadowData
        {
            public TextFillMode SavedShadowFillMode { get; set; }
            public double ShadowGradientAngle { get; set; }
            public uint TopColor { get; set; }
            public uint BottomColor { get; set; }
            public double Distance { get; set; }
            public double Angle { get; set; }
            public double Smooth { get; set; }
            public double Opacity { get; set; }
        }
        /// <summary>
        /// Taken before the shadow dialog is shown, so RestoreShadow can revert the live edits the
        /// dialog makes.
        /// </summary>
        public void StoreShadow()
        {
            savedShadow = new ShadowData()
            {
                SavedShadowFillMode = this.ShadowFillMode,
                ShadowGradientAngle = this.mShadowGradientAngle,
                TopColor = _shadowColorValue,
                BottomColor = (uint)ColorTranslator.TranslateMediaColorToWin32Color(mShadowGradientColor),
                Distance = this.mShadowDistance,
                Angle = this.mShadowAngle,
                Smooth = this.mShadowSmooth,
                Opacity = this.mShadowOpacity
            };
        }
        ShadowData savedShadow = null;
        /// <summary>
        /// Requires an earlier StoreShadow, since it reads savedShadow. Only ShadowColor is
        /// notified, which makes the shadow color model rebuild from the restored value; the other
        /// shadow values are plain properties.
        /// </summary>
        public void RestoreShadow()
        {
            this.ShadowFillMode = savedShadow.SavedShadowFillMode;
            this.mShadowGradientAngle = savedShadow.ShadowGradientAngle;
            _shadowColorValue = savedShadow.TopColor;
            mShadowGradientColor = ColorTranslator.TranslateWin32ColorToMediaColor((int)savedShadow.BottomColor);
            this.mShadowDistance = savedShadow.Distance;
            this.mShadowAngle = savedShadow.Angle;
            this.mShadowSmooth = savedShadow.Smooth;
            this.mShadowOpacity = savedShadow.Opacity;
            OnPropertyChanged("ShadowColor");
        }

        #region Command constructors

        /// <summary>
        /// Each read of a command property creates a new command bound to this view model; the
        /// commands keep no state of their own.
        /// </summary>
        public ICommand IOpenGradientColorPickerDialogCommand
        {
            get
            {
                //very simple, use nested class here
                return new OpenGradientColorPickerDialogCommand(this);
            }
        }
        public ICommand ISetNoFillingCommand
        {
            get
            {
                return new SetNoFillingCommand(this);
            }
        }

        public ICommand ISetFillingNoGradientCommand
        {
            get
            {
                return new SetFillingNoGradientCommand(this);
            }
        }

        public ICommand ISetNoFillingTextureCommand
        {
            get
            {
                return new SetNoFillingTextureCommand(this);
            }
        }

        public ICommand ISetFillingTextureFileCommand
        {
            get
            {
                return new SetFillingTextureFileCommand(this);
            }
        }

        public ICommand IFillingTextureOverCommand
        {
            get
            {
                return new FillingTextureOverCommand(this);
            }
        }

        public ICommand IStoreFillingTextureCommand
        {
            get
            {
                return new StoreFillingTextureCommand(this);
            }
        }

        public ICommand IRestoreFillingTextureCommand
        {
            get
            {
                return new RestoreFillingTextureCommand(this);
            }
        }

        public ICommand IOpenOutlineGradientColorPickerDialogCommand
        {
            get
            {
                //very simple, use nested class here
                return new OpenOutlineGradientColorPickerDialogCommand(this);
            }
        }
        public ICommand ISetNoBorderCommand
        {
            get
            {
                return new SetNoBorderCommand(this);
            }
        }
        public ICommand ISetOutlineNoGradientCommand
        {
            get
            {
                return new SetOutlineNoGradientCommand(this);
            }
        }
        public ICommand ISetNoOutlineTextureCommand
        {
            get
            {
                return new SetNoOutlineTextureCommand(this);
            }
        }

        public ICommand ISetOutlineTextureFileCommand
        {
            get
            {
                return new SetOutlineTextureFileCommand(this);
            }
        }

        public ICommand IOutlineTextureOverCommand
        {
            get
            {
                return new OutlineTextureOverCommand(this);
            }
        }

        public ICommand IStoreOutlineTextureCommand
        {
            get
            {
                return new StoreOutlineTextureCommand(this);
            }
        }

        public ICommand IRestoreOutlineTextureCommand
        {
            get
            {
                return new RestoreOutlineTextureCommand(this);
            }
        }

        public ICommand IOpenShadowPickerDialogCommand
        {
            get
            {
                //very simple, use nested class here
                return new OpenShadowPickerDialogCommand(this);
            }
        }
        public ICommand ISetNoShadowCommand
        {
            get
            {
                return new SetNoShadowCommand(this);
            }
        }

        #endregion Command constructors

        #region Commands

        /// <summary>
        /// Hover preview: while MouseEntered is true, it shows the hovered library texture without
        /// changing SelectedTextTextureIndex or ClickApplied, so RestoreFillingTextureCommand can
        /// bring the stored state back. FillMode is switched to texture first because
        /// GetTextTextureIndex finds nothing otherwise. The parameter must be a TextTexture, or the
        /// cast throws.
        /// </summary>
        class FillingTextureOverCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public FillingTextureOverCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                if (viewModel.MouseEntered)
                {
                    viewModel.FillMode = TextFillMode.FillModeTexture;
                    TextTexture tt = (TextTexture)parameter;
                    int tempIndex = viewModel.GetTextTextureIndex(tt.Texture);
                    if (tempIndex > -1)
                    {
                        viewModel.UpdateFillingTexture(viewModel.Textures[tempIndex].Texture);
                    }
                }
            }
        }

        /// <summary>
        /// Records the text fill mode and selected index in the fields it shares with the outline
        /// commands.
        /// </summary>
        class StoreFillingTextureCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public StoreFillingTextureCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                viewModel.oriFillMode = viewModel.FillMode;
                viewModel.oriSelectedTextureIndex = viewModel.SelectedTextTextureIndex;
            }
        }

        /// <summary>
        /// Puts the stored fill mode back. In texture mode, the index setter reapplies the stored
        /// texture under fromInner, so ClickApplied stays unset. Otherwise ChangeTextTextureIndex
        /// reapplies the stored index with the stored non-texture mode, and only resets the index
        /// when it is -1.
        /// </summary>
        class RestoreFillingTextureCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public RestoreFillingTextureCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                viewModel.FillMode = viewModel.oriFillMode;
                if (viewModel.FillMode == TextFillMode.FillModeTexture)
                {
                    viewModel.fromInner = true;
                    viewModel.SelectedTextTextureIndex = viewModel.oriSelectedTextureIndex;
                    viewModel.fromInner = false;
                }
                else
                {
                    viewModel.ChangeTextTextureIndex(viewModel.oriSelectedTextureIndex, viewModel.oriFillMode);
                }
            }
        }

        /// <summary>
        /// Outline counterpart of the text hover preview, with the same fill-mode-first ordering.
        /// </summary>
        class OutlineTextureOverCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public OutlineTextureOverCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                if (viewModel.MouseEntered)
                {
                    viewModel.OutlineFillMode = TextFillMode.FillModeTexture;
                    TextTexture tt = (TextTexture)parameter;
                    int tempIndex = viewModel.GetOutlineTextureIndex(tt.Texture);
                    if (tempIndex > -1)
                    {
                        viewModel.UpdateOutlineTexture(viewModel.Textures[tempIndex].Texture);
                    }
                }
            }
        }

        /// <summary>
        /// Records the outline fill mode and index in the same shared fields the text commands use.
        /// </summary>
        class StoreOutlineTextureCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public StoreOutlineTextureCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                viewModel.oriFillMode = viewModel.OutlineFillMode;
                viewModel.oriSelectedTextureIndex = viewModel.SelectedOutlineTextureIndex;
            }
        }

        /// <summary>
        /// Outline counterpart of RestoreFillingTextureCommand.
        /// </summary>
        class RestoreOutlineTextureCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public RestoreOutlineTextureCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                viewModel.OutlineFillMode = viewModel.oriFillMode;
                if (viewModel.OutlineFillMode == TextFillMode.FillModeTexture)
                {
                    viewModel.fromInner = true;
                    viewModel.SelectedOutlineTextureIndex = viewModel.oriSelectedTextureIndex;
                    viewModel.fromInner = false;
                }
                else
                {
                    viewModel.ChangeOutlineTextureIndex(viewModel.oriSelectedTextureIndex, viewModel.oriFillMode);
                }
            }
        }

        /// <summary>
        /// Binds the dialog to a single TextGradientColor instance read once, whose handler feeds
        /// edits straight back into this view model while the modal dialog is open. Tag receives a
        /// separate model built from the same starting values without that handler.
        /// IsFromGradientMoreDlg is set only for the dialog's lifetime.
        /// </summary>
        class OpenGradientColorPickerDialogCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public OpenGradientColorPickerDialogCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                GradientColorPickerDialog dlg = new GradientColorPickerDialog();
                var editColorViewModel = viewModel.TextGradientColor;
                if (editColorViewModel != null)
                {
                    editColorViewModel.IsFromGradientMoreDlg = true;
                }
                dlg.DataContext = editColorViewModel;
                dlg.Tag = new GradientColorViewModel(new ColorValueViewModel(viewModel._textColorValue, null, null, false, false),
                                new ColorValueViewModel((uint)ColorTranslator.TranslateMediaColorToWin32Color(viewModel.mTextGradientColor), null, null, false, false),
                                viewModel.mTextGradientAngle,
                                viewModel.FillMode == TextFillMode.FillModeRadient,
                                viewModel.FillMode, false);
                dlg.DlgList = viewModel.OpenDialogList;
                dlg.PrepareShow();
                viewModel.OpenDialogList.Add(dlg);
                dlg.Title = dlg.GetCombineTitle();
                dlg.ShowDialog();
                if (editColorViewModel != null)
                {
                    editColorViewModel.IsFromGradientMoreDlg = false;
                }
            }
        }

        /// <summary>
        /// No fill is expressed as solid fill in a transparent color. The dirty flag is set
        /// directly, so only TextColor is notified here, not TextImage.
        /// </summary>
        class SetNoFillingCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public SetNoFillingCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                viewModel.FillMode = TextFillMode.FillModeSolid;
                viewModel._textPropertyChanged = true;
                viewModel.SetTextColor((uint)ColorTranslator.TranslateMediaColorToWin32Color(System.Windows.Media.Colors.Transparent));
            }
        }

        /// <summary>
        /// Leaves the stored colors and gradient values in place; only the mode returns to solid.
        /// </summary>
        class SetFillingNoGradientCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public SetFillingNoGradientCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                viewModel.FillMode = TextFillMode.FillModeSolid;
                viewModel.TextPropertyChanged = true;
            }
        }
        /// <summary>
        /// Outline counterpart of the gradient dialog command, reading OutlineGradientColor once
        /// and building the Tag copy from the outline values.
        /// </summary>
        class OpenOutlineGradientColorPickerDialogCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public OpenOutlineGradientColorPickerDialogCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                GradientColorPickerDialog dlg = new GradientColorPickerDialog();
                var editColorViewModel = viewModel.OutlineGradientColor;
                if (editColorViewModel != null)
                {
                    editColorViewModel.IsFromGradientMoreDlg = true;
                }
                dlg.DataContext = editColorViewModel;
                dlg.Tag = new GradientColorViewModel(new ColorValueViewModel(viewModel._outlineColorValue, null, null, false, false),
                                new ColorValueViewModel((uint)ColorTranslator.TranslateMediaColorToWin32Color(viewModel.mOutlineGradientColor), null, null, false, false),
                                viewModel.mOutlineGradientAngle,
                                viewModel.OutlineFillMode == TextFillMode.FillModeRadient,  //the current filling mode indicates radient mode
                                viewModel.OutlineFillMode, false);
                dlg.DlgList = viewModel.OpenDialogList;
                dlg.PrepareShow();
                viewModel.OpenDialogList.Add(dlg);
                dlg.Title = dlg.GetCombineTitle();
                dlg.ShowDialog();
                if (editColorViewModel != null)
                {
                    editColorViewModel.IsFromGradientMoreDlg = false;
                }
            }
        }

        /// <summary>
        /// No outline is expressed as zero thickness plus a transparent outline color.
        /// </summary>
        class SetNoBorderCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public SetNoBorderCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                viewModel.OutlineThickness = 0;
                viewModel.TextPropertyChanged = true;
                viewModel.SetOutlineColor((uint)ColorTranslator.TranslateMediaColorToWin32Color(System.Windows.Media.Colors.Transparent));
            }
        }

        /// <summary>
        /// Keeps the outline colors and gradient values; only the outline mode returns to solid.
        /// </summary>
        class SetOutlineNoGradientCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public SetOutlineNoGradientCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                viewModel.OutlineFillMode = TextFillMode.FillModeSolid;
                viewModel.TextPropertyChanged = true;
            }
        }

        /// <summary>
        /// Clears the texture path as well as switching to solid fill, but leaves
        /// SelectedTextTextureIndex as it was.
        /// </summary>
        class SetNoFillingTextureCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public SetNoFillingTextureCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                viewModel.FillMode = TextFillMode.FillModeSolid;
                viewModel.Texture = null;
                viewModel.TextPropertyChanged = true;
            }
        }

        /// <summary>
        /// Outline counterpart of SetNoFillingTextureCommand; SelectedOutlineTextureIndex is left
        /// unchanged.
        /// </summary>
        class SetNoOutlineTextureCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public SetNoOutlineTextureCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                viewModel.OutlineFillMode = TextFillMode.FillModeSolid;
                viewModel.OutlineTexture = null;
                viewModel.TextPropertyChanged = true;
            }
        }

        /// <summary>
        /// Lets the user pick a single existing .jpg file, starting in the configured folder only
        /// when it names an existing directory. On OK, the file path becomes the texture directly.
        /// SelectedTextTextureIndex is not changed, and GetTextTextureIndex returns -1 for the path
        /// unless it equals a library entry.
        /// </summary>
        class SetFillingTextureFileCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public SetFillingTextureFileCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();                

                string initialDir = EditingSolution.Configuration.Editing.OpenFileDialogInitialDirectory;
                if (!string.IsNullOrEmpty(initialDir))
                {
                    DirectoryInfo d = new DirectoryInfo(initialDir);
                    if (d.Exists)
                    {
                        dlg.InitialDirectory = d.FullName;
                    }
                }

                dlg.Multiselect = false;
                dlg.RestoreDirectory = true;
                dlg.CheckFileExists = true;
                dlg.Filter = "jpg files (*.jpg)|*.jpg";
                dlg.FilterIndex = 1;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    viewModel.FillMode = TextFillMode.FillModeTexture;
                    viewModel.Texture = dlg.FileName;
                    viewModel.TextPropertyChanged = true;
                }
            }
        }

        /// <summary>
        /// Outline counterpart of the texture file command, with the same folder and filter rules.
        /// </summary>
        class SetOutlineTextureFileCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public SetOutlineTextureFileCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

                string initialDir = EditingSolution.Configuration.Editing.OpenFileDialogInitialDirectory;
                if (!string.IsNullOrEmpty(initialDir))
                {
                    DirectoryInfo d = new DirectoryInfo(initialDir);
                    if (d.Exists)
                    {
                        dlg.InitialDirectory = d.FullName;
                    }
                }

                dlg.Multiselect = false;
                dlg.RestoreDirectory = true;
                dlg.CheckFileExists = true;
                dlg.Filter = "jpg files (*.jpg)|*.jpg";
                dlg.FilterIndex = 1;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    viewModel.OutlineFillMode = TextFillMode.FillModeTexture;
                    viewModel.OutlineTexture = dlg.FileName;
                    viewModel.TextPropertyChanged = true;
                }
            }
        }
        /// <summary>
        /// ShadowValue is read once, so the dialog keeps the model that is subscribed to
        /// _shadowValue_PropertyChanged. StoreShadow runs before the dialog opens, so RestoreShadow
        /// gets the pre-edit values.
        /// </summary>
        class OpenShadowPickerDialogCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public OpenShadowPickerDialogCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                ShadowPickerDialog dlg = new ShadowPickerDialog();
                dlg.DataContext = viewModel.ShadowValue;
                viewModel.StoreShadow();

                dlg.DlgList = viewModel.OpenDialogList;
                dlg.PrepareShow();
                viewModel.OpenDialogList.Add(dlg);
                dlg.Title = dlg.GetCombineTitle();
                dlg.ShowDialog();
            }
        }
        /// <summary>
        /// No shadow is expressed as zero opacity plus a transparent shadow color; the shadow
        /// geometry and gradient are kept.
        /// </summary>
        class SetNoShadowCommand : ViewModelCommandBase<FontPropertyViewModel>
        {
            public SetNoShadowCommand(FontPropertyViewModel viewModel)
                : base(viewModel)
            {
            }
            public override void Execute(object parameter)
            {
                viewModel.mShadowOpacity = 0;
                viewModel.TextPropertyChanged = true;
                viewModel.SetShadowColor((uint)ColorTranslator.TranslateMediaColorToWin32Color(System.Windows.Media.Colors.Transparent));
            }
        }

        #endregion Commands

        #region Click “Applied” and Highlight texture behaviors definitions
        /// <summary>
        /// Set to true by the texture index setters for user-driven selections; this class only
        /// ever sets it, never clears it.
        /// </summary>
        public bool ClickApplied { get; set; }
        /// <summary>
        /// Set from outside; the hover commands preview a texture only while it is true.
        /// </summary>
        public bool MouseEntered { get; set; }

        #endregion Click “Applied” and Highlight texture behaviors definitions
    }
    #endregion
}
