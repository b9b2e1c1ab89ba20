using System.ComponentModel;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using ObdaVio.Infrastructure;
using ObdaVio.Infrastructure.Api;
using ObdaVio.Infrastructure.ApiUrlService;
using ObdaVio.Infrastructure.Helper;
using ObdaVio.Infrastructure.Manager;
using System.Security.Cryptography;

namespace ObdaVio.Forms
{
    public partial class InstallForm : Form
    {
        private readonly TelemetryClient _telemetryClient;
        private readonly ISellaviaApi _sellaviaApi;
        private readonly IInstallManager _installManager;
        private readonly IProcessManager _processManager;
        private readonly IWindowsAppCleanUpManager _windowsAppCleanUpManager;
        private readonly IApiUrlService _sellaviaUrlService;
        private bool _urlsInitialized;
        private readonly ToolTip _errorToolTip = new ToolTip();

        public InstallForm(TelemetryClient telemetryClient, ISellaviaApi sellaviaApi, IInstallManager installManager, IProcessManager processManager, IWindowsAppCleanUpManager windowsAppCleanUpManager, IApiUrlService sellaviaUrlService)
        {
            InitializeComponent();
            _telemetryClient = telemetryClient;
            _sellaviaApi = sellaviaApi;
            _installManager = installManager;
            _processManager = processManager;
            _windowsAppCleanUpManager = windowsAppCleanUpManager;
            _sellaviaUrlService = sellaviaUrlService;
        }

        private void formObdaVio_FormClosing(object sender, FormClosingEventArgs e)
        {
            _telemetryClient.Flush();
        }

        private async void btnInstall_Click(object sender, EventArgs e)
        {
            if (!_urlsInitialized && !await InitializeApiUrlsAsync())
                return;

            await ProcessInstall();
        }

        private async Task ProcessInstall()
        {
            var userProvidedLicense = txtLicenseKey.Text.Trim();
            if (await ValidateLicenseAsync(userProvidedLicense, false))
            {
                var validationResponse = await _sellaviaApi.ValidateDeviceRegistrationLimit(userProvidedLicense);
                if (validationResponse != null && !validationResponse.IsSuccess)
                {
                    ShowErrorMessage(validationResponse.ErrorMessage);
                }
                else
                {
                    _telemetryClient.TrackTrace("Sellavia install started", SeverityLevel.Information);
                    var uninstallResult = await _windowsAppCleanUpManager.UninstallSellaviaWindowsAppAsync();
                    if (uninstallResult)
                        await InstallAsync(userProvidedLicense);
                    else
                        ShowErrorMessage("Setup failed to install sellavia");
                }
            }

            progressBar.Visible = false;
            btnInstall.Enabled = true;
            _telemetryClient.Flush();
        }

        private async void btnRepair_Click(object sender, EventArgs e)
        {
            if (!_urlsInitialized && !await InitializeApiUrlsAsync())
                return;

            var userProvidedLicense = txtLicenseKey.Text.Trim();
            if (await ValidateLicenseAsync(userProvidedLicense, true))
            {
                _telemetryClient.TrackTrace("Sellavia repair started", SeverityLevel.Information);
                var uninstallResult = await _windowsAppCleanUpManager.UninstallSellaviaWindowsAppAsync();
                if (uninstallResult)
                {
                    await InstallAsync(userProvidedLicense);
                }
                else
                {
                    ShowErrorMessage("Setup failed to repair sellavia");
                }
            }

            progressBar.Visible = false;
            btnRepair.Enabled = true;
            btnCleanUninstall.Enabled = true;
            _telemetryClient.Flush();
        }

        private void CenterButton()
        {
        }

        private async ValueTask<bool> ValidateLicenseAsync(string userProvidedLicense, bool isRepair)
        {
            lblMessage.Visible = false;

            if (userProvidedLicense == string.Empty)
                return false;

            _telemetryClient.TrackTrace("Verify LicenseKey", SeverityLevel.Information);
            progressBar.Visible = true;
            if (isRepair)
            {
                btnRepair.Enabled = false;
                btnCleanUninstall.Enabled = false;
            }
            else
                btnInstall.Enabled = false;

            var isValidLicense = await _sellaviaApi.VerifyLicenseAsync(userProvidedLicense, GetExecutableName());

            if (!isValidLicense)
            {
                ShowErrorMessage("License is invalid");
                return false;
            }

            return true;
        }

        private async Task InstallAsync(string userProvidedLicense)
        {
            var installResult = await _installManager.InstallAsync(userProvidedLicense);
            if (installResult.IsError)
            {
                ShowErrorMessage("Sellavia installation failed " + installResult.ReturnMessage);
                return;
            }

            _telemetryClient.Flush();
            MessageBox.Show("Sellavia installation is in progress and setup will now continue in background.", "Sellavia installation", MessageBoxButtons.OK, MessageBoxIcon.Information);
            Application.Exit();
        }

