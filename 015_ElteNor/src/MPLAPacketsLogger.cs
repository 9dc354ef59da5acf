/*
 * Appends one labelled line for each recognised message to a text file, reading the decoded values
 * out of an assertion message; any failure is logged and shows up as a false return value.
 */
using System;
using System.IO;
using AppFrameWork;

namespace ElteNor
{
    public class MPLAPacketsLogger
    {
        /// <summary>
        /// Returns true once the writer is closed, even when nothing was written, and returns false
        /// only when an exception was thrown.
        /// </summary>
        public bool writeResonantPacketSequenceDataIntoCSV(iMsg imessage, string writePath)
        {
            bool success = false;
            try
            {
                string dataMsgToCsv = "";
                // Append mode means each call adds to the existing file, or creates the file if it
                // is absent.
                using (StreamWriter writer = new StreamWriter(writePath, true))
                {
                    // The cast throws for any message that is not an AssersionMsg, and the catch
                    // turns that into a false result.
                    AssersionMsg message = (AssersionMsg)imessage;
                    if (imessage.msgType == MsgType.QMeasured)//0x1021
                    {
                        dataMsgToCsv = "Q - measured : " + message.assertionMsgElements.GetMsgElement(MsgDecodedEnum.Commanded_QI_Mode).DecodedVal.ToString();
                    }
                    else if (imessage.msgType == MsgType.Resonant_frequency)//0x1048
                    {
                        dataMsgToCsv = dataMsgToCsv + "F-measured : " + message.assertionMsgElements.GetMsgElement(MsgDecodedEnum.System_Power_Loss_Event).DecodedVal.ToString();
                    }
                    else if (imessage.msgType == MsgType.Mated_Q)//0x104A
                    {
                        dataMsgToCsv = dataMsgToCsv + "Mated_Q_def : " + message.assertionMsgElements.GetMsgElement(MsgDecodedEnum.Neg_EPT_status_code).DecodedVal.ToString();
                        dataMsgToCsv = dataMsgToCsv + "; Mated_f_def : " + message.assertionMsgElements.GetMsgElement(MsgDecodedEnum.Control_Error_Value).DecodedVal.ToString();
                    }
                    else if (imessage.msgType == MsgType.Delta_Q)//0x1049
                    {
                        // This line ends with an extra newline on top of the one from WriteLine,
                        // so a blank line follows each Delta_Q entry.
                        dataMsgToCsv = dataMsgToCsv + "Delta_Q : " + message.assertionMsgElements.GetMsgElement(MsgDecodedEnum.Inband_Not_Mateched_Action).DecodedVal.ToString()+"\n";
                    }
                    // Message types other than the four handled ones leave the string empty, so no
                    // line is written for them.
                    if (dataMsgToCsv!="")
                        writer.WriteLine(dataMsgToCsv);
                }
                success = true;
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "writeResonantPacketSequenceDataIntoCSV");
            }
            return success;
        }

    }
}
