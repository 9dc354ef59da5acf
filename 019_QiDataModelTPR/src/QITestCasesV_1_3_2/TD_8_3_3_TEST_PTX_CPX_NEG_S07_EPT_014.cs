/*
 * Drives a test in which the tester sends an End_Power_Transfer packet carrying a random payload
 * byte, then grades the captured traffic. ExecuteTestcase picks the payload, keeps it in a field,
 * sends it in the test-specific bytes, waits for the packet and stores the capture as one
 * QIvalidationhelper. ValidateTest must run afterwards on the same instance, because it reads that
 * field and the first helper. The overload finds the phase holding the EPT packet and grades three
 * things: the payload match, the timing of consecutive EPT packets, and T-terminate, which is
 * taken from a later coil-voltage assertion or Detach message.
 */
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.QITestCasesV_1_3_2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_014 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_014()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty; ValidateTest treats an empty list as a failed capture and reports Info
            // instead of validating.
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Random payload chosen in ExecuteTestcase and compared in the validation overload; if the
        /// case was not selected it keeps its initial 0, and validation would compare against that
        /// 0.
        /// </summary>
        byte payload = 0;
        public bool ExecuteTestcase()
        {
            bool _blnRes = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.getEPTRandomPayload();
                // The test-specific bytes are the fixed value 0x02 followed by the random payload,
                // so the byte handed to the tester is the same one stored in the field for later
                // comparison.
                List<byte> lstTCspecificBytes = new List<byte>() { 0x02, payload };
                ObjComm.StartTestCase_V_1_3(3, CoilType.Calibration, SectionID.SEC_CPX_NEG, false, true, lstTCspecificBytes);
                ObjComm.Pol_UserInteractions(TestAction.TakeAction, (CoilType)(int)TestAction.BSS_INCONFIG, true);
                ObjComm.Pol_UserInteractions(TestAction.SendTestCoil, CoilType.Calibration, true);
                // Waits using the watch list from AddStatusMsgs, which expects one
                // End_Power_Transfer packet, and passes the _1_MinutesDelay timing parameter as
                // the second argument.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Calibration));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return _blnRes;
        }

        public bool ValidateTest()
        {
            bool _blnRes = false;

            // ExecuteTestcase is the only method here that adds to the list, so Count is 0 when
            // the case was not selected or ExecuteTestcase did not run.
            if (qIvalidationhelpers.Count > 0)
            {
                _blnRes = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Info);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return _blnRes;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _blnRes = false;
            try
            {
                QITestResult qITestRes = new QITestResult("TD_8_3_3 : Verify EPT/reserved packet", 1);
                QITestResult qITestT_term = new QITestResult("TD_8_3_3 : Verify T-terminate", 2);
                QITestResult qITestcEPT = new QITestResult("TD_8_3_3 : Verify consecutive EPT packets", 3);

                double TargetTime = 0;
                // When a LOW_POWER_ID phase is present, the Negotiation_phase is found relative to
                // its index through GetPreviousQIPhase; otherwise Negotiation_phase is looked up
                // directly with arguments 1 and 0.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.LOW_POWER_ID, 0, 0);
                if (qIPhaseControl == null)
                    qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 1, 0);
                else
                    qIPhaseControl = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhaseControl.index);
                if (qIPhaseControl != null)
                {
                    // Index 0 asks for the first End_Power_Transfer packet in that phase; its
                    // decoded EPT_PAYLOAD is graded against the stored payload, and a mismatch
                    // gives Info rather than FAIL.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.End_Power_Transfer, 0);
                    if (Illegal_pkt != null)
                    {
                        QIMsgElement qiMsgElement =ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.EPT_PAYLOAD);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestRes, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        if (qiMsgElement.ParamValue == payload)
                        {
                            qITestRes.UpdateTestResult(TestResult.PASS);
                            qITestRes.UpdateTestDesc("Tester sent EPT/reserved data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSec));
                        }
                        else
                        {
                            qITestRes.UpdateTestResult(TestResult.Info);
                            qITestRes.UpdateTestDesc("Tester unable to send EPT/reserved data packet.");
                        }
                        qITest.AddTest(qITestRes, true);

                        // Every End_Power_Transfer in the phase is collected, and the last one
                        // becomes the reference. Example: EPT packets at 120 ms and 160 ms make
                        // the 160 ms packet the one that later events must follow.
                        List<QIMsg> lstReservedpkts = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                        if (lstReservedpkts.Count > 0)
                        {
                            Illegal_pkt = lstReservedpkts.Last();
                        }
                        else
                            Illegal_pkt = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(qITestcEPT, lstReservedpkts);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(qITestcEPT, lstReservedpkts);
                        qITest.AddTest(qITestcEPT, true);

                        AssersionMsg coilVoltage = null;
                        // The first ACTUAL_COIL_VOLTAGE_V assertion starting after the last EPT
                        // packet; when it is present, T-terminate is taken from it and the Detach
                        // search is skipped.
                        coilVoltage = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.ACTUAL_COIL_VOLTAGE_V && x.dStartTime > Illegal_pkt.dStartTime);
                        if (coilVoltage != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestT_term, coilVoltage, Illegal_pkt,ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // The fallback searches the whole capture, not just the phase, for the
                            // first Detach after the last EPT packet.
                            var qiMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Detach && x.dStartTime > Illegal_pkt.dStartTime);
                            if (qiMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestT_term, qiMsg, Illegal_pkt,ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                qITestT_term.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestT_term.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        qITest.AddTest(qITestT_term, true);
                    }
                    else
                    {
                        // A missing EPT packet points at the setup, so it is reported as Info
                        // rather than FAIL.
                        qITestRes.UpdateTestResult(TestResult.Info);
                        qITestRes.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                        qITest.AddTest(qITestRes, true);
                    }
                }

                else
                {
                    qITestRes.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                    qITestRes.UpdateTestResult(TestResult.Info);
                    qITest.AddTest(qITestRes, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged with the test id; child results already added stay in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Advanced, this.testCase.TestId.ToString() + " --> ValidateTest()" + ex);
            }
            return _blnRes;
        }

        /// <summary>
        /// Watch list for waitforvalidMsgs: one End_Power_Transfer element, with the prompts shown
        /// when it is received and while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StausMsgElements = new List<StatusMessageElement>();

            StatusMessageElement qiStatusmsg1 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.NONE);
            qiStatusmsg1.strReceivedExpData = "Tester sent EPT data packet.";
            qiStatusmsg1.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            StausMsgElements.Add(qiStatusmsg1);


            return new StatusMessage(StausMsgElements, 1);
        }
    }
}
