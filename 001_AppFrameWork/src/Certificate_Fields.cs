namespace AppFrameWork
{
    /// <summary>
    /// Used in Auth chap
    /// </summary>
    public enum Certificate_Fields
    {
        /// <summary>
        /// Implicit values 0 to 2 follow declaration order; append new fields.
        /// </summary>
        Status_polling,
        Read_API,
        Clear_Status,
    }
}
