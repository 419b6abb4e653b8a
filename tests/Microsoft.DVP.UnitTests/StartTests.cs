/*
 * Runs Program.Main end to end. The first test uses the stub device description copied beside the
 * tests and checks the exit code, the saved log's requirements, test cases and failure texts, and
 * the trace log. The second test gives too few arguments and then a missing device description,
 * and checks that both runs return 1 and save no log.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

// The runtime settings and the trace listeners are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Microsoft.DVP.UnitTests
{
    public class StartTests
    {
        [Fact]
        public void RunsTheTestItemOnTheStubDeviceAndSavesItsLog()
        {
            // The GUID folder does not exist yet, so this run also checks that Main creates the
            // log's folder.
            string LogFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "WebBrowserLog.xml");

            Assert.Equal(0, Program.Main(new[] { Path.Combine(AppContext.BaseDirectory, "stubs", "DeviceDescription.xml"), LogFile }));

            XmlDocument Log = new XmlDocument();
            Log.Load(LogFile);
            Assert.Equal(2, Log.SelectNodes("/ValidationLog/Requirements/Requirement").Count);
            // The stub device is expected to yield two requirements and four test cases under the
            // one Test element.
            Assert.Equal(4, Log.SelectNodes("/ValidationLog/Test[@Name='Web Browser Configuration']/Testcase").Count);
            // Failure texts are compared in document order, so the order in which the test item
            // writes its failures matters.
            Assert.Equal(new[]
                {
                    "File or protocol handler for [.pdf] is not associated with Edge.  It is instead associated with application [Contoso.PdfReader.Document].",
                    "Browser helper object \"Contoso Download Assistant\" is enabled, and has a NewInstallPromptCount value greater than zero.  This means that it is fully enabled, and the user will not be prompted.",
                    "Edge is not pinned to the taskbar"
                },
                Log.SelectNodes("//Failure/Text").Cast<XmlNode>().Select(x => x.InnerText));
            // SelectSingleNode takes the first test case holding a failure, and that case must
            // name this requirement.
            Assert.Equal("WebBrowser.EdgeDefault", Log.SelectSingleNode("//Testcase[Failure]/@Requirement").Value);
            // The trace log name is derived from the log name the same way Main derives it.
            Assert.Contains("[Info]: Running the Web Browser Configuration test", File.ReadAllText(Path.ChangeExtension(LogFile, ".trace.log")));
            // Opening the browser settings file with FileShare.None fails if any handle to it is
            // still open. The empty block only needs the open itself to succeed.
            using (FileStream Exclusive = File.Open(Path.Combine(AppContext.BaseDirectory, "Config", "BrowserSettings.xml"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }

        [Fact]
        public void MissingArgumentsOrDeviceDescriptionExitNonZero()
        {
            string LogFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");

            // One argument is a usage error and returns 1.
            Assert.Equal(1, Program.Main(new[] { "device.xml" }));
            // The device file does not exist, so Load throws inside Main's try and Main returns 1.
            Assert.Equal(1, Program.Main(new[] { Path.Combine(Path.GetTempPath(), "missing-device.xml"), LogFile }));
            Assert.False(File.Exists(LogFile));
            // No log is saved, but the trace log beside the log path records the exception.
            Assert.Contains("Exception Information", File.ReadAllText(Path.ChangeExtension(LogFile, ".trace.log")));
        }
    }
}
