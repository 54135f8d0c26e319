/*
 * Tests the rules for reading and writing settings. It covers config.ini and audioconfig.ini round
 * trips and fallbacks, video mode checks, element sets and layouts in XML, key names, and key
 * checks. Scratch writes input files to the temp folder. The tests that read the game's own data,
 * or need the launcher or screen, run inside Ui.Run.
 */
using System.IO;
using BravaFen.ConfigData;
using BravaFen.Keys;
using Xunit;

namespace BravaFen.Tests
{
    /// <summary>The rules that the jobs rest on: config files, video modes, layouts, keys.</summary>
    public class RulesTests
    {
        /// <summary>
        /// Each call overwrites the temp file bravafen-rules-_name with the given lines. No lines
        /// gives an empty file, and tests that use the same name share one file.
        /// </summary>
        private static string Scratch(string _name, params string[] _lines)
        {
            string path = Path.Combine(Path.GetTempPath(), "bravafen-rules-" + _name);
            File.WriteAllLines(path, _lines);
            return path;
        }

        [Fact]
        public void ConfigIniKeysIgnoreCaseAndUnknownValuesFallBack()
        {
            GSGraphicsConfig.InitializeResolutions();
            // WIDTH and Height are read whatever their case, giving 1280x720. Bits 24 become 32
            // and the rate defaults to 60. vsync=maybe reads as true, dx12 falls back to
            // Undetermined, and the later line width = 1024 does not replace 1280.
            GSGraphicsConfig config = GSGraphicsConfig.FromIniFile(Scratch("config.ini", "WIDTH=1280", "Height=720", "bits_per_pixel=24", "vsync=maybe",
                                                                                "shader_quality=low", "selected_dx=dx12", "width = 1024"));
            Assert.Equal("1280x720x32 60 Hz", config.VideoMode.ToString());
            Assert.True(config.VSync);
            Assert.Equal(GSGraphicsConfig.eShaderQuality.Low, config.ShaderQuality);
            Assert.Equal(GSGraphicsConfig.eDirectX.Undetermined, config.SelectedDirectX);
        }

        [Fact]
        public void ConfigIniReadsBackWhatItSaved()
        {
            GSGraphicsConfig.InitializeResolutions();
            GSGraphicsConfig config = new GSGraphicsConfig();
            SBVideoMode mode = SBVideoMode.Parse("1024x768x32 60 Hz");
            mode.IsPrimaryDevice = 1;
            config.VideoMode = mode;
            config.FullScreenMode = false;
            config.ParticleQuality = GSGraphicsConfig.eParticleQuality.intermediate;
            config.SelectedDirectX = GSGraphicsConfig.eDirectX.DX9;
            string path = Scratch("saved.ini");
            // Saved and read back, every field set above must survive, IsPrimaryDevice included.
            // SaveOnlyDirectX then overwrites the whole file with the single line selected_dx=dx9.
            Assert.True(config.Save(path));
            GSGraphicsConfig read = GSGraphicsConfig.FromIniFile(path);
            Assert.Equal("1024x768x32 60 Hz", read.VideoMode.ToString());
            Assert.False(read.FullScreenMode);
            Assert.Equal(GSGraphicsConfig.eParticleQuality.intermediate, read.ParticleQuality);
            Assert.Equal(GSGraphicsConfig.eDirectX.DX9, read.SelectedDirectX);
            Assert.Equal(1, read.VideoMode.IsPrimaryDevice);
            Assert.True(config.SaveOnlyDirectX(path));
            Assert.Equal(new[] { "selected_dx=dx9" }, File.ReadAllLines(path));
        }

        [Fact]
        public void AudioconfigIniReadsBackWhatItSaved()
        {
            // The volumes and the sound flag must come back as stored, with 0.3 and 0.8 compared
            // exactly as floats.
            GSAudioConfig config = new GSAudioConfig { MusicVolume = 0.3f, AmbientVolume = 0.8f, SoundEnabled = false };
            string path = Scratch("audioconfig.ini");
            Assert.True(config.Save(path));
            GSAudioConfig read = GSAudioConfig.FromIniFile(path);
            Assert.Equal(0.3f, read.MusicVolume);
            Assert.Equal(0.8f, read.AmbientVolume);
            Assert.False(read.SoundEnabled);
        }

        [Fact]
        public void ALoadedElementSetLackingAttributesIsWrittenBackWhole()
        {
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            // The element has no name or trigger attributes. After its button is changed and
            // UpdateXml writes it back, rereading gives an empty name, the new button and a
            // trigger of 0.5.
            document.LoadXml("<Inputs><ElementSet><Element type=\"analog\" button=\"ANALOGCONTROL_LEFT_THUMB_X\" /></ElementSet></Inputs>");
            GSElementSet set = GSElementSet.FromXml(document.DocumentElement.FirstChild);
            set.Elements[0].Button = "ANALOGCONTROL_RIGHT_THUMB_X";
            set.UpdateXml(document.DocumentElement);
            GSElementSet read = GSElementSet.FromXml(document.DocumentElement.FirstChild);
            Assert.Equal("", read.Name);
            Assert.Equal("ANALOGCONTROL_RIGHT_THUMB_X", read.Elements[0].Button);
            Assert.Equal(0.5f, read.Elements[0].Trigger);
        }

