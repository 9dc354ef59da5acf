/*
 * Runs subtest 002 of TD_8_4_7 on the tester and grades the captured traffic. ExecuteTestcase
 * starts the service and, only when the case is selected, builds a payload from decoded enum bytes
 * plus the subtest byte, starts the test case, drives the operator steps, waits on the status list
 * from AddStatusMsgs and stores the capture as one QIvalidationhelper. ValidateTest grades the
 * first stored helper into three sub-results: an RP/0 packet in power transfer, at least three
 * Charge_Status packets between digital ping and that RP/0, and the configuration phase's
 * Identification packet. Without a prior ExecuteTestcase, validation reports INCOMPLETE.
 */
using AppFrameWork;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    class TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_002 : iTestCase
    {
        public TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_002()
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

            // When the case is not selected nothing is captured, so qIvalidationhelpers stays
            // empty and ValidateTest later reports INCOMPLETE; Stop_Service below still runs.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                List<byte> tempBytes = new List<byte>();
                // The list allocated above is replaced by the decoded bytes, and the subtest byte
                // is appended after them, so it is always the last payload byte.
                tempBytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_POW_S11_OPT, (int)-1);
                tempBytes.Add((byte)ComplianceSubtestEnum.TEST_PTX_CPX_POW_S11_OPT_002);
                this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                this.ObjComm.StartTestCase_V_1_3((int)ComplianceTestEnum.TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT, AppFrameWork.CoilType.Dynamic_Calibration, AppFrameWork.SectionID.Power_Transfer_Phase, false, false, tempBytes, false, -1, true, 0, true, false, -1);
                // The operator steps run in a fixed order: wait for counter packets with the
                // TPR_MP1 coil, pause, then ping the BSUT with the Dynamic_Calibration coil that
                // the case was started with.
                this.ObjComm.Pol_UserInteractions(TestAction.Wait_CounterpacketsfromBSUT_during_PWRPhase, AppFrameWork.CoilType.TPR_MP1, true, true, false);
                this.ObjComm.WaitFor(500);
                this.ObjComm.Pol_UserInteractions(TestAction.Ping_BSUT, AppFrameWork.CoilType.Dynamic_Calibration, true, true, false);
                // Waits using the status messages built by AddStatusMsgs; whatever Getupdatedmsgs
                // returns afterwards is stored as a single helper with the default subtest value.
                this.ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.Dynamic_Calibration));
            }
            this.ObjComm.Stop_Service(this.testCase.TestId);

            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;
            // Nothing in this class clears the list, so repeated runs add further helpers, but
            // only the first one is ever graded.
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
                QITestResult qITest2 = new QITestResult("TD_8_4_7 : Verify Charge Status Packet", 1);
                QITestResult qITest3 = new QITestResult("TD_8_4_7 : Verify Minor version of ID Packet", 2);

                QIPhaseControl qIPhaseControl_Power = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_PowerTransfer, 0, 0, MsgType.MPP_RP0);
       
                if (qIPhaseControl_Power != null)
                {
                    // Completed is set as soon as the phase is found; if the RP/0 packet itself is
                    // then missing, the result is overwritten with FAIL below.
                    qITest1.UpdateTestResult(TestResult.Completed);
                    QIMsg qIMsg_RP = this.ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_Power, MsgType.MPP_RP0, 1);
                    if (qIMsg_RP != null)
                    {
                        QIPhaseControl qIPhase_Ping = this.ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Digital_Ping, qIPhaseControl_Power.index);
                        // CHS packets are counted from the first message of the digital ping phase
                        // before power (or from the start of the capture if there is none) up to
                        // the RP/0 time, both ends included. This window spans
                        // the ping, configuration and calibration traffic.
                        List<QIMsg> updatedQIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => (qIPhase_Ping == null || x.dStartTime >= qIPhase_Ping.qIMsgs.First().dStartTime) && x.dStartTime <= qIMsg_RP.dStartTime);

                        // The format keeps at most two decimals, so a time of 12.3456 prints as
                        // 12.35 and 12.5 prints as 12.5.
                        qITest1.UpdateTestDesc("Tester sent RP/0 packet at " + qIMsg_RP.dStartTime.ToString("0.##"), -1);
                        qITest.AddTest(qITest1, true);

                        List<QIMsg> listCHSPwr = this.ObjComm.objhelper.GetListOfSimilarPacketsinPhase(updatedQIMsgs, MsgType.Charge_Status);
                        // Example: ping starts at 1.2, RP/0 is at 5.8 and Charge_Status packets
                        // sit at 0.9, 2.0, 3.1 and 6.0; only 2.0 and 3.1 fall inside the window,
                        // so the count is 2 and the result is INCOMPLETE rather than FAIL.
                        if (listCHSPwr.Count >= 3)
                        {
                            qITest2.UpdateTestResult(TestResult.Completed);
                            // The first counted packet's global index and time mark both the start
                            // and the end of this sub-result.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, listCHSPwr.First().GlobalPktIndex, listCHSPwr.First().dStartTime, listCHSPwr.First().dStartTime);
                        }
                        else
                            qITest2.UpdateTestResult(TestResult.INCOMPLETE);

                        qITest2.UpdateTestDesc("Tester sent " + listCHSPwr.Count.ToString() + " CHS packets", -1);
                        qITest.AddTest(qITest2, true);

                        QIPhaseControl qIPhaseControl_Config = this.ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTx_Configuration, qIPhaseControl_Power.index);
                        // A missing configuration phase gives INCOMPLETE; otherwise the first
                        // Identification packet of that phase, or null when there is none, is
                        // handed to VerifyIdentificationPacket.
                        if (qIPhaseControl_Config != null)
                            this.ObjComm.objhelper.VerifyIdentificationPacket(qITest3, qIPhaseControl_Config.qIMsgs.Find(x => x.msgType == MsgType.Identification), -1, 2, -1, 0u);
                        else
                        {
                            qITest3.UpdateTestDesc("BSUT could not enter into Configuration Phase.", -1);
                            qITest3.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                        qITest.AddTest(qITest3, true);
                    }
                    else{
                        // Only the RP/0 sub-result is reported on this path; the Charge_Status and
                        // Identification checks are never added.
                        qITest1.UpdateTestResult(TestResult.FAIL);
                        qITest1.UpdateTestDesc("Tester failed to send RP/0 Packet .", -1);
                        qITest.AddTest(qITest1, true);
                    }
                }
                else {

                    // Without a power transfer phase holding RP/0, the other two sub-results are
                    // skipped entirely.
                    qITest1.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.", -1);
                    qITest1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITest1, true);
                }

            }
            catch (Exception ex)
            {
                // Any exception is only logged, and sub-results already added to qITest stay in
                // the report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + ex);
            }

            return retVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            // The Ping and Charge_Status entries supply the operator text for the received and
            // not-received states during the wait in ExecuteTestcase.
            StatusMessageElement statusMessageElement_Ping = new StatusMessageElement(MsgType.Ping, false, 1, MsgDecodedEnum.TX_PPP_STATUS_WORD);
            statusMessageElement_Ping.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement_Ping.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessages.Add(statusMessageElement_Ping);

            StatusMessageElement statusMessageElement_CHS = new StatusMessageElement(MsgType.Charge_Status, false, 2, MsgDecodedEnum.TX_PPP_STATUS_WORD);
            statusMessageElement_CHS.strReceivedExpData = "Tester sent CHS data packet.";
            statusMessageElement_CHS.strNotreceivedExpData = "Tester yet to send CHS data packet, please adjust the coil!";
            statusMessages.Add(statusMessageElement_CHS);

            return new StatusMessage(statusMessages, 2);
        }
    }
}
