/*
 * Decodes a byte stream of framed eye-data samples into RTDataChunk objects, then serves
 * time-windowed sample lists and optional CSV dumps from them. UpdateRTDataChunkMPP_TPTEyeData
 * scans for 0xFFFFFFFF marker words. UpdateMetaData reads the timestamp and maps the channel byte
 * by app mode, and DecodeSamples reads the payload through GetDataRange or GetDataRange_BPPTPT,
 * sending each value through the ChInfo decoder table. Decoded chunks are appended to the shared
 * RTDataManager.RTDataChunk_MPP_TPT_DMA3 list. CopyBufferAndCreateNewTaks hands that list on in
 * increments to the PushMPPTPTDataToStore delegate, and the sample-retrieval methods search it by
 * timestamp. ResetData must run before decoding, because it builds ChInfo and clears the
 * carry-over bytes, chunk cursor and I/Q toggle that persist between calls.
 */
using AppFrameWork.RealTimeDataModule;
using Constants = AppFrameWork.Constants;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Collections.Concurrent;


namespace AppFrameWork.RealTimeDataModule
{
    /// <summary>
    /// TPT Data Processor for MPP and BPP TPT DMA3 Eye Data
    /// </summary>
    public class MPPTPTMDMA3Helper
    {
        /// <summary>Delegate to push decoded data to UI/server</summary>
        public UpdateTPTDMA3ToStore PushMPPTPTDataToStore;

        // Processing state
        private int LastRTChunkIndex = 0;
        /// <summary>
        /// Decoder table keyed by internal channel ID; each action gets the chunk, the ID and the
        /// raw sample and adds one decoded value. It stays null until ResetData fills it, with
        /// entries 6, 13, 14, 15 and 16 when VerifyMPPCertification passes and 13, 15 and 16
        /// otherwise. IDs without an entry keep their raw value as the decoded value.
        /// </summary>
        public Dictionary<int, Action<RTDataChunk, int, ulong>> ChInfo = null;
        /// <summary>
        /// Carry-over bytes from the previous call: either the tail starting at a marker whose
        /// frame was incomplete, or the bytes left after the last tested word. They are prepended
        /// to the next input.
        /// </summary>
        private List<byte> lastChunk = new List<byte>();
        /// <summary>
        /// Task running the latest PushMPPTPTDataToStore call; a new push starts only when this is
        /// null or completed. LastRTChunkIndex above marks how far the shared DMA3 list has already
        /// been handed to a push.
        /// </summary>
        private Task PushDataToStoreTask = null;
        /// <summary>
        /// I/Q toggle for MPP channel 13 frames: set true at each frame marker and flipped after
        /// every 32-bit sample of channel 13 or 14, so samples alternate between IDs 13 and 14,
        /// starting with 13.
        /// </summary>
        private bool isCurrentData = true;
        /// <summary>
        /// Leaves ChInfo null, so decoding before ResetData throws inside DecodeMPPTPTSampleData,
        /// which logs it and adds no decoded values.
        /// </summary>
        public MPPTPTMDMA3Helper()
        {
            LastRTChunkIndex = 0;
            PushDataToStoreTask = null;
            lastChunk = new List<byte>();
            ChInfo = null;
        }

        /// <summary>
        /// Restores the decode state for a new stream and rebuilds the decoder table for the
        /// current app mode. When FWAppObj.FWHost is null, ChInfo is not rebuilt and keeps its
        /// previous value. PushDataToStoreTask is dropped without waiting, so a push that is still
        /// running is no longer tracked.
        /// </summary>
        public void ResetData()
        {
            LastRTChunkIndex = 0;
            PushDataToStoreTask = null;            
            lastChunk = new List<byte>();
            isCurrentData = true;

            if (FWAppObj.FWHost != null)
            {
                // The MPP table gives each ID its own scaling method below; the other table passes
                // the raw value straight through for IDs 13, 15 and 16.
                ChInfo = StaticHelpers.VerifyMPPCertification(DutProfile.NONE, FWAppObj.FWHost.appModeState)
                    ? new Dictionary<int, Action<RTDataChunk, int, ulong>> { { 6, DecodeVCTXdata }, { 13, DecodeChIdata }, { 14, DecodeChQdata }, { 15, DecodeMagnitudedata }, { 16, DecodePhasedata } }
                    : new Dictionary<int, Action<RTDataChunk, int, ulong>> { { 13, DecodeData_BPPTPT }, { 15, DecodeData_BPPTPT }, { 16, DecodeData_BPPTPT } };
            }
        }

