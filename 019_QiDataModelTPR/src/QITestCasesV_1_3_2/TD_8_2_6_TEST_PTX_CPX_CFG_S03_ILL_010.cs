/*
 * Runs one tester scenario in which the tester injects an ADT/1e data packet, built from
 * Illegal_ADT_1e_DATA, during the CFG_S03 section of a box-coil session, and then grades the
 * captured traffic into three numbered sub-results. ExecuteTestcase sends the framed packet to the
 * tester, issues the open and close interactions, waits for the packet described by AddStatusMsgs,
 * and stores a snapshot of the captured messages in qIvalidationhelpers. ValidateTest must run
 * afterwards, because it reads only that stored snapshot. If the snapshot is missing, it marks the
 * whole result Invalid. The detailed overload first finds the ready phase, then the configuration
 * phase that carries the injected packet. It measures T_terminate from a coil voltage drop or a
 * release event that follows the packet.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Define class for TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_010
    /// </summary>
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_010 : iTestCase
    {
        #region "Class variables"
        /// <summary>
        /// The communication object
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// The test object
        /// </summary>
        TestCaseDetails testObj = null;

        /// <summary>
        /// getter and setter for Comm
        /// </summary>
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
        /// <summary>
        /// Supplies the TestId that names the service session, the selection flag, and the result
        /// object that receives the verdict. It must be assigned before ExecuteTestcase or
        /// ValidateTest runs, because both dereference it without a null check.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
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

        /// <summary>
        /// Receives one entry per selected run of ExecuteTestcase. ValidateTest reads only index 0,
        /// so entries added by later runs on the same instance are not graded.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        /// <summary>
        /// Holds the body bytes that UpdatePayload returns for the injected type. Each selected run
        /// replaces it.
        /// </summary>
        List<byte> payload = new List<byte>();
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor for TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_010
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_010()
        {
            // Takes the communication object from QI_TesterCommCfg.GetTesterCommCfgObject and
            // starts the helper list empty, so ValidateTest can test Count directly without a null
            // check.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region "Class Methods"

        #region ExecuteMethods
        /// <summary>
        /// Start_Service and Stop_Service bracket the run with the same TestId string, even when
        /// the case is not selected. The returned flag keeps its initial false in this method.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blResult = false;
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected) //To execute only selected cases
            {

                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.Illegal_ADT_1e_DATA);
                // Builds the frame as the message type byte followed by the payload. For example,
                // type byte T with payload [p1, p2] gives [T, p1, p2].
                List<byte> data = new List<byte>() { (byte)MsgType.Illegal_ADT_1e_DATA };
                data.AddRange(payload);
                // The frame must be complete before this call, because it is handed to the tester
                // here together with the section, the coil and the literal settings as written.
                ObjComm.StartTestCase_V_1_3(6, CoilType.BoxCoil, SectionID.CFG_S03, false, true, data, false, -1, true);
                // Issues the open-PTX interaction and then the close interaction in this order,
                // before the wait begins.
                ObjComm.Pol_UserInteractions(TestAction.OPEN_PTX, CoilType.BoxCoil, true);
                ObjComm.Pol_UserInteractions(TestAction.CLOSE, CoilType.BoxCoil, true);
                // Waits for captured messages, passing the one-minute delay from
                // QITimingParameters and the status list that names the injected packet. The
                // snapshot below is read only after this returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount,
                            AddStatusMsgs());
                // Wraps the messages captured up to this point. This entry is the one ValidateTest
                // grades.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return blResult;
        }

        #endregion ExecuteMethods

        #region validation

        /// <summary>
        /// With no captured run, the overall result is set Invalid with a re-run hint. Otherwise
        /// the overload adds sub-results to TestResultObject, and the object's own TestResult is
        /// then passed back to UpdateTestResult.
        /// </summary>
        public bool ValidateTest()
        {
            bool blResult = false;

            if (qIvalidationhelpers.Count > 0)
            {
                blResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return blResult;
        }
        /// <summary>
        /// To validate test
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Creates sub-results 1 to 3 but adds only the ones its branch fills: all three when
            // the injected packet is found, otherwise only number 1. An exception is logged with
            // the TestId, and any sub-results already added stay in qITest.
            bool blResult = false;
            try
            {
                QITestResult Test_ADTxe_Xmit_cpx = new QITestResult("TD_8_2_6 : Verify ADT/1e packet", 1);
                QITestResult Test_IdentificationPkt_cfg = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult TTerminate_Tst = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                //Get CONFIGURATION phase index and validate
                QIPhaseControl CFG_PhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                Phase_Type.STATE_TRANSITION_EVENT_BSUT_READY, 0, 1, MsgType.INVALID);
                // A missing ready phase means the BSUT never reached configuration, so sub-result
                // 1 is graded Invalid rather than failed.
                if (CFG_PhaseControl != null)
                {
                    // Searches for the configuration phase carrying the injected type, starting
                    // from the ready phase's index instead of 0.
                    QIPhaseControl CFG_PhaseControl_illegalpkt = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                         Phase_Type.Identification_And_Configuration_Phase, CFG_PhaseControl.index, 1, MsgType.Illegal_ADT_1e_DATA);
                    if(CFG_PhaseControl_illegalpkt != null)
                    {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFG_PhaseControl_illegalpkt, MsgType.Illegal_ADT_1e_DATA, 1);
                    // Sub-result 1 is informational only. It records the packet's global index,
                    // its start and stop times, and the formatted send time.
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_ADTxe_Xmit_cpx, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Test_ADTxe_Xmit_cpx.UpdateTestResult(TestResult.Info);
                        Test_ADTxe_Xmit_cpx.UpdateTestDesc("Tester sent ADT/1e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime), -1);
                        qITest.AddTest(Test_ADTxe_Xmit_cpx);
                        // The identification packet is taken from the ready phase, not from the
                        // phase that holds the injected packet.
                        QIMsg identificationPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFG_PhaseControl, MsgType.V2VIDMsg, 1);
                        ObjComm.objhelper.VerifyIdentificationPacket(Test_IdentificationPkt_cfg, identificationPkt, 1, -1, -1, 0);
                        qITest.AddTest(Test_IdentificationPkt_cfg);

                        // T_terminate prefers the first COIL_VOLTAGE_DROP assertion, in list
                        // order, whose start time is strictly later than the injected packet's
                        // start. An assertion at exactly the same time is not used.
                        AssersionMsg coilVtgDropMsg = qIvalidationhelper.FWassersionMsgs.Find((AssersionMsg x) => (x.msgType == MsgType.COIL_VOLTAGE_DROP && x.dStartTime > Illegal_pkt.dStartTime));
                        if (coilVtgDropMsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(TTerminate_Tst, coilVtgDropMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Used only when no voltage drop is found: the first BSUT release
                            // event that starts after the injected packet.
                            QIMsg releaseMsg = qIvalidationhelper.qIMsgs.Find((QIMsg x) => (x.msgType == MsgType.STATE_TRANSITION_EVENT_BSUT_RELEASE && x.dStartTime > Illegal_pkt.dStartTime));
                            if (releaseMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(TTerminate_Tst, releaseMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // When neither event follows the packet, the BSUT is taken as not
                                // having detached, and sub-result 3 fails.
                                TTerminate_Tst.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                TTerminate_Tst.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(TTerminate_Tst);

                    }
                    else
                    {
                        // The phase exists but the packet cannot be taken from it, so the tester's
                        // send is treated as not done and the result is Invalid, not failed.
                        Test_ADTxe_Xmit_cpx.UpdateTestResult(TestResult.Invalid);
                        Test_ADTxe_Xmit_cpx.UpdateTestDesc("Tester unable to send ADT/1e packet, Verify the setup and rerun", -1);
                        qITest.AddTest(Test_ADTxe_Xmit_cpx);
                    }
                    }
                  else
                    {
                    // When no configuration phase carries the injected type, termination is graded
                    // from the whole helper, using the message length that EnumHelper derives from
                    // the injected type.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Test_ADTxe_Xmit_cpx, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Illegal_ADT_1e_DATA));
                    qITest.AddTest(Test_ADTxe_Xmit_cpx);
                    }
                }
                else
                {
                    Test_ADTxe_Xmit_cpx.UpdateTestResult(TestResult.Invalid);
                    Test_ADTxe_Xmit_cpx.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun", -1);
                    qITest.AddTest(Test_ADTxe_Xmit_cpx);
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + exp);
            }
            return blResult;
        }

        /// <summary>
        /// To AddStatusMsgs 
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds a single-element status list for the wait. It names the injected type and
            // gives the texts shown once that packet is seen and while it is still missing.
            List<StatusMessageElement> Stlist = new List<StatusMessageElement>();

            StatusMessageElement SCD = new StatusMessageElement(MsgType.Illegal_ADT_1e_DATA, false, 1);
            SCD.strReceivedExpData = "Tester sent ADT/1e data packet.";
            SCD.strNotreceivedExpData = "Tester yet to send ADT/1e data packet, please adjust the coil!";
            Stlist.Add(SCD);

            StatusMessage stusmsg = new StatusMessage(Stlist, 1);
            return stusmsg;
        }
        #endregion validation

        #endregion
    }
}
