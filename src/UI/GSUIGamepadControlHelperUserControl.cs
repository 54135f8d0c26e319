using System.Drawing;
using System.Windows.Forms;
using BravaFen.Properties;

namespace BravaFen.UI
{
    /// <summary>
    /// Gamepad help legend shown in big-picture mode: each command beside the image of the pad
    /// button that GSUIController binds to it.
    /// </summary>
    public class GSUIGamepadControlHelperUserControl : UserControl
    {
        private const int COLUMNS = 4;
        private const int CELL_WIDTH = 135;
        private const int CELL_HEIGHT = 28;
        private const int IMAGE_SIZE = 24;

        public GSUIGamepadControlHelperUserControl()
            : this(new Image[] { Resources.right_shoulder, Resources.left_shoulder, Resources.right_trigger, Resources.left_trigger,
                                 Resources.button_a1, Resources.button_y1, Resources.button_start1, Resources.button_back1 })
        {
        }

        /// <summary>
        /// The images come in the order of the commands: next and previous control, next and
        /// previous page, activate, deactivate, save and close, close window.
        /// </summary>
        protected GSUIGamepadControlHelperUserControl(Image[] _commandImages)
        {
            string[] commandTexts = new string[] { Resources.Next_Control, Resources.Previous_Control, Resources.Next_Page, Resources.Previous_Page,
                                                   Resources.Activate_Control, Resources.Deactivate_Control, Resources.Save_And_Close, Resources.Close_Window };
            this.Size = new Size(COLUMNS * CELL_WIDTH, 2 * CELL_HEIGHT);
            for (int i = 0; i < commandTexts.Length; i++)
            {
                Point cell = new Point((i % COLUMNS) * CELL_WIDTH, (i / COLUMNS) * CELL_HEIGHT);
                PictureBox picture = new PictureBox();
                picture.Bounds = new Rectangle(cell, new Size(IMAGE_SIZE, IMAGE_SIZE));
                picture.SizeMode = PictureBoxSizeMode.Zoom;
                picture.Image = _commandImages[i];
                Label label = new Label();
                label.Bounds = new Rectangle(cell.X + IMAGE_SIZE + 4, cell.Y, CELL_WIDTH - IMAGE_SIZE - 4, IMAGE_SIZE);
                label.TextAlign = ContentAlignment.MiddleLeft;
                label.Text = commandTexts[i];
                this.Controls.Add(picture);
                this.Controls.Add(label);
            }
        }
    }
}
