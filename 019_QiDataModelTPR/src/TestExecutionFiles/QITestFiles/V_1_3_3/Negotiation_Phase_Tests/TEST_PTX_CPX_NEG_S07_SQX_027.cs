/*
 * Runs and judges one negotiation-phase test in which a FOD-based payload is loaded into the
 * tester and the captured traffic is searched for a ForeignObjectDetection packet with reason
 * value 3 that comes right after an EndRenegotiation. ExecuteTestcase must run first: it starts
 * the service, builds the payload, switches power transfer on and then off, waits for the watched
 * packet and stores the captured messages in qIvalidationhelpers. ValidateTest then hands the
 * first stored helper to ValidateSubTest, which adds one or two sub-results to the test's result
 * object. AddStatusMsgs tells the wait step which packet to watch for.
 */
using System;
using AppFrameWork;
using System.Collections.Generic;
using System.Windows.Forms;

using QIMsg = AppFrameWork.QIMsg;
using QITestResult = QiDataResultsModel.QITestResult;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_027 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool m_ret = false;
            // Start_Service here and Stop_Service at the end both use the test id, and the stop
            // call sits outside the selection check, so every started service is stopped even for
            // an unselected test.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected test captures nothing and adds no helper, so ValidateTest finds the
            // list empty and reports the capture failure.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> allpayload = new List<byte>();
                // The decoded corrupt_FOx bytes replace the empty list. The byte 0x03 and one
                // random byte are then appended, so a decoded sequence of n bytes becomes a
                // payload of n+2 bytes.
                allpayload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.corrupt_FOx);
                allpayload.Add(0x03);
                allpayload.Add(ObjComm.objhelper.getrandomData(1)[0]);

                ObjComm.StartTestCase_V_1_3( testCase.TestDetailsfromSpecVersion.ChargerType, testCase.CoilType, SectionID.ResetSlot1, false, true, allpayload);
                // Power transfer is enabled with CoilType.E whatever the test's own coil type is,
                // and it is disabled afterwards with testCase.CoilType.
                ObjComm.Pol_UserInteractions(TestAction.Enable_PowerTransfer, CoilType.E, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Disable_PowerTransfer, testCase.CoilType);
                // Blocks until the packets described by AddStatusMsgs are seen or the one-minute
                // timing parameter runs out, using iFODp and iFWmsupdateCount from the shared
                // ObjComm.
                ObjComm.waitforvalidMsgs(testCase.TestDetailsfromSpecVersion.iFODp, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Each run appends one helper that wraps the captured messages; validation reads
                // only index 0.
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
                // ValidateSubTest adds its sub-results to the same TestResultObject. The next line
                // passes back whatever overall TestResult that object holds after those
                // sub-results were added.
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
                // Sub-result 1 is about finding the packet and sub-result 2 about the reply to it.
                // Sub-result 2 is added only when a qualifying packet was found.
                QITestResult qITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD packet", 1);
                QITestResult qITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of FOD packet", 2);
                QIMsg mchklist1 = null;
                // The candidates are taken in capture order. The loop keeps the first one whose
                // FODReason element is 3 and whose previous RX message, searched back from its
                // iMsgInd, is an EndRenegotiation. For example, a FOD with reason 2 is skipped,
                // and a reason-3 FOD with some other packet before it is also skipped.
                List<QIMsg> FOD3_Msgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.ForeignObjectDetection);
                foreach (QIMsg mchk in FOD3_Msgs)
                {
                    var FodReason = ObjComm.objhelper.GetQIdecodedElement(mchk.iMsgElements,  MsgDecodedEnum.FODReason);
                    var FODPLU = ObjComm.objhelper.GetQIdecodedElement(mchk.iMsgElements, MsgDecodedEnum.FODPowerLossuW);
                    if (FodReason.ParamValue == 3)
                    {
                        var prevMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.EndRenegotiation, MsgCategory.RX, 0, mchk.iMsgInd);
                        // The null-conditional check means that when no previous message is found,
                        // the candidate is skipped instead of throwing.
                        if(prevMsg?.msgType == MsgType.EndRenegotiation)
                        {
                            mchklist1 = mchk;
                            break;
                        }
                    }
                }
                if (mchklist1 != null)
                {

                    qITest1.UpdateTestDesc("Tester sent FOD/3 data packet at " + StaticHelpers.FormatTime(mchklist1.dStartTime, Units.MILLI));
                    // Repeats the backward search for the chosen packet. The selection loop
                    // already required that search to end at an EndRenegotiation.
                    var respMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.EndRenegotiation, MsgCategory.RX, 0, mchklist1.iMsgInd);
                    if (respMsg.msgType == MsgType.EndRenegotiation) qITest1.UpdateTestDesc("FOD/3 is sent next immediate to CFG/ep packet");
                    else qITest1.UpdateTestDesc("FOD/3 is not sent next immediate to CFG/ep packet");
                    // Ties sub-result 1 to the packet's global index and its start and stop times,
                    // so the result can be located in the capture.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, mchklist1.GlobalPktIndex, mchklist1.dStartTime, mchklist1.dStopTime);
                    if(mchklist1?.msgType == MsgType.ForeignObjectDetection)
                    {
                        var FodReason = ObjComm.objhelper.GetQIdecodedElement(mchklist1.iMsgElements, MsgDecodedEnum.FODReason);
                        var FODPLU = ObjComm.objhelper.GetQIdecodedElement(mchklist1.iMsgElements, MsgDecodedEnum.FODPowerLossuW);
                        // The pass/fail decision rests on the reason value 3, which the selection
                        // loop also demanded.
                        if (FodReason.ParamValue == 3)
                        {
                            qITest1.UpdateTestResult(TestResult.Tested_Passed);
                            qITest1.UpdateTestDesc("Tester sent FOD/3 data packet at " + StaticHelpers.FormatTime(mchklist1.dStartTime, Units.MILLI));
                        }
                        else
                        {
                            qITest1.UpdateTestResult(TestResult.Tested_Failed);
                            qITest1.UpdateTestDesc("Tester unable to send FOD/3 data packet");
                        }
                    }
                    qITest.AddTest(qITest1);
                    // Looks up the reply to the chosen packet, keyed on the RespCode element.
                    var mchklist2 = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, mchklist1, MsgDecodedEnum.RespCode);
                    // The reply is graded by its type. AckNakRx passes; Unknown, NAK or Reserved00
                    // count as Passed_Informational; any other type fails. If no reply is found,
                    // the sub-result fails with a setup hint.
                    if (mchklist2 != null)
                    {
                        //if for response is actual response response is valid
                        if (mchklist2.msgType == MsgType.AckNakRx) qITest2.UpdateTestResult(TestResult.Tested_Passed);
                        else if (mchklist2.msgType == MsgType.Unknown || mchklist2.msgType == MsgType.NAK || mchklist2.msgType == MsgType.Reserved00) qITest2.UpdateTestResult(TestResult.Passed_Informational);
                        else qITest2.UpdateTestResult(TestResult.Tested_Failed);
                        qITest2.UpdateTestDesc("Response for FOD/3 packet is " + mchklist2.msgType.ToString());
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, mchklist2.GlobalPktIndex, mchklist2.dStartTime, mchklist2.dStopTime);
                    }
                    else
                    {
                        qITest2.UpdateTestResult(TestResult.Tested_Failed);
                        qITest2.UpdateTestDesc("No response was generated for FOD/3 packet, verify the setup and rerun");
                    }
                    qITest.AddTest(qITest2);
                }
                else
                {
                    // When no FOD with reason 3 follows an EndRenegotiation, only sub-result 1 is
                    // recorded, and it is marked as failed.
                    qITest1.UpdateTestDesc("Tester unable to send FOD/3 data packet, Verfy the setup and rerun.");
                    qITest1.UpdateTestResult(TestResult.Tested_Failed);
                    qITest.AddTest(qITest1);
                }
            }
            catch (Exception err)
            {
                // Any exception is written to the debug log with the test id. Sub-results added
                // before the throw stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Function, testCase.TestId + " --> ValidateTest()" + err);
            }
            return m_Ret;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MsgSelected = new List<StatusMessageElement>();
            // Watches for one ForeignObjectDetection packet (count 1, flag false), keyed on
            // RespCode. The two strings are the texts reported when the packet has or has not yet
            // been seen.
            var Msg1 = new StatusMessageElement(AppFrameWork.MsgType.ForeignObjectDetection,false,1, MsgDecodedEnum.RespCode);
            Msg1.strReceivedExpData = "Tester sent FOD data packet.";
            Msg1.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil!";
            MsgSelected.Add(Msg1);
            return new StatusMessage(MsgSelected);
        }
    }
}
