/*
 * Converts editing settings and title types between a native options struct and managed
 * TitleOptions objects, and ties the mini hub service's close and files-added events to handlers
 * on this class. The static constructor runs Init before first use; Init takes the service
 * singleton and subscribes both handlers, and Exit removes those same handlers. The two options
 * methods copy the movie name and the same seven enum fields in opposite directions, and do
 * nothing when the managed object is null. ExpressProxy only keeps the native interface pointer it
 * is given.
 */
using SelleVan.Common;
using SelleVan.EditingUI;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.InteropServices.ComTypes;

public partial class InteropHelper
{
    #region filed
    internal unsafe static IExpressInterface* _miniHubProxyNotify;
    internal static MiniHubService _miniHubWrapper = null;
    internal static bool _openMediaBrowserIsEnabled = true;
    #endregion

    #region public methods
    static InteropHelper()
    {
        Init();
    }
    #endregion

    #region private methods
    /// <summary>
    /// Each call adds another subscription, so Init and Exit must stay paired or the handlers run
    /// more than once per event.
    /// </summary>
    internal static void Init()
    {
        _miniHubWrapper = MiniHubService.Instance;
        _miniHubWrapper.Closed += OnNotifyMiniHubClose;
        _miniHubWrapper.FilesAdded += OnNotifyMiniHubFilesAdd;
    }

    internal static void Exit()
    {
        _miniHubWrapper.Closed -= OnNotifyMiniHubClose;
        _miniHubWrapper.FilesAdded -= OnNotifyMiniHubFilesAdd;
    }

    internal unsafe static void TransEditingOptions(EditingOptions* editingOptions, TitleOptions timelineOptions)
    {
        if (timelineOptions != null)
        {
            // With a capacity below 8 the characters are read in place from the start of the
            // struct itself; otherwise they are read through the Data pointer. The managed string
            // ends at the first null character.
            char* pMovieName = editingOptions->MovieName.Capacity < 8 ? (char*)editingOptions : (char*)editingOptions->MovieName.Data;
            timelineOptions.MovieName = new String(pMovieName);
            // Enum.ToObject keeps integers that no member of the enum defines, so unknown native
            // values pass through as they are.
            timelineOptions.MovieType = (OptionsMovieType)Enum.ToObject(typeof(OptionsMovieType), editingOptions->MovieType);
            timelineOptions.Resolution = (OptionsResolution)Enum.ToObject(typeof(OptionsResolution), editingOptions->Resolution);
            timelineOptions.FrameRate = (OptionsFrameRate)Enum.ToObject(typeof(OptionsFrameRate), editingOptions->FrameRate);
            timelineOptions.VideoMode = (OptionsVideoMode)Enum.ToObject(typeof(OptionsVideoMode), editingOptions->VideoMode);
            timelineOptions.AspectRatio = (OptionsAspectRatio)Enum.ToObject(typeof(OptionsAspectRatio), editingOptions->AspectRatio);
            timelineOptions.SampleRate = (OptionsSampleRate)Enum.ToObject(typeof(OptionsSampleRate), editingOptions->SampleRate);
            timelineOptions.AudioFormat = (OptionsAudioFormat)Enum.ToObject(typeof(OptionsAudioFormat), editingOptions->AudioFormat);
        }
    }

    internal unsafe static void TransTimelineOptions(TitleOptions timelineOptions, EditingOptions* editingOptions)
    {
        if (timelineOptions != null)
        {
            // The movie name is written through the start of the struct, viewed as a string.
            MarshalString(timelineOptions.MovieName, (std.StdString*)editingOptions);
            editingOptions->MovieType = (int)timelineOptions.MovieType;
            editingOptions->Resolution = (int)timelineOptions.Resolution;
            editingOptions->FrameRate = (int)timelineOptions.FrameRate;
            editingOptions->VideoMode = (int)timelineOptions.VideoMode;
            editingOptions->AspectRatio = (int)timelineOptions.AspectRatio;
            editingOptions->SampleRate = (int)timelineOptions.SampleRate;
            editingOptions->AudioFormat = (int)timelineOptions.AudioFormat;
        }
    }

    /// <summary>
    /// FREE_EDIT maps to MOVIE and NORMAL maps to PHOTO; any other value, including PURE_AUDIO,
    /// falls through to AUDIO.
    /// </summary>
    internal static TitleType TransEditingTitleType(EditingTitleType type)
    {
        if (type == EditingTitleType.EDITING_TITLE_TYPE_FREE_EDIT)
        {
            return TitleType.TITLE_TYPE_MOVIE;
        }
        else if (type == EditingTitleType.EDITING_TITLE_TYPE_NORMAL)
        {
            return TitleType.TITLE_TYPE_PHOTO;
        }
        else
        {
            return TitleType.TITLE_TYPE_AUDIO;
        }
    }

    /// <summary>
    /// This is the reverse of TransEditingTitleType. PURE_AUDIO comes back as AUDIO and then
    /// returns to PURE_AUDIO, but AUDIO or any unknown type is written as PURE_AUDIO.
    /// </summary>
    internal unsafe static void TransTimelineTitleType(TitleType type, EditingTitleType* titleType)
    {
        if (type == TitleType.TITLE_TYPE_MOVIE)
        {
            *titleType = EditingTitleType.EDITING_TITLE_TYPE_FREE_EDIT;
        }
        else
        {
            *titleType = (type == TitleType.TITLE_TYPE_PHOTO) ? EditingTitleType.EDITING_TITLE_TYPE_NORMAL : EditingTitleType.EDITING_TITLE_TYPE_PURE_AUDIO;
        }
    }

    #endregion
}


public partial class ExpressProxy : IExpressFunctions
{
    private unsafe IExpressInterface* m_expressInterface;

    /// <summary>
    /// The pointer is stored as given, with no null check.
    /// </summary>
    public unsafe ExpressProxy(IExpressInterface* e)
    {
        this.m_expressInterface = e;
    }

}
