/*
 * Runs the same capture-then-grade flow as the RP/1 test on the AA coil, but for packets whose
 * ReceivedPowerModes decodes to 2. ExecuteTestcase stores one capture, and ValidateTest hands it
 * to ValidateSubTest. ValidateSubTest needs a Calibration phase holding at least one RP/2 packet
 * and counts the RP/2 packets in it. When the count passes, it rates the BSUT's replies in a
 * single Level_3 row that each reply updates in turn.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    using TelbeTix;
    using System;
    using System.Collections.Generic;
    using AppFrameWork;
    using QiDataResultsModel;
    using System.Linq;

    /// <summary>
    /// This Test procedure verifies RPP packet in Power Transfer Phase
    /// </summary>
    class TEST_PTX_CPX_POW_S13_RP2_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(30, CoilType.AA, SectionID.Power_Transfer_Phase, true, true, null, false, -1, true, 0, false, false);
                ObjComm.Pol_UserInteractions(TestAction.ResetBSult, CoilType.TPR_1A, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.AA, true, true, false);
                // The wait length is passed as the literal 180 here, not through
                // QITimingParameters as in the other tests.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MainTestCase, CoilType.AA));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return blnRetVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            // Only the first helper in the list is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult qITest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Calbration Phase", (int)TreeLevel.Level_1);
                QITestResult qITest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify RP/2 packets", (int)TreeLevel.Level_2);
                QITestResult qITest3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Response of RP/2 packets", (int)TreeLevel.Level_3);
                // Unlike the RP/1 test, the phase must already contain a PropRP packet with
                // ReceivedPowerModes 2. A null therefore covers both a missing Calibration phase
                // and one without RP/2, which is what the else-branch text states.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.PropRP, 2,MsgDecodedEnum.ReceivedPowerModes ,false);
                if (qIPhase != null)
                {
                    qITest1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest1, true);

                    List<QIMsg> msgs = new List<QIMsg>();
                    // All PropRP packets of the phase are collected first, whatever their mode,
                    // and then filtered by the loop.
                    List<QIMsg> similarMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs, MsgType.PropRP);
                    foreach (QIMsg item in similarMsgs)
                    {
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.ReceivedPowerModes);
                        // Only a value of exactly 2 is kept. For example, decoded modes 0, 2, 2, 3
                        // leave two packets, and the count row reads "Tester sent 2 RP/2 packets".
                        if (element.DecodedVal == 2)
                            msgs.Add(item);
                    }

                    // With zero RP/2 packets the count row is Not Tested and no reply row is added
                    // at all.
                    if (msgs.Count >= 1)
                        qITest2.UpdateTestResult(TestResult.PASS);
                    else
                        qITest2.UpdateTestResult(TestResult.NotTested);

                    qITest2.UpdateTestDesc($"Tester sent {msgs.Count} RP/2 packets", -1);
                    // Index and timing go on the count row only when there are two or more RP/2
                    // packets, so a single packet leaves the row without them.
                    if (msgs.Count > 1)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, msgs.First().GlobalPktIndex, msgs.First().dStartTime, msgs.First().dStopTime);

                    qITest.AddTest(qITest2, true);
                    if (qITest2.TestResult == TestResult.PASS)
                    {
                        // One Level_3 row is reused for every RP/2 packet and added once after the
                        // loop. Each reply found therefore calls the update methods on the same
                        // row, in packet order.
                        qITest3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Response of RP/2 packets", (int)TreeLevel.Level_3);
                        foreach (QIMsg msg in msgs)
                        {
                            // The reply is searched across the whole capture, not just the
                            // Calibration phase.
                            QIMsg respMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.Type);
                            // A packet with no reply leaves the shared row untouched, since there
                            // is no else branch here.
                            if (respMsg != null)
                            {
                                // ACK or Unknown sets Pass, and NAK or unspecified Error sets
                                // Fail. Other reply types set no result but still update the text
                                // and timing.
                                if (respMsg.msgType == MsgType.ACK || respMsg.msgType == MsgType.Unknown)
                                    qITest3.UpdateTestResult(TestResult.PASS);
                                else if (respMsg.msgType == MsgType.NAK || respMsg.msgType == MsgType.unspecified_Error)
                                    qITest3.UpdateTestResult(TestResult.FAIL);

                                qITest3.UpdateTestDesc($"Response observed for RP/2 packet at {StaticHelpers.FormatTime(msg.dStartTime, Units.SECONDS)} is {respMsg.msgType.ToString()}", -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3, respMsg.GlobalPktIndex, respMsg.dStartTime, respMsg.dStopTime);
                            }
                        }
                        qITest.AddTest(qITest3, true);
                    }
                }
                else
                {
                    qITest1.UpdateTestDesc($"BSUT could not enter into Calibration phase with atleast one RP/2 packet..", -1);
                    qITest1.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(qITest1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and the method returns false either way.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DB_Host2Fw, $"{testCase.TestId}--> ValidateTest(){ex}");
            }
            return retVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            // Same two-element status list as the RP/1 test, except that the PropRP element
            // expects ReceivedPowerModes 2.
            List<StatusMessageElement> lst = new List<StatusMessageElement>
            {
                new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Type, null){strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"},
                new StatusMessageElement(MsgType.PropRP, false, 2, MsgDecodedEnum.ReceivedPowerModes, 2) {strReceivedExpData = "Tester sent RP/2 data packet.", strNotreceivedExpData = "Tester yet to send RP/2 data packet, please adjust the coil!"},
            };
            StatusMessage sMsg = new StatusMessage(lst, 2);
            return sMsg;
        }
    }
}
