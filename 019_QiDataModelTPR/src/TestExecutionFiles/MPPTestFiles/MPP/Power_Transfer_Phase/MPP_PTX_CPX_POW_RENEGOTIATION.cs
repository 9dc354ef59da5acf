/*
 * Runs and judges a renegotiation test for case 14 on coil OV4. ExecuteTestcase starts the bench
 * service, runs the start, SSP/poll and load steps, and stores one QIvalidationhelper.
 * ValidateTest passes the first helper to ValidateSubTest, or marks Error when none exists.
 * ValidateSubTest locates the power-transfer phase, finds the end of load ramping and the
 * stability assertion after it, and checks the applied load. It then checks that the PTx answers
 * the renegotiate request with ACK, and times the gap from that ACK to the first CEPid packet of
 * the next idle phase. A missing prerequisite adds an Error sub-result and ends the chain, while
 * an exception marks the whole test Error.
 */
using System;
using System.Collections.Generic;
using static AppFrameWork.StaticHelpers;
using System.Linq;
using Newtonsoft.Json.Bson;
using AppFrameWork;
using QiDataResultsModel;

//The execution file for the testcase is written in this file, defines the testcase to be executed. 
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    public class MPP_PTX_CPX_POW_RENEGOTIATION : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bExitFlow = false;
            // The service opens before the selection check and closes after it, so an unselected
            // case still starts and stops the service.
            ObjComm.Start_Service(testCase.TestId, null); //Make a COM request to internal TestBench function.

            // An unselected case adds no helper, and ValidateTest reports Error if the list is
            // empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil = CoilType.OV4;
                ObjComm.startTestCase_MPP(14, coil, MPP_TestCase_Phase.QiPower, true, true, null, 0, 0, false, true);
                ObjComm.Pol_UserInteractions(TestAction.SendSSPandPol, coil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ApplyLoad, coil, true, true, false);
                // The wait must finish before Getupdatedmsgs fills the helper used by validation.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // perform validations
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coil));
            }

            ObjComm.Stop_Service(testCase.TestId);
            // bExitFlow is never changed in this class, so every method returns false.
            return bExitFlow;
        }

        public override bool ValidateTest()
        {
            bool bExitFlow = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first stored helper is validated.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the overall result after ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
            }
            return bExitFlow;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bExitFlow = false;
            // The sub-results are built up front. The power-transfer-phase one is added only when
            // that phase is missing.
            QITestResult resultforPPTxPowerTransferPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", (int)TestResultEnumExt.PPTxPowerTransfer_Phase);
            QITestResult resultforpttxpowcontrolstability = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control stability", (int)TestResultEnumExt.pttxpowcontrolstability);
            QITestResult resultLoadAppliedTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify target load", (int)TestResultEnumExt.pttx_loadapplied);
            QITestResult resultforTRenegoiate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify renegotiation phase", (int)TestResultEnumExt.pttx_trenegoiatetterminate);
            QITestResult Resultfortterminateandtretry = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify sum of trenegotiate and Tterminate", (int)TestResultEnumExt.pttx_trenegoiatetterminate);

            try {
                // Get expected qi phases
                QIPhaseControl qIPhase_360_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Transfer, 0, 0, MsgType.CEPsusxcevId, 0);
                // The transfer phase is found by its CEPsusxcevId messages. Without it, only an
                // Error for that phase is recorded.
                if (qIPhase_360_PT != null) {

                    // end of load ramping -- start of power stability
                    AssersionMsg loadRampEndAssertion = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > qIPhase_360_PT.qIMsgs.First().iMsgInd && x.msgType == MsgType.InvalidPkt && x.iMsgInd < qIPhase_360_PT.qIMsgs.Last().iMsgInd);
                    // The end of load ramping is the last InvalidPkt assertion strictly between
                    // the phase's first and last messages. If the phase has no messages, First()
                    // throws and the catch marks the test Error.
                    if (loadRampEndAssertion != null) {

                        // The first xceV assertion after the ramp end marks the start of stable
                        // power.
                        AssersionMsg xce_ideal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEndAssertion.iMsgInd && x.msgType == MsgType.xceV);

                        // start of power stability - found
                        if (xce_ideal != null) {

                            // Control stability passes as soon as that xceV assertion exists; no
                            // value is measured for it.
                            resultforpttxpowcontrolstability.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultforpttxpowcontrolstability, xce_ideal, string.Format("Power control stabilized at {0}.", StaticHelpers.FormatTime(xce_ideal.dStartTime, Units.SECONDS)));
                            testobj.AddTest(resultforpttxpowcontrolstability, true);

                            // Check measurements
                            QIMsg XCEpkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_360_PT.qIMsgs, xce_ideal);

                            if (XCEpkt != null) {

                                double dAppliedLoad = 0;
                                double dStableTime = 0;
                                double dStableperiod = 0;
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(XCEpkt.dStartTime, out double dVRect, out double dIrect, out dAppliedLoad, out dStableTime, out dStableperiod);
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out double min, out double max);
                                // Only the lower bound is checked, and a load at or below min
                                // gives Error rather than FAIL.
                                resultLoadAppliedTestResult.UpdateTestResult(dAppliedLoad > min ? TestResult.PASS : TestResult.Error);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultLoadAppliedTestResult, XCEpkt.GlobalPktIndex, dStableTime, (dStableTime + dStableperiod), (resultLoadAppliedTestResult.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(dStableTime, Units.SECONDS));

                            }
                            else {
                                resultLoadAppliedTestResult.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                resultLoadAppliedTestResult.UpdateTestResult(TestResult.Error);
                            }
                            // The load result is added either way, and the renegotiation checks
                            // continue regardless of its outcome.
                            testobj.AddTest(resultLoadAppliedTestResult, true);

                            // Only phase messages after the stability assertion are searched. An
                            // empty list means the tester sent nothing afterwards, which gives
                            // Error.
                            List<QIMsg> qImsgs_pkts = qIPhase_360_PT.qIMsgs.FindAll(x => x.iMsgInd > xce_ideal.iMsgInd);

                            // TRenegoiate
                            if (qImsgs_pkts.Count > 0) {

                                // The renegotiate request is picked from the messages after
                                // stability. If none is found, the result is Error.
                                QIMsg qIMsg6 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qImsgs_pkts, MsgType.RenegRqst, MsgDecodedEnum.NegoReqRenegXID, 0, -1);

                                if (qIMsg6 != null) {

                                    QIMsg ResponseForRenegPoket = ObjComm.obj_MPPhelper.GetQImessageResponse(qImsgs_pkts, qIMsg6, MsgDecodedEnum.xidFlag);
                                    // Only an ackId reply passes. A null reply or another type
                                    // gives Error, mapped to the reply when one exists.
                                    if (ResponseForRenegPoket != null && ResponseForRenegPoket.msgType == MsgType.ackId) {

                                        resultforTRenegoiate.UpdateTestResult(TestResult.PASS); //pass
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultforTRenegoiate, ResponseForRenegPoket, "PTx sent ACK for renegotiate packet.");
                                        testobj.AddTest(resultforTRenegoiate, true);

                                        // The idle-phase search starts at the transfer phase's
                                        // index and requires a CEPid message. A null phase records
                                        // Error on the combined timing result.
                                        QIPhaseControl qIPhase_Idle = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Idle, qIPhase_360_PT.index, 0, MsgType.CEPid, 0);
                                        if (qIPhase_Idle != null) {

                                            // The idle phase was chosen for holding a CEPid
                                            // packet, so ceidPkt1 is always found.
                                            QIMsg ceidPkt1 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qIPhase_Idle, MsgType.CEPid, 1);
                                            // duration is in seconds, from the end of the ACK to
                                            // the end of the first CEPid. For example, 11.20 −
                                            // 10.40 = 0.80 passes and 0.95 fails; both bounds, 0.7
                                            // and 0.928, are inclusive.
                                            double duration = ceidPkt1.dStopTime - ResponseForRenegPoket.dStopTime;

                                            Resultfortterminateandtretry.UpdateTestResult(duration >= 0.7 && duration <= 0.928 ? TestResult.PASS : TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Resultfortterminateandtretry, ResponseForRenegPoket.GlobalPktIndex, ResponseForRenegPoket.dStopTime, ceidPkt1.dStopTime,
                                                "Measured detach time after the response for NEGO packet is " + StaticHelpers.FormatTime(duration, Units.MILLI) + ", Limit [(700 ~ 928)ms].");

                                            //append to measurement xml
                                            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.TRENEGODetachTime, ResponseForRenegPoket.dStopTime.ToString(), duration * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));

                                        }
                                        else { Resultfortterminateandtretry.UpdateTestResult(TestResult.Error); Resultfortterminateandtretry.UpdateTestDesc("PTx did not remove the signal, verify setup and rerun."); }
                                        // The combined timing result is added whether or not the
                                        // idle phase was found.
                                        testobj.AddTest(Resultfortterminateandtretry, true);

                                    }
                                    else {
                                        resultforTRenegoiate.UpdateTestResult(TestResult.Error);
                                        if (ResponseForRenegPoket == null) resultforTRenegoiate.UpdateTestDesc("PTx did not respond to renegotiate packet, verify setup and rerun.");
                                        else ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(resultforTRenegoiate, ResponseForRenegPoket, "PTx did not respond to renegotiate packet with ACK.");
                                        testobj.AddTest(resultforTRenegoiate, true);

                                    }


                                }
                                else {
                                    resultforTRenegoiate.UpdateTestResult(TestResult.Error);
                                    resultforTRenegoiate.UpdateTestDesc("Renegotiate packet was not found, verify setup and rerun.");
                                    testobj.AddTest(resultforTRenegoiate, true);
                                }

                            }
                            else {
                                resultforTRenegoiate.UpdateTestResult(TestResult.Error);
                                resultforTRenegoiate.UpdateTestDesc("Tester did not send renegotiate packet, verify setup and rerun.");
                                testobj.AddTest(resultforTRenegoiate, true);

                            }


                        }
                        else {
                            resultforpttxpowcontrolstability.UpdateTestResult(TestResult.Error);
                            resultforpttxpowcontrolstability.UpdateTestDesc("Power control did not stabilize, verify setup and rerun.");
                            testobj.AddTest(resultforpttxpowcontrolstability, true);
                        }

                    }
                    else {
                        resultforpttxpowcontrolstability.UpdateTestResult(TestResult.Error);
                        resultforpttxpowcontrolstability.UpdateTestDesc("Target load was not applied, verify setup and rerun.");
                        testobj.AddTest(resultforpttxpowcontrolstability, true);

                    }

                }
                else {
                    resultforPPTxPowerTransferPhase.UpdateTestResult(TestResult.Error);
                    resultforPPTxPowerTransferPhase.UpdateTestDesc("PTx did not enter power transfer phase at 360kHz operating frequency, verify setup and rerun.");
                    testobj.AddTest(resultforPPTxPowerTransferPhase, true);
                }
            }
            catch (Exception ex) {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
                // Any exception sets the whole test to Error, overriding the sub-results already
                // added.
                testobj.UpdateTestResult(TestResult.Error);
                testobj.UpdateTestDesc("Validation could not be completed, verify setup and rerun.");
            }

            return bExitFlow;
        }

    }
}
