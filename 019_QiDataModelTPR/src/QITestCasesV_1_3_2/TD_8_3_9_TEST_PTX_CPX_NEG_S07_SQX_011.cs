/*
 * Runs and grades a tester case in which the tester sends a specific request with request field
 * 0xF2, reported as SRQ/prop, after a CFG/ep packet. ExecuteTestcase starts the shared tester
 * service. For a selected case, it sends the Poll_1_min_0_5_GP payload with 0xF2 and one random
 * byte appended, prompts for coil placement, waits for the packet in AddStatusMsgs and stores the
 * capture. ValidateTest grades the first stored capture as two sub-results, the packet and its
 * response. Results live in the test result object, and both boolean returns stay false.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Security.Policy;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_011 : iTestCase
    {
        /// <summary>
        /// Tester communication object, taken from GetTesterCommCfgObject in the constructor and
        /// used for every step.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        TestCaseDetails testObj = null;
        /// <summary>
        /// Starts empty in the constructor and gains one capture per selected run; ValidateTest
        /// reads only the first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_011()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool success = false;
            // Start and stop run even for an unselected case, which then leaves the list empty and
            // makes ValidateTest report Error.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {   //TD_8_3_9
                List<byte> data = new List<byte>();
                data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Poll_1_min_0_5_GP, -1);
                data.Add(0xF2);
                // The second byte is drawn at random on each run, so the sent payload differs
                // between runs; validation matches only the 0xF2 request field and never checks
                // this byte.
                data.Add(ObjComm.objhelper.getrandomData(1)[0]);
                ObjComm.StartTestCase_V_1_3(9, CoilType.Primary, SectionID.STD_Power_Transfer__Active, false, true, data);
                ObjComm.Pol_UserInteractions(TestAction.PlacePrimConfiguredForStdPwrTxForSecConfiguredForRefCoil, CoilType.Secondary); ObjComm.Pol_UserInteractions(TestAction.PlaceSecConfiguredForStdPwrRxForPrimConfiguredForTestCoil, CoilType.Primary);
                // The wait's return value is not checked, so the capture is stored however the
                // wait ended.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.Primary));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return success;
        }

        public bool ValidateTest()
        {
            bool iValidate = false;
            // Grading depends on ExecuteTestcase having stored a capture first; with none, the
            // case is marked Error with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                iValidate = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return iValidate;
        }


        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool iValidate = false;
            try
            {
                QITestResult qITestedTest = new QITestResult("TD_8_3_9 : Verify Specific Request/Prop packet", 1);
                QITestResult qIResponse = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request/Prop packet", 2);
                QIMsg iSRQprop = null;
                // The prop request is captured under the SRQ/gp message type, so the search
                // filters on that type and tells the packets apart by the 0xF2 request field.
                List<QIMsg> iSRQgps = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.QI_VAL_SPECIFIC_REQUEST_GP);
                foreach (var item in iSRQgps)
                {
                    QIMsgElement iReqGP = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.DECODED_DATA_REQUEST);
                    // The null-conditional compare is false when the element is missing, so such a
                    // packet is skipped. For example, a gp packet with request 0x01 fails here,
                    // while one with 0xF2 goes on to the CFG/ep check.
                    if (iReqGP?.DecodedVal == 0xF2)
                    {
                        // The first 0xF2 packet whose backward search from its message index finds
                        // a CFG/ep TX packet is taken, and later matches are ignored.
                        QIMsg iPTX = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QI_VAL_CFG_EXT_POWER_TXCAP, MsgCategory.TX, 0, item.iMsgInd);
                        if (iPTX?.msgType == MsgType.QI_VAL_CFG_EXT_POWER_TXCAP)
                        {
                            iSRQprop = item;
                            break;
                        }
                    }
                }

                // Without a match, only the packet sub-result is added, as Error, and the response
                // sub-result is never added.
                if (iSRQprop != null)
                {
                    QIMsgElement iSRQgpReqRP = ObjComm.objhelper.GetQIdecodedElement(iSRQprop.iMsgElements, MsgDecodedEnum.DECODED_DATA_REQUEST);
                    if (iSRQgpReqRP.DecodedVal == 0xF2)
                    {
                        qITestedTest.UpdateTestResult(TestResult.PASS);
                        qITestedTest.UpdateTestDesc($"Tester sent SRQ/prop data packet with request field as 0x{iSRQgpReqRP.ParamValue.ToString("X")} at {StaticHelpers.FormatTime(iSRQprop.dStartTime, Units.MILLI)}", -1);
                    }
                    else
                    {
                        qITestedTest.UpdateTestResult(TestResult.Error);
                        qITestedTest.UpdateTestDesc("Tester unable to send SRQ/prop data packet", -1);
                    }

                    // The matched packet's index and timing are attached to the sub-result for the
                    // report.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestedTest, iSRQprop.GlobalPktIndex, iSRQprop.dStartTime, iSRQprop.dStopTime);
                    // The backward search from the loop is repeated here only to choose which
                    // order description is written.
                    QIMsg iImediateMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QI_VAL_CFG_EXT_POWER_TXCAP, MsgCategory.TX, 0, iSRQprop.iMsgInd);
                    if (iImediateMsg.msgType == MsgType.QI_VAL_CFG_EXT_POWER_TXCAP)
                        qITestedTest.UpdateTestDesc("SRQ/prop data packet is sent next immediate to CFG/ep packet", -1);
                    else
                        qITestedTest.UpdateTestDesc("SRQ/prop data packet is not sent next immediate to CFG/ep packet", -1);
                    qITest.AddTest(qITestedTest, true);

                    //response for SRQ/prop
                    if (iSRQprop != null)
                    {
                        // The response is looked up over the whole capture for the matched packet;
                        // null yields an Error sub-result.
                        QIMsg iifodResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, iSRQprop, MsgDecodedEnum.RESPONSE_TIMEOUT);
                        if (iifodResponse != null)
                        {
                            // Grading differs from the SRQ/gp case: only a terminate NCS response
                            // passes. NCS ack, ack-action-terminate and terminate-no-service
                            // responses only warn, and any other type is Error.
                            if (iifodResponse.msgType == MsgType.QI_VAL_RESPONSE_TERMINATE_NCS)
                                qIResponse.UpdateTestResult(TestResult.PASS);
                            else if (iifodResponse.msgType == MsgType.QI_VAL_ACK_RESPONSE_NCS ||
                                iifodResponse.msgType == MsgType.QI_VAL_SRQ_RESP_ACK_ACTION_TERMINATE||
                                iifodResponse.msgType == MsgType.QI_VAL_SRQ_RESP_RESPONSE_TERM_NO_SERVICE)
                                qIResponse.UpdateTestResult(TestResult.Warning);
                            else
                                qIResponse.UpdateTestResult(TestResult.Error);
                            qIResponse.UpdateTestDesc($"Response for SRQ/prop packet is {iifodResponse.msgType.ToString()}", -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qIResponse, iifodResponse.GlobalPktIndex, iifodResponse.dStartTime, iifodResponse.dStopTime);
                        }
                        else
                        {
                            qIResponse.UpdateTestResult(TestResult.Error);
                            qIResponse.UpdateTestDesc("No response was generated for SRQ/prop packet, verify the setup and rerun", -1);
                        }
                    }
                    else
                    {
                        qIResponse.UpdateTestDesc("Tester unable to send SRQ/prop packet ,Verify the setup and rerun", -1);
                        qIResponse.UpdateTestResult(TestResult.Error);
                    }
                    qITest.AddTest(qIResponse, true);
                }
                else
                {
                    qITestedTest.UpdateTestDesc("Tester unable to send SRQ/prop data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    qITestedTest.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(qITestedTest, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; the test result object is not marked Error, so it
                // keeps the sub-results added before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "  --> ValidateTest()" + ex);
            }
            return iValidate;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> res = new List<StatusMessageElement>();
            // The wait watches for one SRQ/gp-type packet by its CONTROL_SELECT element, with
            // operator texts for a packet that has arrived and for one still missing.
            StatusMessageElement iState1 = new StatusMessageElement(MsgType.QI_VAL_SPECIFIC_REQUEST_GP, false, 1, MsgDecodedEnum.CONTROL_SELECT, null);
            iState1.strReceivedExpData = "Tester sent SRQ/Prop data packet.";
            iState1.strNotreceivedExpData = "Tester yet to send SRQ/Prop data packet, please adjust the coil!";
            res.Add(iState1);
            return new StatusMessage(res, 1);
        }
    }
}
