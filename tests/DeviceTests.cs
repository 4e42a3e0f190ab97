/*
 * Tests of the Core device layer against a StubFolder whose files act as the keyboard. The
 * product, serial, firmware and map name files feed what a search reports, writes to the device
 * appear as text in files such as keys and groups, and the mode file moves it between keyboard and
 * dfu. Each test keeps its folder in a using block, so it is disposed at the end.
 */
using System;
using System.Linq;
using System.Threading;
using Torrovik.Keyboard.Core;
using Torrovik.Keyboard.Core.Device;
using Xunit;

namespace Torrovik.Tests
{
    /// <summary>
    /// Core's Windows calls, over the Windows API stand-in and its keyboard.
    /// </summary>
    public class DeviceTests
    {
        static StubFolder Keyboard()
        {
            var folder = new StubFolder("keyboard");
            // Each value ends in a newline; the asserts on ProductName and the rest show the
            // device layer drops it.
            folder.Write("product", "Torrovik Keyboard\n");
            folder.Write("serial", "SN42\n");
            folder.Write("firmware", "1.2\n");
            folder.Write("mapname", "Factory\n");
            folder.Write("numlock", "off\n");
            return folder;
        }

        /// <summary>
        /// Runs one immediate search and waits up to five seconds for its Changed event, returning
        /// null if none comes. The handler is detached again so later searches are not caught.
        /// </summary>
        static DeviceChangeEventArgs Search()
        {
            DeviceChangeEventArgs args = null;
            var done = new ManualResetEventSlim();
            EventHandler<DeviceChangeEventArgs> handler = (s, e) => { args = e; done.Set(); };
            DeviceManager.Instance.Changed += handler;
            DeviceManager.Instance.Search(0);
            done.Wait(5000);
            DeviceManager.Instance.Changed -= handler;
            return args;
        }

        [Fact]
        public void SearchFindsTheKeyboardAndLosesItWhenItLeaves()
        {
            using (var folder = Keyboard())
            {
                // Clearing the manager's known devices makes the keyboard count as newly added
                // even if an earlier test found it.
                DeviceManager.Instance.Clear();

                var found = Search().Added.Single();

                Assert.Contains("mi_01", found.Path);
                Assert.Equal("Torrovik Keyboard", found.ProductName);
                Assert.Equal("SN42", found.SerialNumber);
                Assert.Equal("Factory", found.MapName);
                Assert.Equal("1.2", found.Firmware);

                // Switching the folder to dfu mode makes the keyboard vanish, so the next search
                // reports it removed under the same path.
                folder.Write("mode", "dfu\n");
                var args = Search();
                Assert.Empty(args.Added);
                Assert.Equal(found.Path, args.Removed.Single().Path);
            }
        }

        [Fact]
        public void DeviceReportsReachTheKeyboard()
        {
            using (var folder = Keyboard())
            {
                var device = Device.FindDevices(0x173E, 0x005A, 1).Single();
                Assert.True(device.Open());

                // The keys file shows the argument order: SetKeyMacro takes the macro slot, then
                // column and row, so (3, 4, 1) reads as col=4 row=1 macro=3.
                device.SetKeyCode(2, 1, Device.KeyType.Shift, 0x04);
                device.SetKeyMacro(3, 4, 1, new byte[] { 225, 5, 6 });
                device.SetKeyGroup(5, 1, 4, 1);
                device.Commit("Gaming");
                device.SetSerialNumber("AB123");
                device.SetProductName("My keyboard");
                // A raw report giving only column and row reads back as type 0 and code 0.
                device.SetFeatureReport(ReportId.KeyCode, 7, 8);

                Assert.Equal("col=2 row=1 type=1 code=4\ncol=4 row=1 macro=3 codes=225,5,6\ncol=7 row=8 type=0 code=0\n", folder.Read("keys"));
                Assert.Equal("col=5 row=1 parent=4,1\n", folder.Read("groups"));
                Assert.Equal("Gaming", folder.Read("mapname").Trim());
                Assert.Equal("AB123", folder.Read("serial").Trim());
                Assert.Equal("My keyboard", folder.Read("product").Trim());
                // A serial of five characters is accepted and one of ten is refused.
                Assert.Throws<NotSupportedException>(() => device.SetSerialNumber("0123456789"));

                device.ResetToBlank();
                Assert.Equal("", folder.Read("keys"));
                Assert.EndsWith("75\n", folder.Read("sent"));

                // Dropping to the bootloader switches the folder to dfu mode, where the DFU
                // manager then finds exactly one device.
                device.DropToBootloader();
                device.Close();
                Assert.Equal("dfu", folder.Read("mode").Trim());
                var bootloader = new DfuWinUsb.DeviceManager();
                bootloader.Find();
                Assert.Single(bootloader.Devices);
            }
        }

        [Fact]
        public void HookReportsKeyEventsAndNumlockTurnsOn()
        {
            using (var folder = Keyboard())
            {
                var hook = new KeyboardHook();
                var seen = new System.Collections.Concurrent.ConcurrentQueue<HookedEventArgs>();
                hook.KeyPressed += (s, e) => seen.Enqueue(e);
                // Started where there is no synchronization context, so events come in order on
                // the hook's own thread.
                System.Threading.Tasks.Task.Run(() => hook.Start()).Wait();

                // The events file gives the same key in hex and in decimal, and both come out as
                // code 65.
                folder.Write("events", "down 0x41\nup 65\n");
                // With numlock starting off, turning it on reaches the hook as a press and release
                // of code 144, after the two A events.
                NumlockToggler.Set(true);
                // Waits up to five seconds for all four events before stopping the hook.
                SpinWait.SpinUntil(() => seen.Count >= 4, 5000);
                hook.Stop();

                Assert.Equal("on", folder.Read("numlock").Trim());
                Assert.Equal(new[] { "65Down", "65Up", "144Down", "144Up" }, seen.Select(e => $"{e.Code}{e.Direction}").ToArray());
            }
        }
    }
}
