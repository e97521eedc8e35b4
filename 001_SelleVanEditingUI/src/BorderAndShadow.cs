namespace SelleVan.EditingUI
{
    /// <summary>
    /// Specifies snap orientation.
    /// </summary>
    enum SnapOrientation
    {
        /// <summary>
        /// Unknown is the default value when no snap orientation is set.
        /// </summary>
        Unknown,

        /// <summary>
        /// Horizontal orientation
        /// </summary>
        Horizontal,

        /// <summary>
        /// Vertical orientation
        /// </summary>
        Vertical
    }

    /// <summary>
    /// Specifies snap position type.
    /// </summary>
    enum SnapPositionType
    {
        /// <summary>
        /// Unknown is the default value when no snap position type is set.
        /// </summary>
        Unknown,

        /// <summary>
        /// Point
        /// </summary>
        Point,

        /// <summary>
        /// Line
        /// </summary>
        Line,

        /// <summary>
        /// GuideLine
        /// </summary>
        GuideLine
    }

    /// <summary>
    /// Specifies snap source type.
    /// </summary>
    enum SnapSourceType
    {
        /// <summary>
        /// Unknown is the default value; the other values name the edge or centre a snap is
        /// measured from.
        /// </summary>
        Unknown,

        /// <summary>
        /// Top
        /// </summary>
        Top,

        /// <summary>
        /// Center
        /// </summary>
        Center,

        /// <summary>
        /// Bottom
        /// </summary>
        Bottom,

        /// <summary>
        /// Left
        /// </summary>
        Left,

        /// <summary>
        /// Right
        /// </summary>
        Right
    }
}
