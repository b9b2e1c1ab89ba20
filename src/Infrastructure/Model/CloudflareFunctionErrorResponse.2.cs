/*
 * Error payload carrying a single message string, null unless set.
 */
namespace ObdaVio.Infrastructure.Model;

public class CloudflareFunctionErrorResponse
{
    public string Error { get; set; }
}
