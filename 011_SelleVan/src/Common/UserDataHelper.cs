/*
 * Runs a single delayed, background report of the licensed product name to analytics, at most once
 * per 30 days. StartCollection checks the opt-in flag and the last collection time, then arms a
 * 10-second dispatcher timer. The timer callback stops itself and starts a worker thread. The
 * worker queries the license, tracks the product name and resets the user-data configuration.
 * StopCollection cancels whichever of the timer or the thread is still held.
 */
using System;
using System.Diagnostics;

using System.Windows;
using System.Windows.Threading;
using System.Threading;

using SelleVan;
using Ellemex.License;

namespace SelleVan.Common
{
    public class UserDataHelper
    {
        private static UserDataHelper instance;
        public static UserDataHelper Instance
        {
            get
            {
                // The instance is created on first access, with no locking around the null check.
                if (instance == null)
                    instance = new UserDataHelper();
                return instance;
            }
        }

        public void StartCollection()
        {
            try
            {
                if (false == GAnalyticsHelper.Instance.CanCollectData)
                {
                    return;
                }

               
                try
                {
                    // Reading the date serves as a probe. If reading it throws, the value is reset
                    // to MinValue, so collection counts as due.
                    Trace.TraceInformation(AppSolution.UserDataConfig.UserData.LastDataCollectTime.ToShortDateString());
                }
                catch (Exception)
                {
                    AppSolution.UserDataConfig.UserData.LastDataCollectTime = DateTime.MinValue;
                }

                // Example: a collection 10 days ago is later than the 30-day cutoff, so the method
                // returns. A collection 40 days ago, or MinValue, proceeds.
                DateTime DeltaDate = DateTime.Now - TimeSpan.FromDays(30);
                if (DeltaDate < AppSolution.UserDataConfig.UserData.LastDataCollectTime)
                {
                    return;
                }

                // Only the first call that reaches this point creates the timer. The counter is
                // never decremented, so later calls never re-arm it, even after StopCollection.
                if (Interlocked.Increment(ref refStartup) == 1)
                {
                    // The timer is bound to the UI dispatcher, so the callback runs on the UI
                    // thread.
                    _timer = new DispatcherTimer(TimeSpan.FromSeconds(10),
                        DispatcherPriority.Background,
                        Timer_Callback,
                        Application.Current.Dispatcher);
                    _timer.Start();
                }
            }
            catch (Exception ex)
            {
                NVTrace.ExceptionOutput(ex);
            }
        }

        DispatcherTimer _timer;
        long refStartup = 0;
        private void Timer_Callback(object sender, EventArgs e)
        {
            // Stopping and dropping the timer makes it fire once.
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }

            if (_thread == null)
            {
                _thread = new Thread(DataCollectionThread);
                _thread.Start();
            }
        }

        public void StopCollection()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
            if (_thread != null)
            {
                _thread.Abort();
                _thread = null;
            }
        }

        private Thread _thread;
        private void DataCollectionThread()
        {
            IApplicationLicense temp = null;
            try
            {
                // The license is checked on the worker thread. `temp` is disposed only on the
                // exception path.
                temp = Ellemex.License.Global.CheckAndInitLicense(App.EllemexAppId);
                if (null != temp)
                {
                    string edtion_msi = temp.GetProductName();
                    GAnalyticsHelper.Instance.TrackCustomData(edtion_msi);
                }
            }
            catch (Exception ex)
            {
                if (temp != null)
                {
                    temp.Dispose();
                    temp = null;
                }

                NVTrace.ExceptionOutput(ex);
            }

            // Runs whether the license query succeeded or threw.
            AppSolution.UserDataConfig.Reset();
        }
    }
}
