/*
 * Runs a TPR startup test in which the tester sends an illegal data stream response packet during
 * configuration, then checks that packet and an identification response and measures T_terminate
 * for the BSUT. ExecuteTestcase loads the ILLEGAL_N_PACKETS test type and runs the
 * remove-then-adjust coil prompts. It waits for the packet named in AddStatusMsgs and stores the
 * capture in one QIvalidationhelper. ValidateTest reads that helper, locates the approach phase
 * and then a TPRDConfigPhase from its index on, and fills up to three subtests. T_terminate is
 * taken from the first coil assertion after the packet, or failing that from the first ID-complete
 * message after it.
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
    /// testCase has to be assigned before ExecuteTestcase or either ValidateTest, because each
    /// reads its TestId and TestResultObject.
    /// </summary>
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_009 : iTestCase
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
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_009()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool retval = false;
            // The service is started before the selection check and stopped after it, so a
            // deselected test still starts and stops it.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<Byte> testTypes = new List<Byte>();

                // The test-type bytes come from EnumDecodeV_1_3 for ILLEGAL_N_PACKETS, and the
                // empty list created above is discarded.
                testTypes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ILLEGAL_N_PACKETS, -1);

                ObjComm.StartTestCase_V_1_3(6, CoilType.defaultcoil, SectionID.T_STRTUP_Auto, false, true, testTypes, false, -1);

                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.defaultcoil, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.Adjust_Coil, CoilType.defaultcoil, true, true, false);
                // The wait uses the one-minute delay value from QITimingParameters. Its result is
                // ignored and the capture is read right after.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // A single helper is stored per run, and ValidateTest uses index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._1_3_Mandatory_Tests, CoilType.defaultcoil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retval;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            // An empty list means no capture was taken (not selected or not executed), so the
            // parent result is set to NA with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The parent's own TestResult is passed back through UpdateTestResult after the
                // subtests have been added to it.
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
                    // Subtests 1 to 3. The T_terminate and identification subtests are added only
                    // when the illegal packet itself was found.
                    QITestResult qITestDSR = new QITestResult("TD_8_2_6 : Verify Data stream Response packet", 1);
                    QITestResult qIT_ext_bit = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                    QITestResult qIT_Tter = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);

                    // Approach phase containing a TPRDiscoveryReq; the identification response
                    // below is also taken from this phase.
                    QIPhaseControl qI_Cfg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TPRDApproachPhase, 0, 1, MsgType.TPRDiscoveryReq);
                    if (qI_Cfg != null)
                    {
                        // Unlike the NEGO variant, the configuration phase type is fixed to
                        // TPRDConfigPhase whatever the DUT profile. The search starts at the
                        // approach phase's index.
                        QIPhaseControl qI_T_Cfg = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TPRDConfigPhase, qI_Cfg.index, 1, MsgType.TPRD_Illegal_Pkt);
                        if (qI_T_Cfg != null)
                        {
                            QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qI_T_Cfg, MsgType.TPRD_Illegal_Pkt, 1);
                            if (Illegal_pkt != null)
                            {
                                // The element is read before the timing is mapped. The pass test
                                // below uses its ParamValue.
                                QIMsgElement qIDSRProtocol = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.ProtCtrlOctet_DSR);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestDSR, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                                // Only a ParamValue of 0xFF passes, and it is printed as "0xFF";
                                // any other value is recorded as NA, not FAIL.
                                if (qIDSRProtocol.ParamValue == 0xFF)
                                {
                                    qITestDSR.UpdateTestResult(TestResult.PASS);
                                    qITestDSR.UpdateTestDesc("Tester sent DSR data packet with payload as 0x" + qIDSRProtocol.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                                    qITest.AddTest(qITestDSR);
                                }
                                else
                                {
                                    qITestDSR.UpdateTestResult(TestResult.NA);
                                    qITestDSR.UpdateTestDesc("Tester sent DSR data packet with payload as 0x" + qIDSRProtocol.ParamValue.ToString("X"));
                                    qITest.AddTest(qITestDSR);
                                }

                                QIMsg DSRNACK = ObjComm.objhelper.GetExpectedPacketfromPhase(qI_Cfg, MsgType.TPRDQueryResponse, 1);
                                // Checked with 1 in the first check slot and -1 for both version
                                // values, so the version fields are not compared here.
                                ObjComm.objhelper.VerifyIdentificationPacket(qIT_ext_bit, DSRNACK, 1, -1, -1, 0);
                                qITest.AddTest(qIT_ext_bit);

                                // List.Find gives the first coil assertion in list order that
                                // starts after the illegal packet, and T_terminate is measured
                                // from the coil voltage against it.
                                AssersionMsg assertMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Mod_Coil_Ass && x.dStartTime > Illegal_pkt.dStartTime);

                                if (assertMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qIT_Tter, assertMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // Without such an assertion, the first ID-complete message
                                    // after the illegal packet serves as the end point.
                                    QIMsg qIMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QI_IDComplete && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (qIMsg != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(qIT_Tter, qIMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // Neither end point exists in the capture, so T_terminate
                                        // is recorded as FAIL with the 28 ms description.
                                        qIT_Tter.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        qIT_Tter.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                qITest.AddTest(qIT_Tter);
                            }
                            else
                            {
                                // A configuration phase without the illegal packet gives NA for
                                // subtest 1, and subtests 2 and 3 are not added.
                                qITestDSR.UpdateTestResult(TestResult.NA);
                                qITestDSR.UpdateTestDesc("Tester unable to send DSR packet, Verify the setup and rerun");
                                qITest.AddTest(qITestDSR);
                            }

                        }
                        else
                        {
                            // If no configuration phase holding the illegal packet is found,
                            // ValidateIllegalPacketsTermination decides subtest 1 from the
                            // capture, using the message length of that packet type.
                            ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestDSR, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.TPRD_Illegal_Pkt));
                            qITest.AddTest(qITestDSR);
                        }
                    }
                    else
                    {
                        // With no approach phase, only subtest 1 is added, as NA.
                        qITestDSR.UpdateTestResult(TestResult.NA);
                        qITestDSR.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                        qITest.AddTest(qITestDSR);
                    }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and not rethrown; subtests already
                // added remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " --> ValidateTest()" + ex);
            }

            return retval;
        }

        /// <summary>
        /// Supplies the one wait entry used by ExecuteTestcase, for the TPRD illegal packet, with
        /// the operator text for the received and the not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> FSM = new List<StatusMessageElement>();
            StatusMessageElement SME = new StatusMessageElement(MsgType.TPRD_Illegal_Pkt, false, 1, MsgDecodedEnum.NA);
            SME.strReceivedExpData = "Tester sent DSR/ack data packet.";
            SME.strNotreceivedExpData = "Tester yet to send DSR/ack data packet, please adjust the coil!";
            FSM.Add(SME);
            StatusMessage SF = new StatusMessage(FSM, 1);
            return SF;
        }
    }
}
