/*
 * Runs the tester scenario that injects a Prop/1e data packet, built from
 * Illegal_Full_RestartReqMsg_PropOneEData, during the CFG_S03 section of a box-coil session, then
 * grades the capture into three numbered sub-results. ExecuteTestcase frames and sends the packet,
 * issues the open and close interactions, waits for it using AddStatusMsgs, and stores the
 * captured messages in qIvalidationhelpers. ValidateTest requires that stored capture and
 * otherwise marks the result Invalid. The detailed overload looks for the injected packet directly
 * inside the ready phase, with no separate configuration-phase search. When the ready phase is
 * missing, it grades termination from the whole capture instead of marking the run Invalid.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_012 : iTestCase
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
        /// Must be assigned before ExecuteTestcase or ValidateTest runs. It provides the TestId for
        /// the service session, the selection flag, and the result object that receives the
        /// sub-results.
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
        /// ExecuteTestcase adds one entry per selected run, and ValidateTest reads only index 0.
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
        /// Holds the payload bytes for the injected type. Each selected run replaces them.
        /// </summary>
        List<byte> payload = new List<byte>();
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor for TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_012
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_012()
        {
            // Obtains the communication object from GetTesterCommCfgObject and starts with an
            // empty helper list, so ValidateTest can check Count directly.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region "Class Methods"

        #region ExecuteMethods
        /// <summary>
        /// Start_Service and Stop_Service always run as a pair with the TestId string. The flag
        /// returned stays false in this method.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blResult = false;
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected) //To execute only selected cases
            {

                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.Illegal_Full_RestartReqMsg_PropOneEData);
                // Prepends the message type byte to the payload. For example, type byte T with
                // payload [p1, p2] is sent as [T, p1, p2].
                List<byte> data = new List<byte>() { (byte)MsgType.Illegal_Full_RestartReqMsg_PropOneEData };
                data.AddRange(payload);
                // Hands the finished frame to the tester for the CFG_S03 section on the box coil,
                // so the frame must be built first.
                ObjComm.StartTestCase_V_1_3(6, CoilType.BoxCoil, SectionID.CFG_S03, false, true, data, false, -1, true);
                // Issues the open-PTX interaction and then the close interaction, before the wait.
                ObjComm.Pol_UserInteractions(TestAction.OPEN_PTX, CoilType.BoxCoil, true);
                ObjComm.Pol_UserInteractions(TestAction.CLOSE, CoilType.BoxCoil, true);
                // Waits using the one-minute delay value and the status list that names the
                // Prop/1e packet. The snapshot is taken only after this returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount,
                            AddStatusMsgs());
                // Stores the captured messages that ValidateTest will grade.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return blResult;
        }

        #endregion ExecuteMethods

        #region validation

        /// <summary>
        /// With no stored capture, the overall result is set Invalid with a re-run hint. Otherwise
        /// the overload fills TestResultObject, and its TestResult is re-applied.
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
            // Only sub-result 1 is added unless the injected packet is found, in which case all
            // three are added. An exception is logged with the TestId and keeps whatever was
            // already added.
            bool blResult = false;
            try
            {
                QITestResult Test_Prop_1e_Xmit_ptx = new QITestResult("TD_8_2_6 : Verify Prop/1e packet", 1);
                QITestResult Test_IdentificationPkt_cfg = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult TTerminate_Tst = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                //Get CONFIGURATION phase index and validate
                QIPhaseControl CFG_PhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                Phase_Type.STATE_TRANSITION_EVENT_BSUT_READY, 0, 2, MsgType.INVALID);
                // Here a missing ready phase is not treated as a setup failure. The else branch
                // grades termination from the whole helper instead.
                if (CFG_PhaseControl != null)
                {
                    // Both the injected packet and, further down, the identification packet are
                    // looked up in this same ready phase.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFG_PhaseControl, MsgType.Illegal_Full_RestartReqMsg_PropOneEData, 1);
                    if (Illegal_pkt != null)
                    {
                        // Sub-result 1 is informational: it records the packet's global index, its
                        // start and stop times, and the formatted send time.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_Prop_1e_Xmit_ptx, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Test_Prop_1e_Xmit_ptx.UpdateTestResult(TestResult.Info);
                        Test_Prop_1e_Xmit_ptx.UpdateTestDesc("Tester sent Prop/1e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime), -1);
                        qITest.AddTest(Test_Prop_1e_Xmit_ptx);
                        QIMsg identificationPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFG_PhaseControl, MsgType.V2VIDMsg, 1);
                        ObjComm.objhelper.VerifyIdentificationPacket(Test_IdentificationPkt_cfg, identificationPkt,1,-1,-1,0);
                        qITest.AddTest(Test_IdentificationPkt_cfg);  

                        // T_terminate uses the first COIL_VOLTAGE_DROP assertion, in list order,
                        // that starts strictly after the injected packet. An assertion with an
                        // equal start time does not count.
                        AssersionMsg coilVtgDropMsg = qIvalidationhelper.FWassersionMsgs.Find((AssersionMsg x) => (x.msgType == MsgType.COIL_VOLTAGE_DROP && x.dStartTime > Illegal_pkt.dStartTime));
                        if (coilVtgDropMsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(TTerminate_Tst, coilVtgDropMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Used only when there is no voltage drop: the first BSUT release
                            // event after the packet's start.
                            QIMsg releaseMsg = qIvalidationhelper.qIMsgs.Find((QIMsg x) => (x.msgType == MsgType.STATE_TRANSITION_EVENT_BSUT_RELEASE && x.dStartTime > Illegal_pkt.dStartTime));
                            if (releaseMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(TTerminate_Tst, releaseMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // When neither event follows the packet, sub-result 3 fails
                                // because the BSUT is taken as not having detached.
                                TTerminate_Tst.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                TTerminate_Tst.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(TTerminate_Tst);
                    }
                    else
                    {
                        // The ready phase holds no injected packet, so the send is treated as not
                        // done and the result is Invalid.
                        Test_Prop_1e_Xmit_ptx.UpdateTestResult(TestResult.Invalid);
                        Test_Prop_1e_Xmit_ptx.UpdateTestDesc("Tester unable to send Prop/1e packet, Verify the setup and rerun", -1);
                        qITest.AddTest(Test_Prop_1e_Xmit_ptx);
                    }
                }
                else
                {
                    // Grades termination from the whole helper, using the message length that
                    // EnumHelper derives for the Prop/1e type.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Test_Prop_1e_Xmit_ptx, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Illegal_Full_RestartReqMsg_PropOneEData));
                    qITest.AddTest(Test_Prop_1e_Xmit_ptx);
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
            // Builds a one-element status list naming the Prop/1e type, with the texts shown when
            // the packet has been seen and while it is still awaited.
            List<StatusMessageElement> Stlist = new List<StatusMessageElement>();

            StatusMessageElement SCD = new StatusMessageElement(MsgType.Illegal_Full_RestartReqMsg_PropOneEData, false, 1);
            SCD.strReceivedExpData = "Tester sent Prop/1e data packet.";
            SCD.strNotreceivedExpData = "Tester yet to send Prop/1e data packet, please adjust the coil!";
            Stlist.Add(SCD);

            StatusMessage stusmsg = new StatusMessage(Stlist, 1);
            return stusmsg;
        }
        #endregion validation

        #endregion
    }
}
