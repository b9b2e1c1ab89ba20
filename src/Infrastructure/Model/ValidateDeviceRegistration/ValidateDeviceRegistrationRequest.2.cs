/*
 * Request payload carrying the license key to check a device registration against.
 */
namespace ObdaVio.Infrastructure.Model.ValidateDeviceRegistration;

public class ValidateDeviceRegistrationRequest
{
    public string LicenseKey { get; set; }
}
