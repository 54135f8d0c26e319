/*
 * Keeps a user's graphics settings and the display modes the machine offers, reads and writes the
 * settings as key=value lines, and queries modes through a native DLL. SBVideoMode carries one
 * mode, formats it as text such as "1920x1080x32 60 Hz", parses that text back and tags the mode
 * with the nearest named aspect ratio. The static tables are shared by every GSGraphicsConfig and
 * are filled by InitializeResolutions: aspect ratio values, enumerated modes, resolution strings,
 * rates and aspect ratios. Aspect ratio tagging and mode validation only reflect the real hardware
 * after that call. Loading a file, choosing a default or detecting the current screen all pass the
 * wanted mode through GetValidVideoMode, so it matches an enumerated mode where possible.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using BravaFen.UI;


namespace BravaFen.ConfigData
{
    /// <summary>
    /// One display mode. It is passed by ref to the native GetVideoMode and GetCurrentVideoMode, so
    /// the order and types of the fields form the memory layout the native side fills, and
    /// reordering or inserting fields changes what lands where. The default value has every number
    /// zero and AspectRatio null.
    /// </summary>
    public struct SBVideoMode
    {
        public int XRes;
        public int YRes;

        public int BitsPerPixel;
        public int RefreshRate;
        public int Format;

        /// <summary>
        /// Identify the display adapter; IsPrimaryDevice is an int used as a flag, nonzero meaning
        /// true, and Save writes it as "true" or "false".
        /// </summary>
        public int NumAdapter;
        public int IsPrimaryDevice;

        /// <summary>
        /// Set by ConfigureAspectRatio to the closest key of GSGraphicsConfig.AspectRatioValues;
        /// GetVideoModesWithAspectRatio compares it by exact string.
        /// </summary>
        public string AspectRatio;

        /// <summary>
        /// Produces for example "1920x1080x32 60 Hz". InitVideoModes stores this exact text in
        /// Resolutions, GetValidVideoMode looks it up, and Parse reads the same shape back, so
        /// changing the format affects all three.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}x{1}x{2} {3} Hz", XRes, YRes, BitsPerPixel, RefreshRate);
        }

        public string ToStringNoRate()
        {
            return string.Format("{0}x{1}x{2}", XRes, YRes, BitsPerPixel);
        }
        public string ToStringNoRateNoPixelFormat()
        {
            return string.Format("{0}x{1}", XRes, YRes);
        }

        public void ConfigureAspectRatio()
        {
            AspectRatio = GetAspectRatio( XRes, YRes );
        }

        /// <summary>
        /// Picks the named ratio whose width at this height lies nearest the real width. For
        /// 1920x1080, 16:9 gives 1.7778*1080 = 1920 (error 0) while 5:3 gives 1800 (error 120), so
        /// "16:9" wins. On a tie the key met earlier is kept, since the test is strict less-than.
        /// With an empty table, as before InitializeAspectRatios runs, the result is "".
        /// </summary>
        public static string GetAspectRatio( int _iXRes, int _iYRes )
        {
            float fLowest = float.MaxValue;
            string aspectRatio = "";

            foreach ( string key in GSGraphicsConfig.AspectRatioValues.Keys )
            {
                float fComputedARWidth = GSGraphicsConfig.AspectRatioValues[ key ] * _iYRes;
                float fError = Math.Abs( fComputedARWidth - _iXRes );

                if ( fError < fLowest )
                {
                    fLowest = fError;
                    aspectRatio = key;
                }
            }

            return aspectRatio;
        }

        /// <summary>
        /// Reads the ToString shape. "1920x1080x32 75 Hz" splits on 'x' into "1920", "1080" and "32
        /// 75 Hz". Splitting the last part on spaces gives bits 32 and rate 75, and "Hz" is
        /// ignored. "1280x720" keeps the defaults of 32 bits and 60 Hz. A size that fails to parse
        /// stays -1. Only a lowercase 'x' separates.
        /// </summary>
        public static SBVideoMode Parse( string _resolution )
        {
            try
            {
                string[] elements = _resolution.Split( new char[] { 'x' }, StringSplitOptions.RemoveEmptyEntries );

                int iXRes = -1;
                int iYRes = -1;
                int iBits = 32;
                int iRate = 60;

                int iTemp = 0;
                if( int.TryParse( elements[ 0 ], out iTemp ) )
                {
                    iXRes = iTemp;
                }

                if( int.TryParse( elements[ 1 ], out iTemp ) )
                {
                    iYRes = iTemp;
                }

                if( elements.Length > 2 )
                {
                    string[] ratesAndBits = elements[ 2 ].Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
                    if( int.TryParse( ratesAndBits[ 0 ], out iTemp ) )
                    {
                        iBits = iTemp;
                    }

                    if( ratesAndBits.Length > 1 )
                    {
                        if( int.TryParse( ratesAndBits[ 1 ], out iTemp ) )
                        {
                            iRate = iTemp;
                        }
                    }
                }

                SBVideoMode result = new SBVideoMode();
                result.XRes = iXRes;
                result.YRes = iYRes;
                result.BitsPerPixel = iBits;
                result.RefreshRate = iRate;
                result.ConfigureAspectRatio();

                return result;
            }
            catch ( Exception )
            {
                // Text with fewer than two 'x'-separated parts, or null, throws above and yields
                // the all-zero mode with a null AspectRatio.
                return new SBVideoMode();
            }
        }
    }
    /// <summary>
    /// Instance members hold one set of user settings; static members hold the display tables
    /// shared by every instance.
    /// </summary>
    public class GSGraphicsConfig
    {
        /// <summary>
        /// Member names are part of the file format: Save writes them through ToString().ToLower()
        /// and FromIniFile compares against those lowercase texts, so renaming a member changes
        /// what is saved and read.
        /// </summary>
        public enum eShaderQuality
        {
            Low,
            Medium,
            High
        }

        /// <summary>
        /// The same holds here; the names are written verbatim, e.g.
        /// "particle_quality=full_resolution".
        /// </summary>
        public enum eParticleQuality
        {
            half_resolution,
            intermediate,
            full_resolution
        }

        /// <summary>
        /// Save writes "undetermined", "dx9" or "dx11"; FromIniFile maps anything other than dx9 or
        /// dx11 back to Undetermined.
        /// </summary>
        public enum eDirectX
        {
            Undetermined,
            DX9,
            DX11
        }

        /// <summary>
        /// Field initializers run before this body, so the values set here (full screen, high
        /// quality, effects on) replace the lower defaults declared on the fields; m_videoMode
        /// stays the all-zero mode.
        /// </summary>
        public GSGraphicsConfig()
        {
            m_fullScreenMode = true;
            m_vsync = true;

            m_shaderQuality = eShaderQuality.High;
            m_particleQuality = eParticleQuality.full_resolution;
            m_shadowEnabled = true;
            m_distortionEnabled = true;
            m_antialiasingEnabled = true;

            // Default to DX11, DX9 on Windows XP
            m_selectedDirectX = eDirectX.DX11;
            // A native call runs at construction, so creating any GSGraphicsConfig needs the DLL
            // to be loadable; a nonzero result selects DX9.
            if ( IsWinXP() != 0)
            {
                m_selectedDirectX = eDirectX.DX9;
            }

        }

        #region DLL
        /// <summary>
        /// All imports use the C calling convention. EnumVideoModes returns the count that
        /// InitVideoModes uses as the bound for GetVideoMode indices 0 to count-1.
        /// </summary>
        [DllImport( "DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl )]
        public static extern int EnumVideoModes();

        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVideoMode( int _numVideoMode, ref SBVideoMode _videoMode );

        /// <summary>
        /// GetCurrentScreenVideoModeSettings treats a result of 0 or more as success. It turns a
        /// negative adapter index from GetAdapterFromWindow into adapter 0.
        /// </summary>
        [DllImport( "DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl )]
        public static extern int GetCurrentVideoMode( int _numAdapter, ref SBVideoMode _videoMode );

        [DllImport( "DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl )]
        public static extern int GetAdapterFromWindow( IntPtr _hwnd, ref int _isPrimaryDevice );

        [DllImport("DemoConfigUtilitiesDll.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern int IsWinXP();
        #endregion


        /// <summary>
        /// These static lists are refilled by InitVideoModes. The setters swap the list object
        /// itself, and the methods here read the fields, so a replaced list is what they use
        /// afterwards.
        /// </summary>
        public static List<string> AvailableAspectRatios
        {
            get { return m_availableAspectRatios; }
            set { m_availableAspectRatios = value; }
        }

        /// <summary>
        /// Maps each string of AspectRatios to width divided by height, e.g. "16:10" to 1.6. Empty
        /// until InitializeAspectRatios runs.
        /// </summary>
        public static Dictionary<string, float> AspectRatioValues
        {
            get { return m_aspectRatioValues; }
            set { m_aspectRatioValues = value; }
        }

        public static List<int> AvailableRates
        {
            get { return m_availableRates; }
            set { m_availableRates = value; }
        }

        public static List<SBVideoMode> VideoModes
        {
            get { return m_videoModes; }
            set { m_videoModes = value; }
        }
        private static List<SBVideoMode> m_videoModes = new List<SBVideoMode>();
        private static List<int> m_availableRates = new List<int>();
        private static List<string> m_availableAspectRatios = new List<string>();

        /// <summary>
        /// Entries are full ToString texts; the single seeded entry disappears when InitVideoModes
        /// clears and refills the list.
        /// </summary>
        public static List<string> Resolutions
        {
            get { return m_resolutions; }
            set { m_resolutions = value; }
        }
        private static List<string> m_resolutions = new List<string>( new string[]{
            "1024x780"
        } );

        public static List<string> AspectRatios
        {
            get { return m_aspectRatios; }
            set { m_aspectRatios = value; }
        }
        /// <summary>
        /// Source strings for AspectRatioValues. Each must be "W:H" and unique, because
        /// InitializeAspectRatios splits on ':' and uses Dictionary.Add, which throws on a repeated
        /// key.
        /// </summary>
        private static List<string> m_aspectRatios = new List<string>( new string[] {
                 "4:3",
                 "16:9",
                 "16:10",
                 "5:3",
                 "5:4",
                 "3:4",
                 "17:10"
            } );

        public bool FullScreenMode
        {
            get { return m_fullScreenMode; }
            set { m_fullScreenMode = value; }
        }

        public bool VSync
        {
            get { return m_vsync; }
            set { m_vsync = value; }
        }

        public eShaderQuality ShaderQuality
        {
            get { return m_shaderQuality; }
            set { m_shaderQuality = value; }
        }

        public eParticleQuality ParticleQuality
        {
            get { return m_particleQuality; }
            set { m_particleQuality = value; }
        }

        public bool ShadowsEnabled
        {
            get { return m_shadowEnabled; }
            set { m_shadowEnabled = value; }
        }

        public bool DistortionEnabled
        {
            get { return m_distortionEnabled; }
            set { m_distortionEnabled = value; }
        }

        public bool AntialiasingEnabled
        {
            get { return m_antialiasingEnabled; }
            set { m_antialiasingEnabled = value; }
        }

        public eDirectX SelectedDirectX
        {
            get { return m_selectedDirectX; }
            set { m_selectedDirectX = value; }
        }
      
        public SBVideoMode VideoMode
        {
            get { return m_videoMode; }
            set { m_videoMode = value; }
        }

        private static Dictionary<string, float> m_aspectRatioValues = new Dictionary<string, float>();

        eShaderQuality m_shaderQuality = eShaderQuality.Low;
        eParticleQuality m_particleQuality = eParticleQuality.half_resolution;
        bool m_shadowEnabled = false;
        bool m_distortionEnabled = false;
        bool m_antialiasingEnabled = false;
        bool m_fullScreenMode = false;
        bool m_vsync = true;
        
        eDirectX m_selectedDirectX = eDirectX.DX9;

        SBVideoMode m_videoMode = new SBVideoMode();

        /// <summary>
        /// Sorts largest first: it returns -1 when A is wider, then taller, then has the higher
        /// rate, then more bits. E.g. 1920x1080 against 1280x720 gives -1, so List.Sort puts
        /// 1920x1080 ahead. Modes equal in all four return 0.
        /// </summary>
        internal static int CompareVideoModesByResolution( SBVideoMode _modeA, SBVideoMode _modeB )
        {
            int iWidthResult = _modeA.XRes == _modeB.XRes ? 0 : _modeA.XRes > _modeB.XRes ? -1 : 1;
            int iHeightResult = _modeA.YRes == _modeB.YRes ? 0 : _modeA.YRes > _modeB.YRes ? -1 : 1;

            if ( iWidthResult != 0 ) { return iWidthResult; }
            if ( iHeightResult != 0 ) { return iHeightResult; }

            int iRateResult = _modeA.RefreshRate == _modeB.RefreshRate ? 0 : _modeA.RefreshRate > _modeB.RefreshRate ? -1 : 1;
            if ( iRateResult != 0 ) { return iRateResult; }

            int iBitsResult = _modeA.BitsPerPixel == _modeB.BitsPerPixel ? 0 : _modeA.BitsPerPixel > _modeB.BitsPerPixel ? -1 : 1;
           
            return iBitsResult;
        }

        /// <summary>
        /// Needs InitVideoModes to have filled the static lists, and returns false when no rates
        /// exist. Otherwise it takes the modes at the first listed rate, which is 60 Hz whenever 60
        /// was enumerated, and sorts them largest first. It stores the first one through
        /// GetValidVideoMode and returns true. If that rate yields no modes, it returns false and
        /// leaves m_videoMode unchanged.
        /// </summary>
        public bool SetDefaultVideoMode()
        {
            if( m_availableRates.Count == 0 )
            {
                return false;
            }

            foreach ( int iDesired in m_availableRates )
            {
                List<SBVideoMode> modesForRefreshRate = GetVideoModesWithRefreshRate( m_availableRates[ 0 ] );
                modesForRefreshRate.Sort( CompareVideoModesByResolution );

                foreach ( SBVideoMode mode in modesForRefreshRate )
                {
                    m_videoMode = GetValidVideoMode( mode );
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Matches on width, height and bits only; rate and adapter are ignored, so 1920x1080x32 at
        /// 75 Hz counts as valid if any 1920x1080x32 mode was enumerated.
        /// </summary>
        public bool IsValidVideoMode( SBVideoMode _videoMode )
        {
            foreach ( SBVideoMode mode in m_videoModes )
            {
                if ( mode.XRes == _videoMode.XRes && 
                     mode.YRes == _videoMode.YRes && 
                     mode.BitsPerPixel == _videoMode.BitsPerPixel )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A missing file gives constructor defaults with the all-zero video mode, and no default
        /// mode is picked. Otherwise each key=value line sets one setting; unknown keys are ignored
        /// and later lines overwrite earlier ones.
        /// </summary>
        public static GSGraphicsConfig FromIniFile( string _filename )
        {
            GSGraphicsConfig config = new GSGraphicsConfig();

            if ( !File.Exists( _filename ) ) { return config; }

            FileStream configfile = new FileStream( _filename, FileMode.Open, FileAccess.Read );
            StreamReader configReader = new StreamReader( configfile );

            int iResX = -1;
            int iResY = -1;

            int iRefreshRate = -1;
            int iBitsPerPixel = 32;

            int iNumAdapter = 0;
            int iPrimaryDevice = 0;

            while ( !configReader.EndOfStream )
            {
                string line = configReader.ReadLine();
                if ( !line.Contains( "=" ) ) { continue; }

                // RemoveEmptyEntries means "width=" gives one part and "a=b=c" three, and both
                // lines are skipped. Keys are lowercased but not trimmed, so "width = 800" does
                // not match "width".
                string[] elements = line.Split( new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries );
                if ( elements.Length != 2 ){ continue; }

                if ( elements[ 0 ].ToLower() == "width" )
                {
                    int iValue = 0;
                    if ( int.TryParse( elements[ 1 ], out iValue ) )
                    {
                        iResX = iValue;
                    }
                }
                else if ( elements[ 0 ].ToLower() == "height" )
                {
                    int iValue = 0;
                    if ( int.TryParse( elements[ 1 ], out iValue ) )
                    {
                        iResY = iValue;
                    }
                }
                else if ( elements[ 0 ].ToLower() == "fullscreen" )
                {
                    bool bValue = false;
                    // bool.TryParse accepts true or false in any letter case; an unparsable value
                    // leaves the constructor default.
                    if ( bool.TryParse( elements[ 1 ], out bValue ) )
                    {
                        config.FullScreenMode = bValue;
                    }
                }
                else if ( elements[ 0 ].ToLower() == "vsync" )
                {
                    bool bValue = false;
                    if ( bool.TryParse( elements[ 1 ], out bValue ) )
                    {
                        config.VSync = bValue;
                    }
                }
                else if ( elements[ 0 ].ToLower() == "shader_quality" )
                {
                    if ( elements[ 1 ].ToLower() == "low" )
                    {
                        config.ShaderQuality = eShaderQuality.Low;
                    }
                    else if ( elements[ 1 ].ToLower() == "medium" )
                    {
                        config.ShaderQuality = eShaderQuality.Medium;
                    }
                    else if ( elements[ 1 ].ToLower() == "high" )
                    {
                        config.ShaderQuality = eShaderQuality.High;
                    }
                }
                else if ( elements[ 0 ].ToLower() == "particle_quality" )
                {
                    if ( elements[ 1 ].ToLower() == "half_resolution" )
                    {
                        config.ParticleQuality = eParticleQuality.half_resolution;
                    }
                    if ( elements[ 1 ].ToLower() == "intermediate" )
                    {
                        config.ParticleQuality = eParticleQuality.intermediate;
                    }
                    else if ( elements[ 1 ].ToLower() == "full_resolution" )
                    {
                        config.ParticleQuality = eParticleQuality.full_resolution;
                    }
                }
                else if ( elements[ 0 ].ToLower() == "distortion" )
                {
                    bool bValue = false;
                    if ( bool.TryParse( elements[ 1 ], out bValue ) )
                    {
                        config.DistortionEnabled = bValue;
                    }
                }
                else if ( elements[ 0 ].ToLower() == "shadows" )
                {
                    bool bValue = false;
                    if ( bool.TryParse( elements[ 1 ], out bValue ) )
                    {
                        config.ShadowsEnabled = bValue;
                    }
                }
                else if ( elements[ 0 ].ToLower() == "antialiasing" )
                {
                    bool bValue = false;
                    if ( bool.TryParse( elements[ 1 ], out bValue ) )
                    {
                        config.AntialiasingEnabled = bValue;
                    }
                }
                else if ( elements[ 0 ].ToLower() == "bits_per_pixel" )
                {
                    int iValue = 0;
                    if ( int.TryParse( elements[ 1 ], out iValue ) )
                    {
                        // Only 16 is kept; any other number, e.g. 24, becomes 32.
                        if ( iValue == 16 )
                        {
                            iBitsPerPixel = iValue;
                        }
                        else
                        {
                            iBitsPerPixel = 32;
                        }
                    }
                }
                else if ( elements[ 0 ].ToLower() == "refresh_rate" )
                {
                    int iValue = 0;
                    if ( int.TryParse( elements[ 1 ], out iValue ) )
                    {
                        iRefreshRate = iValue;
                    }
                }
                else if ( elements[ 0 ].ToLower() == "selected_dx" )
                {
                    // Set first, so a value other than dx11 or dx9 leaves Undetermined rather than
                    // the constructor's choice.
                    config.SelectedDirectX = eDirectX.Undetermined;

                    if ( elements[ 1 ].ToLower() == "dx11" )
                    {
                        config.SelectedDirectX = eDirectX.DX11;
                    }
                    else if ( elements[ 1 ].ToLower() == "dx9" )
                    {
                        config.SelectedDirectX = eDirectX.DX9;
                    }
                }
                else if ( elements[ 0 ].ToLower() == "num_adapter" )
                {
                    int iNAValue = 0;
                    if( int.TryParse( elements[ 1 ], out iNAValue ) )
                    {
                        iNumAdapter = iNAValue;
                    }
                }
                else if ( elements[ 0 ].ToLower() == "use_primary_device" )
                {
                    bool bValue = false;
                    if ( bool.TryParse( elements[ 1 ], out bValue ) )
                    {
                        iPrimaryDevice = bValue ? 1 : 0;
                    }
                }
            }

            // Width and height must both be positive for the file's mode to be used, and
            // GetValidVideoMode then snaps it to an enumerated one. A missing refresh_rate stays
            // -1, so the exact text lookup there fails and the first enumerated mode of the same
            // size is taken. That mode's own adapter fields then replace the ones read here.
            if ( iResX > 0 && iResY > 0 )
            {
                SBVideoMode mode = new SBVideoMode();
                mode.XRes = iResX;
                mode.YRes = iResY;
                mode.BitsPerPixel = iBitsPerPixel;
                mode.RefreshRate = iRefreshRate;
                mode.NumAdapter = iNumAdapter;
                mode.IsPrimaryDevice = iPrimaryDevice;
                mode.ConfigureAspectRatio();

                config.m_videoMode = GetValidVideoMode( mode );
            }
            else
            {
                // Without a usable size the default picker decides; its result is ignored, so
                // m_videoMode may stay all zero.
                config.SetDefaultVideoMode();
            }

            // Closing the FileStream releases the file; the reader over it is not used after this.
            configfile.Close();

            return config;
        }

        /// <summary>
        /// Replaces the whole file with a single selected_dx line. FromIniFile then finds no width
        /// or height, falls through to SetDefaultVideoMode and leaves every other setting at the
        /// constructor defaults.
        /// </summary>
        public bool SaveOnlyDirectX( string _filename )
        {
            try
            {
                FileStream configfile = new FileStream( _filename, FileMode.Create, FileAccess.Write );
                StreamWriter configWriter = new StreamWriter( configfile );

                configWriter.WriteLine( string.Format( "selected_dx={0}", m_selectedDirectX.ToString().ToLower() ) );
                configWriter.Close();
                return true;
            }
            catch ( Exception )
            {
                return false;
            }

        }

        /// <summary>
        /// FileMode.Create truncates an existing file. Enum and bool values are lowercased to match
        /// what FromIniFile compares against, so a saved file reads back to the same settings.
        /// </summary>
        public bool Save( string _filename )
        {
            try
            {
                FileStream configfile = new FileStream( _filename, FileMode.Create, FileAccess.Write );
                StreamWriter configWriter = new StreamWriter( configfile );

                // A copy of the struct; the lines below read this snapshot.
                SBVideoMode video = m_videoMode;

                configWriter.WriteLine( string.Format( "width={0}", video.XRes ) );
                configWriter.WriteLine( string.Format( "height={0}", video.YRes ) );
                // A value other than 16, e.g. 24, is written as it is but read back as 32 by
                // FromIniFile.
                configWriter.WriteLine( string.Format( "bits_per_pixel={0}", video.BitsPerPixel ) );
                configWriter.WriteLine( string.Format( "refresh_rate={0}", video.RefreshRate ) );
                configWriter.WriteLine( string.Format( "fullscreen={0}", m_fullScreenMode.ToString().ToLower() ) );
                configWriter.WriteLine( string.Format( "vsync={0}", m_vsync.ToString().ToLower() ) );
                configWriter.WriteLine( string.Format( "shader_quality={0}", m_shaderQuality.ToString().ToLower() ) );

                configWriter.WriteLine( string.Format( "particle_quality={0}", m_particleQuality.ToString().ToLower() ) );
                configWriter.WriteLine( string.Format( "distortion={0}", m_distortionEnabled.ToString().ToLower() ) );
                configWriter.WriteLine( string.Format( "shadows={0}", m_shadowEnabled.ToString().ToLower() ) );
                configWriter.WriteLine( string.Format( "antialiasing={0}", m_antialiasingEnabled.ToString().ToLower() ) );
                configWriter.WriteLine( string.Format( "selected_dx={0}", m_selectedDirectX.ToString().ToLower() ) );

                configWriter.WriteLine( string.Format( "num_adapter={0}", video.NumAdapter ) );
                // Any nonzero flag becomes "true", which FromIniFile reads back as 1.
                configWriter.WriteLine( string.Format( "use_primary_device={0}", ( video.IsPrimaryDevice != 0 ).ToString().ToLower() ) );

                configWriter.Close();
                return true;
            }
            catch ( Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Order matters. Aspect ratios must exist before InitVideoModes calls ConfigureAspectRatio
        /// on each mode, and the mode lists must exist before the default-file step validates the
        /// current screen mode. Any exception, including a failure to load the native DLL, returns
        /// 0 and leaves the lists as far as they got.
        /// </summary>
        public static int InitializeResolutions()
        {
            try
            {
                InitializeAspectRatios();

                int count = InitVideoModes();

                SetBigPictureDefaultVideoModeIfRequired();

                return count;
            }
            catch ( Exception )
            {
                return 0;
            }
        }

        /// <summary>
        /// Rebuilds the four static lists from the native enumeration, so calling it again replaces
        /// their contents instead of appending.
        /// </summary>
        static int InitVideoModes()
        {
            m_resolutions.Clear();
            m_videoModes.Clear();

            m_availableRates.Clear();
            m_availableAspectRatios.Clear();

            int modeCount = EnumVideoModes();

            for ( int iCurrentMode = 0; iCurrentMode < modeCount; ++iCurrentMode )
            {
                // Read the video mode
                SBVideoMode mode = new SBVideoMode();
                // If GetVideoMode throws, the mode stays all zero and is still added; its return
                // value is not checked.
                try
                {
                    GetVideoMode( iCurrentMode, ref mode );
                }
                catch ( Exception )
                {
                }

                mode.ConfigureAspectRatio();

                // Add it to the list
                m_videoModes.Add( mode );

                // Check the resolutions are fine
                string strResolution = mode.ToString();
                // One size at two rates, e.g. "1920x1080x32 60 Hz" and "1920x1080x32 75 Hz", gives
                // two entries; identical texts are listed once.
                if ( !m_resolutions.Contains( strResolution ) )
                {
                    m_resolutions.Add( strResolution );
                }

                // Check the available refresh rates
                if ( !m_availableRates.Contains( mode.RefreshRate ) )
                {
                    m_availableRates.Add( mode.RefreshRate );
                }

                // Check available aspect ratios
                if ( !m_availableAspectRatios.Contains( mode.AspectRatio ) )
                {
                    m_availableAspectRatios.Add( mode.AspectRatio );
                }
            }

            // Make sure 60 Hz is listed as the first refreshrate if available.
            if ( m_availableRates.Contains( 60 ) )
            {
                // E.g. [75, 60, 50] becomes [60, 75, 50]; SetDefaultVideoMode reads index 0, so
                // this makes 60 Hz its choice.
                if ( m_availableRates[ 0 ] != 60 )
                {
                    m_availableRates.Remove( 60 );
                    m_availableRates.Insert( 0, 60 );
                }
            }

            // The native count, which also includes modes whose read threw.
            return modeCount;
        }

        /// <summary>
        /// Acts only when the user settings file does not exist yet. It writes one with constructor
        /// defaults plus full screen, vsync and the current screen's mode, so a later FromIniFile
        /// has a file to read. Save's result is ignored.
        /// </summary>
        public static void SetBigPictureDefaultVideoModeIfRequired()
        {
            if ( !File.Exists( GSMainForm.Instance.UserGraphicsConfigFile ) )
            {
                GSGraphicsConfig config = new GSGraphicsConfig();

                ApplyBigPictureDefaultVideoMode( config );
                
                config.Save( GSMainForm.Instance.UserGraphicsConfigFile );
            }
        }

        /// <summary>
        /// If detection fails, VideoMode keeps whatever the config already had.
        /// </summary>
        public static void ApplyBigPictureDefaultVideoMode( GSGraphicsConfig _config )
        {
            _config.FullScreenMode = true;
            _config.VSync = true;

            SBVideoMode vm = new SBVideoMode();
            if ( GetCurrentScreenVideoModeSettings( ref vm ) )
            {
                _config.VideoMode = vm;
            }
        }

        /// <summary>
        /// The adapter comes from the launcher window's handle. On success the detected mode is
        /// snapped through GetValidVideoMode and then given the detected adapter and primary flag.
        /// On failure the ref argument is untouched and false is returned.
        /// </summary>
        public static bool GetCurrentScreenVideoModeSettings( ref SBVideoMode _videoMode )
        {
            int iPrimaryDevice = 0;
            int iAdapter = GetAdapterFromWindow( GSLauncherForm.Instance.Handle, ref iPrimaryDevice );

            if ( iAdapter < 0 )
            {
                iAdapter = 0;
            }

            SBVideoMode mode = new SBVideoMode();
            int iValue = GetCurrentVideoMode( iAdapter, ref mode );
            if ( iValue >= 0 )
            {
                mode.ConfigureAspectRatio();
                _videoMode = GetValidVideoMode( mode );
                _videoMode.NumAdapter = iAdapter;
                _videoMode.IsPrimaryDevice = iPrimaryDevice;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies only the detected adapter fields into the config, keeping its size, bits and
        /// rate.
        /// </summary>
        public static void ApplyCurrentDetectedScreen( GSGraphicsConfig _config )
        {
            SBVideoMode vm = new SBVideoMode();
            if ( GetCurrentScreenVideoModeSettings( ref vm ) )
            {
                // VideoMode returns a copy of the struct, so it is read into a local, changed and
                // assigned back; changing the copy alone would not alter the config.
                SBVideoMode curVM = _config.VideoMode;
                curVM.NumAdapter = vm.NumAdapter;
                curVM.IsPrimaryDevice = vm.IsPrimaryDevice;
                _config.VideoMode = curVM;
            }
        }

        /// <summary>
        /// Filters the static enumerated list by exact rate. The two methods below take a source
        /// list, so results can be chained: rate, then aspect ratio, then pixel format.
        /// </summary>
        public static List<SBVideoMode> GetVideoModesWithRefreshRate( int _iRefreshRate )
        {
            List<SBVideoMode> ret = new List<SBVideoMode>();

            foreach ( SBVideoMode mode in m_videoModes )
            {
                if ( mode.RefreshRate == _iRefreshRate )
                {
                    ret.Add( mode );
                }
            }

            return ret;
        }

        public static List<SBVideoMode> GetVideoModesWithAspectRatio( string _aspectRatio, List<SBVideoMode> _sourceVideoModes )
        {
            List<SBVideoMode> ret = new List<SBVideoMode>();

            foreach ( SBVideoMode mode in _sourceVideoModes )
            {
                if ( mode.AspectRatio == _aspectRatio )
                {
                    ret.Add( mode );
                }
            }

            return ret;
        }

        public static List<SBVideoMode> GetVideoModesWithPixelFormat( int _iBitsPerPixel, List<SBVideoMode> _sourceVideoModes )
        {
            List<SBVideoMode> ret = new List<SBVideoMode>();

            foreach ( SBVideoMode mode in _sourceVideoModes )
            {
                if ( mode.BitsPerPixel == _iBitsPerPixel )
                {
                    ret.Add( mode );
                }
            }

            return ret;
        }

        /// <summary>
        /// Clearing first lets this run again without Dictionary.Add throwing on existing keys.
        /// "16:9" becomes 16/9, about 1.7778. A part that fails to parse counts as 0, which gives
        /// infinity or NaN from float division rather than an exception. A string without ':'
        /// throws on parts[1].
        /// </summary>
        static void InitializeAspectRatios()
        {
            m_aspectRatioValues.Clear();

            foreach ( string aspectString in m_aspectRatios )
            {
                string[] parts = aspectString.Split( new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries );

                float fWidth;
                float fHeight;

                float.TryParse( parts[ 0 ], out fWidth );
                float.TryParse( parts[ 1 ], out fHeight );

                float fAspectRatio = fWidth / fHeight;

                m_aspectRatioValues.Add( aspectString, fAspectRatio );

            }

        }

        /// <summary>
        /// Tries three steps. First, the input itself when its exact ToString text was enumerated,
        /// keeping its adapter fields. Next, the first enumerated mode with the same width and
        /// height, whatever its bits and rate. Last, the current screen's mode, or the all-zero
        /// mode if detection fails.
        /// </summary>
        static SBVideoMode GetValidVideoMode( SBVideoMode _videoMode )
        {
            if ( m_resolutions.Contains( _videoMode.ToString() ) )
            {
                return _videoMode;
            }

            foreach ( SBVideoMode mode in m_videoModes )
            {
                if ( ( mode.XRes == _videoMode.XRes && mode.YRes == _videoMode.YRes ) )
                {
                    return mode;
                }
            }

            SBVideoMode curScreenMode = new SBVideoMode();
            GetCurrentScreenVideoModeSettings( ref curScreenMode );

            return curScreenMode;
        }

        /// <summary>
        /// Falls back to 1280x720 unless the text is exactly two 'x'-separated integers.
        /// "1920x1080" yields 1920 and 1080, while "1920x1080x32" has three parts and keeps the
        /// fallback.
        /// </summary>
        void GetWidthAndHeight( out int _iWidth, out int _iHeight, string _resolution )
        {
            _iWidth = 1280;
            _iHeight = 720;

            if ( _resolution.Contains( "x" ) )
            {
                string[] elements = _resolution.Split( new char[] { 'x' }, StringSplitOptions.RemoveEmptyEntries );
                if ( elements.Length == 2 )
                {
                    int iParsedWidth = -1;
                    int iParsedHeight = -1;

                    bool bRes1 = int.TryParse( elements[ 0 ], out iParsedWidth );
                    bool bRes2 = int.TryParse( elements[ 1 ], out iParsedHeight );

                    if ( bRes1 && bRes2 )
                    {
                        _iWidth = iParsedWidth;
                        _iHeight = iParsedHeight;
                    }
                }
            }
        }
    }
}
