using System.Collections.Generic;
using AppFrameWork;

namespace QiDataModelTPR
{
    /// <summary>
    /// Timing budget of the custom-mode packet sequences (ms): a sequence is sent inside the
    /// 250 ms window after the sync pulse, the media init timeout and the packets. A sequence whose
    /// remaining gap falls below MinT_IntrpInms crosses T_interval and is not sent.
    /// </summary>
    public static class GlobalParams
    {
        public const double QiMediaInitTimeoutInms = 20;
        public const double MinT_IntrpInms = 0;
    }

    /// <summary>
    /// Packet IDs of the custom-mode sequences, in MsgType values.
    /// </summary>
    public enum MSG_ID
    {
        MSG_MPP_SRQ_POSTNEG = (int)MsgType.SRQ_MPP
    }

    /// <summary>
    /// Sub-sample of the exerciser's signal capture: the command (Qi packet) capture at the
    /// standard sub-sample that the tests use.
    /// </summary>
    public enum AnalogWaveform
    {
        Command = 223
    }

    /// <summary>
    /// Value of the Dploss status assertion: the bit is set while dploss is active.
    /// </summary>
    public enum Setbit_DplossState
    {
        Dploss_Active = 1
    }

    /// <summary>
    /// How a sub-test is added to its parent: Reversechk adds it with its own verdict.
    /// </summary>
    public static class RunVal
    {
        public const bool Reversechk = true;
    }

    /// <summary>
    /// Result of the MODECAP/MODEXCAP checks of one test: the power modes the PTx reports, and
    /// the verdict that a supported mode offers the expected power.
    /// </summary>
    public class PowerMode
    {
        public List<PowerModeElement> PowerModes = new List<PowerModeElement>();
        public bool FinalTestREsult = false;

        public void Updatetestresult(bool result)
        {
            FinalTestREsult = result;
        }
    }

    /// <summary>
    /// One power mode: its MODECAP field, whether the PTx supports it, and the MODEXCAP field that
    /// carries the mode's available power.
    /// </summary>
    public class PowerModeElement
    {
        public MsgDecodedEnum Mode;
        public MsgDecodedEnum ModePower = MsgDecodedEnum.ModeXCAP126;
        public bool IsSupported = false;

        public PowerModeElement(MsgDecodedEnum mode)
        {
            Mode = mode;
        }
    }
}
