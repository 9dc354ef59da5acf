/*
 * Drives one tester run that sends an SRQ/prop request with request value 254 plus one random
 * byte, then grades the captured traffic. ExecuteTestcase starts the service for the test id. Only
 * for a selected test does it build the payload, start the tester, prompt the coil actions, wait
 * on the condition from AddStatusMsgs and append the capture to qIvalidationhelpers. It then stops
 * the service. ValidateTest runs afterward and grades the first capture through the overload,
 * which adds one sub-result for the chosen packet and one for the reply to it. testCase has to be
 * assigned before either call, because the constructor leaves it null.
 */
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using static AppFrameWork.StaticHelpers;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_023 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Gets one entry per selected run of ExecuteTestcase. ValidateTest reads index 0 only, so
        /// captures from any later run are kept but not graded.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_023()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool status = false;
            // The service is started before the selection check, so the Stop_Service call at the
            // end pairs with it whether or not the test is selected; an unselected test leaves the
            // capture list empty.
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> lstEnumdecode = new List<byte>();

                // The payload is the byte list EnumDecodeV_1_3 returns for SrqPropPktRequest,
                // followed by two appended bytes. The first, 254, is the request value the
                // validation later searches for; the random second byte is never read back.
                lstEnumdecode = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SrqPropPktRequest);

                lstEnumdecode.Add(254);
                lstEnumdecode.Add(ObjComm.objhelper.getrandomData(1)[0]);

                ObjComm.StartTestCase_V_1_3(9, CoilType.Specification, SectionID.SQX,
                     false, true, lstEnumdecode, false);
                // The operator is asked to tap the validation coil first and then set the
                // specification coil in place; traffic is awaited only after both prompts.
                ObjComm.Pol_UserInteractions(TestAction.CoilTapped, CoilType.Validation);
                ObjComm.Pol_UserInteractions(TestAction.SetCoilInPlace, CoilType.Specification);
                // The wait is bounded by the one-minute delay parameter and its return value is
                // ignored. The messages from Getupdatedmsgs are therefore stored even when the
                // expected packet never appeared, and grading decides the outcome.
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
                // Only the first capture is graded. The overload adds its sub-results to
                // TestResultObject, and the next call passes that object's own TestResult back
                // through UpdateTestResult.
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
        /// Any exception raised while grading is logged through FWHost with the test id and
        /// swallowed. Sub-results already added stay in qITest, and the method still returns
        /// status.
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
                    // A packet qualifies when its decoded request is 254 and GetPrevQImessage,
                    // searching from its iMsgInd for TPT_CFG_EP, returns a message of that type.
                    // The first qualifying packet is kept. Example: for two packets with request
                    // 254, where the lookup returns null for the first and CFG/ep for the second,
                    // the second is selected.
                    var val = ObjComm.objhelper.GetQIdecodedElement(qiMsg.iMsgElements, MsgDecodedEnum.SrqPropData_Request);
                    // verify the request value is 254 and that the previous message is TPT_CFG_EP
                    if (val.DecodedVal == 254)
                    {
                        var Prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.TPT_CFG_EP, MsgCategory.AllTagsAnyFlg, 0, qiMsg.iMsgInd);
                        // The null-conditional makes a null lookup result reject the candidate
                        // rather than throw.
                        if (Prevmsg?.msgType == MsgType.TPT_CFG_EP)
                        {
                            qimsg = qiMsg;
                            break;
                        }
                    }
                }

                // When no packet qualifies, control goes to the final else, which adds only
                // sub-result 1 as NotAvailable.
                if(qimsg != null)
                {
                    var SRQRequestValue = ObjComm.objhelper.GetQIdecodedElement(qimsg.iMsgElements, MsgDecodedEnum.SrqPropData_Request);
                    // Selection already required 254, so the PASS branch is the one taken here.
                    // The description shows ParamValue in hexadecimal along with the packet's
                    // start time.
                    if (SRQRequestValue.DecodedVal == 254)
                    {
                        _result.UpdateTestResult(TestResult.PASS);
                        _result.UpdateTestDesc("Tester sent SRQ/prop data packet with request field as 0x" + SRQRequestValue.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(qimsg.dStartTime));
                    }
                    else
                    {
                        _result.UpdateTestResult(TestResult.NotAvailable);
                        _result.UpdateTestDesc("Tester unable to send SRQ/prop data packet.");
                    }
                    ModuleHelperTPR.Map_TestResult_Index_Timing(_result, qimsg.GlobalPktIndex, qimsg.dStartTime, qimsg.dStopTime);

                    // The lookup is repeated only to add a description line stating whether it
                    // found CFG/ep before the packet.
                    var prevMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.TPT_CFG_EP, MsgCategory.AllTagsAnyFlg, 0, qimsg.iMsgInd);
                    if (prevMsg.msgType == MsgType.TPT_CFG_EP)
                        _result.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet");
                    else
                        _result.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet");

                    qITest.AddTest(_result, true);

                    if (qimsg != null)
                    {
                        // The reply is graded by type. RMAlert is PASS; link establishment abort,
                        // power-removal establishment abort and link establishment failure are
                        // NOT_RUN; any other type is NotAvailable. The type name goes into the
                        // description, the reply's index and timing are mapped, and a null reply
                        // gives NotAvailable.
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
        /// Builds the condition waitforvalidMsgs waits on: a single element for TPT_SRQ_PROP_DATA
        /// keyed to SrqPropData_Data, with operator texts for the received and not-yet-received
        /// cases.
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
