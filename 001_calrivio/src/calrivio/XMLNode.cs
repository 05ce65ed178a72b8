using System;
using System.Collections;
using System.Xml;

namespace calrivio
{
    /// <summary>
    /// One parsed XML element: each child element name maps to an XMLNodeList of the elements of
    /// that name, and each attribute to "@name". Paths alternate names and indexes, such as
    /// "Root>0>ServiceEntry>0>Service>2>@value"; the first name is the document element.
    /// </summary>
    public class XMLNode : Hashtable
    {
        public XMLNodeList GetNodeList(string path)
        {
            return GetObject(path) as XMLNodeList;
        }

        public XMLNode GetNode(string path)
        {
            return GetObject(path) as XMLNode;
        }

        /// <summary>
        /// Reads the attribute a path ends in; value is left as it was when there is none. A
        /// positive nMaxLen cuts the value to that many characters.
        /// </summary>
        public bool GetXmlChildAttributeString(string path, ref string value, int nMaxLen = 0)
        {
            string text = GetObject(path) as string;
            if (text == null)
                return false;
            value = (nMaxLen > 0 && text.Length > nMaxLen) ? text.Substring(0, nMaxLen) : text;
            return true;
        }

        /// <summary>
        /// Reads the attribute a path ends in as an int; value is left as it was when there is
        /// none or it is not a number.
        /// </summary>
        public bool GetXmlChildAttributeInt(string path, ref int value)
        {
            string text = GetObject(path) as string;
            int n;
            if (text == null || !int.TryParse(text.Trim(), out n))
                return false;
            value = n;
            return true;
        }

        private object GetObject(string path)
        {
            object current = this;
            foreach (string segment in path.Split('>'))
            {
                XMLNodeList list = current as XMLNodeList;
                if (list != null)
                {
                    int index;
                    if (!int.TryParse(segment, out index) || index < 0 || index >= list.Count)
                        return null;
                    current = list[index];
                }
                else if (current is XMLNode)
                {
                    current = ((XMLNode)current)[segment];
                }
                else
                {
                    return null;
                }
                if (current == null)
                    return null;
            }
            return current;
        }
    }

    /// <summary>
    /// Parses XML text into XMLNode trees.
    /// </summary>
    public class XmlParser
    {
        /// <summary>
        /// The node above the document element; null when the text is not well-formed XML.
        /// </summary>
        public XMLNode Parse(string content)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(content.TrimStart('\uFEFF'));
            }
            catch (XmlException)
            {
                return null;
            }
            XMLNode root = new XMLNode();
            AddElement(root, doc.DocumentElement);
            return root;
        }

        private static void AddElement(XMLNode parent, XmlElement element)
        {
            XMLNode node = new XMLNode();
            foreach (XmlAttribute attr in element.Attributes)
                node["@" + attr.Name] = attr.Value;
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement)
                    AddElement(node, (XmlElement)child);
            }

            XMLNodeList list = parent[element.Name] as XMLNodeList;
            if (list == null)
            {
                list = new XMLNodeList();
                parent[element.Name] = list;
            }
            list.Push(node);
        }
    }
}
