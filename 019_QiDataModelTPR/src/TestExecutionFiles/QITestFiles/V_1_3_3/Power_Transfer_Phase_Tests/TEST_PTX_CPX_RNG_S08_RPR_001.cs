/*
 * Runs and checks a compliance case in which the tester renegotiates repeatedly with SRQ/rpr
 * packets and the BSUT's reply to each is judged. ExecuteTestcase captures messages into one
 * QIvalidationhelper, and ValidateTest passes the first helper to ValidateSubTest. ValidateSubTest
 * confirms a power transfer phase tied to a Renegotiate, splits the attach-to-shutdown messages
 * into renegotiate sequences and looks up the reply to each SRQ. An RO_AC, RO_NAK or RO_NR reply
 * makes the response check DASH, any other reply makes it PASS, and no reply makes it FAIL.
 */
using AppFrameWork;
using LordeLix;
using Newtonsoft.Json;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_RNG_S08_RPR_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service run whether or not the case is selected; only the setup,
        /// user actions, wait and helper storage depend on m_IsSelected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isValid = false;
            //start logging and set the register
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                ObjComm.StartTestCase_V_1_3(49, CoilType.C3_TPR, SectionID.S07, true, true, null, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.ACTION_START_CAPTURE, CoilType.TESTER_COIL, true, true, false);
                //Move C3_TPR coil to BSUT

                //Pol for actions
                ObjComm.Pol_UserInteractions(TestAction.ACTION_PING_DEVICE, CoilType.C3_TPR, true, true, false);
                // Waits with the status list from AddStatusMsgs; the time argument here is the
                // literal 650 rather than a timing parameter.
                ObjComm.waitforvalidMsgs(10, 650, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DASH, CoilType.C3_TPR));
            }
            //stop logging and message collection
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return isValid;
        }
        public override bool ValidateTest()
        {
            bool isTrue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Keeps the flag from ValidateSubTest, then passes the result object's current
                // result back through UpdateTestResult.
                isTrue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.DASH);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return isTrue;
        }

        /// <summary>
        /// Reports up to three sub-results (power transfer, packet sequence and SRQ response) on
        /// qITest. Any exception is logged with the test id and false is returned.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isValid = false;
            try
            {
                QITestResult ItestPwrTrfPhase = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", 1);
                QITestResult ItestSeqOfpakts = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Sequence of packets", 3);
                QITestResult ItestsResfsk = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Response of SRQ/rpr", 4);
                

                //To verify if Bsut has entered into power transfer phase group should have 2 pkts
                //here we are checking if Communication has established between tse and bsut
                QIPhaseControl Exp_phs = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Renegotiate);
                // The power transfer check passes as soon as a Power_transfer_Phase entry tied to
                // a Renegotiate is found. Null means no NEGO was seen, which is reported as DASH.
                if (Exp_phs != null)
                {
                    ItestPwrTrfPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(ItestPwrTrfPhase);
                    QIMsg qInego = null;
                    QIMsg qIsrq = null;

                    List<MsgType> tempmsgsSequenceTypes = new List<MsgType>
                    {
                        MsgType.Renegotiate,
                        MsgType.SRQ_FSK
                    };
                    List<MsgType> AcceptedResponse = new List<MsgType>();

                    //To verify if Bsut has entered into power transfer phase group should have 2 pkts
                    List<QIMsg> validQiMsgsfromGroup = new List<QIMsg>();
                    ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out validQiMsgsfromGroup);
                    // Splits the attach-to-shutdown messages into one list per renegotiation; the
                    // reply lookups below work on each list separately.
                    List<List<QIMsg>> QiMsgLists = ObjComm.objhelper.GetRenegotiateSequence(validQiMsgsfromGroup);

                    //check who many times they have negotiated
                    if (QiMsgLists.Count >= 3)
                    {
                        // With three or more renegotiations, every list is searched for a reply to
                        // its SRQ_FSK packet, keyed on SRQ_PT with 2 passed. Each reply found
                        // updates ItestsResfsk, so several sequences give several updates and
                        // descriptions.
                        for (int i = 0; i < QiMsgLists.Count; i++)
                        {
                            //here we are checking if BSUT sent the RO response
                            QIMsg qiro = ObjComm.objhelper.GetQImessageResponse(QiMsgLists[i], MsgType.SRQ_FSK, MsgDecodedEnum.SRQ_PT, 2);
                            if (qiro != null)
                            {
                                //here we are checking if BSUT sent the AC/NAK response
                                if (qiro != null && (qiro.msgType == MsgType.RO_AC || qiro.msgType == MsgType.RO_NAK || qiro.msgType == MsgType.RO_NR))
                                {
                                    // An AC, NAK or NR reply is DASH here, and a reply of any
                                    // other type is PASS.
                                    ItestsResfsk.UpdateTestResult(TestResult.DASH);
                                    ItestsResfsk.UpdateTestDesc($"Response generated for SRQ/rpr packet at {StaticHelpers.FormatTime(qiro.dStartTime, Units.SECONDS)} is:  {qiro.msgType.ToString()}", -1);

                                }
                                else
                                {
                                    ItestsResfsk.UpdateTestResult(TestResult.PASS);
                                    ItestsResfsk.UpdateTestDesc($"Response generated for SRQ/rpr packet at {StaticHelpers.FormatTime(qiro.dStartTime, Units.SECONDS)}is:  {qiro.msgType.ToString()}", -1);
                                }

                            }


                        }
                        // NOT_EXECUTED after the loop means no list produced any reply, which
                        // becomes FAIL; the sub-result is then added once.
                        if (ItestsResfsk.TestResult == TestResult.NOT_EXECUTED)
                        {
                            ItestsResfsk.UpdateTestResult(TestResult.FAIL);
                            ItestsResfsk.UpdateTestDesc("No Response was generated for SRQ/rpr packet", -1);
                        }
                        qITest.AddTest(ItestsResfsk);

                    }
                    else
                    {
                        // With fewer than three lists, the raw Renegotiate count decides. For
                        // example, 3 Renegotiate packets but only 2 lists still evaluates those 2
                        // lists, while 2 or fewer packets gives the 'at least 3 times' DASH.
                        List<QIMsg> endPKts = validQiMsgsfromGroup.FindAll(x => x.msgType == MsgType.Renegotiate);
                        if (endPKts.Count >2)
                        {
                            // Renegotiate packets exist but none formed a sequence list, so the
                            // 'at least 1 time' DASH is reported instead.
                            if (QiMsgLists.Count > 0)
                            {
                                for (int i = 0; i < QiMsgLists.Count; i++)
                                {
                                    //here we are checking if BSUT sent the RO response
                                    QIMsg qiro = ObjComm.objhelper.GetQImessageResponse(QiMsgLists[i], MsgType.SRQ_FSK, MsgDecodedEnum.SRQ_PT, 2);
                                    if (qiro != null)
                                    {
                                        //here we are checking if BSUT sent the AC/NAK response
                                        if (qiro != null && (qiro.msgType == MsgType.RO_AC || qiro.msgType == MsgType.RO_NAK || qiro.msgType == MsgType.RO_NR))
                                        {
                                            ItestsResfsk.UpdateTestResult(TestResult.DASH);
                                            ItestsResfsk.UpdateTestDesc($"Response generated for SRQ/rpr packet at {StaticHelpers.FormatTime(qiro.dStartTime, Units.SECONDS)} is:  {qiro.msgType.ToString()}", -1);

                                        }
                                        else
                                        {
                                            ItestsResfsk.UpdateTestResult(TestResult.PASS);
                                            ItestsResfsk.UpdateTestDesc($"Response generated for SRQ/rpr packet at {StaticHelpers.FormatTime(qiro.dStartTime, Units.SECONDS)}is:  {qiro.msgType.ToString()}", -1);
                                        }

                                    }


                                }
                                // Same fallback as the three-list branch: no reply in any list
                                // becomes FAIL.
                                if (ItestsResfsk.TestResult == TestResult.NOT_EXECUTED)
                                {
                                    ItestsResfsk.UpdateTestResult(TestResult.FAIL);
                                    ItestsResfsk.UpdateTestDesc("No Response was generated for SRQ/rpr packet", -1);
                                }
                                qITest.AddTest(ItestsResfsk);
                            }
                            else
                            {
                                ItestSeqOfpakts.UpdateTestDesc("Tester unable to send sequence of messages i.e, NEGO SRQ/rpr for atleast 1 time.", -1);
                                ItestSeqOfpakts.UpdateTestResult(TestResult.DASH);
                                qITest.AddTest(ItestSeqOfpakts);
                            }
                        }
                        else
                        {
                            ItestSeqOfpakts.UpdateTestDesc("Tester unable to send sequence of messages i.e, NEGO SRQ/rpr for atleast 3 times.", -1);
                            ItestSeqOfpakts.UpdateTestResult(TestResult.DASH);
                            qITest.AddTest(ItestSeqOfpakts);
                        }
                        

                    }



                }
                else
                {
                    // Without a Renegotiate-tied power transfer phase, only the power transfer
                    // sub-result is reported.
                    ItestPwrTrfPhase.UpdateTestDesc("Tester unable to send NEGO data packet ,Verify the setup and re run.", -1);
                    ItestPwrTrfPhase.UpdateTestResult(TestResult.DASH);
                    qITest.AddTest(ItestPwrTrfPhase);

                }

            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"{testCase.TestId} --> ValidateTest()" + Ex);
            }
            return isValid;
        }
        /// <summary>
        /// Four prompts numbered 1 to 4: communication detected, NEGO, then SRQ_FSK twice. The
        /// first SRQ_FSK is keyed on SRQ_PT for SRQ/rpr and the second on SRQ_Rating for SRQ/en, so
        /// two SRQ packets told apart by a decoded field are both expected.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> StatusMsgeleLists = new List<StatusMessageElement>();
            StatusMessageElement statmele = new StatusMessageElement(MsgType.DETECT_RP_ACK, false, 1, MsgDecodedEnum.UNKNOWN);
            statmele.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statmele.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgeleLists.Add(statmele);

            StatusMessageElement negoMsg = new StatusMessageElement(MsgType.Renegotiate, false, 2, MsgDecodedEnum.UNKNOWN);
            negoMsg.strReceivedExpData = "Tester sent NEGO data packet.";
            negoMsg.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            StatusMsgeleLists.Add(negoMsg);

            StatusMessageElement srqMsg = new StatusMessageElement(MsgType.SRQ_FSK, false, 3, MsgDecodedEnum.SRQ_PT);
            srqMsg.strReceivedExpData = "Tester sent SRQ/rpr data packet.";
            srqMsg.strNotreceivedExpData = "Tester yet to send SRQ/rpr data packet, please adjust the coil!";
            StatusMsgeleLists.Add(srqMsg);

            StatusMessageElement srqMsgEndur = new StatusMessageElement(MsgType.SRQ_FSK, false, 4, MsgDecodedEnum.SRQ_Rating);
            srqMsgEndur.strReceivedExpData = "Tester sent SRQ/en data packet.";
            srqMsgEndur.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            StatusMsgeleLists.Add(srqMsgEndur);


            return new StatusMessage(StatusMsgeleLists, 4);

        }
    }
}
