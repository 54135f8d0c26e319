/*
 * Stores which picture is used for each portrait world, Cute and Dark, and reads and writes that
 * choice as XML. FromXml loads a Pictures root whose PictureInfo children each carry a source
 * file, an output file, a world and an Area rectangle. Each entry is placed in the slot for its
 * world. Save writes the slots back in the same shape, skipping any slot whose source image no
 * longer exists on disk. When a source image is missing at load time, ReadPictureInfo falls back
 * to the output copy kept in the per-user Portrait directory.
 */
namespace BravaFen.ConfigData
{
    internal class GSPortraitConfig
    {
        /// <summary>
        /// None marks an entry whose world attribute could not be parsed; FromXml assigns such
        /// entries to neither slot.
        /// </summary>
        public enum ePictureWorld
        {
            Cute = 0,
            Dark,
            None
        }
        /// <summary>
        /// The constructor tags each fresh info with its world, so a config built without a file
        /// still has one entry per world.
        /// </summary>
        private GSPictureInfo m_cutePicture = new GSPictureInfo();
        private GSPictureInfo m_darkPicture = new GSPictureInfo();
        private string m_workingDirectory = "";

        public GSPortraitConfig()
        {
            m_cutePicture.World = ePictureWorld.Cute;
            m_darkPicture.World = ePictureWorld.Dark;
            // Resolves to the Portrait folder under the game folder in the user's Personal folder;
            // ReadPictureInfo also uses this directory.
            m_workingDirectory = GetWorkingDirectory();
        }

        public GSPictureInfo CutePictureInfo
        {
            get { return m_cutePicture; }
            set { m_cutePicture = value; }
        }

        public GSPictureInfo DarkPictureInfo
        {
            get { return m_darkPicture; }
            set { m_darkPicture = value; }
        }

        public string WorkingDirectory
        {
            get { return m_workingDirectory; }
            set { m_workingDirectory = value; }
        }

        internal static GSPortraitConfig FromXml(string _filepath)
        {
            GSPortraitConfig config = new GSPortraitConfig();
            System.Xml.XmlDocument xmlConfig = new System.Xml.XmlDocument();
            // With no resolver, Load does not fetch external resources such as a referenced DTD.
            xmlConfig.XmlResolver = null;
            try
            {
                xmlConfig.Load(_filepath);
            }
            catch (System.Exception)
            {
                // A missing file or malformed XML gives null instead of a partly filled config.
                return null;
            }

            try
            {
                // The document's first child is treated as the root; only element children named
                // PictureInfo are read, and other nodes are skipped.
                System.Xml.XmlNode configNode = xmlConfig.FirstChild;
                System.Xml.XmlNode pictureNode = configNode.FirstChild;
                while (pictureNode != null)
                {
                    if (pictureNode.NodeType == System.Xml.XmlNodeType.Element &&
                        pictureNode.Name == "PictureInfo")
                    {
                        GSPictureInfo pictureEntry = ReadPictureInfo(pictureNode);
                        // If two entries share a world, the later one wins. An entry with world
                        // None, or an undefined numeric world, is dropped and the constructor's
                        // default stays.
                        if (pictureEntry.World == ePictureWorld.Cute)
                        {
                            config.CutePictureInfo = pictureEntry;
                        }
                        else if (pictureEntry.World == ePictureWorld.Dark)
                        {
                            config.DarkPictureInfo = pictureEntry;
                        }
                    }
                    pictureNode = pictureNode.NextSibling;
                }
                return config;
            }
            catch (System.Exception)
            {
                // For example, a document with no children leaves configNode null, so reading its
                // first child throws and the method returns null.
                return null;
            }
        }

        internal bool Save(string _filepath)
        {
            System.Xml.XmlDocument xmlGlobalConfig = new System.Xml.XmlDocument();
            System.Xml.XmlNode configNode = xmlGlobalConfig.CreateElement("Pictures");
            xmlGlobalConfig.AppendChild(configNode);

            // A picture whose source file was moved or deleted is left out, so the next load will
            // not see it.
            if (HasPicture(m_cutePicture))
            {
                AddPictureInfoToXml(configNode, m_cutePicture);
            }
            if (HasPicture(m_darkPicture))
            {
                AddPictureInfoToXml(configNode, m_darkPicture);
            }

            try
            {
                xmlGlobalConfig.Save(_filepath);
                return true;
            }
            catch (System.Exception)
            {
                // A write failure, such as a missing target directory, is reported as false rather
                // than thrown.
                return false;
            }
        }

        private bool HasPicture(GSPictureInfo _pictureInfo)
        {
            if (!string.IsNullOrEmpty(_pictureInfo.SourceImageFilename))
            {
                if (System.IO.File.Exists(_pictureInfo.SourceImageFilename))
                {
                    return true;
                }
            }
            return false;
        }

