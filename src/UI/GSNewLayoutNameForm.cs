/*
 * A fixed-size dialog that asks for a new layout name. Its OK and Cancel buttons set DialogResult,
 * and through AcceptButton and CancelButton, Enter and Escape press them.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BravaFen.UI
{
    /// <summary>
    /// Asks for the name under which the current layout is saved. The same instance may be shown
    /// again after a refused name, keeping what was typed.
    /// </summary>
    public class GSNewLayoutNameForm : Form
    {
        private TextBox textBoxName;
        private Button buttonOk;
        private Button buttonCancel;
        private Label label1;

        public GSNewLayoutNameForm()
        {
            InitializeComponent();
            this.Text = GSMainForm.DEFAULT_GAME_NAME;
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.textBoxName = new TextBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.label1.Bounds = new Rectangle(12, 12, 300, 20);
            this.label1.Text = Properties.Resources.Click_To_Save_Layout;
            this.textBoxName.Bounds = new Rectangle(12, 36, 300, 20);
            this.buttonOk.Bounds = new Rectangle(156, 66, 75, 25);
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonOk.Text = "OK";
            this.buttonCancel.Bounds = new Rectangle(237, 66, 75, 25);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Text = "Cancel";
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(324, 103);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "GSNewLayoutNameForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public string GetLayoutName()
        {
            // Returns the text exactly as typed, so it may be empty or carry spaces at either end.
            return this.textBoxName.Text;
        }
    }
}
