// Stand-in for the vendor's web services, which can't be reached here: the region lookup, the
// licence API, the install, clean-uninstall and compatibility-check scripts and the MSI packages.
// It listens on SELLAVIA_SERVICES_URL (default http://127.0.0.1:5187), the setting that points the
// setup at it, and answers from the request and licences.json. The licence server's checks
// (verification, device registration limit) always refuse.
using System.Text;
using System.Text.Json;

var licences = JsonSerializer.Deserialize<Licence[]>(
    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "licences.json")))!;
const string InstalledFile = "Join-Path ([System.IO.Path]::GetTempPath()) 'SellaviaAgent.installed'";

var app = WebApplication.CreateBuilder(args).Build();
string Root(HttpRequest request) => $"{request.Scheme}://{request.Host}";

app.MapPost("/rmm/region/urls", (RegionRequest body, HttpRequest request) =>
    licences.FirstOrDefault(l => l.ShortKey == body.ShortLicenseKey || l.LicenseId == body.LicenseKey) is { } licence
        ? Results.Json(new
        {
            LoginApiUrl = Root(request) + "/login",
            ShortRunningApiUrl = Root(request) + "/api",
            licence.Region,
            licence.RegionId
        })
        : Results.Json(new { error = $"No license found for {body.ShortLicenseKey ?? body.LicenseKey}." }, statusCode: 404));

app.MapGet("/api/_health", () => Results.Ok());

app.MapPost("/login/rmm/installer/license/parse", (ParseRequest body) =>
    licences.FirstOrDefault(l => l.ShortKey == body.ExeNameEncryptedLicense) is { } licence
        ? Results.Json(licence.LicenseId)
        : Results.Text(""));

app.MapPost("/login/rmm/license/verification", () => Results.Json(false));

app.MapPost("/login/rmm/device/registration/limit", () =>
    Results.Json(new { IsSuccess = false, ErrorMessage = "The device registration limit is the licence server's check." }));

app.MapPost("/login/rmm/windows/install/script", (ScriptRequest body) =>
    licences.Any(l => l.LicenseId == body.LicenseId)
        ? Results.Json($"""
            $file = {InstalledFile}
            Set-Content -Path $file -Value 'Sellavia monitoring agent (stand-in) installed for licence {body.LicenseId}'
            Get-Content -Path $file
            """)
        : Results.NotFound());

app.MapGet("/api/rmm/getpackageurls", (HttpRequest request) => Results.Json(new
{
    RMMMsiURL = Root(request) + "/packages/SellaviaMSIInstaller.msi",
    RMMInstallerMsiURL = Root(request) + "/packages/SellaviaMonitoringAgentInstaller.msi"
}));

// Any name gets a short UTF-8 text naming it, not a Windows Installer package.
app.MapGet("/packages/{name}", (string name) =>
    Results.Bytes(Encoding.UTF8.GetBytes($"Placeholder for {name}"), "application/octet-stream"));

app.MapGet("/clean-uninstall/raw/", () => Results.Text($$"""
    $file = {{InstalledFile}}
    if (Test-Path $file) { Remove-Item $file; Write-Output "Removed $file" } else { Write-Output 'Nothing to remove' }
    """));

app.MapGet("/compatibility-check/raw", () => Results.Text("""
    Write-Output "PowerShell $($PSVersionTable.PSVersion) on $([System.Environment]::OSVersion.VersionString)"
    """));

app.Run(Environment.GetEnvironmentVariable("SELLAVIA_SERVICES_URL") ?? "http://127.0.0.1:5187");

record Licence(string ShortKey, string LicenseId, string Region, string RegionId);
record RegionRequest(string? LicenseKey, string? ShortLicenseKey);
record ParseRequest(string? ExeNameEncryptedLicense, string? InstallerExeName);
record ScriptRequest(string? LicenseId);
