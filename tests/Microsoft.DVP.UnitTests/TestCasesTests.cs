/*
 * Tests each check of TestCases on one device, built from the XML string below. Each test changes
 * one part of that device or of the runtime settings, runs one or two checks through Run, and
 * reads the Pass, Failure and Warning texts or logged items back from the saved log. The
 * constructor reloads the settings file and clears the flags before every test. Keys present in
 * that file therefore return to their shipped values, but a key the file lacks keeps whatever an
 * earlier test set.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.DVP.Configuration;
using Microsoft.DVP.Configuration.Applications;
using Microsoft.DVP.DeviceConfiguration.Tests;
using Xunit;

namespace Microsoft.DVP.UnitTests
{
    /// <summary>
    /// The rules of the four checks, run with the shipped config on devices that conform to the sample OEM's first Standard group
    /// </summary>
    public class TestCasesTests
    {
        private const string Edge = "Microsoft.MicrosoftEdge_8wekyb3d8bbwe!MicrosoftEdge";

        /// <summary>
        /// The current .HTM association differs in case from the default .htm one, yet
        /// GetConfiguredFileAssociationForIdentifier still matches them because it ignores case.
        /// Edge is pinned to both Start and the taskbar, and the home page and partner code carry
        /// CNTS01. The &amp;amp; escapes the ampersand inside the XML.
        /// </summary>
        private const string Device =
            "<SystemConfiguration><isSignaturePC>false</isSignaturePC><CSUPFile><DeviceConfigProgramYear>2021</DeviceConfigProgramYear></CSUPFile>" +
            "<MachineInformation><IdentifiedOEMShortName>CONTOSO</IdentifiedOEMShortName><IdentifiedOEMFullName>Contoso</IdentifiedOEMFullName></MachineInformation>" +
            "<OSInfo><MUILanguages><Language>en-US</Language></MUILanguages></OSInfo><AppConfiguration>" +
            "<fileAssociations><DefaultEdgeAssociations><FileAssociation><Identifier>.htm</Identifier><AppUserModelID>" + Edge + "</AppUserModelID></FileAssociation></DefaultEdgeAssociations>" +
            "<CurrentAssociations><FileAssociation><Identifier>.HTM</Identifier><AppUserModelID>" + Edge + "</AppUserModelID></FileAssociation></CurrentAssociations></fileAssociations>" +
            "<IESettings><HKCUHomePage>http://www.msn.example/?pc=CNTS01</HKCUHomePage><DefaultSearchURL>http://www.bing.com/search?PC=CNTSIE1&amp;FORM=CNTSF1</DefaultSearchURL>" +
            "<DefaultSearchFaviconURL>http://www.bing.com/favicon.ico</DefaultSearchFaviconURL><DefaultSearchSuggestionsURL>http://api.bing.com/qsml.aspx</DefaultSearchSuggestionsURL></IESettings>" +
            "<EdgeSettings><NativePartnerCode><CodeValue>CNTS01</CodeValue></NativePartnerCode></EdgeSettings></AppConfiguration>" +
            "<AppInventory><StartMenu><PinnedApps><UWPAppTiles><UWPAppTile><TileApplication><AppID>" + Edge + "</AppID></TileApplication></UWPAppTile></UWPAppTiles></PinnedApps></StartMenu>" +
            "<TaskBar><PinnedApplications><PinnedApplication><AppID>" + Edge + "</AppID></PinnedApplication></PinnedApplications></TaskBar></AppInventory></SystemConfiguration>";

        private readonly SystemConfiguration SysConfig;

        public TestCasesTests()
        {
            string ConfigDirectory = Path.Combine(AppContext.BaseDirectory, "Config");
            // As in Program.Main, the directory is set before loading so that the settings file
            // can overwrite it.
            RuntimeConfig.SetGlobalConfigSetting(GlobalConfigSetting.RUNTIME__ConfigDirectory, ConfigDirectory);
            RuntimeConfig.LoadTestConfigSettings(Path.Combine(ConfigDirectory, Program.TestSettingsFileName));
            // An empty argument list clears any flag an earlier test set.
            RuntimeConfig.SetCommandLineFlags(new string[0]);

            // The XML goes through a temp file because SystemConfiguration.Load reads only from a
            // path. The file is deleted once the object is built.
            string DeviceFile = Path.GetTempFileName();
            File.WriteAllText(DeviceFile, Device);
            SysConfig = SystemConfiguration.Load(DeviceFile);
            File.Delete(DeviceFile);
        }

        /// <summary>
        /// Runs one check on the device and reads back the saved log
        /// </summary>
        private XmlDocument Run(Action<TestCases> Check)
        {
            Logwriter Log = new Logwriter();
            // A new TestCases is built for every call, so settings a test changed beforehand are
            // seen by its constructor, which is where a bad YandexLCIDs value throws.
            Check(new TestCases(SysConfig, Log));

            // The log is saved and reloaded so the assertions see the same XML a real run writes.
            string LogFile = Path.GetTempFileName();
            Log.Save(LogFile);
            XmlDocument xLog = new XmlDocument();
            xLog.Load(LogFile);
            File.Delete(LogFile);
            return xLog;
        }

        private static string[] Texts(XmlDocument Log, string Kind)
        {
            // Kind is the element name Message.WriteTo takes from the entry's type, such as Pass,
            // Failure or Warning. Its Text child holds the formatted message.
            return Log.SelectNodes("//" + Kind + "/Text").Cast<XmlNode>().Select(x => x.InnerText).ToArray();
        }

        private void ExemptFromChina()
        {
            RuntimeConfig.SetCommandLineFlags(new[] { "/ExemptChinaCN" });
        }

        /// <summary>
        /// The flag alone is not enough: with program year 2019 the failure remains. An unknown
        /// flag such as /SomethingElse is dropped by SetCommandLineFlags, because Enum.TryParse
        /// finds no CommandLineFlag of that name.
        /// </summary>
        [Theory]
        [InlineData("-ExemptChinaCN", 2020, true)]
        [InlineData("/ExemptChinaCN", 2019, false)]
        [InlineData("/SomethingElse", 2021, false)]
        public void ChinaExemptionNeedsTheFlagAndProgramYear2020(string Flag, int ProgramYear, bool Exempt)
        {
            RuntimeConfig.SetCommandLineFlags(new[] { Flag });
            SysConfig.CSUPFile.DeviceConfigProgramYear = ProgramYear;
            // Removing the taskbar pin gives EdgeSettings one failure, which the exemption is
            // expected to clear, so the count is 0 or 1.
            SysConfig.AppInventory.TaskBar.PinnedApplications.Clear();

            XmlDocument Log = Run(x => x.EdgeSettings());

            Assert.Equal(Exempt ? 0 : 1, Texts(Log, "Failure").Length);
        }

        /// <summary>
        /// The China flag is set in every row, yet each row expects a single pass from the first
        /// rule that holds. A Yandex locale wins even when IsBaiduRegion is true, and the China
        /// pass appears only when neither locale rule holds.
        /// </summary>
        [Theory]
        [InlineData(true, true, "System locale is for a Yandex region.")]
        [InlineData(false, true, "System locale is for a Baidu region.")]
        [InlineData(false, false, "System is distributed in People's Republic of China")]
        public void SearchExemptionsApplyInTheOrderYandexBaiduChina(bool Yandex, bool Baidu, string ExpectedPass)
        {
            ExemptFromChina();
            SysConfig.OSInfo.MUILanguageNames.Add(Yandex ? "ru-RU" : "fr-FR");
            // bool.ToString gives True or False, which bool.Parse in GetTestConfigSettingAsBool
            // reads back.
            RuntimeConfig.SetTestConfigSetting("IsBaiduRegion", Baidu.ToString());

            XmlDocument Log = Run(x => x.IESearchAndHomepageSettings());

            Assert.StartsWith(ExpectedPass, Assert.Single(Texts(Log, "Pass")));
            Assert.Empty(Texts(Log, "Failure"));
        }

        [Fact]
        public void YandexLCIDsAreTrimmedHexAndANonHexEntryThrows()
        {
            // The LCID of uk-UA is 0x0422, so " 0422 " must be trimmed and parsed as hex for this
            // locale to match.
            SysConfig.OSInfo.MUILanguageNames.Add("uk-UA");
            RuntimeConfig.SetTestConfigSetting("YandexLCIDs", "0419, 0422 ");

            Assert.StartsWith("System locale is for a Yandex region.", Assert.Single(Texts(Run(x => x.IESearchAndHomepageSettings()), "Pass")));

            RuntimeConfig.SetTestConfigSetting("YandexLCIDs", "0419,zz");
            // A non-hex entry makes the TestCases constructor throw, before any check runs.
            Assert.Throws<FormatException>(() => new TestCases(SysConfig, new Logwriter()));
        }

        [Fact]
        public void DefaultBrowserCheckIsOptIn()
        {
            // Setting the value to null removes the key, so the check stays off and writes neither
            // a test case nor a requirement.
            RuntimeConfig.SetTestConfigSetting("EdgeIsDefaultBrowserCheck", null);

            XmlDocument Log = Run(x => x.EdgeIsDefaultBrowser());

            Assert.Null(Log.SelectSingleNode("//Testcase"));
            Assert.Null(Log.SelectSingleNode("//Requirement"));
        }

        [Fact]
        public void MissingCurrentAssociationIsAWarningAndATakenOneFailsUnlessExempt()
        {
            // https is a default Edge association with no current one, which should yield a
            // warning rather than a failure.
            SysConfig.AppConfiguration.fileAssociations.DefaultEdgeAssociations.Add(new FileAssociation { Identifier = "https", AppUserModelID = Edge });
            // .HTM now points to another app, which should yield a failure naming the default's
            // identifier, .htm.
            SysConfig.AppConfiguration.fileAssociations.CurrentAssociations[0].AppUserModelID = "Contoso.Browser";

            XmlDocument Log = Run(x => x.EdgeIsDefaultBrowser());

            Assert.Contains("[https]", Assert.Single(Texts(Log, "Warning")));
            Assert.Contains("[.htm]", Assert.Single(Texts(Log, "Failure")));

            ExemptFromChina();
            // Under the China flag, the association taken by another app no longer fails.
            Assert.Empty(Texts(Run(x => x.EdgeIsDefaultBrowser()), "Failure"));
        }

        [Fact]
        public void BrowserHelperObjectFailsOnlyWhenEnabledLoadingInIEAndNotPrompting()
        {
            // Bit 0x01 of Status marks a BHO disabled, so 3 is disabled and 2 is not. Each of the
            // first three BHOs passes for a different reason, and only the last has none of them.
            SysConfig.AppConfiguration.IESettings.BHOs.AddRange(new[]
            {
                new BrowserHelperObject { Name = "Disabled", Status = 3 },
                new BrowserHelperObject { Name = "NoIE", Status = 2, NoInternetExplorer = true },
                new BrowserHelperObject { Name = "Prompting", WillPromptUserToEnable = true },
                new BrowserHelperObject { Name = "Enabled" }
            });

            XmlDocument Log = Run(x => x.IEBrowserHelperCheck());

            string[] Passes = Texts(Log, "Pass");
            // Passes appear in the order of the BHO list.
            Assert.Equal(3, Passes.Length);
            Assert.Contains("\"Disabled\" is disabled", Passes[0]);
            Assert.Contains("\"NoIE\" has NoInternetExplorer", Passes[1]);
            Assert.Contains("\"Prompting\" has NewInstallPromptCount", Passes[2]);
            Assert.Contains("\"Enabled\"", Assert.Single(Texts(Log, "Failure")));
        }

        [Fact]
        public void PinnedEdgeIsMatchedByAppIDPrefixIgnoringCase()
        {
            // A lowercase Edge ID with a suffix still counts as a Start pin, because the match is
            // by prefix and ignores case.
            SysConfig.AppInventory.StartMenu.PinnedApps.UWPAppTiles[0].TileApplication.AppID = Edge.ToLowerInvariant() + "Dev";
            // This ID differs from Edge's after the '!', so it is not a prefix match and the
            // taskbar check fails.
            SysConfig.AppInventory.TaskBar.PinnedApplications[0].AppID = "Microsoft.MicrosoftEdge_8wekyb3d8bbwe!App";

            XmlDocument Log = Run(x => x.EdgeSettings());

            Assert.Contains("Edge has a pinned tile", Texts(Log, "Pass"));
            Assert.Equal("Edge is not pinned to the taskbar", Assert.Single(Texts(Log, "Failure")));
        }

        /// <summary>
        /// A missing partner code passes under the China flag, but a wrong code fails even then.
        /// </summary>
        [Theory]
        [InlineData(null, true, "Pass", "Edge partner code is not set. Systems distributed")]
        [InlineData(null, false, "Failure", "Edge partner code is not set")]
        [InlineData("OTHER", true, "Failure", "Expected and actual Edge partner codes do not match")]
        public void MissingPartnerCodeIsExemptButAMismatchIsNot(string PartnerCode, bool Exempt, string Kind, string Expected)
        {
            SysConfig.AppConfiguration.EdgeSettings.NativePartnerCode = PartnerCode == null ? null : new NativePartnerCode { CodeValue = PartnerCode };
            if (Exempt)
            {
                ExemptFromChina();
            }

            XmlDocument Log = Run(x => x.EdgeSettings());

            // Last is used because the partner code entry is expected to be the last entry of its
            // kind.
            Assert.StartsWith(Expected, Texts(Log, Kind).Last());
        }

        /// <summary>
        /// A partner code that matches a group selects that group. An unknown code falls back to
        /// the first group, CNTS01, and a Signature PC takes the NMSG group whatever its code.
        /// </summary>
        [Theory]
        [InlineData(false, "CNTS02", "CNTS02", "Contoso")]
        [InlineData(false, "OTHER", "CNTS01", "Contoso")]
        [InlineData(true, "CNTS02", "NMSG", "Named OEM Partners")]
        public void SettingGroupIsChosenByInstalledCodeThenFirstGroupThenNamed(bool SignaturePC, string PartnerCode, string ExpectedCode, string ExpectedPartnerName)
        {
            SysConfig.isSignaturePC = SignaturePC;
            SysConfig.AppConfiguration.EdgeSettings.NativePartnerCode.CodeValue = PartnerCode;

            // Both checks write into one log, and SelectSingleNode reads the first logged item
            // with each key.
            XmlDocument Log = Run(x => { x.IESearchAndHomepageSettings(); x.EdgeSettings(); });

            Assert.Equal(ExpectedCode, Log.SelectSingleNode("//Item[@Key='ExpectedPartnerCode']/@Value").Value);
            Assert.Equal(ExpectedPartnerName, Log.SelectSingleNode("//Item[@Key='PartnerName']/@Value").Value);
        }
    }
}
