/*
 * Runs an interactive form that walks through each gamepad axis and button in turn, captures the
 * physical control the user presses for it and stores the chosen indexes in GSControlsConfig.
 * OnLoad builds the ordered list of inputs, creates one label, read-only textbox and optional
 * picture per input, checks that no control is held down, then starts a 50 ms timer. Each tick
 * polls the native input functions for the current entry, records a detected index and, once the
 * control is released, moves to the next entry. Captured indexes stay in m_controllerInputIndexes
 * until ApplyControllerMapping writes them out on save or completion. While one of its message
 * boxes is open, controller navigation calls are turned into keystrokes.
 */
using BravaFen.ConfigData;
using BravaFen.UIController;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BravaFen.UI
{
	using Keys = System.Windows.Forms.Keys;

	public class GSControlGameControllerSetup : Form, IGSUIControlerMessageReceiver
	{
		/// <summary>
		/// Holds the controls drawn for one input row; m_picture is null when no image is
		/// registered for that input.
		/// </summary>
		private class GSDisplayInputEntry
		{
			public Label m_label;

			public TextBox m_textbox;

			public PictureBox m_picture;
		}

		private IContainer components;

		private Button buttonCancel;

		private Button buttonRestart;

		private Button buttonRestoreDefaults;

		private Button buttonSaveAndClose;

		private Label label1;

		private Label m_warningTextLabel;

		private PictureBox m_warningPictureBox;

		private Timer m_timer = new Timer();

		/// <summary>
		/// Position in m_inputsToConfigure of the entry being captured; a value equal to the list
		/// count means every entry has been visited and ticks do nothing.
		/// </summary>
		private int m_currentMappedButtonIndex;

		/// <summary>
		/// True while the timer is polling for a new press; set false once a press is captured, so
		/// the next tick waits for release and advances instead of polling.
		/// </summary>
		private bool m_inputReady = true;

		private List<object> m_inputsToConfigure = new List<object>();

		/// <summary>
		/// Keys are the boxed eButton or eAnalogControl values, so a button and an axis with the
		/// same underlying number stay separate keys.
		/// </summary>
		private Dictionary<object, GSDisplayInputEntry> m_inputsDisplayEntries = new Dictionary<object, GSDisplayInputEntry>();

		/// <summary>
		/// Pending mapping per input, with -1 meaning unassigned; GSControlsConfig is changed only
		/// when ApplyControllerMapping copies these values out.
		/// </summary>
		private Dictionary<object, int> m_controllerInputIndexes = new Dictionary<object, int>();

		private Dictionary<object, int> m_controllerDefaultInputIndexes = new Dictionary<object, int>();

		private Dictionary<object, Bitmap> m_controlerImages = new Dictionary<object, Bitmap>();

		/// <summary>
		/// Axis index found still deflected during the load-time check, or -1; readings from it are
		/// ignored both when capturing and when waiting for release.
		/// </summary>
		private int m_inputToIgnore = -1;

		/// <summary>
		/// Set only while DisplayMessageBox is showing a box, and gates the controller navigation
		/// methods below.
		/// </summary>
		private bool m_messageBoxDisplayed;

		public Dictionary<object, int> ControllerInputIndexes
		{
			get
			{
				return m_controllerInputIndexes;
			}
			set
			{
				m_controllerInputIndexes = value;
			}
		}

		[DllImport("DemoConfigUtilitiesDll.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
		public static extern int MapCurrentButtonTo360(int _button);

		/// <summary>
		/// The code treats a return of -1 as no button pressed.
		/// </summary>
		[DllImport("DemoConfigUtilitiesDll.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
		public static extern int GetCurrentPressedButton();

		[DllImport("DemoConfigUtilitiesDll.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
		public static extern int MapCurrentAxisTo360(int _axis);

		/// <summary>
		/// Returns an axis index and writes its signed deflection to _value; the code treats -1 as
		/// no axis and judges activity by the deflection's magnitude.
		/// </summary>
		[DllImport("DemoConfigUtilitiesDll.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto)]
		public static extern int GetCurrentPressedAxis(ref short _value);

		public GSControlGameControllerSetup()
		{
			InitializeComponent();
			base.Text = GSMainForm.DEFAULT_GAME_NAME + " " + Properties.Resources.Controller_setup;
			m_controlerImages.Add(GSControlsConfig.eButton.BUTTON_A, Properties.Resources.button_a1);
			m_controlerImages.Add(GSControlsConfig.eButton.BUTTON_B, Properties.Resources.button_b1);
			m_controlerImages.Add(GSControlsConfig.eButton.BUTTON_X, Properties.Resources.button_x1);
			m_controlerImages.Add(GSControlsConfig.eButton.BUTTON_Y, Properties.Resources.button_y1);
			m_controlerImages.Add(GSControlsConfig.eButton.BUTTON_BACK, Properties.Resources.button_back1);
			m_controlerImages.Add(GSControlsConfig.eButton.BUTTON_START, Properties.Resources.button_start1);
			m_controlerImages.Add(GSControlsConfig.eButton.BUTTON_LEFT_TRIGGER, Properties.Resources.left_trigger);
			m_controlerImages.Add(GSControlsConfig.eButton.BUTTON_RIGHT_TRIGGER, Properties.Resources.right_trigger);
			m_controlerImages.Add(GSControlsConfig.eButton.BUTTON_LEFT_SHOULDER, Properties.Resources.left_shoulder);
			m_controlerImages.Add(GSControlsConfig.eButton.BUTTON_RIGHT_SHOULDER, Properties.Resources.right_shoulder);
			m_controlerImages.Add(GSControlsConfig.eButton.BUTTON_LEFT_THUMB, Properties.Resources.Left_thumb);
			m_controlerImages.Add(GSControlsConfig.eButton.BUTTON_RIGHT_THUMB, Properties.Resources.right_thumb);
			m_controlerImages.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_THUMB_X, Properties.Resources.ana_left_x);
			m_controlerImages.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_THUMB_Y, Properties.Resources.ana_left_y);
			m_controlerImages.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_RIGHT_THUMB_X, Properties.Resources.ana_right_x);
			m_controlerImages.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_RIGHT_THUMB_Y, Properties.Resources.ana_right_y);
			m_timer.Tick += On_Timer_Tick;
		}

		/// <summary>
		/// Axes are added before buttons, so capture always starts with the four thumbstick axes.
		/// If an input is still held after 1 s, the user is told and given 3 s more; if it is still
		/// held after that, they may cancel, or continue with any axis deflected beyond 8192 marked
		/// as ignored and a warning shown.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			m_currentMappedButtonIndex = 0;
			m_inputsToConfigure.Clear();
			BuildAxisToConfigureList();
			BuildButtonsToConfigureList();
			FillView();
			bool released = WaitForInputRelease(1.0);
			if (!released)
			{
				string text = Properties.Resources.Calibrating_Controller;
				DisplayMessageBox(text, GSMainForm.DEFAULT_GAME_NAME, MessageBoxButtons.OK, MessageBoxIcon.None);
				if (!released)
				{
					released = WaitForInputRelease(3.0);
					if (!released)
					{
						text = Properties.Resources.Calibrating_ControllerFailed;
						DialogResult dialogResult = DisplayMessageBox(text, GSMainForm.DEFAULT_GAME_NAME, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
						if (dialogResult == DialogResult.Cancel)
						{
							Close();
							return;
						}
						short axisValue = 0;
						int currentPressedAxis = GetCurrentPressedAxis(ref axisValue);
						// The cast to int before Math.Abs keeps a reading of short.MinValue from
						// overflowing.
						if (currentPressedAxis != -1 && Math.Abs((int)axisValue) > 8192)
						{
							m_inputToIgnore = currentPressedAxis;
						}
						m_warningPictureBox.Visible = true;
						m_warningTextLabel.Visible = true;
					}
				}
			}
			ActivateCurrentEntry();
			m_timer.Interval = 50;
			m_timer.Start();
		}

		protected override void OnClosed(EventArgs e)
		{
			m_timer.Dispose();
			foreach (GSDisplayInputEntry entry in m_inputsDisplayEntries.Values)
			{
				entry.m_textbox.Click -= On_Textbox_Click;
				entry.m_textbox.KeyDown -= On_Textbox_KeyDown;
			}
			m_inputsDisplayEntries.Clear();
			base.OnClosed(e);
		}

		/// <summary>
		/// After a capture, the timer is stopped while the UI thread blocks for up to 3 s until
		/// release plus 100 ms, so a single press cannot be captured again for the next entry. Past
		/// the last entry, TerminateSetup decides whether the setup is complete.
		/// </summary>
		private void On_Timer_Tick(object sender, EventArgs e)
		{
			if (m_currentMappedButtonIndex == m_inputsToConfigure.Count)
			{
				return;
			}
			if (!m_inputReady)
			{
				m_timer.Stop();
				WaitForInputRelease(3.0);
				m_currentMappedButtonIndex++;
				if (m_currentMappedButtonIndex < m_inputsToConfigure.Count)
				{
					System.Threading.Thread.CurrentThread.Join(100);
					m_inputReady = true;
					ActivateCurrentEntry();
					m_timer.Start();
				}
				else
				{
					TerminateSetup();
				}
			}
			else
			{
				object inputToMap = GetInputToMap();
				int currentInputForInput = GetCurrentInputForInput360(inputToMap);
				if (currentInputForInput != -1)
				{
					m_inputReady = false;
					ValidateCurrentEntry(currentInputForInput);
				}
			}
		}

		/// <summary>
		/// Delete or Backspace clears the entry at the current index; a click on a textbox makes
		/// that entry current first.
		/// </summary>
		private void On_Textbox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
			{
				TextBox textBox = sender as TextBox;
				if (textBox != null)
				{
					ValidateCurrentEntry(-1);
				}
			}
		}

		private void buttonRestart_Click(object sender, EventArgs e)
		{
			Restart(0);
		}

		/// <summary>
		/// Resets the pending indexes and their displayed text to GSControlsConfig defaults;
		/// nothing is written to the configuration until the mapping is applied.
		/// </summary>
		private void buttonRestoreDefaults_Click(object sender, EventArgs e)
		{
			foreach (object item in m_inputsToConfigure)
			{
				int mappedInputIndex = -1;
				if (item.GetType() == typeof(GSControlsConfig.eButton))
				{
					mappedInputIndex = GSControlsConfig.GetInputDefaultButtonIndex((int)item);
				}
				else if (item.GetType() == typeof(GSControlsConfig.eAnalogControl))
				{
					mappedInputIndex = GSControlsConfig.GetInputDefaultAxisIndex((int)item);
				}
				m_controllerInputIndexes[item] = mappedInputIndex;
				SetEntryInputIndex(m_inputsDisplayEntries[item], item, mappedInputIndex);
			}
		}

		private void buttonSaveAndClose_Click(object sender, EventArgs e)
		{
			SaveAndClose();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Cancel();
		}

		/// <summary>
		/// Moves capture to the clicked row, removing the highlight from the row that was active.
		/// </summary>
		private void On_Textbox_Click(object sender, EventArgs e)
		{
			TextBox textbox = sender as TextBox;
			int entryIndex = FindEntryIndex(textbox);
			if (entryIndex >= 0)
			{
				DeactivateEntry(m_currentMappedButtonIndex);
				m_currentMappedButtonIndex = entryIndex;
				ActivateCurrentEntry();
			}
		}

		/// <summary>
		/// Skips the mouse, D-pad and end values, and also the two triggers when GSControlsConfig
		/// reports triggers as axes; every other eButton value is appended in enum order.
		/// </summary>
		private void BuildButtonsToConfigureList()
		{
			Array values = Enum.GetValues(typeof(GSControlsConfig.eButton));
			foreach (GSControlsConfig.eButton item in values)
			{
				switch (item)
				{
				case GSControlsConfig.eButton.BUTTON_LMB:
				case GSControlsConfig.eButton.BUTTON_RMB:
				case GSControlsConfig.eButton.BUTTON_WHEEL:
				case GSControlsConfig.eButton.BUTTON_END:
				case GSControlsConfig.eButton.BUTTON_DPAD_UP:
				case GSControlsConfig.eButton.BUTTON_DPAD_DOWN:
				case GSControlsConfig.eButton.BUTTON_DPAD_LEFT:
				case GSControlsConfig.eButton.BUTTON_DPAD_RIGHT:
					continue;
				case GSControlsConfig.eButton.BUTTON_LEFT_TRIGGER:
				case GSControlsConfig.eButton.BUTTON_RIGHT_TRIGGER:
					if (GSControlsConfig.IsTriggerAnAxis())
					{
						continue;
					}
					break;
				}
				m_inputsToConfigure.Add(item);
			}
		}

		private void BuildAxisToConfigureList()
		{
			m_inputsToConfigure.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_THUMB_X);
			m_inputsToConfigure.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_THUMB_Y);
			m_inputsToConfigure.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_RIGHT_THUMB_X);
			m_inputsToConfigure.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_RIGHT_THUMB_Y);
		}

		/// <summary>
		/// Loads the current mapping into the pending dictionary and lays the rows out 35 px apart
		/// from (30, 80); with 16 rows the restart button ends at (180, 640) and restore defaults
		/// sits just below it.
		/// </summary>
		private void FillView()
		{
			int xPosition = 30;
			int yPosition = 80;
			foreach (object item in m_inputsToConfigure)
			{
				int mappedInputForInput = GetMappedInputForInput360(item);
				m_controllerInputIndexes[item] = mappedInputForInput;
				GSDisplayInputEntry entry = CreateDisplayEntry(xPosition, yPosition, item);
				SetEntryInputIndex(entry, item, mappedInputForInput);
				m_inputsDisplayEntries.Add(item, entry);
				AddEntryControls(entry);
				entry.m_textbox.Click += On_Textbox_Click;
				entry.m_textbox.KeyDown += On_Textbox_KeyDown;
				yPosition += 35;
			}
			buttonRestart.Location = new Point(xPosition + 150, yPosition);
			buttonRestoreDefaults.Location = new Point(xPosition + 150, yPosition + buttonRestart.Height + 5);
		}

		/// <summary>
		/// Counts position while enumerating the dictionary values, so the result matches
		/// m_inputsToConfigure only if the dictionary enumerates in insertion order.
		/// </summary>
		private int FindEntryIndex(TextBox _textbox)
		{
			int index = 0;
			foreach (GSDisplayInputEntry entry in m_inputsDisplayEntries.Values)
			{
				if (entry.m_textbox == _textbox)
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		private void AddEntryControls(GSDisplayInputEntry _entry)
		{
			base.Controls.Add(_entry.m_label);
			base.Controls.Add(_entry.m_textbox);
			if (_entry.m_picture != null)
			{
				base.Controls.Add(_entry.m_picture);
			}
		}

		/// <summary>
		/// The textbox begins 150 px right of the label and the picture 5 px after the 110 px
		/// textbox; the picture is centred vertically, so a 30 px image gets an offset of (20 - 30)
		/// / 2 = -5.
		/// </summary>
		private GSDisplayInputEntry CreateDisplayEntry(int xPosition, int yPosition, object _input)
		{
			string text = GSInputConverter.InputStringToFriendlyString(GSInputConverter.GetInputString(_input));
			GSDisplayInputEntry entry = new GSDisplayInputEntry();
			entry.m_label = new Label();
			entry.m_label.Text = text;
			entry.m_label.Location = new Point(xPosition, yPosition);
			entry.m_label.Width = 150;
			entry.m_label.Height = 20;
			xPosition += entry.m_label.Width;
			entry.m_textbox = new TextBox();
			entry.m_textbox.ReadOnly = true;
			entry.m_textbox.Enabled = true;
			entry.m_textbox.Location = new Point(xPosition, yPosition);
			entry.m_textbox.Width = 110;
			entry.m_textbox.Height = 20;
			if (m_controlerImages.ContainsKey(_input))
			{
				xPosition += entry.m_textbox.Width + 5;
				entry.m_picture = new PictureBox();
				entry.m_picture.Enabled = false;
				entry.m_picture.Image = m_controlerImages[_input];
				entry.m_picture.Size = entry.m_picture.Image.Size;
				int yOffset = (entry.m_textbox.Height - entry.m_picture.Height) / 2;
				entry.m_picture.Location = new Point(xPosition, yPosition + yOffset);
			}
			else
			{
				entry.m_picture = null;
			}
			return entry;
		}

		/// <summary>
		/// An index of -1 shows an empty box; otherwise the text is "Button n" or "Axis n"
		/// depending on the input's enum type.
		/// </summary>
		private void SetEntryInputIndex(GSDisplayInputEntry _entry, object _input, int _inputIndex)
		{
			string text = "";
			if (_input.GetType() == typeof(GSControlsConfig.eButton))
			{
				text = $"Button {_inputIndex}";
			}
			else if (_input.GetType() == typeof(GSControlsConfig.eAnalogControl))
			{
				text = $"Axis {_inputIndex}";
			}
			if (_inputIndex == -1)
			{
				_entry.m_textbox.Text = "";
			}
			else
			{
				_entry.m_textbox.Text = text;
			}
		}

		/// <summary>
		/// Returns -1 for any object that is neither an eButton nor an eAnalogControl.
		/// </summary>
		private int GetMappedInputForInput360(object _input)
		{
			int result = -1;
			if (_input.GetType() == typeof(GSControlsConfig.eButton))
			{
				result = GSControlsConfig.GetMappedButtonIndex((int)_input);
			}
			else if (_input.GetType() == typeof(GSControlsConfig.eAnalogControl))
			{
				result = GSControlsConfig.GetMappedAxisIndex((int)_input);
			}
			return result;
		}

		private object GetInputToMap()
		{
			return m_inputsToConfigure[m_currentMappedButtonIndex];
		}

		private void ActivateCurrentEntry()
		{
			if (m_inputsToConfigure.Count > m_currentMappedButtonIndex)
			{
				object key = m_inputsToConfigure[m_currentMappedButtonIndex];
				GSDisplayInputEntry entry = m_inputsDisplayEntries[key];
				entry.m_textbox.BackColor = Color.LightYellow;
				entry.m_label.BackColor = Color.LightYellow;
			}
		}

		private static void MapInputIndexToInput360(object _input360, int _inputIndex)
		{
			if (_input360.GetType() == typeof(GSControlsConfig.eButton))
			{
				GSControlsConfig.MapButtonToButtonIndex((int)_input360, _inputIndex);
			}
			else if (_input360.GetType() == typeof(GSControlsConfig.eAnalogControl))
			{
				GSControlsConfig.MapAxisToAxisIndex((int)_input360, _inputIndex);
			}
		}

		/// <summary>
		/// A button counts as soon as one is reported pressed, but an axis only counts with a
		/// magnitude of at least 24576 and when it is not the ignored axis; for example, a
		/// deflection of -20000 returns -1.
		/// </summary>
		private int GetCurrentInputForInput360(object _input360)
		{
			int inputIndex = -1;
			if (_input360.GetType() == typeof(GSControlsConfig.eButton))
			{
				inputIndex = GetCurrentPressedButton();
			}
			else if (_input360.GetType() == typeof(GSControlsConfig.eAnalogControl))
			{
				short axisValue = 0;
				inputIndex = GetCurrentPressedAxis(ref axisValue);
				if (Math.Abs((int)axisValue) < 24576)
				{
					inputIndex = -1;
				}
				if (inputIndex == m_inputToIgnore)
				{
					inputIndex = -1;
				}
			}
			return inputIndex;
		}

		/// <summary>
		/// Stores the index, removes the highlight and, when the index is real, takes it away from
		/// any other input of the same kind. For example, if BUTTON_A held button 3 and BUTTON_X
		/// now captures 3, BUTTON_A becomes -1 with an empty box, while an axis at index 3 keeps
		/// its value.
		/// </summary>
		private void ValidateCurrentEntry(int _inputIndex)
		{
			object key = m_inputsToConfigure[m_currentMappedButtonIndex];
			GSDisplayInputEntry entry = m_inputsDisplayEntries[key];
			entry.m_textbox.Enabled = true;
			entry.m_textbox.BackColor = SystemColors.Window;
			entry.m_label.BackColor = SystemColors.Control;
			m_controllerInputIndexes[key] = _inputIndex;
			SetEntryInputIndex(entry, key, _inputIndex);
			if (_inputIndex == -1)
			{
				return;
			}
			List<object> keys = new List<object>(m_controllerInputIndexes.Keys);
			foreach (object item in keys)
			{
				if (item != key && item.GetType() == key.GetType() && m_controllerInputIndexes[item] == _inputIndex)
				{
					GSDisplayInputEntry otherEntry = m_inputsDisplayEntries[item];
					m_controllerInputIndexes[item] = -1;
					SetEntryInputIndex(otherEntry, item, -1);
				}
			}
		}

		/// <summary>
		/// If any entry is unassigned, capture restarts at the first empty one instead of
		/// finishing. In big picture mode the mapping is applied before the confirmation box;
		/// answering No restarts capture from the first entry.
		/// </summary>
		private void TerminateSetup()
		{
			int firstEmptyInput = GetFirstEmptyInput();
			if (firstEmptyInput != -1)
			{
				Restart(firstEmptyInput);
				return;
			}
			if (GSLauncherForm.Instance.BigPictureModeEnabled)
			{
				ApplyControllerMapping();
			}
			string text = Properties.Resources.SetupDone_SaveAndClose;
			DialogResult dialogResult = DisplayMessageBox(text, GSMainForm.DEFAULT_GAME_NAME + " " + Properties.Resources.Controller_setup, MessageBoxButtons.YesNo, MessageBoxIcon.None);
			if (dialogResult == DialogResult.No)
			{
				Restart(0);
				return;
			}
			ApplyControllerMapping();
			base.DialogResult = DialogResult.OK;
			m_timer.Tick -= On_Timer_Tick;
			m_timer.Dispose();
			Close();
		}

		/// <summary>
		/// Returns the list position, not the input value, of the first entry still at -1, or -1
		/// when all are assigned.
		/// </summary>
		private int GetFirstEmptyInput()
		{
			int index = 0;
			while (index < m_inputsToConfigure.Count)
			{
				object key = m_inputsToConfigure[index];
				if (m_controllerInputIndexes[key] == -1)
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		private void ApplyControllerMapping()
		{
			foreach (object key in m_controllerInputIndexes.Keys)
			{
				MapInputIndexToInput360(key, m_controllerInputIndexes[key]);
			}
		}

		/// <summary>
		/// Clears every highlight before marking the start entry, and resets m_inputReady so the
		/// next tick polls instead of advancing.
		/// </summary>
		private void Restart(int _startIndex)
		{
			m_timer.Stop();
			m_inputReady = true;
			m_currentMappedButtonIndex = _startIndex;
			DeactivateEntries();
			ActivateCurrentEntry();
			m_timer.Start();
		}

		private void DeactivateEntries()
		{
			for (int i = 0; i < m_inputsToConfigure.Count; i++)
			{
				DeactivateEntry(i);
			}
		}

		private void DeactivateEntry(int _numEntry)
		{
			object key = m_inputsToConfigure[_numEntry];
			GSDisplayInputEntry entry = m_inputsDisplayEntries[key];
			entry.m_textbox.Enabled = true;
			entry.m_textbox.BackColor = SystemColors.Window;
			entry.m_label.BackColor = SystemColors.Control;
		}

		/// <summary>
		/// Polls every 100 ms until no button is reported and any reported axis is within ±8192,
		/// returning false once _timeout seconds pass. A reading from the ignored axis counts as
		/// released, so a stuck stick cannot keep the wait running.
		/// </summary>
		private bool WaitForInputRelease(double _timeout)
		{
			DateTime startTime = DateTime.Now;
			int pressedInput = 0;
			while (pressedInput != -1)
			{
				TimeSpan timeSpan = DateTime.Now - startTime;
				if (timeSpan.TotalSeconds > _timeout)
				{
					return false;
				}
				System.Threading.Thread.CurrentThread.Join(100);
				pressedInput = GetCurrentPressedButton();
				if (pressedInput == -1)
				{
					short axisValue = 0;
					pressedInput = GetCurrentPressedAxis(ref axisValue);
					if (pressedInput != -1 && Math.Abs((int)axisValue) < 8192)
					{
						pressedInput = -1;
					}
					else if (pressedInput == m_inputToIgnore)
					{
						return true;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// When entries are empty and the user answers Yes, capture restarts at the first empty
		/// entry; otherwise the pending mapping is applied and DialogResult is set to OK.
		/// </summary>
		private void SaveAndClose()
		{
			m_timer.Stop();
			m_timer.Dispose();
			int firstEmptyInput = GetFirstEmptyInput();
			if (firstEmptyInput != -1)
			{
				string text = Properties.Resources.EmptyEntries_SaveAndClose;
				DialogResult dialogResult = DisplayMessageBox(text, GSMainForm.DEFAULT_GAME_NAME + " " + Properties.Resources.Controller_setup, MessageBoxButtons.YesNo, MessageBoxIcon.None);
				if (dialogResult == DialogResult.Yes)
				{
					Restart(firstEmptyInput);
					return;
				}
			}
			ApplyControllerMapping();
			base.DialogResult = DialogResult.OK;
		}

		private void Cancel()
		{
			m_timer.Stop();
			m_timer.Dispose();
			base.DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// In big picture mode the UI controller runs only while the box is open, so the navigation
		/// methods below can drive the box through SendKeys.
		/// </summary>
		private DialogResult DisplayMessageBox(string _text, string _caption, MessageBoxButtons _buttons, MessageBoxIcon _icon)
		{
			m_messageBoxDisplayed = true;
			if (GSLauncherForm.Instance.BigPictureModeEnabled)
			{
				GSUIController.Instance.Start();
			}
			DialogResult result = MessageBox.Show(_text, _caption, _buttons, _icon);
			if (GSLauncherForm.Instance.BigPictureModeEnabled)
			{
				GSUIController.Instance.Stop();
			}
			m_messageBoxDisplayed = false;
			return result;
		}

		/// <summary>
		/// Each navigation method only acts while a message box from DisplayMessageBox is open,
		/// sending TAB, Shift+TAB or ENTER to it.
		/// </summary>
		public void NextControl()
		{
			if (m_messageBoxDisplayed)
			{
				SendKeys.Send("{TAB}");
			}
		}

		public void PreviousControl()
		{
			if (m_messageBoxDisplayed)
			{
				SendKeys.Send("+{TAB}");
			}
		}

		public void NextPage()
		{
			NextControl();
		}

		public void PreviousPage()
		{
			PreviousControl();
		}

		public void PressedOK()
		{
			if (m_messageBoxDisplayed)
			{
				SendKeys.Send("{ENTER}");
			}
		}

		public void PressedCancel()
		{
		}

		public void MoveDownSelection()
		{
			NextControl();
		}

		public void MoveUpSelection()
		{
			PreviousControl();
		}

		/// <summary>
		/// Left moves forward and right moves backward through the message box controls.
		/// </summary>
		public void MoveLeftSelection()
		{
			NextControl();
		}

		public void MoveRightSelection()
		{
			PreviousControl();
		}

		public void PressedStart()
		{
		}

		public void PressedBack()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the fixed buttons, title label and hidden warning controls from the form's
		/// resources and wires the button click handlers; the input rows are added later by
		/// FillView.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(GSControlGameControllerSetup));
			buttonCancel = new System.Windows.Forms.Button();
			buttonRestart = new System.Windows.Forms.Button();
			buttonRestoreDefaults = new System.Windows.Forms.Button();
			buttonSaveAndClose = new System.Windows.Forms.Button();
			label1 = new System.Windows.Forms.Label();
			m_warningTextLabel = new System.Windows.Forms.Label();
			m_warningPictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(m_warningPictureBox)).BeginInit();
			SuspendLayout();
			resources.ApplyResources(buttonCancel, "buttonCancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.ImageKey = Properties.Resources.LinkCrow;
			buttonCancel.Name = "buttonCancel";
			buttonCancel.UseVisualStyleBackColor = true;
			buttonCancel.Click += buttonCancel_Click;
			resources.ApplyResources(buttonRestart, "buttonRestart");
			buttonRestart.ImageKey = Properties.Resources.LinkCrow;
			buttonRestart.Name = "buttonRestart";
			buttonRestart.UseVisualStyleBackColor = true;
			buttonRestart.Click += buttonRestart_Click;
			resources.ApplyResources(buttonRestoreDefaults, "buttonRestoreDefaults");
			buttonRestoreDefaults.ImageKey = Properties.Resources.LinkCrow;
			buttonRestoreDefaults.Name = "buttonRestoreDefaults";
			buttonRestoreDefaults.UseVisualStyleBackColor = true;
			buttonRestoreDefaults.Click += buttonRestoreDefaults_Click;
			resources.ApplyResources(buttonSaveAndClose, "buttonSaveAndClose");
			buttonSaveAndClose.ImageKey = Properties.Resources.LinkCrow;
			buttonSaveAndClose.Name = "buttonSaveAndClose";
			buttonSaveAndClose.UseVisualStyleBackColor = true;
			buttonSaveAndClose.Click += buttonSaveAndClose_Click;
			resources.ApplyResources(label1, "label1");
			label1.ImageKey = Properties.Resources.LinkCrow;
			label1.Name = "label1";
			resources.ApplyResources(m_warningTextLabel, "m_warningTextLabel");
			m_warningTextLabel.ImageKey = Properties.Resources.LinkCrow;
			m_warningTextLabel.Name = "m_warningTextLabel";
			resources.ApplyResources(m_warningPictureBox, "m_warningPictureBox");
			m_warningPictureBox.BackgroundImage = Properties.Resources.Attention;
			m_warningPictureBox.Name = "m_warningPictureBox";
			m_warningPictureBox.TabStop = false;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackgroundImage = Properties.Resources.Controller_backg;
			Controls.Add(m_warningPictureBox);
			Controls.Add(m_warningTextLabel);
			Controls.Add(label1);
			Controls.Add(buttonSaveAndClose);
			Controls.Add(buttonCancel);
			Controls.Add(buttonRestoreDefaults);
			Controls.Add(buttonRestart);
			DoubleBuffered = true;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			Name = "GSControlGameControllerSetup";
			((System.ComponentModel.ISupportInitialize)(m_warningPictureBox)).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
