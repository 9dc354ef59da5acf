/*
 * Runs one connected-load power-transfer test and then grades the messages it captured.
 * ExecuteTestcase configures the tester for a single coil and starts the MPP test case in the
 * power transfer phase. It then prompts the operator to swap the base for that coil, waits for
 * messages and stores them as one validation helper. ValidateTest passes the first stored helper
 * to ValidateSubTest. ValidateSubTest finds the power-transfer phase and then follows a chain of
 * constant-impedance load steps of 100, 250 and 500. At each step it checks that the load was
 * configured, that power stabilised and that the load voltage Ul is in range, and the first
 * missing step ends the chain with a MANUAL entry. ExecuteTestcase must run first, because it is
 * the only place qIvalidationhelpers is filled.
 */
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.PTx_ComBook_Connected_Loads
{
    public class MPP_PTX_PDX_GLP_MPP_001 : TCExecutionAbstract
    {
        #region PreExecution Check

        /// <summary>
        /// Does no preparation before the run.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Checks no precondition, so validation is always allowed to proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        #endregion



        #region ExecuteTest_Methods
        /// <summary>
        /// The flag returned here stays false. The outcome reaches ValidateTest through the helper
        /// added to qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blRetVal = false;

            // Start_Service and Stop_Service bracket the run whether or not the test is selected,
            // so the service is stopped on both paths.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected test adds no helper, so ValidateTest later reports it as MANUAL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Transmitter_4_CUV_Reference_power_Reflect_Mode;
                // The spec version, loss table and coil selection are all set up for the same
                // coilType before the test case is started.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Spec_Version(QIAppMode.PTX_20, false);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SendLossTableDefaultValuesMPP(coilType);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, false);

                (byte major, byte minor) = ObjComm.obj_MPPhelper.GetAPPModeVersion();

                // Pushes the major and minor version read from the MPP helper to the tester, so
                // the tester and the helper agree.
                ObjComm.objTester.ObjTesterAPI.configureMajor_MinorVersion(major, minor);

                ObjComm.startTestCase_MPP(11, coilType, MPP_TestCase_Phase.Power_Transfer_Phase);

                // The operator is asked to remove Base_1 first and then place the coil under test.
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Base_1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place, coilType);

                // The wait limit is written as 20 * 60, which is longer than the 15 * 60 span that
                // ValidateSubTest later requires after the 500 load step.
                ObjComm.waitforvalidMsgs(10, 20 * 60, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Stores a snapshot of the captured messages tagged as BaseLine. ValidateTest
                // reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.BaseLine, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);


            return blRetVal;
        }

        #endregion

        #region validation



        /// <summary>
        /// Grades only the first helper. After ValidateSubTest has added its sub-results, the
        /// result object's own current TestResult is applied back to it. The returned flag is
        /// always false.
        /// </summary>
        public override bool ValidateTest()

        {

            bool blTestResult = false;



            if (qIvalidationhelpers.Count > 0)

            {


                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);



                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);




            }

            else

            {

                // With no captured helper there is nothing to grade, so the whole test is marked
                // MANUAL with a rerun hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.MANUAL);

                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");

            }

            return blTestResult;

        }
        #endregion


        #region validate sub tests
        /// <summary>
        /// All eleven sub-results are created up front, but only those the chain reaches are added
        /// to testobj. A sub-test that is never reached does not appear in the report at all.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool blRetVal = false;

            try
            {

                QITestResult itestPowertransferphase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power transfer phase", 1);

                QITestResult itestLimitSet100toSet1000 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify set load= 100mA", 1);

                QITestResult itestStabilize100 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power stabilize after 100mA", 1);

                QITestResult itestUL100 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Load voltage Ul after 100mA load current", 1);

                QITestResult itestLimitSet250toSet1000 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify set load= 250mA", 1);

                QITestResult itestStabilize250 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power stabilize after 250mA", 1);

                QITestResult itestUL250 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Load voltage Ul after 250mA load current", 1);

                QITestResult itestLimitSet500toSet1000 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify set load= 500mA", 1);

                QITestResult itestStabilize500 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power stabilize after 500mA", 1);

                QITestResult itestpowertransfer15mins = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PT phase after switching highest load current", 1);

                QITestResult itestUl500 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Load voltage Ul", 1);


                // The last PowerTransferControls assertion is tried first as the anchor for
                // locating the power-transfer phase.
                AssersionMsg startPT = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.PowerTransferControls);

                AssersionMsg startnego = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.NegotiationControls);

                QIPhaseControl qIPhase_PT = null;

                if (startPT != null)

                    qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, startPT, Phase_Type.Power_transfer_Phase);

                // If no phase was found from the power-transfer anchor, the lookup is retried from
                // the last NegotiationControls assertion.
                if (qIPhase_PT == null && startnego != null)

                    qIPhase_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, startnego, Phase_Type.Power_transfer_Phase);

                // Without a power-transfer phase, only the phase sub-test is reported, marked
                // MANUAL in the else branch below.
                if (qIPhase_PT != null)

                {

                    //get msg xce stable

                    AssersionMsg Msgxce_ideal = null;

                    // Collects the assertions after the first message of the power-transfer phase.
                    // The same list is reused for every later stabilisation lookup (100, 250,
                    // 500), and the helper picks among them by load value.
                    List<AssersionMsg> lstXceMsgs = new List<AssersionMsg>(QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > qIPhase_PT.qIMsgs.First().iMsgInd));

                    // The initial stabilisation lookup omits the fourth argument, while each
                    // per-step lookup below passes false.
                    Msgxce_ideal = ObjComm.obj_MPPhelper.getXceStableOrXceTimeoutOnLoad(lstXceMsgs, EloadMode.Constant_Impedance, 100);

                    // Only an XPowerTransferPhaseEntered result counts as stable; any other
                    // message type goes to the MANUAL branch.
                    if (Msgxce_ideal != null && Msgxce_ideal.msgType == MsgType.XPowerTransferPhaseEntered)

                    {

                        double testLimit = 0;

                        double dMeasuredVolatage = 0, dMeasuredCurrent = 0, dInMeasured = 0, dStartTime = 0, dDuration = 0;

                        // The window comes from GetMin_Max_PowerTolerance(10, 2), which the report
                        // text describes as 10 ± 2% V. A reading outside that window gives MANUAL
                        // here, not FAIL.
                        testLimit = 10;



                        //verify CE

                        var tempMsg = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < Msgxce_ideal.iMsgInd && x.msgType == MsgType.Control_Error);

                        if (tempMsg != null)

                        {

                            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(tempMsg.dStartTime, out dMeasuredVolatage, out dMeasuredCurrent, out dInMeasured, out dStartTime, out dDuration);

                            ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(testLimit, 2, out double squareMinP, out double squareMaxP);

                            if (dMeasuredVolatage >= squareMinP && dMeasuredVolatage <= squareMaxP)

                                itestPowertransferphase.UpdateTestResult(TestResult.PASS);
                            else

                                itestPowertransferphase.UpdateTestResult(TestResult.MANUAL);

                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itestPowertransferphase, tempMsg.GlobalPktIndex, dStartTime, dStartTime + dDuration, "Measured voltage before applying 100mA load " + StaticHelpers.FormatVolt(dMeasuredVolatage) + ", Limit[10 ± 2%]V");

                        }

                        else

                        {

                            itestPowertransferphase.UpdateTestResult(TestResult.MANUAL);

                            itestPowertransferphase.UpdateTestDesc("CE packets were not found before the power stabilized.");

                        }

                        // The phase sub-test is added in both branches, and the load-step chain
                        // below runs even if initial stabilisation failed.
                        testobj.AddTest(itestPowertransferphase, true);


                    }
                    else
                    {
                        itestPowertransferphase.UpdateTestResult(TestResult.MANUAL);

                        itestPowertransferphase.UpdateTestDesc("Power transfer was not stabilized before Base load ramp to 50mA. Verify setup and rerun");

                        testobj.AddTest(itestPowertransferphase, true);
                    }

                    //verify Irect change to 100mA

                    AssersionMsg Irect_assertion = QiPktData.FWassersionMsgs.Find(x => x.eloadMode == EloadMode.Constant_Impedance && x.EloadValue == 100 && x.iMsgInd > qIPhase_PT.qIMsgs.First().iMsgInd);

                    if (Irect_assertion != null)

                    {

                        itestLimitSet100toSet1000.UpdateTestResult(TestResult.PASS);

                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itestLimitSet100toSet1000, Irect_assertion, "Load current of 100mA was configured. Verify setup and rerun");

                        testobj.AddTest(itestLimitSet100toSet1000, true);

                        //verify stabilization of power at 100mA

                        AssersionMsg Msgxce_ideal_100 = ObjComm.obj_MPPhelper.getXceStableOrXceTimeoutOnLoad(lstXceMsgs, EloadMode.Constant_Impedance, 100, false);

                        if (Msgxce_ideal_100 != null && Msgxce_ideal_100.msgType == MsgType.XPowerTransferPhaseEntered)

                        {

                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itestStabilize100, Msgxce_ideal_100, "Power transfer stabilized after 100mA load ramp");

                            itestStabilize100.UpdateTestResult(TestResult.PASS);

                            testobj.AddTest(itestStabilize100, true);


                            //verify Ul

                            var tempMsg = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < Msgxce_ideal_100.iMsgInd && x.msgType == MsgType.Control_Error);

                            if (tempMsg != null)

                                verifyLoadVolatgeUL(itestUL100, tempMsg);

                            else

                            {

                                itestUL100.UpdateTestDesc("CE packet not found before power stabilization for 100mA load current");

                                itestUL100.UpdateTestResult(TestResult.MANUAL);

                            }

                            testobj.AddTest(itestUL100, true);



                            // verify load current ramp changes 250mA

                            AssersionMsg Irect_assertion_250 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > Irect_assertion.iMsgInd && x.eloadMode == EloadMode.Constant_Impedance && x.EloadValue == 250);


                            if (Irect_assertion_250 != null)

                            {
                                itestLimitSet250toSet1000.UpdateTestResult(TestResult.PASS);

                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itestLimitSet250toSet1000, Irect_assertion_250, "Load current  of 250mA was configured. Verify setup and rerun");

                                testobj.AddTest(itestLimitSet250toSet1000, true);

                                // Stabilisation at 250 is looked up the same way as at 100,
                                // passing false as the fourth argument.
                                AssersionMsg Msgxce_ideal_250 = ObjComm.obj_MPPhelper.getXceStableOrXceTimeoutOnLoad(lstXceMsgs, EloadMode.Constant_Impedance, 250, false);



                                if (Msgxce_ideal_250 != null && Msgxce_ideal_250.msgType == MsgType.XPowerTransferPhaseEntered)

                                {

                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itestStabilize250, Msgxce_ideal_250, "Power transfer stabilized after 250mA load ramp");

                                    itestStabilize250.UpdateTestResult(TestResult.PASS);

                                    testobj.AddTest(itestStabilize250, true);


                                    // Takes the last CE message before the 250 stabilisation, to
                                    // measure Ul at that load.
                                    var tempMsg250 = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < Msgxce_ideal_250.iMsgInd && x.msgType == MsgType.Control_Error);

                                    if (tempMsg250 != null)

                                        verifyLoadVolatgeUL(itestUL250, tempMsg250);

                                    else

                                    {

                                        itestUL250.UpdateTestDesc("CE packet not found before power stabilization for 100mA load current");

                                        itestUL250.UpdateTestResult(TestResult.MANUAL);

                                    }

                                    testobj.AddTest(itestUL250, true);

                                    // verify load current ramp changes 500mA

                                    AssersionMsg Irect_assertion_500 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > Irect_assertion_250.iMsgInd && x.eloadMode == EloadMode.Constant_Impedance && x.EloadValue == 500);

                                    if (Irect_assertion_500 != null)

                                    {

                                        itestLimitSet500toSet1000.UpdateTestResult(TestResult.PASS);

                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itestLimitSet500toSet1000, Irect_assertion_500, "Load current 500mA was configured. Verify setup and rerun");

                                        testobj.AddTest(itestLimitSet500toSet1000, true);

                                        // Stabilisation at 500 is checked before the duration and
                                        // Ul checks, so both of those are skipped if the 500 step
                                        // never stabilises.
                                        AssersionMsg Msgxce_ideal_500 = ObjComm.obj_MPPhelper.getXceStableOrXceTimeoutOnLoad(lstXceMsgs, EloadMode.Constant_Impedance, 500, false);

                                        if (Msgxce_ideal_500 != null && Msgxce_ideal_500.msgType == MsgType.XPowerTransferPhaseEntered)

                                        {



                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itestStabilize500, Msgxce_ideal_500, "Power transfer stabilized after 500mA load ramp");

                                            itestStabilize500.UpdateTestResult(TestResult.PASS);

                                            testobj.AddTest(itestStabilize500, true);

                                            // verify 15 mins



                                            var lastmsg = qIPhase_PT.qIMsgs.Last();

                                            double dTimeDiff = lastmsg.dStopTime - Irect_assertion_500.dStartTime;

                                            if (dTimeDiff < 15 * 60)
                                            {
                                                itestpowertransfer15mins.UpdateTestResult(TestResult.MANUAL);

                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itestpowertransfer15mins, lastmsg.GlobalPktIndex, Irect_assertion_500.dStartTime, lastmsg.dStopTime, "After switching to the highest Load current, power transfer did not continue for 15 minutes.");

                                                testobj.AddTest(itestpowertransfer15mins, true);



                                            }



                                            // verify Ul 
                                            var tempMsg500 = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < Msgxce_ideal_500.iMsgInd && x.msgType == MsgType.Control_Error);

                                            if (tempMsg500 != null)

                                                verifyLoadVolatgeUL(itestUl500, tempMsg500);

                                            else

                                            {

                                                itestUl500.UpdateTestDesc("CE packet not found before power stabilization for 500mA load current");

                                                itestUl500.UpdateTestResult(TestResult.MANUAL);

                                            }

                                            testobj.AddTest(itestUl500, true);



                                        }

                                        else

                                        {
                                            itestStabilize500.UpdateTestResult(TestResult.MANUAL);

                                            itestStabilize500.UpdateTestDesc("Power transfer was not stabilized after load ramping to 500mA. Verify setup and rerun");

                                            testobj.AddTest(itestStabilize500, true);

                                        }

                                    }

                                    else

                                    {

                                        itestLimitSet500toSet1000.UpdateTestResult(TestResult.MANUAL);

                                        itestLimitSet500toSet1000.UpdateTestDesc("Load current 500 mA was not configured. Verify setup and rerun");

                                        testobj.AddTest(itestLimitSet500toSet1000, true);

                                    }


                                }

                                else

                                {

                                    itestStabilize250.UpdateTestResult(TestResult.MANUAL);

                                    itestStabilize250.UpdateTestDesc("Power transfer was not stabilized after load ramping to 250mA. Verify setup and rerun");

                                    testobj.AddTest(itestStabilize250, true);

                                }

                            }

                            else

                            {
                                itestLimitSet250toSet1000.UpdateTestResult(TestResult.MANUAL);

                                itestLimitSet250toSet1000.UpdateTestDesc("Load current of 250 mA was not configured. Verify setup and rerun");

                                testobj.AddTest(itestLimitSet250toSet1000, true);

                            }

                        }

                        else

                        {

                            itestStabilize100.UpdateTestResult(TestResult.MANUAL);

                            itestStabilize100.UpdateTestDesc("Power transfer was not stabilized after the load ramp to 100 mA. Verify setup and rerun");

                            testobj.AddTest(itestStabilize100, true);

                        }

                    }

                    else

                    {

                        itestLimitSet100toSet1000.UpdateTestResult(TestResult.MANUAL);

                        itestLimitSet100toSet1000.UpdateTestDesc("Load current 100 mA was not configured. Verify setup and rerun");

                        testobj.AddTest(itestLimitSet100toSet1000, true);

                    }

                }

                else

                {

                    itestPowertransferphase.UpdateTestResult(TestResult.MANUAL);

                    itestPowertransferphase.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");

                    testobj.AddTest(itestPowertransferphase, true);

                }


            }
            catch (System.Exception ex)
            {
                // Any exception is logged at Info level only. Sub-results added before the throw
                // stay in testobj, and the remaining checks are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return blRetVal;

        }
        /// <summary>
        /// Measures the rectified values at the CE message's start time and keeps only the voltage.
        /// A positive reading is graded PASS inside 9.8 to 10.2 and FAIL outside it, so 10.25
        /// fails. A reading of zero or below gives MANUAL. The caller, not this method, adds itest
        /// to testobj.
        /// </summary>
        private void verifyLoadVolatgeUL(QITestResult itest, QIMsg xceStable)
        {
            double measuredLoadvoltage = 0;

            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xceStable.dStartTime, out measuredLoadvoltage, out _, out _, out double dstarttime, out double dduration);



            if (measuredLoadvoltage > 0)

            {

                itest.UpdateTestResult((measuredLoadvoltage >= 9.8 && measuredLoadvoltage <= 10.2) ? TestResult.PASS : TestResult.FAIL);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, xceStable.GlobalPktIndex, dstarttime, dstarttime + dduration, "Measured load volatge Ul is " + StaticHelpers.FormatVolt(measuredLoadvoltage));

                // Only a positive reading is stored as a Load_Voltage measurement, keyed by the
                // measurement start time written as a string.
                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Load_Voltage, dstarttime.ToString(), measuredLoadvoltage, Measurement_Unit.Volt, Measurement_Unit_Prefix.Actual));

            }

            else

            {

                itest.UpdateTestDesc("Unable to measure load voltage Ul");

                itest.UpdateTestResult(TestResult.MANUAL);

            }



        }


        #endregion

    }
}
