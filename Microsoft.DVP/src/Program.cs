/*
 * Runs the client from start to finish. It checks the arguments, opens a trace log beside the
 * output log, and reads the command-line flags and the shipped test settings. It then loads the
 * device description, runs the test item into a Logwriter and saves it. Once the try block is
 * entered, any exception is written to the trace log and turned into exit code 1, and the trace
 * writers are stopped whether the run succeeds or not.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.DVP.Configuration;
using Microsoft.DVP.DeviceConfiguration.Tests;

namespace Microsoft.DVP
{
    /// <summary>
    /// Start of the DVP client: runs the Web Browser Configuration test item on a device description
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Name of the test settings file in the config directory
        /// </summary>
        internal const string TestSettingsFileName = "TestSettings.xml";

        /// <summary>
        /// Usage: Microsoft.DVP &lt;DeviceDescriptionFile&gt; &lt;LogFile&gt; [/ExemptChinaCN]
        /// </summary>
        /// <param name="args">Command-line arguments</param>
        /// <returns>0 when the log was written, 1 otherwise</returns>
        internal static int Main(string[] args)
        {
            // With fewer than two arguments, Main returns 1 before any log file or folder is
            // created.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: Microsoft.DVP <DeviceDescriptionFile> <LogFile> [/ExemptChinaCN]");
                return 1;
            }

            string LogFile = args[1];
            // The folder comes from the full path, so a bare file name resolves against the
            // current folder. This line runs outside the try, so a failure here leaves Main as an
            // exception instead of returning 1.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(LogFile)));
            // The trace log sits beside the log with its extension swapped, so
            // out\WebBrowserLog.xml gives out\WebBrowserLog.trace.log.
            Logger.AddLogfileWriter(Path.ChangeExtension(LogFile, ".trace.log"));

            try
            {
                // Flags come only from the arguments after the two paths. SetCommandLineFlags
                // clears earlier flags first, so a second call to Main in one process starts with
                // no flags.
                RuntimeConfig.SetCommandLineFlags(args.Skip(2));
                Logger.WriteEntry(string.Format(Utilities.GetFormatProvider(), "ExemptChinaCN: {0}", RuntimeConfig.IsCommandLineFlagSet(CommandLineFlag.ExemptChinaCN)), LogLevel.Info);

                string ConfigDirectory = Path.Combine(AppContext.BaseDirectory, "Config");
                // The directory is set before the settings file loads, so it can be read as
                // RUNTIME:ConfigDirectory. An Item with that key in TestSettings.xml would
                // overwrite it.
                RuntimeConfig.SetGlobalConfigSetting(GlobalConfigSetting.RUNTIME__ConfigDirectory, ConfigDirectory);
                Logger.WriteEntry("Loading test settings from " + ConfigDirectory, LogLevel.Info);
                RuntimeConfig.LoadTestConfigSettings(Path.Combine(ConfigDirectory, TestSettingsFileName));

                Logger.WriteEntry("Loading device description " + args[0], LogLevel.Info);
                // A missing or malformed device description throws here and lands in the catch, so
                // no log is saved.
                SystemConfiguration SysConfig = SystemConfiguration.Load(args[0]);

                Logger.WriteEntry("Running the Web Browser Configuration test", LogLevel.Info);
                Logwriter Log = new Logwriter();
                new TestItem().ExecuteTest(SysConfig, Log);

                // Results reach disk only here, and exit code 0 is returned only after this save
                // succeeds.
                Log.Save(LogFile);
                Logger.WriteEntry("Log saved to " + LogFile, LogLevel.Info);
                return 0;
            }
            catch (Exception ex)
            {
                Logger.WriteEntry("The test could not be completed: " + ex.Message, LogLevel.Error);
                Logger.WriteException(ex);
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
            finally
            {
                // Stopping the writers closes the trace file, as LoggerTests checks.
                Logger.StopLogWriters();
            }
        }
    }
}
