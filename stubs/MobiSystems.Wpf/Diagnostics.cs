// Stand-in for the control and infrastructure library (MobiSystems.Wpf): logging to Trace, telemetry sent nowhere.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MobiSystems.Logging
{
    public static class Log
    {
        public static void WriteRelease(string tag, string message, params object[] args)
            => Trace.WriteLine(Format(message, args), tag);

        public static void WriteDebug(string tag, string message, params object[] args)
            => Debug.WriteLine(Format(message, args), tag);

        static string Format(string message, object[] args)
            => args == null || args.Length == 0 ? message : string.Format(message, args);
    }
}

namespace MobiSystems.Telemetry
{
    public enum SeverityLevel { Information, Warning, Error }

    public interface ITelemetryClient
    {
        void SendEvent(string eventName, IDictionary<string, object> properties = null, IDictionary<string, double> metrics = null, SeverityLevel severity = SeverityLevel.Information);
    }

    /// <summary>Telemetry with no server: events are written to Trace and kept nowhere.</summary>
    public static class MsTelemetry
    {
        public static ITelemetryClient Instance { get; } = new TraceClient();

        public static void SendEvent(string eventName, IDictionary<string, object> properties = null, IDictionary<string, double> metrics = null, SeverityLevel severity = SeverityLevel.Information)
            => Instance.SendEvent(eventName, properties, metrics, severity);

        sealed class TraceClient : ITelemetryClient
        {
            public void SendEvent(string eventName, IDictionary<string, object> properties, IDictionary<string, double> metrics, SeverityLevel severity)
            {
                var data = properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
                Trace.WriteLine(eventName + data, "Telemetry " + severity);
            }
        }
    }
}
