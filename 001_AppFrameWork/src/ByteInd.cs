namespace AppFrameWork
{
    /// <summary>
    /// Single-byte values are the index plus one, so B5 is 0x6; NONE is zero, the default.
    /// </summary>
    public enum ByteInd
    {
        NONE = 0x0,
        B0 = 0x1,
        B1 = 0x2,
        B2 = 0x3,
        B3 = 0x4,
        B4 = 0x5,
        B5 = 0x6,
        B6 = 0x7,
        B7 = 0x8,
        B8 = 0x9,
        B9 = 0xA,
        B10 = 0xB,
        B11 = 0xC,
        B12 = 0xD,
        B13 = 0xE,
        B14 = 0xF,
        B15 = 0x10,
        B16 = 0x11,
        B17 = 0x12,
        B18 = 0x13,
        B19 = 0x14,
        B20 = 0x15,
        B21 = 0x16,
        B22 = 0x17,
        B23 = 0x18,
        B24 = 0x19,
        /// <summary>
        /// Ranges follow no byte order (B1_B4 comes before B1_B3), so no byte index can be derived
        /// from their values.
        /// </summary>
        B1_B2 = 0x1A,
        B1_B4 = 0x1B,
        B1_B3 = 0x1C,
        B2_B3 = 0x1D,
        B3_B6 = 0x1E,
        B0_B2 = 0x1F,
        B3_B4 = 0x20,
        B3_B5 = 0x21,
        B0_B7 = 0x22,
        B0_B1 = 0x23,
        B4_B5 = 0x24,
        B4_B6 = 0x25,
        B5_B6 = 0x26,
        B6_B7 = 0x27,
        B6_B8 = 0x28,
        B7_B8 = 0x29,
        B7_B12 = 0x2A,
        B8_B9 = 0x2B,
        B7_B9 = 0x2C,
        B3_B8 = 0x2D,
    }
}
