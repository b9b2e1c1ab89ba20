namespace ObdaVio.Infrastructure.Model;

/// <summary>
/// Represents an error response from a Cloudflare Function.
/// </summary>
/// <remarks>This class is used to encapsulate error details returned by Cloudflare Functions when processing a
/// request fails. The Error property contains a message describing the reason for the failure.</remarks>
public class CloudflareFunctionErrorResponse
{
    /// <summary>
    /// The error message returned by the function
    /// </summary>
    public string? Error { get; set; }
}
