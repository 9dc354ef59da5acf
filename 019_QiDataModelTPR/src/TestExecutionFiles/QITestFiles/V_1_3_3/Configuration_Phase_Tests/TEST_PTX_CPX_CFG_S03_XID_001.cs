/*
 * Runs one compliance test in which the tester is loaded with an XID_SENT token plus a payload for
 * the XidUsage message, the PRU is moved off the coil and back, and the captured messages are kept
 * for checking. ExecuteTestcase wraps the run in Start_Service and Stop_Service. When the test
 * case is selected, it appends one QIvalidationhelper built from Getupdatedmsgs to the shared
 * qIvalidationhelpers list. ValidateTest hands only the first entry of that list to
 * ValidateSubTest. ValidateSubTest finds the identification and configuration phase and adds up to
 * three numbered sub-reports, for the configuration packet, the Ext bit and the XID packet, to the
 * test result.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using AppFrameWork;

using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_XID_001:TCExecutionAbstract
         
    
    {
        public override bool ExecuteTestcase()
        {
            bool Exec = false;

            // The service is keyed by the test ID string; the matching Stop_Service below runs
            // whether or not the case is selected, so every start is paired with a stop.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
            // Execute supported and selected test cases
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Update PRU packet type to be  and execute test
                List<byte> payloadstoken = new List<byte>();
                // The token bytes come first and the XidUsage payload bytes are appended after
                // them, so the order of these two lines fixes the byte order sent to the tester.
                payloadstoken = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.XID_SENT);
                payloadstoken.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.XidUsage));
             
                // The run starts with the MsgStart packet type on the PTX_PTtoBS coil, and the
                // token list built above is handed over as the last argument.
                ObjComm.StartTestCase_V_1_3((int)PruPktTypes.MsgStart, CoilType.PTX_PTtoBS, SectionID.Section_2_6_5, false, true, payloadstoken); // Section 2.6.5
                // PRU moves away from the coil.
                ObjComm.Pol_UserInteractions(TestAction.MoveCoil, CoilType.PTX_PTtoBS, true, true, false);

                // PRU moves below the coil
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.PTX_PTtoBS, true, true, false);


                // This blocks until valid messages arrive or the one-minute delay runs out; unlike
                // the other tests, no status prompts are passed to the wait.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount);

                // This is a snapshot of the messages taken after the wait; ValidateTest reads only
                // index 0, so only the first snapshot added to this instance is ever validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Noneselected, CoilType.PTX_PTtoBS));

            }


            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return Exec;
        }

        public override bool ValidateTest()
        {
            bool Status = false;

            // An empty list means ExecuteTestcase skipped an unselected case or was never run, and
            // that is reported as BrivatraNotSupported with a re-run hint rather than FAIL.
            if (qIvalidationhelpers.Count > 0)
            {

                Status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // The result object's current TestResult is written back to it after
                // ValidateSubTest has added its sub-reports.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.BrivatraNotSupported);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return Status;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Exec = false;


            try
            {
                // The numbers 1 to 3 set the order of the sub-reports within the result.
                QITestResult test_report_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify configuration packet", 1);
                QITestResult test_report_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                QITestResult test_report_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Extended Identification packet", 3);

                // The configuration phase is looked up by phase type and Configuration message
                // type; the two zero arguments are passed unchanged to the helper.
                QIPhaseControl CfgPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Configuration);

                if (CfgPhase != null)
                {
                    QIMsg cfgPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CfgPhase, MsgType.Configuration);
                    // The XID packet is searched for inside the same phase, so an XidUsage packet
                    // captured outside this phase is not found.
                    QIMsg xidPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CfgPhase, MsgType.XidUsage);
                    if (cfgPkt != null) // Pass -> received correct packet 
                    {
                        // Mapping the packet index and its start and stop times ties the report to
                        // the captured packet.
                        test_report_1.Map_TestResult_Index_Timing(cfgPkt.GlobalPktIndex, cfgPkt.dStartTime, cfgPkt.dStopTime);

                        test_report_1.UpdateTestDesc("Tester sent configuration packet");

                        test_report_1.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(test_report_1, true);
                    }
                    else // Fail -> Did not receive PRU - Test Tool X5
                    {
                        test_report_1.UpdateTestResult(TestResult.FAIL);
                        test_report_1.UpdateTestDesc("Tester unable to send configuration packet ,Verify the setup and rerun");
                        qITest.AddTest(test_report_1, true);
                    }
                    // Validate Ext bit field

                    QIMsg expCfgpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CfgPhase, MsgType.Identification);
                    // The Ext bit check reads the Identification packet from the same phase and
                    // runs whatever the configuration-packet check found.
                    ObjComm.objhelper.VerifyIdentificationPacket(test_report_2, expCfgpkt, 1);
                    qITest.AddTest(test_report_2, true);


                    // A missing XID packet is treated as a setup problem, so it is reported as
                    // BrivatraNotSupported rather than FAIL.
                    if (xidPkt != null) // Pass -> received correct packet 
                    {
                        test_report_3.Map_TestResult_Index_Timing(xidPkt.GlobalPktIndex, xidPkt.dStartTime, xidPkt.dStopTime);
                        test_report_3.UpdateTestResult(TestResult.PASS);

                        // The packet start time is formatted in microseconds for the description.
                        test_report_3.UpdateTestDesc("Tester sent XID packet at " + StaticHelpers.FormatTime(xidPkt.dStartTime, Units.MICRO));

                        qITest.AddTest(test_report_3, true);
                    }
                    else // Not detected by tool
                    {
                        test_report_3.UpdateTestResult(TestResult.BrivatraNotSupported);
                        test_report_3.UpdateTestDesc("Tester unable able to send XID packet ,Verify the setup and rerun");
                        qITest.AddTest(test_report_3, true);
                    }


                }
                else
                {
                    // Without the phase, only report 3 is added, marked FAIL; reports 1 and 2
                    // never reach qITest.
                    test_report_3.UpdateTestResult(TestResult.FAIL);
                    test_report_3.UpdateTestDesc("Tester unable to send CFG data packet");
                    qITest.AddTest(test_report_3, true);
                }



               

            }
            catch (Exception ex)
            {

                // Any exception is logged with the test ID, and reports already added to qITest
                // stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return Exec;

        }
        /// <summary>
        /// This builds one status element that watches for XidUsage through the ExtendedIDBit
        /// decoded field, with the text shown while it is received or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listofSME = new List<StatusMessageElement>();

            StatusMessageElement sme1 = new StatusMessageElement(MsgType.XidUsage
                , false, 1, MsgDecodedEnum.ExtendedIDBit);
            sme1.strReceivedExpData = "Tester sent XID data packet.";
            sme1.strNotreceivedExpData = "Tester yet to send XID data packet, please adjust the coil!";

            listofSME.Add(sme1);

            return new StatusMessage(listofSME, 1);
        }
    }
}
