/*
 * Reads the front-end board's FRAM image through FramData and decodes its tagged blocks into a
 * single SysInfoFe. LoadSysDataFromFRAM checks the image header, then calls DecodeBlock
 * repeatedly; each call scans forward to the next pair of bytes equal to 10, reads the block
 * header and dispatches on the block id to fill one group of fields. FramData.ReadOffset is the
 * cursor both methods share: it is treated as the index of the last byte consumed, so the next
 * byte is RawData[ReadOffset + 1], and the reads advance it. The blockEnd reference carries the
 * end of the last decoded block back into the caller's loop.
 */
using CalibLibrary.Helper;
using CalibLibrary.SysData.Data.SysDetailsFeBoard.Model;
using System;

namespace CalibLibrary.SysData.Data.SysDetailsFeBoard
{
    public class SysDataFeBoard
    {
        /// <summary>
        /// Owns the raw FRAM bytes and the read cursor; the same instance serves every block of a
        /// load.
        /// </summary>
        private FramData mFramData;
        /// <summary>
        /// The single record every block writes into; it is never replaced, so values from earlier
        /// blocks or loads stay until overwritten.
        /// </summary>
        private readonly SysInfoFe mPP_TPT_TPR;
        /// <summary>
        /// Recorded per block by DecodeBlock; the calibration, rework and equipment blocks copy it
        /// into FramData.BlockCheck.
        /// </summary>
        public int Totalcount { get; set; }

        /// <summary>
        /// True once both the header token and the stored length match; a token mismatch returns
        /// before this is touched, so it keeps its earlier value.
        /// </summary>
        public bool IsDataProper { get; private set; } = false;
        /// <summary>
        /// Revision byte from the system-details block; stays 0 if that block is not decoded.
        /// </summary>
        public int FRAMRev { get; private set; } = 0;

        public SysDataFeBoard(HardwareBoard hardwareBoard)
        {
            mPP_TPT_TPR = new SysInfoFe();
            mFramData = new FramData(hardwareBoard);
        }

        /// <summary>
        /// Returns true when at least one block decodes. The image must start with the token 2570
        /// (0x0A0A, two bytes of value 10), followed by a two-byte length equal to RawData.Count;
        /// for example, a 300-byte read whose stored length is 298 fails here, with IsDataProper
        /// set to false.
        /// </summary>
        public bool LoadSysDataFromFRAM()
        {
            // With the cursor at -1, the first read starts at index 0, under the same
            // last-consumed-byte convention that the delimiter checks use.
            mFramData.ReadOffset = -1;
            mFramData.GetFRAMdata(false);
            int Token = mFramData.Get2ByteInt();
            if (Token != 2570) return false;

            int RawDataLenth = mFramData.Get2ByteInt();

            if (RawDataLenth != mFramData.RawData.Count)
            {
                IsDataProper = false; return false;
            }
            IsDataProper = true;
            int start = 0;
            bool Isdatadecoded = false;
            bool anyDecoded = false;
            // Keeps going after a failed block while the cursor is short of the last byte, so
            // DecodeBlock rescans from there for the next marker. A scan that reaches the end
            // without a marker leaves ReadOffset at RawData.Count - 1 or beyond, which ends the
            // loop. start is passed as blockEnd, so each successful block updates it for the next
            // call.
            do
            {
                Isdatadecoded = DecodeBlock(mFramData.ReadOffset, ref start);
                anyDecoded |= Isdatadecoded;
            } while (Isdatadecoded || mFramData.ReadOffset < mFramData.RawData.Count - 1);
            return anyDecoded;
        }

