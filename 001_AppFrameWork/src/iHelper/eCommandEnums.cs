namespace iHelper
{
    // USB Enums

    /// <summary>
    /// Defining USB communication device class
    /// </summary>
    public enum USBEmulators
    {
        //USB1 Emulator
        USB1 = 0x4003ACB0,

        //USB2 Emulator
        USB2 = 0x40048580,

        //USB3 OR HID Emulator
        USB3 = 0x1FC9

    }

    /// <summary>
    /// Defining USB HID
    /// </summary>
    public enum USBHID
    {
        //USB3 OR HID Emulator
        HID = 0x1FC9
    }

    /// <summary>
    /// Defining USB Hex Values
    /// </summary>
    public enum HEXValues
    {
        /// <summary>
        /// Values are 16-bit codes sent to the USB device.
        /// </summary>
        C9             = 0x00C9,
        /// <summary>
        /// 0x0303 pairs 0x03, the RampRead code of ControlAction, in both bytes.
        /// </summary>
        ReadRampHex    = 0x0303,
        /// <summary>
        /// 0x0308 pairs 0x03 with 0x08, the StartMeasure code of ControlAction.
        /// </summary>
        SetMeasureHex  = 0x0308,
    }

    // Factory mode Exerciser Enums

    /// <summary>
    /// Look up execution status in Factory mode over high speed communication
    /// </summary>
    public enum ExecutionChar
    {
        // Exerciser generated char in Hex for Pass
        ExeSuccessFactoryModeChar = 0x50,

        // Exerciser generated char in Hex for Fail
        ExeFailFactoryModeChar = 0x46

    }
}
