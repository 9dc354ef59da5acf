/*
 * Runs an ASK modulation check on captured tester traffic in two stages. ExecuteTestcase captures
 * messages while the sub test runs and stores them as one validation helper, and ValidateTest then
 * checks the first stored helper. ValidateSubtest checks two frequency assertions and waits for
 * XCE to stabilise. It then gathers the control-error NAK packets in the five seconds that follow
 * and runs eye and constellation measurements on each one through ValidateQiPkt. The fields Npass,
 * selectedRef and selectedPkt are shared across that per-packet loop, and the Npass total decides
 * itest1 against max(floor(N × 95%), 1).
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;

using PelvoTec;
using AppFrameWork;
using QiDataResultsModel;
using DorvoNor;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements
{
    /// <summary>
    /// Implementing TD_1_9_8 : MPP_PRX_PHY_ASK_MOD_REAL V1.24_18-Oct-24 - PC Tool Version: v3.1.0
    /// </summary>
    internal class TD_1_9_8_MPP_PRX_PHY_ASK_MOD_REAL : iTestCase
    {
      
        #region Public Properties

        /// <summary>
        /// testCase must be assigned before ExecuteTestcase or ValidateTest runs, because both
        /// dereference it with no null check.
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #endregion

        #region Private Members

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// These assertion fields are copied from the captured parameters at the start of
        /// ValidateSubtest and are only read there.
        /// </summary>
        private AssersionMsg _360kHzAssertion = null;
        private AssersionMsg _128kHzAssertion = null;
        /// <summary>
        /// Because this field is static, every instance shares it. It holds the current packet as
        /// "msgType, startTime", and ResetItest and ValidateQiPkt split or print it.
        /// </summary>
        private static string selectedPkt = string.Empty;
        /// <summary>
        /// Npass accumulates over every packet of a run, since each packet passes it by reference
        /// to the constellation angle check.
        /// </summary>
        int Npass = 0;
        /// <summary>
        /// selectedRef is a field passed by reference, so the reference chosen for one packet is
        /// the starting value for the next.
        /// </summary>
        MeasurementChannels selectedRef = MeasurementChannels.NA;
        private QITestResult itest1 = new QITestResult("TD_1_9_8 : Validate Npass", 1);
        private QITestResult itest2 = new QITestResult("TD_1_9_8 : Verify Control stabilises", 2);
        /// <summary>
        /// itest3 to itest5 are rebuilt for each packet by ResetItest and rolled into that packet's
        /// additional test.
        /// </summary>
        private QITestResult itest3 = null;
        private QITestResult itest4 = null;
        private QITestResult itest5 = null;
        #endregion

        #region iTestcases Interface Methods

        /// <summary>
        /// The constructor sets flags on the static MPP_Helper, so they stay set for any later code
        /// that reads MPP_Helper.
        /// </summary>
        public TD_1_9_8_MPP_PRX_PHY_ASK_MOD_REAL()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;
            MPP_Helper.enableFWAssertion = true;

        }
        public bool ExecuteTestcase()
        {
            // retResult is never changed, so this method returns false. The outcome lives in
            // qIvalidationhelpers instead.
            bool retResult = false;

            // Start Signal Capture
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // Extended time to wait for XCE to stabilize
            JSONSerializer.SerializeInBin(FWAppObj.FWHost.RTDataManager.m_MemBank_MPP, FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");
            int startInd = 0;
            // The wait scales with how many test cases are selected. For example, a per-test wait
            // of W seconds with 3 tests selected gives a timeout of 3W.
            int timeOut = (Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel);

            //// Start the Test Case / Phase / Sub test
            ObjComm.startTestCase_MPP(8, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.SubTestMain, true, startInd);
            ObjComm.waitforvalidMsgs(10, timeOut, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            // The helper wraps the messages gathered so far, and ValidateTest validates only index
            // 0.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DEFAULT_SUBTEST_NAME, testCase.TestResultObject.TestCoilType));

            // Stop Signal Capture
            ObjComm.Stop_Service(testCase.TestId);

            return retResult;

        }
        public bool ValidateTest()
        {
            bool retValue = false;
            // An empty list means no helper was stored, so the test is marked incomplete instead
            // of validated.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // This writes back whatever result ValidateSubtest left on the test result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.WARNING_TEST_INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retValue;
        }
        #region Validate SubTest methods

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            try
            {
                // If the parameters are null, nothing is checked, but the finally block still
                // folds itest1 into testobj.
                if (QiPktData != null && QiPktData.tcParams != null)
                {
                    _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                    _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                    int stInd = 0;
                    // chirpEnd is the stop index that bounds the XCE stability search.
                    int chirpEnd = QiPktData.tcParams.TestStopInd;
                    bool isValid = false;
                    // The 128 kHz and 360 kHz assertions are checked in that order with the same
                    // stInd by reference. The first failure returns false, but the finally block
                    // still runs.
                    isValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref stInd, "128kHz");
                    if (!isValid) { return retValue; }
                    isValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref stInd, "360kHz");
                    if (!isValid) { return retValue; }
                    // wait for xce to stabilize 
                    stInd = ObjComm.obj_MPPhelper.ValXCEStableOrTimeout(QiPktData, itest2, stInd, chirpEnd);
                    testobj.AddTest(itest2, false);
                    List<QIMsg> reqPktslist = new List<QIMsg>();
                    // AddReqPktsToList fills reqPktslist and returns stInd unchanged.
                    stInd = AddReqPktsToList(QiPktData, stInd, chirpEnd, reqPktslist);
                    // loop throught the Ctrl Error Packets
                    if (reqPktslist.Count > 0)
                    {
                        for (int i = 0; i < reqPktslist.Count; i++)
                        {
                            // Splitting this string on the comma gives the type first and then the
                            // time with a leading space, which is the form the test names use.
                            selectedPkt = $"{reqPktslist[i].msgType}, {reqPktslist[i].dStartTime}";
                            var keyvalues = selectedPkt.Split(',');
                            // Fresh itest3 to itest5 objects for each packet keep the results of
                            // one packet from leaking into the next.
                            ResetItest();
                            QITestResult adtinalTest = new QITestResult($"{keyvalues[0]} packet at {keyvalues[1]}s");
                            ValidateQiPkt(adtinalTest, reqPktslist[i]);
                            testobj.AddTest(adtinalTest, true);
                        }
                        int n = reqPktslist.Count;
                        // For example, n = 10 gives floor(9.5) = 9, so 9 passes are needed. With n
                        // = 1, floor(0.95) = 0 is raised to 1.
                        double nmin = Math.Max(Math.Floor(n * 0.95), 1);
                        if (Npass >= nmin) 
                        { 
                            itest1.UpdateTestResult(TestResult.PASS); 
                        } 
                        else 
                            itest1.UpdateTestResult(TestResult.FAIL);
                        
                        itest1.UpdateTestDesc($"Npass = {Npass}, limit[>= max(floor(Ntotal * 95%), 1)] " + 
                            $"\nNtotal = {n}");
                    }
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId} --> {MethodBase.GetCurrentMethod().Name}{ex}");
            }
            finally
            {
                // The finally block rolls itest1 into testobj even after an early return or an
                // exception.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1 });
            }
            return retValue;
        }
        private int AddReqPktsToList(QIvalidationhelper QiPktData, int StInd, int SpInd, List<QIMsg> reqPktslist)
        {
            try
            {
                // If no message has index StInd, FindIndex returns -1 and indexing allmgs[-1]
                // throws. The catch logs it and leaves reqPktslist empty.
                var startInd = QiPktData.allmgs.FindIndex(x => x.iMsgInd == StInd);
                // The window runs from just after the stable message's start time to 5 s after it.
                // For example, a stable point at 12.0 s keeps packets with start times greater
                // than 12.0 and up to 17.0.
                reqPktslist.AddRange(QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.NAK_CONTROL_ERROR && x.dStartTime > QiPktData.allmgs[startInd].dStartTime &&
                     x.dStartTime <= (QiPktData.allmgs[startInd].dStartTime + 5)));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId} --> {MethodBase.GetCurrentMethod().Name}{ex}");
            }
            return StInd;
        }

        private void ResetItest()
        {
            try
            {
                // The packet type and time from selectedPkt are used to name itest3.
                var keyvalues = selectedPkt.Split(',');

                itest3 = new QITestResult($"TD_1_9_8 : Validate {keyvalues[0]} packet at {keyvalues[1]}s", 3);
                itest4 = new QITestResult("TD_1_9_8 : Verify selected reference", 4);
                itest5 = new QITestResult("TD_1_9_8 : Validate Constellation Plot", 5);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId} --> {MethodBase.GetCurrentMethod().Name}{ex}");
            }
        }

        private void ValidateQiPkt(QITestResult adtinalTest, QIMsg askPkt)
        {
            try
            {
                // itest3 passes as soon as the packet is present, because the packet was already
                // found in the window.
                itest3.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, askPkt, $"{selectedPkt} found at {StaticHelpers.FormatTime(askPkt.dStartTime)}");
                var iqSignalPhase = ObjComm.obj_MPPhelper.EyeMeasurements(MeasurementChannels.I, askPkt, true, out bool IqSignalResI, itest4);
                var iqSignalQuadrat = ObjComm.obj_MPPhelper.EyeMeasurements(MeasurementChannels.Q, askPkt, false, out bool IqSignalResQ, itest4);
                // Both channel measurements must succeed before a reference can be chosen.
                if (IqSignalResI & IqSignalResQ)
                {
                    // UpdateSelectedRef may leave selectedRef at NA, and in that case the
                    // constellation step is skipped.
                    if (ObjComm.obj_MPPhelper.UpdateSelectedRef(iqSignalPhase, iqSignalQuadrat, itest4, ref selectedRef) && selectedRef != MeasurementChannels.NA)
                    {
                        itest4.UpdateTestResult(TestResult.PASS);
                        itest4.UpdateTestDesc($"Selected Reference: {selectedRef}");
                        // The constellation step is given the eye result of whichever channel was
                        // selected as the reference.
                        var ConstellationRes = ObjComm.obj_MPPhelper.ConstellationMeasurements(askPkt, false, out bool IsMeasurementSucess, itest5,
                            selectedRef == MeasurementChannels.I ? iqSignalPhase : iqSignalQuadrat);
                        if (IsMeasurementSucess && ConstellationRes != null)
                        {
                            // Npass is passed by reference here, so this call is where a packet
                            // can add to the pass count that itest1 is judged on.
                            ObjComm.obj_MPPhelper.PhyConstellationAngleMeasure(itest5, ConstellationRes, ref Npass);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId} --> {MethodBase.GetCurrentMethod().Name}{ex}");
            }
            finally
            {
                //update the test here
                ObjComm.obj_MPPhelper.UpdateMainTestRes(adtinalTest, new List<QITestResult> { itest3, itest4, itest5 });
            }
        }

        #endregion

        #endregion
    }
}
