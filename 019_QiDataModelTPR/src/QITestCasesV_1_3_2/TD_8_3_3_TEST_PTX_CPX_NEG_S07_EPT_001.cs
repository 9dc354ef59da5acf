/*
 * Runs a Qi tester scenario with SLPT enabled and grades the End Power Transfer (EPT) packets the
 * tester sends and the T-terminate delay that follows. ExecuteTestcase passes the EnableSLPT data
 * into the test start, waits up to one minute for an EPT packet and stores the capture in
 * qIvalidationhelpers. ValidateTest takes the first capture and, through the overload, adds
 * sub-results for the EPT packet, consecutive EPT timing and T-terminate. The timing checks use
 * the last EPT packet found in the graded phase as the reference point for locating the power
 * stop.
 */
using AppFrameWork;
using LordeLix;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security.Cryptography;
using System.Windows.Forms;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_001 : iTestCase
    {
        #region Properties

        /// <summary>
        /// Tester communication object; it also supplies the measurement object used for
        /// T-terminate.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;

        /// <summary>
        /// Holds one capture per selected run; only the first is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        #region Functions
        /// <summary>
        /// Constuctor for TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_001 module to get Communication object
        /// </summary>
        public TD_8_3_3_TEST_PTX_CPX_NEG_S07_EPT_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// This function starts the Service indicator, enable Slpt if testcase is selected, disable Slpt after testcase execution
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {

                List<byte> l_lstDpokperiod_DataValue = new List<byte>();
                // The decoded EnableSLPT bytes are passed as the data argument of
                // StartTestCase_V_1_3.
                l_lstDpokperiod_DataValue = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EnableSLPT);
                // Start Testcase
                ObjComm.StartTestCase_V_1_3(3, CoilType.PTx_Coil, SectionID.V_Section, false, true, l_lstDpokperiod_DataValue, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.MessageDisplay, CoilType.CPx_Coil);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.PTx_Coil);
                // Waits with the one-minute delay for the EPT packet listed by AddStatusMsgs, then
                // reads the capture.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return flag;
        }
        /// <summary>
        /// This function validates the testcase
        /// </summary>
        public bool ValidateTest()
        {
            bool flag = false;
            // Without a capture, the overall result is set to NotTested with a setup hint; with
            // one, sub-results are added and the current result is passed back through
            // UpdateTestResult.
            if (qIvalidationhelpers.Count > 0)
            {
                flag = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return flag;
        }
        /// <summary>
        /// This function validates the testcase
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Fills qITest with sub-results; flag is not assigned, so false is returned.
            // Exceptions are logged with the test id and end grading at that point.
            bool flag = false;
            try
            {
                QITestResult indextestresult = new QITestResult("TD_8_3_3 : Verify EPT/null packet", 1),
                    T_terminate_result = new QITestResult("TD_8_3_3 : Verify T-terminate", 2),
                    consecutiveEpt_result = new QITestResult("TD_8_3_3 : Verify consecutive EPT packets", 3);
                // Get Phase 5/ null phase pkt
                QIPhaseControl Null_Phase;
                // Picks the phase to grade. When a no-reverse-communication phase exists, the
                // power transfer phase before it is used; otherwise a power transfer phase is
                // requested from the helper directly. Null_Phase thus ends up holding a power
                // transfer phase.
                Null_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.No_ReverseCommunication_Phase, 0, 0, default(MsgType));
                if (Null_Phase == null)
                    Null_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 1, 0, default(MsgType));
                else
                    Null_Phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, Null_Phase.index);
                if (Null_Phase != null)
                {
                    // Looks for an End_Power_Transfer packet in that phase; if none is found, a
                    // NotTested EPT result is added and no timing results are.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Null_Phase, MsgType.End_Power_Transfer, 0);
                    if (Illegal_pkt != null)
                    {
                        QIMsgElement Eptresult = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.NullEPT);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(indextestresult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // The NullEPT element must be 0 for a PASS, otherwise the result is
                        // NotTested; the packet's index and timing are mapped either way.
                        if (Eptresult.ParamValue == 0)
                        {
                            indextestresult.UpdateTestResult(TestResult.PASS);
                            indextestresult.UpdateTestDesc("Tester sent EPT/null data packet at " + Illegal_pkt.dStartTime.FormatTime(Units.MILLI));
                        }
                        else
                        {
                            indextestresult.UpdateTestResult(TestResult.NotTested);
                            indextestresult.UpdateTestDesc("Tester unable to send EPT/null data packet.");
                        }

                        qITest.AddTest(indextestresult, true);

                        // All EPT packets of the phase feed the consecutive-packet description and
                        // timing check, and the last of them replaces Illegal_pkt as the reference
                        // for T-terminate.
                        List<QIMsg> QEPT_packets = Null_Phase.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                        if (QEPT_packets.Count > 0)
                            Illegal_pkt = QEPT_packets.Last();
                        else
                            Illegal_pkt = null;
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(consecutiveEpt_result, QEPT_packets);
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(consecutiveEpt_result, QEPT_packets, 60, 20);
                        qITest.AddTest(consecutiveEpt_result, true);
                        // T-terminate is measured from the first PowerTerminate assertion that
                        // starts after the last EPT packet, using coil voltage. Failing that, it
                        // is measured from the first coilvtgsw message after that packet.
                        AssersionMsg TerminatePowermsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.PowerTerminate && x.dStartTime > Illegal_pkt.dStartTime);
                        if (TerminatePowermsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(T_terminate_result, TerminatePowermsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            QIMsg CoilVtgsw = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.coilvtgsw && x.dStartTime > Illegal_pkt.dStartTime);
                            if (CoilVtgsw != null)
                            {
                                ObjComm.objhelper.GetT_terminate(T_terminate_result, CoilVtgsw, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither a termination assertion nor a coil voltage switch
                                // after the EPT, the result is FAIL; the 28 ms in the text is only
                                // a description, and nothing is measured here.
                                T_terminate_result.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                T_terminate_result.UpdateTestResult(TestResult.FAIL);
                            }

                        }
                        qITest.AddTest(T_terminate_result, true);
                    }
                    else
                    {
                        indextestresult.UpdateTestResult(TestResult.NotTested);
                        indextestresult.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                        qITest.AddTest(indextestresult, true);
                    }
                }
                else
                {
                    indextestresult.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                    indextestresult.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(indextestresult, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, $"{testCase.TestId.ToString()} --> ValidateTest()" + ex);
            }
            return flag;
        }
        /// <summary>
        /// This function create status messages based on decoded enum
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Only the EPT packet is tracked for the operator prompt, so the count passed to
            // StatusMessage is 1.
            List<StatusMessageElement> lstMsglistout = new List<StatusMessageElement>();

            StatusMessageElement EPTMsgReceive = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.NotReceived);
            EPTMsgReceive.strReceivedExpData = "Tester sent EPT data packet.";
            EPTMsgReceive.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            lstMsglistout.Add(EPTMsgReceive);
            StatusMessage objstatusmsg = new StatusMessage(lstMsglistout, 1);
            return objstatusmsg;
        }
        #endregion
    }
}
