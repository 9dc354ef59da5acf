/*
 * Runs a test in which the tester sends a Signal Strength packet in place of the Identification
 * packet, and then measures how long the base station takes to terminate. ExecuteTestcase loads
 * the KSEND token, moves the PRU off the coil and back, waits with prompts from AddStatusMsgs, and
 * stores one QIvalidationhelper. ValidateSubTest confirms that a configuration phase exists. It
 * then searches all captured messages for a Signal Strength, Identification, Signal Strength
 * sequence and takes the trailing Signal Strength packet of the last match. That packet's
 * test-tool value is checked, and T_terminate is derived from the first coil-voltage assertion or
 * DD_CE message after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using AppFrameWork;

using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_ILL_002 : TCExecutionAbstract
    {

        public override bool ExecuteTestcase()
        {
            bool Exec = false;

            ObjComm.Start_Service(testCase.TestId, null, false);
            // Execute supported and selected test cases
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Update PRU packet type to be Illegal packet and execute test

                List<byte> payloadtoken = new List<byte>();
                // Only the decoded KSEND token is sent; no extra payload bytes are appended.
                payloadtoken = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.KSEND);

                // Starts the PRU with the CeSent packet type on the PTX_PTtoBS coil, passing the
                // token.
                ObjComm.StartTestCase_V_1_3((int)PruPktTypes.CeSent, CoilType.PTX_PTtoBS, SectionID.Section_2_6_5, false, true, payloadtoken); // Section 2.6.5
                // PRU moves away from the coil.
                ObjComm.Pol_UserInteractions(TestAction.MoveCoil, CoilType.PTX_PTtoBS, true, true, false);

                // PRU moves below the coil
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.PTX_PTtoBS, true, true, false);
                
                // AddStatusMsgs supplies the Signal Strength prompts shown during the wait.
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

                // Only the first stored helper is validated.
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

                QITestResult test_report_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Signal strength packet", 1);
                QITestResult test_report_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);

                double dTterminate = 0.0d;
                // The phase lookup here only decides which branch runs; the sequence search below
                // covers the full qIMsgs list, not just this phase.
                QIPhaseControl CfgPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1);
                
              
                if (CfgPhase != null)
                {
                    // The pattern order matters: a Signal Strength packet, then an Identification
                    // packet, then another Signal Strength packet.
                    List<MsgType> types = new List<MsgType>() { MsgType.Signal_Strength, MsgType.Identification, MsgType.Signal_Strength };

                    // Each inner list is one occurrence of the pattern in the captured messages;
                    // an empty outer list sends control to the termination fallback below.
                    List<List<QIMsg>> illegalMsgSequence = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs,
                        types);
                    if (illegalMsgSequence.Count > 0)
                    {
                        // The last occurrence is used, and element 1 is its Identification
                        // message, so the match is the Signal Strength packet starting after it;
                        // an inner list with fewer than two items makes the indexer throw, and the
                        // catch below logs it.
                        QIMsg Illegal_pkt = illegalMsgSequence.Last().Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > illegalMsgSequence.Last()[1].dStartTime);
                        if (Illegal_pkt != null) // Pass -> received correct packet 
                        {
                            test_report_1.Map_TestResult_Index_Timing(Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);


                            // The tester's data value is read from the packet's decoded elements
                            // by the TestTool_DataValue key.
                            QIMsgElement token = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.TestTool_DataValue);
                            // A decoded value of 0xE2 passes; any other value is reported as
                            // BrivatraNotSupported with the same wording, and the description
                            // prints ParamValue in hex.
                            if (token.DecodedVal == 0xE2)
                            {
                                test_report_1.UpdateTestResult(TestResult.PASS);
                                test_report_1.UpdateTestDesc("Tester sent SS data packet with payload as 0x" + token.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                            }
                            else
                            {
                                test_report_1.UpdateTestResult(TestResult.BrivatraNotSupported);
                                test_report_1.UpdateTestDesc("Tester sent SS data packet with payload as 0x" + token.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO));
                            }

                            qITest.AddTest(test_report_1, true);

                            // Termination timing prefers the first Unprompted_CoilVtg_HIGH
                            // assertion starting after the illegal packet.
                            AssersionMsg assertionmsgs = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Unprompted_CoilVtg_HIGH && x.dStartTime > Illegal_pkt.dStartTime);
                            if (assertionmsgs != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(test_report_2, assertionmsgs, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {

                                // The fallback marker is the first DD_CE message in list order
                                // that starts after the illegal packet.
                                QIMsg powerpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.DD_CE && x.dStartTime > Illegal_pkt.dStartTime);
                                if (powerpkt != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(test_report_2, powerpkt, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {

                                    // If neither marker exists, report 2 is marked FAIL.
                                    test_report_2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    test_report_2.UpdateTestResult(TestResult.FAIL);
                                }

                            }

                            // Report 2 is added only when the illegal packet was found.
                            qITest.AddTest(test_report_2, true);


                        }
                        else // Fail -> Did not receive PRU 
                        {
                            test_report_1.UpdateTestResult(TestResult.BrivatraNotSupported);
                            test_report_1.UpdateTestDesc("Tester unable to send Signal strength packet in place of Identification packet,Verify the setup and rerun");
                            qITest.AddTest(test_report_1, true);
                        }
                    }
                    else
                    {
                        // With no matching sequence, termination is checked by the helper using
                        // the Signal_Strength message length.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(test_report_1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Signal_Strength));

                        qITest.AddTest(test_report_1, true);
                    }

                }
                else
                {
                    // A missing configuration phase is reported as BrivatraNotSupported, and no
                    // timing report is added.
                    test_report_1.UpdateTestResult(TestResult.BrivatraNotSupported);
                    test_report_1.UpdateTestDesc("Tester unable to enter configuration phase, Verify the setup and rerun");
                    qITest.AddTest(test_report_1, true);

                }

            }
            catch (Exception ex)
            {

                // Exceptions, including the index or null-reference cases above, are logged with
                // the test ID.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return Exec;

        }
        /// <summary>
        /// This builds one status element that watches for Signal_Strength through the
        /// ExtendedIDBit field.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listofSME = new List<StatusMessageElement>();

            StatusMessageElement sme1 = new StatusMessageElement(MsgType.Signal_Strength
                , false, 1, MsgDecodedEnum.ExtendedIDBit);
            sme1.strReceivedExpData = "Tester sent SS data packet.";
            sme1.strNotreceivedExpData = "Tester yet to send SS data packet, please adjust the coil!";

            listofSME.Add(sme1);
            return new StatusMessage(listofSME, 1);
        }
    }
}
