using Resto.Front.Api.Attributes;
using Resto.Front.Api.MENA.FensaTia.Properties;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.Remoting;
using System.Threading;

namespace Resto.Front.Api.MENA.FensaTia
{
    /// <summary>
    /// Plugin entry point, starts the till shift closing tools
    /// </summary>
	[PluginLicenseModuleId(21077601)]
    public sealed class FensaTiaPlugin : IFrontPlugin
    {
        /// <summary>
        /// A stack makes Dispose release objects in the reverse order of creation.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions = new Stack<IDisposable>();

        /// <summary>
        /// Constructor
        /// </summary>
        public FensaTiaPlugin()
        {
            PluginContext.Log.Info("Initializing TalrodexMENA.HM Plugin");

            // This default configuration set in the app.config file
            if (Settings.Default.EnableTillShiftCloser)
            {
                subscriptions.Push(new TillShiftCloser());
            }
            else
            {
                PluginContext.Log.Warn("TillShiftCloser feature is disabled in the config file!");
            }

            PluginContext.Log.Info("TalrodexMENA.HM started");
        }

        /// <summary>
        /// <see cref="IDisposable.Dispose"/>
        /// </summary>
        public void Dispose()
        {
            while (subscriptions.Any())
            {
                var subscription = subscriptions.Pop();

                // A RemotingException from one object is ignored so the rest are still disposed.
                try
                {
                    subscription.Dispose();
                }
                catch (RemotingException)
                {
                }
            }

            PluginContext.Log.Info("TalrodexMENA.HM Plugin stopped");
        }
    }

    /// <summary>
    /// After a configured till closing time asks for confirmation before payment and cancels it when confirmed
    /// </summary>
    internal sealed class TillShiftCloser : IDisposable
    {
        /// <summary>
        /// <see cref="Timer"/>
        /// </summary>
        private readonly Timer timer;

        /// <summary>
        /// <see cref="blockSales"/>
        /// </summary>
        private bool blockSales;

        /// <summary>
        /// The clock minute of the last check, "H:mm"
        /// </summary>
        private string lastCheckedTime;

        /// <summary>
        /// <see cref="CompositeDisposable"/>
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        /// <summary>
        /// Array with time in "H:mm" it means hours without zero cut and minutes. For example 9:30, 22:45
        /// </summary>
        private readonly StringCollection times = new StringCollection();

        /// <summary>
        /// Constructor
        /// </summary>
        public TillShiftCloser()
        {
            ParseClosingTimes();
            // The stored mark is restored before the payment handler and the timer start, so the
            // first check sees it.
            GetBlockSalesState();

            // Only closing the till shift clears the mark, both in memory and in stored data.
            subscriptions.Add(PluginContext.Notifications.CafeSessionClosing.Subscribe(_ =>
            {
                blockSales = false;
                UpdateCustomDataByPosId("blockSales", blockSales.ToString());
                PluginContext.Log.Info("Till shift blocker has been deactivated by till shift closing");
            }));

            subscriptions.Add(PluginContext.Notifications.NavigatingToPaymentScreen.Subscribe((x) =>
            {
                if (blockSales)
                {
                    if (x.Item4.ShowOkCancelPopup(
                        "Scheduled End-of Day",
                        Settings.Default.TillShiftModalMessage ?? "",
                        "Okay",
                        "Skip"
                    ))
                    {
                        // Throwing from the payment-screen handler cancels the move to payment.
                        // Only a true result from the popup ("Okay") cancels, and "Skip" lets
                        // payment go on.
                        throw new OperationCanceledException();
                    }
                }
            }));

            // The first check runs at once, then every 30 seconds, so a late tick skips no minute.
            // Each check compares the clock only to the minute, and a minute is checked once.
            timer = new Timer(TillShiftCloserTimerCallbackMethod, null, TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(30));

            PluginContext.Log.Info("Initializing TillShiftCloser class has been done successfully");
        }

