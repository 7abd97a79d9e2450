using FrontHost;
using Resto.Front.Api.MENA.FensaTia;
using Resto.Front.Api.MENA.FensaTia.Properties;
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace FensaTia.Tests
{
    // PluginContext and Settings.Default are static, so these tests stay in one class and run one at a time.
    public sealed class FensaTiaPluginTests : IDisposable
    {
        /// <summary>
        /// Path.GetTempFileName creates an empty file, so a new Host finds no stored block until a
        /// test writes one.
        /// </summary>
        private readonly string dataFile = Path.GetTempFileName();
        private readonly StringWriter output = new StringWriter();

        /// <summary>
        /// The default closing time is twelve hours ahead in "H:mm" form (21:05 when run at 9:05),
        /// so no closing fires during a test unless it calls SetTimes.
        /// </summary>
        public FensaTiaPluginTests()
        {
            Settings.Default["EnableTillShiftCloser"] = true;
            Settings.Default["TillShiftModalMessage"] = "Day closed";
            SetTimes(DateTime.Now.AddHours(12).ToString("H:mm"));
        }

        public void Dispose() => File.Delete(dataFile);

        private static void SetTimes(params string[] times)
        {
            var collection = new StringCollection();
            collection.AddRange(times);
            Settings.Default["TillShiftClosingTime"] = collection;
        }

        /// <summary>
        /// Each answer line is read by ShowOkCancelPopup; with no lines left ReadLine gives null,
        /// so a popup returns false.
        /// </summary>
        private Host Start(string answers = "") => new Host(new StringReader(answers), output, dataFile);

        /// <summary>
        /// The block flag is kept under "blockSales_" plus the host's fixed terminal Id.
        /// </summary>
        private static string Stored(Host host) => host.TryGetCustomData("blockSales_" + host.Id);

        private static void Store(Host host, string value) => host.AddOrUpdateCustomData("blockSales_" + host.Id, value);

        /// <summary>What the host prints for one "pay" command.</summary>
        private string Pay(Host host)
        {
            // Output builds up over the whole test, so only the text after the earlier length is
            // this command's: 40 characters before and 75 after gives the last 35.
            var before = output.ToString().Length;
            host.Command("pay");
            return output.ToString().Substring(before);
        }

        [Fact]
        public void LoadsAndStopsWithTheFeatureOnOrOff()
        {
            var host = Start();
            using (new FensaTiaPlugin())
            {
                Assert.Contains("Initializing TillShiftCloser class has been done successfully", output.ToString());
            }
            Assert.Contains("Plugin stopped", output.ToString());
            // The plug-in is already disposed here, so closing the till shift must write no
            // "deactivated" line.
            host.Command("close");
            Assert.DoesNotContain("deactivated", output.ToString());

            // With the feature off, even a stored "True" block must neither show the popup nor
            // stop the payment.
            Settings.Default["EnableTillShiftCloser"] = false;
            Store(host, "True");
            using (new FensaTiaPlugin())
            {
                host.Command("pay");
            }
            Assert.Contains("TillShiftCloser feature is disabled in the config file!", output.ToString());
            Assert.DoesNotContain("Scheduled End-of Day", output.ToString());
            Assert.Contains("Payment screen opens.", output.ToString());
        }

        [Fact]
        public void KeepsValidClosingTimesAndReportsTheRest()
        {
            Start();
            // "09:30" comes back logged as "9:30"; "noon" gives only a warning, because one valid
            // time remains.
            SetTimes("09:30", "noon");
            new FensaTiaPlugin().Dispose();
            Assert.Contains("Time 9:30 has been added.", output.ToString());
            Assert.Contains("[Warning message from HM plugin] Incorrect time format - noon.", output.ToString());
            Assert.DoesNotContain("Error message", output.ToString());

            // With no valid time left, the plug-in reports an error instead of a warning.
            SetTimes("noon");
            new FensaTiaPlugin().Dispose();
            Assert.Contains("[Error message from HM plugin] There is no closing time in the config file.", output.ToString());
        }

        [Fact]
        public void BlocksAtTheClosingTimeThenAsksBeforePaymentUntilTheTillShiftCloses()
        {
            // The first popup gets "Okay" and the second gets "Skip". Two closing times, now and
            // one minute later, cover a minute that ends during the start.
            var host = Start("Okay\nSkip\n");
            SetTimes(DateTime.Now.ToString("H:mm"), DateTime.Now.AddMinutes(1).ToString("H:mm"));
            using (new FensaTiaPlugin())
            {
                var clock = Stopwatch.StartNew();
                // Polls every 20 ms for up to 10 seconds until the plug-in has stored the block.
                while (Stored(host) != "True" && clock.Elapsed < TimeSpan.FromSeconds(10))
                {
                    Thread.Sleep(20);
                }
                Assert.Equal("True", Stored(host));
                Assert.Contains("[Warning message from HM plugin] Day closed", output.ToString());

                // Answering the button "Okay" cancels the payment, while "Skip" on the next
                // payment lets it open.
                var okay = Pay(host);
                Assert.Contains("[Scheduled End-of Day] Day closed (Okay / Skip)", okay);
                Assert.EndsWith("Payment cancelled." + Environment.NewLine, okay);
                Assert.EndsWith("Payment screen opens." + Environment.NewLine, Pay(host));

                // Closing the till shift stores "False", after which paying prints no popup at
                // all.
                host.Command("close");
                Assert.Equal("False", Stored(host));
                Assert.Equal("Payment screen opens." + Environment.NewLine, Pay(host));
            }
        }

        [Fact]
        public void RestoresTheStoredBlockAtStart()
        {
            // Only the exact text "True" restores the block; "true", or no stored value, lets
            // payment open without a popup.
            Assert.EndsWith("Payment cancelled." + Environment.NewLine, PayAfterRestart("True"));
            Assert.Equal("Payment screen opens." + Environment.NewLine, PayAfterRestart("true"));
            Assert.Equal("Payment screen opens." + Environment.NewLine, PayAfterRestart(null));
        }

        private string PayAfterRestart(string stored)
        {
            // Emptying the file drops any value from an earlier call; the first Host writes the
            // value, and the second reads it back from the file as a restarted host would.
            File.WriteAllText(dataFile, "");
            if (stored != null)
            {
                Store(Start(), stored);
            }
            var host = Start("Okay\n");
            using (new FensaTiaPlugin())
            {
                return Pay(host);
            }
        }
    }
}
