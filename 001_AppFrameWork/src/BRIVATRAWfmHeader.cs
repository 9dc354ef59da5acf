/*
 * Reads and writes a fixed binary header for a BRIVATRA waveform, mapping each public field to a
 * set byte offset in m_HeaderBuffer. ParseHeader decodes the buffer into the fields, and
 * WriteHeaderInBuffer encodes the fields back into the same buffer. The one-argument ParseHeader
 * also registers the channel's calibration values in the shared RTDataManager, so building a
 * header from bytes has that side effect. Values go through BitConverter, so both directions use
 * the host's byte order.
 */
using System;

namespace AppFrameWork
{
    /// <summary>
    /// Fixed-layout header of a BRIVATRA waveform file; field byte offsets are shared by ParseHeader
    /// and WriteHeaderInBuffer and must be changed in both together.
    /// </summary>
    public class BRIVATRAWfmHeader
    {

        public string FmtVersion;

        public BRIVATRAWfmType WfmType;

        public long RecordLength;

        public long RecordLengthNormalized;

        public double SampleIntervel;

        public double TriggerPosition;

        /// <summary>
        /// Besides being read from and written to offset 27, this value sizes the buffer made by
        /// the default constructor, so that buffer is 200 bytes, more than the 156 bytes the layout
        /// uses.
        /// </summary>
        public short Offset = 200;

        public short BitesPerPoint = 64;

        public double ADCMultiplyer = 10;

        public byte[] m_HeaderBuffer;

        public bool IscurrentFactor;

        public double ADCoffetValue;

        public double ADCsampleRate;

        public int subSampleRatio;

        public int TimeStampIncrementPerSample;

        public double StartTime = -1;

        public double StopTime = -1;


        public double ADCsampleRateInTicks = 0;

        public long StartTickIndex = 0;

        public long StopTickIndex = 0;

        public double CableComponsation = 0;


        public Int16 ChannelNumber = 0;

        public double ChannelCaliConstant = 0;

        public double ChannelCaliGradient = 0;

        public BRIVATRAWfmHeader()
        {
            // Must run before the header is parsed, because parsing overwrites Offset with the
            // stored value.
            m_HeaderBuffer = new byte[Offset];
            FmtVersion = "##BRIVATRA:001##";
            // Overrides the field's initial value of 64, so a header built with this constructor
            // carries 12.
            BitesPerPoint = 12;
        }

        /// <summary>
        /// The caller's array is kept, not copied, so later writes go into that same array.
        /// </summary>
        public BRIVATRAWfmHeader(byte[] headerBytes)
        {
            m_HeaderBuffer = headerBytes;
            ParseHeader(headerBytes);  
        }

        #region "Parse Header"

        /// <summary>
        /// A short or bad buffer makes BitConverter throw; the exception is logged rather than
        /// passed on. Fields read before the failing offset keep their new values, and the rest
        /// keep their old ones. The result is true in both cases.
        /// </summary>
        public bool ParseHeader()
        {
            bool rv = true;

            try
            {
                // Only 11 bytes are read, so a longer version string written by
                // WriteHeaderInBuffer comes back as its first 11 characters.
                FmtVersion = System.Text.Encoding.UTF8.GetString(m_HeaderBuffer, 0, 11);
                RecordLength = BitConverter.ToInt64(m_HeaderBuffer, 11);
                SampleIntervel = BitConverter.ToDouble(m_HeaderBuffer, 19);
                Offset = BitConverter.ToInt16(m_HeaderBuffer, 27);
                TriggerPosition = BitConverter.ToDouble(m_HeaderBuffer, 29);
                BitesPerPoint = BitConverter.ToInt16(m_HeaderBuffer, 37);
                ADCMultiplyer = BitConverter.ToDouble(m_HeaderBuffer, 39);
                IscurrentFactor = BitConverter.ToBoolean(m_HeaderBuffer, 47);
                ADCoffetValue = BitConverter.ToDouble(m_HeaderBuffer, 48);
                StartTime = BitConverter.ToDouble(m_HeaderBuffer, 56);
                StopTime = BitConverter.ToDouble(m_HeaderBuffer, 64);
                ADCsampleRate = BitConverter.ToDouble(m_HeaderBuffer, 72);
                subSampleRatio = BitConverter.ToInt32(m_HeaderBuffer, 80);
                TimeStampIncrementPerSample = BitConverter.ToInt32(m_HeaderBuffer, 84);
                // Enum.ToObject accepts any int, so an unknown stored type yields an undefined
                // BRIVATRAWfmType value without an error.
                WfmType = (BRIVATRAWfmType)Enum.ToObject(typeof(BRIVATRAWfmType), BitConverter.ToInt32(m_HeaderBuffer, 88));
                RecordLengthNormalized = BitConverter.ToInt64(m_HeaderBuffer, 92);
                ADCsampleRateInTicks = BitConverter.ToDouble(m_HeaderBuffer, 100);
                StartTickIndex = BitConverter.ToInt64(m_HeaderBuffer, 108);
                StopTickIndex = BitConverter.ToInt64(m_HeaderBuffer, 116);
                CableComponsation = BitConverter.ToDouble(m_HeaderBuffer, 124);
                // Bytes 134 to 139 sit between this field and the next; neither method reads or
                // writes them.
                ChannelNumber = BitConverter.ToInt16(m_HeaderBuffer, 132);
                ChannelCaliConstant = BitConverter.ToDouble(m_HeaderBuffer, 140);
                ChannelCaliGradient = BitConverter.ToDouble(m_HeaderBuffer, 148);
            }
            catch (Exception)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "BRIVATRA-WFM waveform header mismatch !");
            }

