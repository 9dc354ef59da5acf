namespace AppFrameWork
{
    /// <summary>
    /// Byte order of a multi-byte field.
    /// </summary>
    public enum ByteOrder_Type
    {
        LittleEndian,
        BigEndian
    }
}
