/*
 * Runs the second ping-phase timing test with the large coil, as test case 5 in Section7. The
 * capture path matches the other ping tests: start the service, place and remove the coil, wait
 * for a Signal Strength packet, and store the messages in a helper. ValidateSubTest then finds a
 * ping phase in the trace. It checks that the ping phase holds a Signal Strength packet and passes
 * T_wake grading to the shared ValidatepingPhase helper. Both sub-results land in the test's
 * result object, and ValidateTest must run after ExecuteTestcase has filled the helper list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
   internal class TEST_PTX_CPX_PNG_S01_TIM_002 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {


            bool bPassed = false;


            ObjComm.Start_Service(testCase.TestId.ToString());

            // When the case is not selected, no helper is stored and validation falls to
            // FAIL_INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {

                ObjComm.StartTestCase_V_1_3(5, CoilType.LargeCoil, SectionID.Section7);
                ObjComm.Pol_UserInteractions(TestAction.PlaceLargeCoil, CoilType.LargeCoil);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.LargeCoil);
                // Waits for the single Signal_Strength element from AddStatusMsgs before
                // snapshotting the messages.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Required, CoilType.LargeCoil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());



            return bPassed;
        }

        public override bool ValidateTest()
        {
            bool bPassed = false;

            // An empty helper list means no capture took place, so the whole case is marked
            // inconclusive.
            if (qIvalidationhelpers.Count > 0)
            {
                bPassed=ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return bPassed;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bPassed = false;
            try
            {
                // The Signal Strength check is sub-result 1 and T_wake is sub-result 2.
                QITestResult QidSS = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Signal Strength Packet", 1);
                QITestResult QidTWAKE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T_wake", 2);

                // The final argument is 2 here, where the power transfer lookups in the sibling
                // tests pass 1.
                QIPhaseControl pingPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, 0, 2);

                if (pingPhase != null)
                {
                    // The SS sub-result is tied to the first message of the ping phase whether or
                    // not an SS packet is found. If the phase holds no messages, First() throws,
                    // and the catch block logs the exception.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(QidSS,pingPhase.qIMsgs.First().GlobalPktIndex,pingPhase.qIMsgs.First().dStartTime,pingPhase.qIMsgs.First().dStopTime);

                    QIMsg SSPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(pingPhase, MsgType.Signal_Strength, 1);
                    if (SSPacket != null)
                    {
                        QidSS.UpdateTestResult(TestResult.PASS);
                        QidSS.UpdateTestDesc("TPR sent SIG data packet at " +StaticHelpers.FormatTime(SSPacket.dStartTime,Units.MILLI));
                        qITest.AddTest(QidSS);
                    }
                    else
                    {

                        QidSS.UpdateTestDesc("TPR cannot send its SIG data packet");
                        QidSS.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(QidSS);
                    }

                    // ValidatepingPhase sets QidTWAKE's result from the ping phase. The sub-result
                    // is then added whatever that result is.
                    ObjComm.objhelper.ValidatepingPhase(QidTWAKE, pingPhase, 70.1, 0.1);
                    qITest.AddTest(QidTWAKE);

                }
                else
                {
                    // Without a ping phase only the SS failure is added, and no T_wake result is
                    // reported.
                    QidSS.UpdateTestDesc("TPR cannot send its SIG data packet");
                    QidSS.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(QidSS);


                }

            }

            catch (Exception ex)
            {
                // Logs the exception with the test id. The method returns false, and any
                // sub-results already added are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.forced, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bPassed;
        }


        /// <summary>
        /// Builds the wait condition: one expected Signal_Strength message, with its received and
        /// not-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> mselements = new List<StatusMessageElement>();
            StatusMessageElement mselement = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.ANY);
            mselement.strReceivedExpData = "Tester sent Signal Strength packet.";
            mselement.strNotreceivedExpData = "Tester yet to send Signal Strength packet!";
            mselements.Add(mselement);
            return new StatusMessage(mselements, 1);
        }

    }

}
