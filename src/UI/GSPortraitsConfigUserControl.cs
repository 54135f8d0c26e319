/*
 * Lets the user choose a Cute and a Dark portrait through a texture tool dialog and turns the
 * choices into a packed game data file. Each button click runs HandlePictureSelection, which
 * writes the cropped picture as a DDS file through the native library and saves an image copy in
 * the working directory. It then updates that slot's bitmap and info. UpdateConfig later copies
 * those DDS files under fixed names into textures\Dungeon, writes a list file and calls PackFile
 * to build Data.pak. Only after that succeeds are the infos copied into the config. Assigning
 * Config reloads both slots from the working directory.
 */
using BravaFen.ConfigData;

namespace BravaFen.UI
{
    internal partial class GSPortraitsConfigUserControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// These are the fixed names the copies take inside textures\Dungeon, whatever the user's
        /// file was called.
        /// </summary>
        private const string DARK_PICTURE_FILENAME = "painting02_dark_kickstarter_c.dds";
        private const string CUTE_PICTURE_FILENAME = "painting02_cute_kickstarter_c.dds";

        /// <summary>
        /// Reads _iWidth by _iHeight pixels from _data, so the caller passes the Scan0 of bits
        /// locked as 32bpp ARGB and keeps them locked for the call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("DemoConfigUtilitiesDll.dll",
        CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall,
        CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern System.UInt32 SaveToDDS_NVTT(string _filepath, System.IntPtr _data, int _iWidth, int _iHeight, bool _bHasAlpha);

        /// <summary>
        /// UpdateConfig treats any non-zero result as a failed pack.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("DemoConfigUtilitiesDll.dll",
        CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall,
        CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int PackFile(string _rootDirectory, string _sourceListFilePath, string _packedFilePath, string _localEndcoding);

        private GSPortraitConfig m_config = new GSPortraitConfig();

        /// <summary>
        /// A non-null bitmap means the slot has a picture. UpdateConfig chooses what to pack from
        /// these fields, not from the infos.
        /// </summary>
        private System.Drawing.Bitmap m_cuteBitmap = null;
        private System.Drawing.Bitmap m_darkBitmap = null;
        private GSPictureInfo m_cuteInfo = new GSPictureInfo();
        private GSPictureInfo m_darkInfo = new GSPictureInfo();
        private string m_portraitWorkingDirectory = "";
        /// <summary>
        /// Set by the click handlers when a button's picture changes; nothing in this control
        /// resets it.
        /// </summary>
        private bool m_modified = false;

        public GSPortraitConfig Config
        {
            get { return m_config; }
            set 
            {
                // Reassigning the same config returns early, so the current bitmaps are neither
                // disposed nor reloaded.
                if (m_config == value)
                {
                    return;
                }
                m_config = value;
                UpdateControl();
            }
        }

        public bool Modified
        {
            get { return m_modified; }
            set { m_modified = value; }
        }

