using System;
using System.Collections.Generic;
using Custom.RaldeRioAPI;
using Microsoft.Win32;

namespace App.Printing
{
    /// <summary>
    /// Handles information related to RaldeRioAPI devices.
    /// </summary>
    internal sealed partial class RegistrySettings
    {
        #region private constants

        private const string RootKeyName           = @"HKEY_LOCAL_MACHINE";
        
        /// <summary>
        /// These statics are shared by every instance, unlike the per-instance settings below.
        /// </summary>
        public static int                     LogLevel;
        public static int                     RetryCount;
        public static string                  LastError;
        
        private const string                  SettingsKeyPath     = @"SOFTWARE\Custom\RaldeRioAPI";
        private const string                  SettingsValueName   = "Settings";
        private const string                  VerbosityValueName  = "Verbosity";
        private const string                  LogPathValueName    = "LogPath";
        
        /// <summary>
        /// Full-path form, root name first, as Registry.GetValue expects.
        /// </summary>
        private const string                  FullKeyPath         = RootKeyName + @"\" + SettingsKeyPath;
        #endregion private constants

        #region private variables
        private uint?  _pageLimit;

        private int?    _pageIndex;
        private string  _interface;
        private bool    _logging;
        #endregion private variables

        #region public properties
        /// <summary>
        /// Gets or sets the page limit.
        /// </summary>
        public uint? PageLimit
        {
            get
            {
                return _pageLimit;
            }
            set
            {
                _pageLimit = value;
            }
        }

        /// <summary>
        /// Gets or sets the page index.
        /// </summary>
        public int?    PageIndex
        {
            get
            {
                return _pageIndex;
            }
            set
            {
                _pageIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the destination interface for printing output.
        /// </summary>
        public string Interface
        {
            get
            {
                return _interface;
            }
            set
            {
                _interface = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether logging is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _logging;
            }
            set
            {
                _logging = value;
            }
        }
        #endregion public properties

        #region constructors
        /// <summary>
        /// Initializes a new instance of the RaldeRioAPI settings.
        /// </summary>
        public RegistrySettings()
        {
            // Leaves page limit and index unset, the interface empty and logging off.
            LoadDefaults(); //load defaults.
        }
        #endregion constructors

        #region private methods
        /// <summary>
        /// Sets the default settings.
        /// </summary>
        private void LoadDefaults()
        {
            _pageLimit = null;
            _pageIndex = null;
            _interface = string.Empty;
            _logging   = false;
        }
        #endregion private methods

        #region private static methods
        /// <summary>
        /// Lists the names of the subkeys under the specified registry key.
        /// </summary>
        /// <param name="hive">The registry hive identifier.</param>
        /// <param name="keyPath">The registry key to search under</param>
        /// <returns>List of subkey name strings.</returns>
        public static string[] ReadRegistryEntries(RegistryHive hive, string keyPath)
        {
            string[] subKeys;
            int stringLeft;
            string name;
            RegistryKey k = null;
            List<string> entryNames = new List<string>();

            try
            {
                switch (hive)
                {
                    // Keys are opened read-only.
                    case RegistryHive.LocalMachine: k = Registry.LocalMachine.OpenSubKey(keyPath, false); break; //0x80000002u
                    case RegistryHive.CurrentUser:  k = Registry.CurrentUser.OpenSubKey(keyPath,    false); break; //0x80000001u
                    case RegistryHive.ClassesRoot:  k = Registry.ClassesRoot.OpenSubKey(keyPath,    false); break; //0x80000000u
                    case RegistryHive.Users:        k = Registry.Users.OpenSubKey(keyPath,           false); break; //0x80000003u
                }

                // If the key is missing or the hive is none of the four handled, k stays null; the
                // exception this raises is swallowed below and an empty array is returned.
                subKeys = k.GetSubKeyNames();
                for (int i = 0; i < subKeys.Length; i++)
                {
                    // Each subkey is opened only to read its full name and is disposed at once.
                    using (RegistryKey subKey = k.OpenSubKey(subKeys[i]))
                    {
                        name = subKey.Name;
                    }

                    //Skip the parent key path and the separator that follows it
                    stringLeft = name.IndexOf(keyPath) + keyPath.Length + 1;

                    //Add it to the list
                    name = name.Substring(stringLeft);
                    // With keyPath "SOFTWARE\X" and name "HKEY_LOCAL_MACHINE\SOFTWARE\X\Sub",
                    // IndexOf gives 19, plus 10 plus 1 is 30, leaving "Sub".
                    entryNames.Add(name);
                }
            }
            catch (Exception) { }
            finally
            {
                // Runs after a swallowed exception too; k is null when no key was opened.
                k?.Close();
            }

            // Names added before a failure are kept, so a partial list can be returned.
            return entryNames.ToArray();
        }

        /// <summary>
        /// Checks whether a specified registry key contains a non-null value.
        /// </summary>
        /// <param name="hiveName">The registry hive name.</param>
        /// <param name="keyPath">The registry key to search under</param>
        /// <param name="valueName">The registry value to search for</param>
        /// <returns>Returns "true" if the specified registry key and value does not
        /// contain a null value; otherwise returns "false".</returns>
        public static bool HasRegistryValue(string hiveName, string keyPath, string valueName)
        {
            RegistryKey k;

            string hive = hiveName.ToUpper();
            // The input is upper-cased before comparison, so hive names match regardless of case;
            // any other name throws instead of returning false.
            if (hive == USBDevice.DecodeString(hiveName, 1375503118, null, 1))
            {
                k = Registry.LocalMachine.OpenSubKey(keyPath, false);
            }
            else if (hive == USBDevice.DecodeString(null, 1375502862, null, 3))
            {
                k = Registry.CurrentUser.OpenSubKey(keyPath, false);
            }
            else
            {
                throw new InvalidOperationException(COMPort.Decoder.DecodeString(1269567085, 4, typeof(RegistrySettings), 11));
            }

            // A null key is allowed here; only an opened key is disposed.
            using (k)
            {
                // False both when the key does not exist and when the value is absent.
                return k != null && k.GetValue(valueName) != null;
            }
        }
        #endregion private static methods
    }
}
