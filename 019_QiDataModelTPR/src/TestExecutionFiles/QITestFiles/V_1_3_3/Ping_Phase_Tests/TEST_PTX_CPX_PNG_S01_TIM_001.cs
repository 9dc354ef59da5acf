/*
 * Runs a ping-phase timing test with the large coil, then grades the captured Qi message trace.
 * ExecuteTestcase starts the service. For a selected case it starts test case 4 in Section7, asks
 * the operator to place and then remove the large coil, waits for the ID packet named by
 * AddStatusMsgs, and stores the updated messages in a QIvalidationhelper. ValidateTest must run
 * after that. It grades the first stored helper through ValidateSubTest, which finds the power
 * transfer phase, times T_wake in the ping phase before it and checks for an ID packet there,
 * adding each sub-result to the test's result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
   internal class TEST_PTX_CPX_PNG_S01_TIM_001 : TCExecutionAbstract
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

            // Start_Service and Stop_Service bracket the run and are called with the same test id.
            // The stop call runs even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected case captures nothing, so qIvalidationhelpers stays empty and
            // ValidateTest reports FAIL_INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The coil is placed and then removed only after the test case has been started on
                // the tester, so the trace covers the whole power-up.
                ObjComm.StartTestCase_V_1_3(4, CoilType.LargeCoil, SectionID.Section7);                
                ObjComm.Pol_UserInteractions(TestAction.PlaceLargeCoil, CoilType.LargeCoil);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.LargeCoil);
                // Blocks until the status built by AddStatusMsgs (an ID packet) is met or the wait
                // ends. The messages are collected afterwards either way.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the messages gathered so far. ValidateTest reads only the first helper
                // in the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Required, CoilType.LargeCoil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return bPassed;
        }

        public override bool ValidateTest()
        {
            bool bPassed = false;

            if (qIvalidationhelpers.Count > 0)
            {
                bPassed=ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own current TestResult once ValidateSubTest has
                // added its sub-results to it.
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
                // The trailing numbers order the sub-results: T_wake is 1 and the ID check is 2.
                QITestResult QidTWAKE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T_wake", 1);
                QITestResult QidID = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Identification packet", 2);
                
                    QIPhaseControl SSPhasePacket = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 1);

                    if (SSPhasePacket!=null)
                    {

                        // The ping phase is looked up relative to the power transfer phase's
                        // index, so T_wake is measured in the ping that led into that phase.
                        QIPhaseControl PreviousPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, SSPhasePacket.index);

                        if (PreviousPhase != null)
                        {
                            // SSPacket gives the header start time and SIGStartpacket the packet
                            // start time. Both come from the first Signal_Strength packet of that
                            // ping phase. If either is missing, no T_wake sub-result is added.
                            QIMsg SSPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(PreviousPhase, MsgType.Signal_Strength, 1);
                            QIMsg SIGStartpacket = ObjComm.objhelper.GetExpectedPacketfromPhase(PreviousPhase, MsgType.Signal_Strength, 1);
                            if (SSPacket != null && SIGStartpacket != null)
                            {
                                double dWake = SSPacket.dStartheaderTime - SIGStartpacket.dStartTime;
                                // Rounding to 4 decimals sets the resolution of the window check.
                                // For example, a gap of 0.06392 s rounds to 0.0639 and passes. A
                                // gap of 0.06352 s rounds to 0.0635 and gives FAIL_INCONCLUSIVE.
                                dWake = Math.Round(dWake, 4);
                                if ((dWake >= 0.0638) && (dWake <= 0.0640))
                                    QidTWAKE.UpdateTestResult(TestResult.PASS);
                                else
                                    QidTWAKE.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);

                                ModuleHelperTPR.Map_TestResult_Index_Timing(QidTWAKE, SIGStartpacket.GlobalPktIndex, SIGStartpacket.dStartTime, SSPacket.dStartheaderTime);
                                QidTWAKE.UpdateTestDesc("Tester set Twake as " + StaticHelpers.FormatTime(dWake, Units.MILLI));
                                qITest.AddTest(QidTWAKE);
                            }
                        }
                        else
                        {
                            // A missing ping phase before power transfer is reported as
                            // inconclusive rather than as a device failure.
                            QidTWAKE.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                            QidTWAKE.UpdateTestDesc("Tester unable to send SS packet, Verify the setup and rerun");
                            qITest.AddTest(QidTWAKE);

                        }

                        // The ID packet is searched in the power transfer phase itself, not in the
                        // ping phase.
                        QIMsg IDPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(SSPhasePacket, MsgType.Identification, 1);
                        if (IDPacket != null)
                        {
                            QidID.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QidID, IDPacket.GlobalPktIndex, IDPacket.dStartTime, IDPacket.dStopTime);
                            QidID.UpdateTestDesc("Tester sent ID data packet at " +StaticHelpers.FormatTime(IDPacket.dStartTime,Units.MILLI));
                            qITest.AddTest(QidID);
                        }
                        else
                        {
                            QidID.UpdateTestResult(TestResult.FAIL);
                            QidID.UpdateTestDesc("TPR fails to send ID packet.");
                            qITest.AddTest(QidID);

                        }
                    
                    
                }
                else
                 {
                    // Without a power transfer phase only the ID sub-result is added, as FAIL, and
                    // no T_wake result is reported.
                    QidID.UpdateTestDesc("TPR fails to send ID packet.");
                    QidID.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(QidID);
                }
            }

            catch (Exception ex)
            {
                // Any exception is logged with the test id. Sub-results already added remain, and
                // the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.forced, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bPassed;
        }


        /// <summary>
        /// Builds the wait condition for ExecuteTestcase: one expected Identification message, with
        /// texts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> mselements = new List<StatusMessageElement>();
            StatusMessageElement mselement = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.ANY);
            mselement.strReceivedExpData = "Tester sent ID packet.";
            mselement.strNotreceivedExpData = "Tester yet to send ID packet!";
            mselements.Add(mselement);        
            return new StatusMessage(mselements, 1);
        }
    }
}
