/*
 * Holds the constants that Device uses: DFU request codes, DFU state values, the 6-byte GETSTATUS
 * reply layout, and a Command record. Device fills Command and then passes its Request, Value,
 * Index and Length into a ControlRead or ControlWrite call.
 */
using System;

namespace Torrovik.DfuWinUsb
{
    #region DFU Constants

    /// <summary>
    /// These are the bRequest codes of the DFU class requests.
    /// </summary>
    enum DfuCommand
    {
        Detach = 0,
        Download = 1,
        Upload = 2,
        GetStatus = 3,
        ClearStatus = 4,
        GetState = 5,
        Abort = 6
    }

    /// <summary>
    /// Status casts the state byte straight to this enum, so a byte with no named member still
    /// comes back as a DfuState value.
    /// </summary>
    enum DfuState
    {
        Idle                = 0,
        Detach              = 1,
        DfuIdle             = 2,
        DfuDownloadSync     = 3,
        DfuDownloadBusy     = 4,
        DfuDownloadIdle     = 5,
        DfuManifestSync     = 6,
        DfuManifest         = 7,
        DfuManifestWaitReset = 8,
        DfuUploadIdle       = 9,
        DfuError            = 10,
        DfuUploadSync       = 0x91,
        DfuUploadBusy       = 0x92
    }

    /// <summary>
    /// Has six byte fields, so there is no padding and Marshal.SizeOf gives 6, matching the reply.
    /// The poll timeout is 24-bit little-endian, with A the low byte and C the high byte.
    /// </summary>
    struct DfuStatus
    {
        public byte Status;
        public byte PollTimeoutA;
        public byte PollTimeoutB;
        public byte PollTimeoutC;
        public byte State;
        public byte String;
    }

    #endregion

    #region IOCTL Constants

    enum IoFunction
    {
        GetConfigCount = 0x800,
        GetConfigDescription = 0x801,
        GetDeviceDescription = 0x802,
        GetStringDescription = 0x803,
        Config = 0x804,
        VendorRequest = 0x805,
        PipeControl = 0x806,
        SetTimeout = 0x807,
        SetEventDisconnect = 0x808,
        SetExclusiveOpen = 0x809,
        SetEventPowerResume = 0x80a,
        GetError = 0x80b,
        FramesBufferCount = 0x80c,
        SuspendControl = 0x80d
   };

    enum TransferDirection
    {
        Out = 0,
        In = 1
   };

    enum UsbRequestBlockFunction
    {
        VendorDevice = 0x17,
        VendorInterface = 0x18,
        VendorEndpoint = 0x19,
        VendorOther = 0x20,

        ClassDevice = 0x1a,
        ClassInterface = 0x1b,
        ClassEndpoint = 0x1c,
        ClassOther = 0x1f
   };

    /// <summary>
    /// Function and Direction are filled in by Device but never reach a transfer; only Request,
    /// Value, Index and Length are used.
    /// </summary>
    struct Command
    {
        public UInt16 Function;
        public UInt32 Direction;
        public Byte Request;
        public UInt16 Value;
        public UInt16 Index;
        public UInt32 Length;
    }

    #endregion
}
