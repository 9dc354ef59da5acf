/*
 * Drives one tester run that sends an SRQ/prop request with request value 255 plus one random
 * byte, then grades what was captured. ExecuteTestcase always starts and stops the service for the
 * test id. In between, and only for a selected test, it builds the payload, starts the tester,
 * prompts the coil actions, waits for an SRQ/prop packet and appends the capture to
 * qIvalidationhelpers. ValidateTest must follow it; it grades the first capture by choosing a
 * packet and then adding a sub-result for the packet and one for its reply. The constructor does
 * not set testCase, so it must be assigned before either call.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using static AppFrameWork.StaticHelpers;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_024 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// One capture is appended per selected run of ExecuteTestcase. Only the entry at index 0
        /// is ever graded.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_024()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Starting the service ahead of the selection check keeps it paired with Stop_Service
            // below in both branches; an unselected test adds no capture.
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstEnumdecode = new List<byte>();

                // The SrqPropPktRequest bytes from EnumDecodeV_1_3 are followed by 255, which is
                // the request value validation matches, and by one random byte that is never
                // checked.
                lstEnumdecode = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SrqPropPktRequest);

                lstEnumdecode.Add(255);
                lstEnumdecode.Add(ObjComm.objhelper.getrandomData(1)[0]);

                ObjComm.StartTestCase_V_1_3(9, CoilType.Specification, SectionID.SQX,
                     false, true, lstEnumdecode, false);
                // The two prompts run in this order, first tapping the validation coil and then
                // placing the specification coil, before any waiting starts.
                ObjComm.Pol_UserInteractions(TestAction.CoilTapped, CoilType.Validation);
                ObjComm.Pol_UserInteractions(TestAction.SetCoilInPlace, CoilType.Specification);
                // The result of the bounded wait is not examined. Whatever Getupdatedmsgs returns
                // is stored as the capture, so a run without the packet still produces an entry,
                // and grading reports the gap.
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
                // Grades the first capture only. The overload fills TestResultObject with
                // sub-results, and the following call re-submits that object's TestResult through
                // UpdateTestResult.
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
        /// Exceptions during grading are caught, logged with the test id through FWHost, and not
        /// rethrown. Sub-results added before the failure remain in qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                QITestResult _result = new QITestResult("TD_8_3_9 : Verify Specific Request/Prop packet", 1);
                QITestResult _result2 = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request/Prop packet", 2);

                QIMsg qimsg = null;
                // get the TPT_SRQ_PROP_DATA packets into list
                var lstMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.TPT_SRQ_PROP_DATA);

                // loop through the each message by taking each packet name
                foreach (var qiMsg in lstMsgs)
                {
                    // A candidate must decode a request of 255, and GetPrevQImessage searching
                    // from its iMsgInd must return a TPT_CFG_EP message. The loop stops at the
                    // first packet meeting both. Example: packets with requests 254 and then 255,
                    // where the lookup succeeds for both, select the 255 one.
                    var val = ObjComm.objhelper.GetQIdecodedElement(qiMsg.iMsgElements, MsgDecodedEnum.SrqPropData_Request);
                    // verify the request value is 255 and that the previous message is TPT_CFG_EP
                    if (val.DecodedVal == 255)
                    {
                        var Prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.TPT_CFG_EP, MsgCategory.AllTagsAnyFlg, 0, qiMsg.iMsgInd);
                        // A null lookup result simply rejects the candidate, because the
                        // null-conditional yields a non-matching value.
                        if (Prevmsg?.msgType == MsgType.TPT_CFG_EP)
                        {
                            qimsg = qiMsg;
                            break;
                        }
                    }
                }

                // A null here means no packet passed both checks. The final else then records only
                // sub-result 1, as NotAvailable.
                if(qimsg != null)
                {
                    var SRQRequestValue = ObjComm.objhelper.GetQIdecodedElement(qimsg.iMsgElements, MsgDecodedEnum.SrqPropData_Request);
                    // The chosen packet already has request 255, so this check passes. The
                    // description adds ParamValue as hexadecimal and the packet's start time.
                    if (SRQRequestValue.DecodedVal == 255)
                    {
                        _result.UpdateTestResult(TestResult.PASS);
                        _result.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + SRQRequestValue.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(qimsg.dStartTime));
                    }
                    else
                    {
                        _result.UpdateTestResult(TestResult.NotAvailable);
                        _result.UpdateTestDesc("Tester unable to send SRQ/prop data packet.");
                    }
                    ModuleHelperTPR.Map_TestResult_Index_Timing(_result, qimsg.GlobalPktIndex, qimsg.dStartTime, qimsg.dStopTime);

                    // The same CFG/ep lookup is run again only to append a line saying whether
                    // CFG/ep was found before the packet.
                    var prevMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.TPT_CFG_EP, MsgCategory.AllTagsAnyFlg, 0, qimsg.iMsgInd);
                    if (prevMsg.msgType == MsgType.TPT_CFG_EP)
                        _result.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        _result.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");

                    qITest.AddTest(_result, true);

                    if (qimsg != null)
                    {
                        // Reply grading works by message type. RMAlert passes; link establishment
                        // abort, power-removal establishment abort and link establishment failure
                        // give NOT_RUN; anything else is NotAvailable. The reply's type name,
                        // global index and timing are recorded, and when no reply is found
                        // sub-result 2 becomes NotAvailable.
                        var msgresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qimsg, MsgDecodedEnum.AlertStatus);
                        if (msgresponse != null)
                        {
                            if (msgresponse.msgType == MsgType.RMAlert)
                                _result2.UpdateTestResult(TestResult.PASS);
                            else if (msgresponse.msgType == MsgType.TPT_Link_EstablishmentAbort || msgresponse.msgType == MsgType.TPT_PwrRmvl_EstablishmentAbort
                                || msgresponse.msgType == MsgType.TPT_Link_EstablishmentFailure)
                                _result2.UpdateTestResult(TestResult.NOT_RUN);
                            else
                                _result2.UpdateTestResult(TestResult.NotAvailable);
                            _result2.UpdateTestDesc("Response for SRQ/prop packet is " + msgresponse.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_result2, msgresponse.GlobalPktIndex, msgresponse.dStartTime, msgresponse.dStopTime);
                        }
                        else
                        {
                            _result2.UpdateTestResult(TestResult.NotAvailable);
                            _result2.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        _result2.UpdateTestDesc("Tester unable to send SRQ/prop packet ,Verify the setup and rerun");
                        _result2.UpdateTestResult(TestResult.NotAvailable);
                    }
                    qITest.AddTest(_result2, true);
                }
                else
                {
                    _result.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    _result.UpdateTestResult(TestResult.NotAvailable);
                    qITest.AddTest(_result, true);
                }

            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "  --> ValidateTest()" + ex); }
            return status;
        }
        /// <summary>
        /// Supplies the wait condition: one TPT_SRQ_PROP_DATA element tied to SrqPropData_Data,
        /// with the texts shown to the operator when the packet has or has not arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstSt = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.TPT_SRQ_PROP_DATA, false, 1, MsgDecodedEnum.SrqPropData_Data);
            statusMessageElement.strReceivedExpData = "Tester sent SRQ/Prop data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send SRQ/Prop data packet, please adjust the coil!";
            lstSt.Add(statusMessageElement);

            return new StatusMessage(lstSt,1);
        }
    }
}
