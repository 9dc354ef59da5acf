/*
 * Checks whether the hardware controller at a given IP address is reachable and reopens the static
 * Ethernet connection when it is not. It then copies debug and timing settings from the host
 * property bag onto flags held by the data-stream, real-time data, packet and Ethernet components.
 * InitHWCommunication calls LogDebugData after any reconnect, so the settings are applied after
 * the port has been re-initialized. All state lives in static members, so every caller shares the
 * same summary model and start flag.
 */
using AppFrameWork;
using System;

namespace QiDataModel
{
    public static class ModuleHelper
    {
        /// <summary>
        /// Created once when the type is initialized and shared by every caller of this static
        /// class.
        /// </summary>
        public static AppFrameWork.TestResultSummaryModel TestResultSummary = new AppFrameWork.TestResultSummaryModel();
        public static bool IsApplicationStarted = false;

        public static void Initialize(AppFrameWork.Host host)
        {
        }

        public static void InitHWCommunication(string IpAddress)
        {
            try
            {
                bool isValidIPAddress = false;
                System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
                // The timeout argument is 1 ms, so a controller that answers slowly counts as
                // unreachable and leads to the reconnect branch below.
                System.Net.NetworkInformation.PingReply pingReply = ping.Send(IpAddress, 1);
                // The address counts as valid only when the ping succeeds and the host already
                // reports an open Ethernet state; if either check fails, the connection is
                // reconfigured.
                if ((pingReply.Status == System.Net.NetworkInformation.IPStatus.Success) && (FWAppObj.FWHost.EthernetConnectionStatus == EthernetConnectionState.Open))
                    isValidIPAddress = true;

                if (!isValidIPAddress)
                {
                    // Stores the given address in the controller configuration at index 0 before
                    // the port is disposed and reopened.
                    WelriNo.EthernetEngine.UpdateBRIVATRAControllerConfig(0, IpAddress);
                    WelriNo.EthernetEngine.EthernetCommunication.Dispose();
                    System.Threading.Thread.Sleep(10);
                    WelriNo.EthernetEngine.EthernetCommunication.InitilizePort();
                }

                // Runs whether or not a reconnect happened, so the debug settings are reapplied on
                // every call.
                LogDebugData();
            }
            catch (Exception ex)
            {
                // Any failure is logged here and not passed on to the caller. That includes the
                // exception Ping.Send throws for a null or invalid address.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "USB-PD : ModuleHelper : InitHWCommunication() ", ex);
            }
        }

        /// <summary>
        /// Reads each setting once and copies its value onto a component field, so a later change
        /// in the property bag has no effect until this method runs again.
        /// </summary>
        public static bool LogDebugData()
        {
            bool returnStatus = false;

            PropertyBag PropBag = FWAppObj.FWHost.PropertyBag;

            var val1 = PropBag.GetPropertyValue(PropertyItem.DEBUG_LOG_RAW_LSADC_DATA);
            bool isDMABandwidthCheckEnabled = val1;

            TelroTra.DataStreamService.m_LogRawDmaData = isDMABandwidthCheckEnabled;


            var val2 = PropBag.GetPropertyValue(PropertyItem.DEBUG_LOG_RTDM_DATA);
            FWAppObj.FWHost.RTDataManager.m_LogEnabled = val2;

            var val3 = PropBag.GetPropertyValue(PropertyItem.DEBUG_RTDM_SELFDIAGNOSIS);
            FWAppObj.FWHost.RTDataManager.m_SelfDiagnosisEnabled = val3;

            var val4 = PropBag.GetPropertyValue(PropertyItem.DEBUG_LOG_CC_LINE_DATA);
            FWAppObj.FWHost.PacketDataManager.m_LogBMCDecoded = val4;

            var val5 = PropBag.GetPropertyValue(PropertyItem.DEBUG_LOG_READ_COMMAND);
            WelriNo.EthernetEngine.EthernetCommunication.m_DebugRead = val5;

            var val6 = PropBag.GetPropertyValue(PropertyItem.DEBUG_LOG_WRITE_COMMAND);
            WelriNo.EthernetEngine.EthernetCommunication.m_DebugWrite = val6;

            var val7 = PropBag.GetPropertyValue(PropertyItem.DEBUG_LOG_RAW_LSADC_DATA);
            WelriNo.EthernetEngine.EthernetCommunication.m_DebugRead_Lsadc = val7;

            var val8 = PropBag.GetPropertyValue(PropertyItem.DEBUG_LOG_READ_COMMAND_QIPACKETS);
            WelriNo.EthernetEngine.EthernetCommunication.m_DebugRead_QIPkts = val8;

            var val9 = PropBag.GetPropertyValue(PropertyItem.COIL_Subsample);
            FWAppObj.FWHost.RTDataManager.Subsample_Coil = (int)val9;

            var val10 = PropBag.GetPropertyValue(PropertyItem.RECTIFIED_Subsample);
            FWAppObj.FWHost.RTDataManager.Subsample_Rect = (int)val10;

            var val11 = PropBag.GetPropertyValue(PropertyItem.DEBUG_LOG_RTDM_DATA_COIL);
            FWAppObj.FWHost.RTDataManager.m_LogEnabled_Coil = val11;

            var val12 = PropBag.GetPropertyValue(PropertyItem.DEBUG_LOG_RTDM_DATA_RECT);
            FWAppObj.FWHost.RTDataManager.m_LogEnabled_Rect = val12;


            // In signal-analyzer mode, the host debug-log switch can force decoded CC-line logging
            // on, overriding the value copied from the property bag above; it never turns that
            // logging off.
            if (FWAppObj.FWHost.AppMode == AppModule.QC_CMD_MODE_QI_SIGNAL_ANALYZER)
            {
                if (FWAppObj.FWHost.enableDebugLog) FWAppObj.FWHost.PacketDataManager.m_LogBMCDecoded = true;
            }

            int iWriteDelay = 5, iReadDelay = 10;
            // The delays are stored as strings in the property bag and are parsed here before
            // being passed to the Ethernet layer.
            Int32.TryParse(PropBag.GetValue(PropertyItem.WRITE_TIME_DELAY.ToString()), out iWriteDelay);
            Int32.TryParse(PropBag.GetValue(PropertyItem.READ_TIME_DELAY.ToString()), out iReadDelay);

            WelriNo.EthernetEngine.EthernetCommunication.iWritetimeDelay = iWriteDelay;
            WelriNo.EthernetEngine.EthernetCommunication.iReadtimeDelay = iReadDelay;

            // Ends by letting the TPR helper and then the TPT helper apply their own settings.
            QiDataModelTPR.ModuleHelperTPR.LogDebugData();
            WelvoTra.ModuleHelperTPT.LogDebugData();

            return returnStatus;
        }
    }
}
