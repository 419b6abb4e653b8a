/*
 * Checks a device's web browser setup against the partner settings expected for its manufacturer
 * and image type, and records a pass, failure, warning or message for each finding. The
 * constructor must run first: it works out the China exemption, loads the encrypted browser
 * configuration file, picks one SettingGroup, fills the expected-value fields from it and from
 * test settings, and creates the Test. Each public check then reads those fields and the shared
 * SystemConfig snapshot and adds a Testcase to CurrentTest. Each check except EdgeIsDefaultBrowser
 * adds its Testcase on every run. The exemption flags can turn an expected failure into a pass
 * with an explanatory message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.DVP.Configuration;
using Microsoft.DVP.Configuration.Applications;
using Microsoft.DVP.Configuration.Applications.Start;
using Microsoft.DVP.DCVT;

namespace Microsoft.DVP.DeviceConfiguration.Tests
{
    /// <summary>
    /// Holds the state built once by the constructor. The four public checks only read that state,
    /// so they can be called in any order after construction.
    /// </summary>
    public class TestCases
    {
        /// <summary>
        /// Snapshot of the device being checked. It is the source of every "actual" value compared
        /// below.
        /// </summary>
        private SystemConfiguration SystemConfig;
        /// <summary>
        /// Every Testcase created by the checks is attached to this Test, which the constructor
        /// adds to the log.
        /// </summary>
        private Test CurrentTest;
        private Logwriter logfile;
        private string OEMShortName;
        private string OEMLongName;
        private string IESearchUrlDNSNameRegex;
        private string IESearchURLPartnerCode;
        private string IESearchURLFormCode;
        private string IEPartnerCode;
        private string IEFormCode;
        private string HomePageURL;
        private string IEFaviconURL;
        private string IESuggestionURLDomain;
        /// <summary>
        /// Native Edge partner code read from the device. It is null when the code object is absent
        /// or its value is null or empty, so later checks need only one emptiness test.
        /// </summary>
        private string ActualEdgePartnerCode = null;
        /// <summary>
        /// Expected Edge partner code, taken from the EdgePartnerCode child of the chosen
        /// SettingGroup.
        /// </summary>
        private string EdgePartnerCode = null;
        /// <summary>
        /// Set in GetPartnerConfigSettings when an installed MUI language matches a listed LCID. It
        /// makes IESearchAndHomepageSettings pass without checking anything.
        /// </summary>
        private bool isYandexRegion = false;
        private bool isBaiduRegion = false;
        /// <summary>
        /// True only when the exemption command-line flag is set and the program year is 2020 or
        /// later. It turns several Edge and IE failures into passes.
        /// </summary>
        private bool isChinaExemptSystem;

        /// <summary>
        /// Runs only when the EdgeIsDefaultBrowserCheck setting is present and true. If the setting
        /// is missing or false, the method returns without adding a Testcase.
        /// </summary>
        public void EdgeIsDefaultBrowser()
        {
            bool? EdgeIsDefaultBrowserCheckSetting = RuntimeConfig.GetTestConfigSettingAsBool("EdgeIsDefaultBrowserCheck");

            if (EdgeIsDefaultBrowserCheckSetting.HasValue && EdgeIsDefaultBrowserCheckSetting.Value == true)
            {
                Requirement req = logfile.AddRequirement(RuntimeConfig.GetTestConfigSettingAsString("EdgeIsDefaultBrowserRequirementName"), RuntimeConfig.GetTestConfigSettingAsString("EdgeIsDefaultBrowserRequirementDescription"));
                Testcase tc = CurrentTest.AddTestCase(new Testcase(req, "Verify that Edge is the default browser", "This testcase verifies that the file and protocol handlers that default to Edge are not modified."));

                // Each association that defaults to Edge on an inbox image is looked up by its
                // Identifier in the device's current associations. The two AppUserModelIDs are
                // then compared.
                FileAssociation[] DefaultEdgeAssociations = SystemConfig.AppConfiguration.fileAssociations.DefaultEdgeAssociations.ToArray();
                FileAssociation ActualAssoc;
                foreach (FileAssociation InboxAssoc in DefaultEdgeAssociations)
                {
                    ActualAssoc = SystemConfig.AppConfiguration.fileAssociations.GetConfiguredFileAssociationForIdentifier(InboxAssoc.Identifier);

                    // A missing current association is logged as a warning rather than a failure,
                    // so it does not fail the test case.
                    if (ActualAssoc == null)
                    {
                        tc.AddWarning(new Warning("This test was unable to find a corresponding current file association for file extension or protocol [{0}].  This may be a tool issue, and should be investigated.", new MessageParameter("Identifier", InboxAssoc.Identifier)));
                    }
                    else if (ActualAssoc.AppUserModelID != InboxAssoc.AppUserModelID)
                    {
                        // Under the exemption a handler that is not Edge is still logged with its
                        // application identifier, but as a pass.
                        if (isChinaExemptSystem)
                        {
                            tc.AddPass(new Pass("File or protocol handler for [{0}] is not associated with Edge.  It is instead associated with application [{1}]. Systems distributed in the People's Republic of China (excluding Hong Kong and Macau) are exempt from this requirement.",
                                new MessageParameter("Identifier", InboxAssoc.Identifier),
                                new MessageParameter("ApplicationIdentifier", ActualAssoc.IdealApplicationIdentifier)));
                        }
                        else
                        {
                            tc.AddFailure(new Failure("File or protocol handler for [{0}] is not associated with Edge.  It is instead associated with application [{1}].",
                                new MessageParameter("Identifier", InboxAssoc.Identifier),
                                new MessageParameter("ApplicationIdentifier", ActualAssoc.IdealApplicationIdentifier)));
                        }
                    }
                    else
                    {
                        tc.AddPass(new Pass("File or protocol handler [{0}] is associated with Edge.",
                            new MessageParameter("Identifier", InboxAssoc.Identifier)));
                    }
                }
            }
        }

        /// <summary>
        /// Check to see if Edge is pinned and configued correctly
        /// </summary>
        public void EdgeSettings()
        {
            // A null requirement means this test case is not tied to a logged requirement, unlike
            // the IE and default-browser cases.
            Testcase tc = CurrentTest.AddTestCase(new Testcase(null, "Edge Configuration", "Verifies the required settings for Edge."));

            tc.AddMessage(new Message("Verifying that Edge has a pinned tile:"));
            // A tile counts as Edge when its AppID starts with the Edge package family and
            // application ID, ignoring case. One matching tile is enough to pass.
            if (SystemConfig.AppInventory.StartMenu.PinnedApps.UWPAppTiles.Where(x => x.TileApplication.AppID.StartsWith("Microsoft.MicrosoftEdge_8wekyb3d8bbwe!MicrosoftEdge", StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
            {
                tc.AddPass(new Pass("Edge has a pinned tile"));
            }
            else if (isChinaExemptSystem)
            {
                tc.AddPass(new Pass("Edge does not have a pinned tile on the Start menu." +
                "Systems distributed in the People's Republic of China (excluding Hong Kong and Macau) are exempt from this requirement."));
            }
            else
            {
                tc.AddFailure(new Failure("Edge does not have a pinned tile on the Start menu"));
            }

            tc.AddMessage(new Message("Verifying that Edge is pinned to the taskbar:"));
            // The taskbar check uses the same case-insensitive prefix match as the Start tile
            // check, applied to taskbar pinned applications.
            if (SystemConfig.AppInventory.TaskBar.PinnedApplications.Where(x => x.AppID.StartsWith("Microsoft.MicrosoftEdge_8wekyb3d8bbwe!MicrosoftEdge", StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
            {
                tc.AddPass(new Pass("Edge is pinned to the taskbar"));
            }
            else if (isChinaExemptSystem)
            {
                tc.AddPass(new Pass("Edge is not pinned to the taskbar. Systems distributed in the People's Republic of China (excluding Hong Kong and Macau) are exempt from this requirement."));
            }
            else
            {
                tc.AddFailure(new Failure("Edge is not pinned to the taskbar"));
            }

            tc.AddMessage(new Message("Verifying that the Edge partner code is set correctly:"));
            tc.AddMessage(new Message("Expected partner code: [{0}]", new MessageParameter("ExpectedPartnerCode", EdgePartnerCode)));
            // A code that is not set fails unless the system is exempt. When it is set it must
            // equal the expected code, ignoring case, and there is no exemption in that branch.
            if (String.IsNullOrEmpty(ActualEdgePartnerCode))
            {
                tc.AddMessage(new Message("Actual partner code: [{0}]", new MessageParameter("ActualPartnerCode", "Not Set")));
                if (isChinaExemptSystem)
                {
                    tc.AddPass(new Pass("Edge partner code is not set. Systems distributed in the People's Republic of China " +
                        "(excluding Hong Kong and Macau) are exempt from this requirement."));
                }
                else
                {
                    tc.AddFailure(new Failure("Edge partner code is not set"));
                }
            }
            else
            {
                tc.AddMessage(new Message("Actual partner code: [{0}]", new MessageParameter("ActualPartnerCode", ActualEdgePartnerCode)));
                // Upper-casing both sides with the invariant culture makes the comparison
                // case-insensitive. For example, "abc1" and "ABC1" match.
                if (ActualEdgePartnerCode.ToUpperInvariant() == EdgePartnerCode.ToUpperInvariant())
                {
                    tc.AddPass(new Pass("Expected and actual Edge partner codes match"));
                }
                else
                {
                    tc.AddFailure(new Failure("Expected and actual Edge partner codes do not match"));
                }
            }
        }

        /// <summary>
        /// Verifies that there are no BHO objects loaded for Internet Explorer
        /// </summary>
        public void IEBrowserHelperCheck()
        {
            Testcase tc;
            // One-based position of each BHO, used only to number the log lines.
            int BHOIndex = 1;
            List<BrowserHelperObject> BHOList = SystemConfig.AppConfiguration.IESettings.BHOs;

            tc = CurrentTest.AddTestCase(new Testcase(null, "Internet Explorer Browser Helper Objects", "This testcase verifies that 3rd party Browser Helper Objects (BHO) are disabled by default."));

            // With no BHOs the case passes at once, and the per-object checks below are skipped.
            if (BHOList.Count == 0)
            {
                tc.AddPass(new Pass("There were no Internet Explorer browser helper objects detected on this system."));
            }
            else
            {
                tc.AddMessage(new Message("There are {0} browser helper objects detected on this system.", new MessageParameter("BHOCount", BHOList.Count)));
                foreach (BrowserHelperObject BHO in SystemConfig.AppConfiguration.IESettings.BHOs)
                {
                    tc.AddMessage(new Message(""));
                    // PadLeft(2) right-aligns the index, so 7 is written as " 7" and 12 as "12".
                    tc.AddMessage(new Message("{0}: {1}", new MessageParameter("BHOIndex", BHOIndex.ToString(Utilities.GetFormatProvider()).PadLeft(2, ' ')), new MessageParameter("BHOName", BHO.Name)));

                    // A BHO passes as soon as one of three conditions holds, tested in this order:
                    // the low bit of Status is set, NoInternetExplorer is true, or
                    // WillPromptUserToEnable is true. It fails only when none of them holds.
                    if ((BHO.Status & 0x01) == 0x01)
                    {
                        tc.AddPass(new Pass("Browser helper object \"{0}\" is disabled", new MessageParameter("BHOName", BHO.Name)));
                    }
                    else
                    {
                        tc.AddMessage(new Message("\tThis BHO has Flags = {0}, which means that it is not disabled.", new MessageParameter("BHOFlags", BHO.Status), new MessageParameter("BHOName", BHO.Name)));

                        if (BHO.NoInternetExplorer == true)
                        {
                            tc.AddPass(new Pass("Browser helper object \"{0}\" has NoInternetExplorer flag set, which means it won't load for IE.", new MessageParameter("BHOName", BHO.Name)));
                        }
                        else
                        {
                            tc.AddMessage(new Message("\tThis BHO does not have flag NoInternetExplorer set, which means that it is not prevented from running under IE.", new MessageParameter("BHOFlags", BHO.NoInternetExplorer), new MessageParameter("BHOName", BHO.Name)));

                            if (BHO.WillPromptUserToEnable == true)
                            {
                                tc.AddPass(new Pass("Browser helper object \"{0}\" has NewInstallPromptCount greater than zero, which means that the user will be prompted by IE before it is enabled.", new MessageParameter("BHOName", BHO.Name)));
                            }
                            else
                            {
                                tc.AddFailure(new Failure("Browser helper object \"{0}\" is enabled, and has a NewInstallPromptCount value greater than zero.  This means that it is fully enabled, and the user will not be prompted.", new MessageParameter("BHOName", BHO.Name)));
                            }
                        }
                    }

                    // The index is incremented after every BHO, whatever its outcome, so the
                    // numbering stays sequential.
                    BHOIndex++;
                }
            }
        }       

        /// <summary>
        /// Verifies that the homepage and special search settings for IE are configured correctly
        /// </summary>
        public void IESearchAndHomepageSettings()
        {
            // The regex is built before the exemptions are checked. An invalid or missing
            // IESearchUrlDNSNameRegex setting therefore throws even on exempt systems.
            Regex dnsRx = new Regex(IESearchUrlDNSNameRegex, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            Requirement req = logfile.AddRequirement(RuntimeConfig.GetTestConfigSettingAsString("IEConfigRequirementName"), RuntimeConfig.GetTestConfigSettingAsString("IEConfigRequirementDescription"));
            Testcase tc = CurrentTest.AddTestCase(new Testcase(req, "Internet Explorer Search and Homepage", "This test verifies that the home page and search URLs for Internet Explorer are set correctly."));
            tc.AddMessage(new Message("This test is using configuration settings for \"{0}\".\nThis test will automatically identify the system manufacturer based on the SMBIOS manufacturer string, as well as from the system PCI configuration.\nIt is possible to override this detection by using an OEMIdentifier.xml file.\nFor more information on the use of OEMIdentifier.xml, please contact support@devicetools.example",
                new MessageParameter("PartnerName", OEMLongName),
                new MessageParameter("ConfigFolder", RuntimeConfig.GetTestConfigSettingAsString("RUNTIME:ConfigDirectory"))));
            tc.AddMessage(new Message("Using Signature PC settings: {0}",
                new MessageParameter("IsSignaturePC", SystemConfig.isSignaturePC.ToString(Utilities.GetFormatProvider()))));

            // The exemptions are tested in order (Yandex, Baidu, then China) and only the first
            // match is logged. An exempt system gets a single pass, and no homepage or search
            // values are read.
            if (isYandexRegion)
            {
                tc.AddPass(new Pass("System locale is for a Yandex region.  IE Search configuration settings are exempt."));
            }
            else if (isBaiduRegion)
            {
                tc.AddPass(new Pass("System locale is for a Baidu region.  IE Search configuration settings are exempt."));
            }
            else if (isChinaExemptSystem)
            {
                tc.AddPass(new Pass("System is distributed in People's Republic of China (excluding Hong Kong and Macau)." +
                "  IE Search configuration settings are exempt."));
            }
            else
            {
                string tmpStr;
                // A null homepage becomes "", so it is compared as an empty string and fails
                // against any non-empty expected URL.
                tmpStr = SystemConfig.AppConfiguration.IESettings.HKCUHomePage ?? "";

                tc.AddMessage(new Message("\nChecking IE Homepage URL:\n "));
                tc.AddMessage(new Message("Expected: {0}", new MessageParameter("ExpectedIEHomepageURL", HomePageURL)));
                tc.AddMessage(new Message("Actual: {0}", new MessageParameter("ActualIEHomepageURL", tmpStr)));

                // The homepage and favicon checks require the whole string to be equal, ignoring
                // case. A trailing slash or extra query text is enough to fail.
                if (String.Compare(HomePageURL, tmpStr, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    tc.AddFailure(new Failure("Expected and actual IE homepage URLs for current user do not match.", new MessageParameter("ExpectedIEHomepageURL", HomePageURL), new MessageParameter("ActualIEHomepageURL", tmpStr)));
                }
                else
                {
                    tc.AddPass(new Pass("Expected and actual IE homepage URLs for current user match.", new MessageParameter("ExpectedIEHomepageURL", HomePageURL), new MessageParameter("ActualIEHomepageURL", tmpStr)));
                }

                tmpStr = SystemConfig.AppConfiguration.IESettings.DefaultSearchFaviconURL ?? "";

                tc.AddMessage(new Message("\nChecking IE FaviconURL:\n "));
                tc.AddMessage(new Message("Expected: {0}", new MessageParameter("ExpectedIEFaviconURL", IEFaviconURL)));
                tc.AddMessage(new Message("Actual: {0}", new MessageParameter("ActualIEFaviconURL", tmpStr)));

                if (String.Compare(IEFaviconURL, tmpStr, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    tc.AddFailure(new Failure("Expected and actual IE FaviconURL for current user do not match.", new MessageParameter("ExpectedIEFaviconURL", IEFaviconURL), new MessageParameter("ActualIEFaviconURL", tmpStr)));
                }
                else
                {
                    tc.AddPass(new Pass("Expected and actual IE FaviconURL for current user match.", new MessageParameter("ExpectedIEFaviconURL", IEFaviconURL), new MessageParameter("ActualIEFaviconURL", tmpStr)));
                }


                // An unset search URL becomes the literal "[Not Configured]". The regex and both
                // IndexOf tests then run against that text and normally fail.
                tmpStr = SystemConfig.AppConfiguration.IESettings.DefaultSearchURL ?? "[Not Configured]";

                tc.AddMessage(new Message("\nChecking IE Search URL:\n "));
                tc.AddMessage(new Message("Configured IE Search URL: {0}", new MessageParameter("ActualIESearchURL", tmpStr)));

                if (dnsRx.IsMatch(tmpStr))
                {
                    tc.AddPass(new Pass("IE Search URL is set to Bing."));
                }
                else
                {
                    tc.AddFailure(new Failure("IE Search URL is not set to Bing."));
                }

                // The partner and form code patterns count as present only when IndexOf returns 1
                // or more. A miss returns -1 and fails.
                if (tmpStr.IndexOf(IESearchURLPartnerCode, StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    tc.AddPass(new Pass("IE Search URL contains the expected Partner Search Code pattern [{0}].", new MessageParameter("IESearchURLPartnerCodePattern", IESearchURLPartnerCode)));
                }
                else
                {
                    tc.AddFailure(new Failure("IE Search URL does not contain the expected Partner Search Code pattern [{0}].", new MessageParameter("IESearchURLPartnerCodePattern", IESearchURLPartnerCode)));
                }

                if (tmpStr.IndexOf(IESearchURLFormCode, StringComparison.InvariantCultureIgnoreCase) > 0)
                {
                    tc.AddPass(new Pass("IE Search URL contains the expected Form Code pattern [{0}].", new MessageParameter("IESearchURLFormCodePattern", IESearchURLFormCode)));
                }
                else
                {
                    tc.AddFailure(new Failure("IE Search URL does not contain the expected Form Code pattern [{0}].", new MessageParameter("IESearchURLFormCodePattern", IESearchURLFormCode)));
                }

                tmpStr = SystemConfig.AppConfiguration.IESettings.DefaultSearchSuggestionsURL ?? "[Not Configured]";

                tc.AddMessage(new Message("\nChecking IE Search Suggestions URL:\n "));
                tc.AddMessage(new Message("Configured IE Search Suggestion URL: {0}", new MessageParameter("ActualIESuggestionsURL", tmpStr)));

                // Only a prefix match is required, ignoring case. Anything after the configured
                // domain is not checked.
                if (tmpStr.StartsWith(IESuggestionURLDomain, StringComparison.InvariantCultureIgnoreCase))
                {
                    tc.AddPass(new Pass("IE Search Suggestions URL is set to Bing.", new MessageParameter("ActualIESuggestionsURL", tmpStr)));
                }
                else
                {
                    tc.AddFailure(new Failure("IE Search Suggestions URL is not set to Bing.", new MessageParameter("ActualIESuggestionsURL", tmpStr)));
                }
            }
        }

        /// <summary>
        /// Intializes the class and retrieves the settings from the parner configuration file
        /// </summary>
        /// <param name="SystemConfig"></param>
        /// <param name="logfile"></param>
        public TestCases(SystemConfiguration SystemConfig, Logwriter logfile)
        {
            // Both fields must be assigned before GetPartnerConfigSettings runs, because that
            // method reads SystemConfig.
            this.SystemConfig = SystemConfig;
            this.logfile = logfile;
            // Example: with the flag set and DeviceConfigProgramYear 2019 the result is false,
            // while with the flag set and 2020 it is true.
            isChinaExemptSystem = RuntimeConfig.IsCommandLineFlagSet(CommandLineFlag.ExemptChinaCN) && (SystemConfig.CSUPFile.DeviceConfigProgramYear >= 2020);

            // Any error while loading or reading the partner configuration is thrown from here. In
            // that case CurrentTest is never created and no Test is logged.
            GetPartnerConfigSettings();

            // The Test is added after the configuration has loaded. Every check then attaches its
            // Testcase to it.
            CurrentTest = logfile.AddTest(new Test("Web Browser Configuration", "This test validates that Microsoft Edge and Internet Explorer are configured to the requirements of the incentive program."));
        }

        /// <summary>
        /// Loads the prtner configuration settings for the web browser test
        /// </summary>
        private void GetPartnerConfigSettings()
        {
            // Remove the partner code if it's not valid.
            ActualEdgePartnerCode = SystemConfig.AppConfiguration.EdgeSettings.NativePartnerCode == null || (String.IsNullOrEmpty(SystemConfig.AppConfiguration.EdgeSettings.NativePartnerCode.CodeValue)) ? null : SystemConfig.AppConfiguration.EdgeSettings.NativePartnerCode.CodeValue;
            // The file name comes from a test setting and is resolved against the runtime
            // configuration directory.
            string BrowserConfigFile = Path.Combine(RuntimeConfig.GetGlobalConfigSettingAsString(GlobalConfigSetting.RUNTIME__ConfigDirectory), RuntimeConfig.GetTestConfigSettingAsString("BrowserConfigFileName"));
            XmlDocument xmlConfig = EncryptedResource.LoadEncryptedXmlDocument(BrowserConfigFile);
            // Selects the ImageType used in every lookup below: "Signature" when true, "Standard"
            // otherwise.
            Boolean IsSignaturePC = SystemConfig.isSignaturePC;

            // The identified OEM names are the defaults. They are replaced with the generic values
            // when the fallback lookup below is used.
            OEMShortName = SystemConfig.MachineInformation.IdentifiedOEMShortName;
            OEMLongName = SystemConfig.MachineInformation.IdentifiedOEMFullName;

            XmlElement OEMNode = null;
            // First lookup, used only when the device has a partner code: the SettingGroup for
            // this OEM and image type whose EdgePartnerCode equals the device's code. The trailing
            // "/../." climbs from the matched EdgePartnerCode back to its SettingGroup.
            if (!String.IsNullOrEmpty(ActualEdgePartnerCode))
            {
                OEMNode = (xmlConfig.SelectSingleNode(String.Format(Utilities.GetFormatProvider(), @"BrowserSettings/OEMSetting[@OEMShortName='{0}']/SettingGroup[@ImageType='{1}']/EdgePartnerCode[.='{2}']/../.", OEMShortName, IsSignaturePC ? "Signature" : "Standard", ActualEdgePartnerCode)) as XmlElement);
            }

            // Second lookup: the first SettingGroup for this OEM and image type, whatever its
            // partner code. For example, an OEM with two groups and a device code that matches
            // neither falls to this group.
            if (OEMNode == null)
            {
                OEMNode = (xmlConfig.SelectSingleNode(String.Format(Utilities.GetFormatProvider(), @"BrowserSettings/OEMSetting[@OEMShortName='{0}']/SettingGroup[@ImageType='{1}']", OEMShortName, IsSignaturePC ? "Signature" : "Standard")) as XmlElement);
            }

            // Last lookup: the "NAMED" OEM entry. The OEM names are overwritten so that log
            // messages show the generic partner settings.
            if (OEMNode == null)
            {
                OEMNode = xmlConfig.SelectSingleNode(String.Format(Utilities.GetFormatProvider(), @"BrowserSettings/OEMSetting[@OEMShortName='{0}']/SettingGroup[@ImageType='{1}']", "NAMED", IsSignaturePC ? "Signature" : "Standard")) as XmlElement;
                OEMShortName = "NAMED";
                OEMLongName = "Named OEM Partners";
            }

            // The expected values are read as child elements of the chosen SettingGroup. Each
            // element named here must exist in that group.
            this.IEFormCode = OEMNode.SelectSingleNode("PartnerFormCode").InnerText;

            this.IEPartnerCode = OEMNode.SelectSingleNode("IEPartnerCode").InnerText;

            this.EdgePartnerCode = OEMNode.SelectSingleNode("EdgePartnerCode").InnerText;

            // The search URL pattern, favicon URL and suggestion domain come from test settings
            // rather than from the SettingGroup, so they do not change with the OEM.
            this.IESearchUrlDNSNameRegex = RuntimeConfig.GetTestConfigSettingAsString("IESearchUrlDNSNameRegex");

            // The test setting is used as a format string, with {0} replaced by the partner code.
            // For example, a setting of "PC={0}" with code "AB12" gives "PC=AB12", which is then
            // searched for in the IE search URL.
            this.IESearchURLPartnerCode = String.Format(Utilities.GetFormatProvider(), RuntimeConfig.GetTestConfigSettingAsString("IESearchURLPartnerCode"), this.IEPartnerCode);

            // The form code pattern is built the same way from the IESearchURLFormCode setting and
            // PartnerFormCode.
            this.IESearchURLFormCode = String.Format(Utilities.GetFormatProvider(), RuntimeConfig.GetTestConfigSettingAsString("IESearchURLFormCode"), this.IEFormCode);

            // HomepageURL is the expected IE homepage, which is compared with the current user's
            // setting ignoring case.
            this.HomePageURL = OEMNode.SelectSingleNode("HomepageURL").InnerText;

            // The IsBaiduRegion setting must be present, because calling Value on an empty
            // nullable throws InvalidOperationException.
            this.isBaiduRegion = RuntimeConfig.GetTestConfigSettingAsBool("IsBaiduRegion").Value;

            this.IEFaviconURL = RuntimeConfig.GetTestConfigSettingAsString("IEFaviconURL");

            this.IESuggestionURLDomain = RuntimeConfig.GetTestConfigSettingAsString("IESuggestionURLDomain");

            // check to see if it's a Yandex region

            isYandexRegion = false;

            // YandexLCIDs is a comma-separated list of hexadecimal LCIDs; for example "0419"
            // parses to 1049. A blank or non-hex entry throws and stops the run. The system
            // counts as a Yandex region if any installed MUI language matches any listed LCID.
            foreach (string LcidString in RuntimeConfig.GetTestConfigSettingAsString("YandexLCIDs").Split(new char[] { ',' }))
            {
                int Lcid = Convert.ToInt32(LcidString.Trim(), 16);

                // The loop does not stop at the first match. It only ever sets the flag to true,
                // so the result is the same either way.
                foreach (CultureInfo culture in SystemConfig.OSInfo.MUILanguages)
                {
                    if (culture.LCID == Lcid)
                    {
                        isYandexRegion = true;
                    }
                }
            }
        }
    }
}
