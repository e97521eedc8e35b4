/*
 * Tracks the progress of one transfer. Callers report byte counts as data arrives, and the class
 * derives percentage, rate and remaining time from those counts and the clock. Start must run
 * first, to set the start time and zero the byte count. Pause and Resume keep paused time out of
 * the rate. Reset changes the total and clears pause state but keeps both the byte count and the
 * start time.
 */
using System;
using MITETOR.WebCommunity.Core.Interfaces;

namespace MITETOR.WebCommunity.Core.Model
{
    public class TransferCalculator : ITransferCalculator
    {
        private long _totalBytes;
        private long _transferedBytes;
        private DateTime _startTime;
        private DateTime _pauseTime;
        private long _pausedSeconds;
        private bool _transferPaused;

        public long TotalBytes { get { return _totalBytes; } }
        public double TransferRate
        {
            get
            {
                TimeSpan timeSpan;
                // While paused, elapsed time stops at the pause moment so the rate does not fall
                // during the pause.
                if (_transferPaused)
                    timeSpan = _pauseTime - _startTime;
                else
                    timeSpan = DateTime.Now - _startTime;
                // Counts whole seconds only. For example, 5000 bytes after 2.7 s gives 5000 / 2 =
                // 2500 per second, and under one second the rate is 0.
                long seconds = (long)timeSpan.TotalSeconds - _pausedSeconds;
                if (seconds == 0)
                    return 0;
                return TransferedBytes / seconds;
            }
        }
        public int PercentageTransfered
        {
            get
            {
                if ( TotalBytes == 0 ) return 0;
                // Integer division truncates, so 333 of 1000 bytes gives 33.
                return (int)((TransferedBytes * 100) / TotalBytes);
            }
        }
        public long TimeLeft 
        {
            get
            {
                long bytesLeft = TotalBytes - TransferedBytes;
                // A zero rate returns Int32.MaxValue as the remaining time. Otherwise, for
                // example, 6000 bytes left at 2500 per second gives 2.
                if (TransferRate == 0)
                    return Int32.MaxValue;
                return (long)(bytesLeft/TransferRate);
            }
        }
        public long TransferedBytes { get { return _transferedBytes; } }

        public long ReportTransferedBytes(long bytesTransfered)
        {
            _transferedBytes += bytesTransfered;
            return _transferedBytes;
        }

        public void Reset()
        {
            Reset(TotalBytes);
        }

        public void Reset(long totalBytes)
        {
            _totalBytes = totalBytes;
            _pauseTime = DateTime.MinValue;
            _pausedSeconds = 0;
            _transferPaused = false;
        }

        public void Pause()
        {
            _transferPaused = true;
            _pauseTime = DateTime.Now;
        }

        public void Resume()
        {
            if (!_transferPaused) return;
            TimeSpan timeSpan = DateTime.Now - _pauseTime;
            // Fractional seconds are dropped, so many short pauses add up to less than their real
            // length.
            _pausedSeconds += (long)timeSpan.TotalSeconds;
            _pauseTime = DateTime.MinValue;
            _transferPaused = false;
        }

        public void Start(long totalBytes)
        {
            Reset(totalBytes);
            _transferedBytes = 0;
            _startTime = DateTime.Now;
        }
    }
}
