namespace AppFrameWork
{
    /// <summary>
    /// Used in Auth chap
    /// </summary>
    public enum Certificate_Data_Type
    {
        /// <summary>
        /// Values are set explicitly, so reordering members keeps 0 and 1.
        /// </summary>
        Manufacturer_Certificate_Data = 0,
        Product_Unit_Certificate_Data = 1
    }
}
