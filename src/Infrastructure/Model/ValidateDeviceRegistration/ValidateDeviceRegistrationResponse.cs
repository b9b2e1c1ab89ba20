namespace ObdaVio.Infrastructure.Model.ValidateDeviceRegistration;

/// <summary>
/// Represents the result of attempting to validate device registration, including whether registration was successful
/// and any associated error message.
/// </summary>
/// <param name="IsSuccess">Indicates whether device registration was completed successfully.</param>
/// <param name="ErrorMessage">Contains an error message if registration failed, or null if registration was successful.</param>
public record ValidateDeviceRegistrationResponse(
    bool IsSuccess,
    string? ErrorMessage);
