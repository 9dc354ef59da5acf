/*
 * Runs a test in which the tester sends an End Power Transfer packet, and then measures how long
 * the base station takes to terminate. ExecuteTestcase loads the EPT token, moves the PRU off the
 * coil and back, waits with prompts from AddStatusMsgs, and stores one QIvalidationhelper.
 * ValidateTest passes the first stored helper to ValidateSubTest. ValidateSubTest looks for the
 * EPT packet in the power transfer phase and checks that its Reason field decodes to zero. It then
 * times termination from the first later coil-voltage assertion, or failing that from the first
 * later DD_CE message.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using AppFrameWork;

using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_ILL_003 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool Exec = false;


            ObjComm.Start_Service(testCase.TestId, null, false);
            // Execute supported and selected test cases
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payloadtoken = new List<byte>();
                // Only the decoded EPT token is sent, with no payload appended.
                payloadtoken = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EPT);
                
                // Starts the PRU with the CeSent packet type on the PTX_PTtoBS coil, passing the
                // EPT token.
                ObjComm.StartTestCase_V_1_3((int)PruPktTypes.CeSent, CoilType.PTX_PTtoBS, SectionID.Section_2_6_5, false, true, payloadtoken); // Section 2.6.5
                // PRU moves away from the coil.
                ObjComm.Pol_UserInteractions(TestAction.MoveCoil, CoilType.PTX_PTtoBS, true, true, false);

                // PRU moves below the coil
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.PTX_PTtoBS, true, true, false);


                // AddStatusMsgs supplies the EPT prompts shown while waiting.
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

                QITestResult test_report_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT packet", 1);
                QITestResult test_report_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);


                double dTterminate = 0.0d;
                // CfgPhase holds the power transfer phase here, found with the arguments 0 and 1.
                QIPhaseControl CfgPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 1);

                if (CfgPhase != null)
                {
                    // The EPT packet is searched for only inside that phase.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CfgPhase, MsgType.End_Power_Transfer);
                    if (Illegal_pkt != null) // Pass -> received correct packet 
                    {
                        test_report_1.Map_TestResult_Index_Timing(Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // The Reason field decides the result: a decoded value of 0 passes, and
                        // any other value is reported as BrivatraNotSupported.
                        QIMsgElement token = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Reason);
                        if (token.DecodedVal == 0x0)
                        {
                            test_report_1.UpdateTestResult(TestResult.PASS);
                            test_report_1.UpdateTestDesc("Tester sent EPT/null data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                        }
                        else
                        {
                            test_report_1.UpdateTestResult(TestResult.BrivatraNotSupported);
                            test_report_1.UpdateTestDesc("Tester unable to send EPT/null data packet");
                        }
                       
                        qITest.AddTest(test_report_1, true);

                        // Timing prefers the first Unprompted_CoilVtg_HIGH assertion that starts
                        // strictly after the EPT packet.
                        AssersionMsg assertionmsgs = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Unprompted_CoilVtg_HIGH && x.dStartTime > Illegal_pkt.dStartTime);
                        if (assertionmsgs != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(test_report_2, assertionmsgs, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {

                            // The fallback marker is the first DD_CE message in list order that
                            // starts after the EPT packet.
                            QIMsg powerpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.DD_CE && x.dStartTime > Illegal_pkt.dStartTime);
                            if (powerpkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(test_report_2, powerpkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {

                                // If neither marker follows the packet, report 2 is marked FAIL
                                // with the 28 ms text.
                                test_report_2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                test_report_2.UpdateTestResult(TestResult.FAIL);
                            }

                        }

                        // Report 2 is added only when the EPT packet was found, so a missing
                        // packet yields only report 1.
                        qITest.AddTest(test_report_2, true);

                    }
                    else // Fail -> Did not receive PRU 
                    {
                        // A missing EPT packet is treated as a tester setup issue.
                        test_report_1.UpdateTestResult(TestResult.BrivatraNotSupported);
                        test_report_1.UpdateTestDesc("Tester unable to send EPT packet,Verify the setup and rerun");
                        qITest.AddTest(test_report_1, true);
                    }

                }
                else
                {
                    // Without a power transfer phase, termination is checked by the helper using
                    // the End_Power_Transfer message length, and only report 1 is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(test_report_1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.End_Power_Transfer));

                    qITest.AddTest(test_report_1, true);
                }

            }
            catch (Exception ex)
            {

                // The exception is logged with the test ID, and sub-reports already added remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return Exec;

        }

        /// <summary>
        /// This builds one status element that watches for End_Power_Transfer through the
        /// ExtendedIDBit field.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listofSME = new List<StatusMessageElement>();

            StatusMessageElement sme1 = new StatusMessageElement(MsgType.End_Power_Transfer
                , false, 1, MsgDecodedEnum.ExtendedIDBit);
            sme1.strReceivedExpData = "Tester sent EPT data packet.";
            sme1.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            listofSME.Add(sme1);

            return new StatusMessage(listofSME, 1);
        }
    }
}
