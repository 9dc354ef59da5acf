/*
 * Runs MPP sub-test 3 and grades two sub-results from the captured log: control stabilises, and
 * the later reading Prect2 stays at or below 1.1 times the earlier Prect1. ExecuteTestcase
 * captures the messages into one helper, ValidateTest passes it to ValidateSubTest, and
 * ValidateSubTest walks the log forward with StInd bounded by the capture's stop index. The
 * Voltage_Change assertion splits the log: Prect1 is read before it, and control must stabilise
 * again after it before Prect2 is read. Both sub-results are merged into the parent result in a
 * finally block, so early returns and caught exceptions still report them.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Power_Delivery_Requirements
{
    public class MPP_PRX_POW_MAX_POWER_CONTROL : TCExecutionAbstract
    {
        public MPP_PRX_POW_MAX_POWER_CONTROL()
        {
            // The constructor gets the tester communication object and starts with an empty helper
            // list, which ExecuteTestcase fills and ValidateTest reads.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Both assertion fields are copied from tcParams on each validation and checked in order
        /// before any other step.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;

        public override void PreExecutionCheck()
        {

        }

        public override bool ExecuteTestcase()
        {
            bool retnResult = false;
            ObjComm.Start_Service(testCase.TestId, null);
            // The wait is computed before the selection check: it is the per-case constant times
            // the number of selected cases.
            int waitTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType testCoil = CoilType.MPP_Coil;
                // This starts sub-test 3 of the same phase in which the Tx power drop test starts
                // sub-test 1.
                ObjComm.startTestCase_MPP(3, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.FullPropagation, true);
                ObjComm.waitforvalidMsgs(10, waitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // All captured messages go into one helper, and only the first list entry is
                // validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QIPingResponse, testCoil));
            }

            ObjComm.Stop_Service(testCase.TestId, null);
            return retnResult;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool retnRes = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // This writes the result object's own TestResult back after ValidateSubTest has
                // updated it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retnRes;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Ret = false;
            // Both sub-results are created before the try, so the finally block can merge them on
            // every exit.
            var itest1 = new QITestResult("Verify control stabilises", 1);
            var itest2 = new QITestResult("Verify Prect2 <= (Prect1 * 1.1)", 2);

            try
            {
                int StInd = 0;
                // This reads tcParams before the null check below; a null helper or null
                // tcParams leaves 0 and reaches the INC branch below.
                int SpInd = QiPktData?.tcParams?.TestStopInd ?? 0;
                if (QiPktData != null && QiPktData.tcParams != null)
                {
                    _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                    _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                    bool result = false;

                    // The 128 kHz assertion is checked first, then the 360 kHz one, and each check
                    // can advance StInd. A failure returns at once with itest2 untouched.
                    result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                    if (!result)
                        return Ret;
                    result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz");
                    if (!result)
                        return Ret;


                    // Unlike the Tx power drop test, stabilisation here starts at the RxConfig
                    // packet and reads no time offset.
                    bool bSt = ValCntrlStabilized(QiPktData.allmgs, itest1, ref StInd, SpInd);

                    if (bSt)
                    {
                        var ForceResSt = SpInd;
                        // The Voltage_Change index becomes the upper bound of the Prect1 search.
                        // Without the assertion, that search runs to SpInd and itest2 is marked
                        // incomplete afterwards.
                        AssersionMsg _voltageChangeAssertion = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(QiPktData.allmgs, MsgType.Voltage_Change, StInd, SpInd);
                        if (_voltageChangeAssertion != null)
                        {
                            ForceResSt = _voltageChangeAssertion.iMsgInd;
                        }
                        bool VoltageSt = false;
                        // Prect1 is read between StInd and the voltage change, and VoltageSt gates
                        // every step after it.
                        var res1 = ObjComm.obj_MPPhelper.GetPRECTTValue(QiPktData.allmgs, ref StInd, ForceResSt, itest2, false, out VoltageSt, "Prect1");
                        double PCERT1Val = res1.Item1;
                        QIMsg PCER1Pkt = res1.Item2;

                        if (VoltageSt)
                        {
                            testCase.m_MeasurementObj.Add(
                    ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PrectP1Val,
                    PCER1Pkt.dStartTime, PCERT1Val,
                    Measurement_Unit.U_Mil, Measurement_Unit_Prefix.P_Milli));

                            if (_voltageChangeAssertion != null)
                            {                                
                                // Stabilisation after the change is checked starting from the
                                // assertion's index.
                                StInd = _voltageChangeAssertion.iMsgInd;
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, "Received voltage change assertion at " + StaticHelpers.FormatTime(_voltageChangeAssertion.dStartTime));
                                
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, _voltageChangeAssertion, "");

                                // Only a positive return counts as stabilised here, so both -1 and
                                // 0 end the check. The stop index is not passed to this call.
                                var res2 = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, QiPktData.allmgs, itest2, out AssersionMsg assertMsg1);
                                if (res2 > 0)
                                {
                                    StInd = res2;
                                    // Prect2 is searched from the stabilised index up to SpInd,
                                    // and its measurement is stored before VoltageSt is checked.
                                    var res3 = ObjComm.obj_MPPhelper.GetPRECTTValue(QiPktData.allmgs, ref StInd, SpInd, itest2, false, out VoltageSt, "Prect2");
                                    double PCERT2Val = res3.Item1;
                                    QIMsg PCER2Pkt = res3.Item2;

                                    testCase.m_MeasurementObj.Add(
                             ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PrectP2Val,
                             PCER2Pkt.dStartTime, PCERT2Val,
                             Measurement_Unit.U_Mil, Measurement_Unit_Prefix.P_Milli));

                                    // If the second read reports failure, no range check runs.
                                    if (VoltageSt)
                                    {
                                        VerifyPrect2ValRange(itest2, PCERT1Val, PCERT2Val);
                                    }
                                }
                            }
                            else
                            {
                                itest2.UpdateTestDesc("[INC]:Couldn't capture force response change assertion");
                                itest2.UpdateTestResult(TestResult.INCOMPLETE);
                            }
                        }
                    }
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("[INC]:Couldn't capture the Ping Detected Assertions for 128kHz and 360kHz");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Both, (testCase.TestId + " --> ValidateTest()" + ex));
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2 });
            }
            return Ret;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

        private void VerifyPrect2ValRange(QITestResult itest1, double pCERT1Val, double pCERT2Val)
        {
            // For example, Prect1 = 10 W gives a limit of 11 W: Prect2 = 11 passes because
            // equality is allowed, and 11.2 fails.
            double calVal = pCERT1Val * 1.1;
            string resPrefix = "";
            if (pCERT2Val <= calVal)
            {
                itest1.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                resPrefix = "[FAIL]:";
            }

            itest1.UpdateTestDesc(resPrefix + "Expected range:Prect2 <= (Prect1 * 1.1) " + string.Format("\nMeasured Values \nPrect2:{0}W", pCERT2Val) +
                string.Format("\nPrect1 * 1.1:{0}W \nPrect1:{1}W", calVal, pCERT1Val));
        }

        private bool ValCntrlStabilized(List<iMsg> allmgs, QiDataResultsModel.QITestResult itest1, ref int StInd, int SpInd)
        {
            bool ret = false;
            // An RxConfig packet, with its PLA interval field checked against 0, is searched
            // first. If it fails, nothing is written here and false is returned.
            var RxConfigPkt = ObjComm.obj_MPPhelper.ValidatePacket(allmgs, MsgType.RxConfig, MsgDecodedEnum.PLAIntervalRT, 0, itest1, StInd, SpInd, out bool RxConfigSt);
            if (RxConfigSt)
            {
                StInd = RxConfigPkt.iMsgInd;
                // The first XCE packet after the RxConfig is taken as entry to power transfer;
                // without it, itest1 is marked incomplete.
                var XCEPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.PowerControlRuntimeDataReportRPP2, StInd, SpInd);
                if (XCEPkt != null)
                {
                    StInd = XCEPkt.iMsgInd;
                    itest1.UpdateTestDesc("System enterted power transfer phase");

                    // The helper returns the stabilised index or -1. Only a real index advances
                    // StInd and makes the method return true.
                    int res1 = ObjComm.obj_MPPhelper.VerifyControlStatbilizes(StInd, allmgs, itest1, out AssersionMsg assertMsg, SpInd);
                    if (res1 != -1)
                    {
                        StInd = res1;
                        ret = true;
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                    itest1.UpdateTestDesc("[INC]:System failed to entert power transfer phase. Couldn't capture XCE packet");
                }
            }
            return ret;
        }
    }
}