        public GSPortraitsConfigUserControl()
        {
            InitializeComponent();
            // This is the game folder itself; UpdateControl replaces it with the config's
            // WorkingDirectory once a non-null config is assigned.
            m_portraitWorkingDirectory = System.IO.Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),
                GSMainForm.DEFAULT_GAME_NAME);
        }

        /// <summary>
        /// With neither picture chosen, any existing Data.pak is deleted and the call succeeds; a
        /// failed delete is ignored. Otherwise the DDS files are copied under textures\Dungeon,
        /// listed and packed. Returns false when PackFile reports an error or throws.
        /// </summary>
        public bool UpdateConfig()
        {
            // The config is left untouched in this branch.
            if (m_cuteBitmap == null &&
                m_darkBitmap == null)
            {
                string toPackFile = System.IO.Path.Combine(m_portraitWorkingDirectory, "Data.pak");
                if (System.IO.File.Exists(toPackFile))
                {
                    try
                    {
                        System.IO.File.Delete(toPackFile);
                    }
                    catch (System.Exception)
                    {
                    }
                }
                return true;
            }

            // Relative and ending in a backslash, so destinationPath + destination forms a list
            // entry relative to the pack root.
            string destinationPath = @"textures\Dungeon\";
            // Copy the file to the current Working dir
            if (!System.IO.Directory.Exists(System.IO.Path.Combine(m_portraitWorkingDirectory, destinationPath)))
            {
                // Create the directory
                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(m_portraitWorkingDirectory, destinationPath));
            }
            
            // Add all generated dds files (if there are some)
            System.Collections.Generic.List<string> filesToPack = new System.Collections.Generic.List<string>();
            {
                string dst = System.IO.Path.Combine(m_portraitWorkingDirectory, destinationPath);
                if (m_cuteBitmap != null)
                {
                    // The DDS written by HandlePictureSelection has the output name with a dds
                    // extension: OutputFilename "me.jpg" reads <working dir>\me.dds. A slot loaded
                    // from the config relies on that file still being there.
                    string source = m_cuteInfo.OutputFilename;
                    source = System.IO.Path.ChangeExtension(source, "dds");
                    string destination = CUTE_PICTURE_FILENAME;
                    // Copy overwrites an earlier copy under the same fixed name.
                    System.IO.File.Copy(System.IO.Path.Combine(m_portraitWorkingDirectory, source),
                        System.IO.Path.Combine(dst, destination), true);
                    filesToPack.Add(destinationPath + destination);
                }
                if (m_darkBitmap != null)
                {
                    string source = m_darkInfo.OutputFilename;
                    source = System.IO.Path.ChangeExtension(source, "dds");
                    string destination = DARK_PICTURE_FILENAME;
                    System.IO.File.Copy(System.IO.Path.Combine(m_portraitWorkingDirectory, source),
                        System.IO.Path.Combine(dst, destination), true);
                    filesToPack.Add(destinationPath + destination);
                }
            }
            // The list holds one relative path per line, written as ASCII.
            string toPackFilepath = CreateToPackFile(System.IO.Path.Combine(m_portraitWorkingDirectory, "ToPack.txt"), filesToPack.ToArray());

            // Generate Data.pak file
            try
            {
                // The trailing backslash makes the working directory the root against which the
                // list's relative entries resolve.
                if (PackFile(m_portraitWorkingDirectory + "\\", toPackFilepath,
                    System.IO.Path.Combine(m_portraitWorkingDirectory, "Data.pak"), "--") != 0)
                {
                    // Error
                    string errorMessage = BravaFen.Properties.Resources.ErrorGeneratingPortraitData;
                    System.Windows.Forms.MessageBox.Show(errorMessage, GSMainForm.DEFAULT_GAME_NAME,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return false;
                }
            }
            catch (System.Exception)
            {
                // No package was produced, so the config keeps its pictures.
                return false;
            }

            // At that point, everyting should have worked
            if (m_config != null)
            {
                // This is reached only after a successful pack, so a failed pack leaves the
                // config's infos as they were.
                m_config.CutePictureInfo = m_cuteInfo;
                m_config.DarkPictureInfo = m_darkInfo;
            }
            return true;
        }

        //======================================
        /// <summary>
        /// Update the picture depending on the users choice.
        /// </summary>
        private void HandlePictureSelection(ref System.Drawing.Bitmap _bitmap, ref GSPictureInfo _pictureInfo)
        {
            // The DDS file and image copy below are written here, so the directory must exist
            // first.
            if (!System.IO.Directory.Exists(m_portraitWorkingDirectory))
            {
                System.IO.Directory.CreateDirectory(m_portraitWorkingDirectory);
            }
            GSTextureToolUserControl ctrl = new GSTextureToolUserControl();
            // The dialog opens on the previous source and crop only when the slot already holds a
            // picture.
            if (_bitmap != null)
            {
                ctrl.ImageFilename = _pictureInfo.SourceImageFilename;
                ctrl.SelectedPictureArea  = _pictureInfo.Area;
            }
            System.Windows.Forms.DialogResult result = ctrl.ShowDialog();

            // Cancel leaves the bitmap and info unchanged; any other result is acted on.
            if (result != System.Windows.Forms.DialogResult.Cancel)
            {
                System.Drawing.Bitmap bitmapPicture = ctrl.SelectedPicture;
                if (bitmapPicture != null)
                {
                    // Save the bitmap into DDS format
                    string sourceFilename = System.IO.Path.GetFileName(ctrl.ImageFilename);
                    // Locking as 32bpp ARGB gives the four-byte-per-pixel layout SaveToDDS_NVTT
                    // reads, which is why _bHasAlpha is passed as true.
                    System.Drawing.Imaging.BitmapData data = bitmapPicture.LockBits(
                        new System.Drawing.Rectangle(0, 0, bitmapPicture.Width, bitmapPicture.Height),
                        System.Drawing.Imaging.ImageLockMode.ReadOnly,
                        System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    try
                    {
                        // For example, C:\pics\me.jpg produces <working dir>\me.dds.
                        string ddsFilename = System.IO.Path.ChangeExtension(ctrl.ImageFilename, "dds");
                        string outputPath = System.IO.Path.GetFileName(ddsFilename);
                        outputPath = System.IO.Path.Combine(m_portraitWorkingDirectory, outputPath);
                        SaveToDDS_NVTT(outputPath, data.Scan0, data.Width, data.Height, true);
                    }
                    catch (System.Exception e)
                    {
                        System.Windows.Forms.MessageBox.Show(e.Message + "\n" + e.StackTrace);
                        string errorMessage = BravaFen.Properties.Resources.FailedToConvertToDDS;
                        System.Windows.Forms.MessageBox.Show(errorMessage);
                        // The bits were locked successfully, so they are unlocked and the dialog
                        // disposed before the early return leaves the slot unchanged.
                        bitmapPicture.UnlockBits(data);
                        ctrl.Dispose();
                        return;
                    }
                    bitmapPicture.UnlockBits(data);

                    // Save the bitmap and create a new one
                    System.Drawing.Bitmap oldBitmap = _bitmap;
                    _bitmap = ctrl.SelectedPicture;
                    try
                    {
                        // Saved under the source's file name; GetBitmapFromPictureInfo later
                        // reloads it through OutputFilename.
                        _bitmap.Save(System.IO.Path.Combine(m_portraitWorkingDirectory, sourceFilename));

                        _pictureInfo.SourceImageFilename = ctrl.ImageFilename;
                        _pictureInfo.OutputFilename = sourceFilename;
                        _pictureInfo.Area = ctrl.SelectedPictureArea;
                        if (oldBitmap != null)
                        {
                            oldBitmap.Dispose();
                        }
                    }
                    catch (System.Exception ) 
                    {
                        // There should have been a lot of way to get to this step, but it happened
                        string errorMessage = BravaFen.Properties.Resources.FailedToLoadPicture;
                        System.Windows.Forms.MessageBox.Show(errorMessage, GSMainForm.DEFAULT_GAME_NAME,
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Exclamation);
                        if (_bitmap != null)
                        {
                            _bitmap.Dispose(); 
                        }
                        // The slot returns to its previous bitmap. The info is assigned only after
                        // a successful save, so it still describes that bitmap.
                        _bitmap = oldBitmap;
                    }
                }
                else 
                {
                    // The user confirmed with no picture, so the slot is cleared. Area keeps its
                    // old value, while the empty names make GetBitmapFromPictureInfo return null.
                    if (_bitmap != null)
                    {
                        _bitmap.Dispose();
                    }
                    _pictureInfo.SourceImageFilename = "";
                    _pictureInfo.OutputFilename = "";
                    _bitmap = null;
                }
            }
            ctrl.Dispose();
        }

        /// <summary>
        /// Returns the path written, or null if the list could not be written.
        /// </summary>
        private string CreateToPackFile(string _filename, string[] _filesToPack)
        {
            try
            {
                System.IO.File.WriteAllLines(_filename, _filesToPack, System.Text.Encoding.ASCII);
                return _filename;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Pulls infos and the working directory from the config, or resets both infos to empty
        /// ones tagged with their worlds when the config is null. It then swaps in freshly loaded
        /// bitmaps and refreshes both buttons.
        /// </summary>
        private void UpdateControl()
        {
            if (m_config != null)
            {
                m_cuteInfo = m_config.CutePictureInfo;
                m_darkInfo = m_config.DarkPictureInfo;
                m_portraitWorkingDirectory = m_config.WorkingDirectory;
                
            }
            else
            {
                m_cuteInfo = new GSPictureInfo();
                m_cuteInfo.World = GSPortraitConfig.ePictureWorld.Cute;
                m_darkInfo = new GSPictureInfo();
                m_darkInfo.World = GSPortraitConfig.ePictureWorld.Dark;
            }
            // The previous config's bitmaps are released, and a slot without a picture shows the
            // prompt again.
            if (m_cuteBitmap != null)
            {
                m_cuteBitmap.Dispose();
            }
            m_cuteBitmap = GetBitmapFromPictureInfo(m_cuteInfo);
            ApplyPictureOnButton(buttonChangeCute, m_cuteBitmap);
            if (m_darkBitmap != null)
            {
                m_darkBitmap.Dispose();
            }
            m_darkBitmap = GetBitmapFromPictureInfo(m_darkInfo);
            ApplyPictureOnButton(buttonChangeDark, m_darkBitmap);
        }

        /// <summary>
        /// Returns null for an empty output name, a missing file or an unreadable image.
        /// ApplyPictureOnButton then shows the prompt text.
        /// </summary>
        private System.Drawing.Bitmap GetBitmapFromPictureInfo(GSPictureInfo _pictureInfo)
        {
            if (!string.IsNullOrEmpty(_pictureInfo.OutputFilename))
            {
                string path = System.IO.Path.Combine(m_portraitWorkingDirectory, _pictureInfo.OutputFilename);
                if (System.IO.File.Exists(path))
                {
                    try
                    {
                        // GDI+ keeps the file open while the loaded image lives, so a copy is
                        // returned and the file is released: a later save may overwrite it.
                        using (System.Drawing.Image image = System.Drawing.Image.FromFile(path))
                        {
                            return new System.Drawing.Bitmap(image);
                        }
                    }
                    catch (System.Exception)
                    {
                        // Ignore and return null
                    }
                }
            }
            return null;
        }

        private void ApplyPictureOnButton(System.Windows.Forms.Button _button, System.Drawing.Bitmap _bitmap)
        {
            // Stretch fills the whole button. A null image brings back the "click to add" text
            // from the resources, and an image clears the text.
            _button.BackgroundImage = _bitmap;
            _button.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            if (_button.BackgroundImage == null)
            {
                _button.Text = BravaFen.Properties.Resources.Click_ToAdd_Picture;
            }
            else
            {
                _button.Text = "";
            }
        }

        private void buttonChangeCute_Click(object sender, System.EventArgs e)
        {
            HandlePictureSelection(ref m_cuteBitmap, ref m_cuteInfo);
            // The reference differs only when HandlePictureSelection replaced or cleared the
            // bitmap. Cancel, a failed DDS conversion or a failed save keep the same reference, so
            // Modified stays as it was.
            if (buttonChangeCute.BackgroundImage != m_cuteBitmap)
            {
                ApplyPictureOnButton(buttonChangeCute, m_cuteBitmap);
                m_modified = true;
            }
            this.Invalidate();
        }

        private void buttonChangeDark_Click(object sender, System.EventArgs e)
        {
            // Same flow as the Cute button; after a replace, the button still holds the disposed
            // old bitmap until it is reapplied here.
            HandlePictureSelection(ref m_darkBitmap, ref m_darkInfo);
            if (buttonChangeDark.BackgroundImage != m_darkBitmap)
            {
                ApplyPictureOnButton(buttonChangeDark, m_darkBitmap);
                m_modified = true;
            }
            this.Invalidate();
        }

        private void buttonPicture_MouseEnter(object sender, System.EventArgs e)
        {
            // Both picture buttons share these handlers, so the hand cursor shows over either one.
            this.Cursor = System.Windows.Forms.Cursors.Hand;
        }

        private void buttonPicture_MouseLeave(object sender, System.EventArgs e)
        {
            this.Cursor = System.Windows.Forms.Cursors.Arrow;
        }
    }
}
