/*
 * Runs a configuration-phase check in which the tester sends one reserved packet type, picked at
 * random at run time, and the BSUT must detach afterwards. ExecuteTestcase keeps the picked type
 * in randomPacket, sends it as the first payload byte, and powers on and pings coil C1. It waits
 * for that packet and stores the capture for ValidateTest. ValidateSubTest locates the reserved
 * packet in the third communications phase and then times the BSUT's response: an S2P-low
 * assertion is preferred, with a detaching-registration message as the fallback. If neither
 * appears, T_terminate fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_ILL_048 : TCExecutionAbstract
    {
        List<byte> payload = new List<byte>();

        /// <summary>
        /// Shared between ExecuteTestcase, which assigns it, and AddStatusMsgs and ValidateSubTest,
        /// which read its first element, so the execute step has to come first.
        /// </summary>
        List<MsgType> randomPacket = new List<MsgType>();

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool RT = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // If the case is not selected, no helper is added, and ValidateTest later takes its
            // Verify_Setup branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                randomPacket = ObjComm.objhelper.getRandomReservedPacket(1);
                payload.Add((byte)randomPacket.First());
                // UpdatePayload supplies the bytes that follow the type byte, computed for the
                // same chosen type.
                payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomPacket.First()));
                
                ObjComm.StartTestCase_V_1_3(2,
                                                CoilType.Coil_C1,
                                                SectionID.RequirementTest,
                                                false,
                                                true,
                                                payload
                                                );
                ObjComm.Pol_UserInteractions(
                                    TestAction.Power_ON, CoilType.Coil_C1, true, true, false);
                ObjComm.Pol_UserInteractions(
                                    TestAction.Ping, CoilType.Coil_C1, true, true, false);
                // The status message is built at this point, so it already carries the randomly
                // chosen type.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.Coil_C1));
                
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // The returned value stays false; the pass or fail outcome lives in the test result
            // object.
            return RT;
        }

        public override bool ValidateTest()
        {
            bool RT = false;
            // Without a captured helper there is nothing to validate, so the case is marked
            // Verify_Setup with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated.
                RT = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Verify_Setup);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return RT;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Result = false;
            try
            {
                QITestResult qITestResult_AV = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved packet", 1);

                QITestResult qiTest_tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                double Tterminate = 0;

                // Only a Communications_phase3 block is searched for the reserved packet; if none
                // is found, ValidateIllegalPacketsTermination_ID handles the case.
                QIPhaseControl Idle_phase1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Communications_phase3);
                if (Idle_phase1 != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Idle_phase1, randomPacket.First(), 0);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_AV, Illegal_pkt.GlobalPktIndex,
                                                        Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Finding the reserved packet is itself a pass, with its index and start
                        // and stop times mapped onto the result.
                        qITestResult_AV.UpdateTestResult(TestResult.PASS);
                        qITestResult_AV.UpdateTestDesc("Tester sent Reserved packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        qITest.AddTest(qITestResult_AV);

                        // Takes the first S2P-low assertion, in list order, whose start is later
                        // than the reserved packet's start; null sends the search to detaching
                        // registration.
                        AssersionMsg Assertion = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.ASSERTION_S2P_LOW && x.dStartTime > Illegal_pkt.dStartTime);
                        if (Assertion != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTest_tterminate, Assertion, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback marker: the first detaching-registration message that
                            // starts after the reserved packet.
                            QIMsg Detachigntration = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.DETACHING_REGISTRATION && x.dStartTime > Illegal_pkt.dStartTime);
                            if (Detachigntration != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qiTest_tterminate, Detachigntration, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // No end marker after the reserved packet means the BSUT did not
                                // detach, which is recorded as FAIL.
                                qiTest_tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qiTest_tterminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        qITest.AddTest(qiTest_tterminate);
                    }
                    else
                    {
                        // The tester did not emit the packet, so only this setup result is added
                        // and no timing is attempted.
                        qITestResult_AV.UpdateTestResult(TestResult.Verify_Setup);
                        qITestResult_AV.UpdateTestDesc("Tester unable to send Reserved packet,Verify the setup and rerun");
                        qITest.AddTest(qITestResult_AV);
                    }
                }
                else
                {
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITestResult_AV, qIvalidationhelper, randomPacket.First().GetMsgLengthfromEnum());
                    qITest.AddTest(qITestResult_AV);
                }
            }
            catch (Exception e)
            {
                // An exception from any step, such as First() on an empty list, is logged with the
                // test id and leaves Result false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error_Type, testCase.TestId + " --> ValidateTest()" + e);
            }

            return Result;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement SMM_ResetDetach = new StatusMessageElement(randomPacket.First(), false, 1, MsgDecodedEnum.QI, null);
            SMM_ResetDetach.strReceivedExpData = "Tester sent Reserved packet.";
            SMM_ResetDetach.strNotreceivedExpData = "Tester yet to send Reserved packet, please adjust the coil!";
            statusMessageElements.Add(SMM_ResetDetach);

            
            // The single element is wrapped with a count of 1.
            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 1);
            return statusMessage;
        }
    }
}
