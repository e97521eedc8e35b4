using System;

namespace SelleVan.Common
{
    /// <summary>
    /// One trace record handed to an <see cref="IListener"/> and written by an <see cref="ILayout"/>.
    /// </summary>
    public class TraceEvent
    {
        public TraceEvent(string message)
        {
            Time = DateTime.Now;
            Message = message;
        }

        public DateTime Time { get; private set; }

        public string Message { get; private set; }
    }
}
