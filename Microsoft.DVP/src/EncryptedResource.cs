/*
 * Loads an XML document and decrypts its encrypted elements in place with a TripleDES key
 * registered under a key name. The path overload opens the file and hands the stream to the stream
 * overload.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Microsoft.DVP
{
    internal class EncryptedResource
    {
        /// <summary>
        /// Encrypted elements whose KeyInfo names this key get decrypted with encKey.
        /// </summary>
        private const string keyName = @"Microsoft.DVP.Key";

        static readonly byte[] encKey = new byte[] {
            0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f,
            0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17
        };

        internal static XmlDocument LoadEncryptedXmlDocument(System.IO.Stream xmlFile)
        {
            XmlDocument xDoc = new XmlDocument();
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();

            xDoc.Load(xmlFile);

            tdes.Key = encKey;

            // Create an EncryptedXml object and add the key-mapping. 
            EncryptedXml exml = new EncryptedXml(xDoc);
            
            // Must come before DecryptDocument, which resolves keys by name.
            exml.AddKeyNameMapping(keyName, tdes);

            exml.DecryptDocument();

            return xDoc;
        }

        internal static XmlDocument LoadEncryptedXmlDocument(string FilePath)
        {
            // The stream overload never closes its stream, so this using block does.
            using (System.IO.Stream sEncryptedFile = System.IO.File.OpenRead(FilePath))
            {
                return LoadEncryptedXmlDocument(sEncryptedFile);
            }
        }
    }
}
