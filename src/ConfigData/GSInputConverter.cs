/*
 * Converts input identifiers (keyboard keys, controller and mouse buttons, and analog axes, each
 * an enum nested in GSControlsConfig) to and from short text strings, and maps those strings to
 * localized display text. The static constructor only allocates empty tables and the fixed pad
 * lists. Initialize fills three enum-to-string tables and then builds a string-to-display table
 * from them, so every lookup returns null until it has run. Parsing turns a string into a boxed
 * enum by trying buttons, then keys, then analog controls, and the reverse methods pick a table
 * from the boxed value's runtime type. For analog axes a leading "-" marks negative direction in
 * both directions of conversion.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BravaFen.ConfigData
{	
	/// <summary>
	/// Holds only static state, shared by every caller in the process, with no locking around the
	/// tables.
	/// </summary>
	public class GSInputConverter
	{
		#region Keyboard mapping
		/// <summary>
		/// Rebuilds all four lookup tables from empty. Each table is cleared first, so a second
		/// call rebuilds them instead of throwing on duplicate keys. The display table must be
		/// built last, because it reads the finished key table. Dictionary.Add throws
		/// ArgumentException on a repeated key. Each enum value below must therefore appear once,
		/// and the strings must also be distinct across all three groups, since they all become
		/// keys of the same display table.
		/// </summary>
		public static void Initialize()
		{
			// General
			m_inputKeyStringMapping.Clear();
			// The right-hand strings are the textual form that GetKeyInputFromString and
			// GetKeyInputString convert from and to. Lookups compare them with ordinal,
			// case-sensitive equality, so "Escape" would not match "escape".
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_ESCAPE, "escape");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_1, "1");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_2, "2");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_3, "3");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_4, "4");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_5, "5");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_6, "6");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_7, "7");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_8, "8");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_9, "9");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_0, "0");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_MINUS, "minus");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_EQUALS, "equals");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_BACK, "back");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_TAB, "tab");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_Q, "q");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_W, "w");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_E, "e");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_R, "r");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_T, "t");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_Y, "y");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_U, "u");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_I, "i");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_O, "o");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_P, "p");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_LBRACKET, "left bracket");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_RBRACKET, "right bracket");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_RETURN, "return");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_LCONTROL, "left control");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_A, "a");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_S, "s");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_D, "d");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F, "f");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_G, "g");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_H, "h");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_J, "j");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_K, "k");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_L, "l");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_SEMICOLON, ";");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_APOSTROPHE, "'");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_GRAVE, "~");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_LSHIFT, "left shift");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_BACKSLASH, "backslash");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_Z, "z");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_X, "x");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_C, "c");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_V, "v");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_B, "b");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_N, "n");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_M, "m");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_COMMA, "comma");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_PERIOD, "period");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_SLASH, "slash");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_RSHIFT, "right shift");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_MULTIPLY, "multiply");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_LMENU, "left menu");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_SPACE, "space");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_CAPITAL, "capital");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F1, "f1");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F2, "f2");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F3, "f3");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F4, "f4");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F5, "f5");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F6, "f6");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F7, "f7");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F8, "f8");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F9, "f9");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F10, "f10");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMLOCK, "numlock");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_SCROLL, "scroll");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPAD7, "numpad7");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPAD8, "numpad8");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPAD9, "numpad9");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_SUBTRACT, "subtract");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPAD4, "numpad4");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPAD5, "numpad5");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPAD6, "numpad6");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_ADD, "add");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPAD1, "numpad1");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPAD2, "numpad2");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPAD3, "numpad3");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPAD0, "numpad0");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_DECIMAL, "decimal");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_OEM_102, "oem_102");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F11, "f11");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F12, "f12");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F13, "f13");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F14, "f14");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_F15, "f15");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_KANA, "kana");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_ABNT_C1, "abnt_c1");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_CONVERT, "convert");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NOCONVERT, "noconvert");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_YEN, "yen");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_ABNT_C2, "abnt_c2");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPADEQUALS, "numpad equals");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_PREVTRACK, "prev track");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_AT, "at");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_COLON, "colon");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_UNDERLINE, "underline");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_KANJI, "kanji");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_STOP, "stop");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_AX, "ax");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_UNLABELED, "unlabeled");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NEXTTRACK, "next track");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPADENTER, "numpad enter");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_RCONTROL, "right control");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_MUTE, "mute");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_CALCULATOR, "calculator");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_PLAYPAUSE, "play pause");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_MEDIASTOP, "media stop");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_VOLUMEDOWN, "volume down");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_VOLUMEUP, "volume up");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_WEBHOME, "web home");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPADCOMMA, "numpad comma");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_DIVIDE, "divide");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_SYSRQ, "sysreq");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_RMENU, "right menu");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_PAUSE, "pause");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_HOME, "home");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_UP, "up");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_PRIOR, "prior");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_LEFT, "left");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_RIGHT, "right");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_END, "end");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_DOWN, "down");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NEXT, "next");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_INSERT, "insert");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_DELETE, "delete");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_LWIN, "left win");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_RWIN, "right win");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_APPS, "apps");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_POWER, "power");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_SLEEP, "sleep");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_WAKE, "wake");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_WEBSEARCH, "websearch");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_WEBFAVORITES, "webfavorites");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_WEBREFRESH, "webrefresh");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_WEBSTOP, "webstop");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_WEBFORWARD, "webforward");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_WEBBACK, "webback");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_MYCOMPUTER, "mycomputer");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_MAIL, "mymail");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_MEDIASELECT, "media select");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_BACKSPACE, "backspace");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPADSTAR, "numpad star");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_LALT, "left alt");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_CAPSLOCK, "capslock");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPADMINUS, "numpad minus");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPADPLUS, "numpad plus");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPADPERIOD, "numpad period");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_NUMPADSLASH, "numpad slash");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_RALT, "right alt");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_UPARROW, "up arrow");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_PGUP, "page up");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_LEFTARROW, "left arrow");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_RIGHTARROW, "right arrow");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_DOWNARROW, "down arrow");
			m_inputKeyStringMapping.Add(GSControlsConfig.eSBInput.SB_KEY_PGDN, "page down");

			// Controller
			m_buttonsStringMapping.Clear();
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_A, "BUTTON_A");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_B, "BUTTON_B");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_X, "BUTTON_X");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_Y, "BUTTON_Y");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_LEFT_SHOULDER, "BUTTON_LEFT_SHOULDER");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_LEFT_TRIGGER, "BUTTON_LEFT_TRIGGER");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_RIGHT_SHOULDER, "BUTTON_RIGHT_SHOULDER");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_RIGHT_TRIGGER, "BUTTON_RIGHT_TRIGGER");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_LEFT_THUMB, "BUTTON_LEFT_THUMB");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_RIGHT_THUMB, "BUTTON_RIGHT_THUMB");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_START, "BUTTON_START");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_BACK, "BUTTON_BACK");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_DPAD_UP, "BUTTON_DPAD_UP");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_DPAD_DOWN, "BUTTON_DPAD_DOWN");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_DPAD_LEFT, "BUTTON_DPAD_LEFT");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_DPAD_RIGHT, "BUTTON_DPAD_RIGHT");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_LMB, "BUTTON_LMB");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_RMB, "BUTTON_RMB");
			m_buttonsStringMapping.Add(GSControlsConfig.eButton.BUTTON_WHEEL, "BUTTON_WHEEL");

			// Analog control
			m_analogControlStringMapping.Clear();
			m_analogControlStringMapping.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_TRIGGER, "ANALOGCONTROL_LEFT_TRIGGER");
			m_analogControlStringMapping.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_RIGHT_TRIGGER, "ANALOGCONTROL_RIGHT_TRIGGER");
			m_analogControlStringMapping.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_THUMB_X, "ANALOGCONTROL_LEFT_THUMB_X");
			m_analogControlStringMapping.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_THUMB_Y, "ANALOGCONTROL_LEFT_THUMB_Y");
			m_analogControlStringMapping.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_RIGHT_THUMB_X, "ANALOGCONTROL_RIGHT_THUMB_X");
			m_analogControlStringMapping.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_RIGHT_THUMB_Y, "ANALOGCONTROL_RIGHT_THUMB_Y");
			m_analogControlStringMapping.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_MOUSE_X, "ANALOGCONTROL_MOUSE_X");
			m_analogControlStringMapping.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_MOUSE_Y, "ANALOGCONTROL_MOUSE_Y");
			m_analogControlStringMapping.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_MOUSE_WHEEL, "ANALOGCONTROL_MOUSE_WHEEL");
			m_analogControlStringMapping.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_ABS_MOUSE_X, "ANALOGCONTROL_ABS_MOUSE_X");
			m_analogControlStringMapping.Add(GSControlsConfig.eAnalogControl.ANALOGCONTROL_ABS_MOUSE_Y, "ANALOGCONTROL_ABS_MOUSE_Y");

			// Display entries are keyed by the input string and hold resource text. Keyboard keys
			// use their mapped strings, and buttons and analog controls use their enum names.
			m_inputFriendlyDisplay.Clear();
			foreach (var sbInput in m_inputKeyStringMapping.Keys)
			{
				string stringInput = m_inputKeyStringMapping[sbInput];
				// The resource key is the enum member name, such as "SB_KEY_ESCAPE", not the short
				// string "escape".
				string sbInputName = Enum.GetName(typeof(GSControlsConfig.eSBInput), sbInput);
				string friendlyString = GetLocalizedText(sbInputName);
				if (!string.IsNullOrEmpty(friendlyString))
				{
					m_inputFriendlyDisplay.Add(stringInput, friendlyString);
				}
				else
				{
					// When no resource text exists for a key, the raw input string is shown
					// instead, so "escape" displays as "escape".
					m_inputFriendlyDisplay.Add(stringInput, stringInput);
				}
			}
			// This iterates every eButton name, not just the keys of m_buttonsStringMapping.
			// Whatever the resource lookup returns is stored directly, with no fallback to the
			// name.
			foreach (string strButton in Enum.GetNames(typeof(GSControlsConfig.eButton)))
			{
				m_inputFriendlyDisplay.Add(strButton, GetLocalizedText(strButton));
			}
			foreach (string strAnalogControl in Enum.GetNames(typeof(GSControlsConfig.eAnalogControl)))
			{
				m_inputFriendlyDisplay.Add(strAnalogControl, GetLocalizedText(strAnalogControl));
			}
		}

		/// <summary>
		/// Runs once, before the first use of any static member. It leaves the three mapping tables
		/// and the display table empty until Initialize is called, but the pad lists below are
		/// complete from the start.
		/// </summary>
		static GSInputConverter()
		{
			m_inputKeyStringMapping = new Dictionary<GSControlsConfig.eSBInput, string>();
			m_buttonsStringMapping = new Dictionary<GSControlsConfig.eButton, string>();
			m_analogControlStringMapping = new Dictionary<GSControlsConfig.eAnalogControl, string>();

			// Gamepad buttons only. BUTTON_LMB, BUTTON_RMB and BUTTON_WHEEL are left out, so
			// IsPadButton reports false for the mouse buttons.
			m_padButtons = new List<GSControlsConfig.eButton>(new GSControlsConfig.eButton[] {
				GSControlsConfig.eButton.BUTTON_A,
				GSControlsConfig.eButton.BUTTON_B,
				GSControlsConfig.eButton.BUTTON_X,
				GSControlsConfig.eButton.BUTTON_Y,
				GSControlsConfig.eButton.BUTTON_LEFT_SHOULDER,
				GSControlsConfig.eButton.BUTTON_LEFT_TRIGGER,
				GSControlsConfig.eButton.BUTTON_RIGHT_SHOULDER,
				GSControlsConfig.eButton.BUTTON_RIGHT_TRIGGER,
				GSControlsConfig.eButton.BUTTON_LEFT_THUMB,
				GSControlsConfig.eButton.BUTTON_RIGHT_THUMB,
				GSControlsConfig.eButton.BUTTON_START,
				GSControlsConfig.eButton.BUTTON_BACK,
				GSControlsConfig.eButton.BUTTON_DPAD_UP,
				GSControlsConfig.eButton.BUTTON_DPAD_DOWN,
				GSControlsConfig.eButton.BUTTON_DPAD_LEFT,
				GSControlsConfig.eButton.BUTTON_DPAD_RIGHT
				});
			// Gamepad axes only. The mouse axes, including the absolute mouse axes, are left out,
			// so IsPadAnalogControl reports false for them.
			m_padAnalogControls = new List<GSControlsConfig.eAnalogControl>(new GSControlsConfig.eAnalogControl[] {
				GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_TRIGGER,
				GSControlsConfig.eAnalogControl.ANALOGCONTROL_RIGHT_TRIGGER,
				GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_THUMB_X,
				GSControlsConfig.eAnalogControl.ANALOGCONTROL_LEFT_THUMB_Y,
				GSControlsConfig.eAnalogControl.ANALOGCONTROL_RIGHT_THUMB_X,
				GSControlsConfig.eAnalogControl.ANALOGCONTROL_RIGHT_THUMB_Y
				});

			m_inputFriendlyDisplay = new Dictionary<string, string>();
		}

		/// <summary>
		/// Keyboard enum to short string. Reverse lookups scan its values linearly.
		/// </summary>
		private static Dictionary<GSControlsConfig.eSBInput, string> m_inputKeyStringMapping;
		/// <summary>
		/// Button enum to its name-spelled string.
		/// </summary>
		private static Dictionary<GSControlsConfig.eButton, string> m_buttonsStringMapping;
		/// <summary>
		/// Analog control enum to its name-spelled string, stored without any sign prefix.
		/// </summary>
		private static Dictionary<GSControlsConfig.eAnalogControl, string> m_analogControlStringMapping;
		/// <summary>
		/// Fixed at static construction and never changed by Initialize.
		/// </summary>
		private static List<GSControlsConfig.eButton> m_padButtons;
		private static List<GSControlsConfig.eAnalogControl> m_padAnalogControls;

		/// <summary>
		/// Input string to display text. Both InputStringToFriendlyString and
		/// FriendlyStringToInputString read it, with any leading "-" stripped before lookup.
		/// </summary>
		private static Dictionary<string, string> m_inputFriendlyDisplay;
		#endregion

		/// <summary>
		/// For callers that do not need the analog direction. The out value is discarded.
		/// </summary>
		public static object GetControlInputFromString(string _strInput)
		{
			float fDummy;
			return GetControlInputFromString(_strInput, out fDummy);
		}

		/// <summary>
		/// Returns a boxed eButton, eSBInput or eAnalogControl, or null when no table holds the
		/// string. The order of tries only matters if one string appears in two tables. With the
		/// shown data, button strings are upper-case enum names and key strings are lower-case
		/// words, so they do not collide.
		/// </summary>
		public static object GetControlInputFromString(string _strInput, out float _fDirection)
		{
			// This 1.0 survives only when a button or key matches. Otherwise the analog attempt
			// overwrites it, even when that attempt also finds nothing.
			_fDirection = 1.0f;
			object objInput = GetButtonInputFromString(_strInput);
			if (objInput == null)
			{
				objInput = GetKeyInputFromString(_strInput);
			}
			if (objInput == null)
			{
				objInput = GetAnalogInputFromString(_strInput, out _fDirection);
			}
			return objInput;
		}

		/// <summary>
		/// Parses an analog control string with an optional leading "-". On success, _fDirection is
		/// plus or minus GSControlsConfig.DEFAULT_ANALOG_TRIGGER_THRESHOLD. For example,
		/// "-ANALOGCONTROL_MOUSE_X" yields ANALOGCONTROL_MOUSE_X with the negative threshold.
		/// </summary>
		public static object GetAnalogInputFromString(string _strInput, out float _fDirection)
		{
			// A null string needs its own branch, because StartsWith below would throw on it.
			if (_strInput == null)
			{
				_fDirection = 1.0f;
				return null;
			}

			string strInput = _strInput;

			// The direction is set before the match is checked, so a string that matches nothing
			// still leaves the threshold, or its negative, in _fDirection.
			_fDirection = GSControlsConfig.DEFAULT_ANALOG_TRIGGER_THRESHOLD;
			// Only one "-" is stripped. A lone "-" becomes an empty string that matches nothing,
			// and "--X" keeps one "-" and also fails.
			if (strInput.StartsWith("-"))
			{
				strInput = strInput.Substring(1);
				_fDirection = -GSControlsConfig.DEFAULT_ANALOG_TRIGGER_THRESHOLD;
			}
			// ContainsValue and the loop both scan linearly. The loop returns the first key whose
			// value matches exactly.
			if (m_analogControlStringMapping.ContainsValue(strInput))
			{
				foreach (GSControlsConfig.eAnalogControl analogControl in m_analogControlStringMapping.Keys)
				{
					if (m_analogControlStringMapping[analogControl] == strInput)
					{
						// We've found a match	
						return analogControl;
					}
				}

			}
			return null;
		}

		/// <summary>
		/// Returns the boxed eSBInput whose short string equals the input exactly, or null. A null
		/// input finds no match and returns null.
		/// </summary>
		public static object GetKeyInputFromString(string _strInput)
		{
			if (m_inputKeyStringMapping.ContainsValue(_strInput))
			{
				foreach (GSControlsConfig.eSBInput sbInput in m_inputKeyStringMapping.Keys)
				{
					if (m_inputKeyStringMapping[sbInput] == _strInput)
					{
						// We've found a match
						return sbInput;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the boxed eButton whose string equals the input exactly, or null. It does not
		/// parse enum names in general; it only searches the table filled by Initialize.
		/// </summary>
		public static object GetButtonInputFromString(string _strInput)
		{
			if (m_buttonsStringMapping.ContainsValue(_strInput))
			{
				foreach (GSControlsConfig.eButton button in m_buttonsStringMapping.Keys)
				{
					if (m_buttonsStringMapping[button] == _strInput)
					{
						// We've found a match
						return button;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Reverse of GetKeyInputFromString. Returns null for a key that has no entry, including
		/// every key before Initialize has run.
		/// </summary>
		public static string GetKeyInputString(GSControlsConfig.eSBInput _eInput)
		{
			if (m_inputKeyStringMapping.ContainsKey(_eInput))
			{
				return m_inputKeyStringMapping[_eInput];
			}
			return null;
		}

		/// <summary>
		/// Only the sign of _fValue is used. Any negative value adds a "-" prefix, while zero and
		/// positive values do not. A direction returned by GetAnalogInputFromString therefore
		/// round-trips to the same string.
		/// </summary>
		public static string GetAnalogInputString(GSControlsConfig.eAnalogControl _eAnalogInput, float _fValue)
		{
			if (m_analogControlStringMapping.ContainsKey(_eAnalogInput))
			{
				string str = m_analogControlStringMapping[_eAnalogInput];
				if (_fValue < 0.0f)
				{
					str = "-" + str;
				}
				return str;
			}
			return null;
		}

		public static string GetButtonInputString(GSControlsConfig.eButton _eButton)
		{
			if (m_buttonsStringMapping.ContainsKey(_eButton))
			{
				return m_buttonsStringMapping[_eButton];
			}
			return null;
		}

		/// <summary>
		/// With direction 1.0, analog controls always come back without a "-" prefix.
		/// </summary>
		public static string GetInputString(object _input)
		{
			return GetInputString(_input, 1.0f);
		}

		/// <summary>
		/// Dispatches on the exact runtime type of the boxed value. A plain int or any other enum
		/// type returns null, even if its numeric value matches a member.
		/// </summary>
		public static string GetInputString(object _input, float _fDirection)
		{
			if (_input == null)
			{
				return null;
			}
			System.Type type = _input.GetType();
			if (type == typeof(GSControlsConfig.eSBInput))
			{
				return GetKeyInputString((GSControlsConfig.eSBInput)_input);
			}
			if (type == typeof(GSControlsConfig.eButton))
			{
				return GetButtonInputString((GSControlsConfig.eButton)_input);
			}
			if (type == typeof(GSControlsConfig.eAnalogControl))
			{
				return GetAnalogInputString((GSControlsConfig.eAnalogControl)_input, _fDirection);
			}
			return null;
		}

		/// <summary>
		/// Parses enum member names rather than the short strings, so "SB_KEY_ESCAPE" succeeds but
		/// "escape" does not. Matching ignores case. The first enum type that parses wins.
		/// </summary>
		public static object GetInputFromEnumString(string _enumString)
		{
			// Enum.Parse also accepts numeric text, so a string such as "3" returns an eSBInput
			// even if 3 is not a defined member. In that case eButton and eAnalogControl are never
			// tried.
			object input = ParseEnum(_enumString, typeof(GSControlsConfig.eSBInput));
			if (input != null)
			{
				return input;
			}
			input = ParseEnum(_enumString, typeof(GSControlsConfig.eButton));
			if (input != null)
			{
				return input;
			}
			input = ParseEnum(_enumString, typeof(GSControlsConfig.eAnalogControl));
			if (input != null)
			{
				return input;
			}
			return null;
		}

		/// <summary>
		/// True only for a boxed eButton that appears in m_padButtons. Mouse buttons, null, and
		/// values of other types give false.
		/// </summary>
		public static bool IsPadButton(object _input)
		{
			if (_input == null)
			{
				return false;
			}
			if (_input.GetType() == typeof(GSControlsConfig.eButton))
			{
				GSControlsConfig.eButton inputButton = (GSControlsConfig.eButton)_input;
				// Linear search over the sixteen pad buttons.
				if (m_padButtons.Contains(inputButton))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True only for a boxed eAnalogControl among the six gamepad axes. Mouse axes give false.
		/// </summary>
		public static bool IsPadAnalogControl(object _input)
		{
			if (_input == null)
			{
				return false;
			}
			if (_input.GetType() == typeof(GSControlsConfig.eAnalogControl))
			{
				GSControlsConfig.eAnalogControl inputAnalogControl = (GSControlsConfig.eAnalogControl)_input;
				if (m_padAnalogControls.Contains(inputAnalogControl))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Maps an input string to its display text, carrying a sign prefix across. For example,
		/// "-ANALOGCONTROL_LEFT_THUMB_X" becomes "-" followed by that control's resource text. Null
		/// or empty input, and strings not in the table, return null.
		/// </summary>
		public static string InputStringToFriendlyString(string _inputString)
		{
			if (string.IsNullOrEmpty(_inputString))
			{
				return null;
			}
			string strParsedInput = _inputString;
			bool bNegative = false;
			// The length check keeps a lone "-" intact, so it is looked up as "-" and normally
			// misses.
			if (strParsedInput.StartsWith("-") && strParsedInput.Length > 1)
			{
				strParsedInput = strParsedInput.Substring(1);
				bNegative = true;
			}
			// The lookup is ordinal and case-sensitive, and it is keyed by the unsigned input
			// string.
			if (m_inputFriendlyDisplay.ContainsKey(strParsedInput))
			{
				string strFriendly = m_inputFriendlyDisplay[strParsedInput];
				if (bNegative)
				{
					strFriendly = "-" + strFriendly;
				}
				return strFriendly;
			}
			return null;
		}

		/// <summary>
		/// Reverse of InputStringToFriendlyString, found by a linear scan of the display values.
		/// The caller must pass a non-null string, because StartsWith is called on it directly.
		/// When several inputs share the same display text, the one met first in the dictionary's
		/// enumeration order is returned.
		/// </summary>
		public static string FriendlyStringToInputString(string _friendlyString)
		{
			string strParsedFriendlyString = _friendlyString;
			bool bNegative = false;
			// Only one leading "-" is treated as a sign, and only when more text follows it.
			if (strParsedFriendlyString.StartsWith("-") && strParsedFriendlyString.Length > 1)
			{
				strParsedFriendlyString = strParsedFriendlyString.Substring(1);
				bNegative = true;
			}
			foreach (string strId in m_inputFriendlyDisplay.Keys)
			{
				if (m_inputFriendlyDisplay[strId] == strParsedFriendlyString)
				{
					string strInputValue = strId;
					if (bNegative)
					{
						strInputValue = "-" + strInputValue;
					}
					return strInputValue;
				}
			}
			return null;
		}


		#region Private Methods
		/// <summary>
		/// Turns any parse failure, including null, empty or unknown text, into a null result
		/// instead of an exception.
		/// </summary>
		private static object ParseEnum(string _enumString, System.Type _enumType)
		{
			try
			{
				// The third argument makes name matching ignore case.
				return Enum.Parse(_enumType, _enumString, true);
			}
			catch (System.Exception)
			{
				return null;
			}
		}
		#endregion

		#region Localization
		/// <summary>
		/// Reads a string from the assembly's resources for the current UI culture.
		/// ResourceManager.GetString returns null when the key is absent.
		/// </summary>
		private static string GetLocalizedText(string _strKey)
		{
			return BravaFen.Properties.Resources.ResourceManager.GetString(_strKey);
		}
		#endregion
	}
}
