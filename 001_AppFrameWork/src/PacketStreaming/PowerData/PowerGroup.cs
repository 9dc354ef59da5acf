/*
 * Builds placeholder PowerData entries for one message type. AddDefaultValues picks the decoded
 * elements for that type, collects them in a temporary list and appends them to PowerDatas.
 * Message types without a case add nothing. Each call appends a fresh set, so calling twice for
 * the same type doubles its entries. Any exception is logged rather than rethrown, which leaves
 * PowerDatas as it was before the call.
 */
using System;
using System.Collections.Generic;

namespace AppFrameWork.PacketStreaming.PowerData
{
    public class PowerGroup
    {
        /// <summary>
        /// Public and only ever appended to here: nothing in this class clears or deduplicates it.
        /// </summary>
        public List<PowerData> PowerDatas;

        public PowerGroup()
        {
            PowerDatas = new List<PowerData>();
        }

        /// <summary>
        /// Entries added per type are 4 for Extended_Control_Error, 10 for Power_Loss_Accounting,
        /// and 1 each for Extended_Power_Transmitter_Extended_Capabilities and Signal_Strength.
        /// </summary>
        public void AddDefaultValues(MsgType msgType)
        {
            try
            {
                // Entries are gathered locally first, so if a PowerData constructor throws partway
                // through, none of the partial set reaches PowerDatas.
                List<PowerData> powerDatas = new List<PowerData>();

                switch (msgType)
                {
                    case MsgType.Extended_Control_Error:
                        PowerData pwrData = new PowerData(MsgDecodedEnum.FPDI_Frequency);
                        powerDatas.Add(pwrData);

                        PowerData pwrData1 = new PowerData(MsgDecodedEnum.FPDI_Duty);
                        powerDatas.Add(pwrData1);

                        PowerData pwrData2 = new PowerData(MsgDecodedEnum.FPDI_Phase);
                        powerDatas.Add(pwrData2);

                        PowerData pwrData5 = new PowerData(MsgDecodedEnum.Control_Error_Value);
                        powerDatas.Add(pwrData5);

                        break;

                    case MsgType.Power_Loss_Accounting:
                        PowerData pwrData3 = new PowerData(MsgDecodedEnum.PRECT);
                        powerDatas.Add(pwrData3);

                        PowerData pwrData4 = new PowerData(MsgDecodedEnum.Received_Power_Value);
                        powerDatas.Add(pwrData4);

                        PowerData pwrData6 = new PowerData(MsgDecodedEnum.AC_Current);
                        powerDatas.Add(pwrData6);

                        PowerData pwrData7 = new PowerData(MsgDecodedEnum.DC_Current);
                        powerDatas.Add(pwrData7);

                        PowerData pwrData8 = new PowerData(MsgDecodedEnum.PCircuit_Loss);
                        powerDatas.Add(pwrData8);

                        PowerData pwrData9 = new PowerData(MsgDecodedEnum.PCoil_Loss);
                        powerDatas.Add(pwrData9);

                        PowerData pwrData10 = new PowerData(MsgDecodedEnum.Pfm_Loss);
                        powerDatas.Add(pwrData10);

                        PowerData pwrData11 = new PowerData(MsgDecodedEnum.DC_Voltage);
                        powerDatas.Add(pwrData11);

                        PowerData pwrData12 = new PowerData(MsgDecodedEnum.MPLA_Tx_Power);
                        powerDatas.Add(pwrData12);

                        PowerData pwrData13 = new PowerData(MsgDecodedEnum.PFO_Limit_Above_10W);
                        powerDatas.Add(pwrData13);
                        break;

                    case MsgType.Extended_Power_Transmitter_Extended_Capabilities:
                        PowerData pwrData14 = new PowerData(MsgDecodedEnum.Negotiable_Load_Power);
                        powerDatas.Add(pwrData14);
                        break;

                    case MsgType.Signal_Strength:
                        PowerData pwrData15 = new PowerData(MsgDecodedEnum.Signal_Strength_value);
                        powerDatas.Add(pwrData15);
                        break;

                    default:
                        break;
                }

                // Skips the append for types that fall to the default case and produce an empty
                // list.
                if (powerDatas.Count > 0)
                {
                    PowerDatas.AddRange(powerDatas);
                }
            }
            catch (Exception ex)
            {
                // The log text is the method name joined directly to the exception text, and the
                // caller gets no failure signal.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERRLOG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }
    }
}
