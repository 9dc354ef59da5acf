using AppFrameWork;
using TelroTra.SysData;
using System;
using System.Globalization;

namespace TelroTra.Communication
{
    /// <summary>
    /// This class for Power controlls
    /// </summary>

    public static class PowerSupply
    {
        #region FIELDS

        #region CONST

        /// <summary>
        /// This is the pause in milliseconds between a measure query and its read.
        /// </summary>
        private static int TIME_OUT = 500;

        #endregion CONST

        private static BRIVATRAVisaIO mBRIVATRAVisaIOPS;

        private static int m_Session;

        #endregion FIELDS

        #region PROPERTIES

        /// <summary>
        /// Gets a value indicating whether open
        /// </summary>
        public static bool IsOpen { get; private set; }

        /// <summary>
        /// Gets or sets the resource nam e
        /// </summary>
        public static PowerSupplyType ResourceName { get; set; }

        #endregion PROPERTIES

        #region METHODS

        /// <summary>
        /// Open the connection based on IoAddress
        /// </summary>
        /// <param name="ioAddress">the USB address</param>
        /// <returns>returns the session Id</returns>
        public static int Open(string ioAddress)
        {
            // As in DigitalMultimeter, each Open replaces the shared VISA object.
            mBRIVATRAVisaIOPS = new BRIVATRAVisaIO();
            try
            {
                // access mode set as shared 2- Exclusive, 0- Shared
                m_Session = mBRIVATRAVisaIOPS.Open(ioAddress, AccessMode.Shared, 10 * 1000);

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
                IsOpen = false;
                m_Session = -1;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, "OpenConnection : OpenConnection() " + ex);
            }
            return m_Session;
        }

        /// <summary>
        /// Close the connection. If success returns 0. If not success return -1
        /// </summary>
        /// <returns>returns 0- sucess, -1 return failure</returns>
        public static int Close()
        {
            // There is no guard here, so this throws if Open was never called.
            return mBRIVATRAVisaIOPS.Close();
        }

        /// <summary>
        /// Turn ON/OFF the power  supply
        /// </summary>
        /// <param name="turnOnOff">true to turnON and false to TurnOFF</param>
        /// <returns>return 0 false - 1</returns>
        public static int PowerSupplyONOFF(bool turnOnOff)
        {
            // A closed supply returns 0. That is the same value a successful write would give, so
            // callers cannot tell the two apart.
            if (IsOpen == false) return 0;
            int iresult = 0;

            // Only a Keysight supply is switched. For any other type nothing is sent and 0 is
            // returned.
            if (ResourceName == PowerSupplyType.Keysight)
            {
                if (IsOpen)
                {
                    if (turnOnOff)//if true then ON (1)
                        iresult = mBRIVATRAVisaIOPS.WriteString("OUTP ON");
                    else //if false then OFF (0)
                        iresult = mBRIVATRAVisaIOPS.WriteString("OUTP OFF");
                }
            }
            return iresult;
        }

        /// <summary>
        /// Set the current limit
        /// </summary>
        /// <param name="currLimit">the current limit as string</param>
        /// <returns>returns 0 - fail, 1 - success</returns>
        public static int SetCurrentLimit(string currLimit)
        {
            if (IsOpen == false) return 0;
            return mBRIVATRAVisaIOPS.WriteString("CURR " + currLimit);
        }

        /// <summary>
        /// Measures the amount of current
        /// </summary>
        /// <returns>return current as string</returns>
        public static string MeasureCurrent(RigolChannels ch = RigolChannels.Channel1)
        {
            if (IsOpen == false) return "";
            string current = "";
            if (ResourceName == PowerSupplyType.Keysight)
            {
                if (IsOpen)
                {
                    mBRIVATRAVisaIOPS.WriteString("MEAS:CURR?");
                    // The Keysight path waits before reading, but the Rigol path reads at once.
                    SysData.HelperModule.Sleep(TIME_OUT);
                    current = mBRIVATRAVisaIOPS.ReadString();
                }
            }
            else if (ResourceName == PowerSupplyType.Rigol)
            {
                // The Rigol channel is addressed by the enum's numeric value, for example
                // "MEAS:CURR? CH1".
                mBRIVATRAVisaIOPS.WriteString("MEAS:CURR? CH" + (int)ch);
                current = mBRIVATRAVisaIOPS.ReadString();
            }
            return current;
        }

        /// <summary>
        /// Set theh voltage
        /// </summary>
        /// <param name="voltage">the voltage</param>
        /// <returns>returns 0 fail, 1 success</returns>
        public static int SetVoltage(string voltage)
        {
            if (IsOpen == false) return 0;
            return mBRIVATRAVisaIOPS.WriteString("VOLT " + voltage);
        }

