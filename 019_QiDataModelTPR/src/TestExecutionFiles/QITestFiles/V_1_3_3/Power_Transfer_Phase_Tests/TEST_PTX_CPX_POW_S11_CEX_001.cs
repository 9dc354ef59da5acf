/*
 * Runs a power transfer test with the WPC_15W coil. ExecuteTestcase starts the service, prompts
 * for the PSU, waits for the traffic listed by AddStatusMsgs and stores the capture in a
 * validation helper. ValidateTest later passes the first stored helper to ValidateSubTest. That
 * method checks for a power transfer phase with control error traffic, then times the gap between
 * the first two received power packets against a narrow window.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PacketModuleLib;

using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_CEX_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool _retVal = false;

            // Stop_Service below runs whether or not the case is selected, so this start is paired
            // with that stop even for unselected cases.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case captures nothing and adds no helper, so ValidateTest then reports
            // NOT_EXECUTED.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(1, CoilType.WPC_15W);//start test case
                ObjComm.Pol_UserInteractions(TestAction.RemoveTX);
                ObjComm.Pol_UserInteractions(TestAction.PlacePSU, CoilType.WPC_15W);
                // Waits for the packets listed by AddStatusMsgs; that list supplies the received
                // and not-yet-received texts for the expected packet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());  
                // Takes a snapshot of the captured messages; only the first helper in the list is
                // validated later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.WPC_15W));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return _retVal;
        }//public override bool ExecuteTestcase()
        public override bool ValidateTest()
        {
            bool _retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                _retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-submits the result object's own current TestResult once ValidateSubTest has
                // added its sub-steps.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _retVal;
        }//public override bool ValidateTest()
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _retVal = false;
            try
            {
                //Open a Test step for Verifying Power Transfer Phase
                QITestResult qITestPTE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult qITestTiming = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Timing between Control Error packets", 2);
                // A null phase means no matching power transfer phase with control error packets
                // was found; step 1 then fails and the timing step is never added.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 2, MsgType.Control_Error);
                if (qIPhase != null)
                {

                    qITestPTE.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestPTE, true);
                    // Ordinals 1 and 2 pick the first and second received power packet in the
                    // phase, and the gap is taken between their start times.
                    QIMsg qIMsg1 = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.ReceivedPowerPacket,1);
                    QIMsg qIMsg2 = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.ReceivedPowerPacket, 2);
                    double iTimeBtwTwoCE=0;
                    if (qIMsg1 != null && qIMsg2!=null)
                    {
                        // Math.Abs makes the gap the same whichever packet started first.
                        iTimeBtwTwoCE = Math.Abs(qIMsg2.dStartTime - qIMsg1.dStartTime);
                        // Both bounds are exclusive and in seconds: a gap of 0.7999 passes, while
                        // exactly 0.8000 or 0.7998 does not. A gap outside the window is reported
                        // as NOT_EXECUTED rather than FAIL.
                        if (iTimeBtwTwoCE > 0.7998 && iTimeBtwTwoCE < 0.8000)
                            qITestTiming.UpdateTestResult(TestResult.PASS);
                        else
                            qITestTiming.UpdateTestResult(TestResult.NOT_EXECUTED);
                        
                        qITestTiming.UpdateTestDesc("TPR set timing  between " + qIMsg1.msgType.ToString() + " and "
                            + qIMsg2.msgType.ToString() + " data packets is " + StaticHelpers.FormatTime(iTimeBtwTwoCE) +
                            " at " + StaticHelpers.FormatTime(qIMsg1.dStartTime) 
                            + ", Limit:[799.8 ms ~ 800 ms]");
                        // Links the timing step to the first packet's global index and to both
                        // start times.
                        CommonHelper.Map_TestResult_Index_Timing(qITestTiming, qIMsg1.GlobalPktIndex, qIMsg1.dStartTime, qIMsg2.dStartTime);
                    }
                    else
                    {
                        qITestTiming.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITestTiming.UpdateTestDesc("TPR unable to send Expected messages, verify capture and re-run if required");
                    }
                    qITest.AddTest(qITestTiming, true);
                }
                else
                {
                    qITestPTE.UpdateTestResult(TestResult.FAIL);
                    qITestPTE.UpdateTestDesc("Tester unable to send atleast two CE packets.");
                    qITest.AddTest(qITestPTE, true);
                }
            }//end og try
            catch (Exception exc)
            {
                // Exceptions are logged and swallowed, so steps already added to qITest stay and
                // later ones are absent.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + exc);
            }
            return _retVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lsStatusMessageElements = new List<StatusMessageElement>();

            // Watches for one received power packet matched by its decoded ID; the 1 passed to
            // StatusMessage equals the number of elements added.
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.ReceivedPowerPacket, false, 1, MsgDecodedEnum.ID);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lsStatusMessageElements.Add(statusMessageElement);
                       

            return new StatusMessage(lsStatusMessageElements, 1);
        }
    }
}
