/*
 * Runs a power-transfer capture on a small coil and grades whether the PTx removes power after a
 * single PLA within a timeout window. ExecuteTestcase stores one QIvalidationhelper, and
 * ValidateTest passes the first one to ValidateSubTest. ValidateSubTest first finds the
 * power-transfer phase, a LoadRamp assertion, an XCEIdeal assertion and the XCE packet before it,
 * and grades the reached load. It then counts Application packets after the XCEIdeal assertion.
 * Exactly one means an MPP_FOD phase with PLA_timeout should follow and its timing is graded; more
 * than one means a second PLA was sent and the check fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using PelvoTec;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    /// <summary>
    /// PTX_CPX_010805_TC03
    /// </summary>
    public class MPP_PTX_CPX_POW_PLA_TIMEOUT : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            //No Pre-Execution testing
            return;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Stop_Service always runs. A helper is stored only for a selected case, so an unselected
        /// case ends INCONCLUSIVE in ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            System.Boolean b_exTestResult = false;

            this.ObjComm.Start_Service(this.testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType CoilModel = CoilType.Small;
                // Setup for the power transfer phase with the small coil is issued before the
                // video and phone-placement prompts.
                ObjComm.startTestCase_MPP(7, CoilModel, MPP_TestCase_Phase.Power_Transfer_Phase, true, true);
                //Play the Video
                ObjComm.Pol_UserInteractions(TestAction.PlayVideo, CoilType.None);
                //Place the Phone
                ObjComm.Pol_UserInteractions(TestAction.PlacePhone, CoilModel);
                // This wait must finish before Getupdatedmsgs packs the captured messages into the
                // helper for the coil used.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.normalop, CoilModel));
            }
            ObjComm.Stop_Service(this.testCase.TestId);
            return b_exTestResult;
        }

        /// <summary>
        /// With no stored helper the case is marked INCONCLUSIVE; otherwise only index 0 is
        /// validated.
        /// </summary>
        public override bool ValidateTest()
        {
            bool b_testCaseResult = false;

            //Validate the test case, update for each coil model.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //To find overall testcase verdict
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return b_testCaseResult;
        }

        /// <summary>
        /// Each broken link in the lookup chain adds one INCONCLUSIVE sub-result and stops. The
        /// returned flag is never set to true.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool b_testCaseResult = false;
            QITestResult MPPPtx_Phase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", 1);
            QITestResult MPPPtx_loadramp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify target load", 2);
            QITestResult MPPPtx_Pla = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify that PTx removes the power signal", 3);
            QITestResult MPPPtx_TimeOut = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ttimeout", 4);
            // Exceptions are caught and dropped without logging, so validation ends with whatever
            // sub-results were already added.
            try
            {
                QIPhaseControl qIPhase_360_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (qIPhase_360_PT != null)
                {
                    // The strictly greater index keeps the LoadRamp assertion after the phase's
                    // first message.
                    AssersionMsg loadRampEndAssertion = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qIPhase_360_PT.qIMsgs.First().iMsgInd && x.msgType == MsgType.LoadRamp);
                    if (loadRampEndAssertion != null)
                    {
                        AssersionMsg xceIdeal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEndAssertion.iMsgInd && x.msgType == MsgType.XCEIdeal);
                        if (xceIdeal != null)
                        {
                            QIMsg xce = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_360_PT.qIMsgs, xceIdeal);
                            if (xce != null)
                            {
                                double VRect, IRect, Power = 0, Starttime = 0, StableTimeDuration;

                                // Only Power, Starttime and StableTimeDuration are used; the last
                                // two bound the mapped window.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce.dStartTime, out VRect, out IRect, out Power, out Starttime, out StableTimeDuration, "");
                                double FromTestTolerance, ToTestTolerance;
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out FromTestTolerance, out ToTestTolerance);
                                // Only the lower bound from (5, 5) is compared, and strictly.
                                // Equal or lower power gives INCONCLUSIVE, never FAIL.
                                MPPPtx_loadramp.UpdateTestResult(Power > FromTestTolerance? TestResult.PASS : TestResult.INCONCLUSIVE);
                                
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPPPtx_loadramp, xce.GlobalPktIndex, Starttime, Starttime + StableTimeDuration,(MPPPtx_loadramp.TestResult == TestResult.PASS ? "Target load is reached":"Target load is not reached") + " at " + StaticHelpers.FormatTime(Starttime, Units.SECONDS));
                                testobj.AddTest(MPPPtx_loadramp,true);
                                // Anchored on the XCEIdeal assertion's index rather than the XCE
                                // packet's. Every Application packet after that point counts as a
                                // PLA.
                                List<QIMsg> AppD = qIPhase_360_PT.qIMsgs.FindAll(x => x.iMsgInd > xceIdeal.iMsgInd && x.msgType == MsgType.Application);
                                if (AppD.Count > 0)
                                {
                                    double time = 0;
                                    if (AppD.Count == 1) // cpx startest from databit , if thats the case, we wont see PLA_timeout expired msg and the search below would sreach into another phase
                                    {
                                        // Looks for an MPP_FOD phase after the power-transfer
                                        // phase's index, passing PLA_timeout as the message type.
                                        // Finding that phase counts as the power signal being
                                        // removed.
                                        QIPhaseControl MPP_FODphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_FOD, qIPhase_360_PT.index, 0, MsgType.PLA_timeout);
                                        if (MPP_FODphase != null)
                                        {
                                            MPPPtx_Pla.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPPPtx_Pla, MPP_FODphase.qIMsgs.First(), "");
                                            testobj.AddTest(MPPPtx_Pla,true);
                                            //Calculate timeout
                                            QIMsg qIType1FODDetected = MPP_FODphase.qIMsgs.Find(x => x.msgType == MsgType.PLA_timeout);
                                            // Measured from the PLA's header start to the
                                            // PLA_timeout stop. For example, 4.00 s and 12.05 s
                                            // give 8.05 s, which passes and is reported as 8050
                                            // ms; 8.41 s would fail.
                                            time = qIType1FODDetected.dStopTime - AppD[0].dStartheaderTime;
                                            // Both bounds are inclusive and in seconds, matching
                                            // the 7600 to 8400 ms limit in the description.
                                            MPPPtx_TimeOut.UpdateTestResult(time >= 7.6 && time <= 8.4 ? TestResult.PASS : TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPPPtx_TimeOut, AppD[0].GlobalPktIndex, AppD[0].dStartheaderTime, qIType1FODDetected.dStopTime, $"Measured pla_timeout is {StaticHelpers.FormatTime(time * 1000, Units.MILLI)}, Limit [7600 ≤ tpla_timeout ≤ 8400]ms");
                                            testobj.AddTest(MPPPtx_TimeOut,true);
                                            // Stored in milliseconds, keyed by the PLA header
                                            // start time.
                                            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Measured_PLA_timeout, AppD[0].dStartheaderTime.ToString(), (time * 1000), Measurement_Unit.ms, Measurement_Unit_Prefix.milli));
                                        }
                                        else
                                        {
                                            MPPPtx_Pla.UpdateTestDesc("PTx did not remove power signal, verify setup and rerun.");
                                            MPPPtx_Pla.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            testobj.AddTest(MPPPtx_Pla,true);
                                        }
                                    }
                                    else if (AppD.Count > 1) // normal operation delivering pla 1st time after target load
                                    {
                                        // Any second PLA gives FAIL regardless of spacing; the gap
                                        // between the first two start times is only reported, in
                                        // seconds. For example, starts at 3.0 s and 11.0 s give 8
                                        // s and still FAIL.
                                        time = AppD[1].dStartTime - AppD[0].dStartTime;
                                        MPPPtx_Pla.UpdateTestDesc("PTx failed to remove Power Signal within Ttimeout");
                                        MPPPtx_Pla.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPPPtx_Pla, AppD[0].GlobalPktIndex, AppD[0].dStartTime, AppD[1].dStartTime, $"Measured timing between PLA packets is {StaticHelpers.FormatTime(time, Units.SECONDS)},Limit [7600ms ≤ tpla_timeout ≤ 8400ms]");
                                        testobj.AddTest(MPPPtx_Pla,true);
                                    }
                                }
                                else
                                {
                                    // Reached when no Application packet follows the XCEIdeal
                                    // assertion within the phase.
                                    MPPPtx_Pla.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    MPPPtx_Pla.UpdateTestDesc("PTx did not withstand target load before sending PLA packet, verify setup and rerun.");
                                    testobj.AddTest(MPPPtx_Pla,true);
                                }
                            }
                            else
                            {
                                // Without an XCE packet before the XCEIdeal assertion, no power
                                // reading can be taken, so the load check cannot be graded.
                                MPPPtx_loadramp.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                MPPPtx_loadramp.UpdateTestResult(TestResult.INCONCLUSIVE);
                                testobj.AddTest(MPPPtx_loadramp,true);
                            }
                        }
                        else
                        {
                            MPPPtx_loadramp.UpdateTestDesc("Power transfer did not stabilize, verify setup and rerun.");
                            MPPPtx_loadramp.UpdateTestResult(TestResult.INCONCLUSIVE);
                            testobj.AddTest(MPPPtx_loadramp,true);
                        }
                    }
                    else
                    {
                        MPPPtx_loadramp.UpdateTestDesc("Load ramp was not complete, Verify setup and rerun");
                        MPPPtx_loadramp.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testobj.AddTest(MPPPtx_loadramp,true);
                    }
                }
                else
                {
                    MPPPtx_Phase.UpdateTestResult(TestResult.INCONCLUSIVE);
                    MPPPtx_Phase.UpdateTestDesc("PTx did not enter power transfer phase at 360kHz operating frequency, verify setup and rerun.");
                    testobj.AddTest(MPPPtx_Phase,true);
                }
            }
            catch (Exception) { }
            return b_testCaseResult;
        }
    }
}
