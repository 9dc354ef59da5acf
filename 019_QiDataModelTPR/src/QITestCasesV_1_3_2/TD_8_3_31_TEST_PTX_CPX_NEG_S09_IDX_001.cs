/*
 * Runs a wireless-power test case against a transmitter and grades the captured traffic.
 * ExecuteTestcase opens the tester service, and if the test is selected, it starts test 31 for
 * section 9, has the tester place the primary coil and remove the Z1 coil, and waits for messages
 * using the prompts from AddStatusMsgs. The captured messages are stored in a validation helper.
 * ValidateTest then checks the first helper: whether the identification phase is present, which
 * GRQ packets appear, and the transmitter's identification response. Both methods return false,
 * and outcomes are carried by the TestResultObject.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// ExecuteTestcase fills the helper list and ValidateTest reads it, so both must run on the
    /// same instance and in that order.
    /// </summary>
    internal class TD_8_3_31_TEST_PTX_CPX_NEG_S09_IDX_001 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value;}
        }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one helper per capture; an empty list makes ValidateTest report Cannot_Run_Test.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_8_3_31_TEST_PTX_CPX_NEG_S09_IDX_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation=new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When the test is not selected, nothing is captured, so ValidateTest later takes its
            // Cannot_Run_Test branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(31, CoilType.Z1, SectionID.sec_9);
                ObjComm.Pol_UserInteractions(TestAction.Tester_Place_Coil, CoilType.Primary);
                ObjComm.Pol_UserInteractions(TestAction.Tester_Remove_Coil, CoilType.Z1);
                // Waits using the current firmware message count and the expected-message prompts,
                // so the operator sees what is still missing until the expected packet arrives.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the messages gathered so far, tagged with an Undefined subtest and
                // coil Z1.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Undefined, CoilType.Z1));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retValue;
        }

        public bool ValidateTest()
        {
            bool retValue = false;
            // Only the first helper is validated, even if more were added.
            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own result so that the overall outcome is
                // refreshed after its sub-results were added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Cannot_Run_Test);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retValue;
        }


        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            try
            {
                // The four sub-results use indexes 2 to 5. Each is added only on the branch that
                // reaches it, so a missing phase records only the first one.
                QITestResult qITest_1 = new QITestResult("TD_8_3_31 : Verify Negotiation phase", 2);
                QITestResult qITest_2 = new QITestResult("TD_8_3_31 : Verify GRQ/cap packet", 3);
                QITestResult qITest_3 = new QITestResult("TD_8_3_31 : Verify GRQ/id packet", 4);
                QITestResult qITest_4 = new QITestResult("TD_8_3_31 : Verify Response of GRQ/id packet", 5);

                // Looks for a QPP_Identification phase that holds a MSG_DATA _GRQ_cap message with
                // parameter 48; null means no such phase was captured.
                QIPhaseControl qiphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QPP_Identification, MsgType.MSG_DATA, 48, MsgDecodedEnum._GRQ_cap, false);
                if (qiphase != null)
                {
                    qITest_1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest_1);

                    List<QIMsg> lstNonDataQIMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qiphase.qIMsgs, MsgType.MSG_DATA);
                    // Both lookups search only the messages of the phase found above and differ
                    // just in the parameter, 49 here and 48 below.
                    QIMsg grqmsg = ObjComm.objhelper.GetExpectedQIMessage(qiphase.qIMsgs, MsgType.MSG_DATA, MsgDecodedEnum._GRQ_cap, 49);
                    QIMsg grqmsg_id = ObjComm.objhelper.GetExpectedQIMessage(qiphase.qIMsgs, MsgType.MSG_DATA, MsgDecodedEnum._GRQ_cap, 48);
                    // Seeing the parameter-49 packet gives Cannot_Run_Test with its time and
                    // packet position mapped; not seeing it is a PASS.
                    if (grqmsg != null)
                    {
                        qITest_2.UpdateTestResult(TestResult.Cannot_Run_Test);
                        qITest_2.UpdateTestDesc($"GRQ/cap data packet is observed at {StaticHelpers.FormatTime(grqmsg.dStartTime, Units.MILLI)}", -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_2, grqmsg.GlobalPktIndex, grqmsg.dStartTime, grqmsg.dStopTime);
                    }
                    else
                    {
                        qITest_2.UpdateTestResult(TestResult.PASS);
                        qITest_2.UpdateTestDesc("No GRQ_cap data packet is observed.", -1);
                    }
                    qITest.AddTest(qITest_2);
                    if (grqmsg_id != null)
                    {
                        qITest_3.UpdateTestDesc($"GRQ/id data packet is observed at {StaticHelpers.FormatTime(grqmsg_id.dStartTime, Units.MILLI)}", -1);
                        qITest_3.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_3, grqmsg_id.GlobalPktIndex, grqmsg_id.dStartTime, grqmsg_id.dStopTime);
                        qITest.AddTest(qITest_3);

                        // The response is searched in the whole capture, not only the phase, for a
                        // _PTEI reply that follows the GRQ/id packet.
                        QIMsg responsemsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, grqmsg_id, MsgDecodedEnum._PTEI);
                        if (responsemsg != null)
                        {
                            // The response is checked in this order: message type CEP, major
                            // version 1, minor version 3, then the manufacturer code. Each check
                            // calls UpdateTestResult on the same sub-result.
                            if (responsemsg.msgType == MsgType.MSG_CEP)
                                qITest_4.UpdateTestResult(TestResult.PASS);
                            else
                                qITest_4.UpdateTestResult(TestResult.FAIL);
                            // The decoded element is dereferenced directly, so an exception here
                            // lands in the catch below.
                            QIMsgElement qiElement = ObjComm.objhelper.GetQIdecodedElement(responsemsg.iMsgElements, MsgDecodedEnum.Major_Version);
                            if (qiElement.ParamValue == 1)
                                qITest_4.UpdateTestResult(TestResult.PASS);
                            else
                                qITest_4.UpdateTestResult(TestResult.FAIL);
                            qITest_4.UpdateTestDesc($"Major version of Power Transmitter identification packet is {qiElement.DecodedVal} Expected is 1", -1);
                            qiElement = ObjComm.objhelper.GetQIdecodedElement(responsemsg.iMsgElements, MsgDecodedEnum.Minor_Version);
                            if (qiElement.ParamValue == 3)
                                qITest_4.UpdateTestResult(TestResult.PASS);
                            else
                                qITest_4.UpdateTestResult(TestResult.FAIL);
                            qITest_4.UpdateTestDesc($"Minor version of Power Transmitter identification packet is {qiElement.DecodedVal} Expected is 3", -1);
                            qiElement = ObjComm.objhelper.GetQIdecodedElement(responsemsg.iMsgElements, MsgDecodedEnum.PTMC);
                            // An empty manufacturer code in the self-declaration data gives
                            // Cannot_Run_Test and leaves timing unmapped.
                            if (LordeLix.QIHelper.objgetCap.manufacturerCode != "")
                            {
                                // The SDF manufacturer code is a hex string that may carry a "0x"
                                // prefix. The prefix is stripped and the rest is parsed in base
                                // 16, so "0x1A" becomes 26 and is compared with the decoded PTMC
                                // field. A string that is not valid hex throws, and the catch
                                // below logs it and adds a failed response result.
                                int PTMC = Convert.ToInt32(LordeLix.QIHelper.objgetCap.manufacturerCode.Replace("0x", ""), 16);
                                if (PTMC == qiElement.ParamValue)
                                {
                                    qITest_4.UpdateTestResult(TestResult.PASS);
                                    // The decoded value is shown as 16-bit lowercase hex, so 26
                                    // prints as "0x1a".
                                    qITest_4.UpdateTestDesc($"Manufacturer code of Power Transmitter identification packet is {"0x" + Convert.ToUInt16(qiElement.DecodedVal).ToString("x")} mentioned in SDF data", -1);
                                }
                                else
                                {
                                    qITest_4.UpdateTestResult(TestResult.FAIL);
                                    qITest_4.UpdateTestDesc($"Manufacturer code of Power Transmitter identification packet is {"0x" + Convert.ToUInt16(qiElement.DecodedVal).ToString("x")} not mentioned in SDF data", -1);
                                }
                                // Index and timing are mapped only when a manufacturer comparison
                                // was made.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_4, responsemsg.GlobalPktIndex, responsemsg.dStartTime, responsemsg.dStopTime);

                            }
                            else
                            {
                                qITest_4.UpdateTestResult(TestResult.Cannot_Run_Test);
                                qITest_4.UpdateTestDesc("PTMC field is empty in SDF, Verify and Rerun testcase", -1);
                            }
                            qITest.AddTest(qITest_4);
                        }
                        else
                        {
                            // A missing response is reported as Cannot_Run_Test rather than FAIL.
                            qITest_4.UpdateTestResult(TestResult.Cannot_Run_Test);
                            qITest_4.UpdateTestDesc("No response is logged for GRQ_null packet, Verify the setup and rerun.", -1);
                            qITest.AddTest(qITest_4);
                        }
                    }
                    else
                    {
                        // Without the parameter-48 packet, the response check is never attempted,
                        // and no index-5 sub-result is added.
                        qITest_3.UpdateTestResult(TestResult.Cannot_Run_Test);
                        qITest_3.UpdateTestDesc("Could not find GRQ/id packet", -1);
                        qITest.AddTest(qITest_3);
                    }
                }
                else
                {
                    qITest_1.UpdateTestResult(TestResult.Cannot_Run_Test);
                    qITest_1.UpdateTestDesc("Could not find GRQ/id packet", -1);
                    qITest.AddTest(qITest_1);
                }

            }
            catch (Exception ex)
            {
                // Logs the exception with the test id and then adds a separate failed sub-result
                // under index 5, in addition to any sub-results already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.HOST_MODE, testCase.TestId + " --> ValidateTest()" + ex);
                QITestResult qITest_4Error = new QITestResult("TD_8_3_31 : Verify Response of GRQ/id packet", 5);
                qITest_4Error.UpdateTestResult(TestResult.FAIL);
                qITest_4Error.UpdateTestDesc("Could not validate the response of GRQ/id packet, Verify the setup and self declaration form and rerun", -1);
                qITest.AddTest(qITest_4Error);
            }
            return retValue;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsg = new List<StatusMessageElement>();
            // Builds one expected-message entry for a MSG_DATA _PTEI packet, and its two texts are
            // shown while received or still awaited.
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.MSG_DATA, false, 1, MsgDecodedEnum._PTEI);
            statusMessageElement.strReceivedExpData = "Tester sent GRQ/ID data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send GRQ/ID data packet, please adjust the coil!";
            StatusMsg.Add(statusMessageElement);
            // Wraps the single entry into the status message passed to waitforvalidMsgs.
            StatusMessage fademsgupdtMsg = new StatusMessage(StatusMsg, 1);
            return fademsgupdtMsg;
        }
    }
}