        /// <summary>
        /// Decodes the block whose marker is at or after start, and returns true only when its
        /// fields are read and followed by the delimiter byte 59. blockEnd is both input and
        /// output: the branches compare RawData.Count against it before reading, and on success set
        /// it to the cursor after the delimiter.
        /// </summary>
        private bool DecodeBlock(int start, ref int blockEnd)
        {
            bool ret = true;
            try
            {
                if (start > mFramData.RawData.Count) ret = false;
                TPT_TPR_Blocks blockId = TPT_TPR_Blocks.NONE;
                int bufferlength = mFramData.RawData.Count;
                bool IsDataDetected1 = false;
                // Moves start one byte at a time until RawData[start + 1] and RawData[start + 2]
                // are both 10; for example, with the marker at indices 40 and 41 it stops at start
                // = 39 and parks the cursor there, so the token read takes those two bytes. The
                // start + 2 bound keeps the lookahead inside the buffer.
                do
                {
                    if (start + 2 < mFramData.RawData.Count && mFramData.RawData[start + 1] == 10 && mFramData.RawData[start + 2] == 10)
                    {
                        IsDataDetected1 = true;
                        mFramData.ReadOffset = start;
                    }
                    else
                    {
                        start++;
                    }
                } while (!IsDataDetected1 && start < mFramData.RawData.Count - 1);

                // No marker before the end: the cursor is left at the scan position, so the
                // caller's loop condition ends the load.
                if (!IsDataDetected1)
                {
                    mFramData.ReadOffset = start;
                    return false;
                }

                // Block header: a two-byte token, a one-byte block id, then a two-byte length.
                int Token = mFramData.Get2ByteInt();
                if (Token != 2570) return false;


                int bufferLen = bufferlength;
                blockId = (TPT_TPR_Blocks)mFramData.Get1ByteInt();
                int Length = mFramData.Get2ByteInt();

                // Keeps the offset just after the block header.
                Totalcount = mFramData.ReadOffset;


                // Example: with the cursor at 45 and Length 20, EndOffset is 63. The outcome of
                // the byte check at that index is only logged and does not stop decoding.
                int EndOffset = Length + mFramData.ReadOffset - 2;

                if (mFramData.RawData[EndOffset] == 59)
                {
                    HelperModule.Debug(string.Format("DILIMTER Block check satisfied for TPT_TPR Block - {0}", blockId));
                }
                else
                {
                    HelperModule.Debug(string.Format("DILIMTER Block check not satisfied - Data is improper for TPT_TPR Block - {0}", blockId));
                }

                // Each branch decides success on its own; only a branch that reaches its delimiter
                // sets this back to true.
                ret = false;

                switch (blockId)
                {
                    // Sets blockEnd to the buffer length and reports failure; the cursor stays
                    // after the header, so the caller's scan continues from there. Block ids not
                    // listed in this switch also give false, but leave blockEnd untouched.
                    case TPT_TPR_Blocks.NONE:
                        ret = false;
                        blockEnd = mFramData.RawData.Count;
                        break;

                    case TPT_TPR_Blocks.SYSTEM_DETAILS:
                        // Once a NONE block has set blockEnd to RawData.Count, this check fails
                        // for every later system, manufacturing, rework or equipment block in the
                        // same load.
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            // Fields come in a fixed byte order: a 1-byte revision, a 2-byte
                            // serial, a 50-character IDN, then a 2-byte serial and a 1-byte
                            // revision per board. Changing the order or a width shifts every later
                            // field and the delimiter check.
                            FRAMRev = mFramData.Get1ByteInt();
                            mPP_TPT_TPR.SysSerialNumber = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.IDN = mFramData.GetString(50);
                            mPP_TPT_TPR.SOM_SerialNumber = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.SOM_Revision = mFramData.Get1ByteInt();
                            mPP_TPT_TPR.VendorSpecificBoard_SerialNumber = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.VendorSpecificBoard_Revision = mFramData.Get1ByteInt();
                            mPP_TPT_TPR.PPS_ELOAD_SerialNumber = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.PPS_ELOAD_Revision = mFramData.Get1ByteInt();
                            mPP_TPT_TPR.ADC_SerialNumber = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.ADC_Revision = mFramData.Get1ByteInt();
                            // The TPR serial and revision pair is present only for the IDN
                            // compared here; for any other IDN those three bytes are absent, and
                            // the TPR fields keep their previous values.
                            if (mPP_TPT_TPR.IDN == "BRIVATRA-MPP-TPR")
                            {
                                mPP_TPT_TPR.Frontend_TPR_SerialNumber = mFramData.Get2ByteInt();
                                mPP_TPT_TPR.Frontend_TPR_Revision = mFramData.Get1ByteInt();
                            }
                            mPP_TPT_TPR.Frontend_TPT_SerialNumber = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.Frontend_TPT_Revision = mFramData.Get1ByteInt();
                            mPP_TPT_TPR.License = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.Usage = mFramData.Get2ByteInt();


                            // 59 is the block delimiter, as the debug text names it; it is
                            // consumed, and its index becomes blockEnd.
                            if (mFramData.RawData[mFramData.ReadOffset + 1] == 59)
                            {
                                mFramData.ReadOffset++;
                                blockEnd = mFramData.ReadOffset;
                                ret = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from TPT_TPR_Blocks.SYSTEM_DETAILS");
                                ret = false;
                            }

                        }
                        else
                        {
                            HelperModule.Debug("Incorrect data read from TPT_TPR_Blocks.SYSTEM_DETAILS");
                            ret = false;
                        }
                        break;
                    case TPT_TPR_Blocks.MANUFACTURING_DETAILS:
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            // The stored date has only month and year, so the day is fixed at 1; a
                            // month outside 1 to 12 or an unusable year makes DateTime throw, and
                            // the catch turns that into false.
                            int month = mFramData.Get1ByteInt();
                            int year = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.Manufacturing_Date = new DateTime(year, month, 1);
                            mPP_TPT_TPR.MfrLocation = (ManufacturingLocation)mFramData.Get1ByteInt();
                            if (mFramData.RawData[mFramData.ReadOffset + 1] == 59)
                            {
                                mFramData.ReadOffset++;
                                blockEnd = mFramData.ReadOffset;
                                ret = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from TPT_TPR_Blocks.MANUFACTURING_DETAILS");
                                ret = false;
                            }
                        }
                        else
                        {
                            HelperModule.Debug("Incorrect data read from TPT_TPR_Blocks.MANUFACTURING_DETAILS");
                            ret = false;
                        }
                        break;
                    case TPT_TPR_Blocks.CALIBRATION_DETAILS:
                        // Fixed threshold: this block is decoded only when the whole buffer holds
                        // more than 92 bytes, wherever the block sits.
                        blockEnd = 92;
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            // Two dates, each a day, a month and a two-byte year, then a
                            // 20-character name; an impossible date such as day 30 of month 2
                            // throws, and the block fails.
                            int day = mFramData.Get1ByteInt();
                            int month = mFramData.Get1ByteInt();
                            int year = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.Calibration_Date = new DateTime(year, month, day);

                            day = mFramData.Get1ByteInt();
                            month = mFramData.Get1ByteInt();
                            year = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.Calibration_Due = new DateTime(year, month, day);
                            mPP_TPT_TPR.NAME = mFramData.GetString(20);

                            // Checks the byte after the fields.
                            if (mFramData.RawData[mFramData.ReadOffset + 1] == 59)
                            {
                                if (mFramData.RawData[mFramData.ReadOffset + 1] == 59)
                                {
                                    mFramData.ReadOffset++;

                                }
                                blockEnd = mFramData.ReadOffset;
                                ret = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from TPT_TPR_Blocks.CALIBRATION_DETAILS");
                                ret = false;
                            }
                        }
                        else
                        {
                            HelperModule.Debug("Incorrect data read from TPT_TPR_Blocks.CALIBRATION_DETAILS");
                            ret = false;
                        }
                        break;

