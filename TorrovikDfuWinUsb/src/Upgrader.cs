using System;
using System.Linq;
using Torrovik.Dfu.Utils;

namespace Torrovik.DfuWinUsb
{
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(ProgressStage stage, int x, int n)
        {
            Stage = stage;
            Current = x;
            Total = n;
        }
        public ProgressStage Stage { get; set; }
        public int Current { get; set; }
        public int Total { get; set; }
    }
    public class Upgrader
    {
        public event EventHandler<ProgressEventArgs> Progress;

        /// <summary>
        /// Sequence: return to idle, erase every writable sector, write the image in blocks, abort
        /// to idle, read back and compare, then detach.
        /// </summary>
        public void Upgrade(Device device, Target target)
        {
            device.Open();

            // The device is closed also when a check, the verify or the device itself fails.
            try
            {
                // put into idle state if required
                if (device.Status() != DfuState.DfuIdle)
                    device.ResetToIdle();

                // The sector list comes from the text of the first interface's string descriptor;
                // read-only sectors are left out.
                var sectors = EepromDescriptor.Parse(device.DefaultConfiguration.Interfaces[0].Description()).Sectors.Where(x => !x.ReadOnly).ToList();

                var erased = false;
                foreach (var element in target.Image())
                {
                    // check if address is at the start of the first sector
                    if (element.Address < sectors.First().Start)
                        throw new InvalidOperationException("Firmware start address not matching the start of the programmable memory");

                    // erase sectors, once before the first element, so later elements keep what the
                    // earlier ones wrote
                    for (int i = 0; !erased && i < sectors.Count; ++i)
                    {
                        var sector = sectors[i];
                        Progress?.Invoke(this, new ProgressEventArgs(ProgressStage.Erase, i, sectors.Count));
                        device.EraseSector((uint)sector.Start);
                    }
                    erased = true;

                    // write data
                    device.SetAddress(element.Address);
                    var size = device.DefaultConfiguration.TransferSize;
                    // For example 2500 bytes with a transfer size of 1024 gives 3 blocks, the last one
                    // carrying 452 bytes.
                    var count = (int)Math.Ceiling(element.Data.Count / (double)size);

                    for (int i = 0; i < count; ++i)
                    {
                        Progress?.Invoke(this, new ProgressEventArgs(ProgressStage.Write, i + 1, count));

                        device.Write(i, element.Data.Skip(i * size).Take(size).ToArray());
                    }

                    // switch back to idle and verify
                    device.ResetToIdle();

                    for (int i = 0; i < count; ++i)
                    {
                        Progress?.Invoke(this, new ProgressEventArgs(ProgressStage.Verify, i + 1, count));

                        var source = element.Data.Skip(i * size).Take(size).ToArray();
                        // The device may return a full block, so only the image's own byte count is
                        // compared.
                        var output = device.Read(i).Take(source.Length).ToArray();

                        if (!output.SequenceEqual(source))
                            throw new InvalidOperationException("**** Verifcation failed ****");
                    }

                    // uploads leave the device in upload idle; the next element's download and the
                    // detach need idle
                    device.ResetToIdle();
                }

                device.Detach();
            }
            finally
            {
                device.Close();
            }
        }
    }
}
