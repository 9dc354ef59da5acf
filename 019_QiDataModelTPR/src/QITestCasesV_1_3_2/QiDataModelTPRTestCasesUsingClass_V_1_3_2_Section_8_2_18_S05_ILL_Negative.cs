/*
 * Runs three negative test cases in which the tester sends a Configuration packet followed by an
 * illegal packet (ADT/1e, DSR/poll or NEGO), then grades how the BSUT responds. Each class follows
 * iTestCase. The constructor obtains the tester communication object. ExecuteTestcase starts the
 * service, launches the hardware run, waits for the expected packets and stores the captured
 * messages as a QIvalidationhelper. ValidateTest later grades that stored capture, so it depends
 * on ExecuteTestcase having run first. Grading locates the illegal packet, checks that it followed
 * the Configuration packet, measures T_terminate from a firmware VLC-restart assertion or a later
 * ADT_FFh message, and checks the Configuration packet, writing up to three sub-results to the
 * test's result object.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;

using TelroTraTPR;

using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Verifies that the BSUT terminates power transfer after an illegal ADT/1e packet in the configuration phase
    /// </summary>
    internal class TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_027 : iTestCase
    {
        /// <summary>
        /// Tester communication object used for every hardware call and packet lookup; set in the
        /// constructor and replaceable through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase; it must be assigned before ExecuteTestcase or ValidateTest
        /// runs, since both read TestId and TestResultObject from it without a null check.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captures stored by ExecuteTestcase, one per selected run; ValidateTest grades only
        /// element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// The header of the test case neing executed
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Starts with an empty capture list, so ValidateTest sees Count 0 until a selected run
        /// adds a capture.
        /// </summary>
        public TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_027()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnStatus = false;

            // The service is started even when the case is not selected, and Stop_Service below
            // closes it on the normal path in both cases.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);


            // Only a selected test drives the hardware and stores a capture; an unselected one
            // leaves qIvalidationhelpers empty, which ValidateTest reports as WrtCx.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> addtional_testcases_bytes = new List<byte>();
                // The empty list from the previous line is replaced by the bytes EnumDecodeV_1_3
                // returns for this case's enum value, and one extra byte is appended; the result
                // is passed as the additional-testcase bytes of StartTestCase_V_1_3.
                addtional_testcases_bytes = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3._0X00000016, -1);
                addtional_testcases_bytes.Add(0x55);
                // Starts test 18 of section 8 on the PTX coil, with DSP selection on and test
                // callback and battery monitoring off.
                ObjComm.StartTestCase_V_1_3(18, CoilType.PTX, _SectionID: SectionID._8, TestCallbackCheck: false, SelectDSP: true, additional_testcases_bytes, BatteryMonitorEnable: false);
                // The handshake is acquired and then released, in that order, before message
                // collection begins.
                ObjComm.Pol_UserInteractions(TestAction.AcquireQIHardwareHandshake, CoilType.PTX, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ReleaseQIHardwareHandshake, CoilType.PTX, true, true, false);
                // Waits for the two packets described by AddStatusMsgs, passing 10, the one-minute
                // timing parameter and the current firmware message count.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Builds a new QIvalidationhelper from the updated messages with no compliance
                // subtest; this is the capture ValidateTest grades.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotRequired, CoilType.PTX));

            }

            ObjComm.Stop_Service(testCase.TestId, null);

            return blnStatus;
        }

        public bool ValidateTest()
        {
            bool blnStatus = false;

            // With no capture there is nothing to grade, so the whole test becomes WrtCx with a
            // setup hint instead of FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                // Grades only the first capture; the sub-results go into the test's own result
                // object.
                blnStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-results have been added, the result object's current TestResult is
                // applied again through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.WrtCx);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return blnStatus;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnStatus = false;
            try
            {
                // Sub-results numbered 1 to 3, each added to qITest only on the branches that
                // reach its AddTest call. A run therefore reports either one sub-result or all
                // three.
                QITestResult Verify_ADT_packetTest = new QITestResult("TD_8_2_18 : Verify ADT/1e packet", 1);
                QITestResult measureTterminateTest = new QITestResult("TD_8_2_18 : Measure T_terminate", 2);
                QITestResult Verify_ConfigpacketTest = new QITestResult("TD_8_2_18 : Verify Configuration Packet", 3);

                // Looks for an Identification and Configuration phase in the capture. If none is
                // found, the final else branch grades termination from the illegal packet's
                // message length instead.
                QIPhaseControl QIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);

                if (QIphase != null)
                {
                    // The illegal packet must appear inside that phase, and its start time is the
                    // reference for every later search.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(QIphase, MsgType.Auxiliary_Data_Transport_1_Even);

                    if (Illegal_pkt != null)
                    {
                        // This PASS is provisional: the next-packet check below overwrites it. On
                        // the branches where the earlier phase or its Configuration packet is
                        // missing, this sub-result is never added to qITest.
                        Verify_ADT_packetTest.UpdateTestResult(TestResult.PASS);
                        // Finds the Identification and Configuration phase that precedes
                        // QIphase.index, where the tester's Configuration packet is expected.
                        QIPhaseControl prvQIPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, QIphase.index);
                        if (prvQIPhase != null)
                        {
                            QIMsg QIsampleMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(prvQIPhase, MsgType.Configuration);
                            if (QIsampleMsg != null)
                            {
                                // Gets the decoded message that GetImmediateQImsg pairs with the
                                // Configuration packet; the descriptions below treat it as the
                                // packet sent next.
                                QIMsg immgPkt = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, QIsampleMsg, true, MsgDecodedEnum.Decoded);

                                // The sub-result is stamped with that message's global index and
                                // start/stop times whether or not it turns out to be the illegal
                                // packet.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_ADT_packetTest, immgPkt.GlobalPktIndex, immgPkt.dStartTime, immgPkt.dStopTime);

                                // Only the message types are compared. A match gives PASS. Any
                                // other type gives WrtCx, which points to the setup rather than to
                                // the BSUT.
                                if (immgPkt.msgType == Illegal_pkt.msgType)
                                {
                                    Verify_ADT_packetTest.UpdateTestResult(TestResult.PASS);
                                    Verify_ADT_packetTest.UpdateTestDesc("ADT/1e packet is sent next after to CFG packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                                    qITest.AddTest(Verify_ADT_packetTest);
                                }
                                else
                                {
                                    Verify_ADT_packetTest.UpdateTestResult(TestResult.WrtCx);
                                    Verify_ADT_packetTest.UpdateTestDesc("ADT/1e packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(Verify_ADT_packetTest);
                                }

                                // First timing source: List.Find returns the first
                                // START_VLC_RESTART1 assertion in list order whose start is
                                // strictly later than the illegal packet's start. If one exists,
                                // T_terminate is taken from coil voltage against that event.
                                AssersionMsg VLCSatrt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == (int)FWMsgType.START_VLC_RESTART1 && x.dStartTime > Illegal_pkt.dStartTime);

                                if (VLCSatrt != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(measureTterminateTest, VLCSatrt, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // Fallback timing source: the first ADT_FFh message starting
                                    // strictly after the illegal packet. If neither event exists,
                                    // the sub-result fails with the fixed description.
                                    QIMsg secPkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.ADT_FFh && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (secPkt != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(measureTterminateTest, secPkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        measureTterminateTest.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        measureTterminateTest.UpdateTestResult(TestResult.FAIL);
                                    }
                                }

                                // T_terminate is added for all three timing outcomes; the
                                // Configuration packet from the earlier phase is then checked on
                                // sub-result 3.
                                qITest.AddTest(measureTterminateTest);
                                ObjComm.objhelper.VerifyConfigurationPacket(Verify_ConfigpacketTest, QIsampleMsg);
                                qITest.AddTest(Verify_ConfigpacketTest);
                            }
                            else
                            {
                                // No Configuration packet in the earlier phase means the tester's
                                // stimulus is absent, so only sub-result 3 is reported, as WrtCx.
                                Verify_ConfigpacketTest.UpdateTestResult(TestResult.WrtCx);
                                Verify_ConfigpacketTest.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(Verify_ConfigpacketTest);
                            }
                        }
                        else
                        {
                            // With no earlier phase, the BSUT is taken not to have reached
                            // configuration, and the run is inconclusive rather than failed.
                            Verify_ConfigpacketTest.UpdateTestResult(TestResult.WrtCx);
                            Verify_ConfigpacketTest.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(Verify_ConfigpacketTest);
                        }

                    }
                    else
                    {
                        // The phase exists but holds no ADT/1e packet, so the illegal stimulus was
                        // never sent; only sub-result 1 is reported, as WrtCx.
                        Verify_ADT_packetTest.UpdateTestResult(TestResult.WrtCx);
                        Verify_ADT_packetTest.UpdateTestDesc("Tester unable to send ADT/1e data packet");
                        qITest.AddTest(Verify_ADT_packetTest);
                    }


                }
                else
                {
                    // No configuration phase was found, so ValidateIllegalPacketsTermination
                    // evaluates the capture using the ADT/1e message length looked up from the
                    // enum, and writes only to sub-result 1.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Verify_ADT_packetTest, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_1_Even));
                    qITest.AddTest(Verify_ADT_packetTest);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends grading with a debug-log entry tagged with the test id;
                // sub-results added before the throw remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logger, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnStatus;


        }


        /// <summary>
        /// Describes the packets the wait in ExecuteTestcase watches for: Configuration as element
        /// 1, then ADT/1e as element 2, both decoded. Each has one prompt for when it is received
        /// and one for while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElementList = new List<StatusMessageElement>();

            StatusMessageElement sampleUpdate1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.Decoded);
            sampleUpdate1.strReceivedExpData = "Tester sent Configuration packet.";
            sampleUpdate1.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            statusMessageElementList.Add(sampleUpdate1);

            StatusMessageElement sampleUpdate2 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_1_Even, false, 2, MsgDecodedEnum.Decoded);
            sampleUpdate2.strReceivedExpData = "Tester sent ADT/1e data packet.";
            sampleUpdate2.strNotreceivedExpData = "Tester yet to send ADT/1e data packet, please adjust the coil!";
            statusMessageElementList.Add(sampleUpdate2);

            // The 2 equals the number of elements added to the list above.
            return new StatusMessage(statusMessageElementList, 2);
        }
    }


    /// <summary>
    /// Verifies that the BSUT terminates power transfer after an illegal DSR/poll packet in the configuration phase
    /// </summary>
    internal class TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_028 : iTestCase
    {
        /// <summary>
        /// Tester communication object for this DSR/poll case, set in the constructor as in the
        /// ADT/1e class.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captures from selected runs; only index 0 is ever graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// The header of the test case neing executed
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Same setup as the ADT/1e case: fetch the communication object and start with no capture.
        /// </summary>
        public TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_028()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnStatus = false;

            // Started unconditionally; the Stop_Service call at the end of the method is its
            // counterpart.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);


            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> addtional_testcases_bytes = new List<byte>();
                // This case differs from the ADT/1e case only in the enum value decoded here, the
                // byte appended next and the illegal message type checked later.
                addtional_testcases_bytes = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3._0X00000015, -1);
                addtional_testcases_bytes.Add(0x33);
                ObjComm.StartTestCase_V_1_3(18, CoilType.PTX, _SectionID: SectionID._8, TestCallbackCheck: false, SelectDSP: true, additional_testcases_bytes, BatteryMonitorEnable: false);
                ObjComm.Pol_UserInteractions(TestAction.AcquireQIHardwareHandshake, CoilType.PTX, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ReleaseQIHardwareHandshake, CoilType.PTX, true, true, false);
                // Blocks on the Configuration and DSR/poll expectations built by AddStatusMsgs,
                // using the same one-minute timing parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The stored capture is the only packet data ValidateTest reads.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotRequired, CoilType.PTX));

            }

            ObjComm.Stop_Service(testCase.TestId, null);

            return blnStatus;
        }

        public bool ValidateTest()
        {
            bool blnStatus = false;

            // An empty list means the case was not selected or stored nothing, and gives WrtCx.
            if (qIvalidationhelpers.Count > 0)
            {
                blnStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.WrtCx);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return blnStatus;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnStatus = false;
            try
            {
                // Sub-result 1 here tracks the DSR/poll stimulus; 2 and 3 have the same titles as
                // in the other cases.
                QITestResult Verify_DSR_packetTest = new QITestResult("TD_8_2_18 : Verify DSR/poll packet", 1);
                QITestResult measureTterminateTest = new QITestResult("TD_8_2_18 : Measure T_terminate", 2);
                QITestResult Verify_ConfigpacketTest = new QITestResult("TD_8_2_18 : Verify Configuration Packet", 3);

                QIPhaseControl QIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);

                if (QIphase != null)
                {
                    // The illegal stimulus for this case is a DSR_PollFFh message inside the
                    // configuration phase.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(QIphase, MsgType.DSR_PollFFh);

                    if (Illegal_pkt != null)
                    {
                        // Provisional PASS, replaced at the type comparison below once the
                        // following message is known.
                        Verify_DSR_packetTest.UpdateTestResult(TestResult.PASS);
                        QIPhaseControl prvQIPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, QIphase.index);
                        if (prvQIPhase != null)
                        {
                            QIMsg QIsampleMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(prvQIPhase, MsgType.Configuration);
                            if (QIsampleMsg != null)
                            {
                                // The message paired with the Configuration packet must itself be
                                // the DSR/poll packet for sub-result 1 to pass.
                                QIMsg immgPkt = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, QIsampleMsg, true, MsgDecodedEnum.Decoded);

                                ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_DSR_packetTest, immgPkt.GlobalPktIndex, immgPkt.dStartTime, immgPkt.dStopTime);

                                // For example, if a Configuration packet is followed by a
                                // DSR_PollFFh message, the types match and the result is PASS. If
                                // any other message type follows, the result is WrtCx.
                                if (immgPkt.msgType == Illegal_pkt.msgType)
                                {
                                    Verify_DSR_packetTest.UpdateTestResult(TestResult.PASS);
                                    Verify_DSR_packetTest.UpdateTestDesc("DSR packet is sent next after to CFG packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                                    qITest.AddTest(Verify_DSR_packetTest);
                                }
                                else
                                {
                                    Verify_DSR_packetTest.UpdateTestResult(TestResult.WrtCx);
                                    Verify_DSR_packetTest.UpdateTestDesc("DSR packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(Verify_DSR_packetTest);
                                }

                                // A VLC restart assertion after the DSR/poll start takes priority
                                // over the ADT_FFh fallback as the end point of T_terminate.
                                AssersionMsg VLCSatrt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == (int)FWMsgType.START_VLC_RESTART1 && x.dStartTime > Illegal_pkt.dStartTime);

                                if (VLCSatrt != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(measureTterminateTest, VLCSatrt, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // Only used when no restart assertion exists; a missing
                                    // ADT_FFh message as well leads to FAIL.
                                    QIMsg secPkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.ADT_FFh && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (secPkt != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(measureTterminateTest, secPkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        measureTterminateTest.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        measureTterminateTest.UpdateTestResult(TestResult.FAIL);
                                    }
                                }

                                // Sub-results 2 and 3 are added only on this full path, after the
                                // timing outcome has been settled.
                                qITest.AddTest(measureTterminateTest);
                                ObjComm.objhelper.VerifyConfigurationPacket(Verify_ConfigpacketTest, QIsampleMsg);
                                qITest.AddTest(Verify_ConfigpacketTest);
                            }
                            else
                            {
                                Verify_ConfigpacketTest.UpdateTestResult(TestResult.WrtCx);
                                // Missing Configuration packet: the tester's stimulus is
                                // incomplete, so WrtCx is reported on sub-result 3.
                                Verify_ConfigpacketTest.UpdateTestDesc("Tester unable to send CFG packet , verify the set up and rerun.");
                                qITest.AddTest(Verify_ConfigpacketTest);
                            }
                        }
                        else
                        {
                            // No earlier configuration phase exists before the one holding the
                            // DSR/poll packet.
                            Verify_ConfigpacketTest.UpdateTestResult(TestResult.WrtCx);
                            Verify_ConfigpacketTest.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(Verify_ConfigpacketTest);
                        }

                    }
                    else
                    {
                        // The DSR/poll packet never appeared, so the BSUT's reaction cannot be
                        // judged.
                        Verify_DSR_packetTest.UpdateTestResult(TestResult.WrtCx);
                        Verify_DSR_packetTest.UpdateTestDesc("Tester unable to send DSR/poll packet");
                        qITest.AddTest(Verify_DSR_packetTest);
                    }


                }
                else
                {
                    // Fallback grading uses the DSR_PollFFh message length when no configuration
                    // phase was recognised.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Verify_DSR_packetTest, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.DSR_PollFFh));
                    qITest.AddTest(Verify_DSR_packetTest);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged, not rethrown, so the caller still receives the flag.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logger, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnStatus;


        }
        /// <summary>
        /// Configuration is element 1 and DSR/poll is element 2; the prompts tell the operator to
        /// adjust the coil while either is missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElementList = new List<StatusMessageElement>();

            StatusMessageElement sampleUpdate1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.Decoded);
            sampleUpdate1.strReceivedExpData = "Tester sent Configuration packet.";
            sampleUpdate1.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            statusMessageElementList.Add(sampleUpdate1);

            // The same message type as the illegal packet sought in ValidateTest, so the wait and
            // the grading target the same packet.
            StatusMessageElement sampleUpdate2 = new StatusMessageElement(MsgType.DSR_PollFFh, false, 2, MsgDecodedEnum.Decoded);
            sampleUpdate2.strReceivedExpData = "Tester sent DSR data packet.";
            sampleUpdate2.strNotreceivedExpData = "Tester yet to send DSR data packet, please adjust the coil!";
            statusMessageElementList.Add(sampleUpdate2);

            return new StatusMessage(statusMessageElementList, 2);
        }
    }
    /// <summary>
    /// Checks that the BSUT ends power transfer after the tester sends a NEGO packet following the
    /// Configuration packet, using the same flow as the two classes above but without appending a
    /// byte to the additional-testcase bytes.
    /// </summary>
    internal class TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_029 : iTestCase
    {
        /// <summary>
        /// Tester communication object for the NEGO case, replaceable through ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// The header of the test case neing executed
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Fetches the communication object and starts with an empty capture list.
        /// </summary>
        public TD_8_2_18_TEST_PTX_CPX_CFG_S05_ILL_029()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool blnStatus = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);


            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> addtional_testcases_bytes = new List<byte>();
                // Unlike the other two cases, the decoded bytes are passed on without an appended
                // byte.
                addtional_testcases_bytes = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3._0X00000900, -1);
                ObjComm.StartTestCase_V_1_3(18, CoilType.PTX, _SectionID: SectionID._8, TestCallbackCheck: false, SelectDSP: true, additional_testcases_bytes, BatteryMonitorEnable: false);
                ObjComm.Pol_UserInteractions(TestAction.AcquireQIHardwareHandshake, CoilType.PTX, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ReleaseQIHardwareHandshake, CoilType.PTX, true, true, false);
                // Waits for the Configuration and NEGO packets listed by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Stores the capture only for selected runs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotRequired, CoilType.PTX));

            }

            ObjComm.Stop_Service(testCase.TestId, null);

            return blnStatus;
        }

        public bool ValidateTest()
        {
            bool blnStatus = false;

            // Grades the first capture, or reports WrtCx when none was stored.
            if (qIvalidationhelpers.Count > 0)
            {
                blnStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.WrtCx);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return blnStatus;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnStatus = false;
            try
            {
                // Sub-result 1 tracks the NEGO stimulus.
                QITestResult Verify_V_1_3_NEGO_packetTest = new QITestResult("TD_8_2_18 : Verify NEGO packet", 1);
                QITestResult measureTterminateTest = new QITestResult("TD_8_2_18 : Measure T_terminate", 2);
                QITestResult Verify_ConfigpacketTest = new QITestResult("TD_8_2_18 : Verify Configuration Packet", 3);

                QIPhaseControl QIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);

                if (QIphase != null)
                {
                    // The illegal stimulus for this case is a NEGO_FFh message found in the
                    // configuration phase.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(QIphase, MsgType.NEGO_FFh);

                    if (Illegal_pkt != null)
                    {
                        // Overwritten by the next-packet check; not reported if the earlier phase
                        // or its Configuration packet is missing.
                        Verify_V_1_3_NEGO_packetTest.UpdateTestResult(TestResult.PASS);
                        QIPhaseControl prvQIPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, QIphase.index);
                        if (prvQIPhase != null)
                        {
                            QIMsg QIsampleMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(prvQIPhase, MsgType.Configuration);
                            if (QIsampleMsg != null)
                            {
                                // For sub-result 1 to pass, the message paired with the
                                // Configuration packet must be the NEGO packet.
                                QIMsg immgPkt = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, QIsampleMsg, true, MsgDecodedEnum.Decoded);

                                ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_V_1_3_NEGO_packetTest, immgPkt.GlobalPktIndex, immgPkt.dStartTime, immgPkt.dStopTime);

                                if (immgPkt.msgType == Illegal_pkt.msgType)
                                {
                                    Verify_V_1_3_NEGO_packetTest.UpdateTestResult(TestResult.PASS);
                                    Verify_V_1_3_NEGO_packetTest.UpdateTestDesc("NEGO packet is sent next after to CFG packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                                    qITest.AddTest(Verify_V_1_3_NEGO_packetTest);
                                }
                                else
                                {
                                    Verify_V_1_3_NEGO_packetTest.UpdateTestResult(TestResult.WrtCx);
                                    Verify_V_1_3_NEGO_packetTest.UpdateTestDesc("NEGO packet is not sent next after to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(Verify_V_1_3_NEGO_packetTest);
                                }

                                // The restart assertion must start strictly after the NEGO
                                // packet's start; an event with the same start time is not
                                // matched.
                                AssersionMsg VLCSatrt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == (int)FWMsgType.START_VLC_RESTART1 && x.dStartTime > Illegal_pkt.dStartTime);

                                if (VLCSatrt != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(measureTterminateTest, VLCSatrt, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // The ADT_FFh fallback uses the same strictly-later rule,
                                    // measured from the NEGO packet.
                                    QIMsg secPkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.ADT_FFh && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (secPkt != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(measureTterminateTest, secPkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // Reached only when neither a restart assertion nor an
                                        // ADT_FFh message follows the NEGO packet.
                                        measureTterminateTest.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        measureTterminateTest.UpdateTestResult(TestResult.FAIL);
                                    }
                                }

                                qITest.AddTest(measureTterminateTest);
                                ObjComm.objhelper.VerifyConfigurationPacket(Verify_ConfigpacketTest, QIsampleMsg);
                                qITest.AddTest(Verify_ConfigpacketTest);
                            }
                            else
                            {
                                // Only sub-result 3 is reported when the earlier phase has no
                                // Configuration packet.
                                Verify_ConfigpacketTest.UpdateTestResult(TestResult.WrtCx);
                                Verify_ConfigpacketTest.UpdateTestDesc("Tester unable to send CFG packet , verify the set up and rerun.");
                                qITest.AddTest(Verify_ConfigpacketTest);
                            }
                        }
                        else
                        {
                            // Inconclusive because there is no configuration phase before the one
                            // holding the NEGO packet.
                            Verify_ConfigpacketTest.UpdateTestResult(TestResult.WrtCx);
                            Verify_ConfigpacketTest.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(Verify_ConfigpacketTest);
                        }

                    }
                    else
                    {
                        // The NEGO stimulus is absent, so the run is reported as WrtCx rather than
                        // FAIL.
                        Verify_V_1_3_NEGO_packetTest.UpdateTestResult(TestResult.WrtCx);
                        Verify_V_1_3_NEGO_packetTest.UpdateTestDesc("Tester unable to send NEGO packet");
                        qITest.AddTest(Verify_V_1_3_NEGO_packetTest);
                    }


                }
                else
                {
                    // Fallback grading uses the NEGO_FFh message length when no configuration
                    // phase was found.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Verify_V_1_3_NEGO_packetTest, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.NEGO_FFh));
                    qITest.AddTest(Verify_V_1_3_NEGO_packetTest);
                }
            }
            catch (Exception ex)
            {
                // The log entry carries the test id; sub-results already added stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Logger, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return blnStatus;


        }
        /// <summary>
        /// Configuration first, then NEGO, matching the message types ValidateTest searches for.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElementList = new List<StatusMessageElement>();

            StatusMessageElement sampleUpdate1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.Decoded);
            sampleUpdate1.strReceivedExpData = "Tester sent Configuration packet.";
            sampleUpdate1.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            statusMessageElementList.Add(sampleUpdate1);

            StatusMessageElement sampleUpdate2 = new StatusMessageElement(MsgType.NEGO_FFh, false, 2, MsgDecodedEnum.Decoded);
            sampleUpdate2.strReceivedExpData = "Tester sent NEGO data packet.";
            sampleUpdate2.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            statusMessageElementList.Add(sampleUpdate2);

            // The count argument matches the two elements in the list.
            return new StatusMessage(statusMessageElementList, 2);
        }
    }
}
