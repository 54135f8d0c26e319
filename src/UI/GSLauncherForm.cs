/*
 * A launcher window with Play and Settings buttons that can be driven by mouse or by a gamepad. On
 * load it builds the settings form, takes its saved DirectX choice, attaches a gamepad handler and
 * writes a starting language file if none exists. Gamepad callbacks bring the right window to the
 * front and turn pad actions into synthetic Tab, Shift+Tab, Enter and Escape keystrokes, so normal
 * WinForms focus and click handling drives the buttons. Playing saves the graphics config, stops
 * gamepad control, starts the matching executable from the game directory and then exits the
 * application.
 */
namespace BravaFen.UI
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;
	using System.IO;
	using System.Threading;
	using System.Windows.Forms;
	using BravaFen.Properties;
	using BravaFen.ConfigData;
	using BravaFen.UIController;
	using System.Globalization;

	public class GSLauncherForm:Form, IGSUIControlerMessageReceiver
	{
		/// <summary>
		/// Set in the constructor; cleared both when playing and when the form closes.
		/// </summary>
		internal static GSLauncherForm Instance { get; private set; }

		/// <summary>
		/// Relative path, so it resolves against the process's current directory, not the launcher
		/// executable's folder.
		/// </summary>
		private static string GAME_DIRECTORY = "..\\";
		private static string GAME_PROJECT_NAME = "Bubsy";

		private Button m_playGameButton;
		private Button m_settingsButton;
		/// <summary>
		/// Key into m_gameExecutables; starts as DX9, is replaced from the config in OnLoad, and is
		/// updated after the settings dialog or the DirectX selection dialog.
		/// </summary>
		private GSGraphicsConfig.eDirectX m_launchingDirectX;
		private GSMainForm m_configForm;

		private Dictionary<GSGraphicsConfig.eDirectX,string> m_gameExecutables = new Dictionary<GSGraphicsConfig.eDirectX,string>();
		private GSGamepadUIControlHandler m_gamepadUIControlHandler = null;
		private bool m_bigPictureModeEnabled = true;
		private bool m_allowBigPictureMode = true;
		/// <summary>
		/// Set by PressedOK and PressedStart and cleared after the settings dialog; it picks the
		/// video mode in PlayGame and helps decide big picture mode in OnSettingsButton_Click.
		/// </summary>
		private bool m_usedPadForAction = false;
		/// <summary>
		/// Becomes true once an Xbox 360 controller is found and is never reset, so the check in
		/// EnsureFormHasFocus stops after the first success.
		/// </summary>
		private bool m_padConfigured = false;

		/// <summary>
		/// While non-null, EnsureFormHasFocus brings this dialog to the front instead of the
		/// launcher.
		/// </summary>
		private GSDirectXSelectForm m_directXForm = null;

		#region GLTLauncherForm management

		public GSLauncherForm()
		{
			this.InitializeComponent();
			Text = GAME_PROJECT_NAME + " Launcher";

			Instance = this;
			m_launchingDirectX = GSGraphicsConfig.eDirectX.DX9;
			m_configForm = null;
			SetupGameExecutables();
			// Alpha 0 gives the flat buttons an invisible border; the swapped images alone show
			// hover, press and focus.
			Color colorBorder = Color.FromArgb(0, 0, 0, 0);
			m_playGameButton.FlatAppearance.BorderColor = colorBorder;
			m_settingsButton.FlatAppearance.BorderColor = colorBorder;
			// Gamepad manage selection
			this.m_playGameButton.GotFocus += new EventHandler(this.OnPlayButton_GotFocus);
			this.m_playGameButton.LostFocus += new EventHandler(this.OnPlayButton_LostFocus);
			this.m_settingsButton.GotFocus += new EventHandler(this.OnSettingsButton_GotFocus);
			this.m_settingsButton.LostFocus += new EventHandler(this.OnSettingsButton_LostFocus);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components = null;

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GSLauncherForm));
			this.m_playGameButton = new System.Windows.Forms.Button();
			this.m_settingsButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// m_playGameButton
			//
			this.m_playGameButton.BackColor = System.Drawing.Color.Transparent;
			this.m_playGameButton.FlatAppearance.BorderSize = 0;
			this.m_playGameButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.m_playGameButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.m_playGameButton, "m_playGameButton");
			this.m_playGameButton.ForeColor = System.Drawing.Color.White;
			this.m_playGameButton.Image = global::BravaFen.Properties.Resources.EN_PLAY_NORMAL;
			this.m_playGameButton.Name = "m_playGameButton";
			this.m_playGameButton.UseVisualStyleBackColor = false;
			this.m_playGameButton.Click += new System.EventHandler(this.OnPlayGameButton_Click);
			this.m_playGameButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_playGameButton_MouseDown);
			this.m_playGameButton.MouseEnter += new System.EventHandler(this.m_playGameButton_MouseEnter);
			this.m_playGameButton.MouseLeave += new System.EventHandler(this.m_playGameButton_MouseLeave);
			//
			// m_settingsButton
			//
			this.m_settingsButton.BackColor = System.Drawing.Color.Transparent;
			this.m_settingsButton.FlatAppearance.BorderSize = 0;
			this.m_settingsButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
			this.m_settingsButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.m_settingsButton, "m_settingsButton");
			this.m_settingsButton.ForeColor = System.Drawing.Color.White;
			this.m_settingsButton.Image = global::BravaFen.Properties.Resources.EN_SETTINGS_NORMAL;
			this.m_settingsButton.Name = "m_settingsButton";
			this.m_settingsButton.UseVisualStyleBackColor = false;
			this.m_settingsButton.Click += new System.EventHandler(this.OnSettingsButton_Click);
			this.m_settingsButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_settingsButton_MouseDown);
			this.m_settingsButton.MouseEnter += new System.EventHandler(this.m_settingsButton_MouseEnter);
			this.m_settingsButton.MouseLeave += new System.EventHandler(this.m_settingsButton_MouseLeave);
			//
			// GSLauncherForm
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.BackgroundImage = global::BravaFen.Properties.Resources.Launcher_Background_Release;
			this.Controls.Add(this.m_settingsButton);
			this.Controls.Add(this.m_playGameButton);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "GSLauncherForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GSLauncherForm_FormClosing);
			this.ResumeLayout(false);
		}
	#endregion
	#region Gamepad Handling
	/// <summary>
	/// Mirrors its value into the gamepad handler's Enabled flag; before OnLoad creates the handler
	/// only the field is stored, and OnLoad applies it afterwards.
	/// </summary>
	public bool BigPictureModeEnabled
		{
			get { return m_bigPictureModeEnabled; }
			// When m_allowBigPictureMode is false the flag is forced to false, whatever value is
			// assigned.
			set { if(m_allowBigPictureMode) { m_bigPictureModeEnabled = value; } else { m_bigPictureModeEnabled = false; }
				  if(m_gamepadUIControlHandler != null) { m_gamepadUIControlHandler.Enabled = m_bigPictureModeEnabled;}
		}
	}

		public GSGamepadUIControlHandler GamepadUIControlHandler
		{
			get { return m_gamepadUIControlHandler; }
			set { m_gamepadUIControlHandler = value; }
		}
		#endregion

		private void SetupGameExecutables()
		{
			this.m_gameExecutables.Clear();
			this.m_gameExecutables[GSGraphicsConfig.eDirectX.DX9] = "Bubsy_DX9.exe";
			this.m_gameExecutables[GSGraphicsConfig.eDirectX.DX11] = "Bubsy.exe";
			
		}

		/// <summary>
		/// Returns true only if the process still runs after a two-second wait.
		/// </summary>
		private bool LaunchGame(string _gameExePath, string _workingDirectory, string _arguments)
		{
			ProcessStartInfo processStartInfo = new ProcessStartInfo(_gameExePath);
			processStartInfo.WorkingDirectory = _workingDirectory;
			processStartInfo.Arguments = _arguments;
			Process proc = Process.Start(processStartInfo);
			// Check if process is started
			Thread.CurrentThread.Join(2000);
			// Join on the current thread cannot complete, so the call above just blocks the UI
			// thread for 2000 ms; a game that exits sooner, or a null from Process.Start, gives
			// false.
			if((proc == null) || (proc.HasExited))
			{
				return false;
			}
			return true;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The config form must exist before its DirectX choice and language file path are read
			// below.
			this.m_configForm = new GSMainForm();
			this.m_launchingDirectX = this.m_configForm.GraphicsConfig.SelectedDirectX;
			this.m_gamepadUIControlHandler = new GSGamepadUIControlHandler(this);
			this.m_gamepadUIControlHandler.AttachToController();
			this.m_gamepadUIControlHandler.Enabled = this.BigPictureModeEnabled;
			// Runs only when no language file exists: one of the six cultures is chosen and saved;
			// if the choice is null nothing is written, so the check repeats on the next start.
			if(!File.Exists(this.m_configForm.UserLanguageConfigFile))
			{
				List<CultureInfo> supportedCultures = new List<CultureInfo>();
				supportedCultures.Add(new CultureInfo("en-US"));
				supportedCultures.Add(new CultureInfo("de-DE"));
				supportedCultures.Add(new CultureInfo("fr-FR"));
				supportedCultures.Add(new CultureInfo("es-ES"));
				supportedCultures.Add(new CultureInfo("it-IT"));
				supportedCultures.Add(new CultureInfo("ru-RU"));
				CultureInfo cultureInfo = GSGameOptionsSelectionDlg.GetCurrentInitialCulture(this.m_configForm.UserLanguageConfigFile,supportedCultures);
				if(cultureInfo != null)
				{
					GSGameOptionsSelectionDlg.SaveLanguage(cultureInfo,this.m_configForm.UserLanguageConfigFile);
				}
			}
		}

		private void PlayGame()
		{
			string executablePath;
			string optionalLaunchArgument;
			string fullGameDir;

			// Clears the pressed image left by the mouse click.
			this.m_playGameButton.Image = global::BravaFen.Properties.Resources.EN_PLAY_NORMAL;
			this.m_directXForm = new GSDirectXSelectForm(this.m_launchingDirectX);
			// A pad-driven launch applies the big picture default video mode; a mouse-driven one
			// uses the currently detected screen.
			if(this.m_usedPadForAction)
			{
				GSGraphicsConfig.ApplyBigPictureDefaultVideoMode(this.m_configForm.GraphicsConfig);
			}
			else
			{
				GSGraphicsConfig.ApplyCurrentDetectedScreen(this.m_configForm.GraphicsConfig);
			}
			// The selection dialog appears only when the DirectX version is undetermined;
			// otherwise the value taken from the config stands.
			if(this.m_directXForm.IsDirectXUndetermined())
			{
				this.m_directXForm.ShowDialog();
				this.m_launchingDirectX = this.m_directXForm.SelectedDirectX;
				this.m_directXForm = null;
				this.m_configForm.GraphicsConfig.SelectedDirectX = this.m_launchingDirectX;
			}
			// Saved before launch so the game reads the chosen mode and DirectX version.
			this.m_configForm.GraphicsConfig.Save(this.m_configForm.UserGraphicsConfigFile);
			// Stop gamepad control before launching game
			GSUIController.Instance.Stop();
			// Launch game exe
			executablePath = this.m_gameExecutables[this.m_launchingDirectX];
			// For example DX11 checks "..\Bubsy.exe"; the bare name is passed with the full game
			// directory as working directory. A missing file launches nothing but still exits.
			if(File.Exists(Path.Combine(GAME_DIRECTORY,executablePath)))
			{
				optionalLaunchArgument = "";
				fullGameDir = Path.GetFullPath(GAME_DIRECTORY);
				this.LaunchGame(executablePath, fullGameDir, optionalLaunchArgument);
			}
			// The launcher exits whether or not the game started.
			GSLauncherForm.Instance = null;
			Application.Exit();
		}

		private void OnSettingsButton_Click(object sender, EventArgs e)
		{
			m_settingsButton.Image = global::BravaFen.Properties.Resources.settings;
			// While the settings dialog is modal, pad messages go to the config form instead of
			// this launcher.
			m_gamepadUIControlHandler.MessageReceiver = m_configForm;
			bool bXBoxPadConnected = GSUIInputActions.Instance.GetController().IsConnected();
			// Big picture stays on if an Xbox pad is connected now, or if the pad was used and a
			// controller was found earlier.
			if((this.m_usedPadForAction && this.m_padConfigured) || bXBoxPadConnected)
			{
				BigPictureModeEnabled = true;
			} else {
				BigPictureModeEnabled = false;
			}

			this.m_configForm.ShowDialog();
			// After the dialog closes, pad input comes back here and the DirectX choice is
			// re-read, since the user may have changed it.
			m_gamepadUIControlHandler.MessageReceiver = this;
			m_usedPadForAction = false;
			BigPictureModeEnabled = true;
			m_settingsButton.Image = global::BravaFen.Properties.Resources.EN_SETTINGS_NORMAL;
			m_launchingDirectX = m_configForm.GraphicsConfig.SelectedDirectX;
		}

		private void OnPlayGameButton_Click(object sender, EventArgs e)
		{
			this.PlayGame();
		}

		#region Managing buttons image

		private void m_settingsButton_MouseEnter(object sender, EventArgs e)
		{
			m_settingsButton.Image = global::BravaFen.Properties.Resources.EN_SETTINGS_MOUSEOVER;
		}

		private void m_settingsButton_MouseLeave(object sender, EventArgs e)
		{
			m_settingsButton.Image = global::BravaFen.Properties.Resources.EN_SETTINGS_NORMAL;
		}

		private void m_settingsButton_MouseDown(object sender, MouseEventArgs e)
		{
			m_settingsButton.Image = global::BravaFen.Properties.Resources.EN_SETTINGS_CLIC;
		}

		private void m_playGameButton_MouseDown(object sender, MouseEventArgs e)
		{
			m_playGameButton.Image = global::BravaFen.Properties.Resources.EN_PLAY_CLIC;
		}

		private void m_playGameButton_MouseEnter(object sender, EventArgs e)
		{
			m_playGameButton.Image = global::BravaFen.Properties.Resources.EN_PLAY_MOUSEOVER;
		}

		private void m_playGameButton_MouseLeave(object sender, EventArgs e)
		{
			m_playGameButton.Image = global::BravaFen.Properties.Resources.EN_PLAY_NORMAL;
		}
		#endregion

		private void GSLauncherForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			GSMainForm.Instance = null;
			GSLauncherForm.Instance = null;
		}

		#region Gamepad selection management
		/// <summary>
		/// Focus images match the hover images, so focus moves made with synthetic Tab keys look
		/// like mouse hover.
		/// </summary>
		private void OnSettingsButton_GotFocus(object sender, EventArgs e)
		{
			this.m_settingsButton.Image = global::BravaFen.Properties.Resources.EN_SETTINGS_MOUSEOVER;
		}

		private void OnSettingsButton_LostFocus(object sender, EventArgs e)
		{
			this.m_settingsButton.Image = global::BravaFen.Properties.Resources.EN_SETTINGS_NORMAL;
		}

		private void OnPlayButton_LostFocus(object sender, EventArgs e)
		{
			this.m_playGameButton.Image = global::BravaFen.Properties.Resources.EN_PLAY_NORMAL;
		}

		private void OnPlayButton_GotFocus(object sender, EventArgs e)
		{
			this.m_playGameButton.Image = global::BravaFen.Properties.Resources.EN_PLAY_MOUSEOVER;
		}

		/// <summary>
		/// SendKeys types into the active window, so the launcher or the DirectX dialog is brought
		/// to the front first.
		/// </summary>
		public void NextControl()
		{
			this.EnsureFormHasFocus();
			SendKeys.Send("{TAB}");
		}

		public void PreviousControl()
		{
			this.EnsureFormHasFocus();
			SendKeys.Send("+{TAB}");
		}

		/// <summary>
		/// With two buttons, page and direction moves all reduce to Tab or Shift+Tab, which just
		/// toggles focus between them.
		/// </summary>
		public void NextPage()
		{
			this.EnsureFormHasFocus();
			NextControl();
		}

		public void PreviousPage()
		{
			this.EnsureFormHasFocus();
			PreviousControl();
		}

		public void PressedOK()
		{
			this.EnsureFormHasFocus();
			// Set before Enter is sent, so the Click that Enter triggers on the focused button
			// sees the pad flag.
			m_usedPadForAction = true;
			SendKeys.Send("{ENTER}");
		}

		public void PressedCancel()
		{
			this.EnsureFormHasFocus();
			SendKeys.Send("{ESC}");
		}

		public void MoveDownSelection()
		{
			this.EnsureFormHasFocus();
			NextControl();
		}

		public void MoveUpSelection()
		{
			this.EnsureFormHasFocus();
			PreviousControl();
		}

		public void MoveRightSelection()
		{
			this.EnsureFormHasFocus();
			NextControl();
		}

		public void MoveLeftSelection()
		{
			this.EnsureFormHasFocus();
			PreviousControl();
		}

		/// <summary>
		/// Start skips button focus and launches directly, using pad video defaults.
		/// </summary>
		public void PressedStart()
		{
			this.EnsureFormHasFocus();
			m_usedPadForAction = true;
			this.PlayGame();
		}

		/// <summary>
		/// Back only refocuses the window and refreshes the controller check.
		/// </summary>
		public void PressedBack()
		{
			this.EnsureFormHasFocus();
		}

		/// <summary>
		/// Called first by every pad callback, so a controller attached after startup is found on
		/// the next pad action.
		/// </summary>
		private void EnsureFormHasFocus()
		{
			if(this.m_directXForm != null)
			{
				GSGamepadUIControlHandler.SetForegroundWindow(this.m_directXForm.Handle);
			}
			else
			{
				GSGamepadUIControlHandler.SetForegroundWindow(this.Handle);
			}
			if(!this.m_padConfigured)
			{
				CheckController();
			}
		}

		private void CheckController()
		{
			// One positive check latches m_padConfigured; a negative one leaves it false, so the
			// check runs again on the next pad action.
			if(GSControlsConfig.HasControllerXBox360())
			{
				m_padConfigured = true;
			}
		}
		#endregion
	}
}
