// Stand-in for the POS front program: it fills PluginContext, creates the real plug-in, turns
// typed commands into notifications and keeps custom data in a file. Not the real host; like
// the real one after its licence check, it creates the plug-in, and it grants or checks no licence.
using Resto.Front.Api;
using Resto.Front.Api.MENA.FensaTia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;

namespace FrontHost
{
    public sealed class Host : ILog, IOperationService, INotificationService, ITerminal, IViewManager
    {
        private readonly TextReader input;
        private readonly TextWriter output;
        private readonly string dataFile;
        private readonly Dictionary<string, string> customData = new Dictionary<string, string>();
        private readonly Subject<object> cafeSessionClosing = new Subject<object>();
        private readonly Subject<Tuple<object, object, object, IViewManager>> navigatingToPaymentScreen = new Subject<Tuple<object, object, object, IViewManager>>();

        public Host(TextReader input, TextWriter output, string dataFile)
        {
            this.input = input;
            this.output = TextWriter.Synchronized(output);
            this.dataFile = dataFile;
            if (File.Exists(dataFile))
            {
                foreach (var pair in File.ReadAllLines(dataFile).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2))
                {
                    customData[pair[0]] = pair[1];
                }
            }

            PluginContext.Log = this;
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
        }

        public static void Main()
        {
            new Host(Console.In, Console.Out, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "customdata.txt")).Run();
        }

        /// <summary>Loads the plug-in, runs typed commands until "exit" or the end of input, then disposes it.</summary>
        public void Run()
        {
            using (new FensaTiaPlugin())
            {
                string line;
                while ((line = input.ReadLine()) != null && line.Trim() != "exit")
                {
                    Command(line.Trim());
                }
            }
        }

        public void Command(string command)
        {
            switch (command)
            {
                case "pay":
                    try
                    {
                        navigatingToPaymentScreen.OnNext(Tuple.Create<object, object, object, IViewManager>(null, null, null, this));
                        output.WriteLine("Payment screen opens.");
                    }
                    catch (OperationCanceledException)
                    {
                        output.WriteLine("Payment cancelled.");
                    }
                    break;
                case "close":
                    cafeSessionClosing.OnNext(null);
                    output.WriteLine("Till shift closed.");
                    break;
                default:
                    output.WriteLine("Commands: pay (go to the payment screen), close (close the till shift), exit");
                    break;
            }
        }

        public void Info(string message) => output.WriteLine("INFO  " + message);

        public void Warn(string message) => output.WriteLine("WARN  " + message);

        public void Error(string message) => output.WriteLine("ERROR " + message);

        public void AddWarningMessage(string message, string source) => output.WriteLine("[Warning message from " + source + "] " + message);

        public void AddErrorMessage(string message, string source) => output.WriteLine("[Error message from " + source + "] " + message);

        /// <summary>The host's one terminal, the same at every start.</summary>
        public Guid Id { get; } = new Guid("5d0c4a1e-7f3b-4c2a-9e61-2b8f0d9a4c17");

        public ITerminal GetHostTerminal() => this;

        public void AddOrUpdateCustomData(string key, string value)
        {
            lock (customData)
            {
                customData[key] = value;
                File.WriteAllLines(dataFile, customData.Select(p => p.Key + "=" + p.Value));
            }
        }

        public string TryGetCustomData(string key)
        {
            lock (customData)
            {
                return customData.TryGetValue(key, out var value) ? value : null;
            }
        }

        public bool ShowOkCancelPopup(string title, string message, string okButtonText, string cancelButtonText)
        {
            output.WriteLine("[" + title + "] " + message + " (" + okButtonText + " / " + cancelButtonText + ")");
            return input.ReadLine()?.Trim() == okButtonText;
        }

        public IObservable<object> CafeSessionClosing => cafeSessionClosing;

        public IObservable<Tuple<object, object, object, IViewManager>> NavigatingToPaymentScreen => navigatingToPaymentScreen;
    }
}
