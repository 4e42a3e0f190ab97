/*
 * Starts the main window the way Program does, against a temporary program folder and a StubFolder
 * describing one connected keyboard. The program folder holds copies of the shipped definitions
 * and an empty Firmwares folder. The constructor keeps a set order: stub files and folders first,
 * then the working directory, then the static service provider and a cleared DeviceManager, and
 * only then Form1, which it pumps until the keyboard is listed. Tests reach the form's private
 * fields by name through Get, and Dispose undoes the process-wide changes before deleting the
 * folders.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Torrovik.Keyboard.Core;
using Torrovik.Keyboard.Core.Device;
using Torrovik.Keyboard.Programmer;
using Torrovik.Keyboard.Programmer.ServiceConfiguration;

namespace Torrovik.Tests
{
    /// <summary>
    /// The main window as Program starts it, over a program folder with the shipped definition and
    /// a stand-in folder with one keyboard.
    /// </summary>
    public sealed class ProgrammerWindow : IDisposable
    {
        /// <summary>
        /// The working directory at creation, restored by Dispose.
        /// </summary>
        readonly string _directory = Environment.CurrentDirectory;

        /// <summary>
        /// Created by a field initializer, so KEYBOARD_STUB_DIR is set before the constructor body
        /// runs.
        /// </summary>
        public StubFolder Stub { get; } = new StubFolder("keyboard");
        public string Root { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "programmer-" + Guid.NewGuid().ToString("N"));
        public Form1 Form { get; }
        /// <summary>
        /// Read from the form on each use rather than cached.
        /// </summary>
        public ControlKeyboard Keyboard => Get<ControlKeyboard>("keyboard");

        public ProgrammerWindow()
        {
            Stub.Write("product", "Torrovik Keyboard\n");
            Stub.Write("serial", "SN42\n");
            Stub.Write("mapname", "Factory\n");
            Stub.Write("numlock", "on\n");
            var shipped = System.IO.Path.Combine(RepositoryRoot(), "TorrovikKeyboardProgrammer", "Definitions");
            Directory.CreateDirectory(System.IO.Path.Combine(Root, "Definitions"));
            Directory.CreateDirectory(System.IO.Path.Combine(Root, "Firmwares"));
            foreach (var file in Directory.GetFiles(shipped))
                File.Copy(file, System.IO.Path.Combine(Root, "Definitions", System.IO.Path.GetFileName(file)));
            // PathManager takes the folder three above the working directory.
            Environment.CurrentDirectory = Directory.CreateDirectory(System.IO.Path.Combine(Root, "bin", "Debug", "net48")).FullName;

            // Program's static provider is set before Form1 is created.
            typeof(Program).GetProperty("ServiceProvider", BindingFlags.Static | BindingFlags.Public)
                .SetValue(null, new ServiceCollection().ConfigureTorrovikServices().BuildServiceProvider());
            // Clearing the shared DeviceManager drops devices left by an earlier test.
            DeviceManager.Instance.Clear();
            Form = new Form1();
            Form.Show();
            // The keyboard list fills on the message loop, so the constructor pumps until the one
            // stub keyboard appears.
            PumpUntil(() => Get<ComboBox>("comboBoxKeyboards").Items.Count == 1);
        }

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelled field fails here with a
        /// NullReferenceException.
        /// </summary>
        public T Get<T>(string field) => (T)typeof(Form1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

        /// <summary>
        /// Single throws when no key, or more than one key, has the legend.
        /// </summary>
        public Key KeyNamed(string legend) => Keyboard.AllKeys().Single(k => k.Legend == legend);

        /// <summary>
        /// Clicks the keyboard control at x, y as the mouse does.
        /// </summary>
        public void Click(int x, int y)
        {
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Keyboard, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        /// <summary>
        /// Pumps messages every 10 ms until the condition holds or the time runs out; a timeout
        /// returns silently, so callers assert afterwards, and the last DoEvents handles messages
        /// queued after the final check.
        /// </summary>
        public static void PumpUntil(Func<bool> condition, int milliseconds = 10000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Application.DoEvents();
        }

        static string RepositoryRoot()
        {
            var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test binaries to the folder that contains
            // TorrovikKeyboardProgrammer; past the drive root Parent becomes null and the loop
            // throws.
            while (!Directory.Exists(System.IO.Path.Combine(directory.FullName, "TorrovikKeyboardProgrammer")))
                directory = directory.Parent;
            return directory.FullName;
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            // The working directory lies inside Root, and Windows will not delete a process's
            // current directory, so it is restored before the delete.
            Environment.CurrentDirectory = _directory;
            Stub.Dispose();
            Directory.Delete(Root, true);
        }
    }
}
