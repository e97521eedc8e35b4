/*
 * Edits the shadow settings stored on a FontPropertyViewModel parent. Distance, smoothness and
 * opacity appear as percentages and the angle as a UI angle, and each setter writes straight
 * through to the parent's fields. A solid ColorValueViewModel and a GradientColorViewModel write
 * color, gradient color, gradient angle and fill mode back to the parent from their
 * PropertyChanged handlers. Nine outer-shadow presets map an index to fixed values. The
 * constructor works out which preset, if any, matches the parent's current values, then loads
 * thumbnail paths from an XML file. The store and restore commands take a snapshot of the parent's
 * shadow fields around a hover preview and put it back afterwards; the hover applies a preset
 * through SetToPreset without changing the selected index.
 */
using System;
using System.Collections.Generic;

using System.Windows.Media;
using System.Xml;
using System.IO;
using SelleVan.Common;
using SelleVan.Editing;
namespace SelleVan.EditingUI
{
    public sealed class ShadowValueViewModel : Common.ViewModelBase, IRealTimeApply
    {
        #region Fields

        /// <summary>
        /// The shadow values themselves live on this parent. This class keeps only the snapshot for
        /// store and restore, the cached angle and the color child view models.
        /// </summary>
        private readonly FontPropertyViewModel parent;

        private List<Double> _outerAngleList;

        List<String> _outerAngleToolTipList;
        private int _selectedOuterShadowIndex = -1;

        /// <summary>
        /// Both paths are appended to Common.AppData.EffectsConfigFolder in LoadXmlConfigFile.
        /// </summary>
        private const String PRESET_SHADOW_RESOURCE = @"\Texts\Fonts\Shadow\PresetShadows.xml";
        private const String PRESET_SHADOW_THUMBNAIL_FOLDER = @"\Texts\Fonts\Shadow\";
        private List<String> _presetShadowThumbnailList = new List<String>();

        private bool fromInner = false;
        private ColorValueViewModel _shadowValueColor;
        private GradientColorViewModel _gradientColor;
        private double _angle;

        /// <summary>
        /// Raw parent values captured by StoreShadowData and written back by RestoreShadowData.
        /// They are not percentages and not UI angles.
        /// </summary>
        private double storeDistance;
        private double storeAngle;
        private double storeSmooth;
        private double storeOpacity;

        private int storeIndex = -1;

        private uint storeShadowColorValue;
        private TextFillMode storeFillMode = (TextFillMode)(-1);

        #endregion

        #region constructions
        public ShadowValueViewModel(FontPropertyViewModel fontVM)
        {
            parent = fontVM;
            // Nine entries that line up with the tooltip list. The -1 at index 4 marks the
            // centered preset, which SetToPreset and GetIndexOfPreset handle separately.
            _outerAngleList = new List<Double> { 0, 45, 90, 135, -1 , 180, 225, 270, 315 };

            _outerAngleToolTipList = new List<string>
            {
                NVResources.Strings.EditingUIShadowOffsetRightToolTip,
                NVResources.Strings.EditingUIShadowOffsetDiagonalTopRightToolTip,
                NVResources.Strings.EditingUIShadowOffsetTopToolTip,
                NVResources.Strings.EditingUIShadowOffsetDiagonalTopLeftToolTip,
                NVResources.Strings.EditingUIShadowOffsetCenterToolTip,
                NVResources.Strings.EditingUIShadowOffsetLeftToolTip,
                NVResources.Strings.EditingUIShadowOffsetDiagonalBottomLeftToolTip,
                NVResources.Strings.EditingUIShadowOffsetBottomToolTip,
                NVResources.Strings.EditingUIShadowOffsetDiagonalBottomRightToolTip,
            };

            // Subscribed so that a "SelectedColor" change writes the fill mode and the color back
            // to the parent.
            _shadowValueColor = new ColorValueViewModel(fontVM.ShadowColor._color, null, parent, false, true);
            _shadowValueColor.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_shadowValueColor_PropertyChanged);

