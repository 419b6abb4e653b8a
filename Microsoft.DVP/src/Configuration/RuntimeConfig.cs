using System;
using System.Collections.Generic;
using System.Xml;

namespace Microsoft.DVP.Configuration
{
    /// <summary>
    /// Settings that the client sets at run time
    /// </summary>
    public enum GlobalConfigSetting
    {
        /// <summary>
        /// The folder that holds the shipped configuration files; read as "RUNTIME:ConfigDirectory"
        /// </summary>
        RUNTIME__ConfigDirectory
    }

    /// <summary>
    /// Flags given on the command line as /Name or -Name
    /// </summary>
    public enum CommandLineFlag
    {
        /// <summary>
        /// The system is distributed in the People's Republic of China (excluding Hong Kong and Macau)
        /// </summary>
        ExemptChinaCN
    }

    /// <summary>
    /// Holds the test configuration settings and the command-line flags of the current run
    /// </summary>
    internal static class RuntimeConfig
    {
        /// <summary>
        /// Test and global settings, keyed by setting name
        /// </summary>
        private static readonly Dictionary<string, string> Settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Flags that were given on the command line
        /// </summary>
        private static readonly HashSet<CommandLineFlag> Flags = new HashSet<CommandLineFlag>();

        /// <summary>
        /// Sets a test configuration setting, or removes it when the value is null
        /// </summary>
        /// <param name="Name">Setting name</param>
        /// <param name="Value">Setting value</param>
        internal static void SetTestConfigSetting(string Name, string Value)
        {
            if (Value == null)
            {
                Settings.Remove(Name);
            }
            else
            {
                Settings[Name] = Value;
            }
        }

        /// <summary>
        /// Sets a global setting; it is also read as the test setting whose name has ":" for the enum name's "__"
        /// </summary>
        /// <param name="Setting">Global setting</param>
        /// <param name="Value">Setting value</param>
        internal static void SetGlobalConfigSetting(GlobalConfigSetting Setting, string Value)
        {
            SetTestConfigSetting(GetGlobalConfigSettingName(Setting), Value);
        }

        /// <summary>
        /// Loads the &lt;Item Key="…" Value="…"/&gt; entries of a test settings file
        /// </summary>
        /// <param name="FilePath">Path to the test settings file</param>
        internal static void LoadTestConfigSettings(string FilePath)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(FilePath);

            foreach (XmlElement xItem in xDoc.SelectNodes("//Item"))
            {
                SetTestConfigSetting(Utilities.GetXMLAttribute(xItem, "Key", ""), Utilities.GetXMLAttribute(xItem, "Value", ""));
            }
        }

        /// <summary>
        /// Replaces the command-line flags with those among the given arguments
        /// </summary>
        /// <param name="Arguments">Command-line arguments</param>
        internal static void SetCommandLineFlags(IEnumerable<string> Arguments)
        {
            Flags.Clear();

            foreach (string Argument in Arguments)
            {
                CommandLineFlag Flag;
                if ((Argument.StartsWith("/", StringComparison.Ordinal) || Argument.StartsWith("-", StringComparison.Ordinal)) &&
                    Enum.TryParse(Argument.Substring(1), true, out Flag))
                {
                    Flags.Add(Flag);
                }
            }
        }

        /// <summary>
        /// Gets a test configuration setting
        /// </summary>
        /// <param name="Name">Setting name</param>
        /// <returns>Setting value, or null when absent</returns>
        internal static string GetTestConfigSettingAsString(string Name)
        {
            string Value;
            return Settings.TryGetValue(Name, out Value) ? Value : null;
        }

        /// <summary>
        /// Gets a test configuration setting as a boolean
        /// </summary>
        /// <param name="Name">Setting name</param>
        /// <returns>Setting value, or null when absent</returns>
        internal static bool? GetTestConfigSettingAsBool(string Name)
        {
            string Value = GetTestConfigSettingAsString(Name);
            return Value == null ? (bool?)null : bool.Parse(Value);
        }

        /// <summary>
        /// Gets a global setting
        /// </summary>
        /// <param name="Setting">Global setting</param>
        /// <returns>Setting value, or null when absent</returns>
        internal static string GetGlobalConfigSettingAsString(GlobalConfigSetting Setting)
        {
            return GetTestConfigSettingAsString(GetGlobalConfigSettingName(Setting));
        }

        /// <summary>
        /// Checks whether a flag was given on the command line
        /// </summary>
        /// <param name="Flag">Command-line flag</param>
        /// <returns>Whether the flag was given</returns>
        internal static bool IsCommandLineFlagSet(CommandLineFlag Flag)
        {
            return Flags.Contains(Flag);
        }

        /// <summary>
        /// Gets the setting name of a global setting: the enum name with ":" for "__"
        /// </summary>
        private static string GetGlobalConfigSettingName(GlobalConfigSetting Setting)
        {
            return Setting.ToString().Replace("__", ":");
        }
    }
}