        /// <summary>
        /// <see cref="times"/>, <see cref="IsValidTimeFormat(string)"/>, <see cref="NormalizeTime(string)"/>
        /// </summary>
        private void ParseClosingTimes()
        {
            PluginContext.Log.Info("Start parsing till shift closing times from the config file.");

            foreach (var time in Settings.Default.TillShiftClosingTime)
            {
                if (!IsValidTimeFormat(time))
                {
                    var warningMessage = "Incorrect time format - " + time + ". This value will be skipped.";
                    PluginContext.Log.Warn(warningMessage);
                    PluginContext.Operations.AddWarningMessage(warningMessage, "HM plugin");

                    continue;
                }

                var normalizedTime = NormalizeTime(time);

                times.Add(normalizedTime);
                PluginContext.Log.Info("Time " + normalizedTime + " has been added.");
            }

            // With no valid times the timer still runs but never sets the mark. Only a stored mark
            // can block payment.
            if (times.Count == 0)
            {
                var errorMessage = "There is no closing time in the config file. The plugin won't work.";

                PluginContext.Log.Error(errorMessage);
                PluginContext.Operations.AddErrorMessage(errorMessage, "HM plugin");
            }

            PluginContext.Log.Info("Finish parsing till shift closing times from the config file.");
        }

        /// <summary>
        /// <see href="https://msdn.microsoft.com/en-us/library/system.timespan.tryparseexact(v=vs.100).aspx"/>
        /// </summary>
        /// <param name="time"></param>
        /// <returns>True in valid format</returns>
        private bool IsValidTimeFormat(string time)
        {
            // This accepts one- or two-digit hours and minutes after a colon. Values that fail are
            // skipped by the caller.
            return TimeSpan.TryParseExact(time, @"h\:mm", null, out _);
        }

        /// <summary>
        /// Cut zero, right format #:mm
        /// </summary>
        /// <param name="time"></param>
        /// <returns>Normalized time</returns>
        private string NormalizeTime(string time)
        {
            if (TimeSpan.TryParseExact(time, @"h\:mm", null, out TimeSpan timeSpan))
            {
                // This drops a leading zero so the string equals the clock string: "09:30" becomes
                // "9:30", and "9:30" stays as it is.
                return timeSpan.ToString("h\\:mm");
            }

            return time;
        }

        /// <summary>
        /// It has start in constructor of class and run on timer twice a minute. 
        /// Check coincidences for time.
        /// </summary>
        /// <param name="state"></param>
        private void TillShiftCloserTimerCallbackMethod(object state)
        {
            // This format matches the normalized config values. At 09:05 it gives "9:05", the same
            // string that "09:05" in the config becomes.
            string currentTime = DateTime.Now.ToString("H:mm");
            if (currentTime == lastCheckedTime)
            {
                return;
            }
            lastCheckedTime = currentTime;

            // Checking each time from config file
            foreach (string time in times)
            {
                // Compare current time and time in config file
                if (currentTime == time)
                {
                    blockSales = true;
                    UpdateCustomDataByPosId("blockSales", blockSales.ToString());
                    PluginContext.Log.Info("Till shift blocker has been activated");

                    PluginContext.Operations.AddWarningMessage(
                        Settings.Default.TillShiftModalMessage ?? "",
                        "HM plugin"
                    );
                    // Stopping at the first match means a time listed twice in the config raises
                    // only one warning per check.
                    return;
                }
            }
        }

        /// <summary>
        /// Stores a value in the custom data under a key bound to the host terminal
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        private void UpdateCustomDataByPosId(string key, string value)
        {
            string posId = PluginContext.Operations.GetHostTerminal().Id.ToString();
            // The terminal id is part of the key so each terminal keeps its own mark. Because the
            // mark is stored, it survives a restart and is read back in the constructor.
            PluginContext.Operations.AddOrUpdateCustomData(key + "_" + posId, value);
        }

        /// <summary>
        /// <see cref="GetCustomDataByPosId"/>
        /// </summary>
        private void GetBlockSalesState()
        {
            // Only the exact text "True" (what bool.ToString writes) restores the mark. A missing
            // or other value leaves sales unblocked.
            blockSales = GetCustomDataByPosId("blockSales") == "True";

            PluginContext.Log.Info(string.Format("Got initial \"Till shift block sales\" state as {0}", blockSales));
        }

        /// <summary>
        /// Reads a value from the custom data under a key bound to the host terminal
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetCustomDataByPosId(string key)
        {
            string posId = PluginContext.Operations.GetHostTerminal().Id.ToString();
            return PluginContext.Operations.TryGetCustomData(key + "_" + posId);
        }

        /// <summary>
        /// <see cref="IDisposable.Dispose"/>
        /// </summary>
        public void Dispose()
        {
            subscriptions.Dispose();
            timer.Dispose();
        }
    }
}