            // The gradient's top color is the solid shadow color, and its bottom color is the
            // parent's media gradient color converted to a Win32 value. Index checking is on, so
            // its angle selection shows only in Gradient mode.
            _gradientColor = new GradientColorViewModel(
                    new ColorValueViewModel(_shadowValueColor._color, null, null, false, false),
                    new ColorValueViewModel((uint)Common.ColorTranslator.TranslateMediaColorToWin32Color(parent.mShadowGradientColor), null, null, false, false),
                    parent.mShadowGradientAngle,
                                    parent.ShadowFillMode == TextFillMode.Gradient,
                                    parent.ShadowFillMode,

                                    true
                    );
            _gradientColor.PropertyChanged += _gradientColor_PropertyChanged;

            // Seeds _angle from the parent's raw angle. The Angle getter returns _angle directly
            // only when it equals 360.
            this._angle = parent.mShadowAngle;

            // fromInner keeps ClickApplied false. The setter also calls SetToPreset, which writes
            // a matched preset's own values again, while -1 changes nothing.
            fromInner = true;
            SelectedOuterShadowIndex = GetIndexOfPreset();

            fromInner = false;
            // The thumbnail list stays empty until this call.
            LoadXmlConfigFile();
        }
        #endregion

        #region properties

        public FontPropertyViewModel Parent
        {
            get { return this.parent; }
        }

        public List<Double> OuterAngleList
        {
            get { return _outerAngleList; }
        }

        public List<String> OuterAngleToolTipList
        {
            get { return _outerAngleToolTipList; }
        }

        public List<String> PresetShadowThumbnailList
        {
            get { return _presetShadowThumbnailList; }
        }

        public int SelectedOuterShadowIndex
        {
            get { return _selectedOuterShadowIndex; }
            set
            {
                // The index is stored before the preset is applied. A negative value is stored but
                // changes no shadow values.
                _selectedOuterShadowIndex = value;
                SetToPreset(value);

                OnPropertyChanged("SelectedOuterShadowIndex");
                if (!fromInner)
                {
                    ClickApplied = true;
                }
            }
        }

        public ColorValueViewModel ShadowValueColor
        {
            get
            {
                // The cached child is reused only while its color equals the parent's stored
                // color. Otherwise it is unsubscribed and disposed, and a new subscribed child is
                // built from the parent's value, so a change made on the parent, for example by a
                // preset or a restore, appears on the next read.
                if (_shadowValueColor != null)
                {
                    if (_shadowValueColor._color != parent._shadowColorValue)
                    {
                        _shadowValueColor.PropertyChanged -= _shadowValueColor_PropertyChanged;
                        _shadowValueColor.Dispose();
                    }
                    else
                        return _shadowValueColor;
                }

                _shadowValueColor = new ColorValueViewModel(parent._shadowColorValue, null, parent, false, true);
                _shadowValueColor.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_shadowValueColor_PropertyChanged);
                return _shadowValueColor;
            }