        /// <summary>
        /// TPT Data Processor - Main data processing method
        /// </summary>
        public void UpdateRTDataChunkMPP_TPTEyeData(List<byte> currChunkData, bool processProgressStatus = false)
        {
            // Appends currChunkData to the carry-over bytes and walks the result four bytes at a
            // time, looking for the marker word. Each marker with a full frame behind it yields
            // one RTDataChunk. A frame is 12 header bytes (marker, 32-bit low timestamp, 24-bit
            // high timestamp, channel byte) plus a 256-byte payload region. Example: 10 carried
            // bytes plus 500 new ones give 510. A marker at 0 decodes up to index 268; if the word
            // there is a marker, 510 is not above 536, so bytes 268..509 are carried over.
            try
            {
                // Null or empty input returns before lastChunk is touched, so any carried bytes
                // wait for the next call.
                if (currChunkData == null || currChunkData.Count == 0) return;

                List<byte> fskRawData = new List<byte>();
                fskRawData.AddRange(lastChunk);
                fskRawData.AddRange(currChunkData);
                // lastChunk is emptied before scanning, so if an exception reaches the catch
                // below, the combined bytes are not carried over.
                lastChunk.Clear();
                int TotalBytes = fskRawData.Count;
                // Starting at -1 means the first computed percentage always differs from it.
                int lastProgress = -1;
                // Placeholder only; every marker replaces it before any header or sample is read
                // into it, so it never reaches the store list.
                RTDataChunk CurrChunk = new RTDataChunk(0, 4000, 0); // initialize here
                // Search metadata and select samples
                int indx = 0;
                while (indx <= fskRawData.Count - 4)
                {
                    // Frame words are read little-endian from four consecutive bytes; the loop
                    // bound keeps indx + 3 inside the list, and the final four-byte word of a
                    // buffer is tested for a marker too.
                    uint DataWord0 = (uint)(fskRawData[indx] | (fskRawData[indx + 1] << 8)
                                | (fskRawData[indx + 2] << 16) | (fskRawData[indx + 3] << 24));
                    // Only words at multiples of four from the buffer start are tested (after a
                    // frame, multiples of four from the frame end), so a marker at any other
                    // offset is stepped over.
                    if (DataWord0 == 0xffffffff)
                    {
                        // Each frame restarts the I/Q alternation at channel 13.
                        isCurrentData = true;
                        CurrChunk = new RTDataChunk(0, 4000, 0);
                        // The frame occupies indx..indx+267, and this test asks for one byte more.
                        // A frame that ends exactly at the buffer end is therefore carried over
                        // and decoded on the next call.
                        if (fskRawData.Count > (indx + 256 + 4 + 8))
                        {
                            int currChID;
                            // Reads the 12-byte header and returns the index of the first payload
                            // byte.
                            indx = UpdateMetaData(fskRawData, CurrChunk, indx, out currChID);
                            // Returns indx + 268, the position of the next candidate marker,
                            // because every payload read pattern consumes exactly 256 bytes.
                            indx = DecodeSamples(fskRawData, CurrChunk, indx, currChID);
                            // lastProgress is threaded through each call so the status text
                            // changes only when the percentage does.
                            lastProgress = UpdateProgressOnOfflineLoad(processProgressStatus, TotalBytes, lastProgress, indx);
                        }
                        else
                        {
                            // Keeps the partial frame from its marker onward so the next call can
                            // complete it.
                            lastChunk = fskRawData.GetRange(indx, fskRawData.Count - indx);
                            break;
                        }
                    }
                    else
                    {
                        // Non-marker words outside a frame are skipped whole.
                        indx += 4;
                        continue;
                    }
                }
                // Untested trailing bytes are kept so that a marker split across two reads is found.
                if (lastChunk.Count == 0 && indx < fskRawData.Count)
                    lastChunk = fskRawData.GetRange(indx, fskRawData.Count - indx);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + $"{ex}");
            }
        }

        /// <summary>
        /// Maps the scan position into the 30–70 percent band of the status display as 30 +
        /// round(indx * 40 / TotalBytes), capped at 70, or 70 when TotalBytes is 0. Example: indx
        /// 500 of 1000 bytes gives 50. The status text is written only when processProgressStatus
        /// is set, the value has changed and the raw eye-data queue is empty. The return value is
        /// the last percentage shown.
        /// </summary>
        private static int UpdateProgressOnOfflineLoad(bool processProgressStatus, int TotalBytes, int lastProgress, int indx)
        {
            try
            {
                if (processProgressStatus)
                {
                    int rangeStart = 30;
                    int rangeEnd = 70;
                    double progressRange = rangeEnd - rangeStart;
                    int rangeAdjustedProgress = TotalBytes > 0
                            ? rangeStart + (int)Math.Round((indx * progressRange) / TotalBytes)
                            : rangeEnd;
                    if (rangeAdjustedProgress > rangeEnd) rangeAdjustedProgress = rangeEnd; // Ensure not exceeding range.
                    if (rangeAdjustedProgress != lastProgress && FWAppObj.FWHost.RTDataManager.MPPTPT_EyeDataRawQueue.Count == 0)
                    {
                        StatusWindow.TestCurrentstep = "Signal decode (Eye data): " + UnitFormatter.FormatValue(rangeAdjustedProgress, Measurement_Unit.Percentage);
                        lastProgress = rangeAdjustedProgress;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return lastProgress;
        }

        /// <summary>
        /// Reads samples from indx until the index reaches indx + 255, so the final read runs past
        /// that bound. 16-bit steps give 128 samples and 32-bit steps give 64, and both end at indx
        /// + 256. Each raw value is decoded into CurrChunk at once, and the finished chunk is
        /// appended to the shared DMA3 list. An exception skips the append and returns the index
        /// reached so far.
        /// </summary>
        private int DecodeSamples(List<byte> fskRawData, RTDataChunk CurrChunk, int indx, int currChID)
        {
            try
            {
                int NextSampleEndIndx = indx + 255;
                List<ulong> CurrRawData = new List<ulong>();
                while (indx < NextSampleEndIndx)
                {
                    ulong RawData = 0;

                    // The mode check runs for every sample. The MPP reader handles 16- and 32-bit
                    // channels and the I/Q toggle; the other reader uses the BPP layout.
                    if (StaticHelpers.VerifyMPPCertification(DutProfile.NONE, FWAppObj.FWHost.appModeState))
                        RawData = GetDataRange(fskRawData, ref indx, CurrChunk, ref currChID);
                    else
                        RawData = GetDataRange_BPPTPT(fskRawData, ref indx, CurrChunk, ref currChID);

                    CurrRawData.Add(RawData);
                    // currChID is passed by reference, so after an MPP channel 13/14 read it holds
                    // the ID the reader chose, and the value is decoded under that ID.
                    DecodeMPPTPTSampleData(currChID, RawData, CurrChunk);
                }
                FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3.Add(CurrChunk);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{System.Reflection.MethodBase.GetCurrentMethod().Name}-{ex}");
            }

            return indx;
        }

        /// <summary>
        /// Hands newly decoded chunks to PushMPPTPTDataToStore on a thread-pool task, with at most
        /// one such task at a time. With isWait set, it first blocks up to waitSec seconds for the
        /// running push. If that push is still unfinished, nothing starts, and the pending chunks
        /// wait for a later call because LastRTChunkIndex does not move.
        /// </summary>
        public void CopyBufferAndCreateNewTaks(bool isWait, int waitSec)
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Empty);                              
                    
                // If the awaited task faulted, Wait throws and the catch logs it, so no new push
                // starts on this call.
                if (PushDataToStoreTask != null & isWait) PushDataToStoreTask.Wait(new TimeSpan(0, 0, waitSec));
                if (PushDataToStoreTask == null || PushDataToStoreTask.IsCompleted)
                {
                    // Example: with 10 chunks stored and LastRTChunkIndex 4, chunks 4..9 are
                    // copied, the cursor becomes 10, and the next push starts there.
                    int CurrRTChunkCount = FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3.Count;
                    // The range is copied into its own list so the task works on a fixed set of
                    // chunk references while the shared list keeps growing.
                    List<RTDataChunk> CurrRTChunk = new List<RTDataChunk>(FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3
                      .GetRange(LastRTChunkIndex, CurrRTChunkCount - LastRTChunkIndex));
                    LastRTChunkIndex = CurrRTChunkCount;
                    PushDataToStoreTask = Task.Run(() => PushMPPTPTDataToStore(CurrRTChunk));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{System.Reflection.MethodBase.GetCurrentMethod().Name}{ex}");
            }
        }

        /// <summary>
        /// Reads the header that follows the marker at byteIndex. Bytes 4–7 form the low 32 bits of
        /// the timestamp, bytes 8–10 the next 24 bits, and byte 11 is the raw channel number.
        /// Example: bytes 4..11 = 01 00 00 00 02 00 00 03 give TimeStamp 0x200000001 and raw
        /// channel 3, which maps to 15 in both mode groups. Returns byteIndex + 12.
        /// </summary>
        private int UpdateMetaData(List<byte> fskRawData, RTDataChunk CurrChk, int byteIndex, out int channelId)
        {
            channelId = 0;
            uint DataWord1 = (uint)(fskRawData[byteIndex + 4] | (fskRawData[byteIndex + 5] << 8)
                        | (fskRawData[byteIndex + 6] << 16) | (fskRawData[byteIndex + 7] << 24));
            uint DataWord2 = (uint)(fskRawData[byteIndex + 8] | (fskRawData[byteIndex + 9] << 8)
                            | (fskRawData[byteIndex + 10] << 16));
            CurrChk.TimeStamp = ((long)DataWord2 << 32) | DataWord1;
            channelId = fskRawData[byteIndex + 11];
            // App modes outside both lists keep the raw channel byte as the ID.
            switch (FWAppObj.FWHost.appModeState)
            {
                case QIAppMode.MPP:
                case QIAppMode.MPP_V2_1:
                case QIAppMode.MPP_V2_2_1:
                case QIAppMode.MPP_V2_3_1:
                    channelId = assignChannelID_MPP(CurrChk, channelId);
                    break;
                case QIAppMode.V_1_3_3:
                case QIAppMode.V_2_0_1:
                case QIAppMode.V_2_1:
                case QIAppMode.V_2_2_1:
                case QIAppMode.V_2_3_1:
                    channelId = assignChannelID_BPP(CurrChk, channelId);
                    break;
                default:
                    break;
            }
            byteIndex += 12;
            return byteIndex;
        }

        /// <summary>
        /// Maps MPP raw channel numbers 0, 1, 3 and 4 to IDs 6, 13, 15 and 16. Any other value is
        /// logged with the chunk timestamp and returned unchanged, so it is then treated as an ID
        /// of that number. Values outside 6 and 13–16 are read as 32-bit samples and kept raw as
        /// their decoded value.
        /// </summary>
        private static int assignChannelID_MPP(RTDataChunk CurrChk, int channelId)
        {
            switch (channelId)
            {
                case 0:
                    channelId = 6;
                    break;
                case 1:
                    channelId = 13;
                    break;
                case 3:
                    channelId = 15;
                    break;
                case 4:
                    channelId = 16;
                    break;
                default:
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Received unexpected channel id:0x" + channelId.ToString("X")
                        + ". Time stamp: " + CurrChk.TimeStamp.ToString("X"));
                    break;
            }

            return channelId;
        }

