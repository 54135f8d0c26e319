/*
 * Opens the pages that a key unlocks, drives each one through its controls and the dialogs it
 * raises, and checks what lands on disk. Ui.WhenShown registers a handler that fills in and closes
 * a window whose type name matches as soon as it appears. Ui.Call invokes private handlers and
 * methods by name, so clicks and mouse drags run without real input. Tests that add files to the
 * shared game folder remove them again in a finally block.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BravaFen.UI;
using Xunit;

namespace BravaFen.Tests
{
    /// <summary>
    /// The pages that a key unlocks stay behind the key check: each try opens them as the check
    /// would have (the program's own ActivatePortraitPage / ActivateCostumePage).
    /// </summary>
    public class UnlockedPagesTests
    {
        [Fact]
        public void AWrongKeyUnlocksNothing()
        {
            Ui.Run(() =>
            {
                GSMainForm form = Ui.OpenSettings();
                List<string> messages = new List<string>();
                using (Ui.WhenShown("GSEnterKeyDlg", dialog =>
                {
                    Ui.Get<TextBox>(dialog, "textBoxKey").Text = "0123-4567-89AB";
                    Ui.Get<Button>(dialog, "buttonOk").PerformClick();
                }))
                using (Ui.Answer(messages, DialogResult.No))
                {
                    // The register handler is invoked with a null sender; the key dialog above
                    // answers it, and No answers the message that follows.
                    Ui.Call(form, "buttonRegisterKey_Click", null, System.EventArgs.Empty);
                }
                Assert.Equal(new[] { Properties.Resources.WrongKey }, messages);
                Assert.False(File.Exists(Path.Combine(Ui.UserFolder, "unlockconfig.ini")));
                // A refused key neither writes unlockconfig.ini nor adds the portrait page to the
                // tabs.
                Assert.DoesNotContain(Ui.Get<TabPage>(form, "m_portraitPage"), Ui.Get<TabControl>(form, "m_tabControl").TabPages.Cast<TabPage>());
            });
        }

        [Fact]
        public void ACroppedPortraitIsWrittenAsDdsPackedAndListed()
        {
            Ui.Run(() =>
            {
                string picture = Path.Combine(Ui.GameFolder, "me.png");
                // An 80 by 60 picture gives known bounds for the crop check below.
                using (Bitmap bitmap = new Bitmap(80, 60)) { bitmap.Save(picture); }
                Rectangle cropped = Rectangle.Empty;
                GSMainForm form = Ui.OpenSettings();
                Ui.Call(form, "ActivatePortraitPage", true);
                Ui.Get<TabControl>(form, "m_tabControl").SelectedTab = Ui.Get<TabPage>(form, "m_portraitPage");
                GSPortraitsConfigUserControl page = Ui.Get<GSPortraitsConfigUserControl>(form, "m_portraitConfigUserControl");
                using (Ui.WhenShown("DialogForm", fileDialog =>
                {
                    // The system file dialog's window is given the picked path through its owning
                    // FileDialog, and its open handler then accepts it.
                    FileDialog owner = Ui.Get<FileDialog>(fileDialog, "owner");
                    Ui.Get<ComboBox>(owner, "fileNameComboBox").Text = picture;
                    Ui.Call(owner, "OnClickOpenSaveButton", null, System.EventArgs.Empty);
                }))
                using (Ui.WhenShown("GSTextureToolUserControl", tool =>
                {
                    Ui.Get<Button>(tool, "buttonSelectImage").PerformClick();
                    // A small area at the bottom right, dragged far out by its corner, stays inside the picture.
                    GSTextureToolUserControl crop = (GSTextureToolUserControl)tool;
                    // The area's right edge is at 70 of 80 and its bottom at 50 of 60, so a drag
                    // of 400 more pixels would pass the picture's edges if the tool did not clamp
                    // it.
                    crop.SelectedPictureArea = new Rectangle(40, 20, 30, 30);
                    // Mouse events use screen-drawing coordinates, so the area's corner is
                    // converted from picture coordinates before the drag.
                    Rectangle drawn = Ui.Get<GSPictureTransformHelper>(tool, "m_transformHelper").GetDrawingRectangleFromPictureRectangle(crop.SelectedPictureArea);
                    MouseEventArgs atCorner = new MouseEventArgs(MouseButtons.Left, 1, drawn.Right, drawn.Bottom, 0);
                    Ui.Call(tool, "pictureBox1_MouseDown", null, atCorner);
                    Ui.Call(tool, "pictureBox1_MouseMove", null, atCorner);
                    Ui.Call(tool, "pictureBox1_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 1, drawn.Right + 400, drawn.Bottom + 400, 0));
                    Ui.Call(tool, "pictureBox1_MouseUp", null, atCorner);
                    // The area is kept in a local and checked after the tool window has closed.
                    cropped = crop.SelectedPictureArea;
                    Ui.Get<Button>(tool, "button1").PerformClick();
                }))
                {
                    Ui.Get<Button>(page, "buttonChangeCute").PerformClick();
                }
                Assert.True(new Rectangle(0, 0, 80, 60).Contains(cropped), cropped.ToString());
                Assert.Equal(new[] { Properties.Resources.Settings_Saved_Successfull }, Ui.Save(form, DialogResult.OK));
                string folder = Ui.Get<string>(page, "m_portraitWorkingDirectory");
                // Each byte becomes one char, so the binary files can be searched as text.
                string dds = new string(File.ReadAllBytes(Path.Combine(folder, "me.dds")).Select(b => (char)b).ToArray());
                // DDS files begin with the four-byte magic "DDS ".
                Assert.StartsWith("DDS ", dds);
                // The cute crop is packed, alone, under the cute world's file name.
                string pak = new string(File.ReadAllBytes(Path.Combine(folder, "Data.pak")).Select(b => (char)b).ToArray());
                Assert.Contains("painting02_cute_kickstarter_c.dds", pak);
                // The pak must end with the exact bytes of me.dds, so the crop sits last in the
                // pack after its entry name.
                Assert.EndsWith(dds, pak);
                Assert.Contains("me.png", Ui.ReadUserFile(Path.Combine("portrait", "portrait.xml")));
            });
        }

        [Fact]
        public void TheCostumePageListsTheInstalledCostumesAndSavesTheChoice()
        {
            Ui.Run(() =>
            {
                string addedContent = Path.Combine(Ui.GameFolder, "added_content");
                Directory.CreateDirectory(addedContent);
                // An empty pak named after the costume is enough for the page to list it.
                File.WriteAllText(Path.Combine(addedContent, "LinkCrow.pak"), "");
                try
                {
                    GSMainForm form = Ui.OpenSettings();
                    // The costume page's activation is called directly with the same two flags the
                    // check would pass.
                    Ui.Call(form, "ActivateCostumePage", true, false);
                    ComboBox costumes = Ui.Get<ComboBox>(Ui.Get<GSCostumesUserControl>(form, "m_costumesUserControl"), "comboBoxCostumes");
                    Assert.Equal(new[] { Properties.Resources.Original, Properties.Resources.LinkCrow }, costumes.Items.Cast<string>());
                    costumes.SelectedItem = Properties.Resources.LinkCrow;
                    // Closing asks to save the changed costume, and Yes saves it.
                    List<string> messages = new List<string>();
                    // Yes answers the save prompt and OK the success message that follows; only
                    // the first text is checked.
                    using (Ui.Answer(messages, DialogResult.Yes, DialogResult.OK))
                    {
                        form.Close();
                    }
                    Assert.Equal(Properties.Resources.Save_Before_Close, messages[0]);
                    Assert.Contains("giana_costume=LinkCrow", Ui.ReadUserFile("unlockconfig.ini"));
                }
                finally
                {
                    // The costume folder is removed even when an assertion fails, so it cannot
                    // show up in later tests that use the game folder.
                    Directory.Delete(addedContent, true);
                }
            });
        }

        [Fact]
        public void TheChosenLanguageIsSavedToLocaleIni()
        {
            Ui.Run(() =>
            {
                // The dialog is built directly, without OpenSettings, so the user folder is
                // created here before saving into it.
                Directory.CreateDirectory(Ui.UserFolder);
                GSGameOptionsSelectionDlg page = new GSGameOptionsSelectionDlg();
                page.IniFilePath = Path.Combine(Ui.UserFolder, "locale.ini");
                ComboBox languages = Ui.Get<ComboBox>(page, "comboBoxLanguage");
                languages.SelectedItem = GSGameOptionsSelectionDlg.GetCultureDisplayName(new System.Globalization.CultureInfo("de-DE"));
                page.Save();
                // The culture's hyphen is saved as an underscore, and exact equality means
                // locale.ini holds this one line only.
                Assert.Equal("locale=de_DE" + System.Environment.NewLine, Ui.ReadUserFile("locale.ini"));
            });
        }
    }
}
