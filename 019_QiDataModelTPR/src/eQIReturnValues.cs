namespace QiDataModelTPR
{
    /// <summary>
    /// Return codes of the QI_Helper packet verifiers; they return QI_NOT_OK, their verdict goes
    /// into the test result object.
    /// </summary>
    public enum eQIReturnValues
    {
        QI_NOT_OK = -1
    }
}
