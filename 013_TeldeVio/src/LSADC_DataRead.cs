/*
 * Holds one ADC reading for a measurement channel: the converted value, the raw count and optional
 * start and stop times.
 */
using AppFrameWork;

namespace TeldeVio
{
    public class LSADC_DataRead
    {
        public MeasurementChannels m_Channel = MeasurementChannels.AD_MaxChan;
        public double dValue = 0;
        public uint uiRawVal = 0;
        public double dminVolt = 0;
        public double dmaxVolt = 0;

        /* For V12 */
        public double ulStTime = 0;
        public double ulSpTime = 0;

        /// <summary>
        /// dminVolt and dmaxVolt are not set here and stay 0 until assigned. Both times default to
        /// 0 when omitted.
        /// </summary>
        public LSADC_DataRead(MeasurementChannels chnl, double dval, uint raw, double ulStartTime =0, double ulStopTime = 0)
        {
            m_Channel = chnl;
            dValue = dval;
            uiRawVal = raw;

            ulStTime = ulStartTime;
            ulSpTime = ulStopTime;
        }
    }
}
