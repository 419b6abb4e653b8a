using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

namespace Microsoft.DVP
{

    /// <summary>
    ///  Utilities Library.
    /// </summary>

    internal static  class Utilities
    {
        #region general miscellaneous utilities
        /// <summary>
        /// A statically defined culture info object with the output formatting standards
        /// </summary>
        public static System.Globalization.CultureInfo Culture_EnUS = new System.Globalization.CultureInfo("en-US");

        /// <summary>
        /// Converts a string to upper case intelligently
        /// </summary>
        /// <param name="s">The string to convert</param>
        /// <returns>String function may have altered</returns>
        internal static string StringToUpper(string s)
        {
            if (! string.IsNullOrEmpty(s)) { 
               return s.ToUpperInvariant();
            }
           
            return s;
        }

        /// <summary>
        /// Removes quotes from the begining and end of a string without doing anything else
        /// </summary>
        /// <param name="s">The string from which we want to remove quotes</param>
        /// <returns>The string we passed in with leading and trailing quotes removed (if they existed)</returns>
        internal static string RemoveQuotes(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }
            else { 
                return s.Trim("\"".ToCharArray());
            }
        }

        /// <summary>
        /// Checks to see if a string is a valid Unicode string or not
        /// </summary>
        /// <param name="s">The test sample</param>
        /// <returns>Whether or not the test sample was valid</returns>
        internal static bool IsValidUnicodeString(string s)
        {
            bool bTestResult = true;

            try
            {
                s.IsNormalized();
            }
            catch
            {
                bTestResult = false;
            }

            return bTestResult;
        }

        /// <summary>
        /// Retrieves the statically defined culture for formatting strings
        /// </summary>
        /// <returns>Culture info</returns>
        /// <remarks>
        /// Numerical and currency values are always formatted in United States standard format,
        /// regardless of the system culture.  This enforces that standard for commands like
        /// string.Format(), .ToString(), and Convert functions
        /// </remarks>
        public static System.Globalization.CultureInfo GetFormatProvider()
        {
            return Culture_EnUS;
        }
        #endregion general miscellaneous utilities

        #region md5 hash functions

        /// <summary>
        /// Obtains the MD5 hash of a blob of data
        /// </summary>
        /// <param name="b">Data</param>
        /// <returns>Hash</returns>
        internal static Guid GetMD5HashFromBytes(byte[] b)
        {
            
            if (b == null) { return Guid.Empty; }

            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] hashBytes = md5.ComputeHash(b);