            set
            {
                // The given instance replaces the cached one, and its color is copied to the
                // parent. ShadowColor is raised for listeners of the shown color.
                _shadowValueColor = value;
                this.parent._shadowColorValue = _shadowValueColor._color;
                OnPropertyChanged("ShadowValueColor");
                OnPropertyChanged("ShadowColor");
            }
        }

        public GradientColorViewModel GradientColor
        {
            get
            {
                // Each read unsubscribes and disposes the previous gradient view model and builds
                // a new one from the parent's current values. It reads ShadowValueColor first, so
                // the top color matches the parent's solid color.
                if (_gradientColor != null)
                {
                    _gradientColor.PropertyChanged -= _gradientColor_PropertyChanged;
                    _gradientColor.Dispose();
                }
                _gradientColor = new GradientColorViewModel(new ColorValueViewModel(ShadowValueColor._color, null, null, false, false),
                                                            new ColorValueViewModel((uint)Common.ColorTranslator.TranslateMediaColorToWin32Color(parent.mShadowGradientColor), null, null, false, false),
                                                                parent.mShadowGradientAngle,
                                                            parent.ShadowFillMode == TextFillMode.Gradient,
                                                            parent.ShadowFillMode,

                                                            true
                                                            );
                _gradientColor.PropertyChanged += _gradientColor_PropertyChanged;
                return _gradientColor;
            }

            set
            {
                _gradientColor = value;
                // The gradient's top color becomes the parent's solid shadow color.
                this.parent._shadowColorValue = _gradientColor.TopColor._color;

                OnPropertyChanged("GradientColor");
                OnPropertyChanged("ShadowColor");
            }
        }

        public double Distance
        {
            // The parent stores fractions and the UI shows percentages. A parent value of 0.1
            // reads as 10, and setting 50 stores 0.5.
            get { return parent.mShadowDistance * 100; }
            set
            {
                parent.mShadowDistance = value / 100;
                OnPropertyChanged("Distance");
            }
        }

        public double Angle
        {
            get
            {
                // A cached 360 is returned as it stands. Any other angle is converted back from
                // the parent's stored value, so _angle matters only for 360.
                if (_angle == 360)
                {
                    return _angle;
                }
                return AnglePropertyHelper.ConvertToUIAngle(parent.mShadowAngle); }
            set
            {
                this._angle = value;
                // The parent keeps the value converted by ConvertToEERadian, and ConvertToUIAngle
                // reverses it on read.
                parent.mShadowAngle = AnglePropertyHelper.ConvertToEERadian(value);
                OnPropertyChanged("Angle");
            }
        }

        public double Smooth
        {
            get { return parent.mShadowSmooth * 100; }
            set
            {
                parent.mShadowSmooth = value / 100;
                OnPropertyChanged("Smooth");
            }
        }

        public double Opacity
        {
            get { return parent.mShadowOpacity * 100; }
            set
            {
                parent.mShadowOpacity = value / 100;
                OnPropertyChanged("Opacity");
            }
        }
        #endregion
        #region ICommands

        public System.Windows.Input.ICommand IOpenGradientColorPickerDialogCommand
        {
            get { return new OpenGradientColorPickerDialogCommand(this); }
        }

        public System.Windows.Input.ICommand ISetNoGradientCommand
        {
            get { return new SetNoGradientCommand(this); }
        }

        public System.Windows.Input.ICommand IShadowOverCommand
        {
            get { return new ShadowOverCommand(this); }
        }

        #region
        public System.Windows.Input.ICommand IStoreShadowCommand
        {
            get { return new StoreShadowCommand(this); }
        }

        public System.Windows.Input.ICommand IRestoreShadowCommand
        {
            get { return new RestoreShadowCommand(this); }
        }
        #endregion

        #endregion

        public bool ClickApplied { get; set; }
        public bool MouseEntered { get; set; }

        #region internal classes

        private class OpenGradientColorPickerDialogCommand : Common.ViewModelCommandBase<ShadowValueViewModel>
        {
            public OpenGradientColorPickerDialogCommand(ShadowValueViewModel viewModel)
                : base(viewModel)
            { }
            public override void Execute(object parameter)
            {
                // Shows the gradient picker modally on a newly built GradientColor.
                // IsFromGradientMoreDlg is set on it while the dialog is up and cleared after
                // ShowDialog returns. Tag gets a separate copy with new color children, the same
                // angle and mode, and index checking off. The dialog is added to the parent's
                // OpenDialogList after PrepareShow, and its apply button is hidden.
                GradientColorPickerDialog dlg = new GradientColorPickerDialog();
                GradientColorViewModel glvm = this.viewModel.GradientColor;
                if (glvm != null) { glvm.IsFromGradientMoreDlg = true; }
                dlg.DataContext = glvm;
                dlg.Tag = new GradientColorViewModel(
                    new ColorValueViewModel(glvm.TopColor._color, null, null, false, false),
                    new ColorValueViewModel(glvm.BottomColor._color, null, null, false, false),
                    glvm.Angle,
                    viewModel.Parent.ShadowFillMode == TextFillMode.Gradient,
                    viewModel.Parent.ShadowFillMode,
                    false);
                FontPropertyViewModel fp = this.viewModel.parent;
                dlg.DlgList = fp.OpenDialogList;
                dlg.PrepareShow();
                fp.OpenDialogList.Add(dlg);
                dlg.ApplyButton.Visibility = System.Windows.Visibility.Collapsed;
                dlg.Title = dlg.GetCombineTitle();
                dlg.ShowDialog();
                if (glvm != null) { glvm.IsFromGradientMoreDlg = false; }

            }
        }

        private class SetNoGradientCommand : Common.ViewModelCommandBase<ShadowValueViewModel>
        {
            public SetNoGradientCommand(ShadowValueViewModel viewModel)
                : base(viewModel)
            { }


            public override void Execute(object parameter)
            {
                // Switches the parent to no gradient and raises a "NoShadowGradient" notification
                // for bindings that listen for that name.
                viewModel.parent.ShadowFillMode = TextFillMode.NoGradient;
                viewModel.OnPropertyChanged("NoShadowGradient");
            }
        }

        private class StoreShadowCommand : Common.ViewModelCommandBase<ShadowValueViewModel>
        {
            public StoreShadowCommand(ShadowValueViewModel viewModel)
                : base(viewModel)
            { }
            public override void Execute(object parameter)
            {
                this.viewModel.StoreShadowData();
            }
        }

        private class RestoreShadowCommand : Common.ViewModelCommandBase<ShadowValueViewModel>
        {
            public RestoreShadowCommand(ShadowValueViewModel viewModel)
                : base(viewModel)
            { }
            public override void Execute(object parameter)
            {
                this.viewModel.RestoreShadowData();
            }
        }

        private class ShadowOverCommand : Common.ViewModelCommandBase<ShadowValueViewModel>
        {
            public ShadowOverCommand(ShadowValueViewModel viewModel)
                : base(viewModel)
            { }
            public override void Execute(object parameter)
            {
                // Hover preview, which runs only while MouseEntered is set. The parameter is a
                // thumbnail path, and its position in PresetShadowThumbnailList is used as the
                // OuterAngleList index. The selected index and ClickApplied are not changed. A
                // path that is not in the list gives -1, and nothing changes.
                if (viewModel.MouseEntered)
                {
                    int index = this.viewModel.PresetShadowThumbnailList.IndexOf((String)parameter);
                    this.viewModel.fromInner = true;
                    this.viewModel.SetToPreset(index);
                    this.viewModel.fromInner = false;
                }
            }
        }
        #endregion

        #region methods

        public void StoreShadowData()
        {
            // Captures the selected index and the parent's raw shadow fields. RestoreShadowData
            // writes them back.
            this.storeIndex = SelectedOuterShadowIndex;
            this.storeDistance = this.parent.mShadowDistance;
            this.storeAngle = this.parent.mShadowAngle;
            this.storeSmooth = this.parent.mShadowSmooth;
            this.storeOpacity = this.parent.mShadowOpacity;
            this.storeShadowColorValue = this.parent._shadowColorValue;
            this.storeFillMode = this.parent.ShadowFillMode;
        }

        public void RestoreShadowData()
        {
            // Writes the snapshot back to the parent. Re-selecting the stored index then applies
            // that preset again through SetToPreset when the index is 0 or more, replacing the
            // restored values with the preset's. fromInner keeps ClickApplied false. Angle is
            // raised by hand because mShadowAngle was written directly, not through the Angle
            // setter.
            this.parent.mShadowDistance = this.storeDistance;
            this.parent.mShadowAngle = this.storeAngle;
            this.parent.mShadowSmooth = this.storeSmooth;
            this.parent.mShadowOpacity = this.storeOpacity;
            this.parent._shadowColorValue = this.storeShadowColorValue;
            this.parent.ShadowFillMode = this.storeFillMode;
            this.fromInner = true;
            this.SelectedOuterShadowIndex = this.storeIndex;
            this.fromInner = false;
            OnPropertyChanged("Angle");
        }
        private void SetToPreset(int index)
        {
            // Each preset sets black, 100% opacity and no gradient. Index 4 (angle -1) sets angle
            // 0, smooth 100 and distance 0. The others use their list angle with smooth 50 and
            // distance 10, so index 2 gives Angle 90 and the parent gets 0.5 and 0.1.
            if (index >= 0)
            {
                // set the index item on preset
                parent._shadowColorValue = (uint)Common.ColorTranslator.TranslateMediaColorToWin32Color(Colors.Black);
                Opacity = 100;
                parent.ShadowFillMode = TextFillMode.NoGradient;
                double angle = OuterAngleList[index];

                if (angle == -1)
                {
                    Angle = 0;
                    Smooth = 100;
                    Distance = 0;
                }
                else
                {
                    Angle = angle;
                    Smooth = 50;
                    Distance = 10;
                }
            }
        }

        private int GetIndexOfPreset()
        {
            // Reverses SetToPreset and needs exact matches. After the color, opacity and fill mode
            // checks, the UI angle is looked up in the list. Smooth 50 with distance 10 returns
            // that index. Smooth 100 with distance 0 returns 4; for example, angle 0 is found at
            // index 0, and since index 4 sets angle 0, the result is 4. Anything else gives -1.
            if (_shadowValueColor._color == 0 && Opacity == 100 && parent.ShadowFillMode == TextFillMode.NoGradient)
            {
                int index = _outerAngleList.IndexOf(Angle);
                if (index > -1)
                {
                    if (Smooth == 50 && Distance == 10)
                    { return index; }
                    else if (Smooth == 100 && Distance == 0)
                    { return 4; }
                }
            }
            return -1;
        }

        #endregion

        #region privates

        private void LoadXmlConfigFile()
        {
            // Malformed XML, a missing file or folder, and the other reader errors caught below
            // are ignored. Any thumbnails added before the failure are kept, so the list may be
            // partial or empty.
            try
            {
                XmlTextReader xmlReader = new XmlTextReader(Common.AppData.EffectsConfigFolder + PRESET_SHADOW_RESOURCE);
                // With no resolver, external resources referenced by the XML are not fetched.
                xmlReader.XmlResolver = null;
                String targetFolder = Common.AppData.EffectsConfigFolder + PRESET_SHADOW_THUMBNAIL_FOLDER;
                while (xmlReader.Read())
                {
                    XmlNodeType nType = xmlReader.NodeType;
                    if (nType == System.Xml.XmlNodeType.Element)
                    {

                        if (xmlReader.Name == "Angle")
                        {
                            while (xmlReader.Read())
                            {
                                String name = xmlReader.Name;
                                // The inner loop ends at the matching Angle end tag, so only
                                // Thumbnail elements inside an Angle element are collected. Each
                                // one is prefixed with the thumbnail folder.
                                if (name == "Angle" && xmlReader.NodeType == System.Xml.XmlNodeType.EndElement)
                                    break;

                                nType = xmlReader.NodeType;
                                if (nType == System.Xml.XmlNodeType.Element)
                                {
                                    if (name == "Thumbnail")
                                    { _presetShadowThumbnailList.Add(targetFolder + xmlReader.ReadElementContentAsString()); }
                                }
                            }
                        }
                    }
                }
            }
            catch (XmlException) { }
            catch (FileNotFoundException) { }
            catch (DirectoryNotFoundException) { }
            catch (InvalidOperationException) { }
            catch (UriFormatException) { }
        }

        private void _shadowValueColor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ColorValueViewModel colorViewModel = sender as ColorValueViewModel;
            // Only "SelectedColor" is handled. It copies the child's fill mode and color to the
            // parent and raises ShadowColor.
            switch (e.PropertyName)
            {
                case "SelectedColor":
                    parent.ShadowFillMode = colorViewModel.CurrentFillMode;
                    parent._shadowColorValue = colorViewModel._color;
                    OnPropertyChanged("ShadowColor");
                    break;
            }
        }

        private void _gradientColor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            GradientColorViewModel gcvm = sender as GradientColorViewModel;
            // The fill mode is copied to the parent on every notification, whatever its name. The
            // four listed names also copy the top color, the converted bottom color and the angle.
            parent.ShadowFillMode = gcvm.CurrentFillMode;
            switch (e.PropertyName)
            {
                case "TopColor":
                case "BottomColor":
                case "Angle":
                case "SelectedAngleIndex":
                    parent._shadowColorValue = gcvm.TopColor._color;
                    parent.mShadowGradientColor = Common.ColorTranslator.TranslateWin32ColorToMediaColor((int)gcvm.BottomColor._color);
                    parent.mShadowGradientAngle = gcvm.Angle;
                    OnPropertyChanged("ShadowColor");
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
