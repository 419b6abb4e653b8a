using System.Collections.Generic;
using System.Xml;
using Microsoft.DVP.DCVT;

namespace Microsoft.DVP
{
    /// <summary>
    /// The validation log that a test item writes: its requirements and its tests
    /// </summary>
    public class Logwriter
    {
        private readonly List<Requirement> Requirements = new List<Requirement>();
        private readonly List<Test> Tests = new List<Test>();

        /// <summary>
        /// Adds a requirement that test cases can be checked against
        /// </summary>
        /// <param name="Name">Requirement name</param>
        /// <param name="Description">Requirement description</param>
        /// <returns>The new requirement</returns>
        public Requirement AddRequirement(string Name, string Description)
        {
            Requirement NewRequirement = new Requirement(Name, Description);
            Requirements.Add(NewRequirement);
            return NewRequirement;
        }

        /// <summary>
        /// Adds a test to the log
        /// </summary>
        /// <param name="NewTest">Test</param>
        /// <returns>The test that was added</returns>
        public Test AddTest(Test NewTest)
        {
            Tests.Add(NewTest);
            return NewTest;
        }

        /// <summary>
        /// Saves the log as an XML file: the requirements, then the tests with their test cases
        /// </summary>
        /// <param name="FilePath">Path of the log file</param>
        public void Save(string FilePath)
        {
            XmlDocument xDoc = new XmlDocument();
            XmlElement xRoot = (XmlElement)xDoc.AppendChild(xDoc.CreateElement("ValidationLog"));
            XmlElement xRequirements = Utilities.CreateXmlElement(xRoot, "Requirements");

            foreach (Requirement LoggedRequirement in Requirements)
            {
                LoggedRequirement.WriteTo(xRequirements);
            }

            foreach (Test LoggedTest in Tests)
            {
                LoggedTest.WriteTo(xRoot);
            }

            xDoc.Save(FilePath);
        }
    }
}
