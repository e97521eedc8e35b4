namespace SelleVan.Common
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Persenting preview image argument
    /// </summary>
    public class PresentImageArgs : EventArgs
    {
        /// <summary>
        /// A ring of 10 shared instances that Create reuses. An argument is overwritten by the
        /// tenth Create call after it. The static index is not locked.
        /// </summary>
        private static List<PresentImageArgs> _args;
        private static int _index = 0;

        /// <summary>
        /// Create instance
        /// </summary>
        /// <param name="pts"></param>
        /// <param name="position"></param>
        public static PresentImageArgs Create(long pts, long position)
        {
            if (null == _args)
            {
                _args = new List<PresentImageArgs>(10);
                for (var i = 0; i < 10; i++)
                {
                    _args.Add(new PresentImageArgs(0, 0));
                }
            }

            // The returned object is shared. A handler that needs Pts or Position later should
            // copy them, because they change when the same slot is reused.
            var arg = _args[_index];
            arg.Pts = pts;
            arg.Position = position;

            _index++;
            if (_index >= 10)
            {
                _index = 0;
            }

            return arg;
        }

        /// <summary>
        /// Constructer
        /// </summary>
        private PresentImageArgs(long pts, long position)
        {
            this.Pts = pts;
            this.Position = position;
        }

        /// <summary>
        /// The PTS of the preview image
        /// </summary>
        public long Pts { get; set; }

        /// <summary>
        /// The position of the preview image
        /// </summary>
        public long Position { get; set; }
    }
}
