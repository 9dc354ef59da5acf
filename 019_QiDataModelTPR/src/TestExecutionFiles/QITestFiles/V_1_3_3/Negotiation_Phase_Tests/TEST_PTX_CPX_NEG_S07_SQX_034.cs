/*
 * Runs one negotiation-phase test: the tester is configured with the payload from
 * AdditionalTestcasesEnum_V_1_3.Illegal_WPID_HI, and the captured traffic is then checked for a
 * WPID_hi packet and the reply to it. ExecuteTestcase starts the service and, only when the test
 * case is selected, configures the run, prompts for coil placement, waits for the packet listed by
 * AddStatusMsgs and stores the capture as a QIvalidationhelper. ValidateTest later passes the
 * first stored helper to ValidateSubTest, which adds two numbered sub-results to the test's result
 * object. Validation therefore needs ExecuteTestcase to have run first and added to
 * qIvalidationhelpers.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_034 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool result = false;

            // Start_Service runs before the selection check and Stop_Service runs after it, so the
            // service is started and stopped even for an unselected test; only the capture in
            // between is skipped.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstCFG = new List<byte>();
                // The decoded bytes for the Illegal_WPID_HI case become the configuration payload
                // that StartTestCase_V_1_3 receives on the next line.
                lstCFG = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Illegal_WPID_HI, -1);

                ObjComm.StartTestCase_V_1_3(9, CoilType.FAT, SectionID.SectionID_9, false, true, lstCFG, false);
                // The two user interactions follow the configuration in this order: INCOIL with
                // the PRI coil type, then UPDATE.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.INCOIL, CoilType.PRI, true, true, false);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.UPDATE);
                // Waits up to the QITimingParameters._1_MinutesDelay limit for the entry that
                // AddStatusMsgs describes. The messages are fetched on the next line whether or
                // not the wait succeeded, so a helper is stored in either case.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COIL1, CoilType.FAT));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            // The pass or fail verdict is not carried by this return value; it is built later in
            // ValidateTest.
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // An empty list means ExecuteTestcase stored no capture, so the whole test is marked
            // Error with a setup hint instead of running the sub-tests.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current TestResult after ValidateSubTest has added its
                // sub-results to it.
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
        /// Picks the first WPID_hi message whose decoded sfcid and sfc elements equal 2330273 and
        /// 21446 and that has a sent CFG_negotiated_power_level before it. It then records
        /// sub-result 1 for that packet and sub-result 2 for the reply. If no message qualifies,
        /// only sub-result 1 is added, marked Error. An exception is logged, and any sub-results
        /// already added stay in place.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;

            QiDataResultsModel.QITestResult objReq1 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID/hi packet", 1);
            QiDataResultsModel.QITestResult objReq2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of WPID/hi packet", 2);

            try
            {
                QIMsg qiMsgWPIDhi = null;

                // FindAll keeps capture order, so the break in the loop makes the earliest
                // qualifying packet win.
                List<QIMsg> lstwpidhimsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.WPID_hi);

                foreach (QIMsg iMsg in lstwpidhimsgs)
                {
                    QIMsgElement objEleSubId = ObjComm.objhelper.GetQIdecodedElement(iMsg.iMsgElements, MsgDecodedEnum.WPID_hi_sfcid);
                    QIMsgElement objEleSfc = ObjComm.objhelper.GetQIdecodedElement(iMsg.iMsgElements, MsgDecodedEnum.WPID_hi_sfc);

                    // Both decoded values must match the fixed pair; a packet that matches on only
                    // one of them is skipped.
                    if (objEleSubId.ParamValue == 2330273 && objEleSfc.ParamValue == 21446)
                    {
                        // Looks back from this packet's iMsgInd for a SENT
                        // CFG_negotiated_power_level. The null-conditional comparison treats a
                        // missing result as no match instead of throwing.
                        QIMsg cfgepmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_negotiated_power_level, MsgCategory.SENT, -1, iMsg.iMsgInd);
                        if (cfgepmsg?.msgType == MsgType.CFG_negotiated_power_level)
                        {
                            qiMsgWPIDhi = iMsg;
                            break;
                        }
                    }
                }
                if (qiMsgWPIDhi != null)
                {
                    objReq1.UpdateTestDesc("Tester sent WPID/hi data packet at " + StaticHelpers.FormatTime(qiMsgWPIDhi.dStartTime));

                    // Repeats the lookback for the chosen packet to decide which placement note
                    // goes into the description.
                    QIMsg wpidcfgepmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_negotiated_power_level, MsgCategory.SENT, -1, qiMsgWPIDhi.iMsgInd);

                    if (wpidcfgepmsg?.msgType == MsgType.CFG_negotiated_power_level) objReq1.UpdateTestDesc("WPID/hi data packet is sent next immediate to CFG/ep packet");
                    else objReq1.UpdateTestDesc("WPID/hi data packet is not sent next immediate to CFG/ep packet");

                    // Ties sub-result 1 to the packet's global index and its start and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(objReq1, qiMsgWPIDhi.GlobalPktIndex, qiMsgWPIDhi.dStartTime, qiMsgWPIDhi.dStopTime);

                    if (qiMsgWPIDhi?.msgType == MsgType.WPID_hi)
                    {
                        QIMsgElement objEleSubId = ObjComm.objhelper.GetQIdecodedElement(qiMsgWPIDhi.iMsgElements, MsgDecodedEnum.WPID_hi_sfcid);
                        QIMsgElement objEleSfc = ObjComm.objhelper.GetQIdecodedElement(qiMsgWPIDhi.iMsgElements, MsgDecodedEnum.WPID_hi_sfc);

                        // PASS needs the same pair used for selection. Both values are printed in
                        // hexadecimal with ToString("X"), so 21446 appears as 0x53C6 and 2330273
                        // as 0x238EA1.
                        if (objEleSubId.ParamValue == 2330273 && objEleSfc.ParamValue == 21446)
                        {
                            objReq1.UpdateTestResult(TestResult.PASS);
                            objReq1.UpdateTestDesc("Tester sent WPID data packet is 0x" + objEleSubId.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(qiMsgWPIDhi.dStartTime));
                            objReq1.UpdateTestDesc("Received WPID packet With CRC value 0x" + objEleSfc.ParamValue.ToString("X"));
                        }
                        else
                        {
                            objReq1.UpdateTestResult(TestResult.Error);
                            objReq1.UpdateTestDesc("Tester sent WPID data packet is 0x" + objEleSubId.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(qiMsgWPIDhi.dStartTime));
                            objReq1.UpdateTestDesc("Tester sent WPID packet With CRC value 0x" + objEleSfc.ParamValue.ToString("X"));
                        }
                    }
                    // Sub-result 1 is added whether it passed or not, before the reply is looked
                    // up.
                    qITest.AddTest(objReq1);


                    if (qiMsgWPIDhi != null)
                    {
                        QIMsg rcvdmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qiMsgWPIDhi, MsgDecodedEnum.SUCCESS);
                        if (rcvdmsg != null)
                        {
                            // ACK or RENEG_REQ gives PASS, FOD_Status or ACK_SUCCESS gives
                            // Warning, and any other reply type gives Error. A missing reply is
                            // also Error, in the else branch below.
                            if (rcvdmsg.msgType == MsgType.ACK || rcvdmsg.msgType == MsgType.RENEG_REQ) objReq2.UpdateTestResult(TestResult.PASS);
                            else if (rcvdmsg.msgType == MsgType.FOD_Status || rcvdmsg.msgType == MsgType.ACK_SUCCESS) objReq2.UpdateTestResult(TestResult.Warning);
                            else
                            {
                                objReq2.UpdateTestResult(TestResult.Error);
                            }
                            objReq2.UpdateTestDesc("Response for WPID/hi packet is " + rcvdmsg.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(objReq2, rcvdmsg.GlobalPktIndex, rcvdmsg.dStartTime, rcvdmsg.dStopTime);
                        }
                        else
                        {
                            objReq2.UpdateTestResult(TestResult.Error);
                            objReq2.UpdateTestDesc("No response was generated for WPID/hi packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        objReq2.UpdateTestDesc("Tester unable to send WPID/hi packet ,Verify the setup and rerun");
                        objReq2.UpdateTestResult(TestResult.Error);
                    }
                    // Sub-result 2 is added whether or not a reply was found.
                    qITest.AddTest(objReq2);

                }
                else
                {
                    // Only sub-result 1 is added in this branch, so the report has no response
                    // entry.
                    objReq1.UpdateTestDesc("Tester unable to send WPID/hi data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    objReq1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(objReq1);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the test ID and not rethrown, so ValidateTest goes
                // on to re-apply the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return result;

        }

        /// <summary>
        /// Builds the wait list for waitforvalidMsgs: one WPID_hi entry, with the text shown when
        /// the packet has been seen and the prompt shown while it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatMsgeleList = new List<StatusMessageElement>();
            StatusMessageElement objElement = new StatusMessageElement(MsgType.WPID_hi);
            objElement.strReceivedExpData = "Tester sent WPID/hi data packet.";
            objElement.strNotreceivedExpData = "Tester yet to send WPID/hi data packet, please adjust the coil!";
            lstStatMsgeleList.Add(objElement);

            return new StatusMessage(lstStatMsgeleList, 1);
        }
    }
}