        private static GSPictureInfo ReadPictureInfo(System.Xml.XmlNode _node)
        {
            GSPictureInfo pictureInfo = new GSPictureInfo();
            pictureInfo.SourceImageFilename = SafeGetXmlAttributeValue(_node, "source_file");
            pictureInfo.OutputFilename = SafeGetXmlAttributeValue(_node, "output_file");
            try
            {
                // Enum.Parse is case-sensitive and accepts names or numbers: "Dark" or "1" gives
                // Dark. A missing attribute gives "", which throws and becomes None.
                pictureInfo.World = (ePictureWorld)System.Enum.Parse(typeof(ePictureWorld),
                    SafeGetXmlAttributeValue(_node, "world"));
            }
            catch (System.Exception)
            {
                pictureInfo.World = ePictureWorld.None;
            }

            // Read the area 
            System.Xml.XmlNode areaNode = _node.FirstChild;
            // Only the first Area element is read. Missing or non-numeric coordinates become 0
            // through ReadAttributeAsInt.
            while (areaNode != null)
            {
                if (areaNode.NodeType == System.Xml.XmlNodeType.Element &&
                    areaNode.Name == "Area")
                {
                    pictureInfo.Area = new System.Drawing.Rectangle();
                    pictureInfo.Area.X = ReadAttributeAsInt(areaNode, "x");
                    pictureInfo.Area.Y = ReadAttributeAsInt(areaNode, "y");
                    pictureInfo.Area.Width = ReadAttributeAsInt(areaNode, "width");
                    pictureInfo.Area.Height = ReadAttributeAsInt(areaNode, "height");
                    break;
                }
                areaNode = areaNode.NextSibling;
            }

            // Verify the source image file
            if (!System.IO.File.Exists(pictureInfo.SourceImageFilename))
            {
                // For example, output_file "me.jpg" is looked up as
                // Documents\<game>\Portrait\me.jpg. If it exists, it becomes the source and the
                // area is reset to a fixed full square.
                string imagePath = System.IO.Path.Combine(GetWorkingDirectory(), pictureInfo.OutputFilename);
                if (System.IO.File.Exists(imagePath))
                {
                    // Use this image as the source
                    pictureInfo.SourceImageFilename = imagePath;
                    pictureInfo.Area = new System.Drawing.Rectangle(0, 0, 512, 512);
                }
            }

            return pictureInfo;
        }

        /// <summary>
        /// Writes the same attribute and element names ReadPictureInfo reads, so a Save followed by
        /// FromXml restores the entry.
        /// </summary>
        private void AddPictureInfoToXml(System.Xml.XmlNode _parentNode, GSPictureInfo _pictureInfo)
        {
            System.Xml.XmlDocument doc = _parentNode.OwnerDocument;
            System.Xml.XmlNode configNode = doc.CreateElement("PictureInfo");
            _parentNode.AppendChild(configNode);
            AddAttribute(configNode, "source_file", _pictureInfo.SourceImageFilename);
            AddAttribute(configNode, "output_file", _pictureInfo.OutputFilename);
            AddAttribute(configNode, "world", _pictureInfo.World.ToString());
            System.Xml.XmlNode pictureAreaNode = doc.CreateElement("Area");
            configNode.AppendChild(pictureAreaNode);
            AddAttribute(pictureAreaNode, "x", _pictureInfo.Area.X.ToString());
            AddAttribute(pictureAreaNode, "y", _pictureInfo.Area.Y.ToString());
            AddAttribute(pictureAreaNode, "width", _pictureInfo.Area.Width.ToString());
            AddAttribute(pictureAreaNode, "height", _pictureInfo.Area.Height.ToString());
        }

        private static System.Xml.XmlAttribute AddAttribute(System.Xml.XmlNode _node, string _name, string _value)
        {
            // The attribute is created from the node's own document, because XmlNode rejects an
            // attribute created by another document.
            System.Xml.XmlAttribute xmlAttribute = _node.OwnerDocument.CreateAttribute(_name);
            xmlAttribute.Value = _value;
            _node.Attributes.Append(xmlAttribute);
            return xmlAttribute;
        }

        private static int ReadAttributeAsInt(System.Xml.XmlNode _node, string _name)
        {
            string val = SafeGetXmlAttributeValue(_node, _name);
            int v = 0;
            // TryParse sets v to 0 on failure, so "12px", an empty string or a missing attribute
            // all read as 0.
            int.TryParse(val, out v);
            return v;
        }

        private static string SafeGetXmlAttributeValue(System.Xml.XmlNode _node, string _name)
        {
            System.Xml.XmlNode attributeNode = _node.Attributes.GetNamedItem(_name);
            // Callers always get a string, never null, which lets Enum.Parse and TryParse fail in
            // their own way.
            if (attributeNode == null || attributeNode.Value == null)
            {
                return "";
            }
            return attributeNode.Value;
        }

        /// <summary>
        /// Static so that the static ReadPictureInfo can use it; for example it gives
        /// Documents\&lt;DEFAULT_GAME_NAME&gt;\Portrait.
        /// </summary>
        private static string GetWorkingDirectory()
        {
            string userGameFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), GSMainForm.DEFAULT_GAME_NAME);
            return System.IO.Path.Combine(userGameFolder, "Portrait");
        }
    }
}
