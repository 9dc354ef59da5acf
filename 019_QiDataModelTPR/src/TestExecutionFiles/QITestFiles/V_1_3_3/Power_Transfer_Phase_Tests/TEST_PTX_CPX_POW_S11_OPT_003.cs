/*
 * Loops one proprietary packet with header 0x19 from the tester during power transfer, then grades
 * the capture. ExecuteTestcase clears the tester and loads the single packet into a timed loop. It
 * then starts a v1.3.3 run on the MP1A coil, runs the polling and communication steps and waits on
 * the two prompts built by AddStatusMsgs. The captured messages are stored as one validation
 * helper. ValidateTest grades that helper through ValidateSubTest, which checks the control error
 * packet, the number of 0x19 packets, their timing after the control error and the decoded size
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// The testCase, ObjComm and qIvalidationhelpers members are inherited from
    /// TCExecutionAbstract; ExecuteTestcase fills qIvalidationhelpers and the validate methods read
    /// it back.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_OPT_003 : TCExecutionAbstract
    {
        /// <summary>
        /// TEST_PTX_CPX_POW_S11_OPT_003
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool returnValue = false;

            // Start_Service runs whether or not the case is selected, and the Stop_Service call
            // after the if block also runs in both cases.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected case skips packet setup and capture and adds nothing to
            // qIvalidationhelpers here.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> listOfPackets1 = new List<QiPacket>();
                QiPacket PROP_0x19 = new QiPacket(5, 0, 0x19, 0, false, false);
                PROP_0x19.payload = new List<byte>();
                // The payload is seeded from the helper's bytes for 0x19, and the packet is
                // flagged for a random payload with a preamble count of zero.
                PROP_0x19.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x19));
                PROP_0x19.PreambleCount = 0;
                PROP_0x19.enableRandomPayload = true;
                // Only this one packet is queued, so the loop repeats the same proprietary packet.
                listOfPackets1.Add(PROP_0x19);
                // The previous test case is cleared before LoopPacketwithTimer, so the new loop is
                // loaded onto a cleared tester.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Loop, listOfPackets1);
                // The run targets the power transfer section on the MP1A coil with one-byte
                // parameter decoding and spec v1.3.3; the other literals are passed as given.
                ObjComm.StartTestCase_V_1_3(6, CoilType.TPR_MP1A, SectionID.Power_Transfer_Phase, false, false, null, false, -1, true, qi_1_3_PacketDecodeEnum.OneByteParameter, false, false, -1, QISpecVersion.v1_3_3);
                // Polling runs first and the v1.3 communication step second, both on the same
                // coil.
                ObjComm.Pol_UserInteractions(TestAction.Polling, CoilType.TPR_MP1A, true, true);
                ObjComm.Pol_UserInteractions(TestAction.CommunicationsV_1_3, CoilType.TPR_MP1A, true, true);
                // Waits for the two expected messages from AddStatusMsgs, whose prompts are shown
                // while a message is still missing.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper is added per run, which is why ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return returnValue;
        }
        /// <summary>
        /// TEST_PTX_CPX_POW_S11_OPT_003
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool returnValue = false;
            // With no captured run there is nothing to grade, so the whole case is marked FAIL
            // with a hint to check the setup.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its child results to this same TestResultObject, and the
                // next line reapplies the result the object then holds.
                returnValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc(Convert.ToString("Could not capture complete messages, verify setup and re-run"));
            }
            return returnValue;
        }
        /// <summary>
        /// TEST_PTX_CPX_POW_S11_OPT_003
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnValue = false;
            // Three child results with order keys 1 to 3; how far the checks get decides which of
            // them are added.
            QITestResult qiPTTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/1o Packet", 1);
            QITestResult qiCETest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error Packet", 2);
            QITestResult qiPropTiming = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of Proprietary packet ", 3);
            try
            {
                // Finds the power phase that holds a Proprietary_0x19 packet; when it returns
                // null, only the control error result is reported, as FAIL.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power, 0, 0, MsgType.Proprietary_0x19);
                if (qIPhaseControl != null)
                {
                    // The Control_Error packet fetched with index 1 is the anchor for the timing
                    // window below.
                    QIMsg LastCEPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Control_Error, 1);
                    if (LastCEPkt != null)
                    {
                        // Start and end time are both the control error packet's start, so its
                        // result marks a single point.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiCETest, LastCEPkt.GlobalPktIndex, LastCEPkt.dStartTime, LastCEPkt.dStartTime);
                        qiCETest.UpdateTestResult(TestResult.PASS);
                        List<QIMsg> listOfProps = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl.qIMsgs, MsgType.Proprietary_0x19);
                        // Five or more 0x19 packets pass, and fewer give only a Warning; for
                        // example, 4 packets gives Warning with "Tester sent 4 PROP packets".
                        if (listOfProps.Count >= 5)
                        {
                            qiPTTest.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiPTTest, listOfProps.First().GlobalPktIndex, listOfProps.First().dStartTime, listOfProps.First().dStartTime);
                        }
                        else
                            qiPTTest.UpdateTestResult(TestResult.Warning);
                        qiPTTest.UpdateTestDesc("Tester sent " + listOfProps.Count + " PROP packets");
                        // When this packet is found, the size-element check below sets qiPTTest's
                        // result and description again, replacing the count-based verdict.
                        QIMsg PP_0x19 = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Proprietary_0x19, 1);
                        if (PP_0x19 != null)
                        {
                            // The window is open at both ends: with the control error starting at
                            // 100, starts of 102 and 108 fail and 105 passes.
                            if (PP_0x19.dStartTime < (LastCEPkt.dStartTime + 8) && PP_0x19.dStartTime > (LastCEPkt.dStartTime + 2))
                                qiPropTiming.UpdateTestResult(TestResult.PASS);
                            else
                                qiPropTiming.UpdateTestResult(TestResult.FAIL);
                            qiPropTiming.UpdateTestDesc("Tester sent Proprietary/1o packet at " + StaticHelpers.FormatTime(PP_0x19.dStartTime) + " Limits[ " + StaticHelpers.FormatTime((LastCEPkt.dStartTime + 2)) + "~" + StaticHelpers.FormatTime((LastCEPkt.dStartTime + 8)) + " ]");
                            // Every 0x19 packet in the phase goes to the consecutive timing check,
                            // which is handed the same timing result together with the limits 5000
                            // and 3000.
                            List<QIMsg> qIMsgPropietaryOnly = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.Proprietary_0x19);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qiPropTiming, qIMsgPropietaryOnly, 5000, 3000);

                            // A decoded size element equal to 0x19 sets PASS even when fewer than
                            // five packets were counted; any other value sets FAIL.
                            QIMsgElement Signal_strength = ObjComm.objhelper.GetQIdecodedElement(PP_0x19.iMsgElements, MsgDecodedEnum.NP_PROP_ProprietaryMsgSize);
                            if (Signal_strength.ParamValue == 0x19)
                            {
                                qiPTTest.UpdateTestResult(TestResult.PASS);
                                qiPTTest.UpdateTestDesc("Tester sent " + PP_0x19.msgType.ToString() + " at " + StaticHelpers.FormatTime(PP_0x19.dStartTime));
                            }
                            else
                            {
                                qiPTTest.UpdateTestResult(TestResult.FAIL);
                                qiPTTest.UpdateTestDesc("Tester unable to send Prop 0x19 data packet");
                            }
                        }
                        else
                        {
                            // With no 0x19 packet found, the packet result keeps its count-based
                            // verdict and only the timing result fails.
                            qiPropTiming.UpdateTestResult(TestResult.FAIL);
                            qiPropTiming.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }
                        // All three results are added only on this path, where a control error
                        // packet exists.
                        qITest.AddTest(qiPTTest, true);
                        qITest.AddTest(qiCETest, true);
                        qITest.AddTest(qiPropTiming, true);
                    }
                    else
                    {
                        // Without a control error packet, only the control error result is added.
                        qiCETest.UpdateTestResult(TestResult.FAIL);
                        qiCETest.UpdateTestDesc("Tester failed to send Control error Packet .");
                        qITest.AddTest(qiCETest, true);
                    }
                }
                else
                {
                    qiCETest.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0x19 packets.");
                    qiCETest.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiCETest, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so child results added before the
                // throw stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return returnValue;
        }
        /// <summary>
        /// TEST_PTX_CPX_POW_S11_OPT_003
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> items = new List<StatusMessageElement>();
            // The first expected message is Control_Error with order 1, then Proprietary_0x19 with
            // order 2, each with the text shown when it is received or still missing.
            StatusMessageElement statusMessageElementCommPhase = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.NA);
            statusMessageElementCommPhase.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElementCommPhase.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            items.Add(statusMessageElementCommPhase);
            StatusMessageElement statusMessageElementCommPhase1 = new StatusMessageElement(MsgType.Proprietary_0x19, false, 2, MsgDecodedEnum.NA);
            statusMessageElementCommPhase1.strReceivedExpData = "Tester sent Proprietary/1o data packet.";
            statusMessageElementCommPhase1.strNotreceivedExpData = "Tester yet to send Proprietary/1o data packet, please adjust the coil!";
            items.Add(statusMessageElementCommPhase1);
            // The list is passed together with 2, which equals the number of elements added above.
            return new StatusMessage(items, 2);
        }
    }
}
