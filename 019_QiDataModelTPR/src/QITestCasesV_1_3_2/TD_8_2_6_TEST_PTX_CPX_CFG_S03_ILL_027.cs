/*
 * Sends an ICN_DLI_DETACH_PROP4 packet in the CPx section to the PTx coil and checks the unit's
 * reaction. ExecuteTestcase builds the segment from that type byte and its UpdatePayload payload,
 * then starts the run. It requests right then left out-of-range shifts, waits, and stores the
 * capture in a QIvalidationhelper. No data phase is searched: ValidateTest looks only at an
 * identification-and-configuration phase, expecting the ICN_DLI_DETACH_PROP4 packet and the
 * identification response inside that same phase, then measures T_terminate. ExecuteTestcase must
 * run, and testCase must be set, before ValidateTest.
 */
using AppFrameWork;
using WelriNo;
using TelroTraTPR;
using LordeLix;
using PacketModuleLib;
using enumMsgType = AppFrameWork.MsgType;
using System;
using System.Collections.Generic;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase is null until assigned by the caller; the tester link is fetched in the
    /// constructor.
    /// </summary>
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_027 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One helper is appended per selected run; only the first is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        private List<byte> payload = new List<byte>();
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_027()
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
                this.payload = this.ObjComm.objhelper.UpdatePayload((byte)enumMsgType.ICN_DLI_DETACH_PROP4);// To make the CRC correct
                List<byte> eCP_SegBytes = new List<byte>();
                // The segment layout is type byte then payload, for example payload x,y,z gives
                // [ICN_DLI_DETACH_PROP4, x, y, z].
                eCP_SegBytes.Add((byte)enumMsgType.ICN_DLI_DETACH_PROP4); //  optional eCP packet type
                eCP_SegBytes.AddRange(this.payload);
                this.ObjComm.StartTestCase_V_1_3(6, CoilType.ePTx, SectionID.eCPx,
                     true, true, eCP_SegBytes);
                this.ObjComm.Pol_UserInteractions(TestAction.eShiftRightOutofRange, CoilType.ePTx, true, true, false);
                this.ObjComm.Pol_UserInteractions(TestAction.eShiftLeftOutofRange, CoilType.ePTx, true, true, false);

                this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount,
                    AddStatusMsgs());

                // Taken after waitforvalidMsgs returns, so it holds whatever was captured by then;
                // when the case is unselected nothing is added.
                qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.TEST_ILLEGAL_PACKETS_PTX_CPX_LIM, CoilType.ePTx));
            }
            this.ObjComm.Stop_Service(this.testCase.TestId.ToString(), null);
            // bStatus is never changed, so false is returned on every path.
            return bStatus;

        }

        public bool ValidateTest()
        {
            bool bStaus = false;
            // Zero helpers means no run was captured, and the case becomes Invalid; otherwise
            // helper 0 is graded and the resulting TestResult re-applied.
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
        /// Records sub-results 1 to 3 as far as the capture allows. Here a missing configuration
        /// phase is not Invalid but goes to ValidateIllegalPacketsTermination, while a phase
        /// without the ICN_DLI_DETACH_PROP4 packet is Invalid. Exceptions are logged and swallowed,
        /// and the method always returns false.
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
                qItest1 = new QITestResult("TD_8_2_6 : Verify Prop/4 packet", 1);
                qItest2 = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                qItest3 = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                /* Get expected configuration phase */
                QIPhaseControl qIphase_exp = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase,
                    0, 2, enumMsgType.Reserved);
                // Both the sent packet and the identification response are taken from this one
                // phase.
                if (qIphase_exp != null)
                {
                    QIMsg ICN_pkt_exp = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase_exp,
                        enumMsgType.ICN_DLI_DETACH_PROP4, 1);
                    if (ICN_pkt_exp != null)
                    {
                        // The packet's presence alone passes sub-result 1; its index and timing
                        // are copied across.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qItest1, ICN_pkt_exp.GlobalPktIndex, ICN_pkt_exp.dStartTime, ICN_pkt_exp.dStopTime);
                        qItest1.UpdateTestResult(TestResult.PASS);
                        qItest1.UpdateTestDesc($"Tester sent Prop/4 data packet at {StaticHelpers.FormatTime(ICN_pkt_exp.dStartTime)}");
                        qITest.AddTest(qItest1, true);

                        // BSUT shall respond by entering into IDENTIFICATION phase with all 0s in the EXT bit field
                        QIMsg ID_Res_exp = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase_exp, enumMsgType.RES_IDENT, 1);
                        // A null identification response is still handed to
                        // VerifyIdentificationPacket, which decides sub-result 2.
                        ObjComm.objhelper.VerifyIdentificationPacket(qItest2, ID_Res_exp, 1);
                        qITest.AddTest(qItest2, true);

                        // The end point for T_terminate is the first FODetectionFailure assertion
                        // strictly after the packet start, else the first later ADT_4M_1 message;
                        // with the packet at 1.00 and assertions at 0.95 and 1.04, the one at 1.04
                        // is used.
                        AssersionMsg FOD_Assesion = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FODetectionFailure && x.dStartTime > ICN_pkt_exp.dStartTime);
                        if (FOD_Assesion != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qItest3, FOD_Assesion, ICN_pkt_exp, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            //Detach Time is T_terminate                       
                            QIMsg ADT4M_1_exp = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.ADT_4M_1 && x.dStartTime > ICN_pkt_exp.dStartTime);
                            if (ADT4M_1_exp != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qItest3, ADT4M_1_exp, ICN_pkt_exp, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither marker followed the packet, so sub-result 3 fails
                                // unmeasured.
                                qItest3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qItest3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qItest3, true);
                    }
                    else
                    {
                        // Phase present but no ICN_DLI_DETACH_PROP4 in it: only sub-result 1 is
                        // added, as Invalid.
                        qItest1.UpdateTestResult(TestResult.Invalid);
                        qItest1.UpdateTestDesc("Tester unable to send Prop/4 packet, Verify the setup and rerun");
                        qITest.AddTest(qItest1, true);
                    }
                }
                else
                {
                    // can't enter into configuration phase
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qItest1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(enumMsgType.ICN_DLI_DETACH_PROP4));
                    // Only sub-result 1 is recorded, judged from the helper and the
                    // ICN_DLI_DETACH_PROP4 message length.
                    qITest.AddTest(qItest1, true);

                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eError, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bStaus;
        }
        /// <summary>
        /// Returns a new StatusMessage with one ICN_DLI_DETACH_PROP4 element expected as
        /// eDecodedPass, plus its received and not-yet-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatelements = new List<StatusMessageElement>();

            StatusMessageElement ST1 = new StatusMessageElement(enumMsgType.ICN_DLI_DETACH_PROP4, false, 1, MsgDecodedEnum.eDecodedPass);
            ST1.strReceivedExpData = "Tester sent Prop/4 data packet.";
            ST1.strNotreceivedExpData = "Tester yet to send Prop/4 data packet, please adjust the coil!";
            lststatelements.Add(ST1);

            StatusMessage statusMessage = new StatusMessage(lststatelements);
            return statusMessage;
        }
    }
}