            return rv;
        }

        /// <summary>
        /// Replaces the buffer reference and parses it. Then it pushes the calibration values into
        /// RTDataManager, even if parsing was only partial.
        /// </summary>
        public bool ParseHeader(byte[] headerBytes)
        {

            bool rv = true;
            m_HeaderBuffer = headerBytes;

            ParseHeader();

            AddCalibrationDataIntoRTDataManager();
            return rv;
        }

        #endregion

        #region "Write Header"
        /// <summary>
        /// The buffer must hold at least 156 bytes, and FmtVersion must encode to at least 11 UTF-8
        /// bytes, or Buffer.BlockCopy throws. Bytes not covered by the layout keep their old
        /// contents.
        /// </summary>
        public bool WriteHeaderInBuffer()
        {
            bool rv = false;

            System.Text.Encoding enc = System.Text.Encoding.UTF8;
            byte[] byte_FmtVersion = enc.GetBytes(FmtVersion);
            byte[] byte_RecordLength = BitConverter.GetBytes(RecordLength);
            byte[] byte_SampleIntervel = BitConverter.GetBytes(SampleIntervel);
            byte[] byte_Offset = BitConverter.GetBytes(Offset);
            byte[] byte_TriggerPosition = BitConverter.GetBytes(TriggerPosition);
            byte[] byte_BitesPerPoint = BitConverter.GetBytes(BitesPerPoint);
            byte[] byte_ADCMultiplyer = BitConverter.GetBytes(ADCMultiplyer);
            byte[] byte_IscurrentFactor = BitConverter.GetBytes(IscurrentFactor);
            byte[] byte_ADCoffetValue = BitConverter.GetBytes(ADCoffetValue);
            byte[] byte_StartTime = BitConverter.GetBytes(StartTime);
            byte[] byte_StopTime = BitConverter.GetBytes(StopTime);
            byte[] byte_ADCsampleRate = BitConverter.GetBytes(ADCsampleRate);
            byte[] byte_subSampleRatio = BitConverter.GetBytes(subSampleRatio);
            byte[] byte_TimeStampIncrementPerSample = BitConverter.GetBytes(TimeStampIncrementPerSample);
            // The enum is stored as its int value, and ParseHeader reads it back the same way from
            // offset 88.
            byte[] byte_WfmType = BitConverter.GetBytes((int)WfmType);
            byte[] byte_RecordLengthNormalized = BitConverter.GetBytes(RecordLengthNormalized);

            byte[] byte_ADCsampleRateInTicks = BitConverter.GetBytes(ADCsampleRateInTicks);
            byte[] byte_StartTickIndex = BitConverter.GetBytes(StartTickIndex);
            byte[] byte_StopTickIndex = BitConverter.GetBytes(StopTickIndex);
            byte[] byte_CableComponsation = BitConverter.GetBytes(CableComponsation);
            byte[] byte_ChannelNumber = BitConverter.GetBytes(ChannelNumber);
            byte[] byte_ChannelCaliConstant = BitConverter.GetBytes(ChannelCaliConstant);
            byte[] byte_ChannelCaliGradient = BitConverter.GetBytes(ChannelCaliGradient);



            // Copies the first 11 encoded bytes. For example, the 16-character default version
            // string loses its last 5 characters.
            Buffer.BlockCopy(byte_FmtVersion, 0, m_HeaderBuffer, 0, 11);                        // Total => 11 Bytes (Char * 11)
            Buffer.BlockCopy(byte_RecordLength, 0, m_HeaderBuffer, 11, 8);                      // Total => 19 Bytes
            Buffer.BlockCopy(byte_SampleIntervel, 0, m_HeaderBuffer, 19, 8);                    // Total => 27 Bytes
            Buffer.BlockCopy(byte_Offset, 0, m_HeaderBuffer, 27, 2);                            // Total => 29 Bytes
            Buffer.BlockCopy(byte_TriggerPosition, 0, m_HeaderBuffer, 29, 8);                   // Total => 37 Bytes
            Buffer.BlockCopy(byte_BitesPerPoint, 0, m_HeaderBuffer, 37, 2);                     // Total => 39 Bytes
            Buffer.BlockCopy(byte_ADCMultiplyer, 0, m_HeaderBuffer, 39, 8);                     // Total => 47 Bytes
            Buffer.BlockCopy(byte_IscurrentFactor, 0, m_HeaderBuffer, 47, 1);                   // Total => 48 Bytes
            Buffer.BlockCopy(byte_ADCoffetValue, 0, m_HeaderBuffer, 48, 8);                    // Total => 56 Bytes
            Buffer.BlockCopy(byte_StartTime, 0, m_HeaderBuffer, 56, 8);                        // Total => 64 Bytes
            Buffer.BlockCopy(byte_StopTime, 0, m_HeaderBuffer, 64, 8);                         // Total => 72 Bytes
            Buffer.BlockCopy(byte_ADCsampleRate, 0, m_HeaderBuffer, 72, 8);                    // Total => 80 Bytes
            Buffer.BlockCopy(byte_subSampleRatio, 0, m_HeaderBuffer, 80, 4);                   // Total => 84 Bytes
            Buffer.BlockCopy(byte_TimeStampIncrementPerSample, 0, m_HeaderBuffer, 84, 4);      // Total => 88 Bytes
            Buffer.BlockCopy(byte_WfmType, 0, m_HeaderBuffer, 88, 4);                          // Total => 92 Bytes
            Buffer.BlockCopy(byte_RecordLengthNormalized, 0, m_HeaderBuffer, 92, 8);           // Total => 100 Bytes

            Buffer.BlockCopy(byte_ADCsampleRateInTicks, 0, m_HeaderBuffer, 100, 8);           // Total => 108 Bytes
            Buffer.BlockCopy(byte_StartTickIndex, 0, m_HeaderBuffer, 108, 8);           // Total => 116 Bytes
            Buffer.BlockCopy(byte_StopTickIndex, 0, m_HeaderBuffer, 116, 8);           // Total => 124 Bytes
            Buffer.BlockCopy(byte_CableComponsation, 0, m_HeaderBuffer, 124, 8);           // Total => 132 Bytes
            Buffer.BlockCopy(byte_ChannelNumber, 0, m_HeaderBuffer, 132, 2);           // Total => 134 Bytes
            Buffer.BlockCopy(byte_ChannelCaliConstant, 0, m_HeaderBuffer, 140, 8);           // Total => 148 Bytes
            Buffer.BlockCopy(byte_ChannelCaliGradient, 0, m_HeaderBuffer, 148, 8);           // Total => 156 Bytes

            return rv;
        }
        #endregion


        /// <summary>
        /// A zero gradient is treated as "no calibration in the file", and nothing is registered.
        /// Otherwise the entry for the channel is added or replaced. It is built from the channel
        /// and its constant only, and cable compensation is then set on the stored entry. The
        /// gradient is not placed in the entry.
        /// </summary>
        private void AddCalibrationDataIntoRTDataManager()
        {
            if (ChannelCaliGradient != 0)
            {
                // ChannelNumber is cast straight to MeasurementChannels, so any stored number
                // becomes a key, whether or not the enum defines it.
                if (FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo.ContainsKey((MeasurementChannels)ChannelNumber))
                {
                    FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[(MeasurementChannels)ChannelNumber] = new CalibrationData((MeasurementChannels)ChannelNumber, ChannelCaliConstant);
                }
                else {
                    FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo.Add((MeasurementChannels)ChannelNumber, new CalibrationData((MeasurementChannels)ChannelNumber, ChannelCaliConstant));
                }

                FWAppObj.FWHost.RTDataManager.ChannelCalibrationInfo[(MeasurementChannels)ChannelNumber].CableComponsation = CableComponsation;
            }
            else
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "BRIVATRAWfmHeader-> Error while reading calibration values from file !");
            }
        }

        /// <summary>
        /// Only sets fields on this object. RTDataManager is not touched here. The values reach the
        /// buffer only when WriteHeaderInBuffer runs. In an unchecked context, the cast wraps large
        /// channel numbers, for example 70000 becomes 4464.
        /// </summary>
        public void AddCalibrationData(int channelNumber, double constantOffset, double gradient, double cableCompansation)
        {
            ChannelNumber = (short)channelNumber;
            ChannelCaliConstant = constantOffset;
            ChannelCaliGradient = gradient;
            CableComponsation = cableCompansation;
        }
    }
}
