/*
 * Answers which frame rates, default frame rate, resolutions, audio formats and pixel aspect ratio
 * apply to a video mode and resolution, or to a set of title options. The frame-rate tables are
 * keyed by InputFormat pairs and the resolution table by movie type. Each is a static dictionary
 * built on first access and then shared by all callers. Lookups hand back the stored list or
 * collection itself, not a copy, so a caller that changes a returned list changes it for every
 * later lookup. A missing key gives an empty frame-rate list, a default rate of 25, or an
 * ArgumentException for resolutions. The two TryGetPAR overloads hold the same pixel-aspect rules,
 * one over SampleFormat/VideoRatio and one over OptionsVideoMode/OptionsAspectRatio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelleVan.Common;
using System.Collections.ObjectModel;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Pairs a sample format with a resolution to use as a dictionary key. It declares no custom
    /// equality, so the default value-type equality compares both fields, and two separately built
    /// keys with the same pair find the same entry.
    /// </summary>
    public struct InputFormat
    {
        public SampleFormat VFormat;
        public VideoResolution VResolution;

        public InputFormat(SampleFormat f, VideoResolution r)
        {
            VFormat = f;
            VResolution = r;
        }
    }

    /// <summary>
    /// Define the valid frame rates via different video mode (PAL NTSC) and resolution
    /// the first key is a struct of Video Mode and Resolution
    /// the second value is a list of valid frame rates
    /// </summary>
    public static class FormatOptions
    {
        #region Frame Rate

        /// <summary>
        /// Null until FramerateOptionsDictionary is first read; after that it holds every supported
        /// pair with its list of allowed rates, in the order listed below.
        /// </summary>
        private static Dictionary<InputFormat, List<double>> _optionDic;
        /// <summary>
        /// The getter builds the table on its first read, so callers never see null; later reads
        /// return the same instance.
        /// </summary>
        internal static Dictionary<InputFormat, List<double>> FramerateOptionsDictionary
        {
            get
            {
                if (_optionDic == null)
                {
                    InitializeOptionDic();
                }
                return _optionDic;
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a key that already exists, so each format/resolution pair may
        /// appear only once below. A duplicate entry would make the first read of
        /// FramerateOptionsDictionary throw.
        /// </summary>
        private static void InitializeOptionDic()
        {
            if (_optionDic == null)
            {                 
                _optionDic = new Dictionary<InputFormat, List<double>>();
            }

            // Emptying the table first lets a second call rebuild it instead of failing on the
            // first Add of an existing key.
            _optionDic.Clear();

            // for PAL
            _optionDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_D1_1_8),
                new List<double>() { 25 });

            _optionDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_D1_1_4),
                new List<double>() { 25 });

            // PAL half-D1 lists 24 and 50 but not 25, so GetAllValidFrameRates(PAL, V_D1_1_2)
            // returns exactly {24, 50}.
            _optionDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_D1_1_2),
                new List<double>() { 24, 50 });

            _optionDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_SCREEN_HD),
                new List<double>() { 24, 25, 50 });

            _optionDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_ONE_HD),
                new List<double>() { 24, 25, 50 });

            _optionDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_PS3),
                new List<double>() { 24, 25, 50 });

            // PAL pairs only with V_Mobile_PAL and NTSC only with V_Mobile_NTSC; a PAL request
            // with V_Mobile_NTSC has no entry and yields an empty list.
            _optionDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_Mobile_PAL),
                new List<double>() { 24, 25, 50 });

            // 1080
            _optionDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_HD1080_INTERNET),
                new List<double>() { 24, 25, 50 });

            _optionDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_H264_HD1080),
                new List<double>() { 24, 25, 50 });

            _optionDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_HD1080I),
                new List<double>() { 24, 25, 50 });

            // for NTSC
            _optionDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_D1_1_8),
                new List<double>() { 29.97 });

            _optionDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_D1_1_4),
                new List<double>() { 29.97 });

            // NTSC rates are stored as rounded decimals (23.976, 29.97, 59.94), so a caller that
            // compares them with == must use these exact literals.
            _optionDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_D1_1_2),
                new List<double>() { 23.976, 59.94});  

            _optionDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_SCREEN_HD),
                new List<double>() { 23.976, 29.97, 59.94 });

            _optionDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_ONE_HD),
                new List<double>() { 23.976, 29.97, 59.94 });

            _optionDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_PS3),
                new List<double>() { 23.976, 29.97, 59.94 });

            _optionDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_Mobile_NTSC),
                new List<double>() { 23.976, 29.97, 59.94 });
  
            // 1080
            _optionDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_HD1080_INTERNET),
               new List<double>() { 23.976, 29.97, 59.94 });

            _optionDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_H264_HD1080),
                new List<double>() { 23.976, 29.97, 59.94 });

            _optionDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_HD1080I),
                new List<double>() { 23.976, 29.97, 59.94 });

            // Mixed
            _optionDic.Add(new InputFormat(SampleFormat.PAL_NTSC, VideoResolution.V_D1_1_8),
                new List<double>() { 25, 29.97 });

            _optionDic.Add(new InputFormat(SampleFormat.PAL_NTSC, VideoResolution.V_D1_1_4),
                new List<double>() { 25, 29.97 });

            // Mixed entries list rates from both modes in the order written here, and callers
            // receive them in this order, unsorted.
            _optionDic.Add(new InputFormat(SampleFormat.PAL_NTSC, VideoResolution.V_D1_1_2),
                new List<double>() {  23.976, 24 , 50,  59.94});

            _optionDic.Add(new InputFormat(SampleFormat.PAL_NTSC, VideoResolution.V_SCREEN_HD),
                new List<double>() { 23.976, 24, 25, 50, 29.97, 59.94 });

            _optionDic.Add(new InputFormat(SampleFormat.PAL_NTSC, VideoResolution.V_ONE_HD),
                new List<double>() {  23.976, 24, 25, 50, 29.97, 59.94 });

            // Mixed mode has an entry for V_Mobile_PAL but none for V_Mobile_NTSC, so PAL_NTSC
            // with V_Mobile_NTSC returns an empty list.
            _optionDic.Add(new InputFormat(SampleFormat.PAL_NTSC, VideoResolution.V_Mobile_PAL),
                new List<double>() { 23.976, 24, 25, 50, 29.97, 59.94 });

            // 1080
            _optionDic.Add(new InputFormat(SampleFormat.PAL_NTSC, VideoResolution.V_HD1080_INTERNET),
                new List<double>() { 23.976, 24, 25, 50, 29.97, 59.94 });

            _optionDic.Add(new InputFormat(SampleFormat.PAL_NTSC, VideoResolution.V_H264_HD1080),
                new List<double>() { 23.976, 24, 25, 50, 29.97, 59.94 });

            _optionDic.Add(new InputFormat(SampleFormat.PAL_NTSC, VideoResolution.V_HD1080I),
                new List<double>() { 23.976, 24, 25, 50, 29.97, 59.94 });

            _optionDic.Add(new InputFormat(SampleFormat.PAL_NTSC, VideoResolution.V_PS3),
                new List<double>() { 23.976, 24, 25, 50, 29.97, 59.94 });

            // V_DVD10 appears only under PAL_NTSC, so GetAllValidFrameRates returns an empty list
            // for PAL or NTSC with V_DVD10, even though the default table has values for those two
            // pairs.
            _optionDic.Add(new InputFormat(SampleFormat.PAL_NTSC, VideoResolution.V_DVD10),
                new List<double>() { 8, 12, 15, 20, 23.976, 24, 25, 29.97, 30, 50, 59.94, 60 });
        }

        /// <summary>
        /// Get valid frame rates from video mode and resolution
        /// </summary>
        /// <param name="vFormat">Video Mode</param>
        /// <param name="vResolution">Resolution</param>
        /// <returns>list of valid frame rates.</returns>
        public static List<double> GetAllValidFrameRates(SampleFormat vFormat, VideoResolution vResolution)
        {
            // Empty VR menu
            if (vResolution == VideoResolution.V_EMPTY)
            {
                // V_EMPTY is answered before the table is consulted, and the answer is a new list
                // each time. PAL gives {25}, NTSC gives {29.97}, and any other format, including
                // PAL_NTSC, falls through to {25, 29.97}.
                if (vFormat == SampleFormat.PAL)
                    return new List<double> { 25 };
                if (vFormat == SampleFormat.NTSC)
                    return new List<double> { 29.97 };
                return new List<double> { 25, 29.97 };
            }

            InputFormat f = new InputFormat(vFormat, vResolution);
            // A hit returns the stored list itself, so changes to it persist in the table. A miss
            // returns a new empty list rather than null, so callers can iterate without a null
            // check.
            if (FramerateOptionsDictionary.ContainsKey(f))
            {
                return FramerateOptionsDictionary[f];
            }
            return new List<double>();
        }
        #endregion

        #region Default Frame Rate
        /// <summary>
        /// Null until FramerateDefaultDictionary is first read; it maps a format/resolution pair to
        /// the single rate to preselect.
        /// </summary>
        private static Dictionary<InputFormat, double> _defaultDic;
        /// <summary>
        /// Built on first read in the same way as FramerateOptionsDictionary. The two tables are
        /// independent and cover different sets of keys.
        /// </summary>
        internal static Dictionary<InputFormat, double> FramerateDefaultDictionary
        {
            get
            {
                if (_defaultDic == null)
                {
                    InitializeDefaultDic();
                }
                return _defaultDic;
            }
        }

        /// <summary>
        /// The same one-Add-per-key rule applies as in InitializeOptionDic: a repeated pair would
        /// throw when the table is first built.
        /// </summary>
        private static void InitializeDefaultDic()
        {
            if (_defaultDic == null)
            {
                _defaultDic = new Dictionary<InputFormat, double>();
            }

            // Clearing first makes a repeated call rebuild the table instead of throwing on a
            // duplicate key.
            _defaultDic.Clear();

            // PAL
            _defaultDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_D1_1_8),
                25);

            _defaultDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_D1_1_4),
                25);

            // For half-D1 the default is 50 for PAL and 59.94 for NTSC, not the base rate used by
            // the other resolutions.
            _defaultDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_D1_1_2),
                50);

            _defaultDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_SCREEN_HD),
                25);

            _defaultDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_ONE_HD),
                25);

            _defaultDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_Mobile_PAL),
                25);

            _defaultDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_HD1080_INTERNET),
                25);

            _defaultDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_H264_HD1080),
                25);

            _defaultDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_HD1080I),
                25);

            // The PAL and NTSC V_DVD10 defaults have no matching entry in the options table for
            // the same pair.
            _defaultDic.Add(new InputFormat(SampleFormat.PAL, VideoResolution.V_DVD10),
                25);

            // NTSC

            _defaultDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_D1_1_8),
                29.97);

            _defaultDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_D1_1_4),
                29.97);

            _defaultDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_D1_1_2),
                59.94);

            _defaultDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_SCREEN_HD),
                29.97);

            _defaultDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_ONE_HD),
                29.97);

            _defaultDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_Mobile_NTSC),
                29.97);

            _defaultDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_HD1080_INTERNET),
                29.97);

            _defaultDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_H264_HD1080),
                29.97);

            _defaultDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_HD1080I),
                29.97);

            _defaultDic.Add(new InputFormat(SampleFormat.NTSC, VideoResolution.V_DVD10),
                29.97);

            // Mixed
            _defaultDic.Add(new InputFormat(SampleFormat.PAL_NTSC, VideoResolution.V_DVD10),
                25);
        }

        /// <summary>
        /// Any pair missing from the table falls back to 25, whatever the mode. For example, NTSC
        /// with V_PS3 has no default entry and returns 25, a value absent from its allowed list
        /// {23.976, 29.97, 59.94}. The result is therefore not guaranteed to be a member of
        /// GetAllValidFrameRates for the same arguments.
        /// </summary>
        public static double GetDefaultFrameRate(SampleFormat vFormat, VideoResolution vResolution)
        {
            InputFormat f = new InputFormat(vFormat, vResolution);
            if (FramerateDefaultDictionary.ContainsKey(f))
            {
                return FramerateDefaultDictionary[f];
            }
            return 25;
        }

        #endregion

        #region Pixel Aspect Ratio
        /// <summary>
        /// Only exact sizes count: PAL 720x576, 704x576 or 352x288, and NTSC 720x480, 704x480 or
        /// 352x240. &amp;&amp; binds tighter than ||, so each width/height test is one pair. Any
        /// other format value, PAL_NTSC included, returns false.
        /// </summary>
        private static bool IsTVFormat(SampleFormat format, int width, int height)
        {
            if (format == SampleFormat.PAL)
            {
                if (width == 720 && height == 576
                    || width == 704 && height == 576
                    || width == 352 && height == 288)
                {
                    return true;
                }
            }
            else if (format == SampleFormat.NTSC)
            {
                if (width == 720 && height == 480
                    || width == 704 && height == 480
                    || width == 352 && height == 240)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// par is set to 1.0 before any test, so every false return leaves it meaning square
        /// pixels. A true return needs a 4:3 or 16:9 ratio together with one of the TV sizes
        /// accepted by IsTVFormat.
        /// </summary>
        public static bool TryGetPAR(SampleFormat format, VideoRatio ratio,int width, int height, out double par)
        {
            par = 1.0;

            if (ratio == VideoRatio.VR_4_3)
            {
                if (IsTVFormat(format, width, height))
                {
                    // IsTVFormat only passes PAL or NTSC, so the else branch here is NTSC. The
                    // double cast avoids integer division, which would give 1 and 0. Example: PAL
                    // 720x576 at 4:3 gives 12/11 ≈ 1.0909; NTSC gives 10/11 ≈ 0.9091.
                    par = (format == SampleFormat.PAL ? 
                        (double)12 / 11 : (double)10 / 11);
                    return true;
                }
            }
            else if (ratio == VideoRatio.VR_16_9)
            {
                if (IsTVFormat(format, width, height))
                {
                    // 16:9 scales the 4:3 value by 4/3 in effect: PAL 16/11 ≈ 1.4545 and NTSC
                    // 40/33 ≈ 1.2121. For example, PAL 720x576 at 16:9 returns true with par =
                    // 16/11.
                    par = format == SampleFormat.PAL ? 
                        (double)16 / 11 : (double)40 / 33;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Options Frame Rate
        /// <summary>
        /// Resolves the allowed rates from title options in three ways. FrameRateSource gives an
        /// empty list. A fixed rate gives a one-element list holding that rate converted to double.
        /// Auto or Original maps mode, resolution and aspect ratio onto an InputFormat and looks it
        /// up in the options table. Unlike the SampleFormat overload, this path has no V_EMPTY
        /// shortcut.
        /// </summary>
        internal static List<double> GetAllValidFrameRates(TitleOptions option)
        {
            OptionsFrameRate fr = option.FrameRate;
            if (fr == OptionsFrameRate.FrameRateSource  )
            {
                return new List<double>();
            }
            else if (fr != OptionsFrameRate.AutoFrameRate &&
                fr != OptionsFrameRate.OriginalFrameRate)
            {
                // Any value other than the three named ones is treated as a fixed rate, so
                // TitleOptionConverter.FrameRateToDouble must handle every remaining enum value.
                return new List<double> 
                { TitleOptionConverter.FrameRateToDouble(fr) };
            }
            else
            {
                OptionsResolution res = option.Resolution;
                OptionsVideoMode mode = option.VideoMode;
                // The resolution depends on the aspect ratio as well as on option.Resolution, so
                // the same resolution option can map to different table keys for 4:3 and 16:9.
                InputFormat f = new InputFormat(
                    TimelineFormatConverter.ConvertToVideoFormat(mode),
                    TimelineFormatConverter.ConvertToVideoResolution(res, option.AspectRatio));
                if (FramerateOptionsDictionary.ContainsKey(f))
                {
                    return FramerateOptionsDictionary[f];
                }
            }
            // Reached only when the mapped pair is not in the table; a new empty list is returned
            // rather than null.
            return new List<double>();
        }

        /// <summary>
        /// Only NTSC changes the value. In NTSC, ForceFrameRate30 becomes 29.97, ForceFrameRate60
        /// becomes 59.94, and OriginalFrameRate_29_97 becomes the pull-up variant. Every other
        /// rate, and every rate under any other mode, is returned unchanged.
        /// </summary>
        internal static OptionsFrameRate ConvertFrameRateFromVideoMode(
            OptionsFrameRate frameRate, OptionsVideoMode videoMode)
        {
            switch (frameRate)
            {
                case (OptionsFrameRate.ForceFrameRate30):
                    if (videoMode == OptionsVideoMode.NTSC)
                    {
                        return OptionsFrameRate.ForceFrameRate29_97;
                    }
                    return frameRate;

                case (OptionsFrameRate.ForceFrameRate60):
                    if (videoMode == OptionsVideoMode.NTSC)
                    {
                        return OptionsFrameRate.ForceFrameRate59_94;
                    }
                    return frameRate;

                case (OptionsFrameRate.OriginalFrameRate_29_97):
                    if (videoMode == OptionsVideoMode.NTSC)
                    {
                        return OptionsFrameRate.OriginalFrameRate_2997_PULLUP;
                    }
                    return frameRate;

                default:
                    return frameRate;
            }
        }
        #endregion

        #region Resolution
        /// <summary>
        /// Fills the per-movie-type resolution lists with the shared PredefinedMovieResolutions
        /// instances. The same object appears in several collections, so a change to one
        /// MovieResolution shows up under every movie type that lists it. Clear before Add again
        /// prevents a duplicate-key exception if the method is run twice.
        /// </summary>
        static void InitializeResolutionDic()
        {
            
            if (_resOptionsDic == null)
            {
                _resOptionsDic = new Dictionary<OptionsMovieType, ObservableCollection<MovieResolution>>();
            }

            _resOptionsDic.Clear();

            _resOptionsDic.Add(OptionsMovieType.DVD, 
                new ObservableCollection<MovieResolution>() { PredefinedMovieResolutions.D1_1_4 });
            _resOptionsDic.Add(OptionsMovieType.VCD, 
                new ObservableCollection<MovieResolution>() {
                    PredefinedMovieResolutions.D1_2_3_AspectRatio_4_3,
                    PredefinedMovieResolutions.D1_2_3_AspectRatio_16_9});
            _resOptionsDic.Add(OptionsMovieType.TVStandard,
                new ObservableCollection<MovieResolution>() 
                { 
                    PredefinedMovieResolutions.TVStandard_720_576_AspectRation_4_3,
                    PredefinedMovieResolutions.TVStandard_720_576_AspectRation_16_9,
                    PredefinedMovieResolutions.TVStandard_704_576_AspectRation_4_3,
                    PredefinedMovieResolutions.TVStandard_704_576_AspectRation_16_9,
                    PredefinedMovieResolutions.D1_1_2,
                    PredefinedMovieResolutions.D1_1_4});
            _resOptionsDic.Add(OptionsMovieType.DESIGNEDBLURAY,
                new ObservableCollection<MovieResolution>() 
                {
                    PredefinedMovieResolutions.TVStandard_720_576_AspectRation_4_3,
                    PredefinedMovieResolutions.TVStandard_720_576_AspectRation_16_9,
                    PredefinedMovieResolutions.TVStandard_704_576_AspectRation_4_3,
                    PredefinedMovieResolutions.TVStandard_704_576_AspectRation_16_9,
                    PredefinedMovieResolutions.D1_1_2,
                    PredefinedMovieResolutions.D1_1_4 });

            // BluRay lists the same six resolutions in the same order as DESIGNEDBLURAY and
            // TVStandard, but as a separate collection instance.
            _resOptionsDic.Add(OptionsMovieType.BluRay,
                new ObservableCollection<MovieResolution>() 
                { 
                    PredefinedMovieResolutions.TVStandard_720_576_AspectRation_4_3,
                    PredefinedMovieResolutions.TVStandard_720_576_AspectRation_16_9,
                    PredefinedMovieResolutions.TVStandard_704_576_AspectRation_4_3,
                    PredefinedMovieResolutions.TVStandard_704_576_AspectRation_16_9,
                    PredefinedMovieResolutions.D1_1_2,
                    PredefinedMovieResolutions.D1_1_4});

            _resOptionsDic.Add(OptionsMovieType.Philips,
                new ObservableCollection<MovieResolution>() 
                {
                    PredefinedMovieResolutions.TVStandard_720_576_AspectRation_4_3,
                    PredefinedMovieResolutions.TVStandard_720_576_AspectRation_16_9,
                    PredefinedMovieResolutions.D1_1_2});


            // The two professional Blu-ray types are the only ones offering the HDTV resolutions.
            // They list the HD sizes first and the 720x576 sizes after them.
            _resOptionsDic.Add(OptionsMovieType.ProfessionalBluRayInterIlaced,
                new ObservableCollection<MovieResolution>() 
                {
                    PredefinedMovieResolutions.HDTV_FullHD,
                    PredefinedMovieResolutions.HDTV_Normal,
                    PredefinedMovieResolutions.HDTV_Basic,
                    PredefinedMovieResolutions.TVStandard_720_576_AspectRation_16_9,
                    PredefinedMovieResolutions.TVStandard_720_576_AspectRation_4_3});
            _resOptionsDic.Add(OptionsMovieType.ProfessionalBluRayProgressive,
               new ObservableCollection<MovieResolution>() 
               {
                    PredefinedMovieResolutions.HDTV_FullHD,
                    PredefinedMovieResolutions.HDTV_Normal,
                    PredefinedMovieResolutions.HDTV_Basic,                            
                    PredefinedMovieResolutions.TVStandard_720_576_AspectRation_16_9,
                    PredefinedMovieResolutions.TVStandard_720_576_AspectRation_4_3});

        }

        /// <summary>
        /// Initialization is triggered by checking the field directly, since there is no lazy
        /// property here. The returned ObservableCollection is the stored instance. A movie type
        /// with no entry throws ArgumentException instead of returning an empty collection.
        /// </summary>
        public static ObservableCollection<MovieResolution> GetAllValidResolutions(TitleOptions option)
        {
            if(_resOptionsDic == null)
            {
                InitializeResolutionDic();
            }

            if (_resOptionsDic.ContainsKey(option.MovieType))
                return _resOptionsDic[option.MovieType];

            throw new ArgumentException("Invalid movie type.");
        }
        /// <summary>
        /// Declared after its first use, which is legal for a static field. It stays null until
        /// GetAllValidResolutions is first called.
        /// </summary>
        private static Dictionary<OptionsMovieType, ObservableCollection<MovieResolution>> _resOptionsDic;
        #endregion

        #region Audio

        /// <summary>
        /// The global 5.1 switch is checked first: when it is off, every movie type gets stereo
        /// only. When it is on, VCD and DVD still get stereo only, and all other types get stereo
        /// plus 5.1. Both results are shared static collections.
        /// </summary>
        public static ObservableCollection<OptionsAudioFormat> GetAllValidAudioFormats(TitleOptions option)
        {           
            if (!TimelineDefaultSetting.IsChannel_5_1_Enabled())
                return _audioFormatsWithout_5_1;

            OptionsMovieType type = option.MovieType;
            if (type == OptionsMovieType.VCD || type == OptionsMovieType.DVD)
                return _audioFormatsWithout_5_1;
            else
                return _audioFormatsWith_5_1;
        }

        /// <summary>
        /// Set by a static field initializer, so it exists before any method runs, unlike the
        /// lazily built dictionaries above.
        /// </summary>
        static ObservableCollection<OptionsAudioFormat> _audioFormatsWithout_5_1
            = new ObservableCollection<OptionsAudioFormat>(){OptionsAudioFormat.Stereo};

        static ObservableCollection<OptionsAudioFormat> _audioFormatsWith_5_1
            = new ObservableCollection<OptionsAudioFormat>() 
            {OptionsAudioFormat.Stereo, OptionsAudioFormat.Surround5_1};
        #endregion

        #region H.264 Pixel Aspect Ratio
        /// <summary>
        /// Applies the same six exact width/height pairs as the SampleFormat overload, keyed on
        /// OptionsVideoMode. Any mode other than PAL or NTSC returns false.
        /// </summary>
        private static bool IsTVFormat(OptionsVideoMode format, int width, int height)
        {
            if (format == OptionsVideoMode.PAL)
            {
                if (width == 720 && height == 576
                    || width == 704 && height == 576
                    || width == 352 && height == 288)
                {
                    return true;
                }
            }
            else if (format == OptionsVideoMode.NTSC)
            {
                if (width == 720 && height == 480
                    || width == 704 && height == 480
                    || width == 352 && height == 240)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gives the same results as the SampleFormat/VideoRatio overload for the options enums:
        /// 12/11 or 10/11 for 4:3, and 16/11 or 40/33 for 16:9. par stays 1.0 whenever it returns
        /// false.
        /// </summary>
        public static bool TryGetPAR(OptionsVideoMode format, OptionsAspectRatio ratio, int width, int height, out double par)
        {
            par = 1.0;

            if (ratio == OptionsAspectRatio._4_3)
            {
                if (IsTVFormat(format, width, height))
                {
                    // The else branch is NTSC, because IsTVFormat rejects every other mode; the
                    // double casts keep the division fractional.
                    par = (format == OptionsVideoMode.PAL ?
                        (double)12 / 11 : (double)10 / 11);
                    return true;
                }
            }
            else if (ratio == OptionsAspectRatio._16_9)
            {
                if (IsTVFormat(format, width, height))
                {
                    par = format == OptionsVideoMode.PAL ?
                        (double)16 / 11 : (double)40 / 33;
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
