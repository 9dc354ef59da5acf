/*
 * Runs and grades a tester case in which the tester must send an SRQ/gp packet after a CFG/ep
 * packet. ExecuteTestcase starts the shared tester service. For a selected case, it sends the
 * Poll_1_min_0_5_GP payload plus two appended bytes, prompts the operator to place both coils,
 * waits up to the one-minute timing parameter for the packet named in AddStatusMsgs and stores the
 * capture. ValidateTest grades the first stored capture as two sub-results: the SRQ/gp packet
 * itself and the response it drew. The outcome is written to the test result object, and both
 * boolean returns stay false on every path.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Security.Policy;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_002 : iTestCase
    {
        /// <summary>
        /// Shared tester communication object, fetched once in the constructor; every stimulus,
        /// wait and lookup goes through it and its objhelper.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase only when the case is selected; ValidateTest reads only index
        /// 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool success = false;
            // Start_Service runs whether or not the case is selected, and Stop_Service runs after
            // the selected block, so an unselected case starts and stops the service without
            // adding a capture.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {   //TD_8_3_9
                List<byte> data = new List<byte>();
                // The two bytes appended after the decoded base payload complete the data for
                // StartTestCase_V_1_3; validation later looks for a request field of 0x01 on the
                // captured SRQ/gp packet.
                data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Poll_1_min_0_5_GP, -1);
                data.Add(0x01);
                data.Add(0x0A);
                ObjComm.StartTestCase_V_1_3(9, CoilType.Primary, SectionID.STD_Power_Transfer__Active, false, true, data);
                ObjComm.Pol_UserInteractions(TestAction.PlacePrimConfiguredForStdPwrTxForSecConfiguredForRefCoil, CoilType.Secondary); ObjComm.Pol_UserInteractions(TestAction.PlaceSecConfiguredForStdPwrRxForPrimConfiguredForTestCoil, CoilType.Primary);
                // The wait's return value is not checked, so the capture below is stored however
                // the wait ended.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.Primary));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return success;
        }

        public bool ValidateTest()
        {
            bool iValidate = false;
            // No stored capture means the case never ran selected, so it is graded Error with a
            // setup hint instead of being validated.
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
                QITestResult qITestedTest = new QITestResult("TD_8_3_9 : Verify Specific Request/gp packet", 1);
                QITestResult qIResponse = new QITestResult("TD_8_3_9 : Verify the Response of Specific Request/gp packet", 2);
                QIMsg iSRQgp = null;
                // Candidates are all SRQ/gp messages in the capture, scanned in list order. The
                // first one that passes both checks below wins, and later matches are ignored.
                List<QIMsg> iSRQgps = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.QI_VAL_SPECIFIC_REQUEST_GP);
                foreach (var item in iSRQgps)
                {
                    QIMsgElement iReqGP = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.DECODED_DATA_REQUEST);
                    QIMsgElement iPwrLvl = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.PWR_CTL_LIMIT);
                    // A candidate needs request field 0x01 and power-limit element 0x05. When
                    // iPwrLvl is null, the lifted compare null == 5 is false, so a packet that
                    // lacks that element is skipped instead of throwing.
                    if (iReqGP != null && iReqGP.DecodedVal == 0x01 && iPwrLvl?.DecodedVal == 0x05)
                    {
                        // The candidate is kept only if GetPrevQImessage, searching back from its
                        // message index, returns a CFG/ep TX packet. A null result fails the
                        // null-conditional compare, and the scan moves on.
                        QIMsg iPTX = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QI_VAL_CFG_EXT_POWER_TXCAP, MsgCategory.TX, 0, item.iMsgInd);
                        if (iPTX?.msgType == MsgType.QI_VAL_CFG_EXT_POWER_TXCAP)
                        {
                            iSRQgp = item;
                            break;
                        }
                    }
                }

                // When no candidate qualified, only the first sub-result is added, as Error, and
                // the response sub-result never appears.
                if (iSRQgp != null)
                {
                    QIMsgElement iSRQgpReqRP = ObjComm.objhelper.GetQIdecodedElement(iSRQgp.iMsgElements, MsgDecodedEnum.DECODED_DATA_REQUEST);
                    QIMsgElement iSRQgpPwrLvl = ObjComm.objhelper.GetQIdecodedElement(iSRQgp.iMsgElements, MsgDecodedEnum.PWR_CTL_LIMIT);
                    if (iSRQgpReqRP.DecodedVal == 0x01 && iSRQgpPwrLvl?.DecodedVal == 0x05)
                    {
                        qITestedTest.UpdateTestResult(TestResult.PASS);
                        qITestedTest.UpdateTestDesc($"Tester sent SRQ/gp data packet with payload as 0x{iSRQgpPwrLvl.ParamValue.ToString("X")} at {StaticHelpers.FormatTime(iSRQgp.dStartTime, Units.MILLI)}", -1);
                    }
                    else
                    {
                        qITestedTest.UpdateTestResult(TestResult.Error);
                        qITestedTest.UpdateTestDesc("Tester unable to send SRQ/gp data packet.", -1);
                    }
                    // Packet index and timing are mapped whichever branch ran above, so the report
                    // points at the matched SRQ/gp packet.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestedTest, iSRQgp.GlobalPktIndex, iSRQgp.dStartTime, iSRQgp.dStopTime);
                    // Repeats the backward search from the candidate loop, here only to choose
                    // which order description is written.
                    QIMsg iImediateMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.QI_VAL_CFG_EXT_POWER_TXCAP, MsgCategory.TX, 0, iSRQgp.iMsgInd);
                    if (iImediateMsg.msgType == MsgType.QI_VAL_CFG_EXT_POWER_TXCAP)
                        qITestedTest.UpdateTestDesc("SRQ/gp data packet is sent next immediate to CFG/ep packet", -1);
                    else
                        qITestedTest.UpdateTestDesc("SRQ/gp data packet is not sent next immediate to CFG/ep packet", -1);
                    qITest.AddTest(qITestedTest, true);

                    //response for SRQ/gp
                    if (iSRQgp != null)
                    {
                        // The response is looked up over the whole capture for the matched SRQ/gp
                        // packet; null leads to an Error sub-result.
                        QIMsg iifodResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, iSRQgp, MsgDecodedEnum.RESPONSE_TIMEOUT);
                        if (iifodResponse != null)
                        {
                            // Terminate or no-service responses pass, NCS ack or terminate
                            // responses only warn, and any other type is Error. The description
                            // names the response type in every case.
                            if (iifodResponse.msgType == MsgType.QI_VAL_SRQ_RESP_ACK_ACTION_TERMINATE ||
                                iifodResponse.msgType == MsgType.QI_VAL_SRQ_RESP_RESPONSE_TERM_NO_SERVICE)
                                qIResponse.UpdateTestResult(TestResult.PASS);
                            else if (iifodResponse.msgType == MsgType.QI_VAL_ACK_RESPONSE_NCS ||
                                iifodResponse.msgType == MsgType.QI_VAL_RESPONSE_TERMINATE_NCS)
                                qIResponse.UpdateTestResult(TestResult.Warning);
                            else
                                qIResponse.UpdateTestResult(TestResult.Error);
                            qIResponse.UpdateTestDesc($"Response for SRQ/gp packet is {iifodResponse.msgType.ToString()}", -1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qIResponse, iifodResponse.GlobalPktIndex, iifodResponse.dStartTime, iifodResponse.dStopTime);
                        }
                        else
                        {
                            qIResponse.UpdateTestResult(TestResult.Error);
                            qIResponse.UpdateTestDesc("No response was generated for SRQ/gp packet, verify the setup and rerun", -1);
                        }
                    }
                    else
                    {
                        qIResponse.UpdateTestDesc("Tester unable to send SRQ/gp packet ,Verify the setup and rerun", -1);
                        qIResponse.UpdateTestResult(TestResult.Error);
                    }
                    qITest.AddTest(qIResponse, true);
                }
                else
                {
                    qITestedTest.UpdateTestDesc("Tester unable to send SRQ/gp data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", -1);
                    qITestedTest.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(qITestedTest, true);
                }
            }
            catch (Exception ex)
            {
                // Only logs the exception: the test result object is not set to Error here, so it
                // keeps whatever sub-results and state it had when the throw happened.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return iValidate;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> res = new List<StatusMessageElement>();
            // The wait watches for one SRQ/gp packet by its PWR_CTL_LIMIT element, and the two
            // strings are the operator texts for a packet that has arrived and for one still
            // missing.
            StatusMessageElement iState1 = new StatusMessageElement(MsgType.QI_VAL_SPECIFIC_REQUEST_GP, false, 1, MsgDecodedEnum.PWR_CTL_LIMIT, null);
            iState1.strReceivedExpData = "Tester sent SRQ/GP data packet.";
            iState1.strNotreceivedExpData = "Tester yet to send SRQ/GP data packet, please adjust the coil!";
            res.Add(iState1);
            return new StatusMessage(res, 1);
        }
    }
}
