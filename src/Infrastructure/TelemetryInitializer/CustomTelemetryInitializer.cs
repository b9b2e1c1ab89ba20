/*
 * Program attaches an instance both to the logging configuration and to the standalone
 * TelemetryClient, so both telemetry streams carry the same tags.
 */
using System.Reflection;

using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;

namespace ObdaVio.Infrastructure.TelemetryInitializer;

/// <summary>
/// Represents a custom telemetry initializer for Application Insights, which adds additional context
/// to telemetry data.
/// </summary>
/// <remarks>
/// This class sets the application name, machine name, and version information
/// for all telemetry events collected by the application. It is useful for distinguishing telemetry
/// data that originates from different environments or application instances.
/// </remarks>
internal class CustomTelemetryInitializer : ITelemetryInitializer
{
    /// <summary>Initializes the specified telemetry.</summary>
    /// <param name="telemetry">The telemetry.</param>
    public void Initialize(ITelemetry telemetry)
    {
        // The role name comes from the machine rather than the application, so each device shows
        // up as its own role.
        telemetry.Context.Cloud.RoleName = Environment.MachineName;
        telemetry.Context.GlobalProperties["ApplicationName"] = Constants.ApplicationInsights.Setup;
        // Yields null when there is no entry assembly or version, and that null is stored as the
        // property value.
        telemetry.Context.GlobalProperties["Version"] = Assembly.GetEntryAssembly()?.GetName()?.Version?.ToString();
    }
}
