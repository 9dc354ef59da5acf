//Import Namespaces
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows.Forms.DataVisualization.Charting;
using System.Collections.Generic;
using App = AppFrameWork.FWAppObj;
using LordeLix;
using AppFrameWork;
using QiDataModelTPR;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace QiDataModelTPR
{
    public class ScopeControl
    {
        
        public static string ScopeIpAddress = "";
        /// <summary>
        /// Static, so the connected flag is shared by every ScopeControl instance: Connect on one
        /// instance and Disconnect on another both change what ScopeConnectionStatus reports.
        /// </summary>
        private static bool IsScopeConnected = false;
        /// <summary>
        /// The setter writes the shared flag directly and does not open or close any session, so
        /// the flag can be made to differ from the real connection.
        /// </summary>
        public static bool ScopeConnectionStatus
        {
            get { return IsScopeConnected; }
            set { IsScopeConnected = value; }
        }

        /// <summary>
        /// Static VISA resource name, shared by all instances; GetscopeVisaName sets it and
        /// InitilizeScope clears it to "".
        /// </summary>
        public static string ScopeVisaName = "";

        protected string m_ResourceName = "TCPIP::INSTR";       
        /// <summary>
        /// Folder on the scope's own file system; SaveSignal puts it in front of the file name it
        /// passes to SaveChannel.
        /// </summary>
        public string ScopeWaveformloc = "C:\\grl\\grlqiC3\\";
        public string DefaultPCLoc = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\";
        BRIVATRAVisaIO m_VisaObject = null;
        /// <summary>
        /// Default I/O timeout in milliseconds; CopyFile and CaptureAllScreenShots set it back
        /// after shortening the timeout for their own reads.
        /// </summary>
        int TIME_OUT = 5000;
        /// <summary>
        /// GetAllScopeDevices fills this list and GetscopeVisaName reads it, so GetAllScopeDevices
        /// must run before Connect; otherwise the list is empty and the chosen name is "".
        /// </summary>
        public List<TestEquipmentInfo> m_ListOfEquipments = null;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ScopeControl()
        {
            // Only builds the VISA object and an empty list; no session is opened until Connect.
            m_VisaObject = new BRIVATRAVisaIO();
            m_ListOfEquipments = new List<TestEquipmentInfo>();

        }

        /// <summary>
        /// Clears only the shared ScopeVisaName and returns false; it opens nothing.
        /// </summary>
        public bool InitilizeScope()
        {
          
            bool bStatus = false;
            ScopeVisaName = "";
            return bStatus;
        }
        public void GetAllScopeDevices()
        {
            // The I/O object fills the list passed by reference with the VISA instruments it
            // finds.
            m_VisaObject.GetAllVISAInstruments(ref m_ListOfEquipments);
        }
        /// <summary>
        /// Picks the VISA name to open: "" when no instruments were found, the only one when there
        /// is one, and a user choice from a dialog when there are several. The result is also
        /// stored in the static ScopeVisaName.
        /// </summary>
        public string GetscopeVisaName()
        {
            string _ScopeIpAddress = m_ListOfEquipments.Count > 0 ? m_ListOfEquipments[0].VisaName : "";

            if (m_ListOfEquipments.Count > 1)
            {
                // The placeholder entry is listed first; choosing it means the dialog's text box
                // input is used in place of a detected instrument name.
                List<string> _list = new List<string>() { "Enter Scope Details above" };
                for (int i = 0; i < m_ListOfEquipments.Count; i++)
                    _list.Add(m_ListOfEquipments[i].VisaName);

                System.Windows.Forms.DialogResult res = FWAppObj.FWHost.ShowMessage("Multiple scope's were detected, please select right one connected to C3!", "Select Scope connected to C3",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, _list, true);

                // Example: with instruments A and B, choosing B returns B, choosing the
                // placeholder returns the typed text, and Cancel falls back to A.
                if (res == System.Windows.Forms.DialogResult.OK)
                {
                    _ScopeIpAddress = FWAppObj.FWHost.UIMessageResponse.SelectedComboBoxValue;
                    if (_ScopeIpAddress == "Enter Scope Details above")
                    {
                        _ScopeIpAddress = FWAppObj.FWHost.UIMessageResponse.UserTextBoxInput;
                    }
                }
                else
                    _ScopeIpAddress = m_ListOfEquipments[0].VisaName;
            }

            ScopeVisaName = _ScopeIpAddress;
            return _ScopeIpAddress;
        }
        /// <summary>
        ///  Connect to Scope
        /// </summary>
        /// <returns>true/false</returns>
        public bool Connect()
        {
            try
            {
                string _ScopeIpAddress = GetscopeVisaName();
                // Only a 0 result from Open counts as opened; the session then gets a 5000 ms
                // timeout and is marked connected only if VI is also nonzero.
                if (m_VisaObject.Open(_ScopeIpAddress, AccessMode.NO_LOCK, 10000) == 0)
                {
                    m_VisaObject.SetTimeOut(5000);
                    if (m_VisaObject.VI != 0)
                        IsScopeConnected = true;
                    else
                        IsScopeConnected = false;
                }
                else
                {
                    IsScopeConnected = false;
                }
            }
            catch (Exception ex)
            {
                // On an exception the shared flag keeps the value it had before this call, and
                // that value is returned.
                FWAppObj.FWHost.WriteToDebugLogger( DebugModeType.NormalLog,"SCopeCOntrol()->Connect()" + ex);
            }
           
            return IsScopeConnected;

        }

        /// <summary>
        /// To disConnect  opened Scope
        /// </summary>
        /// <returns>true/false</returns>
        public bool Disconnect()
        {
            // Closes the session and zeroes VI and Sesssion so a later Connect starts from cleared
            // values; the shared flag goes false and the method returns false.
            bool bStatus = false;
            m_VisaObject.Close();
            m_VisaObject.VI = 0;
            m_VisaObject.Sesssion = 0;
            IsScopeConnected = false;
            return bStatus;
        }


        /// <summary>
        /// To start acquisition on Scope
        /// </summary>
        /// <returns>true/false</returns>
        public virtual bool Run()
        {
            try
            {
                FWAppObj.FWHost.StatusMessage = "Oscilloscope acquisition is started..";
                // STOPAFTER RUNSTOP keeps the scope acquiring until Stop, unlike the SEQUENCE mode
                // of RunSingle; this method returns once the commands are written and does not
                // wait for data.
                m_VisaObject.WriteString("ACQUIRE:STOPAFTER RUNSTOP");
                m_VisaObject.WriteString("ACQUIRE:STATE 1");
                FWAppObj.FWHost.StatusMessage = "Oscilloscope acquisition is started, waiting for acquisition complete.. ";
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger( DebugModeType.NormalLog,"SCopeCOntrol()->Run()" + ex);
            }
            
            // Returns true even when a write threw; a failure shows only in the debug log.
            return true;
        }

        public virtual bool Stop()
        {
            try
            {
                FWAppObj.FWHost.StatusMessage = "Oscilloscope acquisition is getting stoped..";
                // Turns acquisition off and then reads the acquisition state back; true is
                // returned whatever the reply says.
                m_VisaObject.WriteString("ACQUIRE:STATE OFF");
                string ScopeState = "";
                ScopeState = m_VisaObject.QueryString("ACQUIRE:STATE?");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger( DebugModeType.NormalLog,"SCopeCOntrol()->Stop()" + ex);
            }
           
            return true;
        }

        public virtual bool Clear()
        {
            try
            {
                // Sends CLEAR and reads the acquisition state back in the same way as Stop;
                // exceptions are logged and true is returned.
                m_VisaObject.WriteString("CLEAR");
                string ScopeState = "";
                ScopeState = m_VisaObject.QueryString("ACQUIRE:STATE?");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger( DebugModeType.NormalLog,"SCopeCOntrol()->clear()" + ex);
            }
            return true;
        }

        public virtual bool RunSingle()
        {

            try
            {
                FWAppObj.FWHost.StatusMessage = "Oscilloscope acquisition is started..";
                // Resets display persistence, then arms one sequence; there are 1.6 s of pauses
                // before arming and 0.1 s plus a 5 s Wait after it, so each call takes roughly 6.7
                // s.
                m_VisaObject.WriteString("DISPLAY:PERSISTENCE:RESET");
                Thread.Sleep(100);

                Thread.Sleep(500);
                m_VisaObject.WriteString("ACQUIRE:STOPAFTER SEQUENCE");

                Thread.Sleep(1000);
                m_VisaObject.WriteString("ACQUIRE:STATE 1");
                FWAppObj.FWHost.StatusMessage = "Oscilloscope acquisition is started, waiting for the acquisition to complete ";
                Thread.Sleep(100);
                Wait();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger( DebugModeType.NormalLog,"SCopeCOntrol()->runSingle()" + ex);
            }
            return true;

        }
        public virtual bool RunSingleWithoutWait()
        {
            // Sends the same commands as RunSingle with 1 s of pauses, no status messages, no
            // trailing Wait and no try block, so any exception from the writes reaches the caller.
            m_VisaObject.WriteString("DISPLAY:PERSISTENCE:RESET");
            Thread.Sleep(500);
            m_VisaObject.WriteString("ACQUIRE:STOPAFTER SEQUENCE");

            Thread.Sleep(500);
            m_VisaObject.WriteString("ACQUIRE:STATE 1");
            return true;
        }
        /// <summary>
        /// To set the record length of Oscilloscope
        ///</summary>
        /// <param name = "SetRecordLength"></param> 
        public virtual int SetRecordLength(long recLength)
        {

            // Returns the status that WriteString gives for the command, unchanged.
            return m_VisaObject.WriteString("HORizontal:MODE:RECOrdlength " + recLength.ToString());
        }

        public int SetAcqMode(AcqMode mode)
        {
            int status = -1;
            try
            {
                // Only the three listed modes send a command; any other AcqMode value leaves
                // status at -1, as does an exception.
                if (mode == AcqMode.SAMPLE_RTIME)
                    status = m_VisaObject.WriteString("ACQuire:MODE SAMple");
                else if (mode == AcqMode.PEAK_DETECT)
                    status = m_VisaObject.WriteString("ACQuire:MODE PEAKdetect");
                else if (mode == AcqMode.HIGH_RES)
                    status = m_VisaObject.WriteString("ACQuire:MODE HIRes");
            }
            catch (Exception)
            {
                status = -1;
            }
            return status;
        }

        /// <summary>
        /// To get the record length of Oscilloscope
        ///</summary>
        public virtual long GetRecordLength()
        {
            string lengthStr = "";

            lengthStr = m_VisaObject.QueryString("HORizontal:MODE:RECOrdlength?");
            long lengthData = 0;
            // long.TryParse leaves 0 when the reply cannot be read as a whole number, for example
            // one with a decimal point or exponent, so 0 stands for both a failed read and a zero
            // length.
            long.TryParse(lengthStr, out lengthData);

            return lengthData;
        }

        /// <summary>
        /// To set the Trigger position of Oscilloscope
        ///</summary>
        /// <param name = "SetTriggerPosition"></param>
        public virtual int SetTriggerPosition(double triggerPos)
        {
            // The value is sent in the form double.ToString produces; GetTriggerPosition reads it
            // back.
            return m_VisaObject.WriteString("HORizontal:POSition " + triggerPos.ToString());
        }
        /// <summary>
        /// To get the Trigger position of Oscilloscope
        ///</summary>
        public double GetTriggerPosition()
        {
            string PositionStr = m_VisaObject.QueryString("HORizontal:POSition?");
            double PositionData = 0;
            // As in GetRecordLength, a reply that cannot be parsed yields 0.
            double.TryParse(PositionStr, out PositionData);
            return PositionData;
        }
        public bool SetTriggerMode(bool isAuto)
        {
            // Trigger mode and horizontal roll change together: AUTO and AUTO for true, NORMAL and
            // OFF for false.
            if (isAuto)
            {
                m_VisaObject.WriteString("HORIZONTAL:ROLL AUTO");
                m_VisaObject.WriteString("TRIGGER:A:MODE AUTO");
            }
            else
            {
                m_VisaObject.WriteString("HORIZONTAL:ROLL OFF");
                m_VisaObject.WriteString("TRIGGER:A:MODE NORMAL");
            }
            return true;
        }
        /// <summary>
        /// To get Vertical Scale Value for Particulat channel.
        /// </summary>
        /// <param name="channelNo">channel number</param>
        /// <returns>vertical scale</returns>
        public double GetVerticalScalePerDiv(int channelNo)
        {
           string strData = m_VisaObject.QueryString("CH" + channelNo.ToString() + ":SCALE?");
            // Unlike GetOffset, nothing is caught here, so a non-numeric reply throws from
            // double.Parse to the caller.
            return double.Parse(strData);
        }


        /// <summary>
        ///  To set Vertical Scale Value for Particulat channel.
        ///  Note: The scale setting will be updated by the driver from channel offset and vertical scale scpi
        ///command. Using this command to set scale may cause inappropriate setting of the signal vertical magnitude.
        /// </summary>
        /// <param name="channelNo">channel number</param>
        /// <param name="vertScale">Scale Value</param>
        public  void SetVerticalScalePerDiv(int channelNo, double vertScale)
        {
            m_VisaObject.WriteString("CH" + channelNo.ToString() + ":SCALE " + vertScale.ToString());
        }
        /// <summary>
        /// To set the vertical offset for Particular Channel.
        /// </summary>
        public void SetOffset(int channelNo, double dOffset)
        {
            //reset position first and then offset 
            m_VisaObject.WriteString(":CH" + channelNo.ToString() + ":POSition 0");
            m_VisaObject.WriteString(":CH" + channelNo.ToString() + ":OFFSET " + dOffset.ToString());
        }

        /// <summary>
        /// To get the vertical offset for Particular Channel.
        /// </summary>
        /// <returns>offset</returns>
        public double GetOffset(int channelNo)
        {
            double dOffset = 0;
            try
            {
                // A failed query or parse is logged and 0 is returned, so it cannot be told apart
                // from a real zero offset.
                dOffset = double.Parse(m_VisaObject.QueryString(":CH" + channelNo.ToString() + ":OFFSET?"));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog,"SCopeCOntrol()->GetOffset()" + ex);
            }
            
            return dOffset;
        }


        public double GetPosition(int channel)
        {
            double dOffset = 0;
            try
            {
                // Same pattern as GetOffset, applied to the channel position; any failure gives 0.
                dOffset = double.Parse(m_VisaObject.QueryString(":CH" + channel.ToString() + ":POSition?"));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog,"SCopeCOntrol()->Getposition()" + ex);
            }
            return dOffset;
        }

        public virtual void AutoSet()
        {
            // Runs the per-channel autoset for channels 1 to 4 in order; each call lasts many
            // seconds because of its Wait calls.
            for (int channel = 1; channel <= 4; channel++)
            {
                AutoSet(channel);
            }
        }

        /// <summary>
        /// Sizes one channel's vertical scale from its measured maximum and minimum. It changes the
        /// horizontal mode, record length, cursors and two measurement slots for a while, captures
        /// with a forced trigger, computes a scale in one or two passes, and then restores the
        /// cursors, record length and slots.
        /// </summary>
        public virtual void AutoSet(int  channel)
        {
            try
            {
                // The first capture uses a fixed 1.5 per division; this is replaced once the
                // maximum and minimum are measured.
                m_VisaObject.WriteString("CH" + channel.ToString() + ":SCALE 1.5");
                string _sHorMode = m_VisaObject.QueryString(":HORIZONTAL:Mode?");
                // A horizontal mode reply that contains CONS or AUTO is switched to MANUAL before
                // the record length is changed.
                if (_sHorMode.ToUpper().Contains("CONS") || _sHorMode.ToUpper().Contains("AUTO"))
                {
                    m_VisaObject.WriteString(":HORIZONTAL:Mode MANUAL");
                }

                // The current record length is saved here and written back at every normal exit,
                // while the autoset itself runs at 10000 points.
                double _Record = double.Parse( m_VisaObject.QueryString(":HORIZONTAL:MODE:RECORD?"));
                m_VisaObject.WriteString(":HORIZONTAL:MODE:RECORD  10000");

                this.Stop();
                this.Clear();

                // Arms a single sequence; the two Wait calls add 10 s.
                m_VisaObject.WriteString("ACQUIRE:STOPAFTER SEQUENCe");
                Wait();

                m_VisaObject.WriteString("ACQUIRE:STATE 1");
                Wait();

                Thread.Sleep(100);

                // Polls up to 20 times, 100 ms apart, until the trigger state reply contains REA
                // or TRIG; after about 2 s the loop ends either way and a trigger is forced.
                for (int i = 0; i < 20; i++)
                {
                    if (m_VisaObject.QueryString("TRIGGER:STATE?").ToUpper().Contains("REA"))
                    { break; }
                    if (m_VisaObject.QueryString("TRIGGER:STATE?").ToUpper().Contains("TRIG"))
                    { break; }
                    Thread.Sleep(100);
                }
                m_VisaObject.WriteString("TRIGGER FORCE");

                // The current cursor bar positions are saved so they can be put back after the
                // bars are moved below.
                double dCursor1 = double.Parse(m_VisaObject.QueryString("CURSor:VBArs:POSITION1?"));
                double dCursor2 = double.Parse(m_VisaObject.QueryString("CURSor:VBArs:POSITION2?"));


                double _HorScale = double.Parse(m_VisaObject.QueryString("HORizontal:MODE:SCAle?"));
                double _DelayTime = double.Parse(m_VisaObject.QueryString("HORizontal:DELay:TIMe?"));


                // Places the bars five horizontal divisions on each side of the delay; for example
                // a delay of 0 with a scale of 0.001 gives -0.005 and +0.005.
                m_VisaObject.WriteString("CURSor:VBArs:POSITION1 " + Convert.ToString(_DelayTime - 5 * _HorScale));
                m_VisaObject.WriteString("CURSor:VBArs:POSITION2 " + Convert.ToString(_DelayTime + 5 * _HorScale));

                int intmeas1 = 1;
                int intmeas2 = 2;

                // Takes the first slot from 1 to 8 whose state reply contains OFF or 0, plus the
                // slot after it; if none match, slots 1 and 2 are used, and if slot 8 matches, the
                // second slot is 9.
                for (int i = 1; i <= 8; i++)
                {
                    string strTest =  m_VisaObject.QueryString("MEASUrement:MEAS" + i.ToString() + ":STATE?").ToUpper();
                    if (strTest.Contains("OFF") || strTest.Contains("0"))
                    {
                        intmeas1 = i;
                        intmeas2 = i + 1;
                        break;
                    }
                }

                // Both slots measure the same channel: one the maximum and the other the minimum.
                m_VisaObject.WriteString("MEASUrement:MEAS" + intmeas1.ToString() + ":SOURCE1 CH" + channel.ToString());
                m_VisaObject.WriteString("MEASUrement:MEAS" + intmeas2.ToString() + ":SOURCE1 CH" + channel.ToString());

                m_VisaObject.WriteString("MEASUrement:MEAS" + intmeas1.ToString() + ":Type MAXIMUM");
                m_VisaObject.WriteString("MEASUrement:MEAS" + intmeas2.ToString() + ":Type MINI");

                m_VisaObject.WriteString("MEASUrement:MEAS" + intmeas1.ToString() + ":STATE ON");
                m_VisaObject.WriteString("MEASUrement:MEAS" + intmeas2.ToString() + ":STATE ON");


                this.Stop();
                this.Clear();

                m_VisaObject.WriteString("ACQUIRE:STOPAFTER SEQUENCE");
                m_VisaObject.WriteString("ACQUIRE:STATE 1");

                Thread.Sleep(100);
                this.Wait();

                //Wait till Scope status changes..
                for (int k = 0; k < 20; k++)
                {
                    if (m_VisaObject.QueryString("TRIGGER:STATE?").ToUpper().Contains("REA"))
                    { break; }
                    if (m_VisaObject.QueryString("TRIGGER:STATE?").ToUpper().Contains("TRIG"))
                    { break; }
                    Thread.Sleep(100);
                }
                m_VisaObject.WriteString("TRIGGER FORCE");

                Thread.Sleep(400);


                // ReadMeasurement retries until the value is below 9e+35, or returns 9e+37 once
                // its attempts run out.
                double maxi = ReadMeasurement("MEASUrement:MEAS" + intmeas1.ToString() + ":MAXIMUM?");
                double mini = ReadMeasurement("MEASUrement:MEAS" + intmeas2.ToString() + ":MINI?");

                if (maxi > 9e+35 || mini > 9e+35)
                {
                }

                // Adds 40% headroom over ten divisions; for example a maximum of 2.0 and a minimum
                // of -1.0 give 3.0 × 1.4 / 10 = 0.42 per division.
                double dVertScale = (maxi - mini) * 1.4 / 10;
                double dOffset = (maxi + mini) / 2;

                // A scale below 0.005 is raised to 0.005, and the method exits early after turning
                // both slots off and restoring the cursors and record length.
                if (dVertScale < 0.005)
                {
                    dVertScale = 0.005;
                    this.SetVerticalScalePerDiv(channel, dVertScale);
                    m_VisaObject.WriteString("MEASUrement:MEAS" + intmeas1.ToString() + ":STATE OFF");
                    m_VisaObject.WriteString("MEASUrement:MEAS" + intmeas2.ToString() + ":STATE OFF");

                    // Waits up to 5 × 100 ms for the second slot to report OFF or 0 before
                    // restoring the other settings.
                    for (int k = 0; k < 5; k++)
                    {
                        string strTest = m_VisaObject.QueryString("MEASUrement:MEAS" + intmeas2.ToString() + ":STATE?").ToUpper();
                        if (strTest.Contains("OFF") || strTest.Contains("0"))
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                    m_VisaObject.WriteString("CURSor:VBArs:POSITION1 " + dCursor1.ToString());
                    m_VisaObject.WriteString("CURSor:VBArs:POSITION2 " + dCursor2.ToString());
                    m_VisaObject.WriteString(":HORIZONTAL:MODE:RECORD " + _Record.ToString());
                    return;
                }
                // The first estimate is applied so that the second capture measures the signal at
                // that scale before the final value is computed.
                this.SetVerticalScalePerDiv(channel, dVertScale);

                this.Stop();
                this.Clear();

                Thread.Sleep(100);
                m_VisaObject.WriteString("ACQUIRE:STOPAFTER SEQUENCE");

                m_VisaObject.WriteString("ACQUIRE:STATE 1");

                Thread.Sleep(100);
                this.Wait();

                //Wait till Scope status changes..
                for (int k = 0; k < 20; k++)
                {
                    if (m_VisaObject.QueryString("TRIGGER:STATE?").ToUpper().Contains("REA"))
                    { break; }
                    if (m_VisaObject.QueryString("TRIGGER:STATE?").ToUpper().Contains("TRIG"))
                    { break; }
                    Thread.Sleep(100);
                }
                m_VisaObject.WriteString("TRIGGER FORCE");

                this.Wait();
                Thread.Sleep(400);
                maxi = ReadMeasurement("MEASUrement:MEAS" + intmeas1.ToString() + ":MAXIMUM?");
                mini = ReadMeasurement("MEASUrement:MEAS" + intmeas2.ToString() + ":MINI?");

                // The second pass adds only 15% headroom; with 2.0 and -1.0 this gives 3.0 × 1.15
                // / 10 = 0.345 per division.
                dVertScale = (maxi - mini) * 1.15 / 10;
                dOffset = (maxi + mini) / 2;

                if (maxi > 9e+35 || mini > 9e+35)
                {
                }

                // Same 0.005 floor and early exit as the first pass, except that this status poll
                // waits 500 ms between checks.
                if (dVertScale < 0.005)
                {
                    dVertScale = 0.005;
                    this.SetVerticalScalePerDiv(channel, dVertScale);
                    m_VisaObject.WriteString("MEASUrement:MEAS" + intmeas1.ToString() + ":STATE OFF");
                    m_VisaObject.WriteString("MEASUrement:MEAS" + intmeas2.ToString() + ":STATE OFF");

                    for (int k = 0; k < 5; k++)
                    {
                        string   strTest = m_VisaObject.QueryString("MEASUrement:MEAS" + intmeas2.ToString() + ":STATE?").ToUpper();
                        if (strTest.Contains("OFF") || strTest.Contains("0"))
                        {
                            break;
                        }
                        Thread.Sleep(500);
                    }
                    m_VisaObject.WriteString("CURSor:VBArs:POSITION1 " + dCursor1.ToString());
                    m_VisaObject.WriteString("CURSor:VBArs:POSITION2 " + dCursor2.ToString());
                    m_VisaObject.WriteString(":HORIZONTAL:MODE:RECORD " + _Record.ToString());
                    return;
                }
                this.SetVerticalScalePerDiv(channel, dVertScale);

                // Normal exit: the slots are turned off, then the cursor bars and original record
                // length are restored in the same order as the early exits, followed by a 5 s
                // Wait.
                m_VisaObject.WriteString("MEASUrement:MEAS" + intmeas1.ToString() + ":STATE OFF");
                m_VisaObject.WriteString("MEASUrement:MEAS" + intmeas2.ToString() + ":STATE OFF");
                for (int k = 0; k < 5; k++)
                {
                    string strTest = m_VisaObject.QueryString("MEASUrement:MEAS" + intmeas2.ToString() + ":STATE?").ToUpper();
                    if (strTest.Contains("OFF") || strTest.Contains("0"))
                    {
                        break;
                    }
                    Thread.Sleep(500);
                }
                m_VisaObject.WriteString("CURSor:VBArs:POSITION1 " + dCursor1.ToString());
                m_VisaObject.WriteString("CURSor:VBArs:POSITION2 " + dCursor2.ToString());
                m_VisaObject.WriteString(":HORIZONTAL:MODE:RECORD " + _Record.ToString());
                Wait();
            }
            catch (Exception ex)
            {
                // An exception from any query or parse lands here and skips the restore steps, so
                // the cursors, record length and measurement slots can stay changed.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,"ScopeControl:" + ex);
            }

        }
        /// <summary>
        /// Queries up to 50 times. A parsed value below 9e+35 is returned at once; a larger value
        /// waits 600 ms before the next try, and a query or parse exception waits 500 ms. After 50
        /// misses it returns 9e+37, so callers can test the result against the same threshold; the
        /// worst case takes about 30 s.
        /// </summary>
        public virtual double ReadMeasurement(string strQuery)
        {
            int errors = 0;
            for(int i=0;i<50;i++)
            {
                try
                {
                    errors++;
                    double dRes = double.Parse(m_VisaObject.QueryString(strQuery));
                    if (dRes < 9e+35)
                    {
                        return dRes;
                    }
                    Thread.Sleep(100);
                }
                catch (Exception ex)
                {
                }
                Thread.Sleep(500);
            }
            if (errors > 19)
            {
            }

            return 9e+37;

        }
        /// <summary>
        ///SwitchOnAllChannel
        ///</summary>
        public virtual void SwitchOnAllChannel()
        {
            // Passes "1" to "4", which take the plain-number branch of SwitchOn.
            for (int x = 1; x <= 4; x++)
            {
                this.SwitchOn(x.ToString());
            }
        }
        /// <summary>
        /// To switch ON Particular Channel
        ///</summary>
        /// <param name="channel">channelnumber</param>
        public virtual void SwitchOn(string channel)
        {
            // For MATH, FUNC or CHAN names, only the last character is used as the number, so
            // "MATH2" gives SELECT:MATH2 and "CHAN3" gives SELECT:CH3; any other string, such as
            // "2", is appended as given. The checks ignore case because of ToUpper, and a null
            // channel throws.
            if (channel.ToUpper().Contains("MATH") || channel.ToUpper().Contains("FUNC"))
            {
                m_VisaObject.WriteString("SELECT:MATH" + channel.Substring(channel.Length - 1) + " ON");
            }
            else if (channel.ToUpper().Contains("CHAN"))
            {
                m_VisaObject.WriteString("SELECT:CH" + channel.Substring(channel.Length - 1) + " ON");
            }
            else
            {
                m_VisaObject.WriteString("SELECT:CH" + channel + " ON");
            }
        }
        /// <summary>
        /// To Switch Off Particular  Channel
        /// </summary>
        /// <param name="channel">channelnumber</param>       
        public virtual void SwitchOff(string channel)
        {
            // Same name rules as SwitchOn, with OFF in place of ON.
            if (channel.ToUpper().Contains("MATH") || channel.ToUpper().Contains("FUNC"))
            {
                m_VisaObject.WriteString("SELECT:MATH" + channel.Substring(channel.Length - 1) + " OFF");
            }
            else if (channel.ToUpper().Contains("CHAN"))
            {
                m_VisaObject.WriteString("SELECT:CH" + channel.Substring(channel.Length - 1) + " OFF");
            }
            else
            {
                m_VisaObject.WriteString("SELECT:CH" + channel + " OFF");
            }
        }
        /// <summary>
        /// To collect wave forms from all Channels and save .Wfm file in to PC
        /// </summary>
        /// <param name="absLocation">Absolute Location name</param>
        /// <returns></returns>
        public bool SaveAllChannel(string absLocation)
        {
            // Saves channels 1 to 4, each to absLocation followed by its channel number.
            // Always returns true.
            bool bStatus = true;
            for (int i = 1; i <= 4; i++)
            {
                string strChnl = "";
                this.SaveChannel(i.ToString(), absLocation + i.ToString());
            }
            return bStatus;
        }

        /// <summary>
        /// Saves one channel to a .wfm file on the scope. It appends ".wfm", creates a fixed folder
        /// on the scope, sets the file format and data range, issues the save, and then sleeps 10 s
        /// before returning. The result is true unless a write throws.
        /// </summary>
        public bool SaveChannel(string channel, string absLocation)
        {
            
                bool bStatus = true;
                string actualFilename = "";
                try
                {
                    absLocation += ".wfm";
                    // The folder created here is fixed and does not depend on absLocation; for
                    // example channel "2" with C:\grl\grlqiC3\run saves CH2 to
                    // C:\grl\grlqiC3\run.wfm.
                    m_VisaObject.WriteString("FILESYSTEM:MKDIR \"C:\\GRL\\grlqic3\"");

                    FWAppObj.FWHost.StatusMessage = "Oscilloscope acquisition complete, saving the  CH" + channel + " data to hard disk, please wait";
                    m_VisaObject.WriteString("SAVe:WAVEform:FILEFormat INTERNal");
                    m_VisaObject.WriteString("DATa:STARt 0");
                    m_VisaObject.WriteString("DATa:STOP 1E10");
                    m_VisaObject.WriteString("SAVe:WAVEform CH" + channel + ",\"" + absLocation + "\"");

                    bool bScopeDeviceCompleted = false;
                    int AttemptCtr = 0;
                    System.Threading.Thread.Sleep(10000);

                }
                catch (Exception expObj)
                {
                    bStatus = false;
                }
            
            return bStatus;
        }
        public bool SaveSetup(string absLocation)
        {
            // The path is wrapped in single quotes and followed by a newline; a 5 s Wait follows,
            // and true is returned whatever the outcome.
            m_VisaObject.WriteString("SAVe:SETUp \'" + absLocation + "\'" + "\n");
            Wait();
            return true;
        }
        public bool RecallSetup(string absLocation)
        {
            // Uses the same quoting and 5 s Wait as SaveSetup, with RECAll in place of SAVe.
            m_VisaObject.WriteString("RECAll:SETUp \'" + absLocation + "\'" + "\n");
            Wait();
            return true;
        }
        /// <summary>
        ///To get the sample rate of Oscilloscope.
        /// </summary>
        public double GetSampleRate()
        {
            string sampleRateStr = "";

            sampleRateStr = m_VisaObject.QueryString("HORizontal:MODE:SAMPLERate?");
            double sampleRateData = 0;
            // A reply that cannot be parsed gives 0, as in the other getters that use TryParse.
            double.TryParse(sampleRateStr, out sampleRateData);

            return sampleRateData;
        }
        /// <summary>
        ///To set the sample rate of Oscilloscope.
        /// </summary>
        public int SetSampleRate(double sampleRate)
        {

            return m_VisaObject.WriteString("HORizontal:MODE:SAMPLERate " + sampleRate.ToString());
        }
        /// <summary>
        ///To set the Horizondal Scale of Oscilloscope.
        /// </summary>
        public virtual bool SetHorizondalScalePerDiv(double hscale)
        {
            // Besides the scale, this forces MANUAL horizontal mode and HiRes acquisition,
            // replacing any mode set earlier with SetAcqMode.
            m_VisaObject.WriteString("HORizontal:MODE:SCAle " + hscale.ToString());
            m_VisaObject.WriteString("HORizontal:MODE MANUAL");
            m_VisaObject.WriteString("ACQuire:MODE HiRes");
            return true;
        }
        /// <summary>
        ///To get the Horizondal Scale of Oscilloscope.
        /// </summary>
        public double GetHorizondalScalePerDiv()
        {
            string hscalestr = "";
            double hscaleData=0;
            try
            {
                hscalestr = m_VisaObject.QueryString("HORizontal:MODE:SCAle?");
                
                // Both a failed parse and a logged exception leave the result at 0.
                double.TryParse(hscalestr, out hscaleData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog, "SCopeCOntrol()->GetHorizontalscaleperDiv()" + ex);
            }
            return hscaleData;
        }
        /// <summary>
        ///To set the  Trigger Level of Oscilloscope.
        /// </summary>  
        public bool SetTriggerLevel(int iChannel, double dTriggeLevel)
        {
            // Sets only the level for the given channel; the trigger source and slope stay as they
            // were.
            m_VisaObject.WriteString("TRIGGER:A:LEVEL:CH" + iChannel.ToString() + " " + dTriggeLevel.ToString());

            return true;

        }
        /// <summary>
        ///To set the  Trigger Level of Oscilloscope.
        /// </summary>
        public bool SetTriggerLevel(int iChannel, double dTriggeLevel, TriggerSlope trgSlope)
        {
            // Any slope other than RISE or FALL sends EITHER. The source is set first, then the
            // slope, then the level, with 10 ms pauses between them.
            string slope = "EITHER";
            if (trgSlope == TriggerSlope.RISE) slope = "RISE";
            if (trgSlope == TriggerSlope.FALL) slope = "FALL";
            m_VisaObject.WriteString("TRIGGER:A:EDGE:SOURCE CH" + iChannel.ToString());
            System.Threading.Thread.Sleep(10);
            m_VisaObject.WriteString("TRIGGER:A:EDGE:SLOPE:CH" + iChannel.ToString() + " " + slope);
            System.Threading.Thread.Sleep(10);
            m_VisaObject.WriteString("TRIGGER:A:LEVEL:CH" + iChannel.ToString() + " " + dTriggeLevel.ToString());

            return true;

        }

        /// <summary>
        /// Copies a file from the scope's file system to LocalFileName. *OPC? is queried first so
        /// that earlier scope operations have completed, and then READFILE sends the file's bytes
        /// back. The method returns the local name on success, or "" when nothing was read.
        /// </summary>
        public string CopyFile(string strRemoteFileName, string LocalFileName)
        {
            


            m_VisaObject.QueryString("*OPC?");

            m_VisaObject.WriteString("FILESYSTEM:READFILE \"" + strRemoteFileName + "\"");

            // Termination is switched off before the raw bytes are read.
            m_VisaObject.SetTerminationEnabled(false);

            // The short timeout ends the read soon after the last byte. Afterwards the timeout
            // returns to TIME_OUT, the 5000 set in Connect.
            m_VisaObject.SetTimeOut(100);

            List<byte> pngBytes = m_VisaObject.ReadEndOfLine();

            m_VisaObject.SetTimeOut(TIME_OUT);

            // A null or empty read returns "" without creating the local folder or file.
            if (pngBytes == null) return "";

              if (pngBytes.Count == 0) return "";

            //Checks whether the directory is available with us or not

            if (!Directory.Exists(Path.GetDirectoryName(LocalFileName)))
            {
                // Creates any missing parent folders of LocalFileName; FileMode.Create overwrites
                // an existing file of that name.
                Directory.CreateDirectory(Path.GetDirectoryName(LocalFileName));

            }

            FileStream fs = new FileStream(LocalFileName, FileMode.Create);
            BinaryWriter w = new BinaryWriter(fs);
            w.Write(pngBytes.ToArray());
            w.Close();
            fs.Close();
    
        
            return LocalFileName;
        }

        /// <summary>
        /// Exports up to four plots as PNG files on the scope and copies each one to the PC. Each
        /// plot is probed first, and only plots whose TYPE query returns text are exported. The
        /// method returns the local paths of the files that copied, which may be none.
        /// </summary>
        public string[] CaptureAllScreenShots(string strFilePreFix)
        {

            List<string> _Lst = new List<string>();

            for (int i = 1; i <= 4; i++)
            {
                bool bOnlyCaptureIfValidPlot = false;
                // The probe uses a 50 ms timeout and swallows any error, so a missing plot is
                // skipped quickly; the timeout goes back to TIME_OUT afterwards.
                m_VisaObject.SetTimeOut(50);
                ////try catch the error to make sure that no error posted on debug logger due to plot is turned off
                try
                {
                    string plotExist = m_VisaObject.QueryString("DPOJET:PLOT" + i.ToString() + ":TYPE?").Trim().Replace("\n", "").Replace("\r", "");
                    if (!string.IsNullOrEmpty(plotExist))
                        bOnlyCaptureIfValidPlot = true;
                }
                catch (Exception ex)
                {
                }
                m_VisaObject.SetTimeOut(TIME_OUT);
                if (bOnlyCaptureIfValidPlot)
                {

                    string ftpImageName = "TekDPOJETG3LR1VeL4bsTempImage" + i.ToString() + ".png";
                    // deleting the existing file
                   m_VisaObject.WriteString("FILESYSTEM:MKDIR \"C:\\Temp\"");
                   // Any older image with the same name is deleted from C:\Temp on the scope
                   // before the export.
                   m_VisaObject.WriteString("FILESYSTEM:DELETE \"C:\\Temp\\" + ftpImageName + "\"");

                    // print in temp area
                    m_VisaObject.WriteString("DPOJET:EXPORT PLOT" + i.ToString() +  ", \"C:\\Temp\\" + ftpImageName + "\"");

                    string strFilename = strFilePreFix;
                    // A prefix containing ":", "/" or "\" is treated as a path: ".PNG" is removed
                    // and the index and ".png" are added, but ToUpper also uppercases the whole
                    // path, so C:\out\plot.png becomes C:\OUT\PLOT1.png.
                    if (strFilePreFix.Contains(":") || strFilePreFix.Contains("/") || strFilePreFix.Contains("\\"))
                    {
                        strFilename = ((strFilePreFix.ToUpper().Replace(".PNG", "")) + i.ToString() + ".png");
                   }
                    else
                    {
                        // A bare prefix goes under AppDataFolder\Image: "shot" gives shot1.png,
                        // while "shot.png" gives SHOT1.png because that branch uppercases the
                        // name.
                        if (strFilePreFix.ToUpper().EndsWith(".PNG"))
                        {
                            strFilename   = FWAppObj.FWHost.AppDataFolder + "\\Image\\" + strFilePreFix.ToUpper().Replace(".PNG", "") + i.ToString()+".png";
                        }
                        else
                        {
                            strFilename = FWAppObj.FWHost.AppDataFolder + "\\Image\\" + strFilePreFix + i.ToString() + ".png";
                        }
                    }

                     // CopyFile returns "" when no bytes came back, and such plots are left out of
                     // the result.
                     string actualLocalFileName = CopyFile("C:\\Temp\\" +ftpImageName,strFilename);

                    if (!string.IsNullOrEmpty(actualLocalFileName))
                    {
                        _Lst.Add(actualLocalFileName);
                    }

                    }
            }

            return _Lst.ToArray(); ;
        }

        public void ScopeAutoSet()
        {
            try
            {
                string Status = "";
                // Runs the scope's built-in autoset and then forces MANUAL horizontal mode, unlike
                // AutoSet, which sizes each channel from measurements.
                m_VisaObject.WriteString("AUTOSet EXECute");
                m_VisaObject.WriteString(":HORIZONTAL:Mode MANUAL");
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TekScope: ScopeSetup -> ", ex);
            }

        }
        public void SetProbeSetting(string channel)
        {
            // channel is inserted as given, so "1" produces CH1:ProbeControl Manual; the probe
            // range and bias are sent as fixed values.
            m_VisaObject.WriteString("CH" + channel + ":ProbeControl Manual");
            Thread.Sleep(50);                        //Setting the delay time for Probe settings to support with DPO7000 Scope
            m_VisaObject.WriteString("CH" + channel + ":PROBE:Range ATTEN12_5X");

            m_VisaObject.WriteString("CH" + channel + ":VTERM:MODE Internal");
            Thread.Sleep(50);                        //Setting the delay time for Probe settings to support with DPO7000 Scope
            m_VisaObject.WriteString("CH" + channel + ":VTERM:BIAS 3.3");
        }

        /// <summary>
        /// To make sure GS_DO is ready to accept next command.
        /// </summary>
        /// <returns></returns>
        public bool Wait()
        {

            bool bStatus = false;
            try
            {
                // Wait is only a fixed 5 s sleep and does not query the scope; it returns false.
                System.Threading.Thread.Sleep(5000);
            }
            catch (Exception ex)
            {
                bStatus = false;
            }
            return bStatus;
        }
        /// <summary>
        /// Sets up the scope for one capture and then arms it, with a 5 s Wait after each step.
        /// Channels 1 and 4 are turned on, and channel 4 drives a normal-mode rising trigger at
        /// level 1. An exception is logged and skips the remaining steps.
        /// </summary>
        public void SetScopeSettingsTocapture65mswith2ns(double dhorizontalscale = 0.01)
        {
            try
            {
                SwitchOn("1");
                SwitchOn("4");
                Wait();
                // Record length matches the capture time: 50,000,000 samples at 500,000,000
                // samples/s is 0.1 s, equal to 10 × 0.01 s; at 0.005 the shorter 25,000,000 gives
                // 0.05 s, equal to 10 × 0.005.
                long recordLengthData = 50000000;
                if (dhorizontalscale <= 0.005) recordLengthData = 25000000;
                SetRecordLength(recordLengthData);
                Wait();

                SetSampleRate(500000000);//sample rate ---> 500MS
                Wait();

                SetVerticalScalePerDiv(1, 8.0);
                Wait();

                SetOffset(1, 0);// setting Offset to 0 for channel-1
                Wait();

                SetVerticalScalePerDiv(4, 1);
                Wait();

                SetHorizondalScalePerDiv(dhorizontalscale);
                Wait();

                SetTriggerMode(false);// to change Trigger state from AUto to normal
                Wait();

                SetTriggerLevel(4, 1, TriggerSlope.RISE);// set trigger level for Channel-4, Rising slope
                Wait();

                SetTriggerPosition(0);//set trigger postion to zero
                Wait();

                // The ten Wait calls plus RunSingle make the whole setup take about 57 s.
                RunSingle();//Run single
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog,"SCopeCOntrol()->SetScopeSettingsTocapture65mswith2ns()" + ex);
            }
        }
        

        /// <summary>
        /// Reads back what SetScopeSettingsTocapture65mswith2ns set and returns true only if all
        /// six values match exactly. Those are the horizontal scale against dhorizontalscale,
        /// channel 1 offset and position at 0, trigger position 0, sample rate 500,000,000 and the
        /// expected record length. An exception gives false.
        /// </summary>
        public bool ReadScopesettingsfor65mswith2ns(double dhorizontalscale = 0.01)
        {

            bool bStatus = false;
            try
            {
                double dHorozondalScle = GetHorizondalScalePerDiv();
                Wait();

                double recordLengthData = 50000000;
                // Here the shorter 25,000,000 length is expected only when the scale is exactly
                // 0.005; every other value expects 50,000,000.
                if (dhorizontalscale == 0.005) recordLengthData = 25000000;
                long lRecordLength = GetRecordLength();
                Wait();


                double dOffset = GetOffset(1);
                System.Threading.Thread.Sleep(3000);

                double dPositon = GetPosition(1);
                Wait();

                double dSampleRate = GetSampleRate();
                System.Threading.Thread.Sleep(3000);

                double dTriggerPosition = GetTriggerPosition();
                Wait();


                // All comparisons use exact ==, so each reply must parse to the identical number.
                if (dHorozondalScle == dhorizontalscale && dPositon == 0 && dOffset == 0 && lRecordLength == recordLengthData && dSampleRate == 500000000 && dTriggerPosition == 0) bStatus = true; ;
             }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog,"SCopeCOntrol()->ReadScopesettingsfor65mswith2ns()" + ex);
            }
            return bStatus;
        }

             /// <summary>
             /// Saves channel ch on the scope under ScopeWaveformloc, copies the .wfm file to
             /// DirSignalPath, and reports success only if the local file exists afterwards.
             /// LocalLocation stays "" if an exception happens before it is set.
             /// </summary>
             public bool SaveSignal(string ch, string _Filename,out  string LocalLocation)
        {
            bool bStatus = false;
            LocalLocation = "";
            try
            {
                
                // SaveChannel adds ".wfm" to its own copy of the path, so the extension is added
                // to _Filename separately below to build the same file name.
                SaveChannel(ch, ScopeWaveformloc + _Filename);

               
               FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog,"Waveform Saved successfully:");
                Wait();

                _Filename += ".wfm";

                    LocalLocation = FWAppObj.FWHost.DirSignalPath + _Filename;

                // First tries the scope path c\GRL\grlqic3\, and if that copy reports failure,
                // tries GRL\grlqic3\ without the drive part.
                if (!ModuleHelperTPR.CopySignalFileFromScope("c\\GRL\\grlqic3\\" + _Filename, LocalLocation))
                    ModuleHelperTPR.CopySignalFileFromScope("GRL\\grlqic3\\" + _Filename, LocalLocation);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NormalLog,"Waveform out Location: " + LocalLocation);
                
                // Success depends on whether the local file exists, not on the copy's return
                // value, so a file with the same name left from an earlier run also counts.
                if (File.Exists(LocalLocation))
                {                    
                    bStatus = true;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ScopeConnection : SaveSignal() -> ", ex);
            }
          
            return bStatus;
        }
    } //end class ScopeControl
}// end namespacename
