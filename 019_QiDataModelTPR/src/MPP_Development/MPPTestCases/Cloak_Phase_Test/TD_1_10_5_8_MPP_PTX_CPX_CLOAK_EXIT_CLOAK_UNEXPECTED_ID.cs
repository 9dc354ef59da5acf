/*
 * Runs and checks a Qi MPP cloak test in which the report packet sent during cloak carries a
 * different identifier from the earlier Identification packet. It also checks that a Detach and a
 * new ping follow. ExecuteTestcase gates on the declared cloaking capability, prompts the coil
 * swap with the max-sweep-gain prompt calls, and stores one capture between service start and
 * stop. ValidateTest passes the first capture to ValidateSubtest. That method finds the power
 * transfer phase, scans every cloak phase for the end-of-power packet, needs five cloak phases,
 * compares identifiers, then times report to Detach and checks the ping frequency after Detach.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Cloak_Phase_Test
{
    /// <summary>
    /// Validation reads only the helper list that ExecuteTestcase fills, so the two must be called
    /// in that order on one instance.
    /// </summary>
    public class TD_1_10_5_8_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_UNEXPECTED_ID : iTestCase
    {
        #region properties
        public QiDataResultsModel.TestCaseDetails testCase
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

        #region  private data
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region interface Methods

        /// <summary>
        /// Create execute function for this class
        /// </summary>
        public TD_1_10_5_8_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_UNEXPECTED_ID()
        {
            // The helper list starts empty, so ValidateTest adds nothing until ExecuteTestcase
            // stores a capture.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// testcase conf and getting test result. 
        /// MPP PTX CPX Cloak Exit Cloak Unexpected ID
        /// </summary>
        public bool ExecuteTestcase()
        {
            const int TIME_OUT = 180;
            const int MIN_TIME = 10;
            bool blnReturnVal = false;
            // If the cloaking list is null, ?. yields null and the comparison is false. That case,
            // like an empty list or a list without "PRx Initiated", reports INCOMPLETE without
            // starting the service.
            if (QIHelper.qIConfiguration.cloaking?.Count > 0 && QIHelper.qIConfiguration.cloaking.Contains("PRx Initiated"))
            {
                m_ObjComm.Start_Service(testCase.TestId, null, false, (int)MPP_TestCase_Phase.MPP_Calibration_Phase);
                // For an unselected case the service is started and stopped with no capture
                // stored.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType testCoil = CoilType.DynamicRange3;
                    m_ObjComm.startTestCase_MPP(8, testCoil, MPP_TestCase_Phase.MPP_NormalOp_Phase, true, true);
                    // Removal of the TPR_CLOAK_PRX coil comes before placement of testCoil, and
                    // that testCoil is recorded with the capture below.
                    m_ObjComm.Pol_UserInteractions_maxSweepGain(TestAction.Remove, CoilType.TPR_CLOAK_PRX, true, true, false);                    
                    m_ObjComm.Pol_UserInteractions_maxSweepGain(TestAction.Place, testCoil, true, true);

                    m_ObjComm.waitforvalidMsgs(MIN_TIME, TIME_OUT, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>()));
                    // The messages gathered by the wait are wrapped in one helper tagged
                    // SubTest_1, whose QIPhaseControl and FWassersionMsgs lists ValidateSubtest
                    // reads.
                    qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.SubTest_1, testCoil));
                }
                m_ObjComm.Stop_Service(testCase.TestId, null, false);
            }

            else
            {
                testObj.TestResultObject.UpdateTestDesc("This test case requires the DUT to be capable of supporting cloak when the tester initiates it. Please update the self-declaration form and rerun");
                testCase.TestResultObject.UpdateTestResult(TestResult.TR_INCOMPLETE);
            }
            return blnReturnVal;
        }

        /// <summary>
        /// validation resutls
        /// MPP PTX CPX Cloak Exit Cloak Unexpected ID
        /// </summary>
        public bool ValidateTest()
        {
            bool returnVal = false;
            // Only the first capture is checked; an empty list produces no subtest results.
            if (qIvalidationhelpers.Count > 0)
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return returnVal;
        }

        /// <summary>
        /// TD_1_10_5_8 MPP PTX CPX Cloak Exit Cloak Unexpected ID
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool returnVal = false;
            // These are created before the try and added to testobj only as steps are reached.
            // subTestResult_1 appears only when the power transfer phase is missing.
            // subTestResult_3 appears only when fewer than five cloak phases exist.
            // subTestResult_5 appears only when the Detach or the re-ping is missing.
            QiDataResultsModel.QITestResult subTestResult_1 = new QiDataResultsModel.QITestResult("TD_1_10_5_8 : Verify 360khz PT phase", 1);
            QiDataResultsModel.QITestResult subTestResult_2 = new QiDataResultsModel.QITestResult("TD_1_10_5_8 : Verify PRX EOP/Insufficient Power", 2);
            QiDataResultsModel.QITestResult subTestResult_3 = new QiDataResultsModel.QITestResult("TD_1_10_5_8 : Verify 5 Cloak-Ping-t-Cycle", 3);
            QiDataResultsModel.QITestResult subTestResult_4 = new QiDataResultsModel.QITestResult("TD_1_10_5_8 : Verify TPR report[PRx ID]", 4);
            QiDataResultsModel.QITestResult subTestResult_5 = new QiDataResultsModel.QITestResult("TD_1_10_5_8 : Verify Detach & reping", 5);
            QiDataResultsModel.QITestResult subTestResult_6 = new QiDataResultsModel.QITestResult("TD_1_10_5_8 : Verify Tterminate", 5);
            QiDataResultsModel.QITestResult subTestResult_7 = new QiDataResultsModel.QITestResult("TD_1_10_5_8 : Verify FOP range after from power signal removed", 5);
            // Any exception from a lookup or from dereferencing a missing message element below is
            // caught and logged, and results already added stay in place.
            try
            {
                //sub step 1
                QIPhaseControl mpp_360KHz = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase, 0, 0, MsgType.Received_Power_OL, 0);
                // Unlike the later steps, step 2 does not search from this phase's index; it only
                // needs the phase to exist.
                if (mpp_360KHz != null)
                {
                    //sub step 2 -> verify eop cloak insufficient power
                    var qIPhases_clk = QiPktData.QIPhaseControl.FindAll(x => x.PhaseType==Phase_Type.Cloak_Phase);
                    foreach (var phase in qIPhases_clk)
                    {
                        var pkt_EOP_I_P = m_ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(phase.qIMsgs, MsgType.ReceivedPowerCloakEn, MsgDecodedEnum.End_Power_Transfer_Code,3);
                        if (pkt_EOP_I_P != null)
                        {
                            subTestResult_2.UpdateTestResult(TestResult.TR_PASS);
                            m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTestResult_2, pkt_EOP_I_P, "TPR EOP/Insufficient Power Packet");
                            break;
                        }
                    }
                    // With no matching phase the step becomes INCOMPLETE, yet validation still
                    // continues to the cloak count.
                    if (subTestResult_2.TestResult != TestResult.TR_PASS)
                        subTestResult_2.UpdateTestResult(TestResult.TR_INCOMPLETE);
                    testobj.AddTest(subTestResult_2);

                    // sub step 3 -->ping-t-duration--->dpt duration verification in cloak signal               
                    if (qIPhases_clk.Count >= 5)
                    {
                        //multiple cloak phase are available
                        QIMsg asserR = null;
                        QIPhaseControl cloakphase = null;
                        QIMsg tpr_ID = null;
                        // Each phase holding an IdReportProp overwrites tpr_ID and cloakphase, and
                        // the loop stops at the first report with no response. For example, with
                        // reports in cloak phases 1, 2 and 3 and phase 2 unanswered, phase 2 is
                        // kept and phase 3 is never looked at.
                        foreach (var phase in qIPhases_clk)
                        {
                            var idReport = phase.qIMsgs.Find(x => x.msgType == MsgType.IdReportProp);
                            if (idReport != null)
                            {
                                tpr_ID = idReport;
                                asserR = m_ObjComm.obj_MPPhelper.GetQImessageResponse(phase.qIMsgs, tpr_ID, MsgDecodedEnum.ResponseValue);
                                cloakphase = phase;
                                if (asserR == null)
                                {
                                    break;
                                }
                            }
                        }
                        // tpr_ID comes from the latest phase the loop found a report in; it is
                        // null only when no cloak phase held one.
                        if (tpr_ID!= null)
                        {
                            //sub step 4
                            //get identification signal before cloak phase with PRX Id
                            var cloakid = QiPktData.QIPhaseControl.FindLast(x => x.index < qIPhases_clk[qIPhases_clk.Count-1].index 
                            && x.qIMsgs.Find(y => y.msgType == MsgType.Identification)!=null);
                            if (cloakid != null)
                            {
                                QIMsg ReportPkt = cloakid.qIMsgs.Find(x => x.msgType == MsgType.Identification);
                                // Both identifiers are read without null checks. A missing
                                // IdContinued element throws and ends validation in the catch
                                // block.
                                var PRX_ID = ReportPkt.iMsgElements.GetMsgElement(MsgDecodedEnum.IdContinued).DecodedVal;
                                var REP_ID = tpr_ID.iMsgElements.GetMsgElement(MsgDecodedEnum.IdContinued).DecodedVal;
                                // Differing identifiers pass. Equal identifiers give INCOMPLETE,
                                // not FAIL, and end the chain.
                                if (PRX_ID != REP_ID)
                                {
                                    subTestResult_4.UpdateTestResult(TestResult.TR_PASS);
                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTestResult_4, tpr_ID, "PRx Report packet with different random identifier at cloak sequence");
                                    testobj.AddTest(subTestResult_4);

                                    //sub step 6->verify Detach & reping
                                    var Det_pkt = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ReservedPhase_1, cloakphase.index, 0, MsgType.Detach);
                                    if (Det_pkt != null)
                                    {
                                        //get detach packt in report phase
                                        var shutDown = Det_pkt.qIMsgs.Find(x => x.msgType == MsgType.Detach);

                                        // Tterminate is the Detach stop time minus the report stop
                                        // time. For example, a report ending at 2.500 and a Detach
                                        // at 2.520 gives 0.020 and passes the 0.028 limit, while
                                        // 2.530 gives 0.030 and fails.
                                        var t_Value = shutDown.dStopTime - tpr_ID.dStopTime;
                                        subTestResult_6.UpdateTestResult((t_Value <= 0.028) ? TestResult.TR_PASS : TestResult.TR_FAIL);
                                        m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTestResult_6, tpr_ID.GlobalPktIndex, tpr_ID.dStopTime, shutDown.dStopTime, "Measured Tterminate is " + StaticHelpers.FormatTime(t_Value));
                                        testobj.AddTest(subTestResult_6);

                                        // The re-ping must be a Discovery phase with a Ping found
                                        // after the Detach phase's index; without it,
                                        // subTestResult_5 records INCOMPLETE instead.
                                        var reping = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Discovery, Det_pkt.index, 0, MsgType.Ping);
                                        if (reping != null)
                                        {
                                            //get frequency info after reping
                                            AssersionMsg frqInfo = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > shutDown.iMsgInd && x.msgType == MsgType.PingFreq);
                                            if (frqInfo != null)
                                            {
                                                // The value is rounded to one decimal before the
                                                // inclusive 127.5 to 128.5 check. For example,
                                                // 128.54 rounds to 128.5 and passes, while 128.56
                                                // rounds to 128.6 and fails.
                                                var tmp_f = Math.Round(frqInfo.F_operatingFreq_kHz, 1);
                                                subTestResult_7.UpdateTestResult((tmp_f >= 127.5 && tmp_f <= 128.5) ? TestResult.TR_PASS : TestResult.TR_FAIL);
                                                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTestResult_7, frqInfo, $"Measured FOP {tmp_f}KHz Expected limit[127.5 < FOP < 128.5]KHz");
                                            }
                                            else
                                            {
                                                subTestResult_7.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                                subTestResult_7.UpdateTestDesc("Frequency data not found, verify the setup & rerun");
                                            }
                                            testobj.AddTest(subTestResult_7);     
                                        }
                                        else
                                        {
                                            subTestResult_5.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                            subTestResult_5.UpdateTestDesc("Re_Ping not observed after Detach, verify & rerun");
                                            testobj.AddTest(subTestResult_5);
                                        }
                                    }
                                    else
                                    {
                                        subTestResult_5.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                        subTestResult_5.UpdateTestDesc("Detach not observed after Random Identifier in Report Packet, verify & rerun");
                                        testobj.AddTest(subTestResult_5);
                                    }
                                }
                                else {
                                    subTestResult_4.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                    subTestResult_4.UpdateTestDesc("Randon Identiifer value in ID packet and report are same");
                                    testobj.AddTest(subTestResult_4);
                                }
                            }
                            else
                            {
                                subTestResult_4.UpdateTestResult(TestResult.TR_INCOMPLETE);
                                subTestResult_4.UpdateTestDesc("Identification packet was not found in ID phase, verify setup and rerun");
                                testobj.AddTest(subTestResult_4);
                            }
                        
                        }
                        else
                        {
                            subTestResult_4.UpdateTestResult(TestResult.TR_INCOMPLETE);
                            subTestResult_4.UpdateTestDesc("PRx Report packet was not found in cloak Phase");
                            testobj.AddTest(subTestResult_4);
                        }                                
                    }
                    else
                    {
                        subTestResult_3.UpdateTestResult(TestResult.TR_INCOMPLETE);
                        subTestResult_3.UpdateTestDesc("Insufficient Cloak phase sequence found, verify & rerun");
                        testobj.AddTest(subTestResult_3);
                    }
                }
                else
                {
                    // Only reached when no power transfer phase holds Received_Power_OL; no later
                    // step is added in that case.
                    subTestResult_1.UpdateTestDesc("PT phase was not found, verify & rerun");
                    subTestResult_1.UpdateTestResult(TestResult.TR_INCOMPLETE);
                    testobj.AddTest(subTestResult_1, true);
                }

            }
            catch (Exception e)
            {
                // The fixed prefix and exception text go to the debug logger at error level, and
                // the method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeType_Error, "TD_1_8_5_6_MPP_PTX_CPX_CLOAK_ENTER_CLOAK_TX_INIT --> ValidateSubtest()" + e);
            }
            return returnVal;
        }

        #endregion
    }
}
