/*
 * Runs a test case in which the tester is expected to send three foreign object detection packets,
 * then grades them and the replies to the second and third. ExecuteTestcase starts the service and
 * the test case, then drives the coil interactions. It waits for the status entries built by
 * AddStatusMsgs and stores the captured messages in the inherited qIvalidationhelpers list before
 * stopping the service. ValidateTest must run afterwards: it passes the first stored capture to
 * ValidateSubTest, which appends up to three numbered sub-results to the test result object.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using QiDataModelTPR;
using TelroTraTPR;
using System.Xml.Schema;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// State shared between execution and validation lives only in the inherited
    /// qIvalidationhelpers list: ExecuteTestcase adds one capture and ValidateTest reads index 0.
    /// </summary>
    class TEST_PTX_CPX_NEG_S08_FOD_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool retval = false;
            // The service is started before the selection check, so the Stop_Service call at the
            // end runs for selected and unselected cases alike.
            ObjComm.Start_Service(testCase.TestId,null,false);
            // Only a selected case drives the hardware and stores a capture; an unselected one
            // leaves qIvalidationhelpers empty, which ValidateTest reports as Invalid.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Passes the value 15 and the three PTX coil flags combined with bitwise OR, in
                // the negotiation protocol section.
                ObjComm.StartTestCase_V_1_3(15, CoilType.PTX2 | CoilType.PTX1 | CoilType.PTX0, SectionID.NEGOTIATION_PROTOCOL, false, true);
                // CTRLX on PTO comes before PLACE on the three PTX coils; the capture starts only
                // after both interactions.
                ObjComm.Pol_UserInteractions(TestAction.CTRLX, CoilType.PTO, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PLACE, CoilType.PTX2 | CoilType.PTX1 | CoilType.PTX0, true, true, false);
                // after putting the service in TC excuation state, wait for expected quiet packets for time_specified in TC file
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Getupdatedmsgs is read after the wait, so the helper holds the messages gathered
                // while waiting; it is tagged as the Normal subtest for the same coil flags.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, CoilType.PTX2 | CoilType.PTX1 | CoilType.PTX0));

            }

            //title command This command will stop the service,please ensure service is right condition 
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return retval;
        }
        public override bool ValidateTest()
        {
            bool retval = false;
            // An empty list means execution stored no capture, for example because the case was
            // not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result after ValidateSubTest has appended its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retval;
           
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            try
            {
               
                // The three sub-results are numbered 1 to 3: the packet sequence, then the reply
                // to FOD/2, then the reply to FOD/3.
                QITestResult TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the inserted sequence", 1);
                QITestResult TestResults2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the logged Response of FOD_02", 2);
                QITestResult TestResults3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the logged Response of FOD_03", 3);
              
                #region validate_Inserted_seq            

                // Finds a power transfer phase holding a foreign object detection message matched
                // on Q_FOD_TYPE with the value 3; the packet and response lookups below search
                // only that phase's messages, and a null result leaves only sub-result 1 reported.
                var neqotationphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Q_FOREIGN_OBJECT_DETECTION, 3, MsgDecodedEnum.Q_FOD_TYPE, false);

                if (neqotationphase != null)
                {
                    QIMsg fodRF = null;
                    QIMsg fodPkt2 = null;
                    QIMsg fodPkt3 = null;
                    // The values 1, 2 and 3 on Q_FOD_TYPE select the packets that the result texts
                    // call FOD/rf, FOD/2 and FOD/3.
                    fodRF = ObjComm.objhelper.GetExpectedQIMessage(neqotationphase.qIMsgs, MsgType.Q_FOREIGN_OBJECT_DETECTION, MsgDecodedEnum.Q_FOD_TYPE, 1);
                    fodPkt2 = ObjComm.objhelper.GetExpectedQIMessage(neqotationphase.qIMsgs, MsgType.Q_FOREIGN_OBJECT_DETECTION, MsgDecodedEnum.Q_FOD_TYPE,2);
                    fodPkt3 = ObjComm.objhelper.GetExpectedQIMessage(neqotationphase.qIMsgs, MsgType.Q_FOREIGN_OBJECT_DETECTION, MsgDecodedEnum.Q_FOD_TYPE, 3);
                    // The checks are nested, so the first missing packet decides the single
                    // Invalid sub-result that is added; for example, FOD/rf found and FOD/2
                    // missing adds only sub-result 2.
                    if (fodRF != null)
                    {
                        if (fodPkt2 != null)
                        {
                            if (fodPkt3 != null)
                            {
                                List<MsgType> lstOfExpctdMsgOrder = new List<MsgType>();
                                // The order check runs over the whole capture, not just the phase,
                                // looking for three foreign object detection messages in a row;
                                // the out list returns the expected types that were not matched.
                                List<QIMsg> lstOfQImsg = ObjComm.objhelper.GetQImsgSequencefromList(qIvalidationhelper.qIMsgs, new List<MsgType> { MsgType.Q_FOREIGN_OBJECT_DETECTION, MsgType.Q_FOREIGN_OBJECT_DETECTION, MsgType.Q_FOREIGN_OBJECT_DETECTION }, out lstOfExpctdMsgOrder, 0, true);
                                // An empty remainder means all three were found in order; any
                                // leftover type marks the sequence Invalid.
                                if (lstOfExpctdMsgOrder.Count == 0)
                                {
                                    TestResult1.UpdateTestResult(TestResult.PASS);
                                    TestResult1.UpdateTestDesc("Tester sent the seqence of QImessages i.e, FOD/rf FOD2 FOD3", -1);
                                }
                                else
                                {
                                    TestResult1.UpdateTestResult(TestResult.Invalid);
                                    TestResult1.UpdateTestDesc("Tester unable to send the seqence of QImessages i.e, FOD/rf FOD2 FOD3", -1);
                                }
                                // Adding sub-result 1 before the response checks keeps the report
                                // in the order 1, 2, 3.
                                qITest.AddTest(TestResult1, true);

                                // Looks up, within the phase, the message that answers FOD/2,
                                // keyed on the generic negotiation response type.
                                QIMsg fod2Resp = ObjComm.objhelper.GetQImessageResponse(neqotationphase.qIMsgs, fodPkt2, MsgDecodedEnum.Q_GENERIC_NEG_RESPONSE_TYPE);
                                if (fod2Resp != null)
                                {
                                    // An acknowledgement passes, and a negotiation timeout, error
                                    // or warning fails; the response type text and timing are
                                    // recorded in both cases.
                                    if (fod2Resp.msgType == MsgType.Q_ACKNOWLEDGEMENT)
                                        TestResults2.UpdateTestResult(TestResult.PASS);
                                    else if (fod2Resp.msgType == MsgType.Q_NEGOTIATION_TIMEOUT || fod2Resp.msgType == MsgType.Q_NEGOTIATION_ERROR || fod2Resp.msgType == MsgType.Q_NEGOTIATION_WARNING)
                                        TestResults2.UpdateTestResult(TestResult.FAIL);                                                                       

                                    TestResults2.UpdateTestDesc("Response for FOD/2 packet is " + fod2Resp.msgType.ToString(), -1);
                                    // Ties the sub-result to the response's global packet index
                                    // and start and stop times.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TestResults2, fod2Resp.GlobalPktIndex, fod2Resp.dStartTime, fod2Resp.dStopTime);
                                }
                                else
                                {
                                    TestResults2.UpdateTestResult(TestResult.Invalid);
                                    TestResults2.UpdateTestDesc("No response was generated for FOD/2 packet, verify the setup and rerun",-1);
                                }
                                qITest.AddTest(TestResults2, true);

                                // The same response check is repeated for FOD/3 against the same
                                // phase messages.
                                QIMsg fod3Resp = ObjComm.objhelper.GetQImessageResponse(neqotationphase.qIMsgs, fodPkt3, MsgDecodedEnum.Q_GENERIC_NEG_RESPONSE_TYPE);
                                if (fod3Resp != null)
                                {
                                    if (fod3Resp.msgType == MsgType.Q_ACKNOWLEDGEMENT)
                                        TestResults3.UpdateTestResult(TestResult.PASS);
                                    else if (fod3Resp.msgType == MsgType.Q_NEGOTIATION_TIMEOUT || fod3Resp.msgType == MsgType.Q_NEGOTIATION_ERROR || fod3Resp.msgType == MsgType.Q_NEGOTIATION_WARNING)
                                        TestResults3.UpdateTestResult(TestResult.FAIL);                                    

                                    TestResults3.UpdateTestDesc("Response for FOD/3 packet is " + fod3Resp.msgType.ToString(),-1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TestResults3, fod3Resp.GlobalPktIndex, fod3Resp.dStartTime, fod3Resp.dStopTime);
                                }
                                else
                                {
                                    TestResults3.UpdateTestResult(TestResult.Invalid);
                                    TestResults3.UpdateTestDesc("No response was generated for FOD/3 packet, verify the setup and rerun",-1);
                                }
                                qITest.AddTest(TestResults3, true);

                            }
                            else
                            {
                                // FOD/rf and FOD/2 were found but FOD/3 was not, so only
                                // sub-result 3 is reported.
                                TestResults3.UpdateTestResult(TestResult.Invalid);
                                TestResults3.UpdateTestDesc("Tester unable to send FOD/3 packet,Verify the set up and rerun",-1);
                                qITest.AddTest(TestResults3, true);
                            }
                        }
                        else
                        {
                            TestResults2.UpdateTestResult(TestResult.Invalid);
                            TestResults2.UpdateTestDesc("Tester unable to send FOD/2 packet,Verify the set up and rerun",-1);
                            qITest.AddTest(TestResults2, true);
                        }
                    }
                    else
                    {
                        TestResult1.UpdateTestResult(TestResult.Invalid);
                        TestResult1.UpdateTestDesc("Tester unable to send FOD/1 packet,Verify the set up and rerun",-1);
                        qITest.AddTest(TestResult1, true);
                    }
                }
                else
                {
                    // No matching phase was found, so the single report goes on sub-result 1.
                    TestResult1.UpdateTestResult(TestResult.Invalid);
                    TestResult1.UpdateTestDesc("Tester unable to send sequnce of FOD/rf - FOD/2 - FOD/3 packets, Verify the setup and rerun", -1);
                    qITest.AddTest(TestResult1, true);
                }
                #endregion              
            }

            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown; sub-results already added to qITest stay in
                // place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }

            return retval;
        }

        /// <summary>
        /// Builds the status entries that waitforvalidMsgs watches: three foreign object detection
        /// entries with the values 1 to 3, each with texts for received and not yet received. The
        /// count 3 passed to StatusMessage equals the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
                
            StatusMessageElement ele1 = new StatusMessageElement(MsgType.Q_FOREIGN_OBJECT_DETECTION, false, 1, MsgDecodedEnum.Q_GENERIC_NEG_RESPONSE_TYPE);
            ele1.strReceivedExpData = "Tester sent FOD/rf data packet.";
            ele1.strNotreceivedExpData = "Tester yet to send FOD/rf data packet, please adjust the coil!";
            elements.Add(ele1);

            StatusMessageElement ele2 = new StatusMessageElement(MsgType.Q_FOREIGN_OBJECT_DETECTION, false, 2, MsgDecodedEnum.Q_GENERIC_NEG_RESPONSE_TYPE);
            ele2.strReceivedExpData = "Tester sent FOD/2 data packet.";
            ele2.strNotreceivedExpData = "Tester yet to send FOD/2 data packet, please adjust the coil!";
            elements.Add(ele2);

            StatusMessageElement ele3 = new StatusMessageElement(MsgType.Q_FOREIGN_OBJECT_DETECTION, false, 3, MsgDecodedEnum.Q_GENERIC_NEG_RESPONSE_TYPE);
            ele3.strReceivedExpData = "Tester sent FOD/3 data packet";
            ele3.strNotreceivedExpData = "Tester yet send FOD/3 data packet, please adjust the coil!";
            elements.Add(ele3);

            StatusMessage statusMessage = new StatusMessage(elements, 3);

            return statusMessage;

        }

        /// <summary>
        /// Nothing to check before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false with no checks.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
