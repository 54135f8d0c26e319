using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Globalization;

namespace BravaFen.ConfigData
{
	/// <summary>
	/// This class reads and writes the audio settings config file used by the game.
	/// </summary>
    public class GSAudioConfig
    {
		// attribute names of the audio config file. This cannot be changed
		// without modifying the game as well.
        const string MUSIC_VOLUME = "audio_music_volume";
        const string SOUND_VOLUME = "audio_sound_volume";
		const string AMBIENT_VOLUME = "audio_ambient_volume";
		const string VOICE_VOLUME = "audio_voice_volume";
		const string VERBOSITY_VOLUME = "audio_vo_probability";
        const string SOUND_DISABLED = "audio_sound_disabled";
        const string MUSIC_STYLE = "audio_music_style";

		/// <summary>
		/// The XML file stores the style as its number and reads it back by cast, so these values
		/// must stay stable. The INI file uses the lowercase names instead.
		/// </summary>
		public enum eMusicStyle
		{
			Both = 0,
			Cute = 1,
			Punk = 2
		}

		// true if sound is enabled.
        private bool m_soundEnabled = true;

		/// <summary>
		/// the volume of the sound effects track.
		/// </summary>
        private float m_soundEffectsVolume = 0.5f;

		/// <summary>
		/// the volume of the music track.
		/// </summary>
        private float m_musicVolume = 0.5f;

		/// <summary>
		/// the volume of the ambient sound effects.
		/// </summary>
        private float m_ambientVolume = 0.5f;

		/// <summary>
		/// the volume of the voice track.
		/// </summary>
        private float m_voiceVolume = 0.5f;

		/// <summary>
		/// the value of the verbosity slider bar.
		/// </summary>
        private float m_verbosityVolume = 0.5f;

		/// <summary>
		/// the musical style of the menu and inventory.
		/// </summary>
		private eMusicStyle m_musicStyle = eMusicStyle.Both;
        

		/// <summary>
		/// global sound on or off switch.
		/// </summary>
        public bool SoundEnabled
        {
            get { return m_soundEnabled; }
            set { m_soundEnabled = value; }
        }
		/// <summary>
		/// the volume of the in game music track.
		/// </summary>
        public float MusicVolume
        {
            get { return m_musicVolume; }
            set { m_musicVolume = value; }
        }
		/// <summary>
		/// the volume of the sound effects.
		/// </summary>
        public float SoundEffectsVolume
        {
            get { return m_soundEffectsVolume; }
            set { m_soundEffectsVolume = value; }
        }
		/// <summary>
		/// the volume of the ambient sound effects.
		/// </summary>
        public float AmbientVolume
        {
            get { return m_ambientVolume; }
            set { m_ambientVolume = value; }
        }
		/// <summary>
		/// the volume of the voice track.
		/// </summary>
        public float VoiceVolume
        {
            get { return m_voiceVolume; }
            set { m_voiceVolume = value; }
        }
		/// <summary>
		/// the value of the verbosity slider bar.
		/// </summary>
        public float VerbosityVolume
        {
            get { return m_verbosityVolume; }
            set { m_verbosityVolume = value; }
        }

		/// <summary>
		/// the music style
		/// </summary>
		public eMusicStyle MusicStyle
		{
			get { return m_musicStyle; }
			set { m_musicStyle = value; }
		}

		/// <summary>
		/// constructor
		/// </summary>
        public GSAudioConfig()
        {
        }

