/*
 * Runs the negotiation-phase Wireless Power ID test on the tester and then turns the captured
 * packet log into subtest results. ExecuteTestcase runs only when the project ESDF says the PRx
 * supports Wireless Power ID. Otherwise it records a single NA subtest. When the test is selected,
 * it starts the tester section, waits for messages and stores the log in qIvalidationhelpers,
 * which ValidateTest reads later, so Execute must run before Validate. ValidateSubtest limits the
 * log to the negotiation phase up to the first SRQ whose request type decodes to 0. It then checks
 * the CAP reply's WPID bit, the ACK for each WPID data packet and each packet's checksum.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    /// <summary>
    /// 8.3.17 TEST_PRx_CPx_NEG_S07_WID_003
    /// </summary>
    public class TD_8_3_17_TEST_PRX_CPX_NEG_S07_WID_003 : iTestCase
    {
        #region Reference Links
        // Details in official QI QHD v1.24 - 8.3.17 TEST_PRX_CPX_NEG_S07_WID_003
        #endregion

        #region Parameters for Test case

        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing store for testCase. ValidateTest and ValidateSubtest write their results into
        /// its TestResultObject.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Filled by ExecuteTestcase with one entry per captured run. ValidateTest reads only index
        /// 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Test Case Details
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }
        /// <summary>
        /// Communication Class
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }

            set
            {
                this._qivalidation = value;
            }
        }
        #endregion

        #region Test Case Constructor

        public TD_8_3_17_TEST_PRX_CPX_NEG_S07_WID_003()
        {
            // Takes the tester communication object from GetTesterCommCfgObject(false) rather than
            // building a new connection here.
            this.ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
           this._qivalidation = new List<QIvalidationhelper>();
            // Sets a flag on the static ModuleHelperTPT.testSpecificPhaseCheck object, so it
            // affects every reader of that object, not just this instance.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }

        #endregion
        #region Execute and Validate

        public bool ExecuteTestcase()
        {
            bool retstatus = false;
            // Both conditions must hold: the ESDF lookup must succeed and the value must be true.
            // A missing entry takes the NA path, the same as an explicit false.
            if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PRxSupportsWirelessPowerID, out var model) && model)
            {
                #region Start Service and Execute Test case
                // The service is started whether or not the test is selected. Stop_Service below
                // pairs with this call on every path through the if.
                ObjComm.Start_Service(testCase.TestId, null);
                #region Testcase specific section - Start Services - Execute Test and Capture Logs
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Starts the negotiation-phase section on the tester with the spec coil. The
                    // numeric arguments are passed as given.
                    ObjComm.startTestCase_V201(SectionID_V201.Section_8_3_Negotiation_Phase, 15,1, CoilType.Spec);

                    // Blocks until valid messages arrive or the five-minute timing parameter
                    // expires. AddStatusMsgs supplies an empty status message list.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // Captures the messages gathered so far as the log that ValidateSubtest will
                    // grade.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CoilSelectionPropertySetAdapt_1_1, testCase.TestResultObject.TestCoilType));
                }
                #endregion
                #endregion

                #region Stop Service
                ObjComm.Stop_Service(testCase.TestId, null);
                #endregion
            }
            else
            {
                //Create specific Subtest to notify the user on the error
                var subtests_result = new QITestResult("Testcase is applicable to PRx, which supports Wireless Power ID functionality", 1);                
                subtests_result.UpdateTestResult(TestResult.NA);
                // The NA subtest is added to the test's own result object, so the report shows why
                // nothing ran.
                this.testCase.TestResultObject.AddTest(subtests_result, true);

            }
            // retstatus is not changed above, so this returns false on both paths. The outcome is
            // carried in TestResultObject.
            return retstatus;
        }
        public bool ValidateTest()
        {
            var retstatus = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first captured log is graded, even if several were added.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the result already held after the subtests were added, so the
                    // aggregated status is committed through UpdateTestResult.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);                    
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotSelected);
                    // An empty list means ExecuteTestcase never captured a log, for example
                    // because the test was unselected or the ESDF gate failed.
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged with the method name and swallowed. Any subtests added
                // before the throw stay in the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }
            return retstatus;
        }



        #endregion Execute and Validate

        #region Status Message
        /// <summary>
        /// Returns a status message with no elements, so waitforvalidMsgs gets no extra status
        /// conditions from this test.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            return new StatusMessage(elements);
        }


        #endregion Status Message

        #region Validation 


        /// <summary>
        /// Builds up to four subtests with indexes 0 to 3 and adds to testobj only those that the
        /// reached branches record. case3 and case4 share the same description text.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retStatus = false;
            var case1_result = new QiDataResultsModel.QITestResult("TD_8_3_17 : Verify WPID bit in CAP data packet", 0);
            var case2_result = new QiDataResultsModel.QITestResult("TD_8_3_17 : Verify WPID data packet in logged sequence", 1);
            var case3_result = new QiDataResultsModel.QITestResult("TD_8_3_17 : Respond with ACK for all WPID data packets", 2);
            var case4_result = new QiDataResultsModel.QITestResult("TD_8_3_17 : Respond with ACK for all WPID data packets", 3);

            try
            {
                //Get the Negotiation phase cycle
                var negInstance = (ObjComm.objhelper).GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase);
                // A null phase means no negotiation phase was found in the log, and the test is
                // marked NotSelected at the bottom.
                if (negInstance != null)
                {
                    //Get the negotiation phase first transmitted SRQ
                    var srq_en = negInstance.qIMsgs.Find(y => y.msgType == MsgType.SRQ_EpptSpecific
                        && y.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_EppSpecific_TypeOfRequest).DecodedVal == 0);

                    // Keeps every packet that starts at or before that SRQ, including the SRQ
                    // itself. For example, with the SRQ at 2.40 s, a packet at 2.41 s is dropped.
                    // If no such SRQ exists, the whole phase is used.
                    var negMessages = srq_en != null ? negInstance.qIMsgs.FindAll(x => x.dStartTime <= srq_en.dStartTime) : negInstance.qIMsgs;

                    //Get the negotiation phase GRQ/CAP data packet
                    if (negMessages.Count > 0)
                    {
                        // Takes the first GRQ in list order whose parameter decodes to 0x31.
                        var cap = negMessages.Find(y => y.msgType == MsgType.GRQCAPDataPckt
                        && y.iMsgElements.GetMsgElement(MsgDecodedEnum.GRQ_Parameter).DecodedVal == 0x31);
                        if (cap != null)
                        {
                            //Get the CAP data packet response
                            var capresponse = (ObjComm.objhelper).GetQImessageResponse(negMessages, cap, MsgDecodedEnum.RespMsg);
                            if (capresponse != null)
                            {
                                if (capresponse.msgType == MsgType.CapPckt)
                                {
                                    var wpid = capresponse.iMsgElements.GetMsgElement(MsgDecodedEnum.Cap_WirelessPowerIDPropertySupport);
                                    // Only a decoded value of exactly 1 passes. Any other value is
                                    // reported as NotSelected rather than FAIL.
                                    if (wpid.DecodedVal == 1)
                                    {
                                        case1_result.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        case1_result.UpdateTestResult(TestResult.NotSelected);
                                    }
                                    ObjComm.objhelper.UpdateTestResultswithMapping(case1_result, capresponse, "WPID bit set to 0x01 in CAP data packet");
                                    testobj.AddTest(case1_result, true);
                                }
                                else
                                {
                                    case1_result.UpdateTestResult(TestResult.NotSelected);
                                    // The GRQ got a reply of some other type. Its description
                                    // names that type via the enum's description text.
                                    ObjComm.objhelper.UpdateTestResultswithMapping(case1_result, capresponse, "TPT responded with " + EnumHelper.GetEnumDescription(capresponse.msgType, true) + " for GRQ/CAP data packet");
                                    testobj.AddTest(case1_result, true);
                                }
                            }
                            else
                            {
                                case1_result.UpdateTestResult(TestResult.NotSelected);
                                // With no reply, the result is mapped to the GRQ packet itself.
                                ObjComm.objhelper.UpdateTestResultswithMapping(case1_result, cap, "CAP data packet was not found");
                                testobj.AddTest(case1_result, true);
                            }
                        }
                        else
                        {
                            case1_result.UpdateTestResult(TestResult.NotSelected);
                            case1_result.UpdateTestDesc("TPT failed to log GRQ/CAP packet", -1);
                            // Safe to call First and Last here because negMessages.Count is above
                            // zero in this branch.
                            ObjComm.objhelper.UpdateTestResultswithMapping(case1_result, negMessages.First().GlobalPktIndex, negMessages.First().dStartTime, negMessages.Last().dStopTime);
                            testobj.AddTest(case1_result, true);
                        }

                        //Get all logged WPID data packets
                        var wireless_Packets_0 = negMessages.FindAll(y => y.msgType == MsgType.WirelessPowerIDData0);
                        var wireless_Packets_1 = negMessages.FindAll(y => y.msgType == MsgType.WirelessPowerIDData1);
                        // Data0 and Data1 packets are graded together. Either type alone is enough
                        // to run the checks.
                        if (wireless_Packets_0.Count > 0 || wireless_Packets_1.Count > 0)
                        {
                            // Concat places all Data0 packets before all Data1 packets. First and
                            // Last therefore mean list positions, not earliest and latest in time.
                            var wireless_Packets = wireless_Packets_0.Concat(wireless_Packets_1).ToList();
                            
                            #region Verify ACK response for all WPID data packets

                            // Maps case3 to the full WPID range first. A non-ACK reply at the
                            // mapping call inside the loop can then point it at the offending
                            // reply instead.
                            ObjComm.objhelper.UpdateTestResultswithMapping(case3_result, wireless_Packets.First().GlobalPktIndex, wireless_Packets.First().dStartTime, wireless_Packets.Last().dStopTime);

                            foreach (var item in wireless_Packets)
                            {
                                // Once case3 is NotSelected, ACK lookups stop for the remaining
                                // packets. The checksum check below still runs for each packet.
                                if (case3_result.TestResult != TestResult.NotSelected)
                                {
                                    var capresponse = (ObjComm.objhelper).GetQImessageResponse(negMessages, item, MsgDecodedEnum.RespMsg);
                                    if(capresponse != null)
                                    {
                                        if (capresponse.msgType == MsgType.AckMssg)
                                        {
                                            case3_result.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            case3_result.UpdateTestResult(TestResult.NotSelected);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(case3_result, capresponse, "TPT responded with " + EnumHelper.GetEnumDescription(capresponse.msgType, true) + " for WPID packet");
                                        }
                                    }
                                    else
                                    {
                                        case3_result.UpdateTestResult(TestResult.NotSelected);
                                        // A missing reply only updates the description with the
                                        // packet's start time. The mapping stays on the full WPID
                                        // range.
                                        case3_result.UpdateTestDesc("TPT didn't respond for WPID data packet at logged at " + StaticHelpers.FormatTime(item.dStartTime), -1);
                                    }                                     
                                }
                                var parameter = item.iMsgElements.GetMsgElement(MsgDecodedEnum.WirelessPowerIDData_Parameter);
                                var crc_check = item.iMsgElements.GetMsgElement(MsgDecodedEnum.WirelessPowerIDData_Checksum);
                                // Turns the decoded parameter into its minimal big-endian bytes,
                                // which form the checksum input.
                                var messagePacket = IntToHexArray((int)parameter.DecodedVal);
                                
                                // Recomputes the checksum over those bytes, with 0x1021 and 0x1D0F
                                // passed to ComputeChecksum as given.
                                var computedcrc = ObjComm.objhelper.ComputeChecksum(messagePacket, 0x1021, 0x1D0F);
                                // Each matching packet sets PASS again. The first mismatch sets
                                // FAIL and breaks the loop, which also ends the ACK checks for
                                // every later packet.
                                if(crc_check.DecodedVal == computedcrc)
                                {
                                    case4_result.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    case4_result.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(case4_result, item, "CRC in WPID data packet is not consistent with the WPID Segment");
                                    break;
                                }
                            }
                            if (case3_result.TestResult == TestResult.PASS)
                            {
                                // Remaps the passing result to the WPID range, ending at the last
                                // packet's start time rather than its stop time.
                                ModuleHelperTPT.Map_TestResult_Index_Timing(case3_result, wireless_Packets.First().GlobalPktIndex, wireless_Packets.First().dStartTime, wireless_Packets.Last().dStartTime);
                                case3_result.UpdateTestDesc("TPT responded with ACK response for all WPID data packets", -1);
                            }
                            testobj.AddTest(case3_result, true);
                            if (case4_result.TestResult == TestResult.PASS)
                            {
                                ModuleHelperTPT.Map_TestResult_Index_Timing(case4_result, wireless_Packets.First().GlobalPktIndex, wireless_Packets.First().dStartTime, wireless_Packets.Last().dStartTime);
                                case4_result.UpdateTestDesc("CRC in all logged WPID data packet is consistent with the WPID Segment", -1);
                            }
                            testobj.AddTest(case4_result, true);

                            #endregion
                        }
                        else
                        {
                            // case2 is recorded only when no WPID packets are found. When packets
                            // are present, it is never added.
                            case2_result.UpdateTestResult(TestResult.NotSelected);
                            case2_result.UpdateTestDesc("TPT failed to log WPID data packets", -1);
                            ObjComm.objhelper.UpdateTestResultswithMapping(case2_result, negMessages.First().GlobalPktIndex, negMessages.First().dStartTime, negMessages.Last().dStopTime);
                            testobj.AddTest(case2_result, true);
                        }
                    }
                    else
                    {
                        // No subtests are added here. The failure goes straight onto the parent
                        // result.
                        testobj.UpdateTestDesc("TPT failed to log data packets between the CFG and SRQ/en data packet", -1);
                        testobj.UpdateTestResult(TestResult.NotSelected);
                    }
                }
                else
                {
                    // Also written to the parent result. No subtests are added when the
                    // negotiation phase is missing.
                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun", -1);
                    testobj.UpdateTestResult(TestResult.NotSelected);
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }
            return retStatus;
        }
        #endregion

        #region local Functions
        /// <summary>
        /// Converts an int to bytes through its uppercase hex text, keeping only as many bytes as
        /// the digits need. For example, 0x1A2B3 gives "1A2B3", which is padded to "01A2B3" and
        /// yields {0x01, 0xA2, 0xB3}. Zero gives {0x00}, and a negative value gives all four
        /// two's-complement bytes.
        /// </summary>
        static byte[] IntToHexArray(int number)
        {
            // Convert the integer to a hexadecimal string
            string hex = number.ToString("X");

            // Ensure even length by adding a leading zero if needed
            if (hex.Length % 2 != 0)
            {
                // Padding makes sure each pair of characters is one whole byte, so an odd count
                // such as "F" becomes "0F".
                hex = "0" + hex;
            }

            // Create a byte array (two hex chars per byte)
            byte[] byteArray = new byte[hex.Length / 2];

            // Convert each two hex characters into a byte
            for (int i = 0; i < hex.Length; i += 2)
            {
                // Parses each two-character slice as base-16 and stores it at half the string
                // index, keeping the most significant byte first.
                byteArray[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }

            return byteArray;
        }
        #endregion

    }
}
