/*
 * Runs a negative-path scenario expecting a Proprietary_2e packet after a CFG_ep request, then
 * grades the capture. ExecuteTestcase starts the service and, for a selected test, sends a PTX
 * start command. The payload is 40 followed by the bytes UpdatePayload(40) returns. The run waits
 * for CPX coil data, for completion and for a Proprietary_2e status message, then stores the
 * updated messages in a validation helper. ValidateTest uses the first stored helper and picks the
 * earliest Proprietary_2e with an earlier CFG_ep request, without checking decoded fields. It
 * records the send result and grades the response: motion-detected passes, and the configuration
 * responses are NA.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_030 : iTestCase
    {
        /// <summary>
        /// Set in the constructor from GetTesterCommCfgObject(false); the ObjComm setter can swap
        /// it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per selected run; ValidateTest uses only index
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
        /// The empty list created here lets ValidateTest fall into Need_Inputs, instead of failing
        /// on a null list, when nothing was captured.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_030()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bResult = false;
            // The service is stopped after the selection check as well, so the start and stop
            // calls always pair.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload starts with 40 and continues with UpdatePayload(40), so its first
                // byte and the helper's argument are the same value.
                List<byte> lstAddintionlPyld = new List<byte>() { 40 };
                lstAddintionlPyld.AddRange(ObjComm.objhelper.UpdatePayload(40));
                ObjComm.StartTestCase_V_1_3(9, CoilType.PTX, SectionID.RKE, false, true, lstAddintionlPyld);
                ObjComm.Pol_UserInteractions(TestAction.WaitForCoilData, CoilType.CPX);
                ObjComm.Pol_UserInteractions(TestAction.WaitForTestCaseCompletion, CoilType.PTX);
                // Getupdatedmsgs is called after the wait for the Proprietary_2e status, so the
                // capture covers the wait.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.sScanTool_CPX_ExisitingVehicleBlockVIN, CoilType.PTX));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bResult;

        }

        public bool ValidateTest()
        {
            bool bResult = false;
            // The count check guards the index 0 read; without a capture the result becomes
            // Need_Inputs with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The top-level object's own TestResult, as it stands after the sub-results are
                // added, is passed back through UpdateTestResult.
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
                QITestResult m_TestResult1 = new QITestResult("TD_8_3_9 : Verify Proprietary/2e packet", 1);
                QITestResult m_TestResult2 = new QITestResult("TD_8_3_9 : Verify the Response of Proprietary/2e packet", 2);

                // Capture order is kept, so the earliest Proprietary_2e with a prior CFG_ep wins.
                List<QIMsg> QIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.Proprietary_2e);
                QIMsg qIMsg = null;
                foreach (QIMsg q in QIMsgs)
                {
                    // The candidate is taken only when the look-back from its index yields a
                    // CFG_ep request; otherwise the loop moves on.
                    QIMsg qIMsg_ = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_ep, MsgCategory.Request_EP, 0, q.iMsgInd);
                    if (qIMsg_ != null && qIMsg_.msgType == MsgType.CFG_ep)
                    {
                        qIMsg = q;
                        break;
                    }
                }

                if (qIMsg != null)
                {
                    // PASS depends only on finding a qualifying packet; no field of the packet is
                    // checked.
                    m_TestResult1.UpdateTestResult(TestResult.PASS);
                    m_TestResult1.UpdateTestDesc("Tester sent Proprietary/2e data packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI));
                    // A second look-back decides which of the two descriptions is passed next.
                    QIMsg qq = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFG_ep, MsgCategory.Request_EP, 0, qIMsg.iMsgInd);

                    if (qq.msgType == MsgType.CFG_ep)
                        m_TestResult1.UpdateTestDesc("Proprietary/2e data packet is sent next immediate to CFG/ep packet");
                    else
                        m_TestResult1.UpdateTestDesc("Proprietary/2e data packet is not sent next immediate to CFG/ep packet");

                    ModuleHelperTPR.Map_TestResult_Index_Timing(m_TestResult1, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                    // Sub-result 1 is attached before the response is looked up, so an exception
                    // there does not lose it.
                    qITest.AddTest(m_TestResult1, true);

                    if (qIMsg != null)
                    {
                        // The response is tied to the request by its QIP_SourceMsgType element.
                        QIMsg qResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.QIP_SourceMsgType);
                        if (qResponse != null)
                        {
                            // Motion-detected gives PASS. The authenticated or not-authenticated
                            // WAK response, or CFG_rr, gives NA, and any other type gives
                            // Need_Inputs; for example, CFG_rr yields NA.
                            if (qResponse.msgType == MsgType.GENERAL_SEC_A2_motion_detected)
                                m_TestResult2.UpdateTestResult(TestResult.PASS);
                            else if (qResponse.msgType == MsgType.CFG_WAK_Not_Authenticated || qResponse.msgType == MsgType.CFG_WAK_Authenticated || qResponse.msgType == MsgType.CFG_rr)
                                m_TestResult2.UpdateTestResult(TestResult.NA);
                            else
                                m_TestResult2.UpdateTestResult(TestResult.Need_Inputs);
                            m_TestResult2.UpdateTestDesc("Response for Proprietary/2e packet is " + qResponse.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(m_TestResult2, qResponse.GlobalPktIndex, qResponse.dStartTime, qResponse.dStopTime);
                        }
                        else
                        {
                            m_TestResult2.UpdateTestResult(TestResult.Need_Inputs);
                            m_TestResult2.UpdateTestDesc("No response was generated for Proprietary/2e packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        m_TestResult2.UpdateTestDesc("Tester unable to send Proprietary/2e packet ,Verify the setup and rerun");
                        m_TestResult2.UpdateTestResult(TestResult.Need_Inputs);
                    }
                    // Sub-result 2 is recorded with its grade, or with Need_Inputs when no
                    // response exists.
                    qITest.AddTest(m_TestResult2, true);
                }
                else
                {
                    // No qualifying packet means only sub-result 1 is added, marked Need_Inputs.
                    m_TestResult1.UpdateTestDesc("Tester unable to send Proprietary/2e data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    m_TestResult1.UpdateTestResult(TestResult.Need_Inputs);
                    qITest.AddTest(m_TestResult1, true);
                }
            }
            catch (Exception e1)
            {
                // The exception is logged with the test id and swallowed; earlier sub-results
                // remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e1);
            }

            return bResult;

        }

        /// <summary>
        /// Declares a single expected element: a Proprietary_2e message keyed on QIP_SourceMsgType,
        /// with its received and not-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusbytes = new List<StatusMessageElement>();
            StatusMessageElement s3 = new StatusMessageElement(MsgType.Proprietary_2e, false, 1, MsgDecodedEnum.QIP_SourceMsgType);
            s3.strReceivedExpData = "Tester sent Proprietary 0x28 data packet.";
            s3.strNotreceivedExpData = "Tester yet to send Proprietary 0x28 data packet, please adjust the coil!";
            statusbytes.Add(s3);
            return new StatusMessage(statusbytes, 1);
        }
    }
}
