using Microsoft.DVP.Configuration;

namespace Microsoft.DVP.DeviceConfiguration.Tests
{
    public class TestItem
    {
        /// <summary>
        /// Executes the test
        /// </summary>
        /// <param name="SysConfig"></param>
        /// <param name="Logfile"></param>
        public void ExecuteTest(SystemConfiguration SysConfig, Logwriter Logfile)
        {
            // Initialize the test cases
            TestCases TestCase = new TestCases(SysConfig, Logfile);

            // Check if Edge is the default browser
            TestCase.EdgeIsDefaultBrowser();

            // Check the search and the homepage settings
            TestCase.IESearchAndHomepageSettings();

            // Check to see if any BHOs are loaded
            TestCase.IEBrowserHelperCheck();

            // Check to see if Edge is pinned and the partner code is set
            TestCase.EdgeSettings();
        }
    }
}
