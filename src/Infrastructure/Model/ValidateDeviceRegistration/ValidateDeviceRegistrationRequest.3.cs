/*
 * Request body with one optional license key, registered in AppJsonContext for serialization.
 */
using System.Text.Json.Serialization;

namespace ObdaVio.Infrastructure.Model.ValidateDeviceRegistration
{
    [JsonSerializable(typeof(ValidateDeviceRegistrationRequest))]
    public class ValidateDeviceRegistrationRequest
    {
        public string? LicenseKey { get; set; }
    }
}
