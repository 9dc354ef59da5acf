/*
 * Describes one decoded power element for offline display. It holds a label (PreText), a
 * zero-valued display string with a unit, a history of formatted values, the latest numeric value,
 * and two classification flags. The constructor first sets defaults: a " = 0 W" display, IsTPT
 * true and IsCommon false. A switch then overrides these per element. An element without a case
 * keeps the defaults and leaves PreText null.
 */
using System.Collections.Generic;

namespace AppFrameWork.PacketStreaming.PowerData
{
    public class PowerOfflineData
    {
        public MsgDecodedEnum ElementName { get; set; }

        public string DisplayText { get; set; }

        public string PreText { get; set; }

        /// <summary>
        /// Filled by PowerTransferOfflineInfo.AddValue with values rounded to at most two decimals,
        /// and emptied by its ResetValues.
        /// </summary>
        public List<string> Values { get; set; }

        public double CurValue { get; set; }

        /// <summary>
        /// The two flags are set independently: DC_Current ends with both true, while PRECT ends
        /// with both false.
        /// </summary>
        public bool IsTPT { get; set; }
        public bool IsCommon { get; set; } = false;

        public PowerOfflineData(MsgDecodedEnum elementName)
        {
            Values = new List<string>();
           
            // Watts is the default unit, so power elements such as PRECT, Pr and Pt need no
            // override here.
            DisplayText = " = 0 W";

            ElementName = elementName;

            IsTPT = true;

            switch (elementName)
            {
                case MsgDecodedEnum.PRECT:
                    PreText = "PRECT";
                    IsTPT = false;
                    break;

                case MsgDecodedEnum.FPDI_Frequency:
                    // 10.0 formats without decimals, so the label becomes "Frequency[Scale:10]".
                    PreText = "Frequency[Scale:" + 10.0.ToString() + "]";
                    DisplayText = " = 0 KHz";
                    break;

                case MsgDecodedEnum.FPDI_Duty:
                    PreText = "DUTY";
                    DisplayText = " = 0 %";
                    break;

                case MsgDecodedEnum.FPDI_Phase:
                    PreText = "Phase";
                    DisplayText = " = 0 °";
                    break;

                case MsgDecodedEnum.Control_Error_Value:
                    // The control error is shown without a unit, as " = 0".
                    PreText = "XCE";
                    DisplayText = " = 0";
                    IsTPT = false;
                    break;

                case MsgDecodedEnum.Received_Power_Value:
                    PreText = "Pr";
                    IsTPT = false;
                    break;

                case MsgDecodedEnum.Negotiable_Load_Power:
                    PreText = "PNEG";
                    IsTPT = false;
                    break;

                case MsgDecodedEnum.AC_Current:
                    PreText = "IAC";
                    DisplayText = " = 0 A";
                    break;

                case MsgDecodedEnum.DC_Current:
                    PreText = "IDC";
                    DisplayText = " = 0 A";
                    IsCommon = true;
                    break;

                case MsgDecodedEnum.PCircuit_Loss:
                    PreText = "PCircuit";
                    IsCommon = true;
                    break;

                case MsgDecodedEnum.PCoil_Loss:
                    PreText = "PCoil";
                    IsCommon = true;
                    break;

                case MsgDecodedEnum.Pfm_Loss:
                    PreText = "Pfm";
                    IsCommon = true;
                    break;

                case MsgDecodedEnum.MPLA_Tx_Power:
                    PreText = "Pt";
                    break;

                case MsgDecodedEnum.DC_Voltage:
                    PreText = "VDC";
                    DisplayText = " = 0 V";
                    IsCommon = true;
                    break;

                case MsgDecodedEnum.PFO_Limit_Above_10W:
                    PreText = "PFOAbove";
                    // Restates the " = 0 W" default explicitly.
                    DisplayText = " = 0 W";
                    IsCommon = true;
                    break;

                // Any other element, such as Signal_Strength_value, keeps a null PreText and the
                // watt display.
                default:
                    break;
            }
        }
    }
}
