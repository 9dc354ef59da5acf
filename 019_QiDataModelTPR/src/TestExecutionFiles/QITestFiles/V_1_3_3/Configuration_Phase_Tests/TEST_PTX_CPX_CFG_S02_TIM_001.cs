/*
 * Checks that the tester sends an identification packet and then a configuration packet, and
 * measures the time between them. ExecuteTestcase powers on and pings coil C1, waits for the two
 * packets that AddStatusMsgs lists, and keeps the capture as one QIvalidationhelper. ValidateTest
 * hands that helper to ValidateSubTest. ValidateSubTest finds a Communications_phase3 block and
 * reports whether the configuration packet was in it. It then passes both packets to
 * validateTimingbetweenMsgs to produce the T_Start result.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S02_TIM_001 : TCExecutionAbstract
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
            // Started before the selection check, so the closing Stop_Service runs in both cases.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // An unselected case adds no helper, and ValidateTest then reports Verify_Setup.
            if (testCase.TestResultObject.m_IsSelected)
            {                
                ObjComm.StartTestCase_V_1_3(3,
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
                // The capture is stored as the helper that ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.Coil_C1));
                
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // RT never changes, so the return value is false; results go into
            // testCase.TestResultObject.
            return RT;
        }

        public override bool ValidateTest()
        {
            bool RT = false;
            if (qIvalidationhelpers.Count > 0)
            {
                RT = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's own result after the sub-results have been added.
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
                QITestResult Test_Result_Ver = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet", 1);
                QITestResult Test_Result_Ver_TandD = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T_Start", 2);

                // The identification and configuration packets are both looked up inside this one
                // Communications_phase3 block.
                QIPhaseControl Communications_phase2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Communications_phase3, 0, 2);               
                if (Communications_phase2 != null)
                {
                    // pingPkt holds the identification-data packet, which is the start point for
                    // the timing check.
                    QIMsg pingPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Communications_phase2, MsgType.IDENTIFICATION_DATA, 1);
                    QIMsg CFGPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Communications_phase2, MsgType.BSUT_CONFIGURATION_DATA, 1);
                    // Only the configuration packet decides this result; a missing identification
                    // packet shows up only in the timing result.
                    if (CFGPkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_Result_Ver, CFGPkt.GlobalPktIndex,
                                                        CFGPkt.dStartTime, CFGPkt.dStopTime);
                        Test_Result_Ver.UpdateTestResult(TestResult.PASS);
                        Test_Result_Ver.UpdateTestDesc("Tester send Configuration packet at " + StaticHelpers.FormatTime(CFGPkt.dStartTime));
                        qITest.AddTest(Test_Result_Ver);

                    }
                    else
                    {
                        // A missing configuration packet is marked FAIL here, unlike the
                        // Verify_Setup used when no capture exists at all.
                        Test_Result_Ver.UpdateTestResult(TestResult.FAIL);
                        Test_Result_Ver.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and rerun");
                        qITest.AddTest(Test_Result_Ver);
                    }

                    // Runs whether or not either packet was found, so it receives null for a
                    // missing one; the timing result is added after it in both cases.
                    ObjComm.objhelper.validateTimingbetweenMsgs(Test_Result_Ver_TandD, pingPkt, CFGPkt, 21.9E-3, true, 0.1E-3, false);
                    qITest.AddTest(Test_Result_Ver_TandD);
                }
                else
                {
                    // Without the phase block only the packet result is added, and no T_Start
                    // result is produced.
                    Test_Result_Ver.UpdateTestResult(TestResult.FAIL);
                    Test_Result_Ver.UpdateTestDesc("Tester unable to send CFG packet,Verify the setup and re run");
                    qITest.AddTest(Test_Result_Ver);

                }
            }
            catch (Exception e)
            {
                // Exceptions are logged with the test id, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error_Type, testCase.TestId + "--> ValidateTest()" + e);
            }
            return Result;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // First expected element: identification data, with 1 as its third argument.
            StatusMessageElement SMM_mPingReply = new StatusMessageElement(MsgType.IDENTIFICATION_DATA, false, 1, MsgDecodedEnum.QI, null);
            SMM_mPingReply.strReceivedExpData = "Tester sent Identification data packet.";
            SMM_mPingReply.strNotreceivedExpData = "Tester yet to send Identification data packet, please adjust the coil!";
            statusMessageElements.Add(SMM_mPingReply);

            // Second expected element: configuration data, with 2 as its third argument.
            StatusMessageElement SMM_ResetDetach = new StatusMessageElement(MsgType.BSUT_CONFIGURATION_DATA, false, 2, MsgDecodedEnum.QI, null);
            SMM_ResetDetach.strReceivedExpData = "Tester sent configuration data packet.";
            SMM_ResetDetach.strNotreceivedExpData = "Tester yet to send configuration data packet, please adjust the coil!";
            statusMessageElements.Add(SMM_ResetDetach);
            // The list holds two elements, and 2 is passed as the count.
            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 2);
            return statusMessage;
        }
    }
}