		/// <summary>
		/// reads an ini file and generates a new instance of GSAudioConfig.
		/// </summary>
		public static GSAudioConfig FromIniFile(string _filename)
		{
			// A missing file gives the defaults: every volume is 0.5 and the style is Both.
			GSAudioConfig ret = new GSAudioConfig();
			if (File.Exists(_filename) == false)
			{
				return ret;
			}

			// Errors opening an existing file, such as a locked file, are not caught here and
			// reach the caller.
			FileStream fs = new FileStream(_filename, FileMode.Open, FileAccess.Read);
			StreamReader fsr = new StreamReader(fs);

			while (fsr.EndOfStream == false)
			{
				string line = fsr.ReadLine();

				if (!line.Contains("="))
				{
					continue;
				}

				// RemoveEmptyEntries and the length check together skip lines such as "key=", "=5"
				// or "a=b=c".
				string[] fields = line.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
				if (fields.Length != 2)
				{
					continue;
				}


				// Keys match in any case but are not trimmed, so a line like "music_volume = 80"
				// matches no key.
				if (fields[0].ToLower() == "music_volume")
				{
					int volume;
					// INI volumes are whole percentages, turned into fractions here, so
					// music_volume=80 becomes 0.8. A value such as 80.5 fails TryParse, and the
					// field keeps its default of 0.5.
					if(int.TryParse(fields[1], out volume))
					{
						ret.m_musicVolume = volume / 100.0f;
					}
				}
				else if (fields[0].ToLower() == "sound_volume")
				{
					int volume;
					if (int.TryParse(fields[1], out volume))
					{
						ret.m_soundEffectsVolume = volume / 100.0f;
					}
				}
				else if (fields[0].ToLower() == "ambient_volume")
				{
					int volume;
					if (int.TryParse(fields[1], out volume))
					{
						ret.m_ambientVolume = volume / 100.0f;
					}
				}
				else if (fields[0].ToLower() == "voice_volume")
				{
					int volume;
					if (int.TryParse(fields[1], out volume))
					{
						ret.m_voiceVolume = volume / 100.0f;
					}
				}
				else if (fields[0].ToLower() == "verbosity_volume")
				{
					int volume;
					if (int.TryParse(fields[1], out volume))
					{
						ret.m_verbosityVolume = volume / 100.0f;
					}
				}
				else if(fields[0].ToLower() == "sound_enabled")
				{
					bool b;
					if (bool.TryParse(fields[1], out b))
					{
						ret.m_soundEnabled = b;
					}
				}
				else if (fields[0].ToLower() == "music_style")
				{
					// Any value other than cute or punk, in any case, gives Both.
					ret.m_musicStyle = eMusicStyle.Both;
					if (fields[1].ToLower() == "cute")
					{
						ret.m_musicStyle = eMusicStyle.Cute;
					}
					else if (fields[1].ToLower() == "punk")
					{
						ret.m_musicStyle = eMusicStyle.Punk;
					}
				}

			}


			fs.Close();

			return ret;
		}

		/// <summary>
		/// converts the music style enum to a string
		/// </summary>
		internal static string MusicStyleToString(eMusicStyle _style)
		{
			// This is the inverse of StringToMusicStyle, and any style other than Cute or Punk is
			// written as "both".
			return _style == eMusicStyle.Cute ? "cute" : _style == eMusicStyle.Punk ? "punk" : "both";
		}

		/// <summary>
		/// converts the string value to the musicstyle enum value.
		/// </summary>
		internal static eMusicStyle StringToMusicStyle(string _style)
		{
			eMusicStyle ret = eMusicStyle.Both;
			// The match ignores case, and unknown or empty text gives Both. A null string throws.
			if (_style.ToLower() == "cute")
			{
				ret = eMusicStyle.Cute;
			}
			else if (_style.ToLower() == "punk")
			{
				ret = eMusicStyle.Punk;
			}
			return ret;
		}

