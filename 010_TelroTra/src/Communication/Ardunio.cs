/*
 * Finds a serial port through WMI and opens it at 115200 baud, keeping the one open connection in
 * a static field that the read methods and later Open calls share. Open closes any earlier port
 * and asks AutodetectArduinoPort for the first Win32_SerialPort entry whose Description contains
 * "Arduino". It records the outcome in IsArdunioOpen. ReadLine and ReadExisting trim what arrives;
 * like Open, they log failures instead of throwing and return an empty string. GetPortNames runs a
 * separate WMI scan that maps each port description to its device ID.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Management;
using AppFrameWork;

namespace TelroTra.Communication
{
    public static class Ardunio
    {
        /// <summary>
        /// Null until the first Open; each later Open replaces it with a fresh instance.
        /// </summary>
        static SerialPort myPort;

        public static Dictionary<string, string> SerialComports { get; set; }
        public static bool IsArdunioOpen { get; set; }
        public static string Open()
        {
            string comportName = "";
            try
            {
                if (myPort != null)
                    myPort.Close();

                myPort = new SerialPort();
                myPort.BaudRate = 115200;
                string serialPort = AutodetectArduinoPort();
                // No port matched, so the new SerialPort is left unopened and the method returns
                // without throwing.
                if (serialPort == null) { IsArdunioOpen = false; return comportName; }
                myPort.PortName = serialPort;
                myPort.Open();
                IsArdunioOpen = true;

            }
            catch (Exception ex)
            { IsArdunioOpen = false; FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "Ardunio : Open() - \nComport ID -" + comportName, ex); }

            return comportName;
        }

        public static string ReadLine()
        {
            string retVal = "";
            try
            {
                // Blocks until a newline arrives, and with the default infinite ReadTimeout it can
                // wait indefinitely. An unopened or null port is caught, logged and yields an
                // empty string.
                retVal = myPort.ReadLine().Trim();
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "Ardunio : ReadLine() - ", ex); }

            return retVal;
        }
        public static string ReadExisting()
        {
            string retVal = "";
            try
            {
                // Returns only what is already buffered, without waiting, so the result can be
                // empty or hold a partial line.
                retVal = myPort.ReadExisting().Trim();
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "Ardunio : ReadLine() - ", ex); }

            return retVal;
        }

        public static Dictionary<string, string> GetPortNames()
        {
            // Rebuilds SerialComports on every call. The boolean result is not used here, so an
            // empty dictionary means either no ports or a WMI failure.
            DetectSerialPort();
            return SerialComports;
        }

        private static string AutodetectArduinoPort()
        {
            ManagementScope connectionScope = new ManagementScope();
            SelectQuery serialQuery = new SelectQuery("SELECT * FROM Win32_SerialPort");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(connectionScope, serialQuery);

            try
            {
                foreach (ManagementObject item in searcher.Get())
                {
                    string desc = item["Description"].ToString();
                    string deviceId = item["DeviceID"].ToString();

                    // The first match wins, so with two matching boards the WMI enumeration order
                    // decides which one is used.
                    if (desc.Contains("Arduino"))
                    {
                        return deviceId;
                    }
                }
            }
            catch (ManagementException ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "Ardino : AutodetectArduinoPort() " + ex); }

            return null;
        }
        private static bool DetectSerialPort()
        {
            SerialComports = new Dictionary<string, string>();
            ManagementScope connectionScope = new ManagementScope();
            SelectQuery serialQuery = new SelectQuery("SELECT * FROM Win32_SerialPort");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(connectionScope, serialQuery);

            try
            {
                foreach (ManagementObject item in searcher.Get())
                {
                    string desc = item["Description"].ToString();
                    string deviceId = item["DeviceID"].ToString();
                    // Description is the key, so ports that share a description keep only the
                    // first device ID seen.
                    if (!SerialComports.ContainsKey(desc))
                        SerialComports.Add(desc, deviceId);
                }

                if (SerialComports.Count > 1)
                    return true;
            }
            catch (ManagementException ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, "Ardunio : DetectSerialPort() - ", ex); }


            return false;
        }
    }
}
