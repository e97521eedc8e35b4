using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Helper.JobProcessing;
using Ellemex.Recode.JobManager;
using NMTTranscoderLib;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The progress of a transcoding run as the engine reports it: its error code, read through
    /// the options, and the progress of its items.
    /// </summary>
    internal class RecodeTestProgress : INMTranscoderProgress, INMTranscoderOptions
    {
        private readonly object _errorCode;
        private readonly List<INMTranscoderProgress> _children = new List<INMTranscoderProgress>();

        public RecodeTestProgress(NMT_ErrorCode errorCode, params RecodeTestProgress[] children)
        {
            _errorCode = errorCode;
            _children.AddRange(children);
        }

        /// <summary>Options that can't be read, as a failing engine object.</summary>
        public bool Broken { get; set; }

        public double GetProgress() { return 0; }
        public NMT_PROGRESS_JOBSTATE GetJobState() { return NMT_PROGRESS_JOBSTATE.NMT_Progress_Failed; }
        public int GetChildProgressCount() { return _children.Count; }
        public INMTranscoderProgress GetChildProgress(int index) { return _children[index]; }

        public INMTranscoderOptions GetProgressOptions()
        {
            if (Broken)
            {
                throw new COMException("The progress is gone.");
            }
            return this;
        }

        public bool IsOptionSupported(string optionId) { return optionId == OptionsHelper.ErrorCodeOption; }
        public object GetOption(string optionId) { return _errorCode; }
    }

    /// <summary>
    /// Queue and run jobs: when the transcoder reports a failed run, the job's error text
    /// comes from the error code of the run's first item (else of the run).
    /// </summary>
    public class RecodeRunJobTests
    {
        [Theory]
        [InlineData(null, false, "43")]
        [InlineData(0, false, "")]
        [InlineData(42, false, "42")]
        [InlineData(42, true, "")]
        public void RunJobs_FailedRun_ErrorTextComesFromTheFirstItemElseTheRun(int? firstItemCode, bool unreadable, string expected)
        {
            var run = firstItemCode == null
                ? new RecodeTestProgress((NMT_ErrorCode)43)
                : new RecodeTestProgress((NMT_ErrorCode)43,
                    new RecodeTestProgress((NMT_ErrorCode)firstItemCode.Value) { Broken = unreadable },
                    new RecodeTestProgress((NMT_ErrorCode)44));

            Assert.Equal(expected, PttTranscodingBase.GetTranscoderError(run));
        }
    }

    /// <summary>
    /// Disc dialogs: the window hands WM_DEVICECHANGE to Recode's DeviceDetector, which
    /// the optical disc dialog follows to add and drop drives.
    /// </summary>
    public class RecodeDiscDialogTests
    {
        private const int WM_DEVICECHANGE = 0x219;
        private const uint DBT_DEVTYP_VOLUME = 0x2;
        private const uint DBT_DEVTYP_PORT = 0x3;

        [Theory]
        [InlineData(0x8000, DBT_DEVTYP_VOLUME, 0x10u, "E:\\", "")]
        [InlineData(0x8004, DBT_DEVTYP_VOLUME, 0x18u, "", "D:\\ E:\\")]
        [InlineData(0x8000, DBT_DEVTYP_PORT, 0x10u, "", "")]
        public void DiscDialogs_DeviceChange_ReportsTheDrivesThatCameOrWent(int wParam, uint deviceType, uint unitMask, string expectedArrived, string expectedRemoved)
        {
            var arrived = new List<string>();
            var removed = new List<string>();
            DeviceDetectorEventHandler onArrived = (s, e) => arrived.Add(e.Path);
            DeviceDetectorEventHandler onRemoved = (s, e) => removed.Add(e.Path);
            // DEV_BROADCAST_VOLUME: size, device type, reserved, unit mask, flags.
            IntPtr lParam = Marshal.AllocHGlobal(20);
            try
            {
                Marshal.WriteInt32(lParam, 0, 20);
                Marshal.WriteInt32(lParam, 4, (int)deviceType);
                Marshal.WriteInt32(lParam, 8, 0);
                Marshal.WriteInt32(lParam, 12, (int)unitMask);
                Marshal.WriteInt16(lParam, 16, 0);
                DeviceDetector.DeviceArrived += onArrived;
                DeviceDetector.DeviceRemoved += onRemoved;
                DeviceDetector.HandleMessage(WM_DEVICECHANGE, (IntPtr)wParam, lParam);
            }
            finally
            {
                DeviceDetector.DeviceArrived -= onArrived;
                DeviceDetector.DeviceRemoved -= onRemoved;
                Marshal.FreeHGlobal(lParam);
            }

            Assert.Equal(expectedArrived, string.Join(" ", arrived));
            Assert.Equal(expectedRemoved, string.Join(" ", removed));
        }
    }
}
