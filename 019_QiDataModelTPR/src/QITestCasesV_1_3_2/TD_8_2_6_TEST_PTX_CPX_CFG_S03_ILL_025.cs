/*
 * Runs one illegal-packet compliance case on the PTx coil and grades what was captured.
 * ExecuteTestcase opens the tester service and sends a CPx segment made of the
 * ICN_CFG_DI_PACKET_4E type byte plus the payload UpdatePayload builds for it. It then requests
 * two out-of-range coil shifts, waits for an ADEPT_4PP_4E packet and stores the captured messages
 * as a QIvalidationhelper. ValidateTest grades the first stored helper into up to three numbered
 * sub-results. The two methods share only the qIvalidationhelpers list, so ExecuteTestcase must
 * run first, and testCase must be assigned before either is called.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using PacketModuleLib;
using QiDataResultsModel;
using enumMsgType = AppFrameWork.MsgType;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The tester link comes from GetTesterCommCfgObject(false) in the constructor; testCase stays
    /// null until the caller sets it, and every method dereferences it.
    /// </summary>
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_025 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one helper per selected run, but ValidateTest reads only index
        /// 0, so later runs on the same instance are not graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        private List<byte> payload = new List<byte>();
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_025()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bStatus = false;
            // Start_Service and Stop_Service run even when the case is not selected; that path
            // adds no helper, which ValidateTest turns into Invalid.
            this.ObjComm.Start_Service(this.testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                this.payload = this.ObjComm.objhelper.UpdatePayload((byte)enumMsgType.ICN_CFG_DI_PACKET_4E);// To make the CRC correct
                // Type byte first, then payload: a three-byte payload p0,p1,p2 gives the four-byte
                // segment [ICN_CFG_DI_PACKET_4E, p0, p1, p2].
                List<byte> eCP_SegBytes = new List<byte>();
                eCP_SegBytes.Add((byte)enumMsgType.ICN_CFG_DI_PACKET_4E); //  optional eCP packet type
                eCP_SegBytes.AddRange(this.payload);
                this.ObjComm.StartTestCase_V_1_3(6, CoilType.ePTx, SectionID.eCPx,
                     true, true, eCP_SegBytes);
                this.ObjComm.Pol_UserInteractions(TestAction.eShiftRightOutofRange, CoilType.ePTx, true, true, false);
                this.ObjComm.Pol_UserInteractions(TestAction.eShiftLeftOutofRange, CoilType.ePTx, true, true, false);

                // Runs only after both shift requests; Getupdatedmsgs is read once this returns,
                // and AddStatusMsgs supplies the single ADEPT_4PP_4E element it is given.
                this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.TEST_ILLEGAL_PACKETS_PTX_CPX_LIM, CoilType.ePTx));
            }
            this.ObjComm.Stop_Service(this.testCase.TestId.ToString(), null);
            // bStatus is never set, so the result is always false; the outcome travels through
            // qIvalidationhelpers.
            return bStatus;

        }

        /// <summary>
        /// An empty list, from an unselected case or a skipped ExecuteTestcase, marks the whole
        /// case Invalid; otherwise the first helper is graded and its resulting TestResult is
        /// written back through UpdateTestResult.
        /// </summary>
        public bool ValidateTest()
        {
            bool bStaus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bStaus = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                this.testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, verify setup and re-run");
            }
            return bStaus;
        }

        /// <summary>
        /// Adds sub-results to qITest according to how far the capture got. A missing configuration
        /// phase or a missing ADEPT_4PP_4E packet gives one Invalid result, a missing data phase
        /// gives one termination check, and a found packet gives all three. An exception is logged
        /// and swallowed, keeping any sub-results already added; the return value is always false.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bStaus = false;
            QITestResult qItest1 = null;
            QITestResult qItest2 = null;
            QITestResult qItest3 = null;
            try
            {
                /*Test1*/
                qItest1 = new QITestResult("TD_8_2_6 : Verify ADT/4e packet", 1);
                qItest2 = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                qItest3 = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                // Get expected configuration phase 
                QIPhaseControl qIphase_exp_cfg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase,
                    0, 1, enumMsgType.Reserved);
                // The data-phase lookup below is handed this phase's index, tying the ADEPT_4PP_4E
                // phase to this configuration phase.
                if (qIphase_exp_cfg != null)
                {
                    /* Get Expected data phase */
                    QIPhaseControl qIphase_exp = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.eData,
                    qIphase_exp_cfg.index, 1, enumMsgType.ADEPT_4PP_4E);
                    if (qIphase_exp != null)
                    {
                        QIMsg ADP_4E_exp = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase_exp,
                            enumMsgType.ADEPT_4PP_4E, 1);
                        if (ADP_4E_exp != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qItest1,
                                ADP_4E_exp.GlobalPktIndex, ADP_4E_exp.dStartTime, ADP_4E_exp.dStopTime);
                            qItest1.UpdateTestResult(TestResult.PASS);
                            qItest1.UpdateTestDesc($"Tester sent ADT/4e data packet at {StaticHelpers.FormatTime(ADP_4E_exp.dStartTime)}");
                            qITest.AddTest(qItest1, true);

                            //Verify ID-1
                            QIMsg ID_Response_exp = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase_exp_cfg, enumMsgType.RES_IDENT, 1);
                            // The identification response comes from the configuration phase and
                            // is passed to VerifyIdentificationPacket without a null check.
                            ObjComm.objhelper.VerifyIdentificationPacket(qItest2, ID_Response_exp, 1);
                            qITest.AddTest(qItest2, true);

                            // A FODetectionFailure assertion wins over an ADT_4M_1 message as the
                            // T_terminate end point. Both use List.Find with a strict later-than
                            // test: for a packet starting at 5.00, an entry at 5.00 is skipped and
                            // the first at 5.02 is taken.
                            AssersionMsg FOD_Assesion = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FODetectionFailure && x.dStartTime > ADP_4E_exp.dStartTime);
                            if (FOD_Assesion != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(qItest3, FOD_Assesion, ADP_4E_exp, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                //Detach Time is T_terminate                         
                                QIMsg ADT4M_1_exp = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.ADT_4M_1
                                  && x.dStartTime > ADP_4E_exp.dStartTime);
                                if (ADT4M_1_exp != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(qItest3, ADT4M_1_exp, ADP_4E_exp, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    qItest3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    qItest3.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            qITest.AddTest(qItest3, true);
                        }
                        else
                        {
                            // Data phase found but no ADEPT_4PP_4E in it: only sub-result 1 is
                            // added, as Invalid.
                            qItest1.UpdateTestResult(TestResult.Invalid);
                            qItest1.UpdateTestDesc("Tester unable to send ADT/4e packet, Verify the setup and rerun");
                            qITest.AddTest(qItest1, true);
                        }
                    }
                    else
                    {
                        // can't enter into data phase
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(qItest1, qIvalidationhelper,
                            EnumHelper.GetMsgLengthfromEnum(enumMsgType.ADEPT_4PP_4E));
                        // Sub-result 1 alone is recorded; its verdict comes from
                        // ValidateIllegalPacketsTermination, given the whole helper and the
                        // ADEPT_4PP_4E message length.
                        qITest.AddTest(qItest1, true);

                    }
                }
                else
                {
                    qItest1.UpdateTestResult(TestResult.Invalid);
                    qItest1.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                    qITest.AddTest(qItest1, true);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eError, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bStaus;
        }
        /// <summary>
        /// Builds a fresh one-element StatusMessage per call: the ADEPT_4PP_4E entry expected as
        /// eDecodedPass, with its received and not-yet-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatelements = new List<StatusMessageElement>();

            StatusMessageElement ST1 = new StatusMessageElement(enumMsgType.ADEPT_4PP_4E, false, 1, MsgDecodedEnum.eDecodedPass);
            ST1.strReceivedExpData = "Tester sent ADT/4e data packet.";
            ST1.strNotreceivedExpData = "Tester yet to send ADT/4e data packet, please adjust the coil!";
            lststatelements.Add(ST1);

            StatusMessage statusMessage = new StatusMessage(lststatelements);
            return statusMessage;
        }

    }
}
