// Stand-in for the telemetry service (Application Insights behind the maker's telemetry control
// server): GarvoMex's events are written to the log, nothing is sent. The settings it is given
// (MwResources) point at this machine.
using Microsoft.Extensions.DependencyInjection;
using SelraTix.Logging;

namespace SelraTix.AppInsights;

/// <summary>
/// An event: its name and its properties.
/// </summary>
public class TelemetryEvent
{
    public TelemetryEvent(string name)
    {
        Name = name;
    }

    public string Name { get; }

    public Dictionary<string, string> Properties { get; } = new();
}

public interface ITelemetryProvider
{
    void SendEvent(TelemetryEvent telemetryEvent);
}

/// <summary>
/// Logs each event with the endpoint it would go to.
/// </summary>
public class LogTelemetryProvider : ITelemetryProvider
{
    private readonly string _connectionString;

    public LogTelemetryProvider(string connectionString)
    {
        _connectionString = connectionString;
    }

    public void SendEvent(TelemetryEvent telemetryEvent)
    {
        var properties = string.Join(", ", telemetryEvent.Properties.Select(p => $"{p.Key}={p.Value}"));
        Logger.Info($"Telemetry event {telemetryEvent.Name} ({properties}) for {_connectionString}");
    }
}

public static class AppInsightsServiceCollectionExtensions
{
    /// <summary>
    /// Registers the telemetry provider (ITelemetryProvider).
    /// </summary>
    public static IServiceCollection AddMpAppInsights(this IServiceCollection services, string connectionString,
        string telemetryControlUrl, string subscriptionKey)
    {
        return services.AddSingleton<ITelemetryProvider>(new LogTelemetryProvider(connectionString));
    }
}
