using AppFrameWork;
using TelroTra.SysData;
using System;
using System.Globalization;
using System.Threading;

namespace TelroTra.Communication
{
    /// <summary>
    /// DigitalMultimeter
    /// </summary>
    public static class DigitalMultimeter
    {
        #region FIELDS

        /// <summary>
        /// All members share this one VISA object, so opening again replaces the handle used by
        /// every other call.
        /// </summary>
        private static BRIVATRAVisaIO mBRIVATRAVisaIODM;
        private static int m_iConfigTimeout = 30;

        private static int m_Session;
        #endregion FIELDS

        #region PROPERTIES

        /// <summary>
        /// Gets a value indicating whether is open connection
        /// </summary>
        public static bool IsOpen { get; private set; } = false;

        #endregion PROPERTIES

        #region METHODS

        /// <summary>
        /// Open the connection based on IoAddress
        /// </summary>
        /// <param name="ioAddress">the USB address</param>
        /// <returns>returns the session Id</returns>
        public static int Open(string ioAddress)
        {
            // A new VISA object is made on every Open, so the object from an earlier Open is no
            // longer used by any call.
            mBRIVATRAVisaIODM = new BRIVATRAVisaIO();
            try
            {
                // access mode set as shared 2- Exclusive, 0- Shared
                m_Session = mBRIVATRAVisaIODM.Open(ioAddress, AccessMode.Shared, 10 * 1000);

                // A return of 0 from Open counts as success here. Any other value leaves IsOpen
                // false, and GetVoltage and GetCurrent then return 0.
                if (m_Session == 0)
                {
                    IsOpen = true;
                }
                else
                {
                    IsOpen = false;
                }
            }
            catch (Exception ex)
            {
                // On an exception the connection counts as closed and -1 is returned.
                IsOpen = false;
                m_Session = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "OpenConnection : OpenConnection() " + ex);
            }
            // Callers get the raw session result, with 0 meaning connected.
            return m_Session;
        }

        /// <summary>
        /// Close the connection. If success returns 0. If not success return -1
        /// </summary>
        /// <returns>returns 0- sucess, -1 return failure</returns>
        public static int Close()
        {
            IsOpen = false;
            try
            {
                // This throws if Open was never called, because the VISA object is still null. In
                // that case the method returns -1.
                return mBRIVATRAVisaIODM.Close();
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            return -1;
        }

        /// <summary>
        /// Configures the digital multimeter
        /// </summary>
        public static int ConfigureDMM()
        {
            // This does not check IsOpen, so calling it before Open throws a null reference
            // exception.
            int rValue = mBRIVATRAVisaIODM.WriteString("CONFigure:VOLTage:DC \n");// set to voltage for testing
            // Each command is followed by a 30 ms pause, which gives the meter time to apply it
            // before the next command.
            Thread.Sleep(m_iConfigTimeout);
            return rValue;
        }

        /// <summary>
        /// Reads the voltage from the Digital Multimeter
        /// /// </summary>
        /// <returns> Voltage as double </returns>
        public static double GetVoltage()
        {
            double dReadVoltage = 0;

            try
            {
                if (IsOpen)
                {
                    string sReadValue = "";

                    // The meter is put back into DC voltage mode first, because GetCurrent may
                    // have left it in current mode.
                    int rValue = mBRIVATRAVisaIODM.WriteString("CONFigure:VOLTage:DC \n");// set to voltage for testing
                    Thread.Sleep(m_iConfigTimeout);

                    mBRIVATRAVisaIODM.WriteString("MEASure:VOLTage:DC? \n");// set to voltage for testing
                    Thread.Sleep(m_iConfigTimeout);
                    sReadValue = mBRIVATRAVisaIODM.ReadString();
                    Thread.Sleep(m_iConfigTimeout);

                    // If the reply does not parse, TryParse sets the output to 0. A reading of 0
                    // can therefore mean either a failed read or a true zero.
                    Double.TryParse(sReadValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dReadVoltage);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            return dReadVoltage;
        }

        public static double GetCurrent()
        {
            double dReadCurrent = 0;

            try
            {
                if (IsOpen)
                {
                    string sReadValue = "";
                    int rValue = mBRIVATRAVisaIODM.WriteString("CONFigure:CURRent:DC \n");
                    Thread.Sleep(m_iConfigTimeout);

                    rValue = mBRIVATRAVisaIODM.WriteString("MEASure:CURRent:DC? \n");
                    Thread.Sleep(m_iConfigTimeout);
                    sReadValue = mBRIVATRAVisaIODM.ReadString();
                    Thread.Sleep(m_iConfigTimeout);
                    // As in GetVoltage, a reply that does not parse gives 0.
                    Double.TryParse(sReadValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dReadCurrent);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            return dReadCurrent;
        }

        /// <summary>
        /// This methods ON OF the reading.
        /// </summary>
        ///<param name="IsTurnON">Check TumOn TurnOFF - true/false</param>
        /// <returns> true </returns>
        public static bool TurnONOFF(bool IsTurnON)
        {
            bool status = false;

            try
            {
                // Only the "on" path sends commands: DC voltage mode, external trigger source,
                // then arm. Passing false sends nothing. Status is never set, so the method always
                // returns false.
                if (IsTurnON)
                {
                    mBRIVATRAVisaIODM.WriteString("CONFigure:VOLTage:DC \n");
                    Thread.Sleep(m_iConfigTimeout);
                    mBRIVATRAVisaIODM.WriteString("TRIG:SOUR:EXT \n");
                    Thread.Sleep(m_iConfigTimeout);
                    // Unlike the other commands, this one is sent without a trailing newline.
                    mBRIVATRAVisaIODM.WriteString("INIT");
                    Thread.Sleep(m_iConfigTimeout);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            return status;
        }
        #endregion METHODS
    }
}