        [Fact]
        public void AControllerMappingFileWithADeclarationIsLoaded()
        {
            Ui.Run(() =>
            {
                GSControlsConfig.Initialize();
                GSControlsConfig config = new GSControlsConfig();
                // The file starts with an XML declaration line, and the mapping must still load
                // with BUTTON_A at button index 3.
                config.LoadControllerMapping(Scratch("mapping.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>",
                                                     "<Inputs><Controller><Button name=\"BUTTON_A\" button_index=\"3\" /></Controller></Inputs>"));
                Assert.Equal(3, Ui.Get<System.Collections.Generic.Dictionary<GSControlsConfig.eButton, int>>(config, "m_controllerButtonsMapping")[GSControlsConfig.eButton.BUTTON_A]);
            });
        }

        [Fact]
        public void AVideoModeIsValidWhenItsSizeAndBitsAreListedWhateverItsRate()
        {
            GSGraphicsConfig.InitializeResolutions();
            GSGraphicsConfig config = new GSGraphicsConfig();
            // Only size and bit depth are checked against the list: 1280x720x32 at 75 Hz passes,
            // the same size at 16 bits fails, and 800x600 is not listed at all.
            Assert.True(config.IsValidVideoMode(SBVideoMode.Parse("1280x720x32 75 Hz")));
            Assert.False(config.IsValidVideoMode(SBVideoMode.Parse("1280x720x16 60 Hz")));
            Assert.False(config.IsValidVideoMode(SBVideoMode.Parse("800x600x32 60 Hz")));
        }

        [Fact]
        public void AnUnlistedSizeInConfigIniFallsBackToTheScreensMode()
        {
            Ui.Run(() =>
            {
                // With the launcher started, an 800 by 600 size is not listed, so the mode falls
                // back to the screen's 1920x1080x32 at 60 Hz.
                Ui.StartLauncher();
                GSGraphicsConfig config = GSGraphicsConfig.FromIniFile(Scratch("unlisted.ini", "width=800", "height=600"));
                Assert.Equal("1920x1080x32 60 Hz", config.VideoMode.ToString());
            });
        }

        [Theory]
        [InlineData("input_KeyboardLayout1.xml", GSControlsConfig.eInputDevice.Keyboard)]
        [InlineData("input_DefaultLayout.xml", GSControlsConfig.eInputDevice.GameController)]
        public void ASavedLayoutKeepsItsDeviceAndBindings(string _layout, GSControlsConfig.eInputDevice _device)
        {
            Ui.Run(() =>
            {
                GSControlsConfig.Initialize();
                // Each shipped layout, one keyboard and one controller, is saved to temp and read
                // back. Its device type and Jump's inputs must match.
                GSControlsConfig layout = GSControlsConfig.FromXml(Path.Combine(Ui.GameFolder, "data_common", "Configuration", "Input", _layout));
                string path = Path.Combine(Path.GetTempPath(), "bravafen-rules-" + _layout);
                Assert.True(layout.Save(path));
                GSControlsConfig read = GSControlsConfig.FromXml(path);
                Assert.Equal(_device, read.InputDevice);
                Assert.Equal(layout.Controls[GSControlsConfig.eGameControls.Jump].Inputs, read.Controls[GSControlsConfig.eGameControls.Jump].Inputs);
            });
        }

        [Fact]
        public void ALayoutFileIsRejectedWholeUnlessItsRootIsInputs()
        {
            // A root other than Inputs gives null for the whole file, while an unknown device_type
            // such as joystick under Inputs reads as Both.
            Assert.Null(GSControlsConfig.FromXml(Scratch("layout.xml", "<Layouts><Layout name=\"x\" device_type=\"keyboard\" /></Layouts>")));
            Assert.Equal(GSControlsConfig.eInputDevice.Both, GSControlsConfig.FromXml(Scratch("odd.xml", "<Inputs><Layout name=\"x\" device_type=\"joystick\" /></Inputs>")).InputDevice);
        }

        [Fact]
        public void EveryKeyShownCanBeReadBackToItsOwnInput()
        {
            Ui.Run(() =>
            {
                GSControlsConfig.Initialize();
                // Look-alike inputs (minus and numpad minus; back, backspace and BUTTON_BACK) must
                // each map to a friendly string that converts back to exactly the same input.
                foreach (string input in new[] { "minus", "numpad minus", "equals", "numpad plus", "back", "backspace", "BUTTON_BACK" })
                {
                    Assert.Equal(input, GSInputConverter.FriendlyStringToInputString(GSInputConverter.InputStringToFriendlyString(input)));
                }
            });
        }

        [Fact]
        public void AnEmptyKeyIsRejected()
        {
            // An empty key string must fail CheckKey.
            Assert.False(new GSKeyCheck().CheckKey("", 0xB548ADD8, 0xB5002898, 0x1 << 10));
        }
    }
}
