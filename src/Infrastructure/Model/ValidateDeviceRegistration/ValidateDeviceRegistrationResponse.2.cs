/*
 * Result of a registration check: a success flag and an error message.
 */
namespace ObdaVio.Infrastructure.Model.ValidateDeviceRegistration;

public record ValidateDeviceRegistrationResponse(bool IsSuccess, string ErrorMessage);
