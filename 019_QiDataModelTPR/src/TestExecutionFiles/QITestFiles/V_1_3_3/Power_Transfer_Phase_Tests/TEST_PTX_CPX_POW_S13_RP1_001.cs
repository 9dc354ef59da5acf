/*
 * Captures a run on the AA coil and checks the RP/1 packets the tester sends and the BSUT's
 * replies to them. ExecuteTestcase records one capture into qIvalidationhelpers, waiting on the
 * status list from AddStatusMsgs. ValidateTest hands that capture to ValidateSubTest, which builds
 * a three-level result tree: a phase row, one row counting RP/1 packets, and one row per RP/1
 * packet rating its reply. Reply rows are built only when the count row passes.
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
    class TEST_PTX_CPX_POW_S13_RP1_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(29, CoilType.AA, SectionID.Power_Transfer_Phase, true, true, null, false, -1, true, 0, false, false);
                ObjComm.Pol_UserInteractions(TestAction.ResetBSult, CoilType.TPR_1A, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.AA, true, true, false);
                // Waits using the two-minute timing parameter, whereas the Control Error test uses
                // the one-minute one.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MainTestCase, CoilType.AA));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return blnRetVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            // An empty list arises when ExecuteTestcase skipped the capture because the case was
            // not selected. The result then becomes Not Tested with a re-run hint.
            if(qIvalidationhelpers.Count > 0)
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
                QITestResult qITest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", (int)TreeLevel.Level_1);
                QITestResult qITest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify RP/1 packets", (int)TreeLevel.Level_2);
                QITestResult qITest3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Responses of RP/1 packets", (int)TreeLevel.Level_3);
                // Looks up a Calibration phase with the arguments First_Occ false and 4. Any
                // non-null phase marks the Level_1 row Pass before any RP/1 check runs.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, First_Occ: false, 4, MsgType.NONE);

                if (qIPhase != null)
                {
                    qITest1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest1, true);

                    List<QIMsg> msgs = new List<QIMsg>();
                    // Keeps only the PropRP packets from that phase; the loop below then narrows
                    // them to those whose ReceivedPowerModes decodes to 1.
                    List<QIMsg> similarMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs, MsgType.PropRP);
                    foreach (QIMsg item in similarMsgs)
                    {
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.ReceivedPowerModes);
                        // Packets with any other mode are dropped. For example, PropRP packets
                        // decoding to 1, 2, 1 leave two RP/1 packets.
                        if (element.DecodedVal == 1)
                            msgs.Add(item);
                    }

                    // With no RP/1 packet the count row is Not Tested rather than Fail, and the
                    // reply rows below are skipped entirely.
                    if (msgs.Count >= 1)
                        qITest2.UpdateTestResult(TestResult.PASS);
                    else
                        qITest2.UpdateTestResult(TestResult.NotTested);

                    qITest2.UpdateTestDesc($"Tester sent {msgs.Count} RP/1 packets", -1);
                    // The count row's index and timing point at the first RP/1 packet only.
                    if (msgs.Count > 0)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, msgs.First().GlobalPktIndex, msgs.First().dStartTime, msgs.First().dStopTime);
                    qITest.AddTest(qITest2, true);

                    if (qITest2.TestResult == TestResult.PASS)
                    {
                        foreach (QIMsg msg in msgs)
                        {
                            // The reply to each RP/1 packet is searched across the whole capture,
                            // not just the chosen phase.
                            QIMsg respMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.Type);
                            // A fresh Level_3 row is made per packet, so three RP/1 packets add
                            // three reply rows.
                            qITest3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Responses of RP/1 packets", (int)TreeLevel.Level_3);
                            if (respMsg != null)
                            {
                                // ACK and Unknown count as Pass, and NAK and unspecified Error as
                                // Fail. Any other reply type sets no result here, though the row
                                // still gets its text and timing.
                                if (respMsg.msgType == MsgType.ACK || respMsg.msgType == MsgType.Unknown)
                                    qITest3.UpdateTestResult(TestResult.PASS);
                                else if (respMsg.msgType == MsgType.NAK || respMsg.msgType == MsgType.unspecified_Error)
                                    qITest3.UpdateTestResult(TestResult.FAIL);

                                qITest3.UpdateTestDesc($"Response observed for RP/1 packet at {StaticHelpers.FormatTime(msg.dStartTime, Units.SECONDS)} is {respMsg.msgType.ToString()}", -1);
                                // The row's index and timing point at the reply, while the text
                                // above gives the time of the RP/1 packet itself.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3, respMsg.GlobalPktIndex, respMsg.dStartTime, respMsg.dStopTime);
                            }
                            else
                            {
                                // A missing reply is Not Tested, not Fail.
                                qITest3.UpdateTestResult(TestResult.NotTested);
                                qITest3.UpdateTestDesc($"No response observed for RP/1 packet at {StaticHelpers.FormatTime(msg.dStartTime, Units.SECONDS)}", -1);
                            }
                            qITest.AddTest(qITest3, true);
                        }
                    }
                }
                else
                {
                    qITest1.UpdateTestDesc($"BSUT could not able to enter into Power Transfer phase..", -1);
                    qITest1.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(qITest1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Rows added before the throw stay in qITest, and
                // later ones are never added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DB_Host2Fw, $"{testCase.TestId}--> ValidateTest(){ex}");
            }
            return retVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            // Two elements: first a Control Error packet, then a PropRP packet whose
            // ReceivedPowerModes is 1. The StatusMessage argument of 2 below equals the element
            // count.
            List<StatusMessageElement> lst = new List<StatusMessageElement>
            {
                new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Type, null){strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"},
                new StatusMessageElement(MsgType.PropRP, false, 2, MsgDecodedEnum.ReceivedPowerModes, 1) {strReceivedExpData = "Tester sent RP/1 data packet.", strNotreceivedExpData = "Tester yet to send RP/1 data packet, please adjust the coil!"},
            };
            StatusMessage sMsg = new StatusMessage(lst, 2);
            return sMsg;
        }
    }
}