            return new Guid(hashBytes);
        }

        /// <summary>
        /// Gets the MD5 Hash of a string value
        /// </summary>
        /// <param name="s">String</param>
        /// <returns>Hash</returns>
        internal static Guid GetMD5HashFromString(string s)
        {

            if (String.IsNullOrEmpty(s)) { return Guid.Empty; }

            return GetMD5HashFromBytes(Encoding.UTF8.GetBytes(s));
        }
        #endregion md5 hash functions

        #region XML document related utilities
        /// <summary>
        /// Obtains the path of a given node within a file
        /// </summary>
        /// <param name="xNode">An XML node</param>
        /// <returns>The node's path within a document</returns>
        internal static string GetXmlNodePath(XmlNode xNode)
        {
            string path = "";

            for (
                XmlNode curXmlPath = xNode;
                curXmlPath != null && curXmlPath.NodeType != XmlNodeType.Document;
                curXmlPath = curXmlPath.ParentNode
            )
            {
                path = string.Format(GetFormatProvider(),"{0}/{1}",curXmlPath.Name, path);
            }

            return path;
        }

        /// <summary>
        /// Writes a string value to the XML file as a leaf level node
        /// </summary>
        /// <param name="xWriter">Precreated XML writer object</param>
        /// <param name="NodeName">Name of node</param>
        /// <param name="NodeValue">Data value of node</param>
        internal static void WriteLeafXmlNodeValue(XmlWriter xWriter, string NodeName, string NodeValue)
        {
            xWriter.WriteStartElement(NodeName);
            xWriter.WriteValue((string.IsNullOrEmpty(NodeValue) ? "" : NodeValue));
            xWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes a string value to the XML file as a leaf level node, and optionally doesn't do this if the data
        /// to write is empty
        /// </summary>
        /// <param name="xWriter">Precreated XML writer object</param>
        /// <param name="NodeName">Node name</param>
        /// <param name="NodeValue">Node data content</param>
        /// <param name="OnlyWriteWhenNotEmpty">Skip this if data content is empty</param>
        internal static void WriteLeafXmlNodeValue(XmlWriter xWriter, string NodeName, string NodeValue, Boolean OnlyWriteWhenNotEmpty)
        {
            if (!string.IsNullOrEmpty(NodeValue) || !OnlyWriteWhenNotEmpty)
            {
                WriteLeafXmlNodeValue(xWriter, NodeName, NodeValue);
            }
        }


        /// <summary>
        /// Writes a string value to a current XML file as a child leaf level node
        /// </summary>
        /// <param name="xParent">Parent XML node</param>
        /// <param name="NodeName">Node name</param>
        /// <param name="NodeValue">Node data content</param>
        /// <param name="OnlyWriteWhenNotEmpty">Skip this if data content is empty</param>
        internal static void WriteLeafXmlNodeValue(XmlElement xParent, string NodeName, string NodeValue, Boolean OnlyWriteWhenNotEmpty)
        {
            if (!String.IsNullOrEmpty(NodeValue) || !OnlyWriteWhenNotEmpty)
            {
                WriteLeafXmlNodeValue(xParent, NodeName, NodeValue);
            }
        }

        /// <summary>
        /// Writes a string value to the XML file as a leaf level node
        /// </summary>
        /// <param name="xParent">Parent XML node</param>
        /// <param name="NodeName">Node name</param>
        /// <param name="NodeValue">Node data content</param>
        internal static void WriteLeafXmlNodeValue(XmlElement xParent, string NodeName, string NodeValue)
        {
            
            CreateXmlElement(xParent, NodeName).InnerText = String.IsNullOrEmpty(NodeValue) ? "" : NodeValue;
        }

        /// <summary>
        /// This function writes a new dictionary object entry to a key-value pair xml node tree
        /// </summary>
        /// <param name="xParent">xml parent node</param>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        internal static void WriteXmlDictionaryEntry(XmlElement xParent, string Key, string Value)
        {
            XmlElement xItem = CreateXmlElement(xParent, "Item");

            xItem.SetAttribute("Key",Key);
            xItem.SetAttribute("Value", Value);
        }

        /// <summary>
        /// This function provides an easy way to retrieve an XML node attribute
        /// </summary>
        /// <param name="xNode">XML node</param>
        /// <param name="AttributeName">Name of attribute to look for</param>
        /// <param name="ReplacementIfNotExists">Value to give back if the node attribute does not exist</param>
        /// <returns>Node attribute or the value given in "ReplacementIfNotExists"</returns>
        internal static string GetXMLAttribute(XmlElement xNode, string AttributeName, string ReplacementIfNotExists)
        {
            if (xNode != null && xNode.HasAttribute(AttributeName))
            {
                return xNode.GetAttribute(AttributeName);
            }
            else {
                return ReplacementIfNotExists;
            }
        }

        /// <summary>
        /// Gets the string value for a given xml node or a passed replacement value
        /// </summary>
        /// <param name="xNode">xml node to retrieve data content from</param>
        /// <param name="ReplacementIfNotExists">replacement value to return in case node doesn't exist</param>
        /// <returns>node inner text or replacement value</returns>
        internal static string GetXMLNodeInnerText(XmlNode xNode, string ReplacementIfNotExists)
        {
            if (xNode != null) { 
                return xNode.InnerText;
            }
            else
	        {
                 return ReplacementIfNotExists;
	        }
        }
        
        /// <summary>
        /// Creates a new XML element as a child node of a pretyped and created element
        /// </summary>
        /// <param name="xParent">Parent node</param>
        /// <param name="NodeName">Name of child node</param>
        /// <returns></returns>
        internal static XmlElement CreateXmlElement(XmlElement xParent, string NodeName)
        {
            XmlElement xItem = xParent.OwnerDocument.CreateElement(NodeName);            
            xParent.AppendChild(xItem);
            return xItem;
        }

        /// <summary>
        /// Creates a new XML element which is then added as a child node to a parent node -- this
        /// function is used to create a simple leaf-level node (i.e. one which has value data and no attributes)
        /// </summary>
        /// <param name="xParent">Parent XML node</param>
        /// <param name="NodeName">Name of XML element to append</param>
        /// <param name="NodeValue">Value of node being created</param>
        /// <param name="OnlyWriteWhenNotEmpty">Skip running function if the data content is empty</param>
        /// <returns>The XMLElement that was created, or null, if nothing was done</returns>
        internal static XmlElement CreateLeafLevelXmlElement(XmlElement xParent, string NodeName, string NodeValue, bool OnlyWriteWhenNotEmpty)
        {
            XmlElement xReturnValue = null;

            if (!string.IsNullOrEmpty(NodeValue) || !OnlyWriteWhenNotEmpty)
            {
                xReturnValue = xParent.OwnerDocument.CreateElement(NodeName);
                xReturnValue.InnerText = NodeValue;
                xParent.AppendChild(xReturnValue);
            }

            return xReturnValue;
        }


        /// <summary>
        /// Opens up a Xml document file and strips namespaces from the document, loading it into an XML document object
        /// </summary>
        /// <param name="XmlFilePath">File path to an XML File</param>
        /// <returns>An XMLDocument with namespaces stripped</returns>
        /// <remarks>
        /// An in-memory XSLT stylesheet rewrites every element and attribute of the source file using only
        /// its local name, which removes namespace declarations and prefixes (ie, no more &lt;foo:content&gt;).
        /// The transformed output is then loaded into the returned XmlDocument.
        /// </remarks>
       internal static XmlDocument LoadXmlDocumentStrippingNamespaces(string XmlFilePath)
        {
            //
            // The document we return from the function
            // 
            XmlDocument RetDoc = new XmlDocument();
            
            //
            // Our xslt "tool for the job"
            // 
            XslCompiledTransform xslt = new XslCompiledTransform();

            //
            // Receives the transformed document
            // 
            StringBuilder sbTransformationResult = new StringBuilder();

            //  
            // The source xstl document we generate is kept here
            // 
            string GeneratedXSLTDocument = "<?xml version=\"1.0\"?><xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output indent=\"yes\" method=\"xml\" encoding=\"utf-8\" omit-xml-declaration=\"yes\"/><xsl:template match=\"*\"><xsl:element name=\"{local-name()}\"><xsl:apply-templates select=\"@* | node()\"/></xsl:element></xsl:template><xsl:template match=\"@*\"><xsl:attribute name=\"{local-name()}\"><xsl:value-of select=\".\"/></xsl:attribute></xsl:template> <xsl:template match=\"comment() | text() | processing-instruction()\"><xsl:copy/></xsl:template></xsl:stylesheet>";
            
            //
            // The XSLT itself
            // 
            using XmlReader xrTransformationSource = XmlReader.Create(new MemoryStream(Encoding.Unicode.GetBytes(GeneratedXSLTDocument)));

            //
            // Writer for the transformation output
            // 
            using XmlWriter xwXSLTransformation = XmlWriter.Create(sbTransformationResult);
            
            //
            // The source document we apply the XSLT transformation against
            // 
            using XmlReader xrXmlSourceDocument = XmlReader.Create(System.IO.File.OpenRead(XmlFilePath), new XmlReaderSettings { CloseInput = true });

            //
            // Load our transformation
            // 
            xslt.Load(xrTransformationSource);

            //
            // Apply the transformation to the source document
            // 
            xslt.Transform(xrXmlSourceDocument, xwXSLTransformation);

            //
            // Finally - store the result in the XmlDocument, which we'll return
            // in the function
            // 
            RetDoc.LoadXml(sbTransformationResult.ToString());
            return RetDoc;
        }

       /// <summary>
        /// This function imports an XML document into an existing document
       /// </summary>
       /// <param name="xParent"></param>
       /// <param name="PathToXmlDocument"></param>
       /// <returns></returns>
       internal static XmlElement ImportAndAttachedXmlDocument(XmlElement xParent, string PathToXmlDocument)
       {
           using (Stream sDocumentStream = System.IO.File.OpenRead(PathToXmlDocument))
           {
               return ImportAndAttachedXmlDocument(xParent, sDocumentStream);
           }
       }

       /// <summary>
       /// Imports an treats an XML document as a remote node, allowing it to be added to an old XML document at xParent
       /// </summary>
       /// <param name="xParent"></param>
       /// <param name="DocumentContent"></param>
       /// <returns></returns>
       internal static XmlElement ImportAndAttachedXmlDocument(XmlElement xParent, Stream DocumentContent)
       {
            XmlDocument xResultDocument = new XmlDocument();
            
            xResultDocument.Load(DocumentContent);

            foreach (XmlNode xRoot in xResultDocument.ChildNodes)
            {
                //
                // Search for the first element
                // 
                if (xRoot.NodeType == XmlNodeType.Element)
                {
                    //
                    // Import the node in Xml and then return it back to the system
                    // 
                    return (XmlElement) xParent.AppendChild(xParent.OwnerDocument.ImportNode(xRoot, true));
                }
            }

            // default
            return null;
       }
       #endregion XML document related utilities

        #region datetime utilities
        /// <summary>
        /// A function that tries to parse a string that contains a date in the format of MM-dd-yyyy or MM/dd/yyyy
        /// </summary>
        /// <param name="DateToParse">Date string to parse</param>
        /// <returns>Nullable date time or null</returns>
        internal static DateTime? ParseDateString(string DateToParse)
        {
            string[] validDateFormats = new string[] { "MM-dd-yyyy", "MM/dd/yyyy", };

            if (string.IsNullOrEmpty(DateToParse))
            {
                return null;
            }

            DateTime dtOutput;
            if (DateTime.TryParseExact(DateToParse, validDateFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal, out dtOutput))
            {
                return dtOutput;
            }

            return null;                
        }
        
        /// <summary>
        /// This function converts the external DVP system time format which is identical to the windows SYSTEM_TIME structure into a C# DateTime object
        /// </summary>
        /// <param name="SystemTime">An array of 16 bytes that contains the SYSTEM_TIME object from the windows operating system</param>
        /// <returns>A date time object</returns>
        public static DateTime SystemTimeToDateTime(byte[] SystemTime)
        {
            DateTime dtSystemTime = DateTime.MinValue;

            try
            {

                //These offsets follow the layout of the
                //Windows SYSTEMTIME structure.

                dtSystemTime = new DateTime(Convert.ToInt32(BitConverter.ToUInt16(SystemTime, 0)),                    //Year
                               Convert.ToInt32(BitConverter.ToUInt16(SystemTime, 2)),                                 //Month
                               Convert.ToInt32(BitConverter.ToUInt16(SystemTime, 6)),                                 //Day
                               Convert.ToInt32(BitConverter.ToUInt16(SystemTime, 8)),                                 //Hour
                               Convert.ToInt32(BitConverter.ToUInt16(SystemTime, 10)),                                //Minutes
                               Convert.ToInt32(BitConverter.ToUInt16(SystemTime, 12)),                                //Seconds
                               Convert.ToInt32(BitConverter.ToUInt16(SystemTime, 14)),                                //Millisecond
                               DateTimeKind.Utc);
            }
            catch { }

            return dtSystemTime;
        }
        #endregion datetime utilities

        #region File-like utilities
        /// <summary>
        /// Creates a temporary file object with a given extension
        /// </summary>
        /// <param name="FileExtension"></param>
        /// <returns></returns>
        internal static string GetTempFileWithSpecificExtention(string FileExtension)
        {
            string TempFile;

            do
            {
                TempFile = System.IO.Path.GetTempFileName();
                System.IO.File.Delete(TempFile);
                TempFile += FileExtension;
            } while (File.Exists(TempFile));

            return TempFile;
        }


        /// <summary>
        /// This function gets a resource from within the current executing assembly by looking to see if the resource's name ends with a
        /// certain string
        /// </summary>
        /// <param name="AssemblyToSearch"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        internal static Stream GetResourceByFilename(Assembly AssemblyToSearch, string FileName)
        {
            foreach (string resourceName in AssemblyToSearch.GetManifestResourceNames())
            {
                if (resourceName.EndsWith(FileName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return AssemblyToSearch.GetManifestResourceStream(resourceName);
                }
            }

            return null;
        }
        #endregion File-like utilities

        internal static void CheckThreadAppartmentState(System.Threading.ApartmentState RequiredAppartmentState)
        {
            if (System.Threading.Thread.CurrentThread.GetApartmentState() != RequiredAppartmentState) {

                throw new Exception("Error: Parent function requires thread appartment state \"" + RequiredAppartmentState.ToString() + "\".  Current thread has appartment state of \"" + System.Threading.Thread.CurrentThread.GetApartmentState().ToString() + "\".");
            }
        }


        #region .NET 4 method-backport util functions
        /// <summary>
        /// Helper function to retrieve all possible values of an enumeration
        /// </summary>
        public static IEnumerable<T> GetEnumValues<T>()
        {
            return (T[])Enum.GetValues(typeof(T));
        }
        #endregion
    }
}
