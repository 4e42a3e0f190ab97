/*
 * Tests for the DFU utilities: reading DfuSe files built by DfuFile, parsing a flash descriptor
 * into sectors, and upgrading a device kept in a StubFolder whose flash file lists written bytes
 * by address. ReadFlash turns that listing back into bytes for comparison.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Torrovik.Dfu.Utils;
using Torrovik.DfuWinUsb;
using Xunit;

namespace Torrovik.Tests
{
    public class DfuTests
    {
        [Fact]
        public void ReaderReadsTargetsElementsAndSuffix()
        {
            var path = Path.GetTempFileName();
            DfuFile.Write(path, "Firmware", (0x08008000, new byte[] { 1, 2, 3 }), (0x08010000, new byte[] { 9, 8 }));

            var reader = new DfuReader(path);

            // Read returns the number of targets, one here.
            Assert.Equal(1, reader.Read());
            Assert.Equal("Firmware", reader.Targets[0].Name);
            // The suffix fields come back as DfuFile wrote them.
            Assert.Equal(0x0483, reader.Properties.Vid);
            Assert.Equal(0xDF11, reader.Properties.Pid);
            Assert.Equal(0x0200, reader.Properties.Version);
            // Image gives the elements in file order with their addresses and data.
            var image = reader.Targets[0].Image();
            Assert.Equal(new uint[] { 0x08008000, 0x08010000 }, image.Select(e => e.Address));
            Assert.Equal(new byte[] { 9, 8 }, image[1].Data);
        }

        [Fact]
        public void ReaderRejectsBadCrcAndWrongSignature()
        {
            var path = Path.GetTempFileName();
            DfuFile.Write(path, "Firmware", (0x08008000, new byte[] { 1, 2, 3 }));
            var bytes = File.ReadAllBytes(path);

            // The byte 20 from the end lies just ahead of the 16-byte suffix, so the signature
            // survives and only the CRC no longer matches.
            bytes[bytes.Length - 20] ^= 0xFF;
            File.WriteAllBytes(path, bytes);
            Assert.Contains("CRC", Assert.Throws<FormatException>(() => new DfuReader(path).Read()).Message);

            // XORing again restores that byte before the first signature byte is spoiled; the CRC
            // is not recomputed, so the test expects the signature failure to be the one reported.
            bytes[bytes.Length - 20] ^= 0xFF;
            bytes[0] = (byte)'X';
            File.WriteAllBytes(path, bytes);
            Assert.Contains("DfuSe", Assert.Throws<FormatException>(() => new DfuReader(path).Read()).Message);
        }

        [Fact]
        public void DescriptorGivesSectorsWithTheirWriteRights()
        {
            // Trace: two 16 KB sectors from 0x08000000 start at 0x08000000 and 0x08004000, the 128
            // KB sector at 0x08008000, and the 512-byte one at 0x08008000 + 0x20000 = 0x08028000;
            // the 'a' sectors come out read-only, the 'g' ones writable.
            var sectors = EepromDescriptor.Parse("@Internal Flash  /0x08000000/02*016Ka,01*128Kg,01*512Bg").Sectors;

            Assert.Equal(new long[] { 0x08000000, 0x08004000, 0x08008000, 0x08028000 }, sectors.Select(s => s.Start));
            Assert.Equal(new[] { true, true, false, false }, sectors.Select(s => s.ReadOnly));
            Assert.Equal(512, sectors[3].Size);
        }

        [Fact]
        public void UpgraderFlashesTheBootloaderFoundByDeviceManager()
        {
            using (var folder = new StubFolder("dfu"))
            {
                var path = folder.File("firmware.dfu");
                var image = DfuFile.Pattern(5000);
                var second = DfuFile.Pattern(300).Reverse().ToArray();
                // The second element holds different data, so writing or erasing the wrong range
                // would fail one of the comparisons below.
                DfuFile.Write(path, "Firmware", (0x08008000, image), (0x08010000, second));
                var reader = new DfuReader(path);
                reader.Read();
                var manager = new DeviceManager();
                manager.Find();
                var stages = new List<ProgressStage>();
                var upgrader = new Upgrader();
                upgrader.Progress += (s, e) => stages.Add(e.Stage);

                upgrader.Upgrade(manager.Devices.Single(), reader.Targets[0]);

                // Progress runs erase, write, verify, with four write reports for these two
                // elements.
                Assert.Equal(new[] { ProgressStage.Erase, ProgressStage.Write, ProgressStage.Verify }, stages.Distinct().ToArray());
                Assert.Equal(4, stages.Count(s => s == ProgressStage.Write));
                // After the upgrade the device has left dfu mode, so the search at the end finds
                // no bootloader.
                Assert.Equal("keyboard", folder.Read("mode").Trim());
                // Both elements stay: the second's writing erases nothing of the first.
                Assert.Equal(image, ReadFlash(folder.Read("flash"), 0x08008000, image.Length));
                Assert.Equal(second, ReadFlash(folder.Read("flash"), 0x08010000, second.Length));
                manager.Find();
                Assert.Empty(manager.Devices);
            }
        }

        [Fact]
        public void UpgraderRefusesAnImageBelowTheWritableSectors()
        {
            using (var folder = new StubFolder("dfu"))
            {
                var path = folder.File("firmware.dfu");
                // The element starts at the flash base, below the writable sectors; the upgrade
                // must throw and leave the device in dfu mode.
                DfuFile.Write(path, "Firmware", (0x08000000, DfuFile.Pattern(100)));
                var reader = new DfuReader(path);
                reader.Read();
                var manager = new DeviceManager();
                manager.Find();

                Assert.Throws<InvalidOperationException>(() => new Upgrader().Upgrade(manager.Devices[0], reader.Targets[0]));
                Assert.Equal("dfu", folder.Read("mode").Trim());
            }
        }

        /// <summary>
        /// Reads lines such as "08008000: 03 0A", all hex, into a map from address to byte
        /// (0x08008000 gets 3, 0x08008001 gets 10); later lines override earlier ones, and an
        /// address never written reads as 0xFF.
        /// </summary>
        static byte[] ReadFlash(string text, uint address, int length)
        {
            var flash = new Dictionary<uint, byte>();
            foreach (var line in text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = line.Split(':');
                var start = uint.Parse(parts[0], NumberStyles.HexNumber);
                var bytes = parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (uint i = 0; i < bytes.Length; i++)
                    flash[start + i] = byte.Parse(bytes[i], NumberStyles.HexNumber);
            }
            return Enumerable.Range(0, length).Select(i => flash.TryGetValue(address + (uint)i, out var b) ? b : (byte)0xFF).ToArray();
        }
    }
}