        private async void InstallForm_Load(object sender, EventArgs e)
        {
            CenterButton();
            btnInstall.Visible = false;
            if (!await InitializeApiUrlsAsync())
                return;
            var sellaviaTechDomainAvailable = await _sellaviaApi.CheckIfSellaviaTechDomainIsAvailable();
            if (!sellaviaTechDomainAvailable)
            {
                var sellaviaTechDomain = Constants.API.SellaviaShortRunningApiUrl.Split("/api").First();
                ShowErrorMessage($"Failed to access API {sellaviaTechDomain}");
                panelLoading.Visible = false;
                return;
            }
            var isSellaviaRunning = _processManager.CheckIfSellaviaProcessesAreRunning();
            if (isSellaviaRunning)
            {
                txtLicenseKey.Text = await GetLicenseKey(isSellaviaRunning);
                btnCleanUninstall.Visible = true;
            }
            else
            {
                txtLicenseKey.Text = await GetLicenseKey(false);

                btnRepair.Visible = false;
                btnCleanUninstall.Visible = false;
                labelSellaviaInstalled.Visible = false;
                lblMessage.Location = new Point(15, 84);
                progressBar.Location = new Point(17, 52);
                Size = new Size(468, 155);

                if (!string.IsNullOrWhiteSpace(txtLicenseKey.Text))
                    await ProcessInstall();
                else
                    btnInstall.Visible = true;
            }
            panelLoading.Visible = false;
        }

        public async Task<bool> InitializeApiUrlsAsync()
        {
            bool apiInitialized = false;
            string? apiErrorMessage = null;

            try
            {
                var (urlsInitialized, errorMessage) = await _sellaviaUrlService.InitializeApiUrlsAsync(GetShortLicenseKey(), default);
                apiInitialized = urlsInitialized;
                apiErrorMessage = errorMessage;
            }
            catch (Exception ex)
            {
                _telemetryClient.TrackException(ex);
            }

            if (apiInitialized)
            {
                _urlsInitialized = true;
                return true;
            }

            var isLicenseError = !string.IsNullOrEmpty(apiErrorMessage) &&
                                 apiErrorMessage.Contains("license", StringComparison.OrdinalIgnoreCase);
            ShowErrorMessage(isLicenseError ? apiErrorMessage : "Failed to connect to the service. Please check your network connection and try again.");
            panelLoading.Visible = false;
            return false;
        }

        private async ValueTask<string> GetLicenseKey(bool isRepair)
        {
            try
            {
                string? licenseId = null;

                if (isRepair)
                {
                    licenseId = RegistryHelper.GetLicenseKey();
                    if (string.IsNullOrWhiteSpace(licenseId) || Guid.TryParse(licenseId, out _))
                    {
                        licenseId = await GetLicenseFromAppName();
                    }
                }
                else
                {
                    licenseId = await GetLicenseFromAppName();
                }


                return licenseId ?? string.Empty;
            }
            catch (Exception ex)
            {
                _telemetryClient.TrackException(ex);
            }

            return string.Empty;
        }

        private async ValueTask<string?> GetLicenseFromAppName()
        {
            string? licenseId = null;

            try
            {
                var exeName = GetExecutableName();
                var shortLicenseKey = GetShortLicenseKey();
                if (string.IsNullOrWhiteSpace(shortLicenseKey))
                    return licenseId;

                licenseId = await _sellaviaApi.ParseInstallerNameLicenseAsync(shortLicenseKey, exeName);
            }
            catch (Exception ex)
            {
                _telemetryClient.TrackException(ex);
            }
            return licenseId;
        }

        public string? GetShortLicenseKey()
        {
            try
            {
                var exeName = GetExecutableName();

                if (IsDevelopment())
                {
                    //TEST MULTI
                    exeName = "Sellavia {MULTI_SHORT_LICENSE_KEY_PLACEHOLDER}(1)";
                    //TEST SINGLE
                    exeName = "Sellavia {SINGLE_SHORT_LICENSE_KEY_PLACEHOLDER}";
                }


                var startIndex = exeName.IndexOf("{");
                var endIndex = exeName.IndexOf("}");

                if (startIndex > -1 & endIndex > -1)
                {
                    startIndex++;
                    return exeName.Substring(startIndex, endIndex - startIndex);
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        private string? GetExecutableName()
        {
            try
            {
                return Path.GetFileName(Application.ExecutablePath);
            }
            catch (Exception ex)
            {
                _telemetryClient?.TrackException(ex);
            }

            return null;
        }

        private void ShowErrorMessage(string message)
        {
            lblMessage.Text = "Error: " + message;
            lblMessage.Visible = true;
            _errorToolTip.SetToolTip(lblMessage, "Error: " + message);
        }

        private bool IsDevelopment()
        {
#if DEBUG
            return true;
#endif

            return false;
        }

        private async void btnCleanUninstall_Click(object sender, EventArgs e)
        {
            if (!_urlsInitialized && !await InitializeApiUrlsAsync())
                return;

            lblMessage.Visible = false;
            var result = MessageBox.Show("Are you sure you want to clean uninstall sellavia?", "Clean Uninstall Confirmation", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                progressBar.Visible = true;
                btnRepair.Enabled = false;
                btnCleanUninstall.Enabled = false;
                var cleanUninstallResult = await _installManager.CleanUninstallAsync();
                if (cleanUninstallResult.IsError)
                {
                    ShowErrorMessage(cleanUninstallResult.ReturnMessage);
                    progressBar.Visible = false;
                    btnRepair.Enabled = true;
                    btnCleanUninstall.Enabled = true;
                    return;
                }

                _telemetryClient.Flush();
                MessageBox.Show("Sellavia clean uninstallion is completed.", "Sellavia Clean Uninstall", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Application.Exit();
            }
        }
    }
}
