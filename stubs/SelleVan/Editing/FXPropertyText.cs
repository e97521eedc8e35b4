// Stand-in for the editing engine's FXPropertyText: a text effect property with its fill, outline and shadow; it keeps what is set and raises the change.

namespace SelleVan.Editing
{
    public class FXPropertyText : FXProperty
    {
        private string _value;
        private FXFontInfo _fontInfo;
        private TextAlignment _alignment;
        private uint _color;
        private TextFillMode _fillMode;
        private double _opacity;
        private double _gradientAngle;
        private uint _gradientColor;
        private string _texture;
        private int _tileTex;
        private uint _outlineColor;
        private TextFillMode _outlineFillMode;
        private double _outlineOpacity;
        private double _outlineThickness;
        private double _outlineGradientAngle;
        private uint _outlineGradientColor;
        private string _outlineTexture;
        private int _outlineTileTex;
        private uint _shadowColor;
        private TextFillMode _shadowFillMode;
        private double _shadowOpacity;
        private double _shadowAngle;
        private double _shadowDistance;
        private double _shadowSmooth;
        private double _shadowGradientAngle;
        private uint _shadowGradientColor;

        public string Value
        {
            get { return _value; }
            set
            {
                RecordChange(_value, value, v => Value = v);
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        public FXFontInfo FontInfo
        {
            get { return _fontInfo; }
            set
            {
                RecordChange(_fontInfo, value, v => FontInfo = v);
                _fontInfo = value;
                OnPropertyChanged("FontInfo");
            }
        }

        public TextAlignment Alignment
        {
            get { return _alignment; }
            set
            {
                RecordChange(_alignment, value, v => Alignment = v);
                _alignment = value;
                OnPropertyChanged("Alignment");
            }
        }

        public uint Color
        {
            get { return _color; }
            set
            {
                RecordChange(_color, value, v => Color = v);
                _color = value;
                OnPropertyChanged("Color");
            }
        }

        public TextFillMode FillMode
        {
            get { return _fillMode; }
            set
            {
                RecordChange(_fillMode, value, v => FillMode = v);
                _fillMode = value;
                OnPropertyChanged("FillMode");
            }
        }

        public double Opacity
        {
            get { return _opacity; }
            set
            {
                RecordChange(_opacity, value, v => Opacity = v);
                _opacity = value;
                OnPropertyChanged("Opacity");
            }
        }

        public double GradientAngle
        {
            get { return _gradientAngle; }
            set
            {
                RecordChange(_gradientAngle, value, v => GradientAngle = v);
                _gradientAngle = value;
                OnPropertyChanged("GradientAngle");
            }
        }

        public uint GradientColor
        {
            get { return _gradientColor; }
            set
            {
                RecordChange(_gradientColor, value, v => GradientColor = v);
                _gradientColor = value;
                OnPropertyChanged("GradientColor");
            }
        }

        public string Texture
        {
            get { return _texture; }
            set
            {
                RecordChange(_texture, value, v => Texture = v);
                _texture = value;
                OnPropertyChanged("Texture");
            }
        }

        public int TileTex
        {
            get { return _tileTex; }
            set
            {
                RecordChange(_tileTex, value, v => TileTex = v);
                _tileTex = value;
                OnPropertyChanged("TileTex");
            }
        }

        public uint OutlineColor
        {
            get { return _outlineColor; }
            set
            {
                RecordChange(_outlineColor, value, v => OutlineColor = v);
                _outlineColor = value;
                OnPropertyChanged("OutlineColor");
            }
        }

        public TextFillMode OutlineFillMode
        {
            get { return _outlineFillMode; }
            set
            {
                RecordChange(_outlineFillMode, value, v => OutlineFillMode = v);
                _outlineFillMode = value;
                OnPropertyChanged("OutlineFillMode");
            }
        }

        public double OutlineOpacity
        {
            get { return _outlineOpacity; }
            set
            {
                RecordChange(_outlineOpacity, value, v => OutlineOpacity = v);
                _outlineOpacity = value;
                OnPropertyChanged("OutlineOpacity");
            }
        }

        public double OutlineThickness
        {
            get { return _outlineThickness; }
            set
            {
                RecordChange(_outlineThickness, value, v => OutlineThickness = v);
                _outlineThickness = value;
                OnPropertyChanged("OutlineThickness");
            }
        }

        public double OutlineGradientAngle
        {
            get { return _outlineGradientAngle; }
            set
            {
                RecordChange(_outlineGradientAngle, value, v => OutlineGradientAngle = v);
                _outlineGradientAngle = value;
                OnPropertyChanged("OutlineGradientAngle");
            }
        }

        public uint OutlineGradientColor
        {
            get { return _outlineGradientColor; }
            set
            {
                RecordChange(_outlineGradientColor, value, v => OutlineGradientColor = v);
                _outlineGradientColor = value;
                OnPropertyChanged("OutlineGradientColor");
            }
        }

        public string OutlineTexture
        {
            get { return _outlineTexture; }
            set
            {
                RecordChange(_outlineTexture, value, v => OutlineTexture = v);
                _outlineTexture = value;
                OnPropertyChanged("OutlineTexture");
            }
        }

        public int OutlineTileTex
        {
            get { return _outlineTileTex; }
            set
            {
                RecordChange(_outlineTileTex, value, v => OutlineTileTex = v);
                _outlineTileTex = value;
                OnPropertyChanged("OutlineTileTex");
            }
        }

        public uint ShadowColor
        {
            get { return _shadowColor; }
            set
            {
                RecordChange(_shadowColor, value, v => ShadowColor = v);
                _shadowColor = value;
                OnPropertyChanged("ShadowColor");
            }
        }

        public TextFillMode ShadowFillMode
        {
            get { return _shadowFillMode; }
            set
            {
                RecordChange(_shadowFillMode, value, v => ShadowFillMode = v);
                _shadowFillMode = value;
                OnPropertyChanged("ShadowFillMode");
            }
        }

        public double ShadowOpacity
        {
            get { return _shadowOpacity; }
            set
            {
                RecordChange(_shadowOpacity, value, v => ShadowOpacity = v);
                _shadowOpacity = value;
                OnPropertyChanged("ShadowOpacity");
            }
        }

        public double ShadowAngle
        {
            get { return _shadowAngle; }
            set
            {
                RecordChange(_shadowAngle, value, v => ShadowAngle = v);
                _shadowAngle = value;
                OnPropertyChanged("ShadowAngle");
            }
        }

        public double ShadowDistance
        {
            get { return _shadowDistance; }
            set
            {
                RecordChange(_shadowDistance, value, v => ShadowDistance = v);
                _shadowDistance = value;
                OnPropertyChanged("ShadowDistance");
            }
        }

        public double ShadowSmooth
        {
            get { return _shadowSmooth; }
            set
            {
                RecordChange(_shadowSmooth, value, v => ShadowSmooth = v);
                _shadowSmooth = value;
                OnPropertyChanged("ShadowSmooth");
            }
        }

        public double ShadowGradientAngle
        {
            get { return _shadowGradientAngle; }
            set
            {
                RecordChange(_shadowGradientAngle, value, v => ShadowGradientAngle = v);
                _shadowGradientAngle = value;
                OnPropertyChanged("ShadowGradientAngle");
            }
        }

        public uint ShadowGradientColor
        {
            get { return _shadowGradientColor; }
            set
            {
                RecordChange(_shadowGradientColor, value, v => ShadowGradientColor = v);
                _shadowGradientColor = value;
                OnPropertyChanged("ShadowGradientColor");
            }
        }

        /// <summary>
        /// Whether the text may run over several lines (titles) or stays on one (names, counters).
        /// </summary>
        public bool IsMultiLine { get; set; }
    }
}
