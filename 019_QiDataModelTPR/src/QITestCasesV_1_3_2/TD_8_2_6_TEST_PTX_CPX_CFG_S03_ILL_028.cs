/*
 * Runs an illegal-packet case on the PTx coil whose CPx segment comes whole from EnumDecodeV_1_3
 * for PTX_CPX_CFG_S03_ILL_028, then grades the unit's response. ExecuteTestcase starts the run
 * with that segment, requests right and left out-of-range shifts, waits for a RES_DATA_SHORT_RX
 * packet and stores the capture as a QIvalidationhelper. ValidateTest searches an
 * identification-and-configuration phase for that packet and the identification response. It then
 * measures T_terminate from a FODetectionFailure assertion or an ADT_4M_1 message. testCase must
 * be set and ExecuteTestcase run before ValidateTest.
 */
using AppFrameWork;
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
    /// Holds no payload field; the segment is a local in ExecuteTestcase. testCase is null until
    /// the caller assigns it.
    /// </summary>
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_028 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Grows by one helper per selected run; ValidateTest reads only the first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_028()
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
                List<byte> eCP_SegBytes = new List<byte>();

                // The list created above is replaced by this result, so the segment sent is
                // exactly what EnumDecodeV_1_3 returns for this case.
                eCP_SegBytes = this.ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3.PTX_CPX_CFG_S03_ILL_028));
                this.ObjComm.StartTestCase_V_1_3(6, CoilType.ePTx, SectionID.eCPx,
                     true, true, eCP_SegBytes);
                // Shift requests follow the start call in a fixed order, right then left, and the
                // wait follows both.
                this.ObjComm.Pol_UserInteractions(TestAction.eShiftRightOutofRange, CoilType.ePTx, true, true, false);
                this.ObjComm.Pol_UserInteractions(TestAction.eShiftLeftOutofRange, CoilType.ePTx, true, true, false);

                this.ObjComm.waitforvalidMsgs(10, this.ObjComm.QITimingParameters._1_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only added on the selected path; an unselected case leaves the list empty and
                // ValidateTest reports Invalid.
                qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.TEST_ILLEGAL_PACKETS_PTX_CPX_LIM, CoilType.ePTx));
            }
            this.ObjComm.Stop_Service(this.testCase.TestId.ToString(), null);
            // Returns false on every path, since bStatus is never assigned.
            return bStatus;
        }
        /// <summary>
        /// Grades helper 0 and re-applies its final TestResult, or marks the case Invalid with a
        /// re-run note when nothing was stored.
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
        /// Up to three sub-results are added. A missing configuration phase gives one result from
        /// ValidateIllegalPacketsTermination. A phase without RES_DATA_SHORT_RX gives one Invalid
        /// result. A found packet gives a packet PASS, an identification check and T_terminate. An
        /// exception is logged and swallowed, leaving earlier sub-results in place; the return is
        /// always false.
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
                qItest1 = new QITestResult("TD_8_2_6 : Verify Configuration packet", 1);
                qItest2 = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                qItest3 = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);

                /* Get expected configuration phase */
                QIPhaseControl qIphase_exp = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase,
                    0, 2, enumMsgType.Reserved);
                // The RES_DATA_SHORT_RX packet and the identification response are both looked up
                // in this phase.
                if (qIphase_exp != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase_exp,
                        enumMsgType.RES_DATA_SHORT_RX, 1);
                    if (Illegal_pkt != null)
                    {
                        // Finding the packet passes sub-result 1; its index and start and stop
                        // times are attached.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qItest1,
                            Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qItest1.UpdateTestResult(TestResult.PASS);
                        qItest1.UpdateTestDesc($"Tester sent CFG data packet at {StaticHelpers.FormatTime(Illegal_pkt.dStartTime)}");
                        qITest.AddTest(qItest1, true);

                        //Verify ID-1
                        QIMsg ID_Response_exp = ObjComm.objhelper.GetExpectedPacketfromPhase(qIphase_exp,
                            enumMsgType.RES_IDENT, 1);
                        // The identification response is passed without a null check; sub-result 2
                        // is whatever VerifyIdentificationPacket records.
                        ObjComm.objhelper.VerifyIdentificationPacket(qItest2,
                            ID_Response_exp, 1);
                        qITest.AddTest(qItest2, true);

                        // detach 
                        AssersionMsg FOD_Assesion = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FODetectionFailure && x.dStartTime > Illegal_pkt.dStartTime);
                        if (FOD_Assesion != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qItest3, FOD_Assesion, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            //Detach Time is T_terminate                      
                            QIMsg ADT4M_1_exp = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.ADT_4M_1
                              && x.dStartTime > Illegal_pkt.dStartTime);
                            if (ADT4M_1_exp != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qItest3, ADT4M_1_exp, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // Without either marker, sub-result 3 fails and no time is
                                // measured.
                                qItest3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qItest3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qItest3, true);
                    }
                    else
                    {
                        // No RES_DATA_SHORT_RX in the phase: only sub-result 1 is added, as
                        // Invalid.
                        qItest1.UpdateTestResult(TestResult.Invalid);
                        qItest1.UpdateTestDesc("Tester unable to send CFG packet, Verify the setup and rerun");
                        qITest.AddTest(qItest1, true);
                    }
                }
                else
                {
                    // can't enter into configuration phase
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qItest1, qIvalidationhelper,
                        EnumHelper.GetMsgLengthfromEnum(enumMsgType.RES_DATA_SHORT_RX));
                    // Only sub-result 1 is recorded, judged from the helper and the
                    // RES_DATA_SHORT_RX message length.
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
        /// Fresh per call: one RES_DATA_SHORT_RX element expected as eDecodedPass, with the texts
        /// for received and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatelements = new List<StatusMessageElement>();

            StatusMessageElement ST1 = new StatusMessageElement(enumMsgType.RES_DATA_SHORT_RX, false, 1, MsgDecodedEnum.eDecodedPass);
            ST1.strReceivedExpData = "Tester sent Configuration data packet.";
            ST1.strNotreceivedExpData = "Tester yet to send Configuration data packet, please adjust the coil!";
            lststatelements.Add(ST1);

            StatusMessage statusMessage = new StatusMessage(lststatelements);
            return statusMessage;


        }
    }
}
