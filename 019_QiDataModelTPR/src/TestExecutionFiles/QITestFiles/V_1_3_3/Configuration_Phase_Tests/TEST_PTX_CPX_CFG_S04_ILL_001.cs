/*
 * Runs a test in which the tester sends a Control Error packet carrying random payload data, and
 * then measures T_terminate, the time the base station takes to end power transfer.
 * ExecuteTestcase builds a token from CE_SENT plus the random bytes and drives the PRU off the
 * coil and back. It waits with the prompts from AddStatusMsgs and stores one QIvalidationhelper.
 * ValidateTest passes the first stored helper to ValidateSubTest. ValidateSubTest finds the CE
 * packet in the power transfer phase and times termination, first from a coil-voltage assertion
 * after the packet and otherwise from the first later DD_CE message.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using AppFrameWork;

using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_ILL_001 : TCExecutionAbstract
    {
        /// <summary>
        /// This holds the random payload from the last run, and each selected ExecuteTestcase
        /// replaces it.
        /// </summary>
        List<byte> payload = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool Exec = false;
            

            ObjComm.Start_Service(testCase.TestId, null, false);
            // Execute supported and selected test cases
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Update PRU packet type to be CE and execute test
                payload = ObjComm.objhelper.getrandomData(1);
                // The CE_SENT enum value is the first byte, and the random payload bytes follow
                // it.
                List<byte> payloadtoken = new List<byte>(){ (byte)AdditionalTestcasesEnum_V_1_3.CE_SENT };
                payloadtoken.AddRange(payload);
                // Starts the PRU with the CeSent packet type on the PTX_PTtoBS coil, passing the
                // token.
                ObjComm.StartTestCase_V_1_3((int)PruPktTypes.CeSent, CoilType.PTX_PTtoBS, SectionID.Section_2_6_5, false, true, payloadtoken); 
                // PRU moves away from the coil.
                ObjComm.Pol_UserInteractions(TestAction.MoveCoil, CoilType.PTX_PTtoBS, true, true, false);

                // PRU moves below the coil
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.PTX_PTtoBS, true, true, false);
                
                // AddStatusMsgs is passed in, so the wait shows the CE received or
                // not-yet-received prompts.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Noneselected, CoilType.PTX_PTtoBS));
                
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return Exec;
        }
        public override bool ValidateTest()
        {
            bool Status = false;

            if (qIvalidationhelpers.Count > 0)
            {

                Status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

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

                QITestResult test_report_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult test_report_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);

                double dTterminate = 0.0d;
                // The power transfer phase is looked up with the arguments 0 and 1 passed
                // unchanged; whether it is found decides between packet timing and the fallback
                // check below.
                QIPhaseControl PwrTxPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 1);
                if (PwrTxPhase != null)
                {

                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PwrTxPhase, MsgType.Control_Error);
                    if (Illegal_pkt != null) // Pass -> received correct packet 
                    {
                        test_report_1.Map_TestResult_Index_Timing(Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        test_report_1.UpdateTestResult(TestResult.PASS);
                        test_report_1.UpdateTestDesc("Tester sent CE data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                        qITest.AddTest(test_report_1, true);

                        // Timing prefers a firmware Unprompted_CoilVtg_HIGH assertion whose start
                        // is strictly later than the CE start; Find returns the first match in
                        // list order.
                        AssersionMsg assertionmsgs = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Unprompted_CoilVtg_HIGH && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assertionmsgs != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(test_report_2, assertionmsgs, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            
                            // Without an assertion, the first DD_CE message in list order that
                            // starts after the CE packet marks the termination point.
                            QIMsg powerpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.DD_CE && x.dStartTime > Illegal_pkt.dStartTime);
                            if (powerpkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(test_report_2, powerpkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {

                                // If neither marker follows the CE packet, report 2 is marked FAIL
                                // with the 28 ms text.
                                test_report_2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                test_report_2.UpdateTestResult(TestResult.FAIL);
                            }
                            
                        }

                        // Report 2 is added only on this branch, so a run without a CE packet
                        // produces only report 1.
                        qITest.AddTest(test_report_2, true);

                    }
                    else // Fail -> Did not receive PRU 
                    {
                        // A CE packet missing from the phase is treated as a tester setup issue,
                        // not a FAIL.
                        test_report_1.UpdateTestResult(TestResult.BrivatraNotSupported);
                        test_report_1.UpdateTestDesc("Tester unable to send CE packet,Verify the setup and rerun");
                        qITest.AddTest(test_report_1, true);
                    }

                }
                else
                {
                    // Without a power transfer phase, termination is checked by the helper using
                    // the Control_Error message length, and only report 1 is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(test_report_1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Control_Error));
                    qITest.AddTest(test_report_1, true);

                }

            }
            catch (Exception ex)
            {

                // The exception is logged with the test ID; reports added before the throw remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return Exec;
            
        }
       
        /// <summary>
        /// This builds one status element that watches for Control_Error through the ExtendedIDBit
        /// field.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listofSME = new List<StatusMessageElement>();

            StatusMessageElement sme1 = new StatusMessageElement(MsgType.Control_Error
                , false, 1, MsgDecodedEnum.ExtendedIDBit);
            sme1.strReceivedExpData = "Tester sent CE data packet.";
            sme1.strNotreceivedExpData = "Tester yet to send CE data packet, please adjust the coil!";

            listofSME.Add(sme1);

            return new StatusMessage(listofSME, 1);
        }
    }
}
