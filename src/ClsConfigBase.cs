/*
 * Reads and writes single values in an XML settings file, addressed by a two-part key such as
 * "Voice.Rate". The part before the first '.' selects a child of the document's first node, the
 * next part selects a child of that, and that node's inner text holds the value. Every call loads
 * the file afresh. Readers fall back to the default when a level is missing, while writers create
 * missing levels and save the whole document back.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using System.Windows.Forms;

namespace GALMENIX
{
    public class ClsConfigBase
    {
        /// <summary>
        /// With key "Voice.Rate" on
        /// &lt;cfg&gt;&lt;Voice&gt;&lt;Rate&gt;2&lt;/Rate&gt;&lt;/Voice&gt;&lt;/cfg&gt;, this
        /// returns "2". The key must contain a '.', since keys[1] is read unconditionally, and
        /// parts after the second are not used.
        /// </summary>
        internal static string ReadString(string cfgFileName, string key, string defaultval = "")
        {
            var xml = new XmlDocument();
            XmlNode rootNode;
            XmlNode node1;
            XmlNode node2;
            var keys = new List<String>(key.Split(new[] { '.' }) ?? new String[0]);

            // With no resolver, external entities and DTDs referenced by the file are not fetched.
            xml.XmlResolver = null;
            xml.Load(cfgFileName);
            // This is the document's first child node, which is the root element only if no
            // declaration or comment comes before it.
            rootNode = xml.ChildNodes.Item(0);
            if (rootNode == null) return defaultval;

            // Each key part is evaluated as an XPath expression, so a plain name matches a child
            // element of that name.
            node1 = rootNode.SelectSingleNode(keys[0]);
            if (node1 == null) return defaultval;

            node2 = node1.SelectSingleNode(keys[1]);
            if (node2 == null) return defaultval;

            return (node2.InnerText);
        }

        internal static bool Read(string cfgFileName, string key, bool defaultval = false)
        {
            var xml = new XmlDocument();
            XmlNode rootNode;
            XmlNode node1;
            XmlNode node2;
            var keys = new List<String>(key.Split(new[] { '.' }) ?? new String[0]);

            xml.XmlResolver = null;
            xml.Load(cfgFileName);
            rootNode = xml.ChildNodes.Item(0);
            if (rootNode == null) return defaultval;

            node1 = rootNode.SelectSingleNode(keys[0]);
            if (node1 == null) return defaultval;

            node2 = node1.SelectSingleNode(keys[1]);
            if (node2 == null) return defaultval;

            // Only the text "false", in any letter case, gives false. Any other text, including
            // "0" or an empty element, gives true.
            if ((node2.InnerText).ToLower().Equals("false")) return false;

            return true;
        }

        internal static int Read(string cfgFileName, string key, int defaultval = 0)
        {
            var xml = new XmlDocument();
            XmlNode rootNode;
            XmlNode node1;
            XmlNode node2;
            var keys = new List<String>(key.Split(new[] { '.' }) ?? new String[0]);

            xml.XmlResolver = null;
            xml.Load(cfgFileName);
            rootNode = xml.ChildNodes.Item(0);
            if (rootNode == null) return defaultval;

            node1 = rootNode.SelectSingleNode(keys[0]);
            if (node1 == null) return defaultval;

            node2 = node1.SelectSingleNode(keys[1]);
            if (node2 == null) return defaultval;

            // The text is parsed by toInt, and when that yields no value the result is 0, not
            // defaultval.
            return ((int)Swift.__ncf8c5a5b24fd29e62aadf2f9.toInt(node2.InnerText).GetValueOrDefault());
        }

        /// <summary>
        /// Returns false only when the document has no first child; a missing or malformed file
        /// makes Load throw instead.
        /// </summary>
        internal static bool Write(string cfgFileName, string key, string val)
        {
            var xml = new XmlDocument();
            XmlNode rootNode;
            XmlNode node1;
            XmlNode node2;
            var keys = new List<String>(key.Split(new[] { '.' }) ?? new String[0]);

            xml.XmlResolver = null;
            // The file must exist and parse; its other keys are saved back with this one.
            xml.Load(cfgFileName);

            rootNode = xml.ChildNodes.Item(0);
            if (rootNode == null) return false;

            node1 = rootNode.SelectSingleNode(keys[0]);
            if (node1 == null)
            {
                // New elements are created without a namespace and appended after any existing
                // children.
                node1 = xml.CreateNode(XmlNodeType.Element, "", keys[0], "");
                rootNode.AppendChild(node1);
            }
            node2 = node1.SelectSingleNode(keys[1]);
            if (node2 == null)
            {
                node2 = xml.CreateNode(XmlNodeType.Element, "", keys[1], "");
                node1.AppendChild(node2);
            }

            node2.InnerText = val;
            // Save rewrites the whole file from the loaded document.
            xml.Save(cfgFileName);

            return true;
        }

        internal static bool Write(string cfgFileName, string key, bool val)
        {
            var xml = new XmlDocument();
            XmlNode rootNode;
            XmlNode node1;
            XmlNode node2;
            var keys = new List<String>(key.Split(new[] { '.' }) ?? new String[0]);

            xml.XmlResolver = null;
            xml.Load(cfgFileName);

            rootNode = xml.ChildNodes.Item(0);
            if (rootNode == null) return false;

            node1 = rootNode.SelectSingleNode(keys[0]);
            if (node1 == null)
            {
                node1 = xml.CreateNode(XmlNodeType.Element, "", keys[0], "");
                rootNode.AppendChild(node1);
            }
            node2 = node1.SelectSingleNode(keys[1]);
            if (node2 == null)
            {
                node2 = xml.CreateNode(XmlNodeType.Element, "", keys[1], "");
                node1.AppendChild(node2);
            }

            // A bool concatenates as "True" or "False", which the bool Read maps back through its
            // case-insensitive check.
            node2.InnerText = "" + val;
            xml.Save(cfgFileName);

            return true;
        }

        internal static bool Write(string cfgFileName, string key, int val)
        {
            var xml = new XmlDocument();
            XmlNode rootNode;
            XmlNode node1;
            XmlNode node2;
            var keys = new List<String>(key.Split(new[] { '.' }) ?? new String[0]);

            xml.XmlResolver = null;
            xml.Load(cfgFileName);

            rootNode = xml.ChildNodes.Item(0);
            if (rootNode == null) return false;

            node1 = rootNode.SelectSingleNode(keys[0]);
            if (node1 == null)
            {
                node1 = xml.CreateNode(XmlNodeType.Element, "", keys[0], "");
                rootNode.AppendChild(node1);
            }
            node2 = node1.SelectSingleNode(keys[1]);
            if (node2 == null)
            {
                node2 = xml.CreateNode(XmlNodeType.Element, "", keys[1], "");
                node1.AppendChild(node2);
            }

            // Stored as decimal text, so 42 is stored as "42".
            node2.InnerText = "" + val;
            xml.Save(cfgFileName);

            return true;
        }
    }
}
