/*
 * Runs and judges one negotiation-phase test in which the tester is given a payload led by 0x18
 * and the capture is searched for a Proprietary_18 packet that comes right after an
 * EndRenegotiation. ExecuteTestcase builds the payload, starts the tester, toggles power transfer,
 * waits for the watched packet and stores the captured messages in qIvalidationhelpers.
 * ValidateTest passes the first stored helper to ValidateSubTest, which grades the packet and then
 * the reply to it as two sub-results. AddStatusMsgs names the single packet the wait step watches
 * for.
 */
using System;
using AppFrameWork;
using System.Collections.Generic;

using QIMsg = AppFrameWork.QIMsg;
using QITestResult = QiDataResultsModel.QITestResult;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_028 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the bytes UpdatePayload returned on the last run; it is overwritten each time
        /// ExecuteTestcase runs.
        /// </summary>
        List<Byte> payload = new List<byte>();
        public override bool ExecuteTestcase()
        {
            bool m_ret = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Stop_Service below lies outside this check, so the service is stopped whether or not
            // the test is selected.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is the byte 0x18 followed by what UpdatePayload returns for 0x18.
                // For example, a three-byte return gives a four-byte payload.
                List<Byte> allpayload = new List<byte>() { 0x18 };
                payload = ObjComm.objhelper.UpdatePayload(0x18);
                allpayload.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(testCase.TestDetailsfromSpecVersion.ChargerType, testCase.CoilType, SectionID.ResetSlot1, false, true, allpayload);
                // Power transfer is enabled with CoilType.E and then disabled with the test's own
                // coil type.
                ObjComm.Pol_UserInteractions(TestAction.Enable_PowerTransfer, CoilType.E, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Disable_PowerTransfer, testCase.CoilType);
                // Waits up to the one-minute timing parameter for the packets described by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(testCase.TestDetailsfromSpecVersion.iFODp, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads only the first helper, so a capture added by a later run is
                // not the one that gets validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Undefined, testCase.CoilType));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return m_ret;
        }
        public override bool ValidateTest()
        {
            bool Result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The sub-results are added to TestResultObject, and the following line re-applies
                // the overall result that object then holds.
                Result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Tested_Failed);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return Result;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool m_Ret = false;
            try
            {
                QITestResult qITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/1e packet", 1);
                QITestResult qITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Proprietary/1e packet", 2);
                QIMsg mchklist1 = null;
                // Walks the Proprietary_18 packets in capture order and keeps the first whose
                // previous RX message, found by searching back from its iMsgInd, is an
                // EndRenegotiation. Unlike the FOD test, no payload field of the packet is
                // checked.
                List<QIMsg> Prop18_Msgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Proprietary_18);
                foreach (QIMsg mchk in Prop18_Msgs)
                {
                    var respMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.EndRenegotiation, MsgCategory.RX, 0, mchk.iMsgInd);
                    // A null previous message yields a null type, so that candidate is skipped.
                    if (respMsg?.msgType == MsgType.EndRenegotiation)
                    {
                        mchklist1 = mchk;
                        break;
                    }
                }
                if (mchklist1 != null)
                {
                    // Sub-result 1 passes as soon as a candidate qualifies, because the loop
                    // already checked where it sits in the sequence.
                    qITest1.UpdateTestResult(TestResult.Tested_Passed);
                    qITest1.UpdateTestDesc("Tester sent Proprietary/1e data packet at " + StaticHelpers.FormatTime(mchklist1.dStartTime, Units.MILLI));
                    var respMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.EndRenegotiation, MsgCategory.RX, 0, mchklist1.iMsgInd);
                    if (respMsg.msgType == MsgType.EndRenegotiation) qITest1.UpdateTestDesc("Proprietary/1e data packet is sent next immediate to CFG/ep packet");
                    else qITest1.UpdateTestDesc("Proprietary/1e data packet is not sent next immediate to CFG/ep packet");
                    // Links sub-result 1 to the packet's global index and timing.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, mchklist1.GlobalPktIndex, mchklist1.dStartTime, mchklist1.dStopTime);
                    qITest.AddTest(qITest1);
                    if (mchklist1!=null)
                    { 
                    // Finds the reply to the chosen packet through its RespCode element.
                    var mchklist2 = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, mchklist1,MsgDecodedEnum.RespCode);
                    // AckNakRx passes; Unknown, NAK or Reserved00 give Passed_Informational; any
                    // other type fails. A missing reply fails with a setup hint.
                    if (mchklist2 != null)
                    {
                            //if for response is actual response response is valid
                            if (mchklist2.msgType == MsgType.AckNakRx) qITest2.UpdateTestResult(TestResult.Tested_Passed); 
                        else if (mchklist2.msgType == MsgType.Unknown || mchklist2.msgType == MsgType.NAK ||mchklist2.msgType == MsgType.Reserved00) qITest2.UpdateTestResult(TestResult.Passed_Informational);                  
                        else  qITest2.UpdateTestResult(TestResult.Tested_Failed);
                        qITest2.UpdateTestDesc("Response for Proprietary/1e packet is " + mchklist2.msgType.ToString());
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, mchklist2.GlobalPktIndex, mchklist2.dStartTime, mchklist2.dStopTime);
                    }
                    else
                    {
                        qITest2.UpdateTestResult(TestResult.Tested_Failed);
                        qITest2.UpdateTestDesc("No response was generated for Proprietary/1e packet, verify the setup and rerun");
                    }
                    }
                    else
                    {
                        qITest2.UpdateTestDesc("Tester unable to send Proprietary/1e packet ,Verify the setup and rerun");
                        qITest2.UpdateTestResult(TestResult.Tested_Failed);
                    }
                    qITest.AddTest(qITest2);
                }
                else
                {
                    // With no Proprietary_18 packet placed after an EndRenegotiation, only
                    // sub-result 1 is added, and it is marked as failed.
                    qITest1.UpdateTestDesc("Tester unable to send Proprietary/1e data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    qITest1.UpdateTestResult(TestResult.Tested_Failed);
                    qITest.AddTest(qITest1);
                }
            }
            catch (Exception err)
            {
                // Exceptions are only logged, under the test id. Sub-results added before the
                // throw remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function, testCase.TestId + " --> ValidateTest()" + err);
            }
            return m_Ret;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MsgSelected = new List<StatusMessageElement>();
            // Watches for one Proprietary_18 packet (count 1, flag false), keyed on RespCode, and
            // supplies the texts shown while it is seen or still missing.
            var Msg1 = new StatusMessageElement(MsgType.Proprietary_18,false,1, MsgDecodedEnum.RespCode);
            Msg1.strReceivedExpData = "Tester sent Proprietary 0x18 data packet.";
            Msg1.strNotreceivedExpData = "Tester yet to send Proprietary 0x18 data packet, please adjust the coil!";
            MsgSelected.Add(Msg1);
            return new StatusMessage(MsgSelected);
        }
    }
}
