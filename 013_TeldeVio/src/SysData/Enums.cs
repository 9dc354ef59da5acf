/*
 * Value sets for the system-data code: channel numbers 1 to 3, a two-state step flag,
 * resistive-load selections and two power-supply kinds.
 */
namespace TelroTra.SysData
{
    public enum RigolChannels
    {
        Channel1=1,
        Channel2=2,
        Channel3=3
    }
    public enum StepIncDec
    {
        Disable=0,
        Enable=0x11 
    }
    public enum ResLoadSel
    {
        NONE=0,
        RLS_RL1_33Ohm=1,
        RLS_RL2_220Ohm=2,
        RLS_RL3_2O40hm=3
    }
    public enum PowerSupplyType { Keysight, Rigol }
}
