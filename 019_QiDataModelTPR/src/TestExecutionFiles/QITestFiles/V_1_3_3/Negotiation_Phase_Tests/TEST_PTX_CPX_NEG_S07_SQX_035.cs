/*
 * Runs a negotiation-phase test in which the tester is configured with the payload from
 * AdditionalTestcasesEnum_V_1_3.Illegal_WPID_LO; the capture is then checked for a WPID_lo packet
 * and its reply. ExecuteTestcase brackets the work between Start_Service and Stop_Service, and
 * only for a selected test case does it configure the tester, ask for coil placement, wait for the
 * packet named in AddStatusMsgs and store the capture. ValidateTest hands the first stored
 * QIvalidationhelper to ValidateSubTest, which adds up to two numbered sub-results. Without a
 * prior ExecuteTestcase capture, ValidateTest reports Error.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_035 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool result = false;

            // The service is started for every run, selected or not, and is always stopped further
            // down.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstCFG = new List<byte>();
                // The Illegal_WPID_LO case is decoded into the bytes handed to StartTestCase_V_1_3
                // as the tester configuration.
                lstCFG = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Illegal_WPID_LO, -1);

                ObjComm.StartTestCase_V_1_3(9, CoilType.FAT, SectionID.SectionID_9, false, true, lstCFG, false);
                // Coil placement (INCOIL, PRI) is requested before UPDATE, and both follow the
                // configuration call.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.INCOIL, CoilType.PRI, true, true, false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.UPDATE);
                // The wait ends on success or when the QITimingParameters._1_MinutesDelay limit is
                // reached. The capture is stored in both cases, tagged COIL1 and FAT.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COIL1, CoilType.FAT));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            // This flag is not where the outcome is kept; ValidateTest writes the verdict into the
            // result objects.
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // With no stored helper the test is set to Error and given a setup hint; only index 0
            // is validated otherwise.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result object's own TestResult once the sub-results are
                // attached.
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
        /// Chooses the earliest WPID_lo message whose WPID_hi_sfcid and WPID_hi_sfc decoded
        /// elements equal 2330273 and 21446 and that follows a sent CFG_negotiated_power_level. It
        /// then grades the packet as sub-result 1 and its reply as sub-result 2. When nothing
        /// qualifies, a single Error sub-result is added. Exceptions are logged and not rethrown.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;

            QiDataResultsModel.QITestResult objReq1 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID/lo packet", 1);
            QiDataResultsModel.QITestResult objReq2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of WPID/lo packet", 2);

            try
            {
                QIMsg qiMsgWPIDlo = null;

                // Capture order is kept, so the loop's break selects the first match.
                List<QIMsg> lstwpidlomsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.WPID_lo);

                foreach (QIMsg iMsg in lstwpidlomsgs)
                {
                    QIMsgElement objEleSubId = ObjComm.objhelper.GetQIdecodedElement(iMsg.iMsgElements, MsgDecodedEnum.WPID_hi_sfcid);
                    QIMsgElement objEleSfc = ObjComm.objhelper.GetQIdecodedElement(iMsg.iMsgElements, MsgDecodedEnum.WPID_hi_sfc);

                    // The decoded sfcid and sfc values must both equal the fixed pair before the
                    // lookback is tried.
                    if (objEleSubId.ParamValue == 2330273 && objEleSfc.ParamValue == 21446)
                    {
                        // Searches backward from iMsgInd for a sent CFG_negotiated_power_level; a
                        // null result fails the comparison and the loop moves on.
                        QIMsg cfgepmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_negotiated_power_level, MsgCategory.SENT, -1, iMsg.iMsgInd);
                        if (cfgepmsg?.msgType == MsgType.CFG_negotiated_power_level)
                        {
                            qiMsgWPIDlo = iMsg;
                            break;
                        }
                    }
                }
                if (qiMsgWPIDlo != null)
                {
                    objReq1.UpdateTestDesc("Tester sent WPID/lo data packet at " + StaticHelpers.FormatTime(qiMsgWPIDlo.dStartTime));

                    // A second lookback for the chosen packet selects which of the two placement
                    // notes is written.
                    QIMsg wpidlocfgepmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_negotiated_power_level, MsgCategory.SENT, -1, qiMsgWPIDlo.iMsgInd);

                    if (wpidlocfgepmsg.msgType == MsgType.CFG_negotiated_power_level) objReq1.UpdateTestDesc("WPID/lo data packet is sent next immediate to CFG/ep packet");
                    else objReq1.UpdateTestDesc("WPID/lo data packet is not sent next immediate to CFG/ep packet");
                    // Records the packet's global index and timing on sub-result 1.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(objReq1, qiMsgWPIDlo.GlobalPktIndex, qiMsgWPIDlo.dStartTime, qiMsgWPIDlo.dStopTime);

                    if (qiMsgWPIDlo?.msgType == MsgType.WPID_lo)
                    {
                        QIMsgElement objEleSubId = ObjComm.objhelper.GetQIdecodedElement(qiMsgWPIDlo.iMsgElements, MsgDecodedEnum.WPID_hi_sfcid);
                        QIMsgElement objEleSfc = ObjComm.objhelper.GetQIdecodedElement(qiMsgWPIDlo.iMsgElements, MsgDecodedEnum.WPID_hi_sfc);

                        // Same pair as the selection. On either branch, both values are shown in
                        // hexadecimal, so 2330273 prints as 0x238EA1.
                        if (objEleSubId.ParamValue == 2330273 && objEleSfc.ParamValue == 21446)
                        {
                            objReq1.UpdateTestResult(TestResult.PASS);
                            objReq1.UpdateTestDesc("Tester sent WPID data packet is 0x" + objEleSubId.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(qiMsgWPIDlo.dStartTime));
                            objReq1.UpdateTestDesc("Tester sent WPID packet with CRC value 0x" + objEleSfc.ParamValue.ToString("X"));
                        }
                        else
                        {
                            objReq1.UpdateTestResult(TestResult.Error);
                            objReq1.UpdateTestDesc("Tester sent WPID data packet is 0x" + objEleSubId.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(qiMsgWPIDlo.dStartTime));
                            objReq1.UpdateTestDesc("Tester sent WPID packet With CRC value 0x" + objEleSfc.ParamValue.ToString("X"));
                        }
                    }
                    // Sub-result 1 is attached before the reply search, whatever its result.
                    qITest.AddTest(objReq1);

                    if (qiMsgWPIDlo != null)
                    {
                        // The reply is requested from GetQImessageResponse for the chosen packet
                        // with MsgDecodedEnum.SUCCESS.
                        QIMsg rcvdmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qiMsgWPIDlo, MsgDecodedEnum.SUCCESS);
                        if (rcvdmsg != null)
                        {
                            // Grading: ACK or RENEG_REQ is PASS, FOD_Status or ACK_SUCCESS is
                            // Warning, and any other type is Error. No reply at all is also Error.
                            if (rcvdmsg.msgType == MsgType.ACK || rcvdmsg.msgType == MsgType.RENEG_REQ) objReq2.UpdateTestResult(TestResult.PASS);
                            else if (rcvdmsg.msgType == MsgType.FOD_Status || rcvdmsg.msgType == MsgType.ACK_SUCCESS) objReq2.UpdateTestResult(TestResult.Warning);
                            else
                            {
                                objReq2.UpdateTestResult(TestResult.Error);
                            }
                            objReq2.UpdateTestDesc("Response for WPID/lo packet is " + rcvdmsg.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(objReq2, rcvdmsg.GlobalPktIndex, rcvdmsg.dStartTime, rcvdmsg.dStopTime);
                        }
                        else
                        {
                            objReq2.UpdateTestResult(TestResult.Error);
                            objReq2.UpdateTestDesc("No response was generated for WPID/lo packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        objReq2.UpdateTestDesc("Tester unable to send WPID/lo packet ,Verify the setup and rerun");
                        objReq2.UpdateTestResult(TestResult.Error);
                    }
                    // Sub-result 2 is attached in both the reply and no-reply cases.
                    qITest.AddTest(objReq2);

                }
                else
                {
                    // Without a qualifying packet, only this Error sub-result reaches the report.
                    objReq1.UpdateTestDesc("Tester unable to send WPID/lo data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    objReq1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(objReq1);
                }
            }
            catch (Exception ex)
            {
                // Logging replaces rethrowing, so a failure here still lets ValidateTest finish.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, this.testCase.TestId + "  --> ValidateTest()" + ex);
            }
            return result;

        }

        /// <summary>
        /// The single WPID_lo entry tells waitforvalidMsgs what to wait for and which prompt to
        /// show until it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatMsgeleList = new List<StatusMessageElement>();
            StatusMessageElement objElement = new StatusMessageElement(MsgType.WPID_lo);
            objElement.strReceivedExpData = "Tester sent WPID/lo data packet.";
            objElement.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";
            lstStatMsgeleList.Add(objElement);

            return new StatusMessage(lstStatMsgeleList, 1);
        }
    }
}
