/*
 * Upgrades the keyboard firmware over USB DFU in three steps. The button asks the active device to
 * drop to its bootloader. Search then waits for an optional delay, scans for DFU devices and
 * raises DfuFound with the count. Perform writes the highest-numbered firmware file from the
 * firmware folder to the first DFU device found and shows the stage and percent from the
 * upgrader's Progress events. Perform uses Devices[0], so it needs a Search that found at least
 * one device; with an empty list, the error is shown in a message box.
 */
using Torrovik.Dfu.Utils;
using Torrovik.DfuWinUsb;
using Torrovik.Keyboard.Core.Device;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Torrovik.Keyboard.Programmer
{
    public partial class ControlUpgrade : UserControl
    {
        private readonly PathManager _pathManager;

        /// <summary>
        /// Holds the devices found by the last Find; Perform reads the first of them.
        /// </summary>
        private DfuWinUsb.DeviceManager _deviceManager = new DfuWinUsb.DeviceManager();

        public ControlUpgrade()
        {
            _pathManager = Program.ServiceProvider.GetRequiredService<PathManager>();
            InitializeComponent();
            panelUpgradeProgress.Visible = false;
        }

        private void buttonUpgrade_Click(object sender, EventArgs e)
        {
            // Without an active device, the click does nothing.
            if (Core.Device.DeviceManager.Instance.ActiveDevice == null)
            {
                return;
            }

            var device = Core.Device.DeviceManager.Instance.ActiveDevice;

            // The device is closed in finally whether or not the drop to the bootloader throws;
            // any failure is shown as an error box.
            device.Open();
            try
            {
                device.DropToBootloader();
            }
            catch (Exception x)
            {
                MessageBox.Show($"Upgrade - {x.Message}", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                device.Close();
            }
        }

        [Category("Behavior")]
        [Browsable(true)]
        public event EventHandler<DfuEventArgs> DfuFound;

        /// <summary>
        /// The semaphore is static with one slot, so at most one upgrade runs across all instances.
        /// WaitAsync(0) returns at once, and a Perform call made while another is running simply
        /// returns.
        /// </summary>
        static SemaphoreSlim _upgradeSemaphore = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Because this is async void, no caller can await it or catch its errors, so every
        /// exception is shown here. With the default of 0 the search does not wait.
        /// </summary>
        public async void Search(int msWaitBeforeSearch = 0)
        {
            try
            {
                DebugLog.Log("Start search for USB DFU Device");
                await Task.Delay(msWaitBeforeSearch);
                DebugLog.Log("after await");

                _deviceManager.Find();



                DfuFound?.Invoke(this, new DfuEventArgs { Found = _deviceManager.Devices.Count });
            }
            catch (Exception x)
            {
                MessageBox.Show(x.ToString());
            }
        }

        public async void Perform()
        {
            if (!(await _upgradeSemaphore.WaitAsync(0)))
            {
                return;
            }

            // Panels are swapped for the duration of the upgrade and swapped back after the task
            // ends.
            panelUpgradeNow.Visible = false;
            panelUpgradeProgress.Visible = true;

            DebugLog.Log("Perform upgrade");

            var upgrader = new Upgrader();
            upgrader.Progress += Upgrader_Progress;

            // The firmware is read and flashed off the UI thread. Their exceptions are caught
            // inside, so a missing firmware or a failed flash still restores the panels and
            // releases the semaphore.
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    var firmware = GetLatestFirmware();

                    // Only the first DFU device and only the first target in the firmware file are
                    // used.
                    upgrader.Upgrade(_deviceManager.Devices[0], firmware.Targets[0]);
                }
                catch (Exception x)
                {
                    MessageBox.Show($"Upgrader - {x.Message}", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });

            upgrader.Progress -= Upgrader_Progress;
            DebugLog.Log("Perform end");

            panelUpgradeNow.Visible = true;
            panelUpgradeProgress.Visible = false;

            // Released last, so a new Perform cannot start before the panels are restored.
            _upgradeSemaphore.Release();
        }

        public DfuReader GetLatestFirmware()
        {
            var versionPaths = new Dictionary<int, string>();

            // Files named DEL984_*.dfu are read, and the trailing digits of the base name give the
            // version: DEL984_12.dfu gives 12. Names without trailing digits are skipped, and two
            // files with the same number, such as _7 and _007, make Add throw.
            foreach (var file in Directory.EnumerateFiles(_pathManager.Firmwares, "DEL984_*.dfu"))
            {
                var match = Regex.Match(Path.GetFileNameWithoutExtension(file), @"\d+$");
                if (match.Success)
                {
                    versionPaths.Add(int.Parse(match.Value), file);
                }
            }

            // The highest version wins, so 9 and 12 give 12. With no matching file, FirstOrDefault
            // gives null and the method returns null.
            var path =
                (from v in versionPaths
                 orderby v.Key descending
                 select v.Value)
                .FirstOrDefault();

            if (String.IsNullOrEmpty(path))
            {
                return null;
            }

            var reader = new DfuReader(path);
            // The reader is returned only when Read reports more than zero; otherwise the result
            // is null.
            if (reader.Read() > 0)
            {
                return reader;
            }

            return null;
        }

        private void Upgrader_Progress(object sender, ProgressEventArgs e)
        {
            // Upgrade runs inside a task, so Progress can arrive off the UI thread; the handler
            // then calls itself again through Invoke before touching any controls.
            if (InvokeRequired)
            {
                Invoke(new Action<object, ProgressEventArgs>(Upgrader_Progress), sender, e);
                return;
            }

            // Any stage not listed keeps the previous label text.
            switch (e.Stage)
            {
                case ProgressStage.Erase:
                    labelStage.Text = "Erasing...";
                    break;
                case ProgressStage.Write:
                    labelStage.Text = "Programming...";
                    break;
                case ProgressStage.Verify:
                    labelStage.Text = "Verifying...";
                    break;
            }

            // The percent is Current over Total, truncated: 37 of 200 gives 18.5, which becomes
            // 18.
            progressBar1.Value = (int)(((float)e.Current / e.Total) * 100d);
            DebugLog.Log($"Progress {labelStage.Text} {progressBar1.Value}");
        }
    }
}
