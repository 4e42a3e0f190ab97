/*
 * Report ids placed in byte 0 of each feature report that Device sends or reads; Reset serves both
 * reset actions.
 */
namespace Torrovik.Keyboard.Core.Device
{
    public enum ReportId : byte
    {
        SerialNumber = 0b_0000_0001,
        FirmwareVersion = 0b_0000_0010,
        KeyCode = 0b_0000_0011,
        ProductName = 0b_0000_0100,
        Commit = 0b_0000_0101,
        MapName = 0b_0000_0110,
        KeyGroup = 0b_0000_0111,
        Reset = 0b_0111_0101
    }
}
