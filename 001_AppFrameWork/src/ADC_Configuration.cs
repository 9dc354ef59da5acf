using System;
using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// Manages the ADC (Analog to Digital Converter) channel configuration.
    /// </summary>
    public class ADC_Configuration
    {
        /// <summary>
        /// Channels keep the order they were added in, and duplicates are allowed.
        /// </summary>
        private List<MeasurementChannels> m_PortA_Channels;

        public ADC_Configuration()
        {
            m_PortA_Channels = new List<MeasurementChannels>();
        }

        /// <summary>
        /// List of measurement channels for PortA in the order they were added.
        /// </summary>
        public List<MeasurementChannels> PortA_Channels
        {
            get { return m_PortA_Channels; }
        }

        /// <summary>
        /// Adds a list of channels to ADC configuration.
        /// </summary>
        /// <param name="channelList">List of MeasurementChannels.</param>
        public void AddChannelConfiguration(List<MeasurementChannels> channelList)
        {
            foreach (MeasurementChannels channel in channelList)
            {
                AddChannelConfiguration(channel);
            }
        }

        /// <summary>
        /// Adds channels to ADC configuration.
        /// </summary>
        /// <param name="channelList">Parameters of MeasurementChannels.</param>
        public void AddChannelConfiguration(params MeasurementChannels[] channelList)
        {
            foreach (MeasurementChannels channel in channelList)
            {
                switch (channel)
                {
                    case MeasurementChannels.Coil_Voltage:
                    case MeasurementChannels.Coil_Current:
                    case MeasurementChannels.Rectified_Voltage:
                    case MeasurementChannels.Rectified_Current:
                    case MeasurementChannels.Coil_Voltage_VCTX:
                    case MeasurementChannels.Temperature_Channel1:
                    case MeasurementChannels.Temperature_Channel2:
                    case MeasurementChannels.Voltage_Magnitude:
                    case MeasurementChannels.I_Slope_Phase:
                        m_PortA_Channels.Add(channel);
                        break;
                }
            }
        }

        /// <summary>
        /// Checks whether the ADC configuration contains the specified measurement channel.
        /// </summary>
        /// <param name="channel">Specified MeasurementChannels.</param>
        /// <returns>Returns true if ADC configuration contains the specified MeasurementChannel, otherwise, it returns false.</returns>
        public bool Contains(MeasurementChannels channel)
        {
            bool status = false;

            try
            {
                // Searches a fresh copy, so a lookup never changes the stored list.
                status = GetAllChannels().Contains(channel);
            }
            catch (Exception e)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG,
                        "LSADC_Configuration-> Contains()" +
                        e.ToString());
            }

            return status;
        }

        /// <summary>
        /// Gets all the channels from ADC Configuration.
        /// </summary>
        /// <returns>All ADC channels combined in a single list.</returns>
        public List<MeasurementChannels> GetAllChannels()
        {
            List<MeasurementChannels> allChannels = new List<MeasurementChannels>();

            try
            {
                allChannels.AddRange(m_PortA_Channels);
            }
            catch (Exception)
            {
            }
            return allChannels;
        }
    }
}
