using System;

namespace Ellemex.Framework.Toolkit.TreeProvider
{
    /// <summary>
    /// The known shell locations a tree node can stand for; None for any other item.
    /// </summary>
    public enum SpecialPlace
    {
        None,
        AppData,
        Desktop,
        Drives,
        Personal,
        MyMusic,
        MyPictures,
        MyVideo,
        NetHood,
        Network
    }
}
