/*
 * Runs subtest 003 of TD_8_4_7, in which the tester sends MsgType.Proprietary_0x18 packets, and
 * grades the result. ExecuteTestcase starts the service and, for a selected case, builds a payload
 * of the message type byte followed by the bytes from UpdatePayload, starts the case, drives the
 * operator steps, waits on the status list from AddStatusMsgs and stores the capture as a single
 * QIvalidationhelper. ValidateTest grades the first helper into three sub-results: RP/0 in power
 * transfer, at least three Proprietary_0x18 packets in the static calibration phase found relative
 * to it, and the configuration phase's Identification packet. Validation without a prior run
 * reports INCOMPLETE.
 */
using AppFrameWork;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    class TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_003 : iTestCase
    {
        public TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_003()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }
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
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            this.ObjComm.Start_Service(this.testCase.TestId, null, false, 223);

            // An unselected case captures nothing, leaving qIvalidationhelpers empty so that
            // ValidateTest reports INCOMPLETE, while Stop_Service below still runs.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> tempBytes = new List<byte>();
                // The type byte goes first and the UpdatePayload bytes follow it; this is the same
                // message type that the validation later counts.
                tempBytes.Add((byte)MsgType.Proprietary_0x18);
                tempBytes.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.Proprietary_0x18));
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                this.ObjComm.StartTestCase_V_1_3((int)ComplianceTestEnum.TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT, AppFrameWork.CoilType.Dynamic_Calibration, AppFrameWork.SectionID.Power_Transfer_Phase, false, false, tempBytes, false, -1, true, 0, true, false, -1);
                // The order is fixed: wait for counter packets on the TPR_MP1 coil, pause, then
                // ping the BSUT on the Dynamic_Calibration coil that the case was started with.
                this.ObjComm.Pol_UserInteractions(TestAction.Wait_CounterpacketsfromBSUT_during_PWRPhase, AppFrameWork.CoilType.TPR_MP1, true, true, false);
                this.ObjComm.WaitFor(500);
                this.ObjComm.Pol_UserInteractions(TestAction.Ping_BSUT, AppFrameWork.CoilType.Dynamic_Calibration, true, true, false);
                // Waits with the Ping and Proprietary_0x18 status entries, then stores whatever
                // Getupdatedmsgs returns as one helper with the default subtest value.
                this.ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.Dynamic_Calibration));
            }
            this.ObjComm.Stop_Service(this.testCase.TestId);

            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;
            // Helpers accumulate across runs because nothing here clears the list, yet only index
            // 0 is graded.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = this.ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;

            try
            {
                QITestResult qITest1 = new QITestResult("TD_8_4_7 : Verify RP/0 Packet", 0);
                QITestResult qITest2 = new QITestResult("TD_8_4_7 : Verify PROP/1e Packet", 1);
                QITestResult qITest3 = new QITestResult("TD_8_4_7 : Verify Minor version of ID Packet", 2);

                QIPhaseControl qIPhaseControl_Power = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_PowerTransfer, 0, 0, MsgType.MPP_RP0);

                if (qIPhaseControl_Power != null)
                {
                    // Marked Completed once the phase exists; a missing RP/0 packet later turns
                    // this into FAIL.
                    qITest1.UpdateTestResult(TestResult.Completed);
                    QIMsg qIMsg_RP = this.ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_Power, MsgType.MPP_RP0, 1);
                    if (qIMsg_RP != null)
                    {
                        qITest1.UpdateTestDesc("Tester sent RP/0 packet at " + qIMsg_RP.dStartTime.ToString("0.##"), -1);
                        qITest.AddTest(qITest1, true);

                        // Unlike the Charge_Status check of subtest 002, counting here is limited
                        // to the messages of the static calibration phase rather than a time
                        // window ending at RP/0.
                        QIPhaseControl qIPhaseControl_Calib = this.ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Calibration_Static, qIPhaseControl_Power.index);
                        if (qIPhaseControl_Calib != null)
                        {
                            List<QIMsg> listProp1E = this.ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhaseControl_Calib.qIMsgs, MsgType.Proprietary_0x18);
                            // Example: a calibration phase holding two Proprietary_0x18 packets
                            // gives INCOMPLETE and the text "Tester sent 2 PROP/1e packets"; four
                            // packets give Completed, with index and timing taken from the first.
                            if (listProp1E.Count >= 3)
                            {
                                qITest2.UpdateTestResult(TestResult.Completed);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, listProp1E.First().GlobalPktIndex, listProp1E.First().dStartTime, listProp1E.First().dStartTime);
                            }
                            else
                                qITest2.UpdateTestResult(TestResult.INCOMPLETE);

                            qITest2.UpdateTestDesc("Tester sent " + listProp1E.Count.ToString() + " PROP/1e packets", -1);
                        }
                        else
                        {
                            // A missing calibration phase marks this sub-result INCOMPLETE but
                            // does not stop the Identification check below.
                            qITest2.UpdateTestDesc("BSUT could not enter into Calibration Phase.", -1);
                            qITest2.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                        qITest.AddTest(qITest2, true);

                        QIPhaseControl qIPhaseControl_Config = this.ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Configuration, qIPhaseControl_Power.index);
                        // Without a configuration phase the result is INCOMPLETE; otherwise
                        // List.Find passes that phase's first Identification packet, or null if
                        // there is none, to VerifyIdentificationPacket.
                        if (qIPhaseControl_Config != null)
                            this.ObjComm.objhelper.VerifyIdentificationPacket(qITest3, qIPhaseControl_Config.qIMsgs.Find(x => x.msgType == MsgType.Identification), -1, 2, -1, 0u);
                        else
                        {
                            qITest3.UpdateTestDesc("BSUT could not enter into Configuration Phase.", -1);
                            qITest3.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                        qITest.AddTest(qITest3, true);
                    }
                    else
                    {
                        // On this path only the RP/0 sub-result is added; the other two are never
                        // reported.
                        qITest1.UpdateTestResult(TestResult.FAIL);
                        qITest1.UpdateTestDesc("Tester failed to send RP/0 Packet .", -1);
                        qITest.AddTest(qITest1, true);
                    }
                }
                else
                {

                    // No power transfer phase with RP/0 means only this FAIL sub-result appears in
                    // the report.
                    qITest1.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.", -1);
                    qITest1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITest1, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so sub-results added before the throw
                // remain attached to qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + ex);
            }

            return retVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            // Operator prompts for the wait in ExecuteTestcase: one entry for Ping and one for
            // Proprietary_0x18, each with received and not-received text.
            StatusMessageElement statusMessageElement_Ping = new StatusMessageElement(MsgType.Ping, false, 1, MsgDecodedEnum.TX_PPP_STATUS_WORD);
            statusMessageElement_Ping.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement_Ping.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessages.Add(statusMessageElement_Ping);

            StatusMessageElement statusMessageElement_Prop1E = new StatusMessageElement(MsgType.Proprietary_0x18, false, 2, MsgDecodedEnum.TX_PPP_STATUS_WORD);
            statusMessageElement_Prop1E.strReceivedExpData = "Tester sent Prop/1e data packet.";
            statusMessageElement_Prop1E.strNotreceivedExpData = "Tester yet to send Prop/1e data packet, please adjust the coil!";
            statusMessages.Add(statusMessageElement_Prop1E);

            return new StatusMessage(statusMessages, 2);
        }
    }
}
