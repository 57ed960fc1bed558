// Stand-in for Mono's internal XML parser Mono.Xml.SecurityParser (shipped inside Unity's Mono runtime, absent from .NET): parses XML text into a System.Security.SecurityElement tree.
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;

namespace Mono.Xml
{
    public class SecurityParser
    {
        private SecurityElement m_Root;

        /// <summary>
        /// Parses xml; elements become SecurityElements with their attributes, text and children.
        /// Text and attribute values are kept escaped, as SecurityElement stores them.
        /// </summary>
        public void LoadXml(string xml)
        {
            m_Root = null;
            SecurityElement current = null;
            Stack<SecurityElement> open = new Stack<SecurityElement>();

            using (XmlReader reader = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { IgnoreComments = true, IgnoreWhitespace = true }))
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            SecurityElement element = new SecurityElement(reader.Name);
                            bool isEmpty = reader.IsEmptyElement;

                            if (reader.MoveToFirstAttribute())
                            {
                                do
                                {
                                    element.AddAttribute(reader.Name, SecurityElement.Escape(reader.Value));
                                }
                                while (reader.MoveToNextAttribute());
                                reader.MoveToElement();
                            }

                            if (current == null)
                            {
                                m_Root = element;
                            }
                            else
                            {
                                current.AddChild(element);
                            }

                            if (!isEmpty)
                            {
                                open.Push(current);
                                current = element;
                            }
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                            if (current != null)
                            {
                                current.Text = (current.Text ?? string.Empty) + SecurityElement.Escape(reader.Value);
                            }
                            break;
                        case XmlNodeType.EndElement:
                            current = open.Pop();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The root element of the parsed XML.
        /// </summary>
        public SecurityElement ToXml()
        {
            return m_Root;
        }
    }
}
