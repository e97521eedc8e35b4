using System;

namespace SelleVan.Common
{
    /// <summary>
    /// A width and height pair: a frame size, or a pixel sample ratio in VMDHelper's table.
    /// Two values are equal when both numbers are equal.
    /// </summary>
    public struct VMDResolution
    {
        private int _width;
        private int _height;

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        /// <summary>
        /// A frame taller than it is wide.
        /// </summary>
        public bool IsPortraitVideo
        {
            get { return _height > _width; }
        }

        public static VMDResolution FromInt(int width, int height)
        {
            VMDResolution res = new VMDResolution();
            res._width = width;
            res._height = height;
            return res;
        }

        public static bool operator ==(VMDResolution a, VMDResolution b)
        {
            return a._width == b._width && a._height == b._height;
        }

        public static bool operator !=(VMDResolution a, VMDResolution b)
        {
            return !(a == b);
        }

        /// <summary>
        /// The larger frame is the one with more pixels.
        /// </summary>
        public static bool operator >(VMDResolution a, VMDResolution b)
        {
            return (long)a._width * a._height > (long)b._width * b._height;
        }

        public static bool operator <(VMDResolution a, VMDResolution b)
        {
            return b > a;
        }

        public override bool Equals(object obj)
        {
            return obj is VMDResolution && this == (VMDResolution)obj;
        }

        public override int GetHashCode()
        {
            return _width * 397 ^ _height;
        }

        public override string ToString()
        {
            return string.Format("{0}x{1}", _width, _height);
        }
    }

    /// <summary>
    /// A display aspect ratio kept as width:height (16:9, 4:3, 9:16, 2:1, 221:100).
    /// </summary>
    public struct VMDAspectRatio
    {
        private int _width;
        private int _height;

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        public double DoubleValue
        {
            get { return _height == 0 ? 0d : (double)_width / _height; }
        }

        public bool Is16x9
        {
            get { return _width * 9 == _height * 16 && _height != 0; }
        }

        public bool Is4x3
        {
            get { return _width * 3 == _height * 4 && _height != 0; }
        }

        public bool Is9x16
        {
            get { return _width * 16 == _height * 9 && _height != 0; }
        }

        public bool Is2x1
        {
            get { return _width == _height * 2 && _height != 0; }
        }

        public bool Is221x100
        {
            get { return _width * 100 == _height * 221 && _height != 0; }
        }

        /// <summary>
        /// Any of the wide ratios: 16:9, 2:1 or 2.21:1.
        /// </summary>
        public bool IsWildScreen
        {
            get { return Is16x9 || Is2x1 || Is221x100; }
        }

        public static VMDAspectRatio FromInt(int width, int height)
        {
            VMDAspectRatio ar = new VMDAspectRatio();
            ar._width = width;
            ar._height = height;
            return ar;
        }

        public static VMDAspectRatio From16x9()
        {
            return FromInt(16, 9);
        }

        public static VMDAspectRatio From4x3()
        {
            return FromInt(4, 3);
        }

        public static VMDAspectRatio From9x16()
        {
            return FromInt(9, 16);
        }

        /// <summary>
        /// Unknown and Custom have no fixed ratio and give 0:0.
        /// </summary>
        public static VMDAspectRatio FromAspectRatio(AspectRatio aspectRatio)
        {
            switch (aspectRatio)
            {
                case AspectRatio.AR_4_3:
                    return From4x3();
                case AspectRatio.AR_16_9:
                    return From16x9();
                case AspectRatio.AR_2_1:
                    return FromInt(2, 1);
                case AspectRatio.AR_221x100:
                    return FromInt(221, 100);
                default:
                    return new VMDAspectRatio();
            }
        }

        public static bool operator ==(VMDAspectRatio a, VMDAspectRatio b)
        {
            return a._width == b._width && a._height == b._height;
        }

        public static bool operator !=(VMDAspectRatio a, VMDAspectRatio b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is VMDAspectRatio && this == (VMDAspectRatio)obj;
        }

        public override int GetHashCode()
        {
            return _width * 397 ^ _height;
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}", _width, _height);
        }
    }

    /// <summary>
    /// Frames per second.
    /// </summary>
    public struct VMDFrameRate
    {
        private double _value;

        public double DoubleValue
        {
            get { return _value; }
        }

        public static VMDFrameRate FromDouble(double value)
        {
            VMDFrameRate rate = new VMDFrameRate();
            rate._value = value;
            return rate;
        }

        public static bool operator ==(VMDFrameRate a, VMDFrameRate b)
        {
            return a._value == b._value;
        }

        public static bool operator !=(VMDFrameRate a, VMDFrameRate b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is VMDFrameRate && this == (VMDFrameRate)obj;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }
    }

    /// <summary>
    /// Progressive or interlaced frames.
    /// </summary>
    public struct VMDFrameStruct
    {
        public bool IsInterlaced { get; set; }
    }

    /// <summary>
    /// Audio samples per second.
    /// </summary>
    public struct VMDSamplingRate
    {
        public int Value { get; set; }
    }

    /// <summary>
    /// Length of a stream in 100-nanosecond units.
    /// </summary>
    public struct VMDDuration
    {
        public long Value { get; set; }
    }

    /// <summary>
    /// Bits per second.
    /// </summary>
    public struct VMDBitrate
    {
        public long Value { get; set; }
    }

    /// <summary>
    /// Number of audio channels.
    /// </summary>
    public struct VMDAudioChannel
    {
        public int Value { get; set; }

        public static bool operator ==(VMDAudioChannel a, VMDAudioChannel b)
        {
            return a.Value == b.Value;
        }

        public static bool operator !=(VMDAudioChannel a, VMDAudioChannel b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is VMDAudioChannel && this == (VMDAudioChannel)obj;
        }

        public override int GetHashCode()
        {
            return Value;
        }
    }

    /// <summary>
    /// Bits per pixel of an image.
    /// </summary>
    public struct VMDColorDepth
    {
        public int Value { get; set; }
    }

    /// <summary>
    /// Rotation of an image in degrees.
    /// </summary>
    public struct VMDOrientation
    {
        public int Value { get; set; }
    }

    /// <summary>
    /// The MIME type of a media file.
    /// </summary>
    public struct VMDMimeType
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// The codec or container format name of a stream.
    /// </summary>
    public struct VMDStreamFormat
    {
        public string Value { get; set; }

        /// <summary>
        /// The format's name as shown to the user (the Value, or empty).
        /// </summary>
        public string DisplayString
        {
            get { return Value ?? string.Empty; }
        }
    }
}
