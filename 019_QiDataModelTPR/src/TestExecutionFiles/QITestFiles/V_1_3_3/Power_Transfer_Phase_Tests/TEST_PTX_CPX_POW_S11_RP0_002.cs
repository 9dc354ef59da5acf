/*
 * Runs a power-transfer test in which the tester should send RP/0 received-power packets, then
 * grades their spacing from the captured traffic. ExecuteTestcase starts the service, and only if
 * the test is selected it sets up test case 10, prompts for coil placement and a negative ping,
 * waits for the expectations from AddStatusMsgs, and stores the capture. ValidateTest needs that
 * stored capture, so it must run after ExecuteTestcase. It hands the first capture to
 * ValidateSubTest, which records numbered sub-results on the test's result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    internal class TEST_PTX_CPX_POW_S11_RP0_002 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            // The outcome is not carried by this return value, because isPassed is never set;
            // grading happens in ValidateTest.
            bool isPassed = false;
            // Stop_Service runs whether or not the test is selected, so a deselected test opens
            // and closes the service without capturing anything.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(10, CoilType.Type1, SectionID.Power_Transfer_Phase_Tests, false, true, null, false);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.MP_A1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PerformNegPing, CoilType.Type1);
                // AddStatusMsgs tells the wait what to look for: a RET reply and an RP packet
                // whose RP value decodes to 0.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return isPassed;
        }

        public override bool ValidateTest()
        {
            bool isValidated = false;
            // An empty list means nothing was captured, for example because the test was not
            // selected, and it is reported as FAIL with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest writes its verdicts into TestResultObject through AddTest, so
                // its false return does not mean the test failed.
                isValidated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
                // Sub-result 1 is added in both branches; sub-results 2 and 3 are added only when
                // the phase is found.
                QITestResult qiTestRetPir = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult qITestRP0pkts = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 packets", 2);
                QITestResult qITestTReceived = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T_received for RP/0 packets", 3);
                // A null result means no power transfer phase matched the arguments 0, 0 and the
                // received-power type, so every packet check below is skipped.
                QIPhaseControl PowerTransfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, AppFrameWork.MsgType._24_bit_Received_Power);

                if (PowerTransfer != null)
                {
                    qiTestRetPir.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qiTestRetPir);
                    List<QIMsg> listOfRP0s = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PowerTransfer.qIMsgs, AppFrameWork.MsgType._24_bit_Received_Power);
                    List<QIMsg> listOfExpectedRP0s = new List<QIMsg>();
                    foreach (QIMsg iMsg in listOfRP0s)
                    {
                        // A packet without an RP element is skipped. Only a decoded value of
                        // exactly 0 counts as RP/0.
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(iMsg.iMsgElements, MsgDecodedEnum.RP);
                        if (element != null)
                            if (element.DecodedVal == 0)
                                listOfExpectedRP0s.Add(iMsg);
                    }

                    double diff = 0;
                    // Spacing needs two or more RP/0 packets, and in that case sub-result 2 is NA
                    // rather than PASS.
                    if (listOfExpectedRP0s.Count > 1)
                    {
                        qITestRP0pkts.UpdateTestResult(TestResult.NA);
                        qITestRP0pkts.UpdateTestDesc("Tester sent " + listOfExpectedRP0s.Count + " RP/0 packets");
                        // Each neighbouring pair is compared, so n packets give n-1 gaps, and
                        // every gap updates the same sub-result 3.
                        for (int i = 0; i < listOfExpectedRP0s.Count - 1; i++)
                        {
                            diff = listOfExpectedRP0s[i + 1].dStartTime - listOfExpectedRP0s[i].dStartTime;
                            // Both bounds are exclusive. Start times 100.000 and 124.005 give a
                            // gap of 24.005, which passes; 100.000 and 124.016 give exactly
                            // 24.016, which fails.
                            if (diff > 23.994 && diff < 24.016)
                                qITestTReceived.UpdateTestResult(TestResult.PASS);
                            else
                                qITestTReceived.UpdateTestResult(TestResult.FAIL);

                            qITestTReceived.UpdateTestDesc("Measured T_received is " + StaticHelpers.FormatTime(diff, Units.MILLI) +" observed at "+ StaticHelpers.FormatTime(listOfExpectedRP0s[i].dStartTime, Units.MILLI));
                        }
                    }
                    else if (listOfExpectedRP0s.Count == 1)
                    {
                        qITestRP0pkts.UpdateTestResult(TestResult.PASS);
                        qITestRP0pkts.UpdateTestDesc("Tester sent one RP/0 packet");
                        qITestTReceived.UpdateTestResult(TestResult.PASS);
                        qITestTReceived.UpdateTestDesc("Tester sent only one RP/0 packet");
                    }
                    else
                    {
                        qITestRP0pkts.UpdateTestResult(TestResult.FAIL);
                        qITestRP0pkts.UpdateTestDesc("Tester unable to send RP/0 packets.");
                        qITestTReceived.UpdateTestResult(TestResult.FAIL);
                    }
                    qITest.AddTest(qITestRP0pkts);
                    qITest.AddTest(qITestTReceived);
                }
                else
                {
                    qiTestRetPir.UpdateTestDesc("BSUT couldnot enter Power Transfer Phase with atleast 1 RP Packet..");
                    qiTestRetPir.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiTestRetPir);                    
                }
            }
            catch (Exception ex)
            {
                // Sub-results already added are kept, any later ones are lost, and the log entry
                // is labelled ValidateTest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + ex?.ToString());
            }
            return isValidated;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> iStatusMessageElements = new List<StatusMessageElement>();

            // Expectation 1 matches a RET message through its REtype element and asks for no
            // particular decoded value.
            StatusMessageElement iStatusMessageElement1 = new StatusMessageElement(AppFrameWork.MsgType.RET, false, 1, MsgDecodedEnum.REtype, null)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };

            iStatusMessageElements.Add(iStatusMessageElement1);

            // Expectation 2 needs an RP value of 0. Each element holds one text for when the
            // packet has been received and one for when it is still awaited.
            StatusMessageElement iStatusMessageElement2 = new StatusMessageElement(AppFrameWork.MsgType._24_bit_Received_Power, false, 2, MsgDecodedEnum.RP, 0)
            {
                strReceivedExpData = "Tester sent RP/0 data packet.",
                strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!"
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