        /// <summary>
        /// BPP mapping: raw 0 becomes 16, 3 becomes 15 and 4 becomes 13. Raw 1 has no mapping here
        /// and is logged like any other unexpected value.
        /// </summary>
        private static int assignChannelID_BPP(RTDataChunk CurrChk, int channelId)
        {
            switch (channelId)
            {
                case 0:
                    channelId = 16;
                    break;
                case 3:
                    channelId = 15;
                    break;
                case 4:
                    channelId = 13;
                    break;
                default:
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Received unexpected channel id:0x" + channelId.ToString("X")
                        + ". Time stamp: " + CurrChk.TimeStamp.ToString("X"));
                    break;
            }

            return channelId;
        }

        /// <summary>
        /// Reads one MPP sample little-endian at rawDataIndex, records its bytes and raw value in
        /// currChk, and advances the index by the sample width. IDs 6 and 16 are 16-bit. IDs 13 and
        /// 14 are 32-bit and switch between each other through isCurrentData. Every other ID is
        /// read as 32-bit under its own number. An exception is logged and 0 is returned.
        /// </summary>
        private ulong GetDataRange(List<byte> fskRawData, ref int rawDataIndex, RTDataChunk currChk, ref int channelId)
        {
            ulong RawData = 0;
            try
            {
                if (channelId == 6 || channelId == 16)
                {
                    RawData = (ushort)(((fskRawData[rawDataIndex + 1]) << 8) | (fskRawData[rawDataIndex]));
                    currChk.AddChannel16(channelId, new List<byte>() { fskRawData[rawDataIndex], fskRawData[rawDataIndex + 1] });
                    currChk.AddRawData(channelId, RawData);
                    rawDataIndex = rawDataIndex + 2;
                }
                else if (channelId == 13 || channelId == 14)
                {
                    // Because channelId is a ref parameter, the ID chosen here is the one the
                    // caller decodes with, and on the next call a 14 is accepted by this same
                    // branch. Example: a channel 13 frame of 64 words gives IDs 13, 14, 13, 14 …,
                    // with 32 values each.
                    if (!isCurrentData)
                        channelId = 14;
                    else
                        channelId = 13;

                    RawData = ((ulong)fskRawData[rawDataIndex + 3] << 24) | ((ulong)fskRawData[rawDataIndex + 2] << 16) | ((ulong)fskRawData[rawDataIndex + 1] << 8) | fskRawData[rawDataIndex];
                    currChk.AddChannel32(channelId, new List<byte>() { fskRawData[rawDataIndex], fskRawData[rawDataIndex + 1],
                            fskRawData[rawDataIndex + 2], fskRawData[rawDataIndex + 3] });
                    currChk.AddRawData(channelId, RawData);
                    rawDataIndex = rawDataIndex + 4;
                    isCurrentData = !isCurrentData;
                }
                else
                {
                    RawData = ((ulong)fskRawData[rawDataIndex + 3] << 24) | ((ulong)fskRawData[rawDataIndex + 2] << 16) | ((ulong)fskRawData[rawDataIndex + 1] << 8) | fskRawData[rawDataIndex];
                    currChk.AddChannel32(channelId, new List<byte>() { fskRawData[rawDataIndex], fskRawData[rawDataIndex + 1],
                            fskRawData[rawDataIndex + 2], fskRawData[rawDataIndex + 3] });
                    currChk.AddRawData(channelId, RawData);
                    rawDataIndex = rawDataIndex + 4;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + $"{ex}");
            }

            return RawData;
        }

        /// <summary>
        /// Passes the 16-bit raw count to the RTDataManager multislope conversion with arguments 6
        /// and true, and stores the result.
        /// </summary>
        public void DecodeVCTXdata(RTDataChunk chunk, int chID, ulong rawData)
        {
            try
            {
                double decodedData = FWAppObj.FWHost.RTDataManager.Get_Decoded_ADC_Value_MultiSlop_Calculation(6, (int)rawData, true);
                chunk.AddDecodedData(chID, decodedData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + $"{ex}");
            }
        }

        /// <summary>
        /// Scales a magnitude sample in one of two ways. In synthetic mode the value is raw × 2.5 ×
        /// 1.37 / (65536 × 0.022526); for example, raw 65536 gives about 152.05. Otherwise the raw
        /// value is halved by integer division (7 becomes 3), converted by the multislope routine
        /// with arguments 6 and false, then divided by 1.25.
        /// </summary>
        public void DecodeMagnitudedata(RTDataChunk CurrChunk, int chID, ulong rawData)
        {
            try
            {
                double decodedData = 0.0;
                if (FWAppObj.FWHost.TestcaseOrExerciser == AppRunningMode.SyntheticMode)
                {
                    double ADC_StepVal = UInt16.MaxValue + 1;
                    decodedData = (rawData * 2.5 * 1.37) / (ADC_StepVal * 0.022526);
                }
                else
                {
                    rawData /= 2;
                    decodedData = FWAppObj.FWHost.RTDataManager.Get_Decoded_ADC_Value_MultiSlop_Calculation(6, (int)rawData, false);
                    decodedData = decodedData / 1.25;
                }
                CurrChunk.AddDecodedData(chID, decodedData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + $"{ex}");
            }
        }

        /// <summary>
        /// Splits the 32-bit word into signed 16-bit halves and forms High + Low / 32768, a
        /// fixed-point value with 15 fractional bits. The cast to int before the multislope call
        /// truncates toward zero, so only the integer part is converted. Example: 0x00034000 gives
        /// 3 + 16384/32768 = 3.5 and passes 3; 0xFFFFC000 gives -1 − 0.5 = -1.5 and passes -1.
        /// </summary>
        public void DecodeChIdata(RTDataChunk CurrChunk, int chID, ulong rawData)
        {
            try
            {
                double power = (Math.Pow(2, 15) * 1.0);
                short High = (short)((rawData & 0xffff0000) >> 16);
                short Low = (short)(rawData & 0x0000ffff);
                double DotNum = High + Low / power;
                double decodedData = FWAppObj.FWHost.RTDataManager.Get_Decoded_ADC_Value_MultiSlop_Calculation(6, (int)DotNum, true);
                CurrChunk.AddDecodedData(chID, decodedData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + $"{ex}");
            }
        }

        /// <summary>
        /// Same fixed-point split and conversion as DecodeChIdata, applied to the values the reader
        /// tagged as channel 14.
        /// </summary>
        public void DecodeChQdata(RTDataChunk CurrChunk, int chID, ulong rawData)
        {
            try
            {
                double power = (Math.Pow(2, 15) * 1.0);
                short High = (short)((rawData & 0xffff0000) >> 16);
                short Low = (short)(rawData & 0x0000ffff);
                double DotNum = High + Low / power;
                double decodedData = FWAppObj.FWHost.RTDataManager.Get_Decoded_ADC_Value_MultiSlop_Calculation(6, (int)DotNum, true);
                CurrChunk.AddDecodedData(chID, decodedData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + $"{ex}");
            }
        }

        /// <summary>
        /// Reads the low 16 bits as a signed value with 13 fractional bits to get radians, then
        /// converts to degrees. Example: 0x1922 (6434) / 8192 ≈ 0.7854 rad ≈ 45.0°, while 0xE6DE
        /// reads as -6434 and gives about -45.0°.
        /// </summary>
        public void DecodePhasedata(RTDataChunk CurrChunk, int chID, ulong rawData)
        {
            try
            {
                double Q14dec = Math.Pow(2, 13);
                short i16Data = (short)(rawData);
                float radData = (float)(i16Data / Q14dec);
                float degData = (float)(radData * (180.0 / 3.1415926));
                CurrChunk.AddDecodedData(chID, degData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + $"{ex}");
            }
        }

        /// <summary>
        /// Sends a sample to its ChInfo decoder; IDs with no entry store the raw value converted to
        /// double. A null ChInfo throws here, and the catch logs it, so that sample gets no decoded
        /// value.
        /// </summary>
        private void DecodeMPPTPTSampleData(int channelId, ulong RawData, RTDataChunk CurrChunk)
        {
            try
            {
                if (ChInfo.ContainsKey(channelId))
                    ChInfo[channelId].Invoke(CurrChunk, channelId, RawData);
                else
                {
                    double DecodeData = RawData;
                    CurrChunk.AddDecodedData(channelId, DecodeData);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + $"{ex}");
            }
        }
        /// <summary>
        /// Generates a calibration data structure containing rectified and coil voltage/current values, loss, frequency and phase.
        /// </summary>
        /// <param name="skipTime">Time interval (in seconds) to skip from the calculated start time. Default is 2 seconds.</param>
        /// <param name="lastPacketTime">Reference time for the last packet. If 0, uses the timestamp of the most recent packet.</param>
        /// <param name="stratIndex">Starting index for data range selection. Default is 0.</param>
        /// <param name="startIndex_Ass">Starting index for assertion message processing. Default is 0.</param>
        /// <returns>An <see cref="RTDataPowerLossCalib"/> object containing the processed data.</returns>
        public RTDataPowerLossCalib GetDMA2DecodedData_Calib(double skipTime = 2.0, double lastPacketTime = 0.0, int stratIndex = 0, int startIndex_Ass = 0)
        {
            // Works on mADCDataStoreRMSdata and PacketDataManager.MsgList, not on the eye-data
            // chunks decoded above. The window runs from lastPktTime, in ticks, to that tick plus
            // the tick count of skipTime. Chunks before it are skipped and the loop stops at the
            // first chunk past it, which relies on ascending timestamps. Any exception outside the
            // inner catches ends processing and returns whatever temp holds at that point.
            RTDataPowerLossCalib temp = new RTDataPowerLossCalib();
            try
            {
                // Determine the reference time for the last packet.
                double lastPktTime = lastPacketTime;
                // Zero selects the start time of the newest message; an empty MsgList makes Last()
                // throw, and the result comes back unfilled.
                if (lastPacketTime == 0.0)
                {
                    lastPktTime = FWAppObj.FWHost.PacketDataManager.MsgList.Last().dStartTime;
                }

                // Convert the time to ticks.
                long pktStartTicks = FWAppObj.FWHost.RTDataManager.GetTicksForTime(lastPktTime);
                long skipTicks = FWAppObj.FWHost.RTDataManager.GetTicksForTime(skipTime);
                long pktStopTicks = pktStartTicks + skipTicks;

                // Retrieve data chunks and determine data range.
                List<RTDataChunk> dataChunkTemp = new List<RTDataChunk>();
                int selDataCount = 0;
                try
                {
                    int DataCount = FWAppObj.FWHost.RTDataManager.mADCDataStoreRMSdata.Count;
                    // selDataCount counts chunks from stratIndex to the end, and stratIndex 0
                    // takes the whole list. A stratIndex past the end makes GetRange throw, which
                    // the empty catch swallows, leaving dataChunkTemp empty and the index fields
                    // unset.
                    selDataCount = FWAppObj.FWHost.RTDataManager.mADCDataStoreRMSdata.Count - stratIndex;
                    if (stratIndex > 0)
                    {                        
                        dataChunkTemp.AddRange(FWAppObj.FWHost.RTDataManager.mADCDataStoreRMSdata.GetRange(stratIndex, selDataCount));                        
                    }
                    else
                        dataChunkTemp.AddRange(FWAppObj.FWHost.RTDataManager.mADCDataStoreRMSdata);
                    temp.StartIndex = stratIndex;
                    // StopIndex is the list length at this point; passing it back later as
                    // stratIndex reads only the chunks added since.
                    temp.StopIndex = DataCount;

                }
                catch (Exception) { }

                // Convert start and stop ticks back to time values.
                double startTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(pktStartTicks);
                double stopTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(pktStopTicks);
                temp.PktStartTime = startTime;
                temp.PktStopTime = stopTime;
                // An empty dataChunkTemp makes this index throw, so the method returns with only
                // the packet window times set.
                temp.DataStartTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dataChunkTemp[0].TimeStamp);
                // dataChunkTemp holds exactly selDataCount items in both branches, so this is its
                // last chunk.
                temp.DataStopTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(dataChunkTemp[selDataCount - 1].TimeStamp);

                // Process message list to extract loss and frequency based on message type.
                List<iMsg> msgLists = new List<iMsg>();
                int selAssCount = 0;
                try
                {
                    int AssCount = FWAppObj.FWHost.PacketDataManager.MsgList.Count;
                    // Message selection follows the same start-index rule as the chunks;
                    // AssPac_StopIndex records the message count for a later continuation.
                    selAssCount = FWAppObj.FWHost.PacketDataManager.MsgList.Count - startIndex_Ass;
                    if (startIndex_Ass > 0)
                    {
                        msgLists.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList.GetRange(startIndex_Ass, selAssCount));
                    }
                    else
                        msgLists.AddRange(FWAppObj.FWHost.PacketDataManager.MsgList);
                    foreach (var message in msgLists)
                    {
                        // A matching type is cast to AssersionMsg. Loss comes only from
                        // Estimated_Transmitted_Power_Value, and frequency and phase only from
                        // Assertion_Freq_DutyCycle, each appended in list order. Messages are not
                        // filtered by the time window.
                        if (message.msgType == MsgType.Estimated_Transmitted_Power_Value)
                        {
                            temp.Loss.Add(((AssersionMsg)message).EstimatedPowerTxLoss);
                        }
                        if (message.msgType == MsgType.Assertion_Freq_DutyCycle)
                        {
                            temp.Frequency.Add(((AssersionMsg)message).F_operatingFreq_kHz);
                            temp.Phase.Add(((AssersionMsg)message).phaseValue);
                        }
                    }
                    temp.AssPac_StopIndex = AssCount;
                }
                catch (Exception) { }

                // Iterate over each data chunk to decode voltage and current values within the time range.
                foreach (RTDataChunk dataChunk in dataChunkTemp)
                {
                    // Skip chunks before the start time.
                    if (pktStartTicks > dataChunk.TimeStamp)
                        continue;

                    // Stop at the first chunk after the stop time.
                    if (pktStopTicks < dataChunk.TimeStamp)
                        break;

                    // Channel keys are cast to MeasurementChannels, and channels other than the
                    // four handled here are ignored. Each stored value in lsRMS2msData is decoded
                    // with Decode12BitADCValue and added together with its raw value.
                    foreach (var channel in dataChunk.ChannelInfo)
                    {
                        MeasurementChannels channelType = (MeasurementChannels)channel.Key;
                        switch (channelType)
                        {
                            case MeasurementChannels.Rectified_Voltage:
                                foreach (uint rawValue in channel.Value.lsRMS2msData)
                                {
                                    // The first argument selects the conversion: 2 for rectified
                                    // voltage, 3 for rectified current, 0 for coil voltage and 26
                                    // for coil current.
                                    double decodedValue = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(2, (int)rawValue);
                                    temp.AddReactVoltage(rawValue, decodedValue);
                                }
                                break;

                            case MeasurementChannels.Rectified_Current:
                                foreach (uint rawValue in channel.Value.lsRMS2msData)
                                {
                                    double decodedValue = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(3, (int)rawValue);
                                    temp.AddReactCurrent(rawValue, decodedValue);
                                }
                                break;

                            case MeasurementChannels.Coil_Voltage:
                                foreach (uint rawValue in channel.Value.lsRMS2msData)
                                {
                                    double decodedValue = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, (int)rawValue);
                                    temp.AddCoilVoltage(rawValue, decodedValue);
                                }
                                break;

                            case MeasurementChannels.Coil_Current:
                                foreach (uint rawValue in channel.Value.lsRMS2msData)
                                {
                                    double decodedValue = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(26, (int)rawValue);
                                    temp.AddCoilCurrent(rawValue, decodedValue);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception) { }
            return temp;
        }




        /// <summary>
        /// Sample Retrieval - Extracts all valid TPT DMA3 samples for a given measurement channel
        /// </summary>
        public List<double> GetAllMPPTPTDMA3ValidSamples(int channelId, long startTick, long stopTick, string msgName, bool writeToCSV = false)
        {
            // Collects the decoded values of one channel from the chunks that bracket the window.
            // It starts at the last chunk with this channel whose time is before STTick and stops
            // before the first such chunk after SPTick. Example: channel chunks at ticks 100, 200,
            // 300 and 400 with STTick 250 and SPTick 320 give indices 1 and 3, so the values from
            // the chunks at 200 and 300. A missing or non-advancing bracket returns an empty list
            // and logs the first and last chunk times.
            List<double> allValidSamples = new List<double>();
            List<double> valueRange = new List<double>();
            try
            {
                if (FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3?.Count > 0)
                {

                    // Subtract a 0.5 ms time margin from the start tick to account for clock drift during data transfer.
                    long oneMilliSecInTimeStp = (long)(0.0005 * Constants.TimeStampMultiplier_Tick);
                    long oneMilliSecInTimeStp2ms = (long)(0.0005 * Constants.TimeStampMultiplier_Tick);

                    // With a non-positive startTick, STTick is 0, so only a chunk with a negative
                    // timestamp could precede the window.
                    long STTick = startTick > 0
                        ? (startTick - oneMilliSecInTimeStp)
                        : 0L;

                    long SPTick = stopTick;

                    // Locate nearest data chunk indices
                    int firstIdx = FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3
                                    .FindLastIndex(x => x.TimeStamp < STTick && x.ChannelInfo.Keys.Contains(channelId));

                    int lastIdx = FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3
                                   .FindIndex(x => x.TimeStamp > SPTick && x.ChannelInfo.Keys.Contains(channelId));

                    long currTick = -1, TimeStamp = -1;

                    // currTick and TimeStamp are used only in the debug log, and keep -1 when
                    // their bracket index is -1 or 0.
                    if (firstIdx > 0 && FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3.Count > firstIdx)
                        currTick = FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3[firstIdx].TimeStamp;

                    if (lastIdx > 0 && FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3.Count > lastIdx)
                        TimeStamp = FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3[lastIdx].TimeStamp;

                    if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.EnableEyeDataDebugLog))
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"Packet start tick: {STTick}" +
                                   $"\nRTDataChunk start index chunk tick: {currTick}" +
                                   $"\nPacket stop tick: {SPTick}" +
                                   $"\nRTDataChunk stop index chunk tick: {TimeStamp}");
                    }

                    if (firstIdx != -1 && lastIdx != -1 && firstIdx != lastIdx && lastIdx > firstIdx)
                    {
                        // Collect all valid samples for the measurement channel
                        for (int i = firstIdx; i < lastIdx; i++)
                        {
                            var chunk = FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3[i];
                            foreach (var chInfo in chunk.ChannelInfo)
                            {
                                if (chInfo.Key == channelId)
                                {
                                    allValidSamples.AddRange(chInfo.Value.DecodeData);
                                    break;
                                }
                            }
                        }

                        // Write to CSV if enabled
                        if (FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.WriteSpecificPacketData))
                        {
                            // For the CSV the bracket is found again without the channel filter,
                            // so the file covers chunks of every channel in the nearest span
                            // around the window.
                            lastIdx = FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3.FindIndex(x => x.TimeStamp > SPTick);
                            firstIdx = FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3.FindLastIndex(x => x.TimeStamp < STTick);
                            if (firstIdx != -1 && lastIdx != -1 && firstIdx != lastIdx && lastIdx > firstIdx)
                            {
                                var intervalData = FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3.GetRange(firstIdx, lastIdx - firstIdx);
                                WriteRTDataChunkToCSVFile(intervalData, msgName); // Optional debug logging

                            }
                        }
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "First Chunk Start time: " + $"{FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3.First().TimeStamp} Last Chunk Start time:" +
                        $"{FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3.Last().TimeStamp}");
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, StaticHelpers.GetCurrentClassMethodName(null) + " -> Data was not found in RT Chunk");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{System.Reflection.MethodBase.GetCurrentMethod().Name}{ex}");
            }
            finally
            {

            }
            return allValidSamples;
        }

        public List<double> GetAllMPPTPTDMA3ValidSamplesRation(int channelId, double preambletime, string msgName, bool writeToCSV = false)
        {
            List<double> allValidSamples = new List<double>();
            try
            {
                // Takes its window from a single preamble time. The start is the preamble tick
                // minus 0.008 × TimeStampMultiplier_Tick, and the stop is the preamble tick minus
                // StSpOffsetEyeData_ms × 0.001 × TimeStampMultiplier_Tick. Unlike
                // GetAllMPPTPTDMA3ValidSamples, a missing lower bracket falls back to index 0. CSV
                // output needs both writeToCSV and the WriteSpecificPacketData property.
                var chunks = FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3;
                if (chunks == null || chunks.Count == 0)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, StaticHelpers.GetCurrentClassMethodName(null) + " -> Data was not found in RT Chunk");
                    return allValidSamples;
                }

                // Seconds become ticks here by dividing by TimeStampMultiplier_Sec, while the
                // offsets below multiply seconds by TimeStampMultiplier_Tick.
                long ticksPreamble = (long)(preambletime / Constants.TimeStampMultiplier_Sec);
                long samplingPeriodTick = (long)(((Constants.StSpOffsetEyeData_ms * 0.001) / 1) * Constants.TimeStampMultiplier_Tick);
                long OneMilliSecInTimeStp = (long)(0.008 * Constants.TimeStampMultiplier_Tick);

                long adjustedStartTick = ticksPreamble - OneMilliSecInTimeStp;
                long adjustedStopTick = ticksPreamble - samplingPeriodTick;

                int firstIdx = chunks.FindLastIndex(x => x.TimeStamp < adjustedStartTick && x.ChannelInfo.ContainsKey(channelId));
                int lastIdx = chunks.FindIndex(x => x.TimeStamp > adjustedStopTick && x.ChannelInfo.ContainsKey(channelId));

                firstIdx = Math.Max(firstIdx, 0);

                // If no channel chunk follows the stop bound, or it does not lie past the start
                // index, an empty list is returned.
                if (lastIdx == -1 || lastIdx <= firstIdx)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"First Chunk Start time: {chunks.First().TimeStamp}, Last Chunk Start time: {chunks.Last().TimeStamp}");
                    return allValidSamples;
                }

                // The range excludes lastIdx. Chunks in between that lack the channel are skipped
                // by TryGetValue below but still go to the CSV.
                var intervalData = chunks.GetRange(firstIdx, lastIdx - firstIdx);

                foreach (var chunk in intervalData)
                {
                    if (chunk.ChannelInfo.TryGetValue(channelId, out var chInfo))
                    {
                        allValidSamples.AddRange(chInfo.DecodeData);
                    }
                }

                // Optional: Write to CSV
                if (writeToCSV && FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.WriteSpecificPacketData))
                {
                    WriteRTDataChunkToCSVFile(intervalData, msgName);
                }

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"Packet start tick: {adjustedStartTick}, stop tick: {adjustedStopTick}, StartIndex: {firstIdx}, StopIndex: {lastIdx}");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return allValidSamples;
        }



        /// <summary>
        /// CSV Export - Debug functionality to write TPT DMA3 data to CSV files
        /// </summary>
        public void WriteRTDataChunkToCSVFile(List<RTDataChunk> data = null, string packetName = "")
        {
            // Writes raw and decoded values per channel to CSV, one TimeStamp,RawData,DecodedData
            // row per sample, with the chunk timestamp repeated on each row. An empty packetName
            // writes under DirSignalPath and needs WriteCompleteChannelData; a packet name writes
            // into that packet's EyeDebugInfo folder and needs WriteSpecificPacketData. Matching
            // old files are deleted, each channel restarts at chunk0 with a header, and rows are
            // then appended chunk by chunk.
            try
            {
                if(string.IsNullOrEmpty(packetName))
                {
                    if (!FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.WriteCompleteChannelData)) return;
                }
                else
                {
                    if (!FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.WriteSpecificPacketData)) return;
                }

                // A null data argument writes the entire shared DMA3 list.
                List<RTDataChunk> dataChunks = data ?? FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3;
                // Only channels listed here get files, so with the first map the IDs 13 and 14 are
                // not written.
                var Channels = new Dictionary<int, ChannelFileInfo>()
                {
                    { 6, new ChannelFileInfo(0, "VCTx") },                    
                    { 15, new ChannelFileInfo(0, "Magnitude") },
                    { 16, new ChannelFileInfo(0, "Phase") }
                };

                if (StaticHelpers.VerifyBPPEPPCertification(DutProfile.NONE, FWAppObj.FWHost.appModeState))
                {
                    Channels = new Dictionary<int, ChannelFileInfo>()
                    {
                        { 13, new ChannelFileInfo(0, "CurrentData") },                        
                        { 15, new ChannelFileInfo(0, "VoltageData") },
                        { 16, new ChannelFileInfo(0, "ISlope1Data") }
                    };
                }

                // Clean up old files 
                CleanupExistingFiles(Channels, packetName);

                // Create new files with headers
                foreach (var channel in Channels)
                {
                    string fileName = GetFileName(channel.Key, Channels, packetName);
                    using (var writer = File.CreateText(fileName))
                    {
                        writer.WriteLine("TimeStamp,RawData,DecodedData");
                    }
                }

                // Write data
                foreach (var chunk in dataChunks)
                {
                    foreach (var channel in chunk.ChannelInfo)
                    {
                        string fileName = GetFileName(channel.Key, Channels, packetName);
                        // GetFileName returns an empty string for unlisted keys, which skips that
                        // channel.
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            // May switch fileName to the next chunk file once the current one
                            // passes the size limit. The ChannelFileInfo change persists, so later
                            // rows go to the new file. The header line is written only to the
                            // chunk0 files created above.
                            ChunkEyeDecodedDataFile(channel.Key, ref fileName, Channels, packetName);
                            using (var writer = new StreamWriter(fileName ?? "", true)) // Enable append mode
                            {
                                long timestamp = chunk.TimeStamp;
                                var rawValues = channel.Value.RawData;
                                var decodedValues = channel.Value.DecodeData;

                                // Rows pair RawData[i] with DecodeData[i], so DecodeData must hold
                                // at least as many entries as RawData; a shorter list throws, and
                                // the catch ends the whole write.
                                for (int i = 0; i < rawValues.Count; i++)
                                {
                                    writer.WriteLine($"{timestamp},{rawValues[i]},{decodedValues[i]}");
                                }
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Builds the CSV path from the channel label and its current ChunkInd. Without a packet
        /// name the file sits directly under DirSignalPath, joined by plain concatenation. With
        /// one, it goes into GetEYEFolderPath(packetName, false), which also creates that folder.
        /// Example: key 15, label Magnitude, ChunkInd 0 and packet P1 give
        /// EyeDebugInfo\P1\Channel15_Magnitude_P1_chunk0_EYE.csv under DirSignalPath. Unknown keys
        /// return an empty string.
        /// </summary>
        public string GetFileName(int key, Dictionary<int, ChannelFileInfo> Channels, string packetName = "")
        {
            string fileName = "";
            try
            {
                if (Channels.ContainsKey(key))
                {
                    fileName = FWAppObj.FWHost.DirSignalPath +
                    $"Channel{key}_{Channels[key].ChannelName}_" +
                    $"chunk{Channels[key].ChunkInd}_EYE.csv";

                    if(packetName != "")
                    {
                        string TGTPath = GetEYEFolderPath(packetName, false);
                        fileName = TGTPath + "\\" +
                        $"Channel{key}_{Channels[key].ChannelName}_" +
                        $"{packetName}_chunk{Channels[key].ChunkInd}_EYE.csv";
                    }                        
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return fileName;
        }

        /// <summary>
        /// Returns DirSignalPath for an empty PktInfo. In debug mode the folder is named after the
        /// text following the second underscore, with an optional Run subfolder, and stays
        /// DirSignalPath when there are fewer than two underscores. Otherwise PktInfo names the
        /// folder directly under EyeDebugInfo. Example: "A_B_Case1" with runCnt 3 gives
        /// EyeDebugInfo/Case1/Run3 under DirSignalPath. The resulting folder is created if missing.
        /// </summary>
        public static string GetEYEFolderPath(string PktInfo, bool isDebugInfo = true, int runCnt = -1)
        {
            string TGTPathInfo = FWAppObj.FWHost.DirSignalPath;
            try
            {
                if (!string.IsNullOrEmpty(PktInfo))
                {
                    string mainDir = "EyeDebugInfo";
                    if (isDebugInfo)
                    {
                        string testCaseName = string.Empty;
                        // The inner IndexOf starts after the first underscore, so this finds the
                        // second one. With no underscore at all, the outer search starts at 0 and
                        // still returns -1.
                        int underscoreIndex = PktInfo.IndexOf('_', PktInfo.IndexOf('_') + 1);
                        if (underscoreIndex != -1)
                        {
                            testCaseName = PktInfo.Substring(underscoreIndex + 1);
                            TGTPathInfo = Path.Combine(FWAppObj.FWHost.DirSignalPath, mainDir, testCaseName);
                            if (runCnt != -1)
                            {
                                TGTPathInfo = Path.Combine(FWAppObj.FWHost.DirSignalPath, mainDir, testCaseName, string.Format("Run{0}", runCnt));
                            }
                        }
                    }
                    else
                    {
                        TGTPathInfo = Path.Combine(FWAppObj.FWHost.DirSignalPath, mainDir, PktInfo);
                    }

                    if (!string.IsNullOrEmpty(TGTPathInfo))
                    {
                        if (!Directory.Exists(TGTPathInfo)) Directory.CreateDirectory(TGTPathInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return TGTPathInfo;
        }

        /// <summary>
        /// Moves to the next chunk file when the current one exceeds 50,000 KB, computed as bytes ×
        /// 0.001; for example, 50,000,001 bytes is 50,000.001 KB and triggers the switch. ChunkInd
        /// is raised on the shared ChannelFileInfo and filePath is rebuilt through GetFileName. A
        /// missing file leaves the path unchanged, and the caller's append writer creates it.
        /// </summary>
        private void ChunkEyeDecodedDataFile(int key, ref string filePath, Dictionary<int, ChannelFileInfo> Channels, string packetName)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    long fileSizeInBytes = new FileInfo(filePath).Length;
                    double fileSizeInKB = (double)0.001 * fileSizeInBytes;
                    if (fileSizeInKB > 50000)
                    {
                        Channels[key].ChunkInd++;
                        filePath = GetFileName(key, Channels, packetName);
                    }
                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// Deletes each listed channel's CSV files that match this output mode's name pattern,
        /// using a * wildcard for the chunk number. Each ChunkInd is reset to 0 even when the
        /// folder does not exist. A failed delete is logged per file, so the remaining files are
        /// still tried.
        /// </summary>
        private void CleanupExistingFiles(Dictionary<int, ChannelFileInfo> Channels, string packetName)
        {
            try
            {
                foreach (var channel in Channels)
                {
                    string pattern = $"Channel{channel.Key}_{channel.Value.ChannelName}_chunk*_EYE.csv";
                    string TGTPath;
                    if (string.IsNullOrEmpty(packetName))
                    {
                        pattern = $"Channel{channel.Key}_{channel.Value.ChannelName}_chunk*_EYE.csv";
                        TGTPath = FWAppObj.FWHost.DirSignalPath;
                    }
                    else
                    {
                        pattern = $"Channel{channel.Key}_{channel.Value.ChannelName}_{packetName}_chunk*_EYE.csv";
                        TGTPath = GetEYEFolderPath(packetName,false);
                    }

                    if (Directory.Exists(TGTPath))
                    {
                        string[] files = Directory.GetFiles(TGTPath, pattern);
                        foreach (string file in files)
                        {
                            try
                            {
                                File.Delete(file);
                            }
                            catch (Exception ex)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"Failed to delete file {file}: {ex.Message}");
                            }
                        }
                    }
                    channel.Value.ChunkInd = 0;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }

        /// <summary>
        /// BPP payload reader. IDs 13 and 16 are 16-bit samples that advance 2 bytes. Every other
        /// ID advances 4 bytes, but only ID 15 reads and records a value, from the first 2 of those
        /// bytes. Other IDs record nothing and return 0, which DecodeSamples still passes to the
        /// decoder. Example: a channel 15 frame yields 64 values, while a channel 13 or 16 frame
        /// yields 128.
        /// </summary>
        private ulong GetDataRange_BPPTPT(List<byte> lsRawData, ref int rawDataIndex, RTDataChunk currChk, ref int channelId)
        {
            ulong RawData = 0;
            try
            { 
                if (channelId == 13 || channelId == 16)
                {
                    RawData = (ushort)(((lsRawData[rawDataIndex + 1]) << 8) | (lsRawData[rawDataIndex]));
                    currChk.AddChannel16(channelId, new List<byte>() { lsRawData[rawDataIndex], lsRawData[rawDataIndex + 1] });
                    currChk.AddRawData(channelId, RawData);
                    rawDataIndex = rawDataIndex + 2;
                }
                else
                {
                    if ((channelId == 15)) // Voltage
                    {
                        RawData = (ushort)(((lsRawData[rawDataIndex + 1]) << 8) | (lsRawData[rawDataIndex]));
                        currChk.AddChannel16(channelId, new List<byte>() { lsRawData[rawDataIndex], lsRawData[rawDataIndex + 1] });
                        currChk.AddRawData(channelId, RawData);
                    }

                    rawDataIndex = rawDataIndex + 4;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + $"{ex}");
            }
            return RawData;
        }

        /// <summary>
        /// Stores the raw value unchanged as a double; it serves every channel in the non-MPP
        /// ChInfo table.
        /// </summary>
        public void DecodeData_BPPTPT(RTDataChunk chunk, int chID, ulong rawData)
        {
            try
            {
                double decodedData = rawData;
                chunk.AddDecodedData(chID, decodedData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + $"{ex}");
            }
        }


    }
}
