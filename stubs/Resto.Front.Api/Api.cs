// Stand-in for the POS front program's API: only the members that the plug-in calls, for the
// stand-in host in stubs/FrontHost to fill. Not the real API; it grants and checks no licence.
using System;

namespace Resto.Front.Api.Attributes
{
    /// <summary>The licence module that the host checks before it loads the plug-in.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
            ModuleId = moduleId;
        }

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api
{
    /// <summary>A plug-in that the host creates and disposes when it stops.</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>The host's API, filled by the host before it creates the plug-in.</summary>
    public static class PluginContext
    {
        public static ILog Log { get; set; }

        public static IOperationService Operations { get; set; }

        public static INotificationService Notifications { get; set; }
    }

    public interface ILog
    {
        void Info(string message);

        void Warn(string message);

        void Error(string message);
    }

    public interface ITerminal
    {
        Guid Id { get; }
    }

    public interface IOperationService
    {
        void AddWarningMessage(string message, string source);

        void AddErrorMessage(string message, string source);

        ITerminal GetHostTerminal();

        void AddOrUpdateCustomData(string key, string value);

        /// <returns>The stored value, or null for a key never stored.</returns>
        string TryGetCustomData(string key);
    }

    public interface IViewManager
    {
        /// <returns>True when the cashier presses the OK button.</returns>
        bool ShowOkCancelPopup(string title, string message, string okButtonText, string cancelButtonText);
    }

    public interface INotificationService
    {
        IObservable<object> CafeSessionClosing { get; }

        /// <summary>Raised before the payment screen opens; a handler that throws OperationCanceledException cancels it.</summary>
        IObservable<Tuple<object, object, object, IViewManager>> NavigatingToPaymentScreen { get; }
    }
}
