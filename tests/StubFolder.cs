/*
 * Gives each test its own temporary folder for exchanging files with the keyboard stub, with the
 * folder's path published in KEYBOARD_STUB_DIR until Dispose clears it and deletes the folder.
 * Tests run one at a time, since that variable and the working directory are process-wide.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torrovik.Tests
{
    /// <summary>
    /// A fresh stand-ins' shared folder, named by KEYBOARD_STUB_DIR for the time of one test.
    /// </summary>
    public sealed class StubFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "kbstub-" + Guid.NewGuid().ToString("N"));

        public StubFolder(string mode)
        {
            Directory.CreateDirectory(Path);
            // Mode is written first and names the state the stub starts in, such as keyboard.
            Write("mode", mode);
            Environment.SetEnvironmentVariable("KEYBOARD_STUB_DIR", Path);
        }

        public void Write(string name, string text) => System.IO.File.WriteAllText(File(name), text);

        /// <summary>
        /// A file not yet written reads as an empty string.
        /// </summary>
        public string Read(string name) => System.IO.File.Exists(File(name)) ? System.IO.File.ReadAllText(File(name)) : "";

        public string File(string name) => System.IO.Path.Combine(Path, name);

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("KEYBOARD_STUB_DIR", null);
            Directory.Delete(Path, true);
        }
    }
}
