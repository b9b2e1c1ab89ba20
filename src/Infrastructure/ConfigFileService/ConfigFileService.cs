/*
 * Caches the API URL response on disk as JSON encrypted with Windows DPAPI at machine scope, so
 * any account on the same machine can decrypt it. GetOrCreateAsync first reads the file while
 * holding a named system-wide mutex. Only when that read yields nothing usable does it invoke the
 * caller's delegate, and then it writes the result back under the same mutex. Read and write
 * failures are logged and swallowed, so a broken cache leads to an API call rather than an
 * exception. The mutex is released between the read and the write, so the delegate runs without
 * holding it.
 */
using ObdaVio.Infrastructure.Helper;
using ObdaVio.Infrastructure.Model;
using ObdaVio.Infrastructure.Path;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace ObdaVio.Infrastructure.ConfigFileService;

public class ConfigFileService : IConfigFileService
{
    private readonly ILogger<ConfigFileService> _logger;
    private readonly IPathService _pathService;
    private const string LogPrefix = "ConfigFileService=> ";
    /// <summary>
    /// The Global\ prefix makes the mutex visible across all sessions on the machine, so processes
    /// in different sessions serialize their access to the one config file.
    /// </summary>
    private const string ConfigFileMutexName = "Global\\Sellavia_Rmm_Config";
    /// <summary>
    /// Upper bound on each wait; when it elapses, the read or write is skipped rather than failing.
    /// </summary>
    private readonly TimeSpan MutexTimeout = TimeSpan.FromMinutes(2);

    public ConfigFileService(IPathService pathService, ILogger<ConfigFileService> logger)
    {
        _logger = logger;
        _pathService = pathService;
    }

    public async Task<CloudflareFunctionApiUrlResponse?> GetOrCreateAsync(
        Func<Task<CloudflareFunctionApiUrlResponse?>> cloudflareCallApi,
        CancellationToken cancellationToken = default)
    {
        CloudflareFunctionApiUrlResponse? apiUrls = null;
        // ---- Try read ----
        try
        {
            // A new handle is opened for each phase; the named kernel object behind it is shared,
            // so instances in other processes contend on the same lock.
            using var mutex = new Mutex(false, ConfigFileMutexName); 
            bool hasHandle = AcquireMutex(mutex);
            try
            {
                // On a timed-out wait nothing is read, apiUrls stays null and the method falls
                // through to the API call.
                if (hasHandle)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    apiUrls = TryRead();
                }
            }
            finally
            {
                // ReleaseMutex must run on the thread that acquired the mutex; nothing is awaited
                // between acquire and release here, so the same thread does both.
                if (hasHandle)
                    mutex.ReleaseMutex();
            }
        }
        catch (Exception ex)
        {
            // Covers cancellation, decryption and JSON failures alike; in every case apiUrls stays
            // null and the delegate is consulted instead.
            _logger.LogError(ex, LogPrefix + "Error while trying to read cached API URLs.");
        }

        if (apiUrls != null)
            return apiUrls;

        // ---- API call fallback ----
        CloudflareFunctionApiUrlResponse? apiUrlResponse = await cloudflareCallApi();

        // A null from the delegate is returned as is and nothing is cached.
        if (apiUrlResponse == null)
            return null;

        // ---- Try write ----
        try
        {
            using var writeMutex = new Mutex(false, ConfigFileMutexName);
            var writeAcquired = AcquireMutex(writeMutex);
            try
            {
                if (writeAcquired)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // The response is written as given; the HasRequiredConfig check is applied
                    // only when the file is read back.
                    TryWrite(apiUrlResponse);
                }
            }
            finally
            {
                if (writeAcquired)
                    writeMutex.ReleaseMutex();
            }
        }
        catch (Exception ex)
        {
            // A write failure still returns the fetched response, so callers get data even when
            // caching fails.
            _logger.LogError(ex, LogPrefix + "Error while trying to write cached API URLs.");
        }

        return apiUrlResponse;
    }
    private bool AcquireMutex(Mutex mutex)
    {
        _logger.LogDebug(LogPrefix + "Attempting to acquire config file mutex...");
        try
        {
            // WaitOne with a timeout returns false on expiry instead of throwing.
            bool acquired = mutex.WaitOne(MutexTimeout);
            if (!acquired)
                _logger.LogWarning(LogPrefix +  "Timed out waiting for config file mutex.");
            return acquired;
        }
        catch (AbandonedMutexException)
        {
            // The previous owner ended without releasing; the wait still grants ownership to this
            // thread, so true is returned and the caller's finally block releases it.
            _logger.LogWarning(LogPrefix + "Recovered abandoned mutex for config file.");
            return true;
        }
    }
    /// <summary>
    /// Attempt to read and validate the config file.
    /// Returns null if the file is missing, empty, corrupt, or incomplete.
    /// </summary>
    private CloudflareFunctionApiUrlResponse? TryRead()
    {
        _logger.LogDebug(LogPrefix + "Attempting to read API URLs from config file...");

        if (!File.Exists(_pathService.ConfigFilePath))
            return null;

        byte[] encryptedBytes = File.ReadAllBytes(_pathService.ConfigFilePath);

        if (encryptedBytes.Length == 0)
            return null;

        // Unprotect throws if the bytes were not produced by Protect with machine scope on this
        // machine; the caller logs that as a read error.
        byte[] decryptedBytes = ProtectedData.Unprotect(
            encryptedBytes,
            null,
            DataProtectionScope.LocalMachine);

        var json = Encoding.UTF8.GetString(decryptedBytes);

        // Case-insensitive matching lets property names bind regardless of casing; a JSON null
        // literal deserializes to null, which HasRequiredConfig rejects.
        var apiUrls = JsonSerializer.Deserialize<CloudflareFunctionApiUrlResponse>(
            json,
            new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

        if (!ApiUrlHelper.HasRequiredConfig(apiUrls))
        {
            _logger.LogError(LogPrefix + "Cached config file doesn't contain all required API URLs.");
            return null;
        }
        
        _logger.LogDebug(LogPrefix + "Loaded API URLs from file.");
        return apiUrls;
    }

    /// <summary>Serialize and encrypt the response, then write it to disk.</summary>
    private void TryWrite(CloudflareFunctionApiUrlResponse apiUrls)
    {
        _logger.LogDebug(LogPrefix + "Saving API URLs to config file...");

        string directory = _pathService.ConfigFolderPath;
        // CreateDirectory also creates any missing parent folders.
        if (!Directory.Exists(directory))
            Directory.CreateDirectory(directory);

        var json = JsonSerializer.Serialize(apiUrls);
        byte[] dataBytes = Encoding.UTF8.GetBytes(json);

        byte[] encryptedBytes = ProtectedData.Protect(
            dataBytes,
            null, // no optional entropy
            DataProtectionScope.LocalMachine);

        // WriteAllBytes replaces any existing file entirely.
        File.WriteAllBytes(_pathService.ConfigFilePath, encryptedBytes);
        _logger.LogDebug(LogPrefix + "Saved API URLs to " + _pathService.ConfigFilePath + ".");
    }
    
}
