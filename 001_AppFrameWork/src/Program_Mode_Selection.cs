namespace AppFrameWork
{
    /// <summary>
    /// Boot is 1 and Program is 2; 0 names no mode.
    /// </summary>
    public enum Program_Mode_Selection
    {
        Boot = 0x0001, //Program Mode Selection as Boot
        Program = 0x0002 //Program Mode Selection as Program
        , SMBL = 0x3
        , FMBL = 0x4
    }
}
