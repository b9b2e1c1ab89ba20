/*
 * Reads, writes and deletes string values under one key in HKEY_LOCAL_MACHINE. Every registry
 * operation is wrapped so that any exception is swallowed. Getters return null when the key or
 * value is missing or unreadable, and setters and removers quietly do nothing on failure, so
 * callers cannot tell success from failure.
 */
using Microsoft.Win32;
using System;
using System.Text.Json.Nodes;

namespace ObdaVio.Infrastructure.Helper
{
    public static class RegistryHelper
    {
        /// <summary>
        /// Two forms of the same key: Registry.GetValue and SetValue take the full path including
        /// the hive name, while OpenSubKey on Registry.LocalMachine needs the path relative to the
        /// hive.
        /// </summary>
        private static string SellaviaRegistryCompletePath => @"HKEY_LOCAL_MACHINE\SOFTWARE\Sellavia";
        private static string SellaviaRegistryDeletePath => @"SOFTWARE\Sellavia";
        private static string DeviceIdKey => "DeviceId";
        private static string LicenseKey => "LicenseKey";
        private static string RegionKey => "Region";
        private static string RegionIdKey => "RegionId";
        private static string InstallerSchedulerRunningKey => "IsInstallerSchedulerRunning";
        private static string ShellSchedulerRunningKey => "IsShellSchedulerRunning";
        private static string IsUninstalledKey => "IsUninstalled";

        public static string? GetDeviceId()
        {
           return GetKey(DeviceIdKey);
        }

        public static string? GetLicenseKey()
        {
           return  GetKey(LicenseKey);
        }

        public static void SetRegionKey(string region)
        {
            SetKey(RegionKey, region);
        }

        public static void SetRegionIdKey(string regionId)
        {
            SetKey(RegionIdKey, regionId);
        }

        public static void RemoveInstallerSchedulerRunning()
        {
            RemoveKey(InstallerSchedulerRunningKey);
        }

        public static void RemoveShellSchedulerRunning()
        {
            RemoveKey(ShellSchedulerRunningKey);
        }
        
        public static void SetIsUninstalled()
        {
            // Stored as the string "true"; SetValue infers a REG_SZ value from a string argument.
            SetKey(IsUninstalledKey, "true");
        }

        private static string? GetKey(string keyName)
        {
            string? value = null;

            try
            {
                // GetValue returns the null default when the key or value is absent; ToString
                // turns non-string values such as DWORDs into text.
                value = Registry.GetValue(SellaviaRegistryCompletePath, keyName, null)?.ToString();
            }
            catch (Exception)
            {}
         
            return value;
        }

        private static void RemoveKey(string keyName)
        {
            try
            {
                // Opened writable; if the key does not exist, OpenSubKey returns null and the
                // null-conditional call skips the deletion.
                using (RegistryKey? key = Registry.LocalMachine.OpenSubKey(SellaviaRegistryDeletePath, true))
                {
                    // Passing false suppresses the exception that would otherwise be thrown when
                    // the value is absent.
                    key?.DeleteValue(keyName, false);
                }
            }
            catch (Exception)
            { }
        }

        private static void SetKey(string keyName, string value)
        {
            try
            {
                // SetValue creates the key when it does not already exist.
                Registry.SetValue(SellaviaRegistryCompletePath, keyName, value);
            }
            catch (Exception)
            {}
        }
    }  
}
