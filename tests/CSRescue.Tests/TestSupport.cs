using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CS.Base.Doc;
using Xunit;

// The forms, the platform's settings and the simulation are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CS.Rescue.Tests
{
    /// <summary>A fresh copy of the repository's data tree, set as the platform's root.</summary>
    static class TestData
    {
        public static string RepoRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!Directory.Exists(Path.Combine(dir.FullName, "data", "Media"))) dir = dir.Parent;
                return dir.FullName;
            }
        }

        public static string Fresh()
        {
            string root = Path.Combine(Path.GetTempPath(), "csr-data-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(RepoRoot, "data"), root);
            Environment.SetEnvironmentVariable(CSF.RootSetting, root);
            CSF.bSuperTeam = false;
            CSF.Init("Rescue 2018", "User", 1);
            return root;
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }

    /// <summary>
    /// Answers the modal dialogs and message boxes that the code under test opens on this thread:
    /// each handler is offered every open form that is not among the forms open before, and says
    /// whether it dealt with it. The text of each message box seen is kept.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        readonly Timer timer = new Timer { Interval = 50 };
        readonly HashSet<Form> before;
        readonly List<Func<Form, bool>> handlers = new List<Func<Form, bool>>();
        public readonly List<string> Messages = new List<string>();

        public Dialogs()
        {
            before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            timer.Tick += delegate { Scan(); };
            timer.Start();
        }

        /// <summary>Message boxes are answered by clicking the button with this text.</summary>
        public Dialogs Answer(string button)
        {
            handlers.Add(form =>
            {
                if (!form.GetType().Name.Contains("MessageBox")) return false;
                Messages.Add(string.Join(" ", form.GetType()
                    .GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form))));
                Click(form, button);
                return true;
            });
            return this;
        }

        /// <summary>A dialog of type T is handed to the action once it shows.</summary>
        public Dialogs On<T>(Action<T> action) where T : Form
        {
            handlers.Add(form =>
            {
                if (!(form is T)) return false;
                action((T)form);
                return true;
            });
            return this;
        }

        void Scan()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (before.Contains(form) || !form.Visible || form.IsDisposed) continue;
                before.Add(form);
                foreach (var handler in handlers) if (handler(form)) break;
            }
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control inner in AllControls(c)) yield return inner;
            }
        }

        public static void Click(Form form, string text)
        {
            Button button = AllControls(form).OfType<Button>().First(b => b.Text.Replace("&", "") == text);
            button.PerformClick();
        }

        /// <summary>Runs the message loop for the given time, so timers tick and dialogs show.</summary>
        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(5); }
        }

        public void Dispose() { timer.Stop(); timer.Dispose(); }

        /// <summary>
        /// Answers a message box that another thread shows, by clicking the button with this text;
        /// false when none shows within the time.
        /// </summary>
        public static bool AnswerOtherThread(string button, int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name.Contains("MessageBox"));
                if (box != null && box.IsHandleCreated)
                {
                    box.BeginInvoke((MethodInvoker)delegate { Click(box, button); });
                    return true;
                }
                System.Threading.Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>Holds or releases the Ctrl key, as Control.ModifierKeys reads it.</summary>
        public static void HoldControl(bool held)
        {
            var flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            object driver = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI").GetField("driver", flags).GetValue(null);
            object keyboard = driver.GetType().GetField("Keyboard", flags).GetValue(driver);
            var table = (byte[])keyboard.GetType().GetField("key_state_table", flags).GetValue(keyboard);
            table[(int)Keys.ControlKey] = (byte)(held ? 0x80 : 0);
        }
    }
}