                    case TPT_TPR_Blocks.REWORK_INFORMATION:
                        // BlockCheck is reset and then given Totalcount, so it ends up equal to
                        // the offset after this block's header.
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            // Six single-byte values, stored in order into the six rework fields.
                            mPP_TPT_TPR.TPT_Rework_Info_1 = mFramData.Get1ByteInt();
                            mPP_TPT_TPR.TPT_Rework_Info_2 = mFramData.Get1ByteInt();
                            mPP_TPT_TPR.TPT_Rework_Info_3 = mFramData.Get1ByteInt();
                            mPP_TPT_TPR.TPT_Rework_Info_4 = mFramData.Get1ByteInt();
                            mPP_TPT_TPR.TPT_Rework_Info_5 = mFramData.Get1ByteInt();
                            mPP_TPT_TPR.TPT_Rework_Info_6 = mFramData.Get1ByteInt();

                            if (mFramData.RawData[mFramData.ReadOffset + 1] == 59)
                            {
                                if (mFramData.RawData[mFramData.ReadOffset + 1] == 59)
                                {
                                    mFramData.ReadOffset++;
                                    blockEnd = mFramData.ReadOffset;
                                    ret = true;
                                }
                                blockEnd = mFramData.ReadOffset;
                                ret = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from TPT_TPR_Blocks.REWORK_INFORMATION");
                                ret = false;
                            }
                        }
                        else
                        {
                            HelperModule.Debug("Incorrect data read from TPT_TPR_Blocks.REWORK_INFORMATION");
                            ret = false;
                        }

                        break;
                    case TPT_TPR_Blocks.EQUIPMENT_SEFTY:
                        mFramData.BlockCheck = 0;
                        mFramData.BlockCheck += Totalcount;
                        if (mFramData.RawData.Count > blockEnd)
                        {
                            // The on-cycle count is two 16-bit words, low word first; for example,
                            // low 5 and high 1 give (1 << 16) | 5 = 65541.
                            int Lowvalue = mFramData.Get2ByteInt();
                            int Highvalue = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.Equipment_On_Cycle = (Highvalue << 16 | Lowvalue);
                            // The last power-on time is six separate two-byte fields that are not
                            // combined into a DateTime, so no calendar range check applies to
                            // them.
                            mPP_TPT_TPR.Last_Equipment_On_Date = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.Last_Equipment_On_Month = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.Last_Equipment_On_Year = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.Last_Equipment_On_Hour = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.Last_Equipment_On_Min = mFramData.Get2ByteInt();
                            mPP_TPT_TPR.Last_Equipment_On_Sec = mFramData.Get2ByteInt();

                            if (mFramData.RawData[mFramData.ReadOffset + 1] == 59)
                            {
                                if (mFramData.RawData[mFramData.ReadOffset + 1] == 59)
                                {
                                    mFramData.ReadOffset++;
                                }
                                blockEnd = mFramData.ReadOffset;
                                ret = true;
                            }
                            else
                            {
                                HelperModule.Debug("Incorrect data read from TPT_TPR_Blocks.EQUIPMENT_SEFTY");
                                ret = false;
                            }
                        }
                        else
                        {
                            HelperModule.Debug("Incorrect data read from TPT_TPR_Blocks.EQUIPMENT_SEFTY");
                            ret = false;
                        }
                        break;

                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an index past the end of RawData or an invalid date, is
                // logged and becomes false; the cursor stays wherever the failing read left it.
                HelperModule.Debug("MPPSystemDataTPT_TPR : DecodeBlock()" + ex.ToString());
                ret = false;
            }
            return ret;
        }
    }
}
