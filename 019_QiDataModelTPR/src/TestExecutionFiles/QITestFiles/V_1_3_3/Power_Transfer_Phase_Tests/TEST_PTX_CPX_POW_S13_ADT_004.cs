/*
 * Runs a power-transfer test in which the tester loops an ADT/2o packet (message 0x27) with a
 * random payload, then grades the BSUT's handling of it from captured traffic. ExecuteTestcase
 * performs the capture. It starts the service, arms the repeating packet, guides the operator
 * through coil adjustment, waits for the conditions from AddStatusMsgs, and stores the captured
 * messages as a QIvalidationhelper. ValidateTest depends on that capture and gives the first
 * stored helper to ValidateSubTest. ValidateSubTest checks phase entry, the delay from the RP
 * packet to the first ADT/2o, the spacing of and responses to the first five ADT/2o packets, and
 * the time taken for five responses.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_ADT_004 : TCExecutionAbstract
    {
        /// <summary>
        /// Stores the capture in qIvalidationhelpers for ValidateTest. The returned flag is never
        /// set and stays false; the verdict is written to TestResultObject during validation.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool IstestPassed = false;

            // Starting the service.
            ObjComm.Start_Service(testCase.TestId, null);

            // An unselected test captures nothing here, so this run adds no helper for
            // ValidateTest to check.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> listofpkts = new List<QiPacket>();
                QiPacket pkt = new QiPacket(3, 0, 0x27, 0);//(msgFieldValue<<8)+ msgnumber;
                pkt.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x27));
                pkt.PreambleCount = 0;
                pkt.enableRandomPayload = true;
                listofpkts.Add(pkt);
                CoilType coiltype = CoilType.Center;
                // The tester's previous test-case state is cleared first. Only then is the ADT/2o
                // loop armed and the session started.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // Passing true enables the timer loop, so the single ADT/2o packet is sent
                // repeatedly.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.None, listofpkts);
                ObjComm.StartTestCase_V_1_3(24, coiltype, SectionID.One, true, false, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);

                // Two operator steps run in order: an adjust-coil step with CoilType.NONE, then a
                // verify-and-run step with the Center coil chosen above.
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_COIL, CoilType.NONE, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.VERIFY_AND_RUN, coiltype, true, true, false);
                // Waits, with the two-minute delay parameter, for traffic meeting the two ACK
                // conditions from AddStatusMsgs, whose texts prompt coil adjustment until they are
                // met.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Captured messages plus the coil type; only index 0 of this list is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coiltype));

            }
            // The service is stopped on both the selected and the unselected path.
            ObjComm.Stop_Service(testCase.TestId, null);
            return IstestPassed;
        }

        /// <summary>
        /// Needs at least one stored capture. Without one, the test is failed with a setup hint and
        /// nothing else is checked.
        /// </summary>
        public override bool ValidateTest()
        {
            bool IstestPassed = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest attaches results to TestResultObject, then its present
                // TestResult is passed back to UpdateTestResult. The flag returned here is the
                // false value ValidateSubTest gives back.
                IstestPassed = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }
            return IstestPassed;

        }

        /// <summary>
        /// Each check adds its own QITestResult to qITest. A thrown exception is logged and
        /// swallowed, keeping the results already added. The method always returns false.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool IsSubtestpassed = false;
            try
            {
                QiDataResultsModel.QITestResult enterpt = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", TestResultdataTss.Power_Transfer_Manuf_Proprieatry);
                // Test_RPMsgs records the delay from RP to ADT/2o and later also receives the
                // spacing checks between packets.
                QiDataResultsModel.QITestResult Test_RPMsgs = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/2o packet", TestResultdataTss.ValidatemsgType);
                QiDataResultsModel.QITestResult Test_msgResponse = null;
                // Test_Responses reaches qITest only when the five-response timing check fails.
                QiDataResultsModel.QITestResult Test_Responses = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/2o response packets timing", TestResultdataTss.ValidatePreamble);

                // Checks for a power transfer phase containing ADT/2o traffic. Without one, only a
                // failing phase-entry result is recorded.
                QIPhaseControl powertranferphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Auxiliary_Data_Transport_2_Odd);
                if (powertranferphase != null)
                {
                    // GetMaxPhaseMsgs picks the phase used from here on, and all later lookups
                    // read its qIMsgs.
                    powertranferphase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_2_Odd);
                    enterpt.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(enterpt);

                    // The RP packet returned here gives the reference time and message index for
                    // the first ADT/2o check.
                    QIMsg entertpt = ObjComm.objhelper.GetExpectedQIMessage(powertranferphase.qIMsgs, MsgType.UndefinedForGlobalUse, MsgDecodedEnum.RP, 0);
                    if (entertpt != null)
                    {
                        // Searches all captured messages for a tester-sent ADT/2o, with the RP's
                        // iMsgInd as the final argument.
                        QIMsg qIMsg = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.Auxiliary_Data_Transport_2_Odd, MsgCategory.Tester, 0, entertpt.iMsgInd);
                        if (qIMsg != null)
                        {
                            // The window is open at both ends. For an RP starting at 20, a start
                            // of 23 passes, while a start of exactly 21 or exactly 25 fails.
                            if (qIMsg.dStartTime < (entertpt.dStartTime + 5) && qIMsg.dStartTime > (entertpt.dStartTime + 1))
                                Test_RPMsgs.UpdateTestResult(TestResult.PASS);
                            else
                                Test_RPMsgs.UpdateTestResult(TestResult.FAIL);
                            Test_RPMsgs.UpdateTestDesc("ADT/2o packet is sent at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MicroSecond) + " Limits[ " + StaticHelpers.FormatTime((entertpt.dStartTime + 1), Units.MicroSecond) + "~" +
                            StaticHelpers.FormatTime((entertpt.dStartTime + 5), Units.MicroSecond) + " ]");
                            // Ties the result to the ADT/2o packet's global index and its start
                            // and stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Test_RPMsgs, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                            qITest.AddTest(Test_RPMsgs);
                        }
                        else
                        {
                            Test_RPMsgs.UpdateTestResult(TestResult.FAIL);
                            Test_RPMsgs.UpdateTestDesc("Tester failed to send ADT/2o data packet.");
                            qITest.AddTest(Test_RPMsgs);
                            // Fail case
                        }

                        // Every ADT/2o packet in the chosen phase. Fewer than five skips all
                        // spacing and response checks.
                        List<QIMsg> qiMsg_ = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(powertranferphase.qIMsgs, MsgType.Auxiliary_Data_Transport_2_Odd);

                        // checking for 5 pkts
                        if (qiMsg_.Count >= 5)
                        {
                            int pktCnt = 1;
                            // check ADT/2o packet timing limits
                            for (int k = 0; k < 5; k++)
                            {
                                // Four gaps are checked across the first five packets. Skipping k
                                // equal to 4 keeps qiMsg_[k + 1] in range, and the results land on
                                // Test_RPMsgs, which may already be in qITest.
                                if (k != 4)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(Test_RPMsgs, qiMsg_[k], qiMsg_[(k + 1)], 3, false, 2, false);
                                // Built anew for each of the five packets, giving five response
                                // entries in qITest.
                                Test_msgResponse = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/2o packet", TestResultdataTss.ValidatemsgType);
                                // Only the chosen phase is searched for this packet's ACK-decoded
                                // response.
                                QIMsg msgResponse = ObjComm.objhelper.GetQImessageResponse(powertranferphase.qIMsgs, qiMsg_[k], MsgDecodedEnum.ACK);
                                if (msgResponse != null)
                                {
                                    // A DEND or CEP reply is a PASS and any other reply type is a
                                    // Warning. A missing reply is a FAIL in the else branch.
                                    if ((msgResponse != null && msgResponse.msgType == MsgType.DEND) || (msgResponse != null && msgResponse.msgType == MsgType.CEP))
                                        Test_msgResponse.UpdateTestResult(TestResult.PASS);
                                    else
                                        Test_msgResponse.UpdateTestResult(TestResult.Warning);

                                    Test_msgResponse.UpdateTestDesc("Response generated for ADT/2o data packet is " + msgResponse.msgType.ToString() + " at " + StaticHelpers.FormatTime(msgResponse.dStartTime, Units.MicroSecond));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test_msgResponse, msgResponse.GlobalPktIndex, msgResponse.dStartTime, msgResponse.dStopTime);
                                    // success case
                                }
                                else
                                {
                                    Test_msgResponse.UpdateTestResult(TestResult.FAIL);
                                    Test_msgResponse.UpdateTestDesc("No response is generated for ADT/2o data packet at " + StaticHelpers.FormatTime(qiMsg_[k].dStartTime, Units.MicroSecond));
                                    // fail case
                                }
                                qITest.AddTest(Test_msgResponse);
                            }

                            //check for 5 pkts response in 60 secs 
                            List<QIMsg> temp_qiMsg_ = new List<QIMsg>();

                            // Looks up responses for every ADT/2o in the phase, not just five,
                            // across the whole capture. Packets without a response are left out,
                            // so the indexes of temp_qiMsg_ can differ from those of qiMsg_.
                            foreach (QIMsg msg in qiMsg_)
                            {
                                QIMsg pkt_ = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.ACK);
                                if (pkt_ != null)
                                    temp_qiMsg_.Add(pkt_);
                            }

                            if (temp_qiMsg_.Count >= 5)
                            {
                                // The span runs from the first found response to the fifth. Starts
                                // at 5 and 70 give 65, which is not under 60, so a FAIL is added;
                                // a span under 60 adds no entry at all.
                                if ((temp_qiMsg_[4].dStartTime - temp_qiMsg_[0].dStartTime) < 60)
                                {
                                    // Success
                                }
                                else
                                {
                                    Test_Responses.UpdateTestDesc("5 responses not received within 60 sec");
                                    Test_Responses.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(Test_Responses);
                                }
                            }
                            else
                            {
                                // fail
                                Test_Responses.UpdateTestDesc("5 responses not received within 60 sec");
                                // Too few responses shares its failure text with the too-slow
                                // case.
                                Test_Responses.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Test_Responses);
                            }
                        }
                        else
                        {
                            // Fewer than five ADT/2o packets yields this one failing entry, and no
                            // per-packet results are added.
                            Test_msgResponse = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/2o packet", TestResultdataTss.ValidatemsgType);
                            Test_msgResponse.UpdateTestResult(TestResult.FAIL);
                            Test_msgResponse.UpdateTestDesc("Tester unable to send atleast 5 ADT/2o packets");
                            qITest.AddTest(Test_msgResponse);
                        }
                    }
                    else
                    {
                        // Without an RP packet, this failure is the only result past phase entry,
                        // and the ADT/2o checks do not run.
                        Test_RPMsgs.UpdateTestResult(TestResult.FAIL);
                        Test_RPMsgs.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(Test_RPMsgs);
                        // fail case
                    }
                }
                else
                {
                    enterpt.UpdateTestResult(TestResult.FAIL);
                    enterpt.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/2o packets.");
                    qITest.AddTest(enterpt);
                }

            }
            catch (Exception ex)
            {
                // The exception goes to the debug log under the test id and does not propagate.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppFWErrors, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return IsSubtestpassed;

        }

        /// <summary>
        /// Supplies waitforvalidMsgs with two conditions: an ACK to a Specific_Request, then an ACK
        /// to ADT/2o. Each carries operator text for both the met and the unmet state.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.ACK);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_2_Odd, false, 2, MsgDecodedEnum.ACK);
            statusMessageElement1.strReceivedExpData = "Tester sent ADT/2o data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send ADT/2o data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement1);
            return new StatusMessage(statusMessageElements, 2);

        }
    }
}
