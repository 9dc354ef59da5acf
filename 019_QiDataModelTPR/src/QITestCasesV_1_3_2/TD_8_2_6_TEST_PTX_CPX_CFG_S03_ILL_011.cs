/*
 * Runs the tester scenario that injects an ADT/1o data packet, built from Illegal_ADT_1o_DATA,
 * during the CFG_S03 section of a box-coil session, and grades the result into three numbered
 * sub-results. ExecuteTestcase frames and sends the packet, issues the open and close
 * interactions, waits for the traffic described by AddStatusMsgs, and keeps the captured messages
 * in qIvalidationhelpers. ValidateTest depends on that stored capture and marks the result Invalid
 * when it is absent. The detailed overload finds the ready phase, then the configuration phase
 * holding the injected packet. T_terminate is measured against a later coil voltage drop, or
 * failing that a later release event.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_011 : iTestCase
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
        /// Must be set before either ExecuteTestcase or ValidateTest is called. Its TestId names
        /// the service session, and its TestResultObject provides the selection flag and collects
        /// the sub-results.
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
        /// ExecuteTestcase appends to this list and ValidateTest grades only the first entry, so a
        /// repeated run on one instance adds entries that are never read.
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
        /// Holds the payload bytes for the injected type. Each selected run overwrites it.
        /// </summary>
        List<byte> payload = new List<byte>();
        #endregion
        #region Constructors
        /// <summary>
        /// Constructor for TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_011
        /// </summary>
        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_011()
        {
            // Fetches the communication object through GetTesterCommCfgObject and creates an empty
            // helper list, so Count is always safe to read in ValidateTest.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region "Class Methods"

        #region ExecuteMethods
        /// <summary>
        /// The service is started and stopped with the same TestId string whether or not the case
        /// is selected. The local flag returned is never changed from false here.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blResult = false;
            ObjComm.Start_Service(testCase.TestId.ToString());

            if (testCase.TestResultObject.m_IsSelected) //To execute only selected cases
            {

                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.Illegal_ADT_1o_DATA);
                // The frame sent is the message type byte first, then the payload. For example,
                // payload [p1] with type byte T becomes [T, p1].
                List<byte> data = new List<byte>() { (byte)MsgType.Illegal_ADT_1o_DATA };
                data.AddRange(payload);
                // Passes the completed frame to the tester for the CFG_S03 section on the box
                // coil, so frame assembly must come first.
                ObjComm.StartTestCase_V_1_3(6, CoilType.BoxCoil, SectionID.CFG_S03, false, true, data, false, -1, true);
                // Issues the open-PTX interaction, then the close interaction, before waiting for
                // messages.
                ObjComm.Pol_UserInteractions(TestAction.OPEN_PTX, CoilType.BoxCoil, true);
                ObjComm.Pol_UserInteractions(TestAction.CLOSE, CoilType.BoxCoil, true);
                // Waits with the one-minute delay value and the status list that names the ADT/1o
                // packet. The captured messages are collected only after this call returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount,
                            AddStatusMsgs());
                // Stores the captured messages. This stored capture is what ValidateTest examines.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return blResult;
        }

        #endregion ExecuteMethods

        #region validation

        /// <summary>
        /// If no run was captured, the overall result becomes Invalid with a re-run hint. Otherwise
        /// the overload fills TestResultObject, and its current TestResult is re-applied through
        /// UpdateTestResult.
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
            // Creates sub-results 1 to 3 and adds them to qITest only on the branches that fill
            // them; only number 1 is added unless the packet is found. Exceptions go to the debug
            // log with the TestId, leaving earlier additions in place.
            bool blResult = false;
            try
            {
                QITestResult Test_ADT_1o_Xmit_cpx = new QITestResult("TD_8_2_6 : Verify ADT/1o packet", 1);
                QITestResult Test_IdentificationPkt_cfg = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult TTerminate_Tst = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                //Get CONFIGURATION phase index and validate
                QIPhaseControl CFG_PhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                Phase_Type.STATE_TRANSITION_EVENT_BSUT_READY, 0, 1, MsgType.INVALID);
                // Without the ready phase the BSUT is considered never to have entered
                // configuration, and sub-result 1 is marked Invalid.
                if (CFG_PhaseControl != null)
                {
                    // Looks for the configuration phase carrying the injected type, starting from
                    // the ready phase's index.
                    QIPhaseControl CFG_PhaseControl_illegalpkt = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                         Phase_Type.Identification_And_Configuration_Phase, CFG_PhaseControl.index, 1, MsgType.Illegal_ADT_1o_DATA);
                    if(CFG_PhaseControl_illegalpkt != null)
                    {
                     
                    // Takes the injected packet from the phase that carries it.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFG_PhaseControl_illegalpkt, MsgType.Illegal_ADT_1o_DATA, 1);
                    if (Illegal_pkt != null)
                    {
                        // Sub-result 1 is informational only: it maps the packet's global index
                        // and timing and reports its formatted start time.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_ADT_1o_Xmit_cpx, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Test_ADT_1o_Xmit_cpx.UpdateTestResult(TestResult.Info);
                        Test_ADT_1o_Xmit_cpx.UpdateTestDesc("Tester sent ADT/1o data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime), -1);
                        qITest.AddTest(Test_ADT_1o_Xmit_cpx);
                        // The identification packet comes from the ready phase rather than from
                        // the phase holding the injected packet.
                        QIMsg identificationPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFG_PhaseControl, MsgType.V2VIDMsg, 1);
                        ObjComm.objhelper.VerifyIdentificationPacket(Test_IdentificationPkt_cfg, identificationPkt, 1, -1, -1, 0);
                        qITest.AddTest(Test_IdentificationPkt_cfg);

                        // T_terminate is first measured against the earliest COIL_VOLTAGE_DROP
                        // assertion, in list order, that starts strictly after the injected
                        // packet. Equal start times are excluded.
                        AssersionMsg coilVtgDropMsg = qIvalidationhelper.FWassersionMsgs.Find((AssersionMsg x) => (x.msgType == MsgType.COIL_VOLTAGE_DROP && x.dStartTime > Illegal_pkt.dStartTime));
                        if (coilVtgDropMsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(TTerminate_Tst, coilVtgDropMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Used only when no voltage drop follows: the first BSUT release event
                            // that starts after the packet.
                            QIMsg releaseMsg = qIvalidationhelper.qIMsgs.Find((QIMsg x) => (x.msgType == MsgType.STATE_TRANSITION_EVENT_BSUT_RELEASE && x.dStartTime > Illegal_pkt.dStartTime));
                            if (releaseMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(TTerminate_Tst, releaseMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither event after the packet, sub-result 3 fails because
                                // the BSUT did not detach.
                                TTerminate_Tst.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                TTerminate_Tst.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(TTerminate_Tst);

                    }
                    else
                    {
                        // The phase was found but the packet was not, so the send itself is
                        // treated as not done and the result is Invalid.
                        Test_ADT_1o_Xmit_cpx.UpdateTestResult(TestResult.Invalid);
                        Test_ADT_1o_Xmit_cpx.UpdateTestDesc("Tester unable to send ADT/1o packet, Verify the setup and rerun", -1);
                        qITest.AddTest(Test_ADT_1o_Xmit_cpx);
                    }
                    }
                    else
                    {
                    // When no phase carries the injected type, termination is graded from the
                    // whole helper, using the message length EnumHelper gives for
                    // Illegal_ADT_1o_DATA.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Test_ADT_1o_Xmit_cpx, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Illegal_ADT_1o_DATA));
                    qITest.AddTest(Test_ADT_1o_Xmit_cpx);
                 }
                }
                else
                {
                    Test_ADT_1o_Xmit_cpx.UpdateTestResult(TestResult.Invalid);
                    Test_ADT_1o_Xmit_cpx.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun", -1);
                    qITest.AddTest(Test_ADT_1o_Xmit_cpx);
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
            // Builds a one-element status list for the wait. It names the ADT/1o type and holds
            // the operator texts for when the packet has and has not been seen.
            List<StatusMessageElement> Stlist = new List<StatusMessageElement>();

            StatusMessageElement SCD = new StatusMessageElement(MsgType.Illegal_ADT_1o_DATA, false, 1);
            SCD.strReceivedExpData = "Tester sent ADT/1o data packet.";
            SCD.strNotreceivedExpData = "Tester yet to send ADT/1o data packet, please adjust the coil!";
            Stlist.Add(SCD);

            StatusMessage stusmsg = new StatusMessage(Stlist, 1);
            return stusmsg;
        }
        #endregion validation

        #endregion
    }
}
