/*
 * Drives one tester run that sends an FOD/rf packet built from the FodReqRfu bytes plus 0x01 and
 * 0x6F, then grades the captured traffic. ExecuteTestcase starts the service. For a selected test
 * only, it starts the tester, prompts the coil actions, waits for a TPT_FOD_DATA packet and stores
 * the capture, then stops the service. ValidateTest, called afterward, grades the first capture.
 * The overload finds a matching FOD data packet, checks two of its decoded fields and grades the
 * reply, where an establishment abort is the passing outcome. testCase must be assigned before
 * either call.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using static AppFrameWork.StaticHelpers;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_025 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_025()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Started before the selection check so the closing Stop_Service always has a matching
            // start; an unselected test leaves the capture list empty.
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstEnumdecode = new List<byte>();

                lstEnumdecode = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.FodReqRfu);
                // Both appended bytes are traced in validation. 0x01 must decode as FodData_E
                // equal to 1, and 0x6F as FodData_Rfu equal to 0x6F, that is 111.
                lstEnumdecode.Add(0x01);
                lstEnumdecode.Add(0x6F);

                ObjComm.StartTestCase_V_1_3(9, CoilType.Specification, SectionID.SQX,
                     false, true, lstEnumdecode, false);
                ObjComm.Pol_UserInteractions(TestAction.CoilTapped, CoilType.Validation);
                ObjComm.Pol_UserInteractions(TestAction.SetCoilInPlace, CoilType.Specification);
                // The wait's outcome is ignored, so the capture from Getupdatedmsgs is stored even
                // if no FOD packet arrived within the one-minute bound.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.Specification));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return status;
        }
        public bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded. The overload adds sub-results to
                // TestResultObject, and the next call passes its own TestResult back.
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return status;
        }
        /// <summary>
        /// Any exception is logged through FWHost with the test id and swallowed, leaving
        /// already-added sub-results in qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                // The sub-results here are numbered 2 and 3. The second is added only when a
                // matching packet was found.
                QITestResult _result = new QITestResult("TD_8_3_9 : Verify FOD/rf packet", 2);
                QITestResult _result2 = new QITestResult("TD_8_3_9 : Verify the Response of FOD/rf packet", 3);

                QIMsg qimsg = null;
                // get the TPT_FOD_DATA packets into list
                var lstMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.TPT_FOD_DATA);

                // loop through the each message by taking each packet name
                foreach (var qiMsg in lstMsgs)
                {
                    // A packet qualifies when FodData_Rfu decodes as 0x6F and GetPrevQImessage,
                    // searching from its iMsgInd, returns a TPT_CFG_EP. The first qualifying
                    // packet wins. Example: a packet with Rfu 0x00 is skipped even if CFG/ep is
                    // found before it.
                    var val = ObjComm.objhelper.GetQIdecodedElement(qiMsg.iMsgElements, MsgDecodedEnum.FodData_Rfu);
                    // verify the reserved value is 111 and that the previous message is TPT_CFG_EP
                    if (val.DecodedVal == 0x6F)
                    {
                        var Prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.TPT_CFG_EP, MsgCategory.AllTagsAnyFlg, 0, qiMsg.iMsgInd);
                        if (Prevmsg?.msgType == MsgType.TPT_CFG_EP)
                        {
                            qimsg = qiMsg;
                            break;
                        }
                    }
                }

                if (qimsg != null)
                {
                    // Descriptions accumulate: first the send time, then whether the repeated
                    // lookup found CFG/ep, and on PASS the send time again.
                    _result.UpdateTestDesc("Tester sent FOD/rf data packet at " + StaticHelpers.FormatTime(qimsg.dStartTime));

                    var prevMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.TPT_CFG_EP, MsgCategory.AllTagsAnyFlg, 0, qimsg.iMsgInd);
                    if (prevMsg.msgType == MsgType.TPT_CFG_EP)
                        _result.UpdateTestDesc("FOD/rf is sent next immediate to CFG/ep packet");
                    else
                        _result.UpdateTestDesc("FOD/rf is not sent next immediate to CFG/ep packet");

                    ModuleHelperTPR.Map_TestResult_Index_Timing(_result, qimsg.GlobalPktIndex, qimsg.dStartTime, qimsg.dStopTime);

                    // qimsg was taken from the TPT_FOD_DATA list, so this check holds, and both
                    // decoded fields are compared.
                    if (qimsg?.msgType == MsgType.TPT_FOD_DATA)
                    {
                        var request = ObjComm.objhelper.GetQIdecodedElement(qimsg.iMsgElements, MsgDecodedEnum.FodData_E);
                        var rfu = ObjComm.objhelper.GetQIdecodedElement(qimsg.iMsgElements, MsgDecodedEnum.FodData_Rfu);
                        // Example: the payload's 0x01 and 0x6F decode as E = 1 and Rfu = 0x6F,
                        // giving PASS. Any other pair gives NotAvailable.
                        if (request.DecodedVal == 1 && rfu.DecodedVal == 0x6F)
                        {
                            _result.UpdateTestResult(TestResult.PASS);
                            _result.UpdateTestDesc("Tester sent FOD/rf data packet at " + StaticHelpers.FormatTime(qimsg.dStartTime));
                        }
                        else
                        {
                            _result.UpdateTestResult(TestResult.NotAvailable);
                            _result.UpdateTestDesc("Tester unable to send FOD/rf data packet.");
                        }
                    }
                    // The packet's sub-result is recorded before the reply is examined, so an
                    // exception in reply handling does not drop it.
                    qITest.AddTest(_result, true);

                    // Grading here runs opposite to the SRQ/prop case. Link and power-removal
                    // establishment aborts are PASS, RMAlert and link establishment failure are
                    // NOT_RUN, and other types are NotAvailable. A null reply gives NotAvailable
                    // with a rerun hint.
                    var msgresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qimsg, MsgDecodedEnum.AlertStatus);
                    if (msgresponse != null)
                    {
                        if (msgresponse.msgType == MsgType.TPT_Link_EstablishmentAbort || msgresponse.msgType == MsgType.TPT_PwrRmvl_EstablishmentAbort)
                            _result2.UpdateTestResult(TestResult.PASS);
                        else if (msgresponse.msgType == MsgType.RMAlert || msgresponse.msgType == MsgType.TPT_Link_EstablishmentFailure)
                            _result2.UpdateTestResult(TestResult.NOT_RUN);
                        else
                            _result2.UpdateTestResult(TestResult.NotAvailable);
                        _result2.UpdateTestDesc("Response for FOD/rf packet is " + msgresponse.msgType.ToString());
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_result2, msgresponse.GlobalPktIndex, msgresponse.dStartTime, msgresponse.dStopTime);
                    }
                    else
                    {
                        _result2.UpdateTestResult(TestResult.NotAvailable);
                        _result2.UpdateTestDesc("No response was generated for FOD/rf packet, verify the setup and rerun");
                    }
                    qITest.AddTest(_result2, true);
                }
                else
                {
                    // Reached when no FOD packet had Rfu 0x6F with CFG/ep found before it; only
                    // the first sub-result is added.
                    _result.UpdateTestDesc("Tester unable to send FOD/rf data packet, Verfy the setup and rerun.");
                    _result.UpdateTestResult(TestResult.NotAvailable);
                    qITest.AddTest(_result, true);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex); }
            return status;
        }
        /// <summary>
        /// Builds the wait condition: a single TPT_FOD_DATA element keyed to AlertStatus, with
        /// operator texts for the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstSt = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.TPT_FOD_DATA, false, 1, MsgDecodedEnum.AlertStatus);
            statusMessageElement.strReceivedExpData = "Tester sent FOD data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil!";
            lstSt.Add(statusMessageElement);

            return new StatusMessage(lstSt, 1);
        }
    }
}
