using System;
using System.Xml;
using System.Collections.Generic;
using System.Text;

namespace ZSettings
{

    /// <summary>
    /// Class ZSettings
    /// </summary>
    public class ZSettings
    {
        #region ZSettings Data
        
        /// <summary>
        /// XML Path file
        /// </summary>
        public string XMLPath = "";

        /// <summary>
        /// Store all options from xml file
        /// </summary>
        private Dictionary<string, string> options = new Dictionary<string, string>();

        #endregion

        #region Constructor Method
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="XMLPath_">Path to XML</param>
        public ZSettings(string XMLPath_)
        {
            XMLPath = XMLPath_;
        }
        #endregion

        /// <summary>
        /// Read xml file
        /// </summary>
        public void ReadDocument()
        {
            // A null XMLPath throws here, outside the try.
            if (XMLPath.Length > 0)
            {
                try
                {
                    // using closes the file even when reading it throws, so it can be written again.
                    using (XmlTextReader reader = new XmlTextReader(XMLPath))
                    {
                        reader.XmlResolver = null;
                        while (reader.Read())
                        {
                            // The root Options element is skipped, and every other element becomes an
                            // option keyed by its own name, so the file is expected to be flat.
                            while (reader.NodeType == XmlNodeType.Element && !(reader.Name.Equals(@"Options")))
                            {
                                // ReadElementContentAsString moves the reader past the end tag, onto
                                // the next element when no whitespace stands between them, and
                                // throws if the element has child elements. Add throws on a duplicate
                                // key, including keys left over from an earlier ReadDocument call, and
                                // the options read before the error are kept.
                                options.Add(reader.Name, reader.ReadElementContentAsString());
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    WriteMessage(e.Message);
                }

            }
            else
            {
                WriteMessage(@"Set XMLPath File first!");
            }

        }

        /// <summary>
        /// Write xml file
        /// </summary>
        /// <param name="data">Write data</param>
        public void WriteDocument(Dictionary<string, string> data)
        {
            XmlTextWriter writer = new XmlTextWriter(XMLPath, Encoding.GetEncoding(@"utf-8"));
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            
                // The reader only looks at elements, so this date comment is ignored when the file
                // is read back.
                writer.WriteComment(@"ZSettings Options file : " +
                                        DateTime.Now.ToShortDateString());
                writer.WriteStartElement(@"Options");
                foreach (KeyValuePair<string, string> entry in data)
                {
                    // Each key must be a valid XML element name, or the writer throws, and nothing
                    // here catches it.
                    writer.WriteElementString(entry.Key, entry.Value);
                }
                writer.WriteEndElement();
            writer.WriteEndDocument();          
            writer.Close();

        }
        
        /// <summary>
        /// Get Option value
        /// </summary>
        /// <param name="key">search data by this key</param>
        public string getValue(string key)
        {
            // A missing key and a stored empty value both return String.Empty.
            if (options.ContainsKey(key)) return options[key];
            else return String.Empty;
        }
        
        /// <summary>
        /// Write Messages
        /// </summary>
        private void WriteMessage(string msg)
        {
        }

    }

}
