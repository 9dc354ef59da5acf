/*
 * Holds one PowerOfflineData per decoded power element, keyed by element. The constructor prefills
 * fifteen entries, the same elements PowerGroup uses except Signal_Strength_value. AddValue
 * records a new reading for a known element and ignores unknown ones. ResetValues empties the
 * value histories but leaves CurValue and the display fields untouched.
 */
using System;
using System.Collections.Generic;

namespace AppFrameWork.PacketStreaming.PowerData
{
    public class PowerTransferOfflineInfo
    {
        /// <summary>
        /// Entries are created once in the constructor, and later calls only update entries that
        /// already exist.
        /// </summary>
        public Dictionary<MsgDecodedEnum, PowerOfflineData> PowerTransferOffDatas;

        public PowerTransferOfflineInfo()
        {
            PowerTransferOffDatas = new Dictionary<MsgDecodedEnum, PowerOfflineData>();

            // Prefilling here lets AddValue work straight after construction, with no separate
            // setup call.
            SetDefaultValues();
        }

        private void SetDefaultValues()
        {
            MsgDecodedEnum msgEnum = MsgDecodedEnum.NONE;

            msgEnum = MsgDecodedEnum.Received_Power_Value;
            AddDefValue(msgEnum);

            msgEnum = MsgDecodedEnum.PRECT;
            AddDefValue(msgEnum);

            msgEnum = MsgDecodedEnum.Negotiable_Load_Power;
            AddDefValue(msgEnum);

            msgEnum = MsgDecodedEnum.MPLA_Tx_Power;
            AddDefValue(msgEnum);

            msgEnum = MsgDecodedEnum.AC_Current;
            AddDefValue(msgEnum);

            msgEnum = MsgDecodedEnum.FPDI_Frequency;
            AddDefValue(msgEnum);

            msgEnum = MsgDecodedEnum.FPDI_Duty;
            AddDefValue(msgEnum);

            msgEnum = MsgDecodedEnum.FPDI_Phase;
            AddDefValue(msgEnum);

            msgEnum = MsgDecodedEnum.Control_Error_Value;
            AddDefValue(msgEnum);

            msgEnum = MsgDecodedEnum.PFO_Limit_Above_10W;
            AddDefValue(msgEnum);

            msgEnum = MsgDecodedEnum.DC_Voltage;
            AddDefValue(msgEnum);

            msgEnum = MsgDecodedEnum.DC_Current;
            AddDefValue(msgEnum);

            msgEnum = MsgDecodedEnum.Pfm_Loss;
            AddDefValue(msgEnum);

            msgEnum = MsgDecodedEnum.PCircuit_Loss;
            AddDefValue(msgEnum);

            msgEnum = MsgDecodedEnum.PCoil_Loss;
            AddDefValue(msgEnum);
        }

        private void AddDefValue(MsgDecodedEnum decodedEnum)
        {
            // Adding a key that is already present would throw, so this guard makes repeated
            // registration of an element a no-op.
            if (!PowerTransferOffDatas.ContainsKey(decodedEnum))
            {
                PowerTransferOffDatas.Add(decodedEnum, new PowerOfflineData(decodedEnum));
            }
        }

        public void AddValue(MsgDecodedEnum decodedEnum,double yChartValue)
        {
            try
            {
                // Elements that were not prefilled, such as Signal_Strength_value, are silently
                // dropped.
                if (PowerTransferOffDatas.ContainsKey(decodedEnum))
                {
                    PowerOfflineData pwrOffData = PowerTransferOffDatas[decodedEnum];

                    if (pwrOffData != null)
                    {
                        // CurValue keeps only the latest reading, while Values accumulates every
                        // one.
                        pwrOffData.CurValue = yChartValue;
                        // "0.##" rounds to at most two decimals and drops trailing zeros, so
                        // 3.14159 gives "3.14" and 5.0 gives "5". The decimal separator follows
                        // the current culture.
                        pwrOffData.Values.Add(yChartValue.ToString("0.##"));
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERRLOG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        public void ResetValues()
        {
            try
            {
                // Works on the instance held by FWAppObj.FWHost.PowerTransOfflineInfo rather than
                // on this one, so this object's histories are cleared only when that property
                // refers to it. The null checks make the call do nothing if the host has no
                // instance yet.
                if(FWAppObj.FWHost.PowerTransOfflineInfo!=null && FWAppObj.FWHost.PowerTransOfflineInfo.PowerTransferOffDatas!= null)
                {
                    foreach (MsgDecodedEnum msgEnum in FWAppObj.FWHost.PowerTransOfflineInfo.PowerTransferOffDatas.Keys)
                    {
                        FWAppObj.FWHost.PowerTransOfflineInfo.PowerTransferOffDatas[msgEnum].Values.Clear();
                    }
                }
              
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERRLOG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }
    }
}
