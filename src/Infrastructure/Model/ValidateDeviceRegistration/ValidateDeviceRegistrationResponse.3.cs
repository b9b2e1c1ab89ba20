/*
 * Validation result made of a success flag and an optional error message, both taken from the
 * primary constructor and changeable afterwards only in an object initializer.
 */
using System.Text.Json.Serialization;

namespace ObdaVio.Infrastructure.Model.ValidateDeviceRegistration
{
    [JsonSerializable(typeof(ValidateDeviceRegistrationResponse))]
    public class ValidateDeviceRegistrationResponse(bool IsSuccess, string? ErrorMessage)
    {
        public bool IsSuccess { get; init; } = IsSuccess;
        public string? ErrorMessage { get; init; } = ErrorMessage;
    }
}