		/// <summary>
		/// save protocol to the old ini file. deprecated.
		/// </summary>
		public bool Save(string _filename)
		{
			// FileMode.Create truncates an existing file. Any exception is turned into a false
			// result.
			try
			{
				FileStream fs = new FileStream(_filename, FileMode.Create, FileAccess.Write);
				StreamWriter sw = new StreamWriter(fs);

				sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "music_volume={0}", (int)Math.Round(m_musicVolume * 100.0f)));
				sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "sound_volume={0}", (int)Math.Round(m_soundEffectsVolume * 100.0f)));
				sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "ambient_volume={0}", (int)Math.Round(m_ambientVolume * 100.0f)));
				sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "voice_volume={0}", (int)Math.Round(m_voiceVolume * 100.0f)));
				sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "verbosity_volume={0}", (int)Math.Round(m_verbosityVolume * 100.0f)));
				// bool.ToString gives True or False, and it is lowercased to true or false, which
				// bool.TryParse accepts.
				sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "sound_enabled={0}", m_soundEnabled.ToString().ToLower()));
				sw.WriteLine(string.Format(CultureInfo.InvariantCulture, "music_style={0}", MusicStyleToString(m_musicStyle)));

				sw.Close();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// deserializes an XmlNode into a GSAudioConfig instance.
		/// </summary>
		public void FromXmlNode(XmlNode _parentNode)
		{
			// Only direct children are scanned. Unknown names are ignored, and a later duplicate
			// overwrites an earlier one.
			foreach (XmlNode child in _parentNode)
			{
				if (child.Name == MUSIC_VOLUME)
				{
					XmlAttribute attrib = child.Attributes.GetNamedItem("value") as XmlAttribute;
					if (attrib != null)
					{
						float f = MusicVolume;
						// If parsing fails, the property keeps its value. NumberStyles.Any lets
						// the comma act as a thousands separator, so "0,5" is read as 5.
						if (float.TryParse(attrib.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out f))
						{
							MusicVolume = f;
						}
					}
				}
				else if (child.Name == SOUND_VOLUME)
				{
					XmlAttribute attrib = child.Attributes.GetNamedItem("value") as XmlAttribute;
					if (attrib != null)
					{
						float f = SoundEffectsVolume;
						if (float.TryParse(attrib.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out f))
						{
							SoundEffectsVolume = f;
						}
					}
				}
				else if(child.Name == AMBIENT_VOLUME)
				{
					XmlAttribute attrib = child.Attributes.GetNamedItem("value") as XmlAttribute;
					if (attrib != null)
					{
						float f = AmbientVolume;
						if (float.TryParse(attrib.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out f))
						{
							AmbientVolume = f;
						}
					}
				}
				else if (child.Name == VOICE_VOLUME)
				{
					XmlAttribute attrib = child.Attributes.GetNamedItem("value") as XmlAttribute;
					if (attrib != null)
					{
						float f = VoiceVolume;
						if (float.TryParse(attrib.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out f))
						{
							VoiceVolume = f;
						}
					}
				}
				else if (child.Name == VERBOSITY_VOLUME)
				{
					XmlAttribute attrib = child.Attributes.GetNamedItem("value") as XmlAttribute;
					if (attrib != null)
					{
						float f = VerbosityVolume;
						if (float.TryParse(attrib.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out f))
						{
							VerbosityVolume = f;
						}
					}
				}
				else if (child.Name == SOUND_DISABLED)
				{
					XmlAttribute attrib = child.Attributes.GetNamedItem("value") as XmlAttribute;
					if (attrib != null)
					{
						// The file stores the inverse flag, audio_sound_disabled, so the parsed
						// value is negated.
						bool b = !m_soundEnabled;
						if (bool.TryParse(attrib.Value, out b))
						{
							m_soundEnabled = !b;
						}
					}
				}
				else if(child.Name == MUSIC_STYLE)
				{
					XmlAttribute attrib = child.Attributes.GetNamedItem("value") as XmlAttribute;
					if (attrib != null)
					{
						int i = (int)m_musicStyle;
						if (int.TryParse(attrib.Value, out i))
						{
							m_musicStyle = (eMusicStyle)i;
						}
					}
				}
			}
		}

		/// <summary>
		/// serializes this instance of GSAudioConfig to an XmlNode.
		/// </summary>
		public void SaveToXmlNode(XmlNode _parentNode)
		{
			// Each entry becomes an element named by its constant, with type and value attributes.
			// Numbers use invariant culture, so the decimal mark is always a point.
			AddItem(_parentNode, MUSIC_VOLUME, "FLOAT", m_musicVolume.ToString(CultureInfo.InvariantCulture));
			AddItem(_parentNode, SOUND_VOLUME, "FLOAT", m_soundEffectsVolume.ToString(CultureInfo.InvariantCulture));
			AddItem(_parentNode, AMBIENT_VOLUME, "FLOAT", m_ambientVolume.ToString(CultureInfo.InvariantCulture));
			AddItem(_parentNode, VOICE_VOLUME, "FLOAT", m_voiceVolume.ToString(CultureInfo.InvariantCulture));
			AddItem(_parentNode, VERBOSITY_VOLUME, "FLOAT", m_verbosityVolume.ToString(CultureInfo.InvariantCulture));
			// This is written inverted to match the audio_sound_disabled name, and lowercased to
			// true or false.
			AddItem(_parentNode, SOUND_DISABLED, "BOOL", (!m_soundEnabled).ToString(CultureInfo.InvariantCulture).ToLower());
			AddItem(_parentNode, MUSIC_STYLE, "INT", ((int)m_musicStyle).ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// adds the name/value pair to the parent node with the name attribute assigned to _name and the value attribute
		/// assigned to _value. The name/value pair are children of the parent node.
		/// </summary>
		private void AddItem(XmlNode _parentNode, string _name, string _type, string _value)
		{	
			// will crash if the child already exists
			// find the node before trying to create it.
			XmlNode preExistingNode = this.FindNode(_parentNode, _name);
			
			// create the new node and insert it into the parent node
			XmlNode node = _parentNode.OwnerDocument.CreateElement(_name);
			// Replacing keeps the entry's position and drops its old attributes, so repeated saves
			// into one document do not duplicate entries.
			if (preExistingNode != null)
			{
				_parentNode.ReplaceChild(node, preExistingNode);
			}
			else
			{
				_parentNode.AppendChild(node);
			}

			// create the attributes TYPE and VALUE.
			XmlAttribute attrib = _parentNode.OwnerDocument.CreateAttribute("type");
			// FromXmlNode reads only the value attribute; type is written alongside it.
			attrib.Value = _type;
			node.Attributes.Append(attrib);

			attrib = _parentNode.OwnerDocument.CreateAttribute("value");
			attrib.Value = _value;
			node.Attributes.Append(attrib);
		}

		/// <summary>
		/// returns the XmlNode in _parentNode which has a matching name == _name, else null.
		/// </summary>
		private XmlNode FindNode(XmlNode _parentNode, string _name)
		{
			// The first match wins, and the name comparison is case-sensitive.
			foreach (XmlNode node in _parentNode.ChildNodes)
			{
				if (node.Name == _name)
				{
					return node;
				}
			}
			return null;
		}
	}
}
