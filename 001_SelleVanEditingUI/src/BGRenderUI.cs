/*
 * Defines TimePair, a value type holding a timeline start and duration in milliseconds, and
 * BGRender, which holds one TimePair as a background image's timing.
 */
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    #region TimePair
    /// <summary>
    /// 保存时间信息的基本数据结构
    /// </summary>
    public struct TimePair
    {
        private long _start; /// 时间轴起始时间（单位：毫秒）
        private long _duration; /// 时间轴持续时间（单位：毫秒）

        public long Start { get { return _start; } set { _start = value; } } /// 时间轴起始时间（单位：毫秒）
        public long Duration {get {return _duration;} set {_duration = value;}} /// 时间轴持续时间（单位：毫秒）

        public TimePair(long start, long duration)
        {
            _start = start;
            _duration = duration;
        }
    }
    #endregion TimePair

    #region BGRennder
    /// <summary>
    /// 背景图片的时间信息类
    /// </summary>
    public class BGRender
    {
        private TimePair _time;
        /// <summary>
        /// TimePair is a struct, so Time returns a copy; to change the timing, assign a whole new
        /// TimePair.
        /// </summary>
        public TimePair Time { get { return _time; } set { _time = value; } }

        public BGRender(TimePair time)
        {
            _time = time;
        }
    }
    #endregion BGRennder    
}
