/*
 * Runs a TPR startup test in which the tester sends an illegal NEGO packet during configuration,
 * then checks that packet and an identification response and measures T_terminate for the BSUT.
 * ExecuteTestcase loads the Illegal_NEGO test type and drives the coil prompts. It waits for the
 * NEGO packet named in AddStatusMsgs and stores the capture in a QIvalidationhelper. ValidateTest
 * reads the first helper, finds the approach phase and then a configuration phase from its index
 * on, and fills up to three subtests. The configuration phase type depends on a static DUT
 * profile. T_terminate comes from a coil assertion message when one exists, and otherwise from the
 * next ID-complete message.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or either ValidateTest, since they read its
    /// TestId and TestResultObject.
    /// </summary>
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_008 : iTestCase
    {
        #region iTestCase Members

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        #endregion

        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_008()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Start_Service and Stop_Service bracket the selection check, so both run even when
            // the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> testTypes = new List<Byte>();

                // The empty list created above is replaced by the bytes EnumDecodeV_1_3 returns
                // for Illegal_NEGO.
                testTypes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Illegal_NEGO, -1);

                ObjComm.StartTestCase_V_1_3(6, CoilType.defaultcoil, SectionID.T_STRTUP_Auto, false, true, testTypes, false, -1);

                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.defaultcoil, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.Adjust_Coil, CoilType.defaultcoil, true, true, false);
                // The timeout argument is the one-minute delay value from QITimingParameters, and
                // the wait list shows the operator whether the NEGO packet has arrived.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Exactly one helper is stored per run, and ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._1_3_Mandatory_Tests, CoilType.defaultcoil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            // No stored helper means the test was not selected or not executed, so the parent
            // result becomes NA with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once the subtests are in, the parent's own TestResult is fed back through
                // UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return retval;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            try
            {
                // Subtests are numbered 1 to 3. When the illegal packet is missing, or no
                // configuration phase is found, only subtest 1 is recorded.
                QITestResult qITestNEGO = new QITestResult("TD_8_2_6 : Verify NEGO packet", 1);
                QITestResult qIT_ext_bit = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult qIT_Tter = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);

                QIPhaseControl qI_Cfg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TPRDApproachPhase, 0, 1, MsgType.TPRDiscoveryReq);
                if (qI_Cfg != null)
                {
                    // A _dutProfile of 0 searches a TPRDConfigPhase, and any other value switches
                    // the search to DPPD_ConfigurationPhase.
                    Phase_Type TPR_Msg = Phase_Type.TPRDConfigPhase;
                    if(LordeLix.QIHelper._dutProfile != 0)
                        TPR_Msg = Phase_Type.DPPD_ConfigurationPhase;
                    // The search starts at the approach phase's index and looks for a phase
                    // holding the illegal NEGO packet.
                    QIPhaseControl qI_T_Cfg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, TPR_Msg, qI_Cfg.index, 1, MsgType.NEGO_Illegal_Pkt);
                    if (qI_T_Cfg != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qI_T_Cfg, MsgType.NEGO_Illegal_Pkt, 1);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestNEGO, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            QIMsgElement qINegoProtocol = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.ProtCtrlOctet_NEGO);
                            // The decision uses DecodedVal, while the description prints
                            // ParamValue after a fixed "0x0", so a value of 0 reads "0x00". Any
                            // other value is recorded as NA, not FAIL.
                            if (qINegoProtocol.DecodedVal == 0x00) //ack is 0x01 ,0x00 is NEGO, 0xFF for DSR
                            {
                                qITestNEGO.UpdateTestResult(TestResult.PASS);
                                qITestNEGO.UpdateTestDesc("Tester sent NEGO data packet with payload as 0x0" + qINegoProtocol.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                                qITest.AddTest(qITestNEGO);
                            }
                            else
                            {
                                qITestNEGO.UpdateTestResult(TestResult.NA);
                                qITestNEGO.UpdateTestDesc("Tester sent NEGO data packet with payload as 0x0" + qINegoProtocol.ParamValue.ToString("X"));
                                qITest.AddTest(qITestNEGO);
                            }

                            // The identification response is taken from the approach phase, not
                            // the configuration phase. It is checked with 1 in the first check
                            // slot and -1 for both version values, where the version test passes
                            // real nibbles.
                            QIMsg NegoNAck = ObjComm.objhelper.GetExpectedPacketfromPhase(qI_Cfg, MsgType.TPRDQueryResponse, 1);
                            ObjComm.objhelper.VerifyIdentificationPacket(qIT_ext_bit, NegoNAck, 1, -1, -1, 0);
                            qITest.AddTest(qIT_ext_bit);

                            // List.Find returns the first coil assertion in list order that starts
                            // after the illegal packet, and T_terminate is measured from the coil
                            // voltage against it.
                            AssersionMsg assertMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Mod_Coil_Ass && x.dStartTime > Illegal_pkt.dStartTime);
                            if (assertMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(qIT_Tter, assertMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // Without such an assertion, the first ID-complete message after
                                // the illegal packet becomes the end point instead.
                                QIMsg qIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QI_IDComplete && x.dStartTime > Illegal_pkt.dStartTime );
                                if (qIMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(qIT_Tter, qIMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // Neither end point was captured, so T_terminate is recorded
                                    // as FAIL with the 28 ms description.
                                    qIT_Tter.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    qIT_Tter.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            qITest.AddTest(qIT_Tter);
                        }
                        else
                        {
                            // A configuration phase without the illegal packet gives NA and skips
                            // subtests 2 and 3.
                            qITestNEGO.UpdateTestResult(TestResult.NA);
                            qITestNEGO.UpdateTestDesc("Tester unable to send NEGO packet, Verify the setup and rerun");
                            qITest.AddTest(qITestNEGO);
                        }
                    }
                    else
                    {
                        // When no matching configuration phase is found,
                        // ValidateIllegalPacketsTermination judges subtest 1 from the capture,
                        // using the message length of the NEGO illegal packet.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestNEGO, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.NEGO_Illegal_Pkt));
                        qITest.AddTest(qITestNEGO);
                    }
                }
                else
                {
                    // No approach phase means nothing further can be located, so only subtest 1 is
                    // added, as NA.
                    qITestNEGO.UpdateTestResult(TestResult.NA);
                    qITestNEGO.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                    qITest.AddTest(qITestNEGO);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and not rethrown; any subtests already
                // added stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " --> ValidateTest()" + ex);
            }

            return retval;
        }

        /// <summary>
        /// Supplies the single wait entry used by ExecuteTestcase, for the NEGO illegal packet,
        /// with the operator text for the received and the not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> FSM = new List<StatusMessageElement>();
            StatusMessageElement SME = new StatusMessageElement(MsgType.NEGO_Illegal_Pkt, false, 1, MsgDecodedEnum.NA);
            SME.strReceivedExpData = "Tester sent NEGO data packet.";
            SME.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            FSM.Add(SME);
            StatusMessage SF = new StatusMessage(FSM, 1);
            return SF;
        }
    }
}
