using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace BravaFen.UI
{
    /// <summary>
    /// Allows the user to configure a unique texture for the player
    /// </summary>
    public class GSTextureToolUserControl : Form
    {
        #region Constants
        private const int PICTURE_MARGIN = 5; // Don't touch this value, it is used for UI layout
        /// <summary>
        /// Side length in pixels of the texture built on OK; the selection is kept square, so
        /// scaling it to OUTPUT_SIZE by OUTPUT_SIZE keeps its proportions.
        /// </summary>
        private const int OUTPUT_SIZE = 512;

        /// <summary>
        /// Drag state, chosen by MouseMove from where the cursor is while the left button is held;
        /// it stays until MouseUp or another button resets it to None.
        /// </summary>
        public enum eSelectionMode
        {
            None,
            Moving,
            Resizing,
        }

        /// <summary>
        /// Tells which control dimension limits the fitted picture; the scaling factor itself is
        /// the same for both axes.
        /// </summary>
        public enum eScalingAxis
        {
            Scaling_Width,
            Scaling_Height,
        }
        #endregion

        #region Designer
        private System.ComponentModel.IContainer components = null;

        private Button buttonSelectImage;
        private PictureBox pictureBox1;
        private Button button1;
        private Button cancelButton;
        private GroupBox groupBox1;
        private Button buttonClearPicture;
        private GroupBox groupBox2;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The picture being edited holds its file open; the result in SelectedPicture is the
            // caller's and stays.
            if (disposing && (m_bitmap != null))
            {
                m_bitmap.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls of the form.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GSTextureToolUserControl));
            this.buttonSelectImage = new Button();
            this.pictureBox1 = new PictureBox();
            this.button1 = new Button();
            this.cancelButton = new Button();
            this.groupBox1 = new GroupBox();
            this.buttonClearPicture = new Button();
            this.groupBox2 = new GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonSelectImage
            // 
            resources.ApplyResources(this.buttonSelectImage, "buttonSelectImage");
            this.buttonSelectImage.ImageKey = Properties.Resources.LinkCrow;
            this.buttonSelectImage.Name = "buttonSelectImage";
            this.buttonSelectImage.UseVisualStyleBackColor = true;
            this.buttonSelectImage.Click += new EventHandler(this.buttonSelectImage_Click);
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BackColor = Color.Black;
            this.pictureBox1.BorderStyle = BorderStyle.Fixed3D;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new PaintEventHandler(this.pictureBox1_Paint);
            this.pictureBox1.MouseDown += new MouseEventHandler(this.pictureBox1_MouseDown);
            this.pictureBox1.MouseMove += new MouseEventHandler(this.pictureBox1_MouseMove);
            this.pictureBox1.MouseUp += new MouseEventHandler(this.pictureBox1_MouseUp);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.DialogResult = DialogResult.OK;
            this.button1.ImageKey = Properties.Resources.LinkCrow;
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.buttonOnOk);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.ImageKey = Properties.Resources.LinkCrow;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.buttonClearPicture);
            this.groupBox1.Controls.Add(this.buttonSelectImage);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // buttonClearPicture
            // 
            resources.ApplyResources(this.buttonClearPicture, "buttonClearPicture");
            this.buttonClearPicture.ImageKey = Properties.Resources.LinkCrow;
            this.buttonClearPicture.Name = "buttonClearPicture";
            this.buttonClearPicture.UseVisualStyleBackColor = true;
            this.buttonClearPicture.Click += new EventHandler(this.buttonClearPicture_Click);
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.cancelButton);
            this.groupBox2.Controls.Add(this.button1);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // GSTextureToolUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.Name = "GSTextureToolUserControl";
            this.SizeGripStyle = SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Members
        //! Image selection
        private string              m_imageFilename = "";
        /// <summary>
        /// Picture being edited; null means none, in which case Paint draws nothing and OK leaves
        /// SelectedPicture unchanged.
        /// </summary>
        private Bitmap              m_bitmap = null;

        private bool                m_mouseDown = false;
        private eSelectionMode      m_selectionMode = eSelectionMode.None;
        private Point               m_mouseLastPosition = new Point(0, 0);

        private Bitmap              m_selectedPicture = null;
        /// <summary>
        /// Square selection in picture pixel coordinates, not screen coordinates; the transform
        /// helper converts it for drawing and hit testing.
        /// </summary>
        private Rectangle           m_selectedPictureArea = new Rectangle();
        // Reference member, keeps a copy of the picture area area before user starts processing. This is used for display purpose only.
        private Rectangle           m_lastPictureArea = new Rectangle();

        /// <summary>
        /// The 100 by 100 rendering size is only a start value; OnLoad and every Paint replace it
        /// with the picture box client size.
        /// </summary>
        private GSPictureTransformHelper    m_transformHelper = new GSPictureTransformHelper(new Size(100, 100), PICTURE_MARGIN);
        #endregion

        #region Constructor/Destructor
        public GSTextureToolUserControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the image filename.
        /// </summary>
        /// <value>The image filename.</value>
        public string               ImageFilename
        {
            get { return m_imageFilename; } set { m_imageFilename = value; }
        }

        /// <summary>
        /// Gets the resulting bitmap.
        /// </summary>
        /// <value>The selected bitmap.</value>
        public Bitmap               SelectedPicture
        {
            get { return m_selectedPicture; }
            set { m_selectedPicture = value; }
        }

        /// <summary>
        /// Gets the area in the picture to be processed.
        /// </summary>
        /// <value>The selected picture area.</value>
        public Rectangle            SelectedPictureArea
        {
            get { return m_selectedPictureArea; }
            set { m_selectedPictureArea = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Load"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> that contains the event data.</param>
        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad(e);

            // Setup transform helper
            m_transformHelper.RenderingSize = pictureBox1.ClientSize;

            // Update image data
            if (!String.IsNullOrEmpty(m_imageFilename))
            {
                // A missing file or one that fails to load leaves m_bitmap null and the box empty;
                // the selection area is not reset here, so a preset SelectedPictureArea is kept.
                if (File.Exists(m_imageFilename))
                {
                    try
                    {
                        // For an image that is not a Bitmap the cast gives null, the next line
                        // throws, and the catch leaves m_bitmap null.
                        m_bitmap = Image.FromFile(m_imageFilename) as Bitmap;
                        m_transformHelper.PictureSize = m_bitmap.Size;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Draws the selection rectangle used by the user to cut the texture.
        /// </summary>
        /// <param name="_graphics">The graphics object to draw on.</param>
        private void DrawSelectionRectangle( Graphics _graphics )
        {
            // The returned rectangle is also PICTURE_MARGIN pixels wider and taller than the
            // scaled area, because the helper adds the margin to the size as well.
            Rectangle   rectToDraw = m_transformHelper.GetDrawingRectangleFromPictureRectangle(m_selectedPictureArea);

            // Draw rectangle
            Pen pen = new Pen(Brushes.Red, 2);
            _graphics.DrawRectangle( pen, rectToDraw );

            // Draw resizing affordance
            Point anchor = new Point( rectToDraw.X + rectToDraw.Width - PICTURE_MARGIN - 3, rectToDraw.Y + rectToDraw.Height - PICTURE_MARGIN - 3 );
            // The handle is a diagonal double arrow from just inside the bottom-right corner to
            // just outside it; with the right edge at 300 the anchor is at x 292 and the tip at x
            // 305.
            Point cornerPos = new Point(rectToDraw.X + rectToDraw.Width + PICTURE_MARGIN, rectToDraw.Y + rectToDraw.Height + PICTURE_MARGIN);
            _graphics.DrawLine(pen, anchor, cornerPos);

            // Two legs of length diff at the anchor, pointing down and right, form the inner arrow
            // head.
            Point tempPosX = anchor;
            int diff = 5;
            tempPosX.Y += diff;
            Point tempPosY = anchor;
            tempPosY.X += diff;
            _graphics.DrawLine(pen, anchor, tempPosX);
            _graphics.DrawLine(pen, anchor, tempPosY);

            // Two legs at the outer tip, pointing up and left, form the outer arrow head.
            tempPosX = cornerPos;
            tempPosY = cornerPos;
            tempPosX.Y -= diff;
            tempPosY.X -= diff;
            _graphics.DrawLine(pen, cornerPos, tempPosX);
            _graphics.DrawLine(pen, cornerPos, tempPosY);
            pen.Dispose();
        }

        /// <summary>
        /// Draws the picture in the control area
        /// </summary>
        /// <param name="_graphics"></param>
        private void DrawPicture( Graphics _graphics )
        {
            // Alter the draw rectangle so it fits inside the control
            Rectangle       renderingRectangle = m_transformHelper.GetDrawingRectangleFromPictureRectangle(new Rectangle(new Point(0, 0), m_bitmap.Size));

            // Now draw
            _graphics.DrawImage( m_bitmap, renderingRectangle );
        }

        /// <summary>
        /// Handles the Click event of the buttonSelectImage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonSelectImage_Click(object sender, EventArgs e)
        {
            OpenFileDialog          openFile = new OpenFileDialog();
            openFile.Filter = "Image Files (JPEG,GIF,BMP,PNG,ICO)|*.jpg;*.jpeg;*.gif;*.bmp;*.png;*ico";

            // Now open file
            DialogResult result = openFile.ShowDialog();
            // Any result other than Cancel is taken as a chosen file.
            if (result != DialogResult.Cancel)
            {
                string      filename = openFile.FileName;

                // Load image
                Bitmap      tempBitmap = null;
                // A file that fails to load leaves the current picture and selection unchanged.
                try
                {
                    tempBitmap = Image.FromFile(filename) as Bitmap;
                }
                catch (Exception)
                {
                    tempBitmap = null;
                }

                // If success then store it and add it to the list
                if (tempBitmap != null)
                {
                    // The old bitmap is disposed only after the new one has loaded, so a failed
                    // pick never leaves the form without a picture.
                    if (m_bitmap != null)
                    {
                        m_bitmap.Dispose();
                    }

                    m_bitmap = tempBitmap;
                    m_imageFilename = filename;

                    // We have a new picture, update background rectangle
                    m_transformHelper.PictureSize = m_bitmap.Size;
                    m_transformHelper.RenderingSize = pictureBox1.ClientSize;
                    // PictureSize must be set first because the square is computed from it;
                    // resetting to the largest centered square means an area from the previous
                    // picture can never lie outside the new one.
                    m_selectedPictureArea = m_transformHelper.GetPictureLargestSquare();

                    pictureBox1.Invalidate();
                }
            }
            openFile.Dispose();
        }

        /// <summary>
        /// Handles the Click event of the button1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonOnOk(object sender, EventArgs e)
        {
            // Build the selected picture as new bitmap first, so we can free the original one if user decides to change main picture
            if (m_bitmap != null)
            {
                // Resize to output dimensions
                Bitmap      newBitmap = new Bitmap(OUTPUT_SIZE, OUTPUT_SIZE);

                // Draw into
                Graphics    graphics = Graphics.FromImage(newBitmap);
                // The source rectangle is in picture pixels; with a 600 pixel square selection
                // every output pixel covers about 1.17 source pixels.
                graphics.DrawImage(m_bitmap, new Rectangle(0, 0, newBitmap.Width, newBitmap.Height),
                                   m_selectedPictureArea, GraphicsUnit.Pixel );
                graphics.Dispose();

                // Free existing bitmap
                if (m_selectedPicture != null)
                {
                    // The form owns the result: a bitmap returned earlier by SelectedPicture is
                    // disposed when OK is pressed again, so callers must not keep using it.
                    m_selectedPicture.Dispose();
                }

                // Set result
                m_selectedPicture = newBitmap;
            }
        }
        
        /// <summary>
        /// Handles the Paint event of the pictureBox1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.PaintEventArgs"/> instance containing the event data.</param>
        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            Graphics    graphics = e.Graphics;

            // Is any picture loaded ?
            if (m_bitmap == null)
            {
                // Without a picture only the black background of the box shows.
                return;
            }

            // Update transform helper
            m_transformHelper.RenderingSize = pictureBox1.ClientSize;
            // Both sizes are refreshed before drawing so the scale used by DrawPicture,
            // DrawSelectionRectangle and later mouse handling matches the current box and picture.
            m_transformHelper.PictureSize = m_bitmap.Size;

            // Draw background
            DrawPicture(graphics);

            // Draw area selection
            DrawSelectionRectangle(graphics);
        }

        /// <summary>
        /// Handles the MouseDown event of the pictureBox1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button starts a drag; any other button cancels one.
            if (e.Button == MouseButtons.Left)
            {
                // Guarded so a second press before MouseUp does not overwrite the snapshot taken
                // at the start of the drag.
                if (!m_mouseDown)
                {
                    // Position and area at press time; MouseMove measures every step from this
                    // snapshot instead of from the previous event, so truncation errors do not add
                    // up.
                    m_mouseLastPosition = e.Location;
                    m_lastPictureArea = m_selectedPictureArea;
                    m_mouseDown = true;
                }
            }
            else
            {
                // The area keeps whatever the last move set; it is not restored to the snapshot.
                m_mouseDown = false;
                m_selectionMode = eSelectionMode.None;
            }

        }

        /// <summary>
        /// Handles the MouseMove event of the pictureBox1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            Point       newMousePosition = e.Location;
            bool        consume = false;

            // Hit testing runs only while no mode is chosen, so once a drag starts it keeps its
            // mode even if the cursor leaves the rectangle.
            if (m_selectionMode == eSelectionMode.None)
            {
                // Get selection area as drawing rectangle
                Rectangle   drawingRect = m_transformHelper.GetDrawingRectangleFromPictureRectangle(m_selectedPictureArea);

                // Check for resizing indicator, on bottom right corner
                if (Math.Abs( newMousePosition.X - drawingRect.Right ) < 25 &&
                    Math.Abs( newMousePosition.Y - drawingRect.Bottom ) < 25 )
                {
                    // The corner zone reaches 25 screen pixels around the bottom-right corner,
                    // partly outside the rectangle, and is tested before the interior so it wins
                    // where both apply.
                    consume = true;
                    this.Cursor = Cursors.SizeNWSE;

                    if (m_mouseDown)
                    {
                        m_selectionMode = eSelectionMode.Resizing;
                    }
                }
                else
                {
                    // A 2 by 2 box around the cursor counts as inside when it touches the drawn
                    // rectangle.
                    if (drawingRect.IntersectsWith(new Rectangle(newMousePosition.X - 1, newMousePosition.Y - 1, 2, 2)))
                    {
                        consume = true;
                        this.Cursor = Cursors.Hand;

                        if (m_mouseDown)
                        {
                            m_selectionMode = eSelectionMode.Moving;
                        }
                    }
                    else
                    {
                        this.Cursor = Cursors.Arrow;
                        consume = false;
                    }
                }
            }

            if (m_mouseDown && (consume || (m_selectionMode != eSelectionMode.None)))
            {
                // Find movement distance
                PointF      movementDelta = new PointF(e.Location.X - m_mouseLastPosition.X, e.Location.Y - m_mouseLastPosition.Y);

                // Adjust movement distance to fit within the picture
                eScalingAxis    scalingAxis;
                // Converts the screen delta to picture pixels; with a factor of 0.5 a 10 pixel
                // drag moves the area by 20 picture pixels.
                float           scalingFactor = m_transformHelper.GetPictureScalingFactor(out scalingAxis);

                movementDelta.X /= scalingFactor;
                movementDelta.Y /= scalingFactor;

                // Starts from the snapshot, so the delta applies as the total movement since the
                // press.
                m_selectedPictureArea = m_lastPictureArea;

                if (m_selectionMode == eSelectionMode.Resizing)
                {
                    // Resizing keeps the top-left corner fixed and grows both sides by the average
                    // of the two deltas; dx 30 and dy 10 add 20 to width and height.
                    Point       newCorner = m_selectedPictureArea.Location;
                    PointF      direction = new PointF(1.0f, 1.0f);
                    float       movementAmount = direction.X * movementDelta.X + direction.Y * movementDelta.Y;

                    movementAmount /= 2;
                    
                    newCorner.X += (int)movementAmount + m_selectedPictureArea.Width;
                    newCorner.Y += (int)movementAmount + m_selectedPictureArea.Height;

                    // Restrict to fit within picture area
                    float   minimumAmount = 5.0f / scalingFactor;

                    // Caps the corner at the picture's right edge.
                    if (newCorner.X > m_transformHelper.PictureSize.Width)
                    {
                        newCorner.X = m_transformHelper.PictureSize.Width;
                    }
                    // Checked after the cap, so the minimum wins on a very small picture; Ceiling
                    // keeps the width at or above minimumAmount, so a minimum of 12.5 gives 13.
                    if (newCorner.X - m_selectedPictureArea.X < minimumAmount)
                    {
                        newCorner.X = m_selectedPictureArea.X + (int)Math.Ceiling(minimumAmount);
                    }

                    // Same limits for the height.
                    if (newCorner.Y > m_transformHelper.PictureSize.Height)
                    {
                        newCorner.Y = m_transformHelper.PictureSize.Height;
                    }
                    if (newCorner.Y - m_selectedPictureArea.Y < minimumAmount)
                    {
                        newCorner.Y = m_selectedPictureArea.Y + (int)Math.Ceiling(minimumAmount);
                    }

                    // Resize
                    Size        newSize = new Size(newCorner.X - m_selectedPictureArea.X, newCorner.Y - m_selectedPictureArea.Y);

                    // Normalize size to smallest axis, this allows to keep the final rectangle as a square
                    int         minDistance = Math.Min(newSize.Width, newSize.Height);
                    // A cap on one axis can leave the sides unequal; taking the smaller keeps a
                    // square that fits both limits.
                    newSize.Width = minDistance;
                    newSize.Height = minDistance;

                    // Only the size changes; the location stays at the snapshot value.
                    m_selectedPictureArea.Size = newSize;

                    // Redraw
                    pictureBox1.Invalidate();
                }
                else
                {
                    // Move the area in the picture
                    Point       newDrawingLocation = m_selectedPictureArea.Location;
                    // The cast truncates toward zero, so drags smaller than one picture pixel do
                    // not move the area.
                    newDrawingLocation.X += (int)movementDelta.X;
                    newDrawingLocation.Y += (int)movementDelta.Y;

                    // Limit to fit the area within the picture
                    if (newDrawingLocation.X < 0) newDrawingLocation.X = 0;
                    // Checked after the zero clamp, so if the area is wider than the picture this
                    // check decides the position.
                    if (newDrawingLocation.X + m_selectedPictureArea.Width > m_transformHelper.PictureSize.Width)
                    {
                        newDrawingLocation.X = m_transformHelper.PictureSize.Width - m_selectedPictureArea.Width;
                    }
                    if (newDrawingLocation.Y < 0) newDrawingLocation.Y = 0;
                    if (newDrawingLocation.Y + m_selectedPictureArea.Height > m_transformHelper.PictureSize.Height)
                    {
                        newDrawingLocation.Y = m_transformHelper.PictureSize.Height - m_selectedPictureArea.Height;
                    }

                    // Store the new location back into the area
                    m_selectedPictureArea.Location = newDrawingLocation;

                    // Redraw
                    pictureBox1.Invalidate();
                }
            }
        }

        /// <summary>
        /// Handles the MouseUp event of the pictureBox1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            // Ends the drag; the area keeps its last value and the next press snapshots it again.
            m_mouseDown = false;
            m_selectionMode = eSelectionMode.None;
        }

        /// <summary>
        /// Handles the Click event of the buttonClearPicture control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void buttonClearPicture_Click( object sender, EventArgs e )
        {
            // The picture is drawn only in Paint, never through Image, so clearing m_bitmap is
            // what empties the box; with no bitmap OK no longer builds a texture, and the
            // selection area and filename are left as they were.
            if (m_bitmap != null)
            {
                m_bitmap.Dispose();
            }
            m_bitmap = null;
            pictureBox1.Image = null;

            // Redraw
            pictureBox1.Invalidate();
        }
        #endregion
    }

    //!---------------------------------------------------------------
    //! TransformHelper class.
    //!---------------------------------------------------------------
    /// <summary>
    /// Use this class to get picture coordinates from display screen, and display screen coordinates from picture.
    /// It handles offseting, scaling, everything you need.
    /// </summary>
    public class GSPictureTransformHelper
    {
        #region Members
        /// <summary>
        /// Client size of the box the picture is fitted into, in screen pixels.
        /// </summary>
        private Size        m_renderingSize = new Size(100, 100);
        /// <summary>
        /// Gap in screen pixels kept on every side of the fitted picture.
        /// </summary>
        private int         m_margin = 5;
        /// <summary>
        /// Source picture size in pixels; stays 100 by 100 until PictureSize is set.
        /// </summary>
        private Size        m_pictureSize = new Size(100, 100);
        #endregion

        #region Constructor/Destructor
        public GSPictureTransformHelper( Size _renderingSize, int _margin )
        {
            m_renderingSize = _renderingSize;
            m_margin = _margin;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the size of the rendering.
        /// </summary>
        /// <value>The size of the rendering.</value>
        public Size       RenderingSize
        {
            get { return m_renderingSize; } set { m_renderingSize = value; }
        }

        /// <summary>
        /// Gets or sets the margin.
        /// </summary>
        /// <value>The margin.</value>
        public int         Margin
        {
            get { return m_margin; } set { m_margin = value; }
        }

        /// <summary>
        /// Gets or sets the size of the picture.
        /// </summary>
        /// <value>The size of the picture.</value>
        public Size       PictureSize
        {
            get { return m_pictureSize; } set { m_pictureSize = value; }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Gets the picture area from drawing rectangle.
        /// </summary>
        /// <param name="_drawingRectangle">The drawing rectangle.</param>
        /// <returns></returns>
        public Rectangle    GetPictureAreaFromDrawingRectangle( Rectangle _drawingRectangle )
        {
            // Inverse of GetDrawingRectangleFromPictureRectangle: removes the margin, then divides
            // by the scale, truncating, so a round trip can lose a pixel.
            Rectangle       result = new Rectangle();

            GSTextureToolUserControl.eScalingAxis scalingAxis;
            float           scalingFactor = GetPictureScalingFactor(out scalingAxis);

            // Now shrink rendering rectangle to get back a picture rectangle
            result.Location = new Point((int)((_drawingRectangle.X - m_margin) / scalingFactor),
                                        (int)((_drawingRectangle.Y - m_margin) / scalingFactor));

            // The margin is taken off the size too, matching the margin the forward mapping adds
            // to it.
            result.Size = new Size((int)((_drawingRectangle.Width - m_margin) / scalingFactor),
                                   (int)((_drawingRectangle.Height - m_margin) / scalingFactor));

            return result;
        }

        /// <summary>
        /// Gets the drawing rectangle from picture rectangle.
        /// </summary>
        /// <param name="_pictureRectangle">The picture rectangle.</param>
        /// <returns></returns>
        public Rectangle    GetDrawingRectangleFromPictureRectangle( Rectangle _pictureRectangle )
        {
            // Scales, then adds the margin to position and size; at factor 0.5 and margin 5, the
            // area (100, 40, 200, 200) becomes (55, 25, 105, 105).
            Rectangle       result = new Rectangle();

            GSTextureToolUserControl.eScalingAxis scalingAxis;
            float           scalingFactor = GetPictureScalingFactor(out scalingAxis);

            // Resize rectangle
            result.Location = new Point((int)(_pictureRectangle.X * scalingFactor + m_margin),
                                        (int)(_pictureRectangle.Y * scalingFactor + m_margin));

            result.Size = new Size((int)(_pictureRectangle.Width * scalingFactor + m_margin),
                                   (int)(_pictureRectangle.Height * scalingFactor + m_margin));

            return result;
        }

        /// <summary>
        /// Gets the picture scaling factor.
        /// </summary>
        /// <param name="_scalingAxis">The _scaling axis.</param>
        /// <returns></returns>
        public float        GetPictureScalingFactor( out GSTextureToolUserControl.eScalingAxis _scalingAxis )
        {
            // Compute control rendering surface ratio
            float       controlWidth = m_renderingSize.Width - 2 * m_margin;
            float       controlHeight = m_renderingSize.Height - 2 * m_margin;
            // Float division: a box no larger than twice the margin gives an infinite or NaN ratio
            // rather than an exception.
            float       renderingSurfaceRatio = controlWidth / controlHeight;

            // Compute picture ratio
            float       pictureWidth = m_pictureSize.Width;
            float       pictureHeight = m_pictureSize.Height;
            float       pictureSurfaceRatio = pictureWidth / pictureHeight;

            // Compute the resulting scaling factor
            float       scaledFactor = 1.0f;

            // A picture relatively wider than the box is fitted to its width, otherwise to its
            // height; a 500 by 300 box with margin 5 leaves 490 by 290 (ratio 1.69), so a 1000 by
            // 500 picture is width-bound at 0.49 and drawn 490 by 245.
            if (pictureSurfaceRatio > renderingSurfaceRatio)
            {
                scaledFactor = controlWidth / pictureWidth;
                _scalingAxis = GSTextureToolUserControl.eScalingAxis.Scaling_Width;
            }
            else
            {
                scaledFactor = controlHeight / pictureHeight;
                _scalingAxis = GSTextureToolUserControl.eScalingAxis.Scaling_Height;
            }

            // One factor for both axes keeps the aspect ratio; multiply to go from picture to
            // screen, divide to go back.
            return scaledFactor;
        }

        /// <summary>
        /// Gets the picture largest square.
        /// </summary>
        /// <returns></returns>
        public Rectangle    GetPictureLargestSquare()
        {
            int         smallestAxis = Math.Min(m_pictureSize.Width, m_pictureSize.Height);

            Size        resultingSize = new Size(smallestAxis, smallestAxis);
            // Centered on the longer axis; an 800 by 600 picture gives a 600 square at (100, 0),
            // and an odd difference drops the half pixel.
            Point       resultingLocation = new Point((m_pictureSize.Width - smallestAxis) / 2, (m_pictureSize.Height - smallestAxis) / 2);
            
            return new Rectangle( resultingLocation, resultingSize );
        }
        #endregion
    }
}
