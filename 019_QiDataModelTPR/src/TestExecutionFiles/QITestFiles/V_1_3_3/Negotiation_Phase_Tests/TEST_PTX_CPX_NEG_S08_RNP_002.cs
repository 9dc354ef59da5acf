/*
 * Runs a capture session in which the tester sends a packet of a randomly chosen reserved type,
 * then checks that packet and its reply. ExecuteTestcase fills the shared field reserved, and
 * AddStatusMsgs and ValidateSubTest both read its first entry. For that reason the execute step
 * must come first, because First() on the empty list throws. ValidateTest passes the single stored
 * helper to ValidateSubTest, or fails when none was stored. A packet qualifies when it follows a
 * QiRep whose command byte is 2. For the reply, Unknown passes, QiNak, QiAck and NoResponse give
 * NotAvailable, and anything else fails.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Windows.Forms;
using System.Linq;
using QiDataResultsModel;
using System.Runtime.CompilerServices;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S08_RNP_002 : TCExecutionAbstract
    {
        #region TCAbstract
        //Predefine
        List<MsgType> reserved = new List<MsgType>();
        public override bool ExecuteTestcase()
        {
            bool TcResult = false;
            // Stop_Service below runs whether or not the test is selected, so the session opened
            // here is always closed.
            ObjComm.Start_Service(testCase.TestId, null, false, 0xdf);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Only the first returned type is used. It is drawn at random, so the search key
                // and the operator texts can change between runs.
                reserved = ObjComm.objhelper.getRandomReservedPacket(1);
                List<byte> payload = new List<byte>();
                // The payload starts with the reserved type's byte value, followed by the bytes
                // UpdatePayload returns for that value.
                payload.Add((byte)reserved.First());
                payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)reserved.First()));
                ObjComm.StartTestCase_V_1_3(22, CoilType.Primary, SectionID.XFSTU, false, true, payload, false, -1, true, 0, false, false, -1, QISpecVersion.v1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.ShowTextDialog, CoilType.None, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PositionSecondary, CoilType.Primary, true, true, false);
                // This must stay after reserved is assigned, because AddStatusMsgs reads reserved.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest validates only this first helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._Level0_SupportTest_5_2_537, CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return TcResult;
        }
        /// <summary>
        /// Without a stored helper, the test fails with a capture description. Otherwise the
        /// sub-tests are added, and then the object's own TestResult is written back through
        /// UpdateTestResult.
        /// </summary>
        public override bool ValidateTest()
        {
            bool TcResult = false;

            if (qIvalidationhelpers.Count > 0)
            {
                TcResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return TcResult;
        }

        /// <summary>
        /// Adds sub-result 1 for the reserved packet and, only when that packet is found,
        /// sub-result 2 for its reply. The returned Success keeps its initial false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Success = false;
            try
            {
                QITestResult ReservedCondition = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved packet", 1);
                QITestResult ReservedMsgResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of Reserved packet", 2);
                QIMsg Reservedmsg = null;
                //Get all reserved messages found in the playback
                List<QIMsg> possiblemsgs = qIvalidationhelper.qIMsgs.FindAll(id => id.msgType == reserved.First());
                // The loop walks the candidates in FindAll order and keeps the first one that
                // qualifies.
                foreach (QIMsg msg in possiblemsgs)
                {
                    // A candidate with no earlier such message is skipped.
                    QIMsg prevMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QiRep, MsgCategory.Any, 0, msg.iMsgInd);
                    if (prevMsg?.msgType == MsgType.QiRep)
                    {
                        // A preceding QiRep qualifies only when its command byte decodes to 2. A
                        // missing element rejects the candidate.
                        QIMsgElement replecode = ObjComm.objhelper.GetQIdecodedElement(prevMsg.iMsgElements, MsgDecodedEnum.CommandByte);
                        if (replecode != null && replecode.DecodedVal == 2)
                        {
                            Reservedmsg = msg;
                            break;
                        }
                    }

                }
                if (Reservedmsg != null)
                {
                    ReservedCondition.UpdateTestResult(TestResult.PASS);
                    ReservedCondition.UpdateTestDesc("Tester sent Reserved data packet"
                        + " at " + Reservedmsg.dStartTime.FormatTime(Units.MILLI));
                    // Uses the same arguments as the loop's lookup, here only to pick the
                    // description text.
                    QIMsg Repmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QiRep, MsgCategory.Any, 0, Reservedmsg.iMsgInd);
                    if (Repmsg.msgType == MsgType.QiRep)
                    {
                        ReservedCondition.UpdateTestDesc("Reserved data packet is sent next immediate to SRQ/rpr packet");
                    }
                    else
                    {
                        ReservedCondition.UpdateTestDesc("Reserved data packet is not sent next immediate to SRQ/rpr packet");
                    }
                    ModuleHelperTPR.Map_TestResult_Index_Timing(ReservedCondition, Reservedmsg.GlobalPktIndex, Reservedmsg.dStartTime, Reservedmsg.dStopTime);
                    qITest.AddTest(ReservedCondition, true);

                    // The reply is looked up across the whole capture, using the
                    // CriteriaforPositionReport decode.
                    QIMsg Responsemsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, Reservedmsg, MsgDecodedEnum.CriteriaforPositionReport);
                    if (Responsemsg != null)
                    {
                        // Example: an Unknown reply passes, a QiNak reply gives NotAvailable, and
                        // a QiRep reply fails.
                        if (Responsemsg.msgType == MsgType.Unknown)
                        {
                            ReservedMsgResponse.UpdateTestResult(TestResult.PASS);
                        }
                        else if (Responsemsg.msgType == MsgType.QiNak || Responsemsg.msgType == MsgType.QiAck || Responsemsg.msgType == MsgType.NoResponse)
                        {
                            ReservedMsgResponse.UpdateTestResult(TestResult.NotAvailable);
                        }
                        else
                        {
                            ReservedMsgResponse.UpdateTestResult(TestResult.FAIL);
                        }
                        ReservedMsgResponse.UpdateTestDesc("Response for Reserved packet is " + Responsemsg.msgType.ToString());
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ReservedMsgResponse, Responsemsg.GlobalPktIndex, Responsemsg.dStartTime, Responsemsg.dStopTime);
                    }
                    else
                    {
                        ReservedMsgResponse.UpdateTestResult(TestResult.FAIL);
                        ReservedMsgResponse.UpdateTestDesc("No response was generated for Reserved packet, verify the setup and rerun");
                    }
                    qITest.AddTest(ReservedMsgResponse, true);
                }
                else
                {
                    // No candidate follows a command-byte-2 QiRep, so only sub-result 1 is
                    // recorded, as FAIL.
                    ReservedCondition.UpdateTestDesc("Could not find Reserved data packet"
                        + " next immediate to SRQ/rpr packet");
                    ReservedCondition.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(ReservedCondition, true);
                }
            }
            catch (Exception e)
            {
                // Besides logging, the overall test is set to FAIL, and sub-results added before
                // the throw stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Validation could not be completed, verify the setup and rerun");
            }

            return Success;
        }

        /// <summary>
        /// Builds one wait element for the chosen reserved type, decoded with
        /// CriteriaforPositionReport, and must run only after reserved has been filled.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smlist = new List<StatusMessageElement>();
            StatusMessageElement ReservedMsgstatus = new StatusMessageElement(reserved.First(), false, 1, MsgDecodedEnum.CriteriaforPositionReport);
            ReservedMsgstatus.strReceivedExpData = "Tester sent " + reserved.First() + " data packet.";
            ReservedMsgstatus.strNotreceivedExpData = "Tester yet to send " + reserved.First() + " data packet, please adjust the coil!";
            smlist.Add(ReservedMsgstatus);
            return new StatusMessage(smlist, 1);
        }
        #endregion
    }
}
