using ObdaVio.Infrastructure.Model;
using ObdaVio.Infrastructure.Model.ValidateDeviceRegistration;
using System.Text.Json.Serialization;

[JsonSerializable(typeof(CheckLicenseIdRequest))]
[JsonSerializable(typeof(ParseInstallerNameLicenseRequest))]
[JsonSerializable(typeof(GetWindowsRmmDownloadScript))]
[JsonSerializable(typeof(ValidateDeviceRegistrationRequest))]
[JsonSerializable(typeof(GetMsiPackageUrlsResponse))]
[JsonSerializable(typeof(ValidateDeviceRegistrationResponse))]
[JsonSerializable(typeof(string))]
internal partial class AppJsonContext : JsonSerializerContext
{
}
