/*
 * Checks that the BSUT detaches within 53 ms of the end of the tester's identification packet.
 * ExecuteTestcase powers on and pings coil C1, waits for identification and configuration packets,
 * and keeps the capture as one QIvalidationhelper for ValidateTest. ValidateSubTest normally uses
 * the third communications phase. When a Control_Error message was captured, it anchors on the
 * fourth phase and steps back to the third phase before it. From the identification packet's stop
 * time, it measures to the first later S2P-low assertion or, failing that, to a
 * detaching-registration packet in a following Unknown_Invalid_Phase8 block. The interval is
 * recorded in milliseconds and compared with 53 ms.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_TIM_002 : TCExecutionAbstract
    {
        List<byte> payload = new List<byte>();
        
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
            // Started before the selection check, so the matching Stop_Service runs on both paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // An unselected case adds no helper, which sends ValidateTest to its Verify_Setup
            // branch.
            if (testCase.TestResultObject.m_IsSelected)
            {                
                ObjComm.StartTestCase_V_1_3(4,
                                                CoilType.Coil_C1,
                                                SectionID.RequirementTest,
                                                false,
                                                true
                                                );
                ObjComm.Pol_UserInteractions(
                                    TestAction.Power_ON, CoilType.Coil_C1, true, true, false);
                ObjComm.Pol_UserInteractions(
                                    TestAction.Ping, CoilType.Coil_C1, true, true, false);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This helper is the only one ValidateTest reads, at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.Coil_C1));
                
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return RT;
        }

        public override bool ValidateTest()
        {
            bool RT = false;
            if (qIvalidationhelpers.Count > 0)
            {
                RT = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result already held after ValidateSubTest has added its
                // sub-results.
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
                QITestResult Test_Result_Ver = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Identification packet", 1);
                QITestResult Test_Result_Ver_TandD = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_next + T_terminate", 2);

                List<QIMsg> IDPkt = new List<QIMsg>();        
                // On any path, at most one of TnextTterminate and TDetach is set, so TTotal below
                // equals whichever was measured.
                double TnextTterminate = 0;
                double TDetach = 0;
                double TTotal = 0;
                QIMsg Normal_RST_Pckt = null;
                Phase_Type phase_Type = Phase_Type.Communications_phase3;

                 // Any Control_Error message in the capture, taking the first in list order,
                 // switches the phase search to Communications_phase4.
                 QIMsg Permanent_Detach = qIvalidationhelper.qIMsgs.Find(s => s.msgType == MsgType.Control_Error);
                if (Permanent_Detach != null)
                {
                    phase_Type = Phase_Type.Communications_phase4;
                }

                QIPhaseControl Communications_phase3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, phase_Type, 0, 1);
                if (Communications_phase3 != null)
                {
                    // In the Control_Error case the phase4 block is only an anchor:
                    // GetPreviousQIPhase steps back from its index to the preceding
                    // Communications_phase3 block, where the identification packet is looked for.
                    if(Permanent_Detach!=null)
                        Communications_phase3 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Communications_phase3, Communications_phase3.index);

                    QIMsg ID = ObjComm.objhelper.GetExpectedPacketfromPhase(Communications_phase3, MsgType.IDENTIFICATION_DATA, 1);
                    if (ID != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_Result_Ver, ID.GlobalPktIndex,
                                                        ID.dStartTime, ID.dStopTime);
                        Test_Result_Ver.UpdateTestResult(TestResult.PASS);
                        Test_Result_Ver.UpdateTestDesc("Tester sent Identification packet at " + StaticHelpers.FormatTime(ID.dStartTime));
                        qITest.AddTest(Test_Result_Ver);

                        // First S2P-low assertion, in list order, whose start is after the
                        // identification packet's start.
                        AssersionMsg Assertion1 = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.ASSERTION_S2P_LOW && x.dStartTime > ID.dStartTime);
                        if (Assertion1 != null)
                        {
                            // Seconds from the identification stop to the assertion start.
                            // Example: a stop at 2.000 s and an assertion at 2.045 s give 0.045 s.
                            TnextTterminate = Assertion1.dStartTime - ID.dStopTime;
                            // Stored in milliseconds, so 0.045 s becomes 45, stamped with the
                            // identification packet's start time.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.IDENT_PKT_T_START, ID?.dStartTime.ToString(), TnextTterminate * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));

                        }
                        else
                        {
                            // Without an assertion, a phase8 block is looked up from the current
                            // phase's index, and a detaching-registration packet is searched for
                            // inside it.
                            QIPhaseControl Detach = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Unknown_Invalid_Phase8, Communications_phase3.index, 1);
                            QIMsg Detachigntration = Detach != null ? ObjComm.objhelper.GetExpectedPacketfromPhase(Detach, MsgType.DETACHING_REGISTRATION, 1) : null;
                            if (Detachigntration != null)
                            {
                                // Same interval, this time ending at the detaching-registration
                                // start; its measurement is stamped with that packet's start time.
                                TDetach = Detachigntration.dStartTime - ID.dStopTime;
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.IDENT_PKT_T_START, Detachigntration?.dStartTime.ToString(), TDetach * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));

                            }
                            else
                            {
                                // Neither end marker was found, so the timing result fails and the
                                // method returns at once, skipping the limit check.
                                Test_Result_Ver_TandD.UpdateTestResult(TestResult.FAIL);
                                Test_Result_Ver_TandD.UpdateTestDesc("BSUT failed to detach, T_next + T_terminate > 53ms");
                                qITest.AddTest(Test_Result_Ver_TandD);
                                return Result;
                            }
                        }

                        TTotal = TnextTterminate + TDetach;
                        // The limit is inclusive: 0.045 s passes, exactly 0.053 s passes, and
                        // 0.060 s fails.
                        if (TTotal <= 53E-3)
                            Test_Result_Ver_TandD.UpdateTestResult(TestResult.PASS);
                        else
                            Test_Result_Ver_TandD.UpdateTestResult(TestResult.FAIL);
                        // The description gives the measured total and the limit whatever the
                        // outcome.
                        Test_Result_Ver_TandD.UpdateTestDesc("Measured T_total = " + StaticHelpers.FormatTime(TTotal) + " Limits <=53 mS");
                        qITest.AddTest(Test_Result_Ver_TandD);
                    }
                    else
                    {
                        // No identification packet in the chosen phase is treated as a setup
                        // problem, and no timing result is added.
                        Test_Result_Ver.UpdateTestResult(TestResult.Verify_Setup);
                        Test_Result_Ver.UpdateTestDesc("Tester failed to send Identification packet, Verify the setup and rerun");
                        qITest.AddTest(Test_Result_Ver);
                    }
                }
                else
                {
                    // The same setup result is used when the phase block itself is not found.
                    Test_Result_Ver.UpdateTestResult(TestResult.Verify_Setup);
                    Test_Result_Ver.UpdateTestDesc("Tester failed to send Identification packet,Verify the set and re run");
                    qITest.AddTest(Test_Result_Ver);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged with the test id, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error_Type, testCase.TestId + "--> ValidateTest()" + e);
            }
            return Result;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // The wait also lists the configuration packet, although ValidateSubTest looks only
            // for the identification packet.
            StatusMessageElement SMM_mPingReply = new StatusMessageElement(MsgType.IDENTIFICATION_DATA, false, 1, MsgDecodedEnum.QI, null);
            SMM_mPingReply.strReceivedExpData = "Tester sent Identification data packet.";
            SMM_mPingReply.strNotreceivedExpData = "Tester yet to send Identification data packet, please adjust the coil!";
            statusMessageElements.Add(SMM_mPingReply);

            StatusMessageElement SMM_ResetDetach = new StatusMessageElement(MsgType.BSUT_CONFIGURATION_DATA, false, 2, MsgDecodedEnum.QI, null);
            SMM_ResetDetach.strReceivedExpData = "Tester sent configuration data packet.";
            SMM_ResetDetach.strNotreceivedExpData = "Tester yet to send configuration data packet, please adjust the coil!";
            statusMessageElements.Add(SMM_ResetDetach);
            // Two elements are listed, and 2 is passed as the count.
            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 2);
            return statusMessage;
        }
    }
}
