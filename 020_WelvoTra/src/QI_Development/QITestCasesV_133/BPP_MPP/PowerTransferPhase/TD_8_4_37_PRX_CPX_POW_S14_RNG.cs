/*
 * Runs one power-transfer compliance test against a receiver and grades the captured packet log.
 * The constructor sets static flags on ModuleHelperTPT and MPP_Helper. ExecuteTestcase starts the
 * tester service, sends the section 4.4 test 37 start command, waits for messages and stores one
 * QIvalidationhelper. ValidateTest then hands that capture to ValidateSubtest, which passes it on
 * to ResponseCheck. ResponseCheck builds up to four sub-results: at least 500 received data
 * packets, whether negotiation packets are present, the tester's reply to each negotiation, and
 * whether the packet that follows an answered negotiation is in the set ADTpackets accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    /// <summary>
    /// The caller must set testCase before calling ExecuteTestcase or ValidateTest, because both
    /// read testCase.TestId and testCase.TestResultObject without a null check.
    /// </summary>
    public class TD_8_4_37_PRX_CPX_POW_S14_RNG : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase fills this list with captures, and ValidateTest grades only its first
        /// entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }

            set
            {
                _qivalidation = value;
            }
        }

        public TD_8_4_37_PRX_CPX_POW_S14_RNG()
        {
            ObjComm = (QI_TesterCommCfg.GetTesterCommCfgObject());
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // These are static members, so the values set here outlive this instance, and they are
            // already in place when ExecuteTestcase runs.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;   
            MPP_Helper.isMultipleCondition = true;
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;

            // Start_Service and Stop_Service bracket the run even when the test is not selected;
            // an unselected test stores no capture, and ValidateTest then reports it as Error.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Send Start Test Command
                ObjComm.startTestCase_V201(SectionID_V201.SEC_4_4, 37, MPP_Helper.subTestId);

                //Wait Until Required No. of Messages are Captured
                ObjComm.waitforvalidMsgs(10, (ObjComm.QITimingParameters._10_MinutesDelay * MPP_Helper.noOfTestCaseSel), ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // default(ComplianceSubtestEnum) is the enum's zero value, so this capture is not
                // tied to a named subtest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return ret;
        }

        /// <summary>
        /// With no stored capture, the whole test is marked Error. The return value is always
        /// false, so the outcome has to be read from testCase.TestResultObject.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    // This re-applies the result that is on the shared result object after
                    // ResponseCheck has added its sub-results.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }


            }
            catch (Exception excep)
            {
                // The exception is logged with the method name and swallowed, so the result keeps
                // whatever was set before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, excep));
            }

            return ret;
        }

        /// <summary>
        /// The method resolves the response type expected for this test variant and delegates the
        /// grading to ResponseCheck; it always returns false.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;

            try
            {
                //Request
                MsgType ExpectedResponse = GetRespectiveRequestField(testCase.TestCaseEnum);

                ResponseCheck(testobj, QiPktData, ExpectedResponse);

            }
            catch (Exception excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + excep);
            }
            return ret;
        }

        /// <summary>
        /// Request and Response Check
        /// </summary>
        private void ResponseCheck(QITestResult testobj, QIvalidationhelper QiPktData, MsgType ExpectedResponse)
        {
            // The four sub-results are created up front but are added to testobj only on the
            // branches that reach them; the second constructor argument is each one's index.
            QITestResult itest1 = new QITestResult("TD_8_4_37 : Verify PRx sent 500 data packets", 1);
            QITestResult itest2 = new QITestResult("TD_8_4_37 : Verify Nego data packet", 2);
            QITestResult itest3 = new QITestResult(string.Format("TD_8_4_37 : Verify {0} response", ExpectedResponse), 3);
            QITestResult itest4 = new QITestResult("TD_8_4_37 : Verify logged data packets", 4);

            try
            {
                // If ModuleHelperTPT returns no messages for the attach/detach pair, the whole
                // test becomes Error with the Digital Ping description.
                List<iMsg> all_MAX_detect__PairMsgs = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                List<iMsg> Pkts500 = null;
                if (all_MAX_detect__PairMsgs.Count > 0)
                {
                    // Only received-category data packets count toward the 500; with 499 of them,
                    // itest1 is Error and its description gives the actual count.
                    Pkts500 = all_MAX_detect__PairMsgs.FindAll(v => v.msgCategory == MsgCategory.DataRx);
                    if (Pkts500.Count >= 500)
                    {
                        // This mapping runs before the trim below, so it spans every received data
                        // packet, not just the first 500.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, Pkts500.First().GlobalPktIndex, Pkts500.First().dStartTime, Pkts500.Last().dStopTime, "TPT logged more than 500 data packet");
                        itest1.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(itest1, true);

                        //From here till the loop we need to work on 'Pkts500' only
                        var PTProp = QiDataResultsModel.CommonHelper.allPropMsgTypes;

                        // The list is cut to exactly the first 500 packets, so negotiations and
                        // follow-ups beyond packet 500 are ignored.
                        Pkts500 = Pkts500.GetRange(0, 500);

                        if (Pkts500?.Count > 0)
                        {
                            // Negotiation packets are the ones decoded as CE_NEGOTIATE inside the
                            // 500-packet window.
                            var allNegoDataPackets = Pkts500.FindAll(s => s.msgType == MsgType.CE_NEGOTIATE);

                            if (allNegoDataPackets.Count > 0)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest2, allNegoDataPackets.First() as QIMsg, "TPT logged Reneg data packet");
                                itest2.UpdateTestResult(TestResult.PASS);
                                testobj.AddTest(itest2, true);
                                // The foreach casts each element to QIMsg; an element of another
                                // iMsg type throws InvalidCastException, which the outer catch
                                // logs.
                                foreach (QIMsg sentPacket in allNegoDataPackets)
                                {
                                    // The tester's reply is looked up in the full decoded message
                                    // list, qIMsgs, and not in the 500-packet window.
                                    QIMsg ResponsePacket = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, sentPacket, MsgDecodedEnum.FW_GARBAGE);
                                    // itest3 is updated once per negotiation packet, to PASS on a
                                    // matching reply and to Error otherwise, so its final status
                                    // is the outcome of the whole sequence of updates.
                                    if (ResponsePacket.msgType == ExpectedResponse)
                                    {
                                        itest3.UpdateTestResult(TestResult.PASS);
                                        int currIndex = Pkts500.IndexOf(sentPacket);

                                        // The bound check ensures that a following packet exists.
                                        // A negotiation at index 499 has no successor in the
                                        // window, so its follow-up is not checked.
                                        if (currIndex >= 0 && currIndex < (Pkts500.Count - 1))
                                        {
                                            iMsg NextTransmittedPkt = Pkts500[currIndex + 1];

                                            // A follow-up whose type is in
                                            // CommonHelper.allPropMsgTypes is skipped and leaves
                                            // itest4 untouched; only other types are checked by
                                            // ADTpackets.
                                            if (!PTProp.Contains(NextTransmittedPkt.msgType))
                                            {
                                                bool ADTpacketsSent = ADTpackets(NextTransmittedPkt);
                                                if (ADTpacketsSent)
                                                {
                                                    itest4.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                {
                                                    itest4.UpdateTestResult(TestResult.FAIL);
                                                }

                                            }
                                        }

                                    }
                                    else
                                    {
                                        itest3.UpdateTestResult(TestResult.Error);
                                    }
                                }

                                // itest4 is reported only if at least one follow-up was checked,
                                // and it is added before itest3.
                                if (itest4.TestResult == TestResult.PASS)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(itest4, allNegoDataPackets.First().GlobalPktIndex, allNegoDataPackets.First().dStartTime, allNegoDataPackets.Last().dStopTime, "All logged data packets are in the set { ADC, ADT, CE, CHS, DSR, RP }");
                                    testobj.AddTest(itest4, true);
                                }
                                else if (itest4.TestResult == TestResult.FAIL)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(itest4, allNegoDataPackets.First().GlobalPktIndex, allNegoDataPackets.First().dStartTime, allNegoDataPackets.Last().dStopTime, "All logged data packets are not in the set { ADC, ADT, CE, CHS, DSR, RP }");
                                    testobj.AddTest(itest4, true);
                                }
                                // itest3 is reported only when it is PASS or Error, and its
                                // mapping spans from the first to the last negotiation packet.
                                if (itest3.TestResult == TestResult.PASS)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(itest3, allNegoDataPackets.First().GlobalPktIndex, allNegoDataPackets.First().dStartTime, allNegoDataPackets.Last().dStopTime, string.Format("TPT has logged Nego data packet with {0} response", ExpectedResponse));
                                    testobj.AddTest(itest3, true);
                                }
                                else if (itest3.TestResult == TestResult.Error)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(itest3, allNegoDataPackets.First().GlobalPktIndex, allNegoDataPackets.First().dStartTime, allNegoDataPackets.Last().dStopTime, string.Format("TPT has not logged Nego data packet with {0} response ", ExpectedResponse));
                                    testobj.AddTest(itest3, true);
                                }
                            }
                            else
                            {
                                // If the first 500 packets hold no negotiation, itest2 still
                                // passes, and itest3 and itest4 are not reported.
                                itest2.UpdateTestResult(TestResult.PASS);
                                itest2.UpdateTestDesc("TPT has not logged an Reneg data packet");
                                testobj.AddTest(itest2, true);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.Error);
                            testobj.UpdateTestDesc("TPT unable to log data packets");
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.Error);
                        itest1.UpdateTestDesc("TPT logged " + Pkts500.Count + " data packet");
                        testobj.AddTest(itest1, true);
                    }

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("TPT unable to send the Digital Ping");
                }
            }
            catch (Exception Excep)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + Excep);
            }
        }
        /// <summary>
        /// Based on Enum, MsgType will be returned
        /// </summary>
        /// <param name="testEnum"></param>
        /// <returns></returns>
        private MsgType GetRespectiveRequestField(ComplianceTestEnum testEnum)
        {
            // Each listed variant of test 8.4.37 maps to the ATN response type the tester is
            // expected to send; any other variant falls through to MsgType.Unknown.
            var FieldType = MsgType.Unknown;

            switch (testEnum)
            {
                case ComplianceTestEnum._8_4_37_PRX_CPX_POW_S14_RNG_001:
                    FieldType = MsgType.ATN_RSP_44;
                    break;
                case ComplianceTestEnum._8_4_37_PRX_CPX_POW_S14_RNG_001_01:
                    FieldType = MsgType.ATN_RSP_35;
                    break;
                case ComplianceTestEnum._8_4_37_PRX_CPX_POW_S14_RNG_001_02:
                    FieldType = MsgType.ATN_RSP_36;
                    break;
            }
            return FieldType;
        }
        public StatusMessage AddStatusMsgs()
        {
            // waitforvalidMsgs receives a status message with no elements.
            var StatusMsgs = new List<StatusMessageElement>();
            var statusMsg = new StatusMessage(StatusMsgs);
            return statusMsg;
        }
        //If Adt Packet is sent return true else false
        internal static bool ADTpackets(iMsg msg)
        {
            // A packet passes if its type is in the fixed list below or in
            // CommonHelper.allADTpackets; the combined list is rebuilt on every call.
            var adtlist = QiDataResultsModel.CommonHelper.allADTpackets;

            var allADTpackets = new List<MsgType> { MsgType.DIGITAL_PING, MsgType.SIG_STR_23, MsgType.Auxiliary_Data_Control, MsgType.REN_52, MsgType.GENERAL_DPR_53, MsgType.Charge_Status };
            allADTpackets = allADTpackets.Concat(adtlist).ToList();

            return allADTpackets.Contains(msg.msgType);
        }
    } 
}
