using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.DVP.Configuration.Applications;

namespace Microsoft.DVP.Configuration
{
    /// <summary>
    /// The configuration of the device under test, read from a device description: XML whose elements are named after these members
    /// </summary>
    public class SystemConfiguration
    {
        public bool isSignaturePC;
        public CSUPFile CSUPFile;
        public MachineInformation MachineInformation;
        public OSInfo OSInfo;
        public AppConfiguration AppConfiguration;
        public AppInventory AppInventory;

        /// <summary>
        /// Reads the configuration of a device from its device description
        /// </summary>
        /// <param name="FilePath">Path to the device description</param>
        /// <returns>The device's configuration</returns>
        public static SystemConfiguration Load(string FilePath)
        {
            using (Stream sDeviceDescription = File.OpenRead(FilePath))
            {
                return (SystemConfiguration)new XmlSerializer(typeof(SystemConfiguration)).Deserialize(sDeviceDescription);
            }
        }
    }

    /// <summary>
    /// The device's incentive program settings
    /// </summary>
    public class CSUPFile
    {
        public int DeviceConfigProgramYear;
    }

    /// <summary>
    /// The manufacturer that the device was identified as
    /// </summary>
    public class MachineInformation
    {
        public string IdentifiedOEMShortName;
        public string IdentifiedOEMFullName;
    }

    /// <summary>
    /// The operating system's settings
    /// </summary>
    public class OSInfo
    {
        /// <summary>
        /// Culture names of the installed MUI languages, such as en-US
        /// </summary>
        [XmlArray("MUILanguages")]
        [XmlArrayItem("Language")]
        public List<string> MUILanguageNames = new List<string>();

        /// <summary>
        /// The installed MUI languages
        /// </summary>
        [XmlIgnore]
        public IEnumerable<CultureInfo> MUILanguages
        {
            get { return MUILanguageNames.Select(x => new CultureInfo(x)); }
        }
    }
}