        /// <summary>
        /// Measures the power
        /// </summary>
        /// <returns>returns power as string</returns>
        public static string MeasurePower(RigolChannels ch = RigolChannels.Channel1)
        {
            if (IsOpen == false) return "";
            // Only Rigol reports power. Other types get an empty string.
            if (ResourceName == PowerSupplyType.Rigol)
            {
                mBRIVATRAVisaIOPS.WriteString("MEAS:POWE? CH" + (int)ch);
                return mBRIVATRAVisaIOPS.ReadString();
            }
            return "";
        }

        /// <summary>
        /// Measures teh voltage
        /// </summary>
        /// <returns>returns voltage as string</returns>
        public static string MeasureVoltage(RigolChannels ch = RigolChannels.Channel1)
        {
            if (IsOpen == false) return "";
            // Keysight reads at once, while Rigol waits TIME_OUT before reading.
            if (ResourceName == PowerSupplyType.Keysight)
            {
                mBRIVATRAVisaIOPS.WriteString("MEAS:VOLT?");
                return mBRIVATRAVisaIOPS.ReadString();
            }
            else if (ResourceName == PowerSupplyType.Rigol)
            {
                mBRIVATRAVisaIOPS.WriteString("MEAS:VOLT? CH" + (int)ch);
                SysData.HelperModule.Sleep(TIME_OUT);
                return mBRIVATRAVisaIOPS.ReadString();
            }
            return "";
        }

        /// <summary>
        /// Measures all
        /// </summary>
        /// <returns>returns string</returns>
        public static string MeasureAll(RigolChannels ch = RigolChannels.Channel1)
        {
            // Despite its name, this method only measures voltage.
            if (IsOpen == false) return "";
            string value = "";
            if (ResourceName == PowerSupplyType.Keysight)
            {
                if (IsOpen)
                {
                    mBRIVATRAVisaIOPS.WriteString("MEAS:VOLT?");
                    SysData.HelperModule.Sleep(TIME_OUT); ;
                    value = mBRIVATRAVisaIOPS.ReadString();
                }
            }
            else if (ResourceName == PowerSupplyType.Rigol)
            {
                mBRIVATRAVisaIOPS.WriteString("MEAS:VOLT? CH" + (int)ch);
                SysData.HelperModule.Sleep(TIME_OUT);
                value = mBRIVATRAVisaIOPS.ReadString();
            }
            return value;
        }

        /// <summary>
        /// Check the volatge is correct
        /// sets the voltage 
        /// verfies the voltage (+-10%)
        /// </summary>
        /// <returns></returns>
        public static bool VerifyVoltage(string voltage)
        {
            bool iSetPass = true;
            try
            {
                if (IsOpen)
                {
                    // This always measures the default channel, Channel1.
                    string currv = MeasureVoltage();
                    double dCurrent = 0;
                    // If the measured value does not parse, it becomes 0. With a positive
                    // setpoint, 0 falls outside the band and fails.
                    double.TryParse(currv, NumberStyles.Float, CultureInfo.InvariantCulture, out dCurrent);
                    double dVoltage = 0;
                    double.TryParse(voltage, NumberStyles.Float, CultureInfo.InvariantCulture, out dVoltage);
                    // The pass band is ±10% of the setpoint. For example, 5 V passes from 4.5 V to
                    // 5.5 V inclusive.
                    double pVolt = (dVoltage * 0.10) + dVoltage;
                    // If the setpoint is negative, nVolt is greater than pVolt and no reading can
                    // pass.
                    double nVolt = dVoltage - (dVoltage * 0.10);
                    if (dCurrent > pVolt || dCurrent < nVolt)
                        iSetPass = false;
                }
                else
                    iSetPass = false;
            }
            catch (Exception ex)
            {
                iSetPass = false;
                HelperModule.Debug("PowerSupply -> SetAndVerifyVoltage() : ", ex);
            }
            return iSetPass;
        }

        /// <summary>
        /// Set the voltage and verification with +-10 % in the measuremenet
        /// </summary>
        /// <param name="voltage">the voltage</param>
        /// <returns>returns true and false</returns>
        public static bool SetVerifyVoltage(string voltage)
        {
            int retStatus = SetVoltage(voltage);
            // A write result of 0 is treated as success here. A closed supply also returns 0 from
            // SetVoltage, but VerifyVoltage then fails it through IsOpen.
            if (retStatus == 0)
                return VerifyVoltage(voltage);
            else
                return false;
        }
        #endregion METHODS
    }
}
