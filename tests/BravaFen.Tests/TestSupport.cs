using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using BravaFen.ConfigData;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BravaFen.Tests
{
    /// <summary>
    /// Runs every test body on one UI thread, in a scratch game folder (the working directory is
    /// its bin/, beside a copy of data_common) and a scratch Documents/Bubsy folder (HOME is set
    /// by tests.runsettings).
    /// </summary>
    internal static class Ui
    {
        private static Exception s_handlerFailure;
        private static readonly System.Collections.Generic.List<Form> s_forms = new System.Collections.Generic.List<Form>();
        private static readonly BlockingCollection<Action> s_work = new BlockingCollection<Action>();
        internal static readonly string GameFolder = Path.Combine(Path.GetTempPath(), "bravafen-tests-game");
        internal static readonly string UserFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Bubsy");

        static Ui()
        {
            string repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
            if (Directory.Exists(GameFolder)) Directory.Delete(GameFolder, true);
            CopyFolder(Path.Combine(repository, "data_common"), Path.Combine(GameFolder, "data_common"));
            Directory.CreateDirectory(Path.Combine(GameFolder, "bin"));
            foreach (string game in new[] { "Bubsy.exe", "Bubsy_DX9.exe" })
            {
                File.Copy(Path.Combine(repository, game), Path.Combine(GameFolder, game));
                System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(GameFolder, game)).WaitForExit();
            }
            Environment.SetEnvironmentVariable("PATH", GameFolder + ":" + Environment.GetEnvironmentVariable("PATH"));
            Thread thread = new Thread(() =>
            {
                Application.EnableVisualStyles();
                Application.ThreadException += (s, e) => s_handlerFailure = e.Exception;
                foreach (Action action in s_work.GetConsumingEnumerable()) action();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        private static void CopyFolder(string _from, string _to)
        {
            Directory.CreateDirectory(_to);
            foreach (string file in Directory.GetFiles(_from)) File.Copy(file, Path.Combine(_to, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(_from)) CopyFolder(folder, Path.Combine(_to, Path.GetFileName(folder)));
        }

        /// <summary>Runs _body on the UI thread from a clean user folder and rethrows what it throws.</summary>
        internal static void Run(Action _body)
        {
            Exception failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                s_work.Add(() =>
                {
                    try
                    {
                        Environment.CurrentDirectory = Path.Combine(GameFolder, "bin");
                        if (Directory.Exists(UserFolder)) Directory.Delete(UserFolder, true);
                        s_handlerFailure = null;
                        // As at a program start, the pad is polled (Play stops it).
                        BravaFen.UIController.GSUIController.Instance.Start();
                        _body();
                    }
                    catch (Exception e) { failure = e; }
                    finally
                    {
                        // An exception in an event handler is the cause of what the body saw.
                        failure = s_handlerFailure ?? failure;
                        Pad.Disconnect();
                        Steamworks.SteamController.ConnectedControllers.Clear();
                        Steamworks.SteamController.HeldActions.Clear();
                        Steamworks.SteamController.ActionOrigins.Clear();
                        s_forms.AddRange(Application.OpenForms.Cast<Form>());
                        foreach (Form form in s_forms)
                        {
                            // Each launcher hooked its handler to the shared controllers for good.
                            if (form is BravaFen.UI.GSLauncherForm launcher && launcher.GamepadUIControlHandler != null) launcher.GamepadUIControlHandler.Enabled = false;
                            StopTimers(form, new System.Collections.Generic.HashSet<object>());
                            form.Dispose();
                        }
                        s_forms.Clear();
                        done.Set();
                    }
                });
                if (!done.Wait(TimeSpan.FromMinutes(2))) throw new TimeoutException("The UI thread is still busy: an unanswered dialog?");
            }
            if (failure != null) throw new Exception(failure.Message, failure);
        }

        /// <summary>
        /// The program's forms live until it exits, so their controls' timers never stop; a test
        /// stops them (in the controls its fields hold, shown or not) before disposing the form.
        /// </summary>
        private static void StopTimers(object _owner, System.Collections.Generic.HashSet<object> _seen)
        {
            if (_owner == null || !_seen.Add(_owner)) return;
            for (Type type = _owner.GetType(); type != null && type.Assembly == typeof(GSMainForm).Assembly; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(_owner);
                    if (value is System.Windows.Forms.Timer timer) timer.Stop();
                    else if (value is Control) StopTimers(value, _seen);
                }
            }
        }

        /// <summary>Pumps the UI thread's messages (and its timers) for _milliseconds.</summary>
        internal static void Pump(int _milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(_milliseconds);
            while (DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
        }

        /// <summary>Clicks the settings dialog's Save, answering its message boxes; returns their texts.</summary>
        internal static System.Collections.Generic.List<string> Save(GSMainForm _form, params DialogResult[] _answers)
        {
            System.Collections.Generic.List<string> messages = new System.Collections.Generic.List<string>();
            using (Answer(messages, _answers))
            {
                Get<Button>(_form, "m_saveButton").PerformClick();
            }
            return messages;
        }

        /// <summary>
        /// While the result lives, each form of type _typeName that is shown (modal ones too) is
        /// handed to _act once.
        /// </summary>
        internal static IDisposable WhenShown(string _typeName, Action<Form> _act)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            System.Collections.Generic.List<Form> seen = new System.Collections.Generic.List<Form>();
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == _typeName && f.Visible && !seen.Contains(f));
                if (form == null) return;
                seen.Add(form);
                _act(form);
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Answers the message boxes shown next, in order (Cancel past the list), and records their texts.
        /// </summary>
        internal static IDisposable Answer(System.Collections.Generic.List<string> _texts, params DialogResult[] _answers)
        {
            return WhenShown("MessageBoxForm", box =>
            {
                _texts.Add(Get<string>(box, "msgbox_text"));
                box.DialogResult = _texts.Count <= _answers.Length ? _answers[_texts.Count - 1] : DialogResult.Cancel;
            });
        }

        /// <summary>Opens the launcher as Main does; its OnLoad creates the settings dialog.</summary>
        internal static BravaFen.UI.GSLauncherForm StartLauncher()
        {
            BravaFen.UI.GSLauncherForm launcher = new BravaFen.UI.GSLauncherForm();
            launcher.Show();
            s_forms.Add(launcher);
            s_forms.Add(GSMainForm.Instance);
            Pump(50);
            return launcher;
        }

        /// <summary>
        /// Opens the settings dialog as the launcher's Settings button does (modeless here, so the
        /// test can act on it): big-picture mode on for a pad, off for the mouse.
        /// </summary>
        internal static GSMainForm OpenSettings(bool _bigPicture = false)
        {
            StartLauncher().BigPictureModeEnabled = _bigPicture;
            GSMainForm.Instance.Show();
            Pump(50);
            return GSMainForm.Instance;
        }

        internal static void WriteUserFile(string _name, params string[] _lines)
        {
            Directory.CreateDirectory(UserFolder);
            File.WriteAllLines(Path.Combine(UserFolder, _name), _lines);
        }

        internal static string ReadUserFile(string _name)
        {
            return File.ReadAllText(Path.Combine(UserFolder, _name));
        }

        /// <summary>The working directory of the running process whose command line names _exe, or null.</summary>
        internal static string WorkingDirectoryOf(string _exe)
        {
            foreach (string process in Directory.GetDirectories("/proc"))
            {
                try
                {
                    if (File.ReadAllText(Path.Combine(process, "cmdline")).Contains(_exe))
                    {
                        System.Diagnostics.Process readlink = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("readlink", Path.Combine(process, "cwd")) { UseShellExecute = false, RedirectStandardOutput = true });
                        return readlink.StandardOutput.ReadToEnd().Trim();
                    }
                }
                catch (Exception) { }
            }
            return null;
        }

        internal static T Get<T>(object _target, string _field)
        {
            return (T)FieldOf(_target.GetType(), _field).GetValue(_target);
        }

        internal static void Set(object _target, string _field, object _value)
        {
            FieldOf(_target.GetType(), _field).SetValue(_target, _value);
        }

        internal static object Call(object _target, string _method, params object[] _args)
        {
            Type type = _target as Type ?? _target.GetType();
            MethodInfo method = null;
            for (Type t = type; method == null && t != null; t = t.BaseType)
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                          .FirstOrDefault(m => m.Name == _method && m.GetParameters().Length == _args.Length);
            try { return method.Invoke(_target is Type ? null : _target, _args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        private static FieldInfo FieldOf(Type _type, string _field)
        {
            for (Type t = _type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(_field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null) return field;
            }
            throw new MissingFieldException(_type.Name, _field);
        }
    }

    /// <summary>The game pad of the native stand-in: buttons in eButton order, axes in eAnalogControl order.</summary>
    internal static class Pad
    {
        [DllImport("DemoConfigUtilitiesDll.dll")]
        private static extern void SetPadState(int _connected, int _xbox360, byte[] _buttons, int _buttonCount, float[] _axes, int _axisCount);

        internal static void Connect(bool _xbox360, params object[] _held)
        {
            byte[] buttons = new byte[(int)GSControlsConfig.eButton.BUTTON_END];
            float[] axes = new float[(int)GSControlsConfig.eAnalogControl.ANALOGCONTROL_END];
            for (int i = 0; i < _held.Length; i++)
            {
                if (_held[i] is GSControlsConfig.eButton button) buttons[(int)button] = 1;
                else axes[(int)(GSControlsConfig.eAnalogControl)_held[i]] = (float)_held[++i];
            }
            SetPadState(1, _xbox360 ? 1 : 0, buttons, buttons.Length, axes, axes.Length);
        }

        internal static void Disconnect()
        {
            SetPadState(0, 0, null, 0, null, 0);
        }
    }
}
