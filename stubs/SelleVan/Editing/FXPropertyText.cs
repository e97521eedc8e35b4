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
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        public FXFontInfo FontInfo
        {
            get { return _fontInfo; }
            set
            {
                _fontInfo = value;
                OnPropertyChanged("FontInfo");
            }
        }

        public TextAlignment Alignment
        {
            get { return _alignment; }
            set
            {
                _alignment = value;
                OnPropertyChanged("Alignment");
            }
        }

        public uint Color
        {
            get { return _color; }
            set
            {
                _color = value;
                OnPropertyChanged("Color");
            }
        }

        public TextFillMode FillMode
        {
            get { return _fillMode; }
            set
            {
                _fillMode = value;
                OnPropertyChanged("FillMode");
            }
        }

        public double Opacity
        {
            get { return _opacity; }
            set
            {
                _opacity = value;
                OnPropertyChanged("Opacity");
            }
        }

        public double GradientAngle
        {
            get { return _gradientAngle; }
            set
            {
                _gradientAngle = value;
                OnPropertyChanged("GradientAngle");
            }
        }

        public uint GradientColor
        {
            get { return _gradientColor; }
            set
            {
                _gradientColor = value;
                OnPropertyChanged("GradientColor");
            }
        }

        public string Texture
        {
            get { return _texture; }
            set
            {
                _texture = value;
                OnPropertyChanged("Texture");
            }
        }

        public int TileTex
        {
            get { return _tileTex; }
            set
            {
                _tileTex = value;
                OnPropertyChanged("TileTex");
            }
        }

        public uint OutlineColor
        {
            get { return _outlineColor; }
            set
            {
                _outlineColor = value;
                OnPropertyChanged("OutlineColor");
            }
        }

        public TextFillMode OutlineFillMode
        {
            get { return _outlineFillMode; }
            set
            {
                _outlineFillMode = value;
                OnPropertyChanged("OutlineFillMode");
            }
        }

        public double OutlineOpacity
        {
            get { return _outlineOpacity; }
            set
            {
                _outlineOpacity = value;
                OnPropertyChanged("OutlineOpacity");
            }
        }

        public double OutlineThickness
        {
            get { return _outlineThickness; }
            set
            {
                _outlineThickness = value;
                OnPropertyChanged("OutlineThickness");
            }
        }

        public double OutlineGradientAngle
        {
            get { return _outlineGradientAngle; }
            set
            {
                _outlineGradientAngle = value;
                OnPropertyChanged("OutlineGradientAngle");
            }
        }

        public uint OutlineGradientColor
        {
            get { return _outlineGradientColor; }
            set
            {
                _outlineGradientColor = value;
                OnPropertyChanged("OutlineGradientColor");
            }
        }

        public string OutlineTexture
        {
            get { return _outlineTexture; }
            set
            {
                _outlineTexture = value;
                OnPropertyChanged("OutlineTexture");
            }
        }

        public int OutlineTileTex
        {
            get { return _outlineTileTex; }
            set
            {
                _outlineTileTex = value;
                OnPropertyChanged("OutlineTileTex");
            }
        }

        public uint ShadowColor
        {
            get { return _shadowColor; }
            set
            {
                _shadowColor = value;
                OnPropertyChanged("ShadowColor");
            }
        }

        public TextFillMode ShadowFillMode
        {
            get { return _shadowFillMode; }
            set
            {
                _shadowFillMode = value;
                OnPropertyChanged("ShadowFillMode");
            }
        }

        public double ShadowOpacity
        {
            get { return _shadowOpacity; }
            set
            {
                _shadowOpacity = value;
                OnPropertyChanged("ShadowOpacity");
            }
        }

        public double ShadowAngle
        {
            get { return _shadowAngle; }
            set
            {
                _shadowAngle = value;
                OnPropertyChanged("ShadowAngle");
            }
        }

        public double ShadowDistance
        {
            get { return _shadowDistance; }
            set
            {
                _shadowDistance = value;
                OnPropertyChanged("ShadowDistance");
            }
        }

        public double ShadowSmooth
        {
            get { return _shadowSmooth; }
            set
            {
                _shadowSmooth = value;
                OnPropertyChanged("ShadowSmooth");
            }
        }

        public double ShadowGradientAngle
        {
            get { return _shadowGradientAngle; }
            set
            {
                _shadowGradientAngle = value;
                OnPropertyChanged("ShadowGradientAngle");
            }
        }

        public uint ShadowGradientColor
        {
            get { return _shadowGradientColor; }
            set
            {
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
