namespace ObdaVio.Infrastructure.Model.ValidateDeviceRegistration;
/// <summary>
/// Represents a request to validate device registration using a license key.
/// </summary>
public class ValidateDeviceRegistrationRequest
{
  /// <summary>
  /// The license key to use
  /// </summary>
  public string? LicenseKey { get; set; }
}
