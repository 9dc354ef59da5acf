/*
 * Runs a negotiation-phase test in which the tester is configured with a payload that starts with
 * byte 0x58 followed by the bytes from UpdatePayload(0x58). The capture is then checked for a
 * PROPRIETARY_5 packet and the reply to it. ExecuteTestcase starts the service, captures only when
 * the test case is selected, and stops the service. ValidateTest then passes the first stored
 * QIvalidationhelper to ValidateSubTest. Unlike the WPID checks, packet selection here does not
 * look at decoded elements.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_036 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool result = false;

            // Start and stop bracket every run; the selected flag only controls whether anything
            // is captured and stored.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The first byte 0x58 is set explicitly, and UpdatePayload(0x58) appends the rest,
                // so the list is 0x58 followed by whatever that call returns.
                List<byte> lstCFG = new List<byte> { 0x58 };
                lstCFG.AddRange(ObjComm.objhelper.UpdatePayload(0x58));

                ObjComm.StartTestCase_V_1_3(9, CoilType.FAT, SectionID.SectionID_9, false, true, lstCFG, false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.INCOIL, CoilType.PRI, true, true, false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.UPDATE);
                // The capture is fetched and stored after the wait whether or not the
                // PROPRIETARY_5 packet arrived within the limit.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COIL1, CoilType.FAT));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            // The verdict is written to the result objects during ValidateTest, not returned here.
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // No stored capture makes the whole test Error; otherwise only the first helper is
            // validated.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        /// <summary>
        /// Takes the first PROPRIETARY_5 message that has a sent CFG_negotiated_power_level before
        /// it, marks sub-result 1 PASS at once, then grades the reply as sub-result 2. If no packet
        /// qualifies, only an Error sub-result 1 is added. Exceptions are logged, and sub-results
        /// already added remain.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;

            QiDataResultsModel.QITestResult objReq1 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/5 packet", 1);
            QiDataResultsModel.QITestResult objReq2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Proprietary/5 packet", 2);

            try
            {
                QIMsg qiMsgWPIDlo = null;

                List<QIMsg> lstpropbrietarymsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.PROPRIETARY_5);

                foreach (QIMsg iMsg in lstpropbrietarymsgs)
                {
                    // Lookback from the message's iMsgInd; a null result fails the
                    // null-conditional comparison and the next candidate is tried.
                    QIMsg cfgepmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_negotiated_power_level, MsgCategory.SENT, -1, iMsg.iMsgInd);
                    if (cfgepmsg?.msgType == MsgType.CFG_negotiated_power_level)
                    {
                        qiMsgWPIDlo = iMsg;
                        break;
                    }
                }
                if (qiMsgWPIDlo != null)
                {
                    // Finding the packet is enough for PASS, since no payload fields are compared.
                    objReq1.UpdateTestResult(TestResult.PASS);
                    objReq1.UpdateTestDesc("Tester sent Proprietary/5 data packet at " + StaticHelpers.FormatTime(qiMsgWPIDlo.dStartTime));

                    // The second lookback only chooses the placement note in the description.
                    QIMsg Proprietary_5cfgepmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_negotiated_power_level, MsgCategory.SENT, -1, qiMsgWPIDlo.iMsgInd);

                    if (Proprietary_5cfgepmsg.msgType == MsgType.CFG_negotiated_power_level) objReq1.UpdateTestDesc("Proprietary/5 data packet is sent next immediate to CFG/ep packet");
                    else objReq1.UpdateTestDesc("Proprietary/5 data packet is not sent next immediate to CFG/ep packet");

                    ModuleHelperTPR.Map_TestResult_Index_Timing(objReq1, qiMsgWPIDlo.GlobalPktIndex, qiMsgWPIDlo.dStartTime, qiMsgWPIDlo.dStopTime);

                    // Sub-result 1 is added before the reply search.
                    qITest.AddTest(objReq1);


                    if (qiMsgWPIDlo != null)
                    {
                        QIMsg rcvdmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qiMsgWPIDlo, MsgDecodedEnum.SUCCESS);
                        if (rcvdmsg != null)
                        {
                            // Only RENEG_REQ passes here. ACK joins FOD_Status and ACK_SUCCESS as
                            // Warning, unlike the WPID tests where ACK passes. Any other reply
                            // type, or no reply, is Error.
                            if (rcvdmsg.msgType == MsgType.RENEG_REQ) objReq2.UpdateTestResult(TestResult.PASS);
                            else if (rcvdmsg.msgType == MsgType.FOD_Status || rcvdmsg.msgType == MsgType.ACK_SUCCESS || rcvdmsg.msgType == MsgType.ACK) objReq2.UpdateTestResult(TestResult.Warning);
                            else
                            {
                                objReq2.UpdateTestResult(TestResult.Error);
                            }
                            objReq2.UpdateTestDesc("Response for Proprietary/5 packet is " + rcvdmsg.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(objReq2, rcvdmsg.GlobalPktIndex, rcvdmsg.dStartTime, rcvdmsg.dStopTime);
                        }
                        else
                        {
                            objReq2.UpdateTestResult(TestResult.Error);
                            objReq2.UpdateTestDesc("No response was generated for Proprietary/5 packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        objReq2.UpdateTestDesc("Tester unable to send Proprietary/5 packet ,Verify the setup and rerun");
                        objReq2.UpdateTestResult(TestResult.Error);
                    }
                    // Sub-result 2 is added whether or not a reply was found.
                    qITest.AddTest(objReq2);

                }
                else
                {
                    objReq1.UpdateTestDesc("Tester unable to send Proprietary/5 data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    objReq1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(objReq1);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so ValidateTest still re-applies the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return result;

        }

        /// <summary>
        /// Tells waitforvalidMsgs to wait for one PROPRIETARY_5 packet and gives the texts for the
        /// seen and not-yet-seen states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatMsgeleList = new List<StatusMessageElement>();
            StatusMessageElement objElement = new StatusMessageElement(MsgType.PROPRIETARY_5);
            objElement.strReceivedExpData = "Tester sent Proprietary 0x58 data packet.";
            objElement.strNotreceivedExpData = "Tester yet to send Proprietary 0x58 data packet, please adjust the coil!";
            lstStatMsgeleList.Add(objElement);

            return new StatusMessage(lstStatMsgeleList, 1);
        }
    }
}
