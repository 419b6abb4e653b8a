/*
 * Tests the trace logger against a file in the temp folder. Each test adds a writer for that file,
 * writes entries, stops the writers and reads the lines back. Together they cover the entry layout
 * with caller file, line and level, the dropping of Debug entries, the layout of exception dumps
 * with an inner exception, and that writes after stopping never reach the file.
 */
using System;
using System.IO;
using Xunit;

namespace Microsoft.DVP.UnitTests
{
    public class LoggerTests
    {
        /// <summary>
        /// The name is new for each test instance, and xUnit creates one instance per test, so no
        /// two tests share a file.
        /// </summary>
        private readonly string TraceFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");

        private string[] WriteAndStop(Action Write)
        {
            Logger.AddLogfileWriter(TraceFile);
            Write();
            // Stopping before reading releases the file and leaves its lines complete.
            Logger.StopLogWriters();
            return File.ReadAllLines(TraceFile);
        }

        [Fact]
        public void EntryCarriesFileLineAndLevelAndDebugIsLeftOut()
        {
            string[] Lines = WriteAndStop(() =>
            {
                Logger.WriteEntry("shown", LogLevel.Info, "/src/Caller.cs", 42);
                Logger.WriteEntry("hidden", LogLevel.Debug);
            });

            // Only the file name of the caller path is kept, padded to a fixed width before the
            // level. The Debug entry adds no line, so exactly one line remains.
            Assert.Equal("[Caller.cs:42]                    [Info]: shown", Assert.Single(Lines));
        }

        [Fact]
        public void ExceptionWritesMessageStackAndInnerException()
        {
            string[] Lines = WriteAndStop(() =>
            {
                try
                {
                    // The inner exception is never thrown, so it has no stack trace.
                    throw new InvalidOperationException("outer", new ArgumentException("inner"));
                }
                catch (Exception ex)
                {
                    Logger.WriteException(ex);
                }
            });
            string Text = string.Join("\n", Lines);

            Assert.Contains("Message:  outer", Text);
            Assert.Equal("Stack:", Array.Find(Lines, x => x.Trim().StartsWith("Stack:", StringComparison.Ordinal)).Trim());
            Assert.Contains(nameof(ExceptionWritesMessageStackAndInnerException), Text);
            Assert.Contains("There is an inner exception:", Text);
            Assert.Contains("Message:  inner", Text);
            // This is how the dump reports the inner exception's missing stack.
            Assert.Contains("[Stack is unavailable]", Text);
        }

        [Fact]
        public void StopLogWritersClosesTheFile()
        {
            WriteAndStop(() => Logger.WriteEntry("before", LogLevel.Info));
            // This entry comes after the writers stopped, so it must not appear in the file.
            Logger.WriteEntry("after", LogLevel.Info);

            // Opening with FileShare.None succeeds only if the logger no longer holds the file
            // open.
            using (FileStream Exclusive = File.Open(TraceFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.DoesNotContain("after", new StreamReader(Exclusive).ReadToEnd());
            }
        }
    }
}
