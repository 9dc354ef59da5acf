/*
 * Runs one negative-path tester scenario and then grades what was captured. ExecuteTestcase starts
 * the service and, only when the test is selected, sends a PTX start command with an enum-derived
 * payload. It then waits for CPX coil data, for test completion and for a Spec_Req_fsk status
 * message, and stores the updated message log in a validation helper. ValidateTest reads the first
 * stored helper and picks the earliest qualifying Spec_Req_fsk packet that has an earlier CFG_ep
 * request. It records up to two sub-results: whether the packet was sent, and how its response is
 * graded. ExecuteTestcase must run first, because validation reads only the list it fills.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_004 : iTestCase
    {
        /// <summary>
        /// Shared by execution and validation. The constructor fills it from
        /// GetTesterCommCfgObject(false), and the public setter can replace it before use.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds at most one entry per call, and ValidateTest only ever reads index
        /// 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// The list is created empty here, so when execution was skipped ValidateTest can take its
        /// Need_Inputs branch instead of failing on a null list.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bResult = false;
            // The service is started before the selection check and stopped after it, so every
            // start is paired with a stop even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstAddintionlPyld = new List<byte>();
                // The decoded enum bytes form the start of the payload, and 0x03 then 0x04 are
                // appended in that order, so the payload always ends with those two bytes.
                lstAddintionlPyld = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Vehicle_In_Reset_Level_Demonstration,-1);
                lstAddintionlPyld.Add(0x03);
                lstAddintionlPyld.Add(0x04);
                // The start command targets the PTX coil while the next wait is on CPX coil data,
                // so both coils take part in one run.
                ObjComm.StartTestCase_V_1_3(9, CoilType.PTX, SectionID.RKE, false, true, lstAddintionlPyld);
                ObjComm.Pol_UserInteractions(TestAction.WaitForCoilData, CoilType.CPX);
                ObjComm.Pol_UserInteractions(TestAction.WaitForTestCaseCompletion, CoilType.PTX);
                // Getupdatedmsgs is read only after this wait returns, so the capture includes
                // anything that arrived while the status message from AddStatusMsgs was awaited.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.sScanTool_CPX_ExisitingVehicleBlockVIN, CoilType.PTX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bResult;

        }

        public bool ValidateTest()
        {
            bool bResult = false;
            // The count check guards the index 0 read; an unselected run leaves the list empty and
            // ends in Need_Inputs with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-results have been added, the top-level object's current TestResult
                // is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Need_Inputs);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bResult;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;

            try
            {
                QITestResult m_TestResult1 = new QITestResult("TD_8_3_9 : Verify Specific Request/fsk packet", 1);
                QITestResult m_TestResult2 = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request/fsk packet", 2);

                // FindAll keeps the log's order, so the loop below settles on the earliest packet
                // that passes both checks.
                List<QIMsg> QIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Spec_Req_fsk);
                QIMsg qIMsg = null;
                foreach (QIMsg q in QIMsgs)
                {
                    QIMsgElement qIMsgElement1 = ObjComm.objhelper.GetQIdecodedElement(q.iMsgElements,MsgDecodedEnum.Specific_Request_Message_Type);                    
                    QIMsgElement qIMsgElement2 = ObjComm.objhelper.GetQIdecodedElement(q.iMsgElements,MsgDecodedEnum.Append_Request_EP_Status);

                    // A packet with request type 3 and appended status 1 passes. A packet with
                    // request type 3 and status 0 is skipped, even if a CFG_ep precedes it.
                    if (qIMsgElement1 != null && qIMsgElement1.DecodedVal == 3 && qIMsgElement2 !=null && qIMsgElement2.DecodedVal == 1)
                    {
                        // Looks back from this packet's index for a CFG_ep request. The packet is
                        // accepted, and the search stopped, only when that look-back returns a
                        // CFG_ep message.
                        QIMsg qIMsg_ = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_ep, MsgCategory.Request_EP, 0, q.iMsgInd);
                        if (qIMsg_ != null && qIMsg_.msgType == MsgType.CFG_ep)
                        {
                            qIMsg = q;
                            break;
                        }
                    }
                }

                if (qIMsg != null)
                {
                    QIMsgElement qIMsgElement1 = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Specific_Request_Message_Type);
                    QIMsgElement qIMsgElement2 = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Append_Request_EP_Status);

                    if (qIMsgElement1 != null && qIMsgElement1.DecodedVal == 3 && qIMsgElement2 != null && qIMsgElement2.DecodedVal == 1)
                    {
                        m_TestResult1.UpdateTestResult(TestResult.PASS);
                        // The appended status value is printed in hex and the start time in
                        // milliseconds; a ParamValue of 1 appears as "0x1".
                        m_TestResult1.UpdateTestDesc("Tester sent SRQ/fsk data packet with payload as 0x" + qIMsgElement2.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI));
                    }
                    else
                    {
                        m_TestResult1.UpdateTestResult(TestResult.Need_Inputs);
                        m_TestResult1.UpdateTestDesc("Tester unable to send SRQ/fsk data packet");
                    }
                    // Ties sub-result 1 to the packet's global index and its start and stop times,
                    // so the result can be located in the capture.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(m_TestResult1, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                    // The look-back is repeated here, and the description passed next depends on
                    // whether it again returns CFG_ep.
                    QIMsg qq = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_ep, MsgCategory.Request_EP, 0, qIMsg.iMsgInd);

                    if (qq.msgType == MsgType.CFG_ep)
                        m_TestResult1.UpdateTestDesc("SRQ/fsk data packet is sent next immediate to CFG/ep packet");
                    else
                        m_TestResult1.UpdateTestDesc("SRQ/fsk data packet is not sent next immediate to CFG/ep packet");
                    // Sub-result 1 is attached before the response lookup, so it stays recorded
                    // even if that lookup throws.
                    qITest.AddTest(m_TestResult1, true);

                    if (qIMsg != null)
                    {
                        // The response is matched to this request through its QIP_SourceMsgType
                        // element.
                        QIMsg qResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.QIP_SourceMsgType);
                        if (qResponse != null)
                        {
                            // CFG_WAK_Authenticated gives PASS. Not-authenticated, motion-detected
                            // or CFG_rr gives NA, and any other type gives Need_Inputs; for
                            // example, a CFG_rr response yields NA.
                            if (qResponse.msgType == MsgType.CFG_WAK_Authenticated)
                                m_TestResult2.UpdateTestResult(TestResult.PASS);
                            else if (qResponse.msgType == MsgType.CFG_WAK_Not_Authenticated || qResponse.msgType == MsgType.GENERAL_SEC_A2_motion_detected || qResponse.msgType == MsgType.CFG_rr)
                                m_TestResult2.UpdateTestResult(TestResult.NA);
                            else
                                m_TestResult2.UpdateTestResult(TestResult.Need_Inputs);
                            m_TestResult2.UpdateTestDesc("Response for SRQ/fsk packet is " + qResponse.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(m_TestResult2, qResponse.GlobalPktIndex, qResponse.dStartTime, qResponse.dStopTime);

                        }
                        else
                        {
                            m_TestResult2.UpdateTestResult(TestResult.Need_Inputs);
                            m_TestResult2.UpdateTestDesc("No response was generated for SRQ/fsk packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        m_TestResult2.UpdateTestDesc("Tester unable to send SRQ/fsk packet ,Verify the setup and rerun");
                        m_TestResult2.UpdateTestResult(TestResult.Need_Inputs);
                    }
                    qITest.AddTest(m_TestResult2, true);
                }
                else
                {
                    // With no qualifying packet, only sub-result 1 is added, marked Need_Inputs;
                    // sub-result 2 is not added at all.
                    m_TestResult1.UpdateTestDesc("Tester unable to send SRQ/fsk data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    m_TestResult1.UpdateTestResult(TestResult.Need_Inputs);
                    qITest.AddTest(m_TestResult1, true);
                }

            }
            catch (Exception e1)
            {
                // The exception is logged with the test id and swallowed; sub-results added before
                // the throw stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e1);
            }

            return bResult;

        }

        /// <summary>
        /// Declares a single expected element: a Spec_Req_fsk message keyed on
        /// Append_Request_EP_Status, with the texts to show when it is received and when it is not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusbytes = new List<StatusMessageElement>();
            StatusMessageElement s3 = new StatusMessageElement(MsgType.Spec_Req_fsk, false, 1, MsgDecodedEnum.Append_Request_EP_Status);
            s3.strReceivedExpData = "Tester sent SRQ/FSK data packet.";
            s3.strNotreceivedExpData = "Tester yet to send SRQ/FSK data packet, please adjust the coil!";
            statusbytes.Add(s3);
            return new StatusMessage(statusbytes, 1);
        }
    }
}
