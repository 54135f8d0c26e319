namespace BravaFen.ConfigData
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Globalization;

    /// <summary>
    /// Describes an element set.
    /// </summary>
    public class GSElementSet
    {
        /// <summary>
        /// Describes a single element.
        /// </summary>
        public class SBElement
        {
            /// <summary>
            /// Determine if our current element is active.
            /// </summary>
            public bool Active;

            /// <summary>
            /// Button identifier assigned to input.
            /// </summary>
            public string Button;

            /// <summary>
            /// Type of element.
            /// </summary>
            public ElementType ElementType;

            /// <summary>
            /// Xml node.
            /// </summary>
            public XmlNode Node;

            /// <summary>
            /// Trigger value.
            /// </summary>
            public float Trigger;

            /// <summary>
            /// Update the xml node.
            /// </summary>
            /// <param name="_parentNode">Parent node.</param>
            public void UpdateXml(XmlNode _parentNode)
            {
                string target = "";

                // Analog elements keep their binding in "control", all others in "button". FromXml
                // reads either one.
                if (ElementType == ElementType.analog)
                    target = "control";
                else
                    target = "button";

                // A node and its attributes are created only when the element has none yet. The
                // writes below set attributes by name on that node.
                if (Node == null)
                {
                    XmlDocument xmlDoc = _parentNode.OwnerDocument;

                    Node = xmlDoc.CreateElement("Element");
                    _parentNode.AppendChild(Node);
                    XmlAttribute att = xmlDoc.CreateAttribute("type");
                    Node.Attributes.Append(att);

                    att = xmlDoc.CreateAttribute(target);
                    Node.Attributes.Append(att);

                    att = xmlDoc.CreateAttribute("active");
                    Node.Attributes.Append(att);

                    if (ElementType == ElementType.analog)
                    {
                        att = xmlDoc.CreateAttribute("trigger_value");
                        Node.Attributes.Append(att);
                    }
                }

                // Perform the update. SetAttribute adds an attribute that a loaded node lacks, and
                // the binding under the other name is dropped, since FromXml prefers "button".
                XmlElement element = (XmlElement)Node;
                element.SetAttribute("type", ElementType.ToString());
                element.SetAttribute(target, Button);
                element.RemoveAttribute(target == "control" ? "button" : "control");
                // bool.ToString gives "True" or "False". FromXml lower-cases the value before
                // comparing, so it reads back.
                element.SetAttribute("active", Active.ToString());

                if (ElementType == ElementType.analog)
                    element.SetAttribute("trigger_value", Trigger.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Identifies the element type
        /// </summary>
        public enum ElementType
        {
            /// <summary>
            /// Button set
            /// </summary>
            button,

            /// <summary>
            /// Keyboard key(s)
            /// </summary>
            key,

            /// <summary>
            /// Xbox 360 Analog
            /// </summary>
            analog
        }

        private string m_name = "";
        private List<SBElement> m_elements = new List<SBElement>();
        private XmlNode m_xmlNode = null;

        /// <summary>
        /// Initializes an empty element set.
        /// </summary>
        public GSElementSet()
        {

        }
        
        /// <summary>
        /// Elements name.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Element list.
        /// </summary>
        public List<SBElement> Elements
        {
            get { return m_elements; }
            set { m_elements = value; }
        }

        /// <summary>
        /// Xml Node
        /// </summary>
        public XmlNode XmlNode
        {
            get { return m_xmlNode; }
            set { m_xmlNode = value; }
        }

        /// <summary>
        /// Load element set from xml information.
        /// </summary>
        /// <param name="_xmlNode">Xml node representing an element.</param>
        /// <returns>Initialized element set</returns>
        public static GSElementSet FromXml(XmlNode _xmlNode)
        {
            GSElementSet set = new GSElementSet();
            set.XmlNode = _xmlNode;
            set.Name = GSControlsConfig.SafeGetXmlAttributeValue(_xmlNode.Attributes.GetNamedItem("name"));

            XmlNode node = _xmlNode.FirstChild;
            while (node != null)
            {
                // Whitespace, comments and children not named "Element" are skipped without error.
                if (node.NodeType == XmlNodeType.Element)
                {
                    if (node.Name == "Element")
                    {
                        SBElement element = new SBElement();

                        // Bind Node
                        element.Node = node;

                        // Parse type
                        string value = GSControlsConfig.SafeGetXmlAttributeValue(node.Attributes.GetNamedItem("type"));
                        // Comparison ignores case. A missing or empty type keeps the default,
                        // button (the first enum member), and any unrecognised value also becomes
                        // button.
                        if (!string.IsNullOrEmpty(value))
                        {
                            if (value.ToLower() == "key")
                                element.ElementType = ElementType.key;
                            else if (value.ToLower() == "analog")
                                element.ElementType = ElementType.analog;
                            else
                                element.ElementType = ElementType.button;
                        }

                        // Parse Button (Check for control name for being compatible with the old system)
                        value = GSControlsConfig.SafeGetXmlAttributeValue(node.Attributes.GetNamedItem("button"));
                        // Falls back to "control", the attribute UpdateXml writes for analog
                        // elements. "button" wins when both are present.
                        if (string.IsNullOrEmpty(value))
                        {
                            value = GSControlsConfig.SafeGetXmlAttributeValue(node.Attributes.GetNamedItem("control"));
                        }
                        if (!string.IsNullOrEmpty(value))
                        {
                            element.Button = value;
                        }

                        // Parse active
                        value = GSControlsConfig.SafeGetXmlAttributeValue(node.Attributes.GetNamedItem("active"));

                        // A missing or empty attribute leaves Active false. Any value other than
                        // "true" (any case) is also false.
                        if (!string.IsNullOrEmpty(value))
                        {
                            if (value.ToLower() == "true")
                            {
                                element.Active = true;
                            }
                            else
                            {
                                element.Active = false;
                            }
                        }


                        // Parse trigger value (for analog stick only)
                        value = GSControlsConfig.SafeGetXmlAttributeValue(node.Attributes.GetNamedItem("trigger_value"));
                        // Set for every element type, not only analog. It stays 0.5 when the
                        // attribute is missing or does not parse.
                        element.Trigger = 0.5f;
                        if (!string.IsNullOrEmpty(value))
                        {
                            float trigger = 0.5f;
                            if (float.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out trigger))
                            {
                                element.Trigger = trigger;
                            }
                        }

                        set.Elements.Add(element);
                    }
                }

                node = node.NextSibling;
            }

            return set;
        }

        /// <summary>
        /// Update an existing element.
        /// </summary>
        /// <param name="_root">Root node (Bindings)</param>
        public void UpdateXml(XmlNode _root)
        {
            // An empty set writes nothing: no node is created, and an existing node is left as it
            // was.
            if (m_elements.Count == 0)
                return;
            if (m_xmlNode == null)
            {
                m_xmlNode = _root.OwnerDocument.CreateElement("ElementSet");
                _root.AppendChild(m_xmlNode);
                XmlAttribute att = _root.OwnerDocument.CreateAttribute("name");
                m_xmlNode.Attributes.Append(att);
            }

            ((XmlElement)m_xmlNode).SetAttribute("name", m_name);

            foreach (SBElement element in m_elements)
            {
                element.UpdateXml(m_xmlNode);
            }
        }

        /// <summary>
        /// Gets the first active element.
        /// </summary>
        /// <returns>First active element, or null if none is active.</returns>
        public SBElement GetFirstActiveElement()
        {
            // Returns the first active element in list order, which after FromXml is document
            // order.
            foreach (SBElement element in m_elements)
            {
                if (element.Active)
                    return element;
            }
            return null;

        }
    }
}
