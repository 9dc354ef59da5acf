/*
 * Supports compliance tests of a power transmitter in three ways: it maps each TPR subtest enum to
 * numeric main and sub test IDs and a coil, it builds byte packets with proprietary, SRQ, ADC or
 * GRQ property values that the device did not report as supported, and it judges from captured
 * message timing how the transmitter ended power after an illegal packet. Most pickers take the
 * supported properties as strings and form the complement against a fixed table or a CommonHelper
 * map. They then draw from that complement. Some draw through the shared
 * FWAppObj.FWHost.randomWithSeed and log exceptions, returning an empty list or 0, while others
 * create a new Random per call. The validation methods locate the relevant frames, convert the gap
 * between them from seconds to milliseconds, and write a BSUTStopped or LateStop result and
 * description into the QITestResult.
 */
using AppFrameWork;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR
{
    public partial class QI_Helper
    {
        /// <summary>
        /// Translates a compliance subtest into the main test number, the subtest number within it,
        /// and the coil to use. All three out parameters are assigned before the switch, so every
        /// path leaves them set.
        /// </summary>
        public void GetTestEnum(ComplianceSubtestEnum subEnum, out int imaintestID, out int iSubtestID, out CoilType coil)
        {
            imaintestID = -1;
            iSubtestID = -1;
            // A6 is the fallback coil: cases that do not set coil, such as ID_2a_TPR, return A6.
            coil = CoilType.A6;
            switch (subEnum)
            {
                case ComplianceSubtestEnum.ID_1a1_TPR:
                    imaintestID = 3;
                    iSubtestID = 1;
                    coil = CoilType.AInterop;
                    break;
                case ComplianceSubtestEnum.ID_2a_TPR:
                    imaintestID = 5;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_5a1_TPR:
                    imaintestID = 6;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_5a2_TPR:
                    imaintestID = 6;
                    iSubtestID = 2;
                    coil = CoilType.PtuLoadTPRtest32mm;
                    break;
                case ComplianceSubtestEnum.ID_5a3_TPR:
                    imaintestID = 6;
                    iSubtestID = 3;
                    coil = CoilType.PtuLoadTPRtest40mm;
                    break;
                case ComplianceSubtestEnum.ID_5a4_TPR:
                    imaintestID = 6;
                    iSubtestID = 4;
                    coil = CoilType.A11;
                    break;

                case ComplianceSubtestEnum.ID_5b1_TPR:
                    imaintestID = 7;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_6a1_TPR:
                    imaintestID = 8;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_6a2_TPR:
                    imaintestID = 8;
                    iSubtestID = 2;
                    break;
                case ComplianceSubtestEnum.ID_6b1_TPR:
                    imaintestID = 9;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_6b2_TPR:
                    imaintestID = 9;
                    iSubtestID = 2;
                    break;
                case ComplianceSubtestEnum.ID_6b3_TPR:
                    imaintestID = 9;
                    iSubtestID = 3;
                    break;
                case ComplianceSubtestEnum.ID_6b4_TPR:
                    imaintestID = 9;
                    iSubtestID = 4;
                    break;
                case ComplianceSubtestEnum.ID_6b5_TPR:
                    imaintestID = 9;
                    iSubtestID = 5;
                    break;
                case ComplianceSubtestEnum.ID_6c1_TPR:
                    imaintestID = 10;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_6c2_TPR:
                    imaintestID = 10;
                    iSubtestID = 2;
                    break;
                case ComplianceSubtestEnum.ID_6c3_TPR:
                    imaintestID = 10;
                    iSubtestID = 3;
                    break;
                case ComplianceSubtestEnum.ID_6c4_TPR:
                    imaintestID = 10;
                    iSubtestID = 4;
                    break;
                case ComplianceSubtestEnum.ID_6d1_TPR:
                    imaintestID = 11;
                    iSubtestID = 1;
                    break;

                case ComplianceSubtestEnum.ID_7a1_TPR:
                    imaintestID = 12;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_8a1_TPR:
                    imaintestID = 13;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_8a2_TPR:
                    imaintestID = 13;
                    iSubtestID = 2;
                    break;
                case ComplianceSubtestEnum.ID_8a3_TPR:
                    imaintestID = 13;
                    iSubtestID = 3;
                    break;
                case ComplianceSubtestEnum.ID_8a4_TPR:
                    imaintestID = 13;
                    iSubtestID = 4;
                    break;
                case ComplianceSubtestEnum.ID_8a5_TPR:
                    imaintestID = 13;
                    iSubtestID = 5;
                    break;
                case ComplianceSubtestEnum.ID_8b1_TPR:
                    imaintestID = 14;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_8b2_TPR:
                    imaintestID = 14;
                    iSubtestID = 2;
                    break;
                case ComplianceSubtestEnum.ID_9a1_TPR:
                    imaintestID = 15;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_15a1_TPR:
                    imaintestID = 21;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_15a2_TPR:
                    imaintestID = 21;
                    iSubtestID = 2;
                    break;
                case ComplianceSubtestEnum.ID_15a3_TPR:
                    imaintestID = 21;
                    iSubtestID = 3;
                    break;
                case ComplianceSubtestEnum.ID_15b1_TPR:
                    imaintestID = 22;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_15b2_TPR:
                    imaintestID = 22;
                    iSubtestID = 2;
                    break;
                case ComplianceSubtestEnum.ID_15b3_TPR:
                    imaintestID = 22;
                    iSubtestID = 3;
                    break;
                case ComplianceSubtestEnum.ID_16a1_TPR:
                    imaintestID = 23;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_18a1_TPR:
                    imaintestID = 24;
                    iSubtestID = 1;
                    coil = CoilType.PtuLoadTPRtest32mm;
                    break;
                case ComplianceSubtestEnum.ID_18a2_TPR:
                    imaintestID = 24;
                    iSubtestID = 2;
                    coil = CoilType.PtuLoadTPRtest32mm;
                    break;
                case ComplianceSubtestEnum.ID_18a3_TPR:
                    imaintestID = 24;
                    iSubtestID = 3;
                    coil = CoilType.PtuLoadTPRtest32mm;
                    break;
                case ComplianceSubtestEnum.ID_19a1_TPR:
                    imaintestID = 25;
                    iSubtestID = 1;
                    break;
              
                case ComplianceSubtestEnum.ID_21a1_TPR:
                    imaintestID = 27;
                    iSubtestID = 1;
                    coil = CoilType.A6;
                    break;
                case ComplianceSubtestEnum.ID_21a2_TPR:
                    imaintestID = 27;
                    iSubtestID = 2;
                    coil = CoilType.PtuLoadTPRtest32mm;
                    break;
                case ComplianceSubtestEnum.ID_21a3_TPR:
                    imaintestID = 27;
                    iSubtestID = 3;
                    coil = CoilType.PtuLoadTPRtest40mm;
                    break;
                case ComplianceSubtestEnum.ID_21a4_TPR:
                    imaintestID = 27;
                    iSubtestID = 4;
                    coil = CoilType.A11;
                    break;
                case ComplianceSubtestEnum.ID_21a5_TPR:
                    imaintestID = 27;
                    iSubtestID = 5;
                    coil = CoilType.A1;
                    break;
                // The load-test variant shares main test 27 with ID_21a5_TPR but takes subtest 6
                // and its own coil.
                case ComplianceSubtestEnum.ID_21a5_TPR_LoadTest:
                    imaintestID = 27;
                    iSubtestID = 6;
                    coil = CoilType.PtuLoadTPRtest32mmDC;
                    break;
                case ComplianceSubtestEnum.ID_22a1_TPR:
                    imaintestID = 28;
                    iSubtestID = 1;
                    coil = CoilType.NoDef;
                    break;

                // All twelve 25a and 25b subtests collapse to main test 29, subtest 1 and the
                // SmartPhone coil, so the outputs alone cannot tell them apart.
                case ComplianceSubtestEnum.ID_25a1_TPR:
                case ComplianceSubtestEnum.ID_25a2_TPR:
                case ComplianceSubtestEnum.ID_25a3_TPR:
                case ComplianceSubtestEnum.ID_25a4_TPR:
                case ComplianceSubtestEnum.ID_25a5_TPR:
                case ComplianceSubtestEnum.ID_25a6_TPR:
                case ComplianceSubtestEnum.ID_25a7_TPR:
                case ComplianceSubtestEnum.ID_25a8_TPR:
                case ComplianceSubtestEnum.ID_25a9_TPR:
                case ComplianceSubtestEnum.ID_25b1_TPR:
                case ComplianceSubtestEnum.ID_25b2_TPR:
                case ComplianceSubtestEnum.ID_25b3_TPR:
                    imaintestID = 29;
                    iSubtestID = 1;
                    coil = CoilType.SmartPhone;
                    break;

                // The 1a2 to 1a4, 4a1, 10a1 and 23a1 subtests each get a separate main test number
                // from 34 to 39, all with subtest 1.
                case ComplianceSubtestEnum.ID_1a2_TPR:
                    imaintestID = 34;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_1a3_TPR:
                    imaintestID = 35;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_1a4_TPR:
                    imaintestID = 36;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_4a1_TPR:
                    imaintestID = 37;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_10a1_TPR:
                    imaintestID = 38;
                    iSubtestID = 1;
                    break;
                case ComplianceSubtestEnum.ID_23a1_TPR:
                    imaintestID = 39;
                    iSubtestID = 1;
                    break;
                // Any other subtest yields -1 for both IDs, with coil left at A6.
                default:
                    imaintestID = -1;
                    iSubtestID = -1;
                    break;
            }
        }

        /// <summary>
        /// Returns one proprietary message type that the device did not list as supported, chosen
        /// at random from the thirteen names in allProps.
        /// </summary>
        public MsgType getUnsupportedPropPacket(List<string> supportedProps)
        {
            MsgType unsupportedProp = default(MsgType);
            // A new Random is created on each call, so these draws do not follow the shared seeded
            // generator used by other pickers in this class.
            Random rnd = new Random();
            List<string> allProps = new List<string>() { "Proprietary_0x18", "Proprietary_0x19", "Proprietary_0x28", "Proprietary_0x29", "Proprietary_0x38", "Proprietary_0x48", "Proprietary_0x58", "Proprietary_0x68", "Proprietary_0x78", "Proprietary_0x84", "Proprietary_0xA4", "Proprietary_0xC4", "Proprietary_0xE2" };
            // With nothing supported, any of the thirteen names is acceptable, so one is parsed
            // straight into MsgType; Enum.Parse throws if a name is not a member.
            if (supportedProps.Count == 0)
            {
                unsupportedProp = (MsgType)Enum.Parse(typeof(MsgType), allProps[rnd.Next(allProps.Count)]);
            }
            else if (supportedProps.Count == allProps.Count)
            {
                // When the count equals the table size, Proprietary_0x68 is returned without a
                // draw; only the counts are compared, not the entries.
                unsupportedProp = MsgType.Proprietary_0x68;
            }
            else if (supportedProps.Count > 0)
            {
                // Entries are expected as two space-separated words, e.g. "Prop 0x18" becomes
                // "Proprietary_0x18" so it can be compared with MsgType names. The caller's list
                // is rewritten in place, and an entry without a space throws
                // IndexOutOfRangeException.
                for (int i = 0; i < supportedProps.Count; i++)
                {
                    string[] temp = supportedProps[i].Split(' ');
                    supportedProps[i] = temp[0] + "rietary_" + temp[1];
                }
                // Redraws until the name is not among the rewritten entries; ToString on the enum
                // gives the member name, which has the same form as the rewritten strings.
                while (true)
                {
                    unsupportedProp = (MsgType)Enum.Parse(typeof(MsgType), allProps[rnd.Next(allProps.Count)]);
                    if (!supportedProps.Contains(unsupportedProp.ToString())) break;
                }
            }
            return unsupportedProp;
        }

        /// <summary>
        /// Same selection as getUnsupportedPropPacket, but returns the choice as a one-element list
        /// holding the enum value cast to byte.
        /// </summary>
        public List<byte> getUnsupportedPropPacketList(List<string> supportedProps)
        {
            List<byte> packetBytes = new List<byte>();
            Random rnd = new Random();
            MsgType unsupportedProp = default(MsgType);
            List<string> allProps = new List<string>() { "Proprietary_0x18", "Proprietary_0x19", "Proprietary_0x28", "Proprietary_0x29", "Proprietary_0x38", "Proprietary_0x48", "Proprietary_0x58", "Proprietary_0x68", "Proprietary_0x78", "Proprietary_0x84", "Proprietary_0xA4", "Proprietary_0xC4", "Proprietary_0xE2" };
            if (supportedProps.Count == 0)
            {
                packetBytes.Add((byte)(MsgType)Enum.Parse(typeof(MsgType), allProps[rnd.Next(allProps.Count)]));
            }
            else if (supportedProps.Count == allProps.Count)
            {
                // 104 is 0x68, the fixed choice when the counts match, the same hex as in the
                // Proprietary_0x68 name that getUnsupportedPropPacket returns in this case.
                packetBytes.Add(104);
            }
            else if (supportedProps.Count > 0)
            {
                for (int i = 0; i < supportedProps.Count; i++)
                {
                    string[] temp = supportedProps[i].Split(' ');
                    supportedProps[i] = temp[0] + "rietary_" + temp[1];
                }
                // Entries were rewritten in place above, so the Contains check compares full
                // member names; a byte is added only once a draw misses them all.
                while (true)
                {
                    unsupportedProp = (MsgType)Enum.Parse(typeof(MsgType), allProps[rnd.Next(allProps.Count)]);
                    if (!supportedProps.Contains(unsupportedProp.ToString()))
                    {
                        packetBytes.Add((byte)unsupportedProp);
                        break;
                    }
                }
            }
            return packetBytes;
        }

        /// <summary>
        /// Maps UI property names through CommonHelper.UiPropToMsgTypeMap, takes the map values not
        /// covered by them, and returns one of those at random as a single byte.
        /// </summary>
        public List<byte> getUnsupportedPropPacketLists(List<string> supportedPropsFromUi)
        {
            try
            {
                // A null list yields an empty packet rather than treating every property as
                // unsupported.
                if (supportedPropsFromUi == null)
                    return new List<byte> { };

                // UI names missing from the map are dropped by the Where filter, so no
                // KeyNotFoundException can arise in the Select.
                var supportedMessages = supportedPropsFromUi
                    .Where(uiProp => CommonHelper.UiPropToMsgTypeMap.ContainsKey(uiProp))
                    .Select(uiProp => CommonHelper.UiPropToMsgTypeMap[uiProp])
                    .ToList();

                // Except also removes duplicates, so a message type mapped from several UI names
                // counts once in the draw.
                var unsupportedProMsg = CommonHelper.UiPropToMsgTypeMap.Values
                    .Except(supportedMessages)
                    .ToList();

                var packetBytes = new List<byte>();
                // When everything is supported, an empty list tells the caller there is nothing to
                // send.
                if (unsupportedProMsg.Count == 0)
                {
                    return new List<byte> { };
                }

                // Uses the shared seeded generator, so the same seed and call order repeat the
                // choice.
                var unsupportedProp = unsupportedProMsg[FWAppObj.FWHost.randomWithSeed.Next(unsupportedProMsg.Count)];
                packetBytes.Add((byte)unsupportedProp);

                return packetBytes;
            }
            catch (Exception exe)
            {
                // Any exception is logged with the method name and the caller gets an empty list.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + exe.Message);
                return new List<byte> { };
            }
        }

        /// <summary>
        /// Builds icount SRQ property bytes from 240 to 255 (0xF0 to 0xFF), preferring values not
        /// in supportedSRQProps, whose entries are parsed as hex.
        /// </summary>
        public List<byte> getUnsupportedSRQPropPacketList(List<string> supportedSRQProps, int icount)
        {
            List<byte> packetBytes = new List<byte>();
            List<int> allSRQProps = new List<int> { 240, 241, 242, 243, 244, 245, 246, 247, 248, 249, 250, 251, 252, 253, 254, 255 };
            Random rnd = new Random();
            List<int> _supportedSRQProps= new List<int>();
            // Convert.ToByte with base 16 accepts an optional 0x prefix, e.g. "0xF3" becomes 243;
            // a non-hex or over-0xFF entry throws.
            for (int j = 0; j < supportedSRQProps.Count; j++)
                _supportedSRQProps.Add(Convert.ToByte(supportedSRQProps[j], 16));

            // Each pass adds one byte; which branch runs depends only on how many entries were
            // supplied, not on their values.
            for (int i = 0; i < icount; i++)
            {
                if (supportedSRQProps.Count == 0)
                {
                    // With no supported entries, any value in the range is taken, and repeats
                    // across passes are allowed.
                    packetBytes.Add((byte)allSRQProps[rnd.Next(allSRQProps.Count)]);
                }
                else if (supportedSRQProps.Count == allSRQProps.Count)
                {
                    // With sixteen entries, the supported values are not consulted; only repeats
                    // within the packet are avoided.
                    while (true)
                    {
                        int tempSRQProp = allSRQProps[rnd.Next(allSRQProps.Count)];
                        if (!packetBytes.Contains((byte)tempSRQProp))
                        {
                            packetBytes.Add((byte)tempSRQProp);
                            break;
                        }
                    }
                }
                else if (supportedSRQProps.Count > 0)
                {
                    // x counts the draws for the current byte; the twentieth draw ends the whole
                    // method.
                    int x=0;
                    while (true)
                    {
                        x++;
                        int unsupportedSRQProp = allSRQProps[rnd.Next(allSRQProps.Count)];
                        // On the twentieth attempt, the bytes collected so far are discarded and
                        // icount fresh random values from the full range are returned, with
                        // repeats and supported values allowed.
                        if (x == 20)
                        {
                            packetBytes = new List<byte>();
                            for(int j = 0; j < icount; j++)
                            {
                                unsupportedSRQProp = allSRQProps[rnd.Next(allSRQProps.Count)];
                                packetBytes.Add((byte)unsupportedSRQProp);
                            }
                            return packetBytes;
                        }
                        // A draw is kept only if it is neither supported nor already in the
                        // packet.
                        if (!_supportedSRQProps.Contains(unsupportedSRQProp) && !packetBytes.Contains((byte)unsupportedSRQProp))
                        {
                            packetBytes.Add((byte)unsupportedSRQProp);
                            break;
                        }
                    }
                }
            }
            return packetBytes;
        }


        /// <summary>
        /// Returns up to icount distinct SRQ bytes from 0xF0 to 0xFF that are absent from
        /// supportedSRQProps, drawn without replacement through the shared seeded generator.
        /// </summary>
        public List<byte> getUnsupportedSRQPropPacketLists(List<string> supportedSRQProps, int icount)
        {
            try
            {
                if (supportedSRQProps == null)
                    return new List<byte>();

                var allSRQProps = new List<byte> { 240, 241, 242, 243, 244, 245, 246, 247, 248, 249, 250, 251, 252, 253, 254, 255 };

                var supportedProps = new List<byte>();
                // The "0x" prefix is removed before a hex TryParse; entries that fail, such as
                // "0x1FF" or "xyz", are skipped instead of throwing.
                foreach (var prop in supportedSRQProps)
                {
                    if (byte.TryParse(
                        prop.Replace("0x", ""),
                        NumberStyles.HexNumber,
                        null,
                        out byte parsedProp))
                    {
                        supportedProps.Add(parsedProp);
                    }
                }

                // For example, supported "0xF0" and "0xF1" leave 14 candidates, and icount 3 then
                // gives three different bytes from those 14.
                var unsupportedProps = allSRQProps.Except(supportedProps).ToList();
                var packetBytes = new List<byte>();

                if (unsupportedProps.Count == 0)
                {
                    return packetBytes;
                }

                // Each picked value is removed from the pool, so the result holds min(icount, pool
                // size) distinct bytes; an icount of zero or less returns an empty list.
                for (int i = 0; i < icount && unsupportedProps.Count > 0; i++)
                {
                    int idx = FWAppObj.FWHost.randomWithSeed.Next(unsupportedProps.Count);
                    byte unsupportedSRQProp = unsupportedProps[idx];
                    packetBytes.Add(unsupportedSRQProp);
                    unsupportedProps.RemoveAt(idx);
                }

                return packetBytes;
            }
            catch (Exception exe)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ": " + exe.Message);
                return new List<byte>();
            }
        }



        /// <summary>
        /// Picks one entry from the class's allADCProps list that is absent from supportedADCProps
        /// and returns it as a byte; 0 stands for none found, null input or an error.
        /// </summary>
        public byte getUnsupportedADCPropPacketList(List<string> supportedADCProps)
        {
            try
            {
                if (supportedADCProps == null)
                    return 0;

                // Except compares strings exactly and case-sensitively, so supported entries must
                // be spelled as in allADCProps to exclude them.
                var unsupportedADCProps = allADCProps.Except(supportedADCProps).ToList();
                if (unsupportedADCProps.Count == 0)
                {
                    return 0;
                }

                var unsupportedADCProp = unsupportedADCProps[FWAppObj.FWHost.randomWithSeed.Next(unsupportedADCProps.Count)];
                // Substring(2) drops the first two characters before the hex parse; for "0x1A"
                // this gives 0x1A, i.e. 26.
                return Convert.ToByte(unsupportedADCProp.Substring(2), 16);
            }
            catch (Exception exe)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ": " + exe.Message);
                return 0;
            }
        }


        /// <summary>
        /// Unlike the single-byte picker, this returns every ADC byte from 0x10 to 0x1F not listed
        /// as supported, in table order and without randomness.
        /// </summary>
        public List<byte> getUnsupportedADCPropPacketLists(List<string> supportedADCProps)
        {
            List<byte> packetBytes = new List<byte>();
            List<string> allADCProps = new List<string>() { "0x10", "0x11", "0x12", "0x13", "0x14", "0x15", "0x16", "0x17", "0x18", "0x19", "0x1A", "0x1B", "0x1C", "0x1D", "0x1E", "0x1F" };
            // With no supported entries, all sixteen bytes are returned; with exactly sixteen
            // entries, the next branch leaves the packet empty whatever they contain.
            if (supportedADCProps.Count == 0)
            {
                foreach (string element in allADCProps)
                {
                    string[] temp = element.Split('x');
                    packetBytes.Add(Convert.ToByte(temp[1], 16));
                }
            }
            else if (supportedADCProps.Count == allADCProps.Count)
            {
            }
            else if (supportedADCProps.Count > 0)
            {
                // Only entries spelled exactly as in the table are removed, so "0x1a" removes
                // nothing.
                foreach (var supportedProp in supportedADCProps)
                    if (allADCProps.Contains(supportedProp))
                        allADCProps.Remove(supportedProp);
                foreach (var element in allADCProps)
                {
                    // Splitting on 'x' keeps the hex digits after the prefix, e.g. "0x1C" gives
                    // "1C", i.e. 28.
                    string[] temp = element.Split('x');
                    packetBytes.Add(Convert.ToByte(temp[1], 16));
                }
            }
            return packetBytes;
        }
        /// <summary>
        /// Builds a proprietary packet: the header byte for the type, followed by packetLength
        /// payload bytes counting up from 0.
        /// </summary>
        public List<byte> getUnsupportedByteList(MsgType msgtype)
        {
            List<byte> packetBytes = new List<byte>();
            int packetLength = 0;

            switch (msgtype)
            {
                case MsgType.Proprietary_0x18:
                    packetLength = 1;
                    packetBytes.Add(0x18);
                    break;
                case MsgType.Proprietary_0x19:
                    packetLength = 1;
                    packetBytes.Add(0x19);
                    break;
                case MsgType.Proprietary_0x28:
                    packetLength = 2;
                    packetBytes.Add(0x28);
                    break;
                case MsgType.Proprietary_0x29:
                    packetLength = 2;
                    packetBytes.Add(0x29);
                    break;
                case MsgType.Proprietary_0x38:
                    packetLength = 3;
                    packetBytes.Add(0x38);
                    break;
                case MsgType.Proprietary_0x48:
                    packetLength = 4;
                    packetBytes.Add(0x48);
                    break;
                case MsgType.Proprietary_0x58:
                    packetLength = 5;
                    packetBytes.Add(0x58);
                    break;
                case MsgType.Proprietary_0x68:
                    packetLength = 6;
                    packetBytes.Add(0x68);
                    break;
                case MsgType.Proprietary_0x78:
                    packetLength = 7;
                    packetBytes.Add(0x78);
                    break;
                case MsgType.Proprietary_0x84:
                    packetLength = 8;
                    packetBytes.Add(0x84);
                    break;
                case MsgType.Proprietary_0xA4:
                    packetLength = 12;
                    packetBytes.Add(0xA4);
                    break;
                case MsgType.Proprietary_0xC4:
                    packetLength = 16;
                    packetBytes.Add(0xC4);
                    break;
                case MsgType.Proprietary_0xE2:
                    packetLength = 20;
                    packetBytes.Add(0xE2);
                    break;
                default:
                    // Unknown types still get the 0x18 header but no payload, because packetLength
                    // stays 0.
                    packetBytes.Add(0x18);
                    break;
            }

            // For example, Proprietary_0x38 gives 0x38, 0x00, 0x01, 0x02, four bytes in total.
            for (int i = 0; i < packetLength; i++)
                packetBytes.Add((byte)i);

            return packetBytes;

        }

        /// <summary>
        /// Maps a Transmitter_* message type to its initial property byte, e.g. Transmitter_0x38 to
        /// 0x3F; any other type gives 0x00.
        /// </summary>
        public byte getTransmitterPropByte(MsgType msgType)
        {
            try
            {
                byte prop_initial_byte = 0x1E;
                switch (msgType)
                {
                    case MsgType.Transmitter_0x18:
                        prop_initial_byte = 0x1E;
                        break;
                    case MsgType.Transmitter_0x19:
                        prop_initial_byte = 0x1F;
                        break;
                    case MsgType.Transmitter_0x28:
                        prop_initial_byte = 0x2E;
                        break;
                    case MsgType.Transmitter_0x29:
                        prop_initial_byte = 0x2F;
                        break;
                    case MsgType.Transmitter_0x38:
                        prop_initial_byte = 0x3F;
                        break;
                    case MsgType.Transmitter_0x48:
                        prop_initial_byte = 0x4F;
                        break;
                    case MsgType.Transmitter_0x58:
                        prop_initial_byte = 0x5F;
                        break;
                    case MsgType.Transmitter_0x68:
                        prop_initial_byte = 0x6F;
                        break;
                    case MsgType.Transmitter_0x78:
                        prop_initial_byte = 0x7F;
                        break;
                    default:
                        prop_initial_byte = 0x00;
                        break;
                }
                return prop_initial_byte;
            }
            catch (Exception exe)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + exe.ToString());
                return 0x00;
            }
        }

        /// <summary>
        /// Picks a GRQ property name from CommonHelper.CompleteGRQPropMap that the UI did not
        /// report, and returns the first tuple item stored for it.
        /// </summary>
        public byte getUnsupportedPTxPropPackets(List<string> supportedPropsFromUi)
        {
            try
            {
                // Enumerable.Except throws ArgumentNullException for a null list; the catch turns
                // that into a logged error and a 0 result.
                var unsupportedProps = CommonHelper.CompleteGRQPropMap.Keys
                 .Except(supportedPropsFromUi)
                 .ToList();

                // 0 is returned both when everything is supported and after an exception, so the
                // caller cannot tell these apart from the value.
                if (unsupportedProps.Count == 0)
                {
                    return 0;
                }
                var unsupportedProp = unsupportedProps[FWAppObj.FWHost.randomWithSeed.Next(unsupportedProps.Count)];
                return CommonHelper.CompleteGRQPropMap[unsupportedProp].Item1;
            }
                
            catch (Exception exe)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + exe.ToString());
                return 0x00;
            }
        }

        /// <summary>
        /// Draws a value in [minValue, maxValue) with the shared seeded generator and truncates it
        /// toward zero; e.g. 10, 20 and a draw of 0.57 give 15.7, returned as 15.0.
        /// </summary>
        public double GetRandomRepingVal(double minValue, double maxValue)
        {
            double nextRandom = FWAppObj.FWHost.randomWithSeed.NextDouble();
            double randomIllegalpacketDuration_ms = (int)(minValue + nextRandom * (maxValue - minValue));
            return randomIllegalpacketDuration_ms;

        }

        /// <summary>
        /// Judges how the transmitter stopped after an illegal packet, using the gap between the
        /// first two frames that GetAttachDetach returns after firmware selection.
        /// </summary>
        public bool ValidateIllegalPacketsTermination(QITestResult qITest,QIvalidationhelper qIMsg, double IllegalpacketDuration_ms)
        {
            bool stop = false;
            int startIndex = 0;
            // Find FW Selection of both Host and BSUT
            for (int i = 0; i < qIMsg.FWassersionMsgs.Count; i++)
            {
                // The first message that either selects the firmware revision or reports selection
                // complete sets the start; if none does, the search starts at index 0.
                if (qIMsg.FWassersionMsgs[i].testAction == TestAction.SelectFWRev || qIMsg.FWassersionMsgs[i].testStatus == TestStatus.FW_Selection_Complete)
                {
                    startIndex = qIMsg.FWassersionMsgs[i].GlobalPktIndex;
                    break;
                }
            }
            List<QIMsg> ListFrames = GetAttachDetach(qIMsg.qIMsgs, startIndex);
            // At least two frames are needed to measure a gap; fewer means the exchange ended
            // before anything could be timed.
            if (ListFrames.Count > 1)
            {
                CommonHelper.Map_TestResult_Index_Timing(qITest, ListFrames[0].GlobalPktIndex, ListFrames[0].dStartTime, ListFrames[0].dStopTime);
                // The gap runs from the end of the first frame to the start of the second, in
                // seconds, and is then scaled to milliseconds.
                double reactionTimeValue_0x33 = ListFrames[1].dStartTime - ListFrames[0].dStopTime;
                reactionTimeValue_0x33 *= 1000;
                // Gaps of 44 ms or less go to the else branch and are reported as the tester
                // failing to send the expected message.
                if (reactionTimeValue_0x33 > 44)
                {
                    // For example, a 20 ms illegal packet gives a limit of 34.5 + 20 + 28 = 82.5
                    // ms; a 60 ms gap takes the first description and a 90 ms gap the second.
                    double reactionTime_Upper_Limit = 34.5 + IllegalpacketDuration_ms + 28;
                    if (reactionTimeValue_0x33 < reactionTime_Upper_Limit)
                    {
                        // Every outcome records BSUTStopped; only the description tells the cases
                        // apart.
                        qITest.UpdateTestResult(TestResult.BSUTStopped);
                        qITest.UpdateTestDesc("Power transmitter removed the power signal without waiting to receive the remanining of the data packet");
                    }
                    else
                    {

                        qITest.UpdateTestResult(TestResult.BSUTStopped);
                        qITest.UpdateTestDesc("Power Transmitter Failed to Terminate Power with <=28mS at " + StaticHelpers.FormatTime(ListFrames[1].dStartTime, Units.MILLI));

                    }

                }else
                {
                    qITest.UpdateTestResult(TestResult.BSUTStopped);
                    qITest.UpdateTestDesc("Tester unable to send Expected Message.");//Undefined State
                }
            }
            else
            {
                qITest.UpdateTestResult(TestResult.BSUTStopped);
                qITest.UpdateTestDesc("Tester unable to send QI Messages, BSUT might detach before sending Header");//Undefined State
            }
            return stop;
        }

        /// <summary>
        /// Looks for START, Identification, END runs in the captured messages and records LateStop
        /// when one of them lasts longer than the allowed time.
        /// </summary>
        public bool ValidateIllegalPacketsTermination_ID(QITestResult qITest, QIvalidationhelper qIMsg, double IllegalpacketDuration_ms)
        {
            bool stop = false;
            int startIndex = 0;
            List<MsgType> expectedOrder = new List<MsgType> { MsgType.START, MsgType.Identification, MsgType.END };
            List<MsgType> foundSequence = new List<MsgType>();
            List<List<QIMsg>> sequences = new List<List<QIMsg>>();
            // Sequences come from GetListOfQImsgSequencefromList for the expectedOrder pattern; a
            // run is timed only when it holds more than two messages.
            sequences = GetListOfQImsgSequencefromList(qIMsg.qIMsgs, expectedOrder);
            foreach (var seq in sequences)
            {
                if (seq.Count > 2)
                {
                    CommonHelper.Map_TestResult_Index_Timing(qITest, seq.Last().GlobalPktIndex, seq.Last().dStartTime, seq.Last().dStopTime);
                    // Measured from the start of the first message to the end of the last, in
                    // milliseconds.
                    double reactionTimeValue_0x33 = seq.Last().dStopTime - seq.First().dStartTime;
                    reactionTimeValue_0x33 *= 1000;
                    // The limit is 53.5 ms plus the length GetMsgLengthfromEnum returns for
                    // Identification, since 34.5 + 9.5 + 5.5 + 4 = 53.5.
                    double reactionTime_Upper_Limit = 34.5 + (EnumHelper.GetMsgLengthfromEnum(MsgType.Identification)) + 9.5 + 5.5 + 4;
                    if (reactionTimeValue_0x33 > reactionTime_Upper_Limit)
                    {
                        qITest.UpdateTestResult(TestResult.LateStop);
                        qITest.UpdateTestDesc("Power transmitter terminates the power signal before the TPR complete sending the illegal packet.");
                        qITest.UpdateTestDesc("Measured Value: " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.ReactionTime, true) + " = 0.0 ms");
                        // The first over-limit run decides the result; later runs are not checked.
                        break;

                    }
                }
            }
            // && binds tighter than ||, so the result is overwritten with BSUTStopped unless it is
            // LateStop and sequences is not an empty list; an incoming LateStop with no sequences
            // is also replaced.
            if (sequences != null && sequences.Count == 0 || (sequences?.Count > 0 && qITest.TestResult == TestResult.ExpectedTimeout) || qITest.TestResult != TestResult.LateStop)
            {
                // TestResult is assigned directly here rather than through UpdateTestResult.
                qITest.TestResult = TestResult.BSUTStopped;
                qITest.UpdateTestDesc("BSUT removed power signal abruptly");
            }
            return stop;
        }

        /// <summary>
        /// Power-transfer form of ValidateIllegalPacketsTermination: the frames are given, the last
        /// packet before power ended (lastPkt) and the first packet after the transmitter pinged
        /// again (nextPkt), and the gap between them is judged by the same limits.
        /// </summary>
        public bool ValidateIllegalPacketsTermination_PT(QITestResult qITest, QIMsg lastPkt, QIMsg nextPkt, double IllegalpacketDuration_ms)
        {
            // With either packet missing, no gap can be measured; this reports the same text as
            // the frame-count check in ValidateIllegalPacketsTermination.
            if (lastPkt == null || nextPkt == null)
            {
                qITest.UpdateTestResult(TestResult.BSUTStopped);
                qITest.UpdateTestDesc("Tester unable to send QI Messages, BSUT might detach before sending Header");
                return false;
            }
            CommonHelper.Map_TestResult_Index_Timing(qITest, lastPkt.GlobalPktIndex, lastPkt.dStartTime, lastPkt.dStopTime);
            // Seconds are converted to milliseconds; e.g. a stop at 1.000 s and a next start at
            // 1.090 s give 90 ms.
            double reactionTimeValue = (nextPkt.dStartTime - lastPkt.dStopTime) * 1000;
            // The result is BSUTStopped on every path past the null check; the thresholds below
            // only choose the description.
            qITest.UpdateTestResult(TestResult.BSUTStopped);
            // Same bands as ValidateIllegalPacketsTermination: up to 44 ms, below 62.5 ms plus the
            // packet duration, or at or above that.
            if (reactionTimeValue <= 44)
                qITest.UpdateTestDesc("Tester unable to send Expected Message.");
            else if (reactionTimeValue < 34.5 + IllegalpacketDuration_ms + 28)
                qITest.UpdateTestDesc("Power transmitter removed the power signal without waiting to receive the remanining of the data packet");
            else
                qITest.UpdateTestDesc("Power Transmitter Failed to Terminate Power with <=28mS at " + StaticHelpers.FormatTime(nextPkt.dStartTime, Units.MILLI));
            return false;
        }
    }
}
