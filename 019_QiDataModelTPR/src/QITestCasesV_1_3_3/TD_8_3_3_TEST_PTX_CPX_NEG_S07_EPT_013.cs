/*
 * Runs a negative end-power-transfer test and grades the traffic it captures. ExecuteTestcase
 * decodes a parameter set for EPT_PTx_NFC_RESERVED_CODE, starts the tester sequence, pings, starts
 * power transfer and waits for an EPT packet. It then stores the captured messages in one
 * QIvalidationhelper. ValidateTest picks a phase from that capture and checks three things: the
 * EPT reason, the spacing of repeated EPT packets, and the base station's reaction after the last
 * EPT. ExecuteTestcase must run first, because ValidateTest reads only what it stored.
 */
using System;
using System.Collections.Generic;
using LordeLix;
using TelroTraTPR;
using TelbeTix;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    internal class TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_013 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_013()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public bool ExecuteTestcase()
        {
            bool isSuccess = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0xdf);

            // There is no operator question here. An unselected case captures nothing, and
            // ValidateTest later marks it INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> parameters = new List<byte>();
                // The byte list decoded for EPT_PTx_NFC_RESERVED_CODE is handed to
                // StartTestCase_V_1_3 as its last argument.
                parameters = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EPT_PTx_NFC_RESERVED_CODE, -1);
                ObjComm.StartTestCase_V_1_3(3, CoilType.MST, SectionID.EPT_PowerTransferTiming, false, true, parameters);
                // The ping is issued on the WPT coil, while the power transfer below runs on MST,
                // with a WaitFor(500) pause between them.
                ObjComm.Pol_UserInteractions(TestAction.POL_PING, CoilType.WPT, true);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.START_POWER_TRANSFER, CoilType.MST, true, true);
                // Waits on the one-minute timing parameter for the single EPT packet listed by
                // AddStatusMsgs. Messages are collected afterwards whether or not it arrived.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NFC_EPT_PTx_NFC_RESERVED_CODE, CoilType.MST));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return isSuccess;
        }

        /// <summary>
        /// With no captured helper this method always reports INCONCLUSIVE. Because there is no
        /// NOT_EXECUTED check, an unselected case also ends up INCONCLUSIVE.
        /// </summary>
        public bool ValidateTest()
        {
            bool isSuccess = false;
            if (qIvalidationhelpers.Count > 0)
            {
                isSuccess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return isSuccess;
        }
        /// <summary>
        /// Grades three sub-results: test1 for the EPT reason, test3 for the spacing of consecutive
        /// EPT packets, and test2 for the reaction time. They are added in the order test1, test3,
        /// test2. test3 and test2 are added only when an EPT packet is found in the chosen phase.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isSuccess = false;
            try
            {
                #region "TD_8_3_3 : Verify EPT/ptxnfc packet"
                QITestResult test1 = new QITestResult("TD_8_3_3 : Verify EPT/ptxnfc packet", 1);
                #endregion

                #region "TD_8_3_3 : Verify T-terminate"
                QITestResult test2 = new QITestResult("TD_8_3_3 : Verify T-terminate", 2);
                #endregion
                #region "TD_8_3_3 : Verify consecutive EPT packets"
                QITestResult test3 = new QITestResult("TD_8_3_3 : Verify consecutive EPT packets", 3);
                #endregion
                #region TD_8_3_3 : Verify EPT/ptxnfc packet
                // Chooses a phase. If a selection phase exists, the ReTurn phase before its index
                // is used; otherwise GetExpectedQIphase is asked for a ReTurn phase with the extra
                // argument 1. Either lookup may return null, which ends grading with test1
                // INCONCLUSIVE.
                QIPhaseControl ExpectedPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Selection_Phase);
                if (ExpectedPhase == null)
                    ExpectedPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ReTurn, 1);
                else
                    ExpectedPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.ReTurn, ExpectedPhase.index);
                if (ExpectedPhase != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ExpectedPhase, MsgType.End_Power_Transfer);
                    if (Illegal_pkt != null)
                    {
                        QIMsgElement epttype = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.EPTReason_v_1_1);
                        // Only reason value 0x0E counts as PASS. Any other reason gives
                        // INCONCLUSIVE rather than FAIL, and the packet's timing is mapped to
                        // test1 in both cases.
                        if (epttype.ParamValue == 0x0E)
                        {
                            test1.UpdateTestResult(TestResult.PASS);
                            test1.UpdateTestDesc("Tester sent EPT/ptxnfc data packet at " +
                                StaticHelpers.FormatTime(Illegal_pkt.dStartTime), -1);
                        }
                        else
                        {
                            test1.UpdateTestResult(TestResult.INCONCLUSIVE);
                            test1.UpdateTestDesc("Tester unable to send EPT/ptxnfc data packet.", -1);
                        }
                        ModuleHelperTPR.Map_TestResult_Index_Timing(test1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(test1);

                        // All EPT packets in the phase are collected, and the last one becomes the
                        // reference point for the T-terminate search. For example, a phase holding
                        // three EPT packets is measured from the third.
                        List<QIMsg> packets = ExpectedPhase.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                        if (packets.Count > 0)
                        {
                            Illegal_pkt = packets.Last();
                        }
                        else
                            Illegal_pkt = null;
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(test3, packets);
                        // The spacing check gets every EPT packet in the phase together with the
                        // arguments 60 and 20. Its description is filled first by
                        // UpdateConsecutivePacketsDescription.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(test3, packets, 60, 20);
                        qITest.AddTest(test3);

                        #region TD_8_3_3 : Verify T-terminate
                        // The reaction after the last EPT is searched in order. First comes an
                        // assertion message in FWassersionMsgs starting after it, passed to
                        // GetT_terminatefromCoilVtg. Next is a COIL_STATUS_3 message in the Qi
                        // messages, passed to GetT_terminate. If neither is found, test2 is FAIL.
                        AssersionMsg CoilStatus = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.AssersionMessage && x.dStartTime > Illegal_pkt.dStartTime);
                        if (CoilStatus != null)
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(test2, CoilStatus, Illegal_pkt, ObjComm.m_MeasurementObj);
                        else
                        {
                            QIMsg CoilStatus1 = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.COIL_STATUS_3 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (CoilStatus1 != null)
                                ObjComm.objhelper.GetT_terminate(test2, CoilStatus1, Illegal_pkt, ObjComm.m_MeasurementObj);
                            else
                            {
                                // The description quotes a 28 ms limit, but no time is computed on
                                // this path. The FAIL comes only from the absence of both kinds of
                                // message.
                                test2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                test2.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(test2);
                        #endregion
                    }
                    else
                    {
                        test1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        test1.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run", -1); ;
                        qITest.AddTest(test1);
                    }
                }
                else
                {
                    // When no usable phase is found, test1 gets the same text and INCONCLUSIVE
                    // result as when the EPT packet is missing from a phase.
                    test1.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run", -1);
                    test1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.AddTest(test1);
                }
                #endregion
            }
            catch (Exception genErr)
            {
                // Exceptions are logged with the test id. Sub-results added before the exception
                // stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_REPORTING, testCase.TestId + " --> ValidateTest()" + genErr?.ToString());
            }
            return isSuccess;
        }
        /// <summary>
        /// Declares the single packet the wait in ExecuteTestcase tracks: an End_Power_Transfer
        /// packet with order 1. The count passed to StatusMessage is 1, matching the one element.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement refsatusmessageElement_1 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.QIV2HeaderTO);
            refsatusmessageElement_1.strReceivedExpData = "Tester sent EPT data packet.";
            refsatusmessageElement_1.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            statusMessageElements.Add(refsatusmessageElement_1);
            StatusMessage _statusMessage = new StatusMessage(statusMessageElements, 1);
            return _statusMessage;

        }
    }
}
