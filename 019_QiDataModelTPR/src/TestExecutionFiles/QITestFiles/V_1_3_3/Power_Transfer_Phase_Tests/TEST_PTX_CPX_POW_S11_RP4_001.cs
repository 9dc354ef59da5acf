/*
 * Grades a power-transfer run in which the tester sends RP/4 packets, and checks whether the base
 * station replies to them. ExecuteTestcase starts the service and, only for a selected test, sets
 * up test case 11, prompts for the coil and a negative ping, waits up to the two-minute delay for
 * a RET reply and an RP/4 packet, and stores the capture. ValidateTest must follow it.
 * ValidateTest hands the first capture to ValidateSubTest, which adds sub-results for entering the
 * phase, counting RP/4 packets and checking replies to the first fifteen of them.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    internal class TEST_PTX_CPX_POW_S11_RP4_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool isPassed = false;
            // The service is stopped further down on every path, including when the test is not
            // selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(11, CoilType.Type1, SectionID.Power_Transfer_Phase_Tests, true, false, null, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.MP_A1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PerformNegPing, CoilType.Type1);
                // The expectations from AddStatusMsgs differ from the RP/0 test only in the RP
                // value they require, which is 4 here.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return isPassed;
        }

        public override bool ValidateTest()
        {
            bool isValidated = false;
            // If no capture exists, ValidateSubTest is skipped and the test is marked FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                isValidated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The object's own current result is passed back through UpdateTestResult after
                // the sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return isValidated;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isValidated = false;
            try
            {
                QITestResult qiTestRetPir = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult qITestRP0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/4 packet", 2);
                // Sub-result 3 is added only when at least 15 RP/4 packets are found.
                QITestResult qITestTReceived = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response for RP/4 packets", 3);
                // The lookup uses 0, 10 and DataNone as its criteria; a null result skips every
                // packet check.
                QIPhaseControl PowerTransfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10, AppFrameWork.MsgType.DataNone);

                if (PowerTransfer != null)
                {
                    qiTestRetPir.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qiTestRetPir);
                    List<QIMsg> listOfRP0s = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PowerTransfer.qIMsgs, AppFrameWork.MsgType._24_bit_Received_Power);
                    List<QIMsg> listofrp4s = new List<QIMsg>();
                    foreach (QIMsg iMsg in listOfRP0s)
                    {
                        // No null check is made here. A received-power packet without an RP
                        // element throws, the catch block handles it, and sub-results 2 and 3 are
                        // not added.
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(iMsg.iMsgElements, MsgDecodedEnum.RP);
                        // Each RP/0 packet writes FAIL and its start time to sub-result 2. Values
                        // other than 0 and 4 are ignored.
                        if (element.DecodedVal == 0)
                        {
                            qITestRP0.UpdateTestResult(TestResult.FAIL);
                            qITestRP0.UpdateTestDesc("Tester sent RP/0 packet at"+StaticHelpers.FormatTime(iMsg.dStartTime,Units.MILLI));
                        }
                        else if (element.DecodedVal == 4)
                        {
                            listofrp4s.Add(iMsg);
                        }
                    }
                    if (listofrp4s.Count >= 15)
                    {
                        // This PASS is applied to the same object that may already hold an RP/0
                        // FAIL, so the final value depends on how UpdateTestResult combines
                        // results.
                        qITestRP0.UpdateTestResult(TestResult.PASS);
                        qITestRP0.UpdateTestDesc("tester sent "+ listofrp4s.Count + " RP/4 packets");
                        qITest.AddTest(qITestRP0);

                        // The first 15 packets are kept in capture order. With 18 packets,
                        // RemoveRange(15, 3) drops indices 15 to 17; with exactly 15 it removes
                        // nothing.
                        listofrp4s.RemoveRange(15, listofrp4s.Count - 15);
                        foreach (QIMsg rp4 in listofrp4s)
                        {
                            // The response is searched for among the phase's messages and matched
                            // to this RP/4 packet through the REtype element.
                            QIMsg matchingmsg = ObjComm.objhelper.GetQImessageResponse(PowerTransfer.qIMsgs, rp4, MsgDecodedEnum.REtype);
                            if (matchingmsg == null)
                            {
                                // Each packet without a reply records Pass; the loop stops at the
                                // first packet that gets a reply, whose NA replaces that Pass.
                                qITestTReceived.UpdateTestResult(TestResult.PASS);
                                qITestTReceived.UpdateTestDesc("No response is observed for RP/4 packet at "+StaticHelpers.FormatTime(rp4.dStartTime, Units.MILLI));
                            }
                            else
                            {
                                qITestTReceived.TestResult = TestResult.NA;
                                qITestTReceived.UpdateTestDesc("Response obtained for RP/4 packet at " + StaticHelpers.FormatTime(rp4.dStartTime, Units.MILLI) + " is "+ matchingmsg.msgType);
                                break;
                            }
                        }
                        qITest.AddTest(qITestTReceived);
                    }
                    else
                    {
                        // Fewer than 15 RP/4 packets is reported as NA rather than FAIL.
                        qITestRP0.UpdateTestResult(TestResult.NA);
                        qITestRP0.UpdateTestDesc("Tester unable to send atleast 15 RP4 data packets");
                        qITest.AddTest(qITestRP0);
                    }
                }
                else
                {
                    // Only sub-result 1 is recorded on this path.
                    qiTestRetPir.UpdateTestDesc("BSUT unable to enter into Power Transfer phase with 15 RP packets..");
                    qiTestRetPir.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiTestRetPir);                    
                }
            }
            catch (Exception ex)
            {
                // Sub-results already added stay in the report, and the method still returns
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + ex?.ToString());
            }
            return isValidated;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> iStatusMessageElements = new List<StatusMessageElement>();

            // Expectation 1 matches a RET message through its REtype element, with no required
            // value.
            StatusMessageElement iStatusMessageElement1 = new StatusMessageElement(AppFrameWork.MsgType.RET, false, 1, MsgDecodedEnum.REtype, null)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };

            iStatusMessageElements.Add(iStatusMessageElement1);

            // Expectation 2 needs an RP value of 4, and its texts prompt the user to adjust the
            // coil until that packet appears.
            StatusMessageElement iStatusMessageElement2 = new StatusMessageElement(MsgType._24_bit_Received_Power, false, 2, MsgDecodedEnum.RP, 4)
            {
                strReceivedExpData = "Tester sent RP/4 data packet.",
                strNotreceivedExpData = "Tester yet to send RP/4 data packet, please adjust the coil!"
            };

            iStatusMessageElements.Add(iStatusMessageElement2);

            return new StatusMessage(iStatusMessageElements, 2);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }
    }

}
