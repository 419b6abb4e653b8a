/*
 * Unit tests for the static helpers in Utilities, covering string cleanup, MD5 hashing into a
 * Guid, reading and writing XML leaf values, loading XML from a file, and parsing dates. Each test
 * builds its own input, so no state is shared between tests.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Xunit;

namespace Microsoft.DVP.UnitTests
{
    public class UtilitiesTests
    {
        private static XmlElement NewRoot()
        {
            // A fresh document per call keeps tests from seeing each other's nodes, and appending
            // Root as the document element makes OuterXml and node paths start at Root.
            XmlDocument xDoc = new XmlDocument();
            return (XmlElement)xDoc.AppendChild(xDoc.CreateElement("Root"));
        }

        [Fact]
        public void StringHelpersKeepNullAndStripQuotes()
        {
            Assert.Null(Utilities.RemoveQuotes(null));
            Assert.Null(Utilities.StringToUpper(null));
            // Only the outer pair of quotes is removed, and the inner quote stays.
            Assert.Equal("quoted \"text", Utilities.RemoveQuotes("\"quoted \"text\""));
            Assert.True(Utilities.IsValidUnicodeString("text"));
            // A lone high surrogate with no low surrogate after it must be rejected.
            Assert.False(Utilities.IsValidUnicodeString("\uD800"));
        }

        [Fact]
        public void MD5HashIsEmptyForNoDataAndTheDigestOtherwise()
        {
            Assert.Equal(Guid.Empty, Utilities.GetMD5HashFromString(""));
            Assert.Equal(Guid.Empty, Utilities.GetMD5HashFromBytes(null));
            // Pins the exact digest of "abc" as the Guid the helper builds from the hash bytes.
            Assert.Equal(new Guid("98500190-d23c-b04f-d696-3f7d28e17f72"), Utilities.GetMD5HashFromString("abc"));
        }

        [Fact]
        public void XmlReadersFallBackAndWritersSkipEmptyValuesWhenAsked()
        {
            XmlElement xRoot = NewRoot();

            Assert.Equal("fallback", Utilities.GetXMLAttribute(xRoot, "Missing", "fallback"));
            Assert.Equal("fallback", Utilities.GetXMLNodeInnerText(null, "fallback"));
            // With the skip flag set, empty or null values create nothing, while a false flag
            // still writes an empty element.
            Assert.Null(Utilities.CreateLeafLevelXmlElement(xRoot, "Skipped", "", true));
            Utilities.WriteLeafXmlNodeValue(xRoot, "Skipped", null, true);
            Utilities.WriteLeafXmlNodeValue(xRoot, "Written", null, false);

            StringBuilder sbOutput = new StringBuilder();
            using (XmlWriter xWriter = XmlWriter.Create(sbOutput, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
            {
                Utilities.WriteLeafXmlNodeValue(xWriter, "Skipped", "", true);
                Utilities.WriteLeafXmlNodeValue(xWriter, "Written", "", false);
            }

            // Only Written may appear, with an explicit end tag rather than the self-closing form.
            Assert.Equal("<Root><Written></Written></Root>", xRoot.OuterXml);
            Assert.Equal("<Written></Written>", sbOutput.ToString());
        }

        [Fact]
        public void LoadingStripsNamespacesAndImportAttachesTheRootElement()
        {
            string FilePath = Path.GetTempFileName();
            // The prefixed names and the comment before the root test whether the stripping loader
            // lets plain XPath and unprefixed attribute names work.
            File.WriteAllText(FilePath, "<?xml version=\"1.0\"?><!-- c --><a:Outer xmlns:a=\"urn:a\" a:Key=\"1\"><a:Inner>text</a:Inner></a:Outer>");

            XmlDocument xStripped = Utilities.LoadXmlDocumentStrippingNamespaces(FilePath);
            XmlElement xRoot = NewRoot();
            XmlElement xImported = Utilities.ImportAndAttachedXmlDocument(xRoot, FilePath);

            Assert.Equal("Outer/Inner/", Utilities.GetXmlNodePath(xStripped.SelectSingleNode("/Outer/Inner")));
            Assert.Equal("1", xStripped.DocumentElement.GetAttribute("Key"));
            Assert.Same(xRoot, xImported.ParentNode);
            // The imported copy keeps its prefix, and the path starts from Root because the copy
            // is attached under it.
            Assert.Equal("Root/a:Outer/", Utilities.GetXmlNodePath(xImported));
            // An exclusive open throws if either loader left the file handle open.
            using (FileStream Exclusive = File.Open(FilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
            }
        }

        [Fact]
        public void DatesParseInBothFormatsAndSystemTimeFallsBackToMinValue()
        {
            Assert.Equal(new DateTime(2020, 12, 31), Utilities.ParseDateString("12-31-2020"));
            Assert.Equal(new DateTime(2020, 12, 31), Utilities.ParseDateString("12/31/2020"));
            Assert.Null(Utilities.ParseDateString("2020-12-31"));

            byte[] SystemTime = new byte[16];
            // The fields follow the SYSTEMTIME layout: year, month, day of week, day, hour,
            // minute, second, milliseconds. 2020-12-31 is a Thursday, so day of week is 4.
            ushort[] Fields = { 2020, 12, 4, 31, 23, 59, 58, 123 };
            for (int i = 0; i < Fields.Length; i++)
            {
                BitConverter.GetBytes(Fields[i]).CopyTo(SystemTime, i * 2);
            }

            Assert.Equal(new DateTime(2020, 12, 31, 23, 59, 58, 123, DateTimeKind.Utc), Utilities.SystemTimeToDateTime(SystemTime));
            // A buffer shorter than 16 bytes yields MinValue instead of throwing.
            Assert.Equal(DateTime.MinValue, Utilities.SystemTimeToDateTime(new byte[4]));
        }
    }
}
