using System;
using System.Linq;
using System.Globalization;
using System.Threading;
using AppFrameWork; //Added for App FrameWork
using TelroTra.SysData;

using System.Windows;

using WelriNo;
using TelroTra.Utils;
using System.IO.Ports;

namespace TelroTra.Communication
{
    /// <summary>
    /// Eload connection controller class
    /// </summary>
    public class EloadController
    {
        #region FIELDS

        // Fields for VISA communication and operations
        private BRIVATRAVisaIO m_VisaObj = null;

        /// <summary>
        /// This timeout is in milliseconds and is passed to VISA Open.
        /// </summary>
        private int TIME_OUT = 5000;
        private int m_iConfigTimeout = 30;

        #endregion FIELDS

        #region METHODS

        /// <summary>
        /// EloadController for class intialzation
        /// </summary>
        /// <param name="rscName">the resource DMM</param>
        public EloadController(string rscName)
        {
            // The resource name is not used here. The connection is made only when Connect is
            // called.
            try
            {
                m_VisaObj = new BRIVATRAVisaIO();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "EloadController() -> ", ex);
            }
        }

        /// <summary>
        /// Connect
        /// </summary>
        /// <param name="rscName">the resource name</param>
        /// <returns>returns true when connected or false</returns>
        public bool Connect(string rscName)
        {
            bool retStatus = false;
            string idnValue = "";
            try
            {
                // A return of 0 from Open means success, which matches DigitalMultimeter.
                if (m_VisaObj.Open(rscName, AccessMode.Shared, TIME_OUT) == 0)
                {
                    // Termination is enabled before the first query, so ReadString stops at the
                    // reply terminator.
                    m_VisaObj.SetTerminationEnabled(true);
                    m_VisaObj.WriteString("*idn?\n");
                    Thread.Sleep(100);
                    idnValue = m_VisaObj.ReadString();
                    // An empty reply causes the query to be sent once more, this time without a
                    // newline. This covers instruments that answer only one of the two forms.
                    if (idnValue == "")
                    {
                        m_VisaObj.WriteString("*idn?");
                        Thread.Sleep(100);
                        idnValue = m_VisaObj.ReadString();
                    }
                    // The connection succeeds only when the identity string names one of the
                    // listed makers. Any other maker returns false, even though the session stays
                    // open.
                    if (idnValue != "")
                    {
                        //Need this is Prod for respond : //*idn?\r\n
                        //reply from Eload is //KEYSIGHT TECHNOLOGIES,EL34143A,MY53000240,A.02.01
                        //check for both - Agilent and Keysight.
                        if (idnValue.ToUpper().Contains("CHROMA"))
                        {//e-Load Ch301013
                            retStatus = true;
                        }
                        else if (idnValue.ToUpper().Contains("AGILENT") || idnValue.ToUpper().Contains("KEYSIGHT"))
                        {// e-Load Keysight
                            retStatus = true;
                        }
                        else if (idnValue.ToUpper().Contains("TEKTRONIX") || idnValue.ToUpper().Contains("KEITHLEY"))
                        {//e-Load Tektronix / Keithley
                            retStatus = true;
                        }
                        else if (idnValue.ToUpper().Contains("ITECH"))
                        {//eLoad ITECH IT8511L
                            retStatus = true;
                        }
                        else
                        {
                            retStatus = false;
                        }
                    }
                }
                else
                {
                    retStatus = false;
                }
            }
            catch (Exception ex)
            {
                retStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "Connect() -> ", ex);
            }
            return retStatus;
        }

        /// <summary>
        /// Configures the eload
        /// </summary>
        /// <param name="dVolt">the double volt</param>
        /// <param name="dCh1Data">the channel1Data</param>
        /// <param name="dCh2Data">the channel2Data</param>
        /// <returns>return true when success or false </returns>
        public bool ConfigEload(double dVolt, double dCh1Data, double dCh2Data,EloadModeConfig Modeconfig = EloadModeConfig.ConstantCurrent)
        {
            // This is set to true once every command is sent.
            bool execStatus = false;
            try
            {
                // The order is: voltage range, turn-on voltage, mode, channel select, activate,
                // setpoints, then slew rates. The setpoint commands belong to whichever mode was
                // just selected.
                m_VisaObj.WriteString("CONF:VOLT:RANG H\n");
                Thread.Sleep(m_iConfigTimeout);
                // ToString uses the invariant culture, so a dot decimal separator goes into
                // the command. The same applies in SetCurrent and SetPower.
                m_VisaObj.WriteString("CONF:VOLT:ON " + dVolt.ToString(CultureInfo.InvariantCulture) + "\n");
                Thread.Sleep(m_iConfigTimeout);

                if (Modeconfig == EloadModeConfig.ConstantPower)
                    m_VisaObj.WriteString("MODE CPH\n"); //CPH
                else
                    m_VisaObj.WriteString("MODE CCH\n"); //CCH
                Thread.Sleep(m_iConfigTimeout);
                m_VisaObj.WriteString("Channel 1\n");
                Thread.Sleep(m_iConfigTimeout);
                m_VisaObj.WriteString("Channel:Active ON\n");
                Thread.Sleep(m_iConfigTimeout);
                // The two values are L1 and L2 setpoints. They are watts in power mode and amps in
                // current mode.
                if (Modeconfig == EloadModeConfig.ConstantPower)
                    SetPower(dCh1Data, dCh2Data);
                else
                    SetCurrent(dCh1Data, dCh2Data); //A                
                m_VisaObj.WriteString("Current:Static:Rise 0.100\n"); //Set load change slew rate (rise rise)
                Thread.Sleep(m_iConfigTimeout);
                m_VisaObj.WriteString("Current:Static:Fall 0.100\n"); //Set load change slew rate (decrease slew rate)
                Thread.Sleep(m_iConfigTimeout);
                execStatus = true;
            }
            catch (Exception ex)
            {
                execStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "ConfigEload() -> ", ex);
            }
            return execStatus;
        }

        /// <summary>
        /// Returns the voltag of Eload mesaurements
        /// </summary>
        /// <returns>returns voltage as double</returns>
        public double GetVoltage()
        {
            double val = 0;
            string voltage = "";
            try
            {
                if (true)
                {
                    m_VisaObj.WriteString("MEASURE:VOLTAGE?\n");
                    Thread.Sleep(m_iConfigTimeout);
                    string vol = m_VisaObj.ReadString();
                    // This formatted string is built but never returned.
                    voltage = vol.Replace("\n", "") + " V";
                    Thread.Sleep(m_iConfigTimeout);
                    double result = double.NaN;
                    // If the reply does not parse, the result is NaN rather than 0, so callers can
                    // tell a failed read from a true zero.
                    if (double.TryParse(vol.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
                    {
                    }
                    else
                    {
                        result = double.NaN;
                    }
                    val = result;
                }

            }
            catch (Exception ex)
            {
                voltage = "";
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "GetVoltage() -> ", ex);
            }

            return val;
        }

        /// <summary>
        /// Reads the current from Eload
        /// </summary>
        /// <returns>returns current as string</returns>
        public string GetCurrent()
        {
            string current = "";
            try
            {
                if (true)
                {
                    m_VisaObj.WriteString("MEASure:current?\n");
                    Thread.Sleep(m_iConfigTimeout);
                    current = m_VisaObj.ReadString();
                    // An empty reply is returned as it is. Otherwise only newlines are stripped,
                    // and the value is not parsed.
                    if (current == "")
                    {
                        return current; //quickFix When the data is empty, no need to check further
                    }
                    current = current.Replace("\n", "");
                }
            }
            catch (Exception ex)
            {
                current = "";
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "GetCurrent() -> ", ex);
            }

            return current;
        }

        /// <summary>
        /// Sets Current in Eload
        /// </summary>
        /// <param name="dCh1Cur">the current channel1</param>
        /// <param name="dCh2Cur">the current channel2</param>
        /// <returns>turn true when success or false</returns>
        public bool SetCurrent(double dCh1Cur, double dCh2Cur)
        {
            // This is set to true once both writes succeed.
            bool exeStatus = false;
            try
            {
                Thread.Sleep(m_iConfigTimeout);
                m_VisaObj.WriteString("Current:Static:L1 " + dCh1Cur.ToString(CultureInfo.InvariantCulture) + "\n"); //set the load current
                Thread.Sleep(m_iConfigTimeout);
                m_VisaObj.WriteString("Current:Static:L2 " + dCh2Cur.ToString(CultureInfo.InvariantCulture) + "\n"); //set the load current
                Thread.Sleep(m_iConfigTimeout);
                exeStatus = true;
            }
            catch (Exception ex)
            {
                exeStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "SetCurrent() -> ", ex);
            }

            return exeStatus;
        }

        /// <summary>
        /// Set the power in Watts
        /// </summary>
        /// <param name="dCh1Pwr">the channel 1 power in watts</param>
        /// <param name="dCh2Pwr">the channel2 power in watts</param>
        /// <returns>return true when success or false</returns>
        public bool SetPower(double dCh1Pwr, double dCh2Pwr)
        {
            // This starts as true, so it reports success unless an exception is thrown.
            bool exeStatus = true;
            try
            {
                Thread.Sleep(m_iConfigTimeout);
                m_VisaObj.WriteString("POWer:Static:L1 " + dCh1Pwr.ToString(CultureInfo.InvariantCulture) + "\n"); //set the load power
                Thread.Sleep(m_iConfigTimeout);
                m_VisaObj.WriteString("POWer:Static:L2 " + dCh2Pwr.ToString(CultureInfo.InvariantCulture) + "\n"); //set the load power
                Thread.Sleep(m_iConfigTimeout);
            }
            catch (Exception ex)
            {
                exeStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "EloadController -> SetPower() -> ", ex);
            }

            return exeStatus;
        }

        /// <summary>
        /// Turn On and OFF the load measurement
        /// </summary>
        /// <param name="bOn">the true</param>
        /// <returns>returns true and false</returns>
        public bool TournOnOffLoad(bool bOn)
        {
            // This is set to true once the command is sent.
            bool retStatus = false;
            try
            {
                if (bOn)
                    m_VisaObj.WriteString("Load ON\n");
                else
                    m_VisaObj.WriteString("Load OFF\n");
                Thread.Sleep(m_iConfigTimeout);
                retStatus = true;
            }
            catch (Exception ex)
            {
                retStatus = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "TournOnOffLoad() -> ", ex);
            }
            return retStatus;
        }

        #endregion METHODS
    }
}
