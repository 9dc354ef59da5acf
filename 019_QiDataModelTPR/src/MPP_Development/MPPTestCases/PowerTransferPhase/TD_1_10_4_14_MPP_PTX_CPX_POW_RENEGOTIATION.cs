/*
 * Runs one test case against a base station under test on the CPX coil and then grades the
 * capture. ExecuteTestcase must run before ValidateTest, because it is what adds the captured
 * messages to qIvalidationhelpers. ValidateSubtest then walks a chain of dependent checks. It
 * finds the 360 kHz power transfer phase, then the load event, then the point where power control
 * settles. Next it finds the renegotiate request and its ACK, and finally the 330 kHz ping in the
 * following phase, which times the detach. Each check that is reached adds one sub-result to the
 * result object it is given. A missing link records FAIL_CANNOT_EVALUATE and stops the chain
 * there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using PelvoTec;
using TelroTraTPR;
using LordeLix;
using PacketModuleLib;
using QiDataResultsModel;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_10_4_14_MPP_PTX_CPX_POW_RENEGOTIATION : iTestCase
    {
        #region private members
        /// <summary>
        /// Shared by execution and validation. Validation reaches its packet and phase helpers
        /// through obj_MPPhelper on this object.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one helper per captured run. ValidateTest reads only element 0, so any later
        /// entries are ignored.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region public members and properties

        public QiDataResultsModel.TestCaseDetails testCase
        {
            set { testObj = value; }
            get { return testObj; }
        }
        public QI_TesterCommCfg ObjComm
        {
            set { m_ObjComm = value; }
            get { return m_ObjComm; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            set { _qivalidation = value; }
            get { return _qivalidation; }
        }
        #endregion
        #region constructor
        /// <summary>
        /// The helper list is created here so ExecuteTestcase can add to it without a null check.
        /// </summary>
        public TD_1_10_4_14_MPP_PTX_CPX_POW_RENEGOTIATION()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // Start_Service and Stop_Service run whether or not the test is selected. An
            // unselected test adds no helper, so ValidateTest then reports FAIL_CANNOT_EVALUATE.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType subtest_coil = CoilType.X9_MPP_CPX;
                // 14 matches the test number in the class name. The two flags are passed through
                // as they are.
                ObjComm.startTestCase_MPP(14, subtest_coil, MPP_TestCase_Phase.MPP_PTX_POWER_TRANSFER_PHASE, true, true);
                // The operator is prompted first to insert the coil by hand and then to place the
                // tester on the CPX coil, in that order.
                ObjComm.Pol_UserInteractions(TestAction.INSERT_COIL_BY_HAND, CoilType.NONE);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_TESTER_CPX, subtest_coil);
                // Getupdatedmsgs is read only after this wait returns, so the snapshot holds
                // whatever arrived during the wait.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage());
                // The snapshot is tagged with MPP_MIN_PTX and the coil type used in this run.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_MIN_PTX, subtest_coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The overall verdict comes from the sub-results that ValidateSubtest adds to
                // TestResultObject. The next line re-applies the object's own current TestResult
                // through UpdateTestResult.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase added nothing, for example when the test was not
                // selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
            }
            return retValue;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            //initialize test results
            QITestResult testResultPower = new QITestResult("TD_1_10_4_14 : Verify power transfer phase", 1);
            QITestResult testResultStableControl = new QITestResult("TD_1_10_4_14 : Verify control stability", 2);
            QITestResult testResultTargetLoad = new QITestResult("TD_1_10_4_14 : Verify target load", 7);
            QITestResult testResultReNego = new QITestResult("TD_1_10_4_14 : Verify renegotiation phase", 3);
            QITestResult testResultTterminateAndTrenegotiate = new QITestResult("TD_1_10_4_14 : Verify sum of trenegotiate and Tterminate", 3);

            try
            {
                #region SSP_360_PT phase
                // Null means no power transfer phase carried the 360 kHz ping message. That case
                // is handled by the final else.
                QIPhaseControl qIPhase_360_PT = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase,
                    ExpectedmsginPhase: MsgType.SSP_PROP_360KHzPingFreq_PTx);
                #endregion

                //Verify Power transfer phase
                if (qIPhase_360_PT != null)
                {
                    #region chekc for load applied event
                    // FindLast picks the latest CPT event whose index lies strictly between the
                    // phase's first and last message indices. If the load was stepped several
                    // times, the last step is used.
                    AssersionMsg loadRampEndAssertion = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > qIPhase_360_PT.qIMsgs.First().iMsgInd
                    && x.msgType == MsgType.ASSERT_CPT_EVENT && x.iMsgInd < qIPhase_360_PT.qIMsgs.Last().iMsgInd);    
                    #endregion

                    #region chekc for CPT event

                    if (loadRampEndAssertion != null)
                    {
                        // This is the first ideal XCE assertion after the load event. It is not
                        // bounded by the end of the phase.
                        AssersionMsg xce_ideal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEndAssertion.iMsgInd &&
                            x.msgType == AppFrameWork.MsgType.PROP_IDEAL_XCE_EVENT);

                        #region check for PTx XCE message (2)


                        if (xce_ideal != null)
                        {
                            // Control stability passes as soon as the ideal XCE assertion exists,
                            // and it is recorded before the target load is measured.
                            testResultStableControl.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultStableControl, xce_ideal,
                                 "Power control stabilized at " + StaticHelpers.FormatTime(xce_ideal.dStartTime, Units.MICRO) + ".");
                            testobj.AddTest(testResultStableControl);

                            #region check for power stability
                            // The XCE packet just before the ideal assertion supplies the start
                            // time for the power measurement.
                            QIMsg loadRampEndPkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(qIPhase_360_PT.qIMsgs, xce_ideal);
                            if (loadRampEndPkt != null)
                            {
                                #region calculate peak power
                                double MeasuredValue = 0, StartTime = 0;
                                double read_perc = 0;
                                double dStartTime = 0, dStopTime = 0;

                                // MeasuredValue is the value that gets graded. StartTime and
                                // read_perc give the mapped window from StartTime to StartTime +
                                // read_perc.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(loadRampEndPkt.dStartTime,
                                    out dStartTime, out dStopTime,
                                    out MeasuredValue, out StartTime, out read_perc);
                                #endregion

                                #region check for tolerance limit
                                double expPowerVr_lowerlimit = 0, expPowerVr_upperlimit = 0;
                                // Limits are requested with the arguments 5 and 5. Only the lower
                                // limit is used below.
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out expPowerVr_lowerlimit, out expPowerVr_upperlimit);

                                // Passes only when the value is strictly above the lower limit. A
                                // value at or below it gives FAIL_CANNOT_EVALUATE, not FAIL.
                                testResultTargetLoad.UpdateTestResult(MeasuredValue > expPowerVr_lowerlimit ? TestResult.PASS : TestResult.FAIL_CANNOT_EVALUATE);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultTargetLoad, loadRampEndPkt.GlobalPktIndex, StartTime, StartTime + read_perc,
                                         (testResultTargetLoad.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " +
                                         StaticHelpers.FormatTime(StartTime, Units.MICRO));

                                #endregion


                            }
                            else
                            {
                                testResultTargetLoad.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                testResultTargetLoad.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                            }
                            // Added on both branches, so the report always shows the target-load
                            // line once stability has passed.
                            testobj.AddTest(testResultTargetLoad);
                            #endregion

                            #region check for Renegotiation
                            // Only packets of this phase that come after the ideal XCE index are
                            // searched. Any renegotiation before power settled is ignored.
                            var renegoPkts = qIPhase_360_PT.qIMsgs.FindAll(x => x.iMsgInd > xce_ideal.iMsgInd);
                            if (renegoPkts.Count > 0)
                            {
                                // Takes the last spec-params packet that has the renegotiate field
                                // set. The arguments 0 and -1 are passed through as they are.
                                QIMsg prop_nego_re = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(renegoPkts,
                                    MsgType.PROP_RECEIVED_SPEC_PARAMS, MsgDecodedEnum.RENEGOTIATE_FIELD_SET, 0, -1);

                                if (prop_nego_re != null)
                                {
                                    // Looks up the base station's reply to that renegotiate
                                    // packet.
                                    QIMsg PrctrlErrProp_response = ObjComm.obj_MPPhelper.GetQImessageResponse(renegoPkts,
                                        prop_nego_re, MsgDecodedEnum.ACK_REQUESTED);
                                    #region check for brsuts ack/naked packet response
                                    // Only a spec-params ACK passes. Any other reply falls to the
                                    // else branch, and that reply is still mapped there.
                                    if (PrctrlErrProp_response != null &&
                                    (PrctrlErrProp_response.msgType == MsgType.PROP_RECEIVED_SPEC_PARAMS_ACK))
                                    {

                                        testResultReNego.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultReNego,
                                            PrctrlErrProp_response, "BSUT sent ACK for renegotiate packet.");
                                        testobj.AddTest(testResultReNego);
                                        #region check for Tterminate and Trenego_bsut_detach

                                        //get next phase to power transfer phase
                                        QIPhaseControl tritationphase_360_pt = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TritationPhase,
                                            qIPhase_360_PT.index, ExpectedmsginPhase: MsgType.SSP_PROP_330KHzPingFreq_PTx);
                                        // The next phase after the power phase's index is used,
                                        // and it must contain the 330 kHz ping.
                                        if (tritationphase_360_pt != null)
                                        {
                                            //get tritationphase 330kHZ ping message.
                                            QIMsg tritation330 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(tritationphase_360_pt, MsgType.SSP_PROP_330KHzPingFreq_PTx, 1);
                                            // The detach time runs from the ACK's stop time to the
                                            // stop time of the first 330 kHz ping. For example,
                                            // 12.100 and 12.950 give 0.850, which passes.
                                            double timetak = tritation330.dStopTime - PrctrlErrProp_response.dStopTime;
                                            // Both bounds are inclusive. The values are in
                                            // seconds, which the message shows as 700 to 928 ms.
                                            testResultTterminateAndTrenegotiate.UpdateTestResult(timetak >= 0.7 && timetak <= 0.928 ? TestResult.PASS : TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultTterminateAndTrenegotiate, PrctrlErrProp_response.GlobalPktIndex,
                                                PrctrlErrProp_response.dStopTime, tritation330.dStopTime, "Measured detach time after the response for NEGO packet is " + StaticHelpers.FormatTime(timetak, Units.MILLI) + ", Limit [(700 ~ 928)ms].");
                                        }
                                        else
                                        {
                                            testResultTterminateAndTrenegotiate.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                                            testResultTterminateAndTrenegotiate.UpdateTestDesc("BSUT did not remove the signal, verify setup and rerun.");
                                        }

                                        // The timing result is added whether it was measured or
                                        // could not be evaluated.
                                        testobj.AddTest(testResultTterminateAndTrenegotiate);
                                        #endregion
                                    }
                                    else
                                    {
                                        testResultReNego.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                                        // A null reply and a wrong reply both give
                                        // FAIL_CANNOT_EVALUATE. Only the wrong reply has a packet
                                        // to map.
                                        if (PrctrlErrProp_response == null)
                                            testResultReNego.UpdateTestDesc("BSUT did not respond to renegotiate packet, verify setup and rerun.");
                                        else
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testResultReNego, PrctrlErrProp_response, "BSUT did not respond to renegotiate packet with ACK.");
                                        testobj.AddTest(testResultReNego);
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // Packets exist after stabilization, but none of them is a
                                    // renegotiate request.
                                    testResultReNego.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                                    testResultReNego.UpdateTestDesc("Renegotiate packet was not found, verify setup and rerun.");
                                    testobj.AddTest(testResultReNego);
                                }

                            }
                            else
                            {
                                // No packets at all follow the ideal XCE point in this phase.
                                testResultReNego.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                                testResultReNego.UpdateTestDesc("Tester did not send renegotiate packet, verify setup and rerun.");
                                testobj.AddTest(testResultReNego);
                            }
                            #endregion
                        }
                        else
                        {
                            testResultStableControl.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                            testResultStableControl.UpdateTestDesc("Power control did not stabilize, verify setup and rerun.");
                            testobj.AddTest(testResultStableControl);
                        }
                        #endregion
                    }
                    else
                    {
                        testResultStableControl.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                        testResultStableControl.UpdateTestDesc("Target load was not applied, verify setup and rerun.");
                        testobj.AddTest(testResultStableControl);
                    }
                    #endregion
                }
                else
                {
                    testResultPower.UpdateTestResult(TestResult.FAIL_CANNOT_EVALUATE);
                    testResultPower.UpdateTestDesc("BSUT did not enter power transfer phase at 360kHz operating frequency, verify setup and rerun.");
                    testobj.AddTest(testResultPower);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged with the test ID. Sub-results already added stay, later
                // ones are never added, and ValidateTest still goes on to update the overall
                // result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + e);
            }

            // Every path returns false. Verdicts are carried only through testobj.
            return retValue;
        }

    }
}
