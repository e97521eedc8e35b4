/*
 * Declares three enumerations used for thumbnails: a scale of sizes, a set of extraction options
 * that can be combined, and the kind of thumbnail provider. The first two carry ComVisible and a
 * fixed Guid so COM callers see them, while ThumbnailProviderType has neither attribute.
 */
using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
    /// <summary>
    /// Defines size enumeration.
    /// </summary>
    [ComVisible(true)]
    [Guid("7F14C433-BCDB-4223-8752-51878610489A")]
    public enum ThumbnailSize
    {
        None = 0,

        Pico = 1,

        Nano = 2,

        Micro = 3,

        Mini = 4,

        Small = 5,

        Large = 6
    }

    /// <summary>
    /// Thumbnail extraction flags.
    /// </summary>
    [Flags]
    [ComVisible(true)]
    [Guid("76B31272-62B4-497E-8464-33B065FCF458")]
    public enum ThumbnailExtraction
    {
        /// <summary>
        /// Each option is a separate power of two, so options combine with bitwise OR; for example
        /// CreateOnly | IgnoreTimestamp is 2 + 8 = 10, and None (0) means no option is set.
        /// </summary>
        None = 0,

        OutOfProcess = 1,

        CreateOnly = 2,

        DoNotCreate = 4,

        IgnoreTimestamp = 8,
    }


    /// <summary>
    /// Define the type of the thumbnail provider.
    /// </summary>
    public enum ThumbnailProviderType
    {
        Provider2011 = 0,
        StreamProvider2011Wrapper = 1,
        StreamProviderOnProvider2011 = 2,
        DummyThumbnailProvider1 = 3,
        DummyThumbnailProvider2 = 4,
        DummyThumbnailProvider3 = 5,
        DummyThumbnailProvider4 = 6,
        DummyThumbnailProvider5 = 7,
        DummyThumbnailProvider6 = 8,
        StreamProvider1 = 9,
    }
}
