/*
 * Runs one negotiation-phase test in which the tester sends a custom packet carrying the byte 0xF4
 * followed by one random byte, then grades the captured message log. ExecuteTestcase starts the
 * service and builds that payload. It then starts the run, prompts the operator to place the PTx
 * and remove the CPx, waits for messages, and stores the capture in qIvalidationhelpers.
 * ValidateTest must run after it: it takes the first stored capture and passes it to
 * ValidateSubTest. ValidateSubTest finds the matching custom packet and records one sub-result for
 * the packet and one for the reply to it. AddStatusMsgs supplies the progress text shown while
 * waiting.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;

//Globalization : No Changes needed.
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_013 : TCExecutionAbstract
    {
        /// <summary>
        /// The service is stopped at the end whether or not the test case is selected. When it is
        /// not selected, nothing is added to qIvalidationhelpers, so ValidateTest later reports
        /// FAIL.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool _status = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> data = new List<byte>();

                // The payload starts with the bytes EnumDecodeV_1_3 returns for SRQ_Prop_1, and
                // the two bytes added below follow that prefix.
                data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ_Prop_1, -1);

                // ValidateSubTest later looks for 0xF4 in the decoded
                // NGO_ProtocolFailurePowerTransferError element. The random byte after it comes
                // from getrandomData(1) and is never checked during validation.
                data.Add(0xF4);
                data.Add(ObjComm.objhelper.getrandomData(1)[0]);

                // This call is the same as in the other tests here; only the 0xF4 byte in the
                // payload sets this test apart.
                ObjComm.StartTestCase_V_1_3(9, CoilType.CPx, SectionID.VII, false, true, data, false, -1, true, 0, false, false, -1, QISpecVersion.V1_3_3);
                // The operator prompts come after the run has started: first place the PTx, then
                // remove the CPx.
                ObjComm.Pol_UserInteractions(TestAction.PUTInCoil, CoilType.PTx, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveFromCoil, CoilType.CPx, true, true);

                //wait for valid messages from testcase
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Takes the messages captured so far, tagged as sub-test _0 on CPx. ValidateTest
                // reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._0, CoilType.CPx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            // The returned flag stays false; the verdict is recorded through
            // testCase.TestResultObject by the validation methods.
            return _status;
        }
        /// <summary>
        /// An empty helper list means ExecuteTestcase skipped capture because the test was not
        /// selected. That case fails with a hint to check the setup.
        /// </summary>
        public override bool ValidateTest()
        {
            bool _status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // The sub-results are attached inside ValidateSubTest. The overall result is then
                // written back from the object's own TestResult.
                _status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _status;
        }
        /// <summary>
        /// Every path returns false, so the verdict is carried only by the sub-results added to
        /// qITest. If an exception occurs, it is logged and any sub-results already added stay in
        /// place.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _status = false;
            try
            {
                //Sub Test case validation, each sub test will have the pass/fail, need to update the main test case pass/fail based on all the sub test results.
                QITestResult qITest_srq = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request/Prop packet", 1);
                // There are two sub-results, numbered 1 and 2. The second is recorded only when a
                // matching packet is found.
                QITestResult qITest_reap = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request/Prop packet", 2);

                QIMsg mSrqPacket = null;
                // Only CustomMsg entries are candidates, but the backward lookups still search the
                // full qIMsgs list.
                List<QIMsg> qIMsgs_PktList = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.CustomMsg);

                // Picks the first custom packet in list order that meets two conditions. Its
                // decoded element must equal 0xF4, and GetPrevQImessage, searching back from its
                // iMsgInd, must return an Identification CPM message. A 0xF4 packet without such a
                // predecessor is skipped, and the search moves on.
                foreach (QIMsg qi in qIMsgs_PktList)
                {
                    QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(qi.iMsgElements, MsgDecodedEnum.NGO_ProtocolFailurePowerTransferError);
                    if (element.DecodedVal == 0xF4)
                    {
                        QIMsg qIMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Identification, MsgCategory.CPM, 0, qi.iMsgInd);

                        if (qIMsg != null && qIMsg.msgType == MsgType.Identification)
                        {
                            mSrqPacket = qi;
                            break;
                        }

                    }
                }

                // Null means no packet met both conditions. The else branch then records only
                // sub-result 1, as FAIL.
                if (mSrqPacket != null)
                {
                    #region SRQ Packet - 0x8E43: 10.6 MegaRef Max GS Power
                    // The packet was chosen only after this same element decoded to 0xF4. Reading
                    // it again here supplies ParamValue for the description, together with the
                    // packet's start time.
                    QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(mSrqPacket.iMsgElements, MsgDecodedEnum.NGO_ProtocolFailurePowerTransferError);
                    if (element.DecodedVal == 0xF4)
                    {
                        qITest_srq.UpdateTestResult(TestResult.PASS);
                        qITest_srq.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + element.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(mSrqPacket.dStartTime));
                    }
                    else
                    {
                        qITest_srq.UpdateTestResult(TestResult.FAIL);
                        qITest_srq.UpdateTestDesc("Tester unable to send SRQ/prop data packet");
                    }

                    // Links sub-result 1 to the packet's global index and its start and stop
                    // times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_srq, mSrqPacket.GlobalPktIndex, mSrqPacket.dStartTime, mSrqPacket.dStopTime);

                    //Check Packet immediately sent after CFG-<E/P Request Packet
                    QIMsg qIMsg_immediate_cfg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Identification, MsgCategory.CPM, 0, mSrqPacket.iMsgInd);

                    // The lookup repeats the selection loop's call with the same arguments. Only
                    // the description text depends on this check, not the result.
                    if (qIMsg_immediate_cfg.msgType == MsgType.Identification)
                        qITest_srq.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        qITest_srq.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");

                    qITest.AddTest(qITest_srq, true);
                    #endregion

                    #region Response for SRQ packet
                    // Looks in the full message list for the reply to the chosen packet, asking
                    // for PowerControlErrorResponse.
                    QIMsg qIREAPMsg_SRQ = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, mSrqPacket, MsgDecodedEnum.PowerControlErrorResponse);

                    // A PowerControlErrorResponse reply gives PASS. PowerControlReceivedPacket,
                    // ProtocolErrorReceivedPacket or FirstCharTimeout give TestNotSupported, and
                    // any other type gives FAIL. The description always names the actual reply
                    // type.
                    if (qIREAPMsg_SRQ != null)
                    {
                        if (qIREAPMsg_SRQ.msgType == MsgType.PowerControlErrorResponse)
                            //REAP response was generated
                            qITest_reap.UpdateTestResult(TestResult.PASS);
                        else if (qIREAPMsg_SRQ.msgType == MsgType.PowerControlReceivedPacket ||
                                 qIREAPMsg_SRQ.msgType == MsgType.ProtocolErrorReceivedPacket ||
                                 qIREAPMsg_SRQ.msgType == MsgType.FirstCharTimeout)
                            qITest_reap.UpdateTestResult(TestResult.TestNotSupported);
                        else
                            qITest_reap.UpdateTestResult(TestResult.FAIL);//unexpected REAP error
                        qITest_reap.UpdateTestDesc("Response for SRQ/prop packet is " + qIREAPMsg_SRQ.msgType);

                        // Timing is linked to sub-result 2 only when a reply was found.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_reap, qIREAPMsg_SRQ.GlobalPktIndex, qIREAPMsg_SRQ.dStartTime, qIREAPMsg_SRQ.dStopTime);
                    }
                    else
                    {
                        //should not occur
                        qITest_reap.UpdateTestResult(TestResult.FAIL);
                        qITest_reap.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun");
                    }

                    // Sub-result 2 is added in both branches, so a found packet always produces
                    // two sub-results.
                    qITest.AddTest(qITest_reap, true);
                    #endregion
                }
                else
                {
                    // When no matching packet exists, only sub-result 1 is recorded, as FAIL.
                    qITest_srq.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    qITest_srq.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITest_srq, true);
                }


            }
            catch (Exception ex)
            {
                // The error is logged under the ValidateTest() tag even though it is raised here,
                // and the method then returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "  --> ValidateTest()" + ex);
            }

            return _status;
        }

        /// <summary>
        /// Builds the wait condition passed to waitforvalidMsgs: one expected CustomMsg element,
        /// with text for when it has been seen and when it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessages = new List<StatusMessageElement>();

            StatusMessageElement CFGEPRout_passStatusMsg_M1 = new StatusMessageElement(MsgType.CustomMsg, false, 1, MsgDecodedEnum.PowerControlErrorResponse);
            CFGEPRout_passStatusMsg_M1.strReceivedExpData = "Tester sent SRQ/Prop data packet.";
            CFGEPRout_passStatusMsg_M1.strNotreceivedExpData = "Tester yet to send SRQ/Prop data packet, please adjust the coil!";

            StatusMessages.Add(CFGEPRout_passStatusMsg_M1);

            return new StatusMessage(StatusMessages, 1);
        }
    }
}
