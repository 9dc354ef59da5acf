/*
 * Measures the spacing between successive RP/4 received-power packets in the power transfer phase.
 * ExecuteTestcase starts the service and, only for a selected test, sets up test case 12, prompts
 * for coil placement and a negative ping, waits up to the two-minute delay for a RET reply and an
 * RP/4 packet, and stores the capture. ValidateTest then passes the first stored capture to
 * ValidateSubTest. That method adds sub-results for entering the phase, for RP/4 presence, and for
 * the timing of each pair of neighbouring RP/4 packets.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    internal class TEST_PTX_CPX_POW_S11_RP4_003 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            // isPassed is never changed, so the result is judged only in ValidateTest.
            bool isPassed = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Test case 12 uses the same flag pair, false then true, as the RP/0 timing test.
                ObjComm.StartTestCase_V_1_3(12, CoilType.Type1, SectionID.Power_Transfer_Phase_Tests, false, true, null, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.MP_A1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PerformNegPing,CoilType.Type1);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The helper added here is the one ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return isPassed;
        }

        public override bool ValidateTest()
        {
            bool isValidated = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The verdicts are stored as sub-results on TestResultObject; the returned flag
                // stays false.
                isValidated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // FAIL here means ExecuteTestcase stored no capture.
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
                QITestResult qITestTReceived = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T received for RP/4 packets", 3);

                // This checks the shared list again rather than the helper that was passed in.
                // When the call comes from ValidateTest, the check is already true.
                if (qIvalidationhelpers.Count > 0)
                {
                    // The criteria 0, 5 and DataNone differ from those in the other power-transfer
                    // tests; a null result means the phase was not found.
                    QIPhaseControl PowerTransfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 5, AppFrameWork.MsgType.DataNone);
                    if (PowerTransfer != null)
                    {
                        qiTestRetPir.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(qiTestRetPir);
                        List<QIMsg> listOfRP0s = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PowerTransfer.qIMsgs, AppFrameWork.MsgType._24_bit_Received_Power);
                        List<QIMsg> listofrp4s = new List<QIMsg>();
                        foreach (QIMsg iMsg in listOfRP0s)
                        {
                            // The element is dereferenced without a null check. A packet without
                            // an RP element throws, and the catch block handles it before
                            // sub-results 2 and 3 are added.
                            QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(iMsg.iMsgElements, MsgDecodedEnum.RP);
                            // An RP/0 packet records FAIL on sub-result 2. Only values 0 and 4 are
                            // acted on.
                            if (element.DecodedVal == 0)
                            {
                                qITestRP0.UpdateTestResult(TestResult.FAIL);
                                qITestRP0.UpdateTestDesc("RP/0 packet is observed at" + StaticHelpers.FormatTime(iMsg.dStartTime, Units.MILLI));

                            }
                            else if (element.DecodedVal == 4)
                            {
                                listofrp4s.Add(iMsg);
                            }
                        }
                        // At least two RP/4 packets are needed to form one gap; with fewer,
                        // sub-result 2 is NA and sub-result 3 is never added.
                        if (listofrp4s.Count > 1)
                        {
                            // PASS is sent to the same object that may already hold an RP/0 FAIL,
                            // so the stored verdict depends on UpdateTestResult.
                            qITestRP0.UpdateTestResult(TestResult.PASS);
                            qITestRP0.UpdateTestDesc("tester sent " + listofrp4s.Count + " RP/4 packets");
                            qITest.AddTest(qITestRP0);
                            double diff = 0;

                            // n packets give n-1 gaps, and each gap writes its verdict and text to
                            // sub-result 3.
                            for (int i = 0; i < listofrp4s.Count-1; i++)
                            {
                                diff = listofrp4s[i+1].dStartTime - listofrp4s[i].dStartTime;
                                // Both bounds are exclusive. Start times 50.000 and 57.965 give a
                                // gap of 7.965, which passes; 50.000 and 57.977 give exactly
                                // 7.977, which fails. The single & still evaluates both
                                // comparisons and gives the same verdict that && would.
                                if (diff > 7.957 & diff < 7.977)
                                {
                                    qITestTReceived.UpdateTestResult(TestResult.PASS);
                                    // The limits text is appended directly after the formatted
                                    // gap, with no separator.
                                    qITestTReceived.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(listofrp4s[i].dStartTime, Units.MILLI) + " is " + StaticHelpers.FormatTime(diff, Units.MILLI) + "Limits[7.957S ~ 7.977S]");
                                }
                                else
                                {
                                    qITestTReceived.UpdateTestResult(TestResult.FAIL);
                                    qITestTReceived.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(listofrp4s[i].dStartTime, Units.MILLI) + " is " + StaticHelpers.FormatTime(diff, Units.MILLI) + "Limits[7.957S ~ 7.977S]");
                                }
                            }
                            qITest.AddTest(qITestTReceived);
                        }
                        else
                        {
                            // One RP/4 packet or none is reported as NA, and no timing result is
                            // recorded.
                            qITestRP0.UpdateTestResult(TestResult.NA);
                            qITestRP0.UpdateTestDesc("Tester unable to send 2 RP4 data packets");
                            qITest.AddTest(qITestRP0);
                        }
                    }
                    else
                    {
                        // Only sub-result 1 is recorded when the phase is missing.
                        qiTestRetPir.UpdateTestDesc("BSUT couldnot enter into Power Transfer phase with two RP data packets..");
                        qiTestRetPir.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qiTestRetPir);                        
                    }
                }
                else
                {
                    // This branch is reached only when ValidateSubTest is called with an empty
                    // capture list.
                    qiTestRetPir.UpdateTestResult(TestResult.FAIL);
                    qiTestRetPir.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    qITest.AddTest(qiTestRetPir);
                }
            }
            catch (Exception ex)
            {
                // After an exception, sub-results already added remain and the method returns
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + ex?.ToString());
            }
            return isValidated;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> iStatusMessageElements = new List<StatusMessageElement>();

            // Expectation 1 matches a RET reply through its REtype element, with no required
            // value.
            StatusMessageElement iStatusMessageElement1 = new StatusMessageElement(AppFrameWork.MsgType.RET, false, 1, MsgDecodedEnum.REtype, null)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };

            iStatusMessageElements.Add(iStatusMessageElement1);

            // Expectation 2 needs an RP packet whose RP value decodes to 4.
            StatusMessageElement iStatusMessageElement2 = new StatusMessageElement(AppFrameWork.MsgType._24_bit_Received_Power, false, 2, MsgDecodedEnum.RP, 4)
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
