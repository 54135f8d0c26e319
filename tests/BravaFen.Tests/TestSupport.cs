using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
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
        private static readonly BlockingCollection<Action> s_work = new BlockingCollection<Action>();
        internal static readonly string GameFolder = Path.Combine(Path.GetTempPath(), "bravafen-tests-game");
        internal static readonly string UserFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Bubsy");

        static Ui()
        {
            string repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
            if (Directory.Exists(GameFolder)) Directory.Delete(GameFolder, true);
            CopyFolder(Path.Combine(repository, "data_common"), Path.Combine(GameFolder, "data_common"));
            Directory.CreateDirectory(Path.Combine(GameFolder, "bin"));
            Thread thread = new Thread(() =>
            {
                Application.EnableVisualStyles();
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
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
                        _body();
                    }
                    catch (Exception e) { failure = e; }
                    finally
                    {
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (failure != null) throw new Exception(failure.Message, failure);
        }

        /// <summary>Pumps the UI thread's messages (and its timers) for _milliseconds.</summary>
        internal static void Pump(int _milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(_milliseconds);
            while (DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
        }

        /// <summary>
        /// Answers the message boxes that the next actions show, in order, and records their texts.
        /// </summary>
        internal static MessageBoxAnswers Answer(params DialogResult[] _answers)
        {
            return new MessageBoxAnswers(_answers);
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

    internal sealed class MessageBoxAnswers : IDisposable
    {
        private readonly System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer();
        private readonly DialogResult[] m_answers;
        internal readonly System.Collections.Generic.List<string> Texts = new System.Collections.Generic.List<string>();

        internal MessageBoxAnswers(DialogResult[] _answers)
        {
            m_answers = _answers;
            m_timer.Interval = 50;
            m_timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                if (box == null) return;
                Texts.Add(Ui.Get<string>(box, "msgbox_text"));
                box.DialogResult = Texts.Count <= m_answers.Length ? m_answers[Texts.Count - 1] : DialogResult.Cancel;
            };
            m_timer.Start();
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }
    }
}
