/*
 * Finds the external program through the machine-wide uninstall entries in the Windows registry
 * and checks its executable's product version against 6.7.0. The registry search runs once, in the
 * constructor. ApplicationPath, IsInstalled and IsVersionOk are recomputed from that result and
 * the file system on every access.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace HeliconFocusPlugin
{
    internal class HeliconInstallInfo
    {
        private readonly ProgramInstallationInformation m_installInfo;
        private readonly string m_applicationName = "HeliconFocus.exe";
        private readonly string[] m_nameParts = {"helicon", "focus"};
        private readonly Version m_minVersion = new Version(6, 7, 0);

        public HeliconInstallInfo()
        {
            m_installInfo = CheckIfProgramIsInstalled(m_nameParts);
        }
        public string ApplicationPath => GetExecutablePath(m_installInfo, m_applicationName);
        /// <summary>
        /// Requires both a matching registry entry and an existing executable at InstallLocation
        /// joined with the program's file name.
        /// </summary>
        public bool IsInstalled => (m_installInfo != null) && File.Exists(ApplicationPath);
        public bool IsVersionOk => IsInstalled && CheckVersionNumber(ApplicationPath, m_minVersion);
        /// <summary>
        /// Returns the first subkey, in enumeration order, whose key path or DisplayName contains
        /// every given part, ignoring case. Any exception during the search is swallowed and the
        /// method returns null, which reads as not installed.
        /// </summary>
        public static ProgramInstallationInformation CheckIfProgramIsInstalled(IEnumerable<string> argProgramNameContains)
        {
            try
            {
                using (var key = Registry.LocalMachine
                           ?.OpenSubKey(
                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                {
                    if (key == null) return null;
                    foreach (var subkeyName in key.GetSubKeyNames())
                    {
                        if (subkeyName == null)
                        {
                            continue;
                        }

                        using (var subkey = key.OpenSubKey(subkeyName))
                        {
                            if (subkey == null)
                            {
                                continue;
                            }

                            var displayName = subkey.GetValue("DisplayName")?.ToString();
                            // For example, a DisplayName of "Helicon Focus 7" contains both
                            // "helicon" and "focus" and matches. A null DisplayName never matches,
                            // because Contains yields false for null.
                            if (subkey.Name.ContainsAllSubStrings(argProgramNameContains) ||
                                displayName.ContainsAllSubStrings(argProgramNameContains))
                            {
                                return new ProgramInstallationInformation
                                {
                                    InstallLocation = subkey.GetValue("InstallLocation")?.ToString()
                                };
                            }
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }

            return null;
        }

        public static string GetExecutablePath(ProgramInstallationInformation argInstallationInformation, string argExeName)
        {
            // Without installation information the path is empty, so the File.Exists check in
            // IsInstalled returns false.
            if (argInstallationInformation != null) return Path.Combine(argInstallationInformation.InstallLocation, argExeName);

            return string.Empty;
        }

        public static bool CheckVersionNumber(string argExecutablePath, Version argMinVersion)
        {
            
            var version = GetVersionNumber(argExecutablePath);
            // Only the major, minor and build parts are compared. Product version 6.7.0 with any
            // revision equals the minimum and passes, while 6.6.9 fails.
            return version.CompareTo(argMinVersion) >= 0;
        }
        private static Version GetVersionNumber(string argExecutablePath)
        {
            return new Version(
                FileVersionInfo.GetVersionInfo(argExecutablePath).ProductMajorPart,
                FileVersionInfo.GetVersionInfo(argExecutablePath).ProductMinorPart,
                FileVersionInfo.GetVersionInfo(argExecutablePath).ProductBuildPart);
        }
    }

}
