/*
 * Captures one firmware message log while the tester runs the
 * communication-stability-with-Tx-power-drop phase, then grades it as three sub-results: control
 * stabilises, P1 > 1 W, and P2 ≤ P1 × V2 / V1. ExecuteTestcase triggers the phase, waits for
 * messages and stores them in a QIvalidationhelper. ValidateTest hands the first stored helper to
 * ValidateSubtest. ValidateSubtest walks the message list with a moving start index, so each check
 * begins where the previous match was found, bounded by the captured stop index. V1 and V2 come
 * from DC voltage samples taken before packet times, shifted by a tOffset that
 * VerifyControlStabilizes stores in a field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using PacketModuleLib;

namespace WelvoTra.MPP_Development.MPPTestcases.PowerDeliveryRequirements
{
    public class TD_1_8_1_MPP_PRX_POW_Communication_Stability_with_Tx_Power_drop : iTestCase
    {
        #region Private properties

        /// <summary>
        /// Obtained in the constructor and used for service start and stop, message capture and
        /// every helper check through obj_MPPhelper.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;

        /// <summary>
        /// Holds one helper per capture made by ExecuteTestcase; ValidateTest only reads index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Both assertion fields are copied from the capture parameters in ValidateSubtest and are
        /// read only there.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Decoded tOffset from the PRx packet, divided by 1000 in GetRMSVtgVal. Voltage reads only
        /// happen after VerifyControlStabilizes has set it, so the initial 0 is never used for a
        /// window.
        /// </summary>
        private double tOffsetValue = 0;
        #endregion Private properties
        #region Public Properties
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return this.m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion Public Properties

        public TD_1_8_1_MPP_PRX_POW_Communication_Stability_with_Tx_Power_drop()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static flag on MPP_Helper that every construction sets and nothing here resets, so
            // it stays on for test cases run afterwards.
            MPP_Helper.enableFWAssertion = true;
        }
        /// <summary>
        /// managing events and execute XCE
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {

            // The outcome travels in testCase.TestResultObject, not in this return value.
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);

            #region Subtestcase 1
            // When unselected nothing is captured and the list stays empty, so ValidateTest
            // reports INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The coil is fixed here instead of taken from the test result object, and it is
                // stored with the capture.
                CoilType coil = CoilType.MPP_P5540;

                int TcExeutionWaitTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC;

                // The wait grows with the number of selected test cases: with three selected it is
                // three times the per-test constant.
                TcExeutionWaitTime = TcExeutionWaitTime * MPP_Helper.noOfTestCaseSel;
                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Comm_Stability_with_Tx_Power_Drop, true, 0);

                #region wait for captruvalue
                // Blocks for messages within the scaled wait, passing the current firmware message
                // count as the previous index.
                ObjComm.waitforvalidMsgs(10, TcExeutionWaitTime, iPrevIndex: ObjComm.iFWmsupdateCount);
                #endregion wait for captruvalue

                // Snapshots the updated messages with sub-test index 0 and the fixed coil;
                // ValidateSubtest later walks this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, coil));

            }
            #endregion Subtestcase 1

            // Reached whether or not the test case was selected, so the service is always stopped
            // after being started.
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        /// <summary>
        /// Validation Logic
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool status = false;

            // Only the first helper is graded; helpers added by repeated ExecuteTestcase calls are
            // ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // ValidateSubtest has already merged its sub-results into TestResultObject; this
                // re-applies that merged result through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return status;
        }

        /// <summary>
        /// Validate individual test result object
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="QiPktData"></param>
        /// <returns></returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            // All three sub-results are created before the try block, so the finally block can
            // merge them after early returns or exceptions; any check that is never reached is
            // merged as created.
            QITestResult itest1 = new QITestResult("Verify control stabilises", 1);
            QITestResult itest2 = new QITestResult("Verify P1 > 1W", 2);
            QITestResult itest3 = new QITestResult("Verify P2 ≤ P1 x V2 / V1", 3);
            #region Subtest 1
            try
            {

                // Without capture parameters the test-level result on testObj becomes INCONCLUSIVE
                // and no sub-check runs.
                if (QiPktData != null && QiPktData.tcParams != null)
                {
                    _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                    _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                    // StInd is a search cursor passed by ref, so each helper moves it past its own
                    // match; SpInd is the upper bound for every search.
                    int StInd = 0;
                    int SpInd = QiPktData.tcParams.TestStopInd;


                    bool isassertfound = false;
                    #region  verify 128kHz assertion
                    // The 128 kHz assertion must be found first and the 360 kHz one after it. A
                    // miss returns at once, and the finally block still merges the results.
                    isassertfound = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                    if (!isassertfound)
                        return status;
                    #endregion  verify 128kHz assertion
                    #region  verify 360kHz assertion
                    isassertfound = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz");
                    if (!isassertfound)
                        return status;
                    #endregion  verify 360kHz assertion  

                    // P1 and P2 are only evaluated when stabilisation succeeds; otherwise itest2
                    // and itest3 stay as created.
                    bool A = VerifyControlStabilizes(QiPktData.allmgs, itest1, ref StInd, SpInd);
                    if (A)
                    {

                        #region Verify Voltage change
                        // When found, this assertion's index caps the P1 search, so P1 comes from
                        // before the forced change; when missing, the search runs to SpInd.
                        AssersionMsg ForceRcvChangeAsser = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(QiPktData.allmgs, MsgType.XCEFirmwareAssertionID, StInd, SpInd);
                        bool Ispass = false;
                        int PLAPktSIndx = SpInd;
                        if (ForceRcvChangeAsser != null)
                            PLAPktSIndx = ForceRcvChangeAsser.iMsgInd;
                        double PCERT1Val;
                        QIMsg PLAPkt;

                        (PCERT1Val, PLAPkt) = ObjComm.obj_MPPhelper.GetPRECTTValue(QiPktData.allmgs, ref StInd, PLAPktSIndx, itest2, true, out Ispass);

                        // GetPRECTTValue returns P1 with the packet it came from and moves the
                        // cursor; if it fails, V1, P1 grading and the P2 check are all skipped.
                        if (Ispass)
                        {
                            ValP1Value(itest2, PCERT1Val);

                            // V1 is -1 when no samples exist, which later makes itest3
                            // INCONCLUSIVE instead of computing the ratio.
                            double V1 = GetRMSVtgVal(itest2, PLAPkt, "V1");
                            #region verify the control stabilizes after voltage changes

                            if (ForceRcvChangeAsser != null)
                            {
                                // The cursor is reset to the force assertion's index, so the
                                // voltage-change assertion is searched from there onward.
                                StInd = ForceRcvChangeAsser.iMsgInd;
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Received Force response change assertion at " + StaticHelpers.FormatTime(ForceRcvChangeAsser.dStartTime));
                                StInd = ForceRcvChangeAsser.iMsgInd;

                                #region verify if the P2 between the specified range
                                ValAfterVtgChange(QiPktData, itest3, ref StInd, SpInd, PCERT1Val, V1);

                                #endregion verify if the P2 between the specified range
                            }
                            else
                            {
                                // The missing force assertion is recorded on itest2, and itest3 is
                                // left untouched.
                                itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                itest2.UpdateTestDesc("[INC]:PTx failed to not to repond to XCE packets.Force response change assertion is missing");
                            }
                            #endregion verify the control stabilizes after voltage changes
                        }
                        #endregion Verify Voltage change

                    }



                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testObj.TestResultObject.UpdateTestDesc("Couldn't capture the Ping Detected Assertions for 128kHz and 360kHz");
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged; the finally block still merges whatever the
                // sub-results hold.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                // Merges the three sub-results into the caller's result object on every path out
                // of the try block.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2, itest3 });
            }

            #endregion Subtest 1
            return status;
        }

        private double GetRMSVtgVal(QITestResult itest2, QIMsg PLAPkt, string desc)
        {
            // The window starts at the packet start minus tOffset / 1000 and minus 0.003: packet
            // at 12.500 s with tOffset 5 gives 12.500 − 0.008 = 12.492 s.
            double StTime = PLAPkt.dStartTime - ((tOffsetValue / 1000) + 0.003);
            double V1 = ValidateRMS(StTime, itest2, desc);
            return V1;
        }

        private bool VerifyControlStabilizes(List<iMsg> allmgs, QITestResult itest1, ref int StInd, int SpInd)
        {
            bool Status = false;
            #region verify XCE packet just before voltage change detected XCE packet received
            QIMsg xcepacket;
            QIMsgElement xceele;
            // The steps must succeed in order: PRx packet carrying tOffset, then RX status, then
            // the power transfer phase packet, then stabilisation. Each search starts at the
            // previous match.
            xcepacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.CPI_FROM_PRX, MsgDecodedEnum.tOffset, out xceele, StInd, SpInd);
            if (xcepacket != null)
            {
                // Stored in the field for the later voltage windows in GetRMSVtgVal.
                tOffsetValue = xceele.DecodedVal;
                StInd = xcepacket.iMsgInd;

                #region verify Power Transfer Phase bit in RX status packet
                bool ispass = false;
                // ValidatePacket checks the power transfer phase field against 0 and reports on
                // itest1; on failure nothing more is written here and false is returned.
                QIMsg rxstat = ObjComm.obj_MPPhelper.ValidatePacket(allmgs, MsgType.RX_STATUS, MsgDecodedEnum.RxStatus_PowerTransferPhase, 0, itest1, StInd, SpInd, out ispass);
                if (ispass)
                {
                    StInd = rxstat.iMsgInd;

                    #region verify enter Power Transfer Phase
                    QIMsg PwrPhsPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.PWR_TFR_PHASE, StInd, SpInd);
                    if (PwrPhsPkt != null)
                    {
                        StInd = PwrPhsPkt.iMsgInd;
                        itest1.UpdateTestDesc("System enterted power transfer phase");
                        #region verify XCE-Force PTx to enter Power Transfer Phase

                        int BRng;
                        AssersionMsg VtgAsser;
                        // The helper returns the message index where stabilisation was seen, or
                        // -1, and -1 leaves Status false.
                        BRng = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, allmgs, itest1, out VtgAsser, SpInd);
                        if (BRng != -1)
                        {
                            StInd = BRng;
                            Status = true;
                        }
                        #endregion verify XCE-Force PTx to enter Power Transfer Phase
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest1.UpdateTestDesc("[INC]:System failed to entert power transfer phase. Couldn't capture XCE packet");
                    }
                    #endregion verify enter Power Transfer Phase
                }
                #endregion verify Power Transfer Phase bit in RX status packet
            }
            #endregion verify XCE packet just before voltage change detected XCE packet received
            else
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("[INC]:PRx failed to send configuration packet");
            }
            return Status;
        }
        private void ValAfterVtgChange(QIvalidationhelper QiPktData, QITestResult itest3, ref int StInd, int SpInd, double PCERT1Val, double V1)
        {
            try
            {
                // Searched from the force-response-change assertion's index up to SpInd.
                AssersionMsg VoltageChangeAsser = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(QiPktData.allmgs, MsgType.XCEDriverAssertionID, StInd, SpInd);
                if (VoltageChangeAsser != null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, VoltageChangeAsser);

                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Received voltage change assertion at " + StaticHelpers.FormatTime(VoltageChangeAsser.dStartTime));
                    // Check for PLA
                    //Find the response packet
                    StInd = VoltageChangeAsser.iMsgInd;
                    // The PLA packet is the first F2P packet in the whole list starting more than
                    // 0.2 s after the assertion. With the assertion at 10.00 s, the first F2P
                    // after 10.20 s is taken; StInd and SpInd do not bound this search.
                    QIMsg PLAPkt = (QIMsg)QiPktData.allmgs.Find(x => x.dStartTime > VoltageChangeAsser.dStartTime + 0.2 && x.msgType == MsgType.F2PPacket);
                    if (PLAPkt != null)
                    {
                        double PCERT2Val = 0;
                        var ele = ObjComm.obj_MPPhelper.GetQIdecodedElement(PLAPkt.iMsgElements, MsgDecodedEnum.PowerControl_PTx_IN_REQ_Changed);
                        // If the element is not decoded, P2 stays 0 and the result is
                        // Inconclusive.
                        if (ele != null) PCERT2Val = ele.DecodedVal;
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, PLAPkt, "Received PLA packet" + string.Format(" at {0}. P2:{1}W", StaticHelpers.FormatTime(PLAPkt.dStartTime), PCERT2Val));
                        // V2 is measured before the P2 element is checked, so its samples are
                        // logged even when P2 is missing.
                        double V2 = GetRMSVtgVal(itest3, PLAPkt, "V2");

                        #region verify if the P2 between the specified range
                        // The order of checks decides the outcome: an undecoded P2 wins, then a
                        // missing voltage (-1), and only then is the ratio compared.
                        if (ele == null)
                        {
                            itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                            itest3.UpdateTestDesc("[INC]:P2 value was not decoded from the PLA packet");
                        }
                        else if (V1 == -1 || V2 == -1)
                        {
                            itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                            itest3.UpdateTestDesc("[INC]:Couldn't measure V1 or V2");
                        }
                        else
                            VerifyP2WithinRange(itest3, V1, V2, PCERT1Val, PCERT2Val);

                        #endregion verify if the P2 between the specified range
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest3.UpdateTestDesc("[INC]:PLA packet was not found, please verify setup and rerun");
                    }

                }
                else
                {
                    itest3.UpdateTestDesc("[INC]:PTx failed to change inverter input voltage.Voltage change assertion is missing");
                    itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                }

            }
            catch (Exception ex)
            {
                // An exception is only logged, and itest3 keeps whatever was written before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValAfterVtgChange()" + ex);
            }
        }


        private double ValidateRMS(double startTime, QITestResult itest, string desc = "")
        {
            // Returns -1 when no samples exist or an exception is caught. Callers skip the ratio
            // when either voltage is -1.
            double rmsVal = -1;
            try
            {
                double sampleSize = 0.001;
                // Reads DC voltage samples over 1 ms from startTime. A partial window is logged
                // but still used.
                var (voltageSampleValues, isFullValues) = FWAppObj.FWHost.RTDataManager.GetListOfValForGvnInterval((int)DataType.DcVoltage, startTime, sampleSize);

                if (voltageSampleValues != null && voltageSampleValues.Count > 0)
                {
                    if (!isFullValues)
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Found partial sample data between " + string.Format("{0} and {1}", startTime, startTime + sampleSize));

                    string ss = string.Join(",", voltageSampleValues);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Voltage(" + desc + ") sample values received:" + string.Format("[{0}] between {1} and {2}", ss, startTime, startTime + sampleSize));

                    // The RMS covers every returned sample, including a partial window.
                    rmsVal = ObjComm.obj_MPPhelper.getRMSValue(voltageSampleValues);
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("RMS value:{0}", rmsVal));
                    itest.UpdateTestDesc(string.Format("Measured voltage (rms over >= 1ms) {0} = {1}V at {2}s", desc, rmsVal, startTime));
                }
                else
                {
                    itest.UpdateTestDesc(string.Format("[INC]:Couldn't measure voltage (rms over >= 1ms) at {0}s", startTime));
                    itest.UpdateTestResult(TestResult.INCONCLUSIVE);
                }
            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "-- > GetADCVoltageValue()" + ex);
            }
            return rmsVal;
        }

        private static void ValP1Value(QITestResult itest2, double PCERT1Val)
        {

            string exerstlt = "";
            // P1 below 1 W gives INCONCLUSIVE with an "[INC]:" prefix, not FAIL; exactly 1 W
            // passes. For example, 0.8 W is INCONCLUSIVE.
            if (PCERT1Val < 1)
            {
                itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                exerstlt = "[INC]:";
            }
            else
            {
                itest2.UpdateTestResult(TestResult.PASS);
            }

            itest2.UpdateTestDesc(string.Format("{0}Expected range:P1 > 1W. Measured P1: {1}W", exerstlt, PCERT1Val));
        }

        private void VerifyP2WithinRange(QITestResult itest2, double V1, double V2, double PCERT1Val, double PCERT2Val)
        {
            // The limit scales P1 by the voltage ratio: P1 5 W, V1 10 V and V2 8 V give 4 W. P2 of
            // 4.0 W passes because equality is allowed, and 4.2 W fails.
            double P1_V2_V1 = PCERT1Val * (V2 / V1);
            string msg = "";
            #region P2 between the specified range
            if ((PCERT2Val <= P1_V2_V1))
            {

                itest2.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                msg = "[FAIL]:";
            }

            #endregion

            // The description carries the limit, both powers and both voltages whatever the
            // outcome.
            itest2.UpdateTestDesc(msg + "Expected range:P2 ≤ P1 x V2 / V1 \nMeasured values " + string.Format("\nP2: {0}W", PCERT2Val) + string.Format("\nP1 x V2/V1: {0} \nP1: {1}W \nV1: {2}V V2: {3}V", P1_V2_V1, PCERT1Val, V1, V2));

        }

    }
}
