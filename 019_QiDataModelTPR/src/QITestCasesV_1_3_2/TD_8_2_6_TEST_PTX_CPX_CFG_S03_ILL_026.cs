/*
 * Exercises an illegal-packet case on the PTx coil using the ICN_CFG_DI_PACKET_4O type byte and
 * checks how the unit responds. ExecuteTestcase builds the CPx segment from that byte and the
 * payload UpdatePayload returns, then starts the run. It issues right and left out-of-range
 * shifts, waits for an ADEPT_4PP_4O packet and keeps the capture in a QIvalidationhelper.
 * ValidateTest grades the first kept helper in order: the configuration phase, then a data phase
 * looked up from its index carrying ADEPT_4PP_4O, then the identification response and the
 * T_terminate end point. testCase has to be set and ExecuteTestcase run before ValidateTest gives
 * anything but Invalid.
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
    /// Each instance fetches its QI_TesterCommCfg in the constructor; the testCase property must be
    /// assigned from outside before any method runs.
    /// </summary>
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_026 : iTestCase
    {       
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Overwritten with UpdatePayload's result on each selected run.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_026()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bStatus = false;
            this.ObjComm.Start_Service(this.testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                this.payload = this.ObjComm.objhelper.UpdatePayload((byte)enumMsgType.ICN_CFG_DI_PACKET_4O);// To make the CRC correct
                List<byte> eCP_SegBytes = new List<byte>();
                // For a two-byte payload a,b the segment becomes [ICN_CFG_DI_PACKET_4O, a, b]; the
                // type byte is always first.
                eCP_SegBytes.Add((byte)enumMsgType.ICN_CFG_DI_PACKET_4O); //  optional eCP packet type
                eCP_SegBytes.AddRange(this.payload);
                // The shifts below are only requested after this call returns, and the wait only
                // after both shifts.
                this.ObjComm.StartTestCase_V_1_3(6, CoilType.ePTx, SectionID.eCPx,
                     true, true, eCP_SegBytes);
                this.ObjComm.Pol_UserInteractions(TestAction.eShiftRightOutofRange, CoilType.ePTx, true, true, false);
                this.ObjComm.Pol_UserInteractions(TestAction.eShiftLeftOutofRange, CoilType.ePTx, true, true, false);

                this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount,
                    AddStatusMsgs());

                // Added only on the selected path, so the list length counts selected runs;
                // ValidateTest reads element 0 only.
                qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.TEST_ILLEGAL_PACKETS_PTX_CPX_LIM, CoilType.ePTx));
            }
            this.ObjComm.Stop_Service(this.testCase.TestId.ToString(), null);
            // Always false here; bStatus is not assigned anywhere.
            return bStatus;
        }

        /// <summary>
        /// Falls back to Invalid with a re-run hint when no helper was stored; otherwise the inner
        /// overload writes sub-results onto TestResultObject and its final TestResult is
        /// re-applied.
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
        /// Grades one capture into sub-results numbered 1 to 3. A missing configuration phase gives
        /// one Invalid result. A missing data phase gives one result from
        /// ValidateIllegalPacketsTermination. A data phase without ADEPT_4PP_4O gives one Invalid
        /// result. A present packet gives a packet PASS, an identification check and T_terminate.
        /// Exceptions are only logged, so qITest may hold a partial set and the method still
        /// returns false.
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
                qItest1 = new QITestResult("TD_8_2_6 : Verify ADT/4o packet", 1);
                qItest2 = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                qItest3 = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                /* Get expected configuration phase */
                QIPhaseControl qIphase_exp_cfg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase,
                    0, 1, enumMsgType.Reserved);
                // Every later lookup depends on this phase; its index is handed to the data-phase
                // search.
                if (qIphase_exp_cfg != null)
                {

                    /* Get Expected data phase */
                    QIPhaseControl qIphase_exp = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.eData,
                        qIphase_exp_cfg.index, 1, enumMsgType.ADEPT_4PP_4O);
                    if (qIphase_exp != null)
                    {
                        QIMsg ADP_4o_exp = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase_exp,
                          enumMsgType.ADEPT_4PP_4O, 1);
                        // Finding the packet is itself the pass condition for sub-result 1; its
                        // global index and start and stop times are copied onto it.
                        if (ADP_4o_exp != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qItest1,
                                ADP_4o_exp.GlobalPktIndex, ADP_4o_exp.dStartTime, ADP_4o_exp.dStopTime);
                            qItest1.UpdateTestResult(TestResult.PASS);
                            qItest1.UpdateTestDesc($"Tester sent ADT/4o data packet at {StaticHelpers.FormatTime(ADP_4o_exp.dStartTime)}");
                            qITest.AddTest(qItest1, true);

                            //Verify ID-1
                            QIMsg ID_Res_exp = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase_exp_cfg,
                                enumMsgType.RES_IDENT, 1);
                            // The identification response is looked up in the configuration phase;
                            // VerifyIdentificationPacket receives it even when the lookup returned
                            // null.
                            ObjComm.objhelper.VerifyIdentificationPacket(qItest2, ID_Res_exp, 1);
                            qITest.AddTest(qItest2, true);


                            // detach 
                            AssersionMsg FOD_Assesion = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FODetectionFailure && x.dStartTime > ADP_4o_exp.dStartTime);
                            if (FOD_Assesion != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(qItest3, FOD_Assesion, ADP_4o_exp, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                //Detach Time is T_terminate                                
                                QIMsg ADT4M_1_exp = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.ADT_4M_1
                                  && x.dStartTime > ADP_4o_exp.dStartTime);
                                if (ADT4M_1_exp != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(qItest3, ADT4M_1_exp, ADP_4o_exp, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // No end marker at all after the packet, so sub-result 3 fails
                                    // with no time measured.
                                    qItest3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    qItest3.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            qITest.AddTest(qItest3, true);
                        }
                        else
                        {
                            qItest1.UpdateTestResult(TestResult.Invalid);
                            qItest1.UpdateTestDesc("Tester unable to send ADT/4o packet, Verify the setup and rerun");
                            qITest.AddTest(qItest1, true);
                        }
                    }
                    else
                    {
                        // can't enter into data phase
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(qItest1, qIvalidationhelper,
                            EnumHelper.GetMsgLengthfromEnum(enumMsgType.ADEPT_4PP_4O));
                        // No data phase means only sub-result 1, judged by
                        // ValidateIllegalPacketsTermination from the helper and the ADEPT_4PP_4O
                        // length.
                        qITest.AddTest(qItest1, true);

                    }
                }
                else
                {
                    // Nothing else can be located without this phase, so the case is Invalid
                    // rather than failed.
                    qItest1.UpdateTestResult(TestResult.Invalid);
                    qItest1.UpdateTestDesc("BSUT unable to enter into configuration phase, Verify the setup and rerun");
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
        /// Called once per ExecuteTestcase run; the single ADEPT_4PP_4O element carries
        /// eDecodedPass and the texts for received and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatelements = new List<StatusMessageElement>();

            StatusMessageElement ST1 = new StatusMessageElement(enumMsgType.ADEPT_4PP_4O, false, 1, MsgDecodedEnum.eDecodedPass);
            ST1.strReceivedExpData = "Tester sent ADT/4o data packet.";
            ST1.strNotreceivedExpData = "Tester yet to send ADT/4o data packet, please adjust the coil!";
            lststatelements.Add(ST1);

            StatusMessage statusMessage = new StatusMessage(lststatelements);
            return statusMessage;
        }
    }

}
