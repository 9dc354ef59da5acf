/*
 * Three Qi negotiation-phase test cases run the same two-stage flow: ExecuteTestcase sends a test
 * payload, and ValidateTest then checks the packet capture that ExecuteTestcase stored.
 * ExecuteTestcase builds the payload from an enum-decoded prefix plus two bytes, prompts the user
 * to place and then remove the device, and waits for the status message built by AddStatusMsgs. It
 * then stores a QIvalidationhelper holding the captured messages in qIvalidationhelpers.
 * ValidateTest reads that list, so it must run after ExecuteTestcase. ValidateSubTest finds the
 * first captured packet that carries the injected value and is preceded by an extended
 * configuration packet, records a result for it, and classifies the response.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Injects a proprietary data packet whose request byte is 0xFF and then expects a stop command
    /// in reply; ACK, NAK or PING in reply fails.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_SQX_024 : TCExecutionAbstract
    {
        /// <summary>
        /// Only the first QIvalidationhelper is checked, because ExecuteTestcase adds one per run;
        /// an empty list means nothing was captured and the case is marked as an error.
        /// </summary>
        public override bool ValidateTest()
        {
            bool Validated = false;

            //Check upadted messages
            if (qIvalidationhelpers.Count > 0)
            {
                //Validate the messages
                Validated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after ValidateSubTest has added its sub-results, and feeds the object's
                // current TestResult back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                //Some message/s not captured
                testCase.TestResultObject.UpdateTestResult(TestResult.QI_RESULT_ERROR);
                // The description explains the error that was set on the line above, for the case
                // where no capture was stored.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            // The pass or fail outcome is recorded on testCase.TestResultObject; the returned flag
            // only carries whatever ValidateSubTest returned.
            return Validated;
        }

        /// <summary>
        /// Builds the watch list for waitforvalidMsgs: a single element for a QI_MSG_PROP_DATA
        /// message decoded as PROP_DATA, with one text for the found state and one for the
        /// not-yet-found state.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();
            // The element is keyed on the same message type that ValidateSubTest later filters on,
            // so the wait and the check look for the same packet.
            StatusMessageElement m1 = new StatusMessageElement(MsgType.QI_MSG_PROP_DATA, false, 1, MsgDecodedEnum.PROP_DATA, null);
            m1.strReceivedExpData = "Tester sent SRQ/Prop data packet.";
            m1.strNotreceivedExpData = "Tester yet to send SRQ/Prop data packet, please adjust the coil!";
            messageElements.Add(m1);
            // The count passed here matches the single element in the list.
            return new StatusMessage(messageElements, 1);
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run with the same test id string, and the
        /// stop call runs whether or not the case is selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool Executed = false;
            ObjComm.Start_Service(testCase.TestId.ToString());

            // An unselected case adds nothing to qIvalidationhelpers, so a later ValidateTest
            // takes its error branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> testdata = new List<byte>();
                // The list returned by EnumDecodeV_1_3 replaces the empty list made on the line
                // above, and the two bytes below are appended after that prefix.
                testdata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.QI_PROP_DATA, -1);
                // 0xFF is the request byte that ValidateSubTest searches for as decimal 255 in
                // PROP_REQ.
                testdata.Add(0xFF);
                // The second byte is the first element of getrandomData(1), so the validation does
                // not check it.
                testdata.Add(ObjComm.objhelper.getrandomData(1)[0]);

                // The payload built above is handed to the test start together with the standard
                // load coil and the validation section.
                ObjComm.StartTestCase_V_1_3(9, CoilType.STD_LOAD_COIL1, SectionID.QI_TEST_VALIDATION, false, true, testdata);

                // The user is prompted to place the device and then remove it; the packets
                // produced between these prompts are what the capture holds.
                ObjComm.Pol_UserInteractions(TestAction.PLACE_ON_COIL1, CoilType.BYD_COIL1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_FROM_COIL1, CoilType.STD_LOAD_COIL1, true, true, false);
                // Blocks until the status messages from AddStatusMsgs are seen or the one-minute
                // delay parameter runs out; the arguments are passed straight through.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Takes the updated messages as one snapshot; this entry is the one ValidateTest
                // reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TEST_DESC_NONE, CoilType.STD_LOAD_COIL1));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return Executed;
        }

        /// <summary>
        /// Builds two results, one for the request packet and one for its response, and adds them
        /// to qITest only once the matching packet is found; if no packet matches, only the first
        /// result is added, as an error.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Validated = false;

            try
            {
                QITestResult QI_TR = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request/Prop packet", 1);
                QITestResult QI_TR1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request/Prop packet", 2);


                // Stays null if no captured packet passes both the request-byte check and the
                // preceding-packet check.
                QIMsg QI_RES = null;
                //Get the required message
                //Search for SRQ propritery msg with SRQ prop type as 0xFF
                List<QIMsg> QI_MSG1 = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.QI_MSG_PROP_DATA);
                // FindAll keeps capture order, so the earliest matching packet is the one
                // selected.
                foreach (QIMsg QI in QI_MSG1)
                {
                    QIMsgElement SREQ = ObjComm.objhelper.GetQIdecodedElement(QI.iMsgElements, MsgDecodedEnum.PROP_REQ);

                   
                    // 255 is the decimal value of the 0xFF byte injected by ExecuteTestcase; other
                    // proprietary packets are skipped.
                    if (SREQ.DecodedVal == 255)
                    {
                        //Previous message should be cfgep
                        QIMsg QIMSG = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QI_MSG_CFG_EXTENDED,MsgCategory.QI_CAT_CFG, 0, QI.iMsgInd);

                        // The null-conditional makes a failed previous-packet lookup skip this
                        // candidate instead of throwing.
                        if (QIMSG?.msgType == MsgType.QI_MSG_CFG_EXTENDED)
                        {
                            QI_RES = QI;
                            // Stops at the first packet that meets both conditions, so later
                            // repeats in the capture are ignored.
                            break;
                        }
                    }
                }

                // When no packet matched, control goes to the final else branch, which adds only
                // QI_TR and never adds the response result.
                if (QI_RES != null)
                {
                    // Reads the same element the loop tested, so a packet selected there carries
                    // 255 and takes the pass branch.
                    QIMsgElement QI_RESME = ObjComm.objhelper.GetQIdecodedElement(QI_RES.iMsgElements, MsgDecodedEnum.PROP_REQ);

                    if (QI_RESME.DecodedVal == 255)
                    {
                        QI_TR.UpdateTestResult(TestResult.QI_PASS);
                        // The "X" format writes the value as uppercase hex, so 255 is shown as
                        // 0xFF, followed by the packet start time in milliseconds.
                        QI_TR.UpdateTestDesc($"Tester sent SRQ/prop data packet with request field as 0x{QI_RESME.ParamValue.ToString("X")} at {StaticHelpers.FormatTime(QI_RES.dStartTime, Units.QI_UNIT_MILLI_SECONDS)}");
                    }
                    else
                    {
                        QI_TR.UpdateTestResult(TestResult.QI_RESULT_ERROR);
                        QI_TR.UpdateTestDesc("Tester unable to send SRQ/prop data packet.");

                    }
                    // Links the result to the packet's global index and its start and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(QI_TR, QI_RES.GlobalPktIndex, QI_RES.dStartTime, QI_RES.dStopTime);

                    //Check if previous message is CFG/ep packet.
                    QIMsg QIMSG1 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QI_MSG_CFG_EXTENDED, MsgCategory.QI_CAT_CFG, 0, QI_RES.iMsgInd);
                    // Repeats the lookup made in the loop with the same arguments; because
                    // selection required a CFG_EXTENDED predecessor, the first description is the
                    // one written.
                    if(QIMSG1.msgType == MsgType.QI_MSG_CFG_EXTENDED)
                        QI_TR.UpdateTestDesc($"SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        QI_TR.UpdateTestDesc($"SRQ/prop data packet is not sent next immediate to CFG/ep packet");
                    // The request result is added before the response is looked up, so it is kept
                    // even if the response step throws.
                    qITest.AddTest(QI_TR);

                    //Check for the response
                    if (QI_RES != null)
                    {
                        // Looks up the packet that answers QI_RES in the same capture, with no
                        // decoded-element filter.
                        QIMsg QI_RESO = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, QI_RES, MsgDecodedEnum.NONE);
                        if (QI_RESO != null)
                        {
                            // A stop command passes; PING, ACK or NAK fails; any other response
                            // type is reported as an error rather than a failure.
                            if (QI_RESO.msgType == MsgType.QI_MSG_CMD_STOP)
                                QI_TR1.UpdateTestResult(TestResult.QI_PASS);
                            else if (QI_RESO.msgType == MsgType.QI_MSG_CMD_PING || QI_RESO.msgType == MsgType.QI_MSG_CMD_ACK || QI_RESO.msgType == MsgType.QI_MSG_CMD_NAK)
                                QI_TR1.UpdateTestResult(TestResult.QiFail);
                            else
                                QI_TR1.UpdateTestResult(TestResult.QI_RESULT_ERROR);

                            // The description names the response type whichever branch was taken,
                            // and the timing mapping ties the result to the response packet.
                            QI_TR1.UpdateTestDesc($"Response for SRQ/prop packet is {QI_RESO.msgType.ToString()}");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QI_TR1, QI_RESO.GlobalPktIndex, QI_RESO.dStartTime, QI_RESO.dStopTime);

                        }
                        else
                        {
                            // With no response in the capture the result is an error, not a
                            // failure, and no packet timing is mapped.
                            QI_TR1.UpdateTestResult(TestResult.QI_RESULT_ERROR);
                            QI_TR1.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun");
                        }
                    }
                        
                    else
                    {
                        
                        QI_TR1.UpdateTestDesc("Tester unable to send SRQ/prop packet ,Verify the setup and rerun");
                        QI_TR1.UpdateTestResult(TestResult.QI_RESULT_ERROR);
                        
                    }
                    // The response result is added on both the found and not-found paths.
                    qITest.AddTest(QI_TR1);


                }
                else
                {
                    // Covers the case where no 0xFF request packet directly followed an extended
                    // configuration packet.
                    QI_TR.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    QI_TR.UpdateTestResult(TestResult.QI_RESULT_ERROR);
                    qITest.AddTest(QI_TR);

                }

            }
            catch (Exception e)
            {
                // Any exception is logged with the test id; results already added to qITest stay,
                // and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.QI_DEBUG_ERROR, testCase.TestId + "  --> ValidateTest()" + e);
            }


            return Validated;
        }

        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Injects a FOD packet with object number 1 and check id 0x6F; an ACK or NAK reply passes,
    /// while PING or STOP fails.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_SQX_025 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool Executed = false;
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> testdata = new List<byte>();
                // The FOREIGN_OBJECT_PRESENT prefix is followed by two bytes, which
                // ValidateSubTest reads back as FOD_RF_FO_NUM and FOD_RF_CHECK_ID.
                testdata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.QI_FOREIGN_OBJECT_PRESENT, -1);
                testdata.Add(1);
                // 0x6F is 111 in decimal, the check-id value that ValidateSubTest compares
                // against.
                testdata.Add(0x6F);

                // The same start, place, remove, wait and capture sequence as the other cases runs
                // here; only the payload and the watched packet type differ.
                ObjComm.StartTestCase_V_1_3(9, CoilType.STD_LOAD_COIL1, SectionID.QI_TEST_VALIDATION, false, true,testdata);

                ObjComm.Pol_UserInteractions(TestAction.PLACE_ON_COIL1, CoilType.BYD_COIL1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_FROM_COIL1, CoilType.STD_LOAD_COIL1, true, true, false);
                // The wait uses this class's AddStatusMsgs, which watches for a
                // FOREIGN_OBJECT_PRESENT message.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TEST_DESC_NONE, CoilType.STD_LOAD_COIL1));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return Executed;
        }

        /// <summary>
        /// Same flow as the other cases: check the first capture if one exists, otherwise mark the
        /// case as an error.
        /// </summary>
        public override bool ValidateTest()
        {
            bool Validated = false;

            //Check upadted messages
            if (qIvalidationhelpers.Count > 0)
            {
                //Validate the messages
                Validated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                //Some message/s not captured
                testCase.TestResultObject.UpdateTestResult(TestResult.QI_RESULT_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return Validated;
        }

        /// <summary>
        /// The request and response results carry indices 2 and 3.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Validated = false;

            try
            {
                QITestResult QI_TR = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD/rf packet", 2);
                QITestResult QI_TR1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of FOD/rf packet", 3);


                QIMsg QI_RES = null;
                //Get the required message
                List<QIMsg> QI_MSG1 = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.QI_MSG_FOREIGN_OBJECT_PRESENT);
                foreach (QIMsg QI in QI_MSG1)
                {
                    QIMsgElement FOObj = ObjComm.objhelper.GetQIdecodedElement(QI.iMsgElements, MsgDecodedEnum.FOD_RF_CHECK_ID);


                    // Selects candidates by check id 111, which is the 0x6F byte from
                    // ExecuteTestcase; the object number is checked later, at the pass test.
                    if (FOObj.ParamValue == 111)
                    {
                        //Previous message should be cfgep
                        QIMsg QIMSG = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QI_MSG_CFG_EXTENDED, MsgCategory.QI_CAT_CFG, 0, QI.iMsgInd);

                        // A candidate counts only if the previous-packet lookup returns an
                        // extended configuration packet; a null lookup skips it.
                        if (QIMSG?.msgType == MsgType.QI_MSG_CFG_EXTENDED)
                        {
                            QI_RES = QI;
                            break;
                        }
                    }
                }

                if (QI_RES != null)
                {
                    // The first description is written before the result is decided, and the
                    // preceding-packet text is added on the lines after it.
                    QI_TR.UpdateTestDesc($"Tester sent FOD/rf data packet at {StaticHelpers.FormatTime(QI_RES.dStartTime, Units.QI_UNIT_MILLI_SECONDS)}");
                    //Check if previous message is CFG/ep packet.
                    QIMsg QIMSG1 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QI_MSG_CFG_EXTENDED, MsgCategory.QI_CAT_CFG, 0, QI_RES.iMsgInd);
                    // Same lookup as in the selection loop, so for a selected packet this takes
                    // the "next immediate" branch.
                    if (QIMSG1.msgType == MsgType.QI_MSG_CFG_EXTENDED)
                        QI_TR.UpdateTestDesc($"FOD/rf is sent next immediate to CFG/ep packet");
                    else
                        QI_TR.UpdateTestDesc($"FOD/rf is not sent next immediate to CFG/ep packet");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(QI_TR, QI_RES.GlobalPktIndex, QI_RES.dStartTime, QI_RES.dStopTime);

                    // The message type is already guaranteed by the FindAll filter, so this block
                    // runs for every selected packet.
                    if (QI_RES?.msgType == MsgType.QI_MSG_FOREIGN_OBJECT_PRESENT)
                    {
                        QIMsgElement foNum = ObjComm.objhelper.GetQIdecodedElement(QI_RES.iMsgElements, MsgDecodedEnum.FOD_RF_FO_NUM);
                        QIMsgElement checkID = ObjComm.objhelper.GetQIdecodedElement(QI_RES.iMsgElements, MsgDecodedEnum.FOD_RF_CHECK_ID);

                        // Both appended bytes must come back: object number 1 and check id 111. A
                        // packet selected by check id alone still fails here if its object number
                        // is not 1.
                        if (foNum.ParamValue ==1 && checkID.ParamValue ==111)
                        {
                            QI_TR.UpdateTestResult(TestResult.QI_PASS);
                            QI_TR.UpdateTestDesc($"Tester sent FOD/rf data packet at {StaticHelpers.FormatTime(QI_RES.dStartTime, Units.QI_UNIT_MILLI_SECONDS)}");
                        }
                        else
                        {
                            QI_TR.UpdateTestResult(TestResult.QI_RESULT_ERROR);
                            QI_TR.UpdateTestDesc("Tester unable to send FOD/rf data packet.");

                        }
                    }
                    // The FOD result is added before the response check, so it remains if that
                    // check throws.
                    qITest.AddTest(QI_TR);

                    //Check for the response
                    QIMsg QI_RESO = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, QI_RES, MsgDecodedEnum.NONE);
                    if (QI_RESO != null)
                    {
                        // The pass and fail sets are the reverse of the other two cases: ACK or
                        // NAK passes, PING or STOP fails, and any other type is an error.
                        if (QI_RESO.msgType == MsgType.QI_MSG_CMD_ACK || QI_RESO.msgType == MsgType.QI_MSG_CMD_NAK)
                            QI_TR1.UpdateTestResult(TestResult.QI_PASS);
                        else if (QI_RESO.msgType == MsgType.QI_MSG_CMD_PING || QI_RESO.msgType == MsgType.QI_MSG_CMD_STOP)
                            QI_TR1.UpdateTestResult(TestResult.QiFail);
                        else
                            QI_TR1.UpdateTestResult(TestResult.QI_RESULT_ERROR);

                        QI_TR1.UpdateTestDesc($"Response for FOD/rf packet is {QI_RESO.msgType.ToString()}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QI_TR1, QI_RESO.GlobalPktIndex, QI_RESO.dStartTime, QI_RESO.dStopTime);

                    }
                    else
                    {
                        // A missing response is an error, and no timing is mapped for it.
                        QI_TR1.UpdateTestResult(TestResult.QI_RESULT_ERROR);
                        QI_TR1.UpdateTestDesc("No response was generated for FOD/rf packet, verify the setup and rerun");
                    }
                    qITest.AddTest(QI_TR1);

                }
                else
                {
                    // Reached when no FOD packet with check id 111 directly followed an extended
                    // configuration packet; the response result is not added.
                    QI_TR.UpdateTestDesc("Tester unable to send FOD/rf data packet, Verfy the setup and rerun.");
                    QI_TR.UpdateTestResult(TestResult.QI_RESULT_ERROR);
                    qITest.AddTest(QI_TR);

                }

            }
            catch (Exception e)
            {
                // Exceptions are logged with the test id; results already added stay, and false is
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.QI_DEBUG_ERROR, testCase.TestId + " --> ValidateTest()" + e);
            }


            return Validated;
        }
        /// <summary>
        /// Watches for one FOREIGN_OBJECT_PRESENT message with no decoded-field condition.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();
            StatusMessageElement m1 = new StatusMessageElement(MsgType.QI_MSG_FOREIGN_OBJECT_PRESENT, false, 1, MsgDecodedEnum.NONE, null);
            m1.strReceivedExpData = "Tester sent FOD data packet.";
            m1.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil!";
            messageElements.Add(m1);
            return new StatusMessage(messageElements, 1);
        }

        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Injects a FOD packet with object number 2 and a random check id, and expects a stop command
    /// in reply.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_SQX_026 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool Executed = false;
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> testdata = new List<byte>();
                testdata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.QI_FOREIGN_OBJECT_PRESENT, -1);
                // Object number 2 is the value that ValidateSubTest matches on.
                testdata.Add(2);
                // The check-id byte is random, so validation cannot compare it with a fixed value.
                testdata.Add(ObjComm.objhelper.getrandomData(1)[0]);

                ObjComm.StartTestCase_V_1_3(9, CoilType.STD_LOAD_COIL1, SectionID.QI_TEST_VALIDATION, false, true,testdata);

                ObjComm.Pol_UserInteractions(TestAction.PLACE_ON_COIL1, CoilType.BYD_COIL1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_FROM_COIL1, CoilType.STD_LOAD_COIL1, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TEST_DESC_NONE, CoilType.STD_LOAD_COIL1));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return Executed;
        }

        /// <summary>
        /// Validation reads only qIvalidationhelpers[0], which ExecuteTestcase filled.
        /// </summary>
        public override bool ValidateTest()
        {
            bool Validated = false;

            //Check upadted messages
            if (qIvalidationhelpers.Count > 0)
            {
                //Validate the messages
                Validated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                //Some message/s not captured
                testCase.TestResultObject.UpdateTestResult(TestResult.QI_RESULT_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return Validated;
        }

        


        /// <summary>
        /// Three results are created with indices 1 to 3; the packet check is recorded on QI_TR and
        /// the response classification on QI_TR1.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Validated = false;

            try
            {
                QITestResult QI_TR = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult QI_TR1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD packet", 2);
                QITestResult QI_TR2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of FOD packet", 3);


                QIMsg QI_RES = null;
                //Get the required message
                List<QIMsg> QI_MSG1 = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.QI_MSG_FOREIGN_OBJECT_PRESENT);
                foreach (QIMsg QI in QI_MSG1)
                {
                    QIMsgElement foNum = ObjComm.objhelper.GetQIdecodedElement(QI.iMsgElements, MsgDecodedEnum.FOD_RF_FO_NUM);
                    QIMsgElement FOObj = ObjComm.objhelper.GetQIdecodedElement(QI.iMsgElements, MsgDecodedEnum.FOD_RF_CHECK_ID);


                    // Only the object number is compared, because the check id sent was random.
                    if (foNum.ParamValue ==2)
                    {
                        //Previous message should be cfgep
                        QIMsg QIMSG = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QI_MSG_CFG_EXTENDED, MsgCategory.QI_CAT_CFG, 0, QI.iMsgInd);

                        // As in the other cases, the candidate is kept only when an extended
                        // configuration packet comes directly before it.
                        if (QIMSG?.msgType == MsgType.QI_MSG_CFG_EXTENDED)
                        {
                            QI_RES = QI;
                            // The earliest packet in the capture that satisfies both tests wins.
                            break;
                        }
                    }
                }

                if (QI_RES != null)
                {
                    QI_TR.UpdateTestDesc($"Tester sent FOD data packet at {StaticHelpers.FormatTime(QI_RES.dStartTime, Units.QI_UNIT_MILLI_SECONDS)}");
                    //Check if previous message is CFG/ep packet.
                    QIMsg QIMSG1 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QI_MSG_CFG_EXTENDED, MsgCategory.QI_CAT_CFG, 0, QI_RES.iMsgInd);
                  // Uses the same lookup arguments as the loop, so a selected packet gets the
                  // "next immediate" description.
                  if (QIMSG1.msgType == MsgType.QI_MSG_CFG_EXTENDED)
                        QI_TR.UpdateTestDesc($"FOD is sent next immediate to CFG/ep packet");
                    else
                        QI_TR.UpdateTestDesc($"FOD is not sent next immediate to CFG/ep packet");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(QI_TR, QI_RES.GlobalPktIndex, QI_RES.dStartTime, QI_RES.dStopTime);

                    if (QI_RES?.msgType == MsgType.QI_MSG_FOREIGN_OBJECT_PRESENT)
                    {
                        QIMsgElement foNum = ObjComm.objhelper.GetQIdecodedElement(QI_RES.iMsgElements, MsgDecodedEnum.FOD_RF_FO_NUM);
                        QIMsgElement checkID = ObjComm.objhelper.GetQIdecodedElement(QI_RES.iMsgElements, MsgDecodedEnum.FOD_RF_CHECK_ID);

                        // Repeats the selection test, so a packet found by the loop reaches
                        // QI_PASS here.
                        if (foNum.ParamValue == 2)
                        {
                            QI_TR.UpdateTestResult(TestResult.QI_PASS);
                            QI_TR.UpdateTestDesc($"Tester sent FOD/2 data packet at {StaticHelpers.FormatTime(QI_RES.dStartTime, Units.QI_UNIT_MILLI_SECONDS)}");
                        }
                        else
                        {
                            QI_TR.UpdateTestResult(TestResult.QI_RESULT_ERROR);
                            QI_TR.UpdateTestDesc("Tester unable to send FOD/2 data packet");

                        }
                    }
                    // The packet result is added before the response lookup runs.
                    qITest.AddTest(QI_TR);

                    //Check for the response
                    QIMsg QI_RESO = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, QI_RES, MsgDecodedEnum.NONE);
                    if (QI_RESO != null)
                    {
                        // A stop command passes; PING, ACK or NAK fails; any other type is an
                        // error.
                        if (QI_RESO.msgType == MsgType.QI_MSG_CMD_STOP)
                            QI_TR1.UpdateTestResult(TestResult.QI_PASS);
                        else if (QI_RESO.msgType == MsgType.QI_MSG_CMD_PING || QI_RESO.msgType == MsgType.QI_MSG_CMD_ACK || QI_RESO.msgType == MsgType.QI_MSG_CMD_NAK)
                            QI_TR1.UpdateTestResult(TestResult.QiFail);
                        else
                            QI_TR1.UpdateTestResult(TestResult.QI_RESULT_ERROR);

                        // The description names the response type, and the timing mapping points
                        // the result at the response packet's index and times.
                        QI_TR1.UpdateTestDesc($"Response for FOD/2 packet is {QI_RESO.msgType.ToString()}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QI_TR1, QI_RESO.GlobalPktIndex, QI_RESO.dStartTime, QI_RESO.dStopTime);

                    }
                    else
                    {
                        // No response found in the capture gives an error result with no timing.
                        QI_TR1.UpdateTestResult(TestResult.QI_RESULT_ERROR);
                        QI_TR1.UpdateTestDesc("No response was generated for FOD/2 packet, verify the setup and rerun");
                    }
                    qITest.AddTest(QI_TR1);

                }
                else
                {
                    // Reached when no object-number-2 FOD packet directly followed an extended
                    // configuration packet; only QI_TR is added.
                    QI_TR.UpdateTestDesc("Tester unable to send FOD/2 data packet, Verfy the setup and rerun.");
                    QI_TR.UpdateTestResult(TestResult.QI_RESULT_ERROR);
                    qITest.AddTest(QI_TR);

                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.QI_DEBUG_ERROR, testCase.TestId + " --> ValidateTest()" + e);
            }


            return Validated;
        }
        /// <summary>
        /// Same watch list as SQX_025: one FOREIGN_OBJECT_PRESENT message with no decoded-field
        /// condition.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();
            StatusMessageElement m1 = new StatusMessageElement(MsgType.QI_MSG_FOREIGN_OBJECT_PRESENT, false, 1, MsgDecodedEnum.NONE, null);
            m1.strReceivedExpData = "Tester sent FOD data packet.";
            m1.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil!";
            messageElements.Add(m1);
            return new StatusMessage(messageElements, 1);
        }


        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
    }

}
