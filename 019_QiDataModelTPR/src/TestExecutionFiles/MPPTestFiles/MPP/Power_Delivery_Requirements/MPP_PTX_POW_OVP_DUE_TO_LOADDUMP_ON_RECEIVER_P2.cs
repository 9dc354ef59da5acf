/*
 * Runs a receiver load-dump test in which the load current is switched to 80 mA, and checks the
 * rectified voltage around the switch. ExecuteTestcase starts the service and, if the test case is
 * selected, starts the MPP test case on coil P4, sets test mode, attaches the coil and waits. It
 * then stores the capture before stopping the service. ValidateTest grades the first capture, or
 * marks the whole test NA when there is none. ValidateSubTest finds the negotiation phase, then a
 * PT phase tied to an assertion, then the 80 mA load assertion. It measures voltages from tester
 * messages within one unit of time either side of the switch and compares the minimum reading
 * against 20.4 V.
 */
using AppFrameWork;
using System.Linq;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Delivery_Requirements
{
    /// <summary>
    /// Depends on inherited members (ObjComm, testCase, qIvalidationhelpers) and expects
    /// ExecuteTestcase to run before ValidateTest so the capture list is filled.
    /// </summary>
    public class MPP_PTX_POW_OVP_DUE_TO_LOADDUMP_ON_RECEIVER_P2 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Returns false in every case. The stored capture is the output that ValidateTest reads.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetval = false;
         
            #region "Startservice calling"

            // The service is started and stopped whether or not the test case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            #endregion "Startservice calling"

            #region "startTestCase calling"
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.P4;
                // Unlike the cloak test, no sub-test ID is passed, and the test case stops at
                // P_Tran_Exit.
                ObjComm.startTestCase_MPP((byte)MPP_Helper.TestCaseTypes.MPP_POT_OVP_Receiver_Load_Dump_P2, coilType, MPP_TestCase_Phase.P_Tran_Exit);

            #endregion "startTestCase calling"
            #region "Polling,Validataions assertions calling"

                ObjComm.Pol_UserInteractions(TestAction.SetTestMode, CoilType.P1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Coil_Attach, coilType, true, true, false);
                                
                // Reason for this polling time is, sequence go through EPP NE and then will go through another negotiation because it uses altneg-default
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage());

                #endregion
                // Only one capture is stored, labelled SubTest1, and only index 0 is graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest1, coilType));
            }
            #region "Stop service"

            ObjComm.Stop_Service(testCase.TestId, null);

            #endregion "Stop service"
            return bRetval;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns false in every case. Results go to testCase.TestResultObject.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRetVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the object already holds after the sub-tests were added to
                // it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // This branch is taken when no capture was stored, which happens whenever the test
                // case was not selected during execution.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return bRetVal;
        }

        /// <summary>
        /// Result objects 3 and 4 share the number 4. Only the results reached by a branch are
        /// added, and an exception is logged and not rethrown.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetval = false;
            try
            {
                //Verify Power Transfer Phase
                QITestResult testVerifyPowerTransferPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase",
                    1);

                //Get NAK response before switching load current
                QITestResult testVerifyResponse_Nak_loadCurrentSwitch = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify NAK response before load current to 80mA",
                    2);

                //verify target load current switch to 80mA
                QITestResult testVerify_TargetLoadCurrentSwitch = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify load current switching to 80mA",
                    4);

                //measure and verify Vac_Max
                QITestResult testverifyVracMax = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify and measure Vrect_max after change in load current",
                4);

                //Allow decimal points to the point 3
                string format = "##.##0";

                //Verify NE with expected messages
                QIPhaseControl qiPhase_Neg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.NE_Phase,
                0, PhaseIndexConstant.zerofortheState, MsgType.P140StaticMode);

                // If NE is OK and if Load ramp is done then verify PT_phase and ping cycles
                if (qiPhase_Neg != null)
                {
                    // Both assertions are searched only after the first message of the negotiation
                    // phase. If that phase holds no messages, First() throws and the catch block
                    // logs the exception.
                    AssersionMsg asser_All_parameterOK = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qiPhase_Neg.qIMsgs.First().iMsgInd
                                            && x.msgType == MsgType.SendASKRC);
                    AssersionMsg asser_LoadRampDone = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > qiPhase_Neg.qIMsgs.First().iMsgInd
                           && x.msgType == MsgType.LoadRampComplete);
                    // set to null
                    QIPhaseControl qiPhase_ht_PT = null;

                    // SendASKRC is tried first. LoadRampComplete is used only when the first gives
                    // no PT phase or is missing.
                    if(asser_All_parameterOK!=null)
                        qiPhase_ht_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, asser_All_parameterOK,
                                                Phase_Type.PT_Phase_Standard);
                    if (qiPhase_ht_PT == null && asser_LoadRampDone!=null)
                    {
                        qiPhase_ht_PT = ObjComm.obj_MPPhelper.GetPhasewithExpectedAssertions(QiPktData.QIPhaseControl, asser_LoadRampDone,
                                                Phase_Type.PT_Phase_Standard);
                    }

                    // PT_phase found
                    if (qiPhase_ht_PT != null)
                    {
                        // The exact 80 mA load assertion is searched across all assertions, not
                        // only those after the PT phase.
                        AssersionMsg Irect_1_assertion = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(
                                        QiPktData.FWassersionMsgs, 80);
                        if (Irect_1_assertion != null)
                        {
                            testVerify_TargetLoadCurrentSwitch.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testVerify_TargetLoadCurrentSwitch, Irect_1_assertion, "Target load current switched at " + Irect_1_assertion.dStartTime.FormatTime(Units.MILLI));
                            testobj.AddTest(testVerify_TargetLoadCurrentSwitch);

                            // Verify expected sequences after new Irect
                            List<QIMsg> qI_After_Ss_IOCP = QiPktData.qIMsgs.FindAll(x => x.dStartTime > Irect_1_assertion.dStartTime - 1 && x.IsTesterMsg
                                                && x.dStartTime < Irect_1_assertion.dStartTime + 1);

                            // The window is open at both ends around the switch time. For example,
                            // a switch at 30.0 keeps tester messages starting strictly between
                            // 29.0 and 31.0.
                            if (qI_After_Ss_IOCP.Count > 0)
                            {
                                //find Vrect within 1s around the load change
                                double vacMax, vacMin;
                                QIMsg vacMaxMsg, vacMinMsg;
                                // Fills both extremes and their messages. Only the minimum value
                                // and its message are used for the grade, the mapping and the
                                // measurement.
                                ObjComm.obj_MPPhelper.measureMinAndMaxVoltageLimit(qI_After_Ss_IOCP, out vacMax, out vacMin, out vacMaxMsg, out vacMinMsg);
                                //Check Vac with in limit
                                if (vacMin < 20.4)
                                    testverifyVracMax.UpdateTestResult(TestResult.PASS);
                                else
                                    testverifyVracMax.UpdateTestResult(TestResult.FAIL);
                                // Rounding happens after the comparison, so a reading of 20.3996
                                // passes and is then shown as 20.4.
                                vacMin = Math.Round(vacMin, 3);
                                // The mapped window starts 0.008 before the minimum message's
                                // start and is 0.003 wide, in the same units as dStartTime. The
                                // stored measurement uses the same offset start.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testverifyVracMax, vacMinMsg.GlobalPktIndex,
                                    vacMinMsg.dStartTime - 0.008, vacMinMsg.dStartTime - 0.008 + 0.003
                                    , "Measured Vrect_Max voltage is: " + vacMin.ToString(format) + "V, limit [<20.4V].");

                                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vrect, (vacMinMsg.dStartTime - 0.008).ToString(), vacMin, Measurement_Unit.VDC));
                            }
                            else
                            {
                                //Not able to measure Vac  
                                testverifyVracMax.UpdateTestDesc("unable to measure Vrect max after 80mA load current");
                                testverifyVracMax.UpdateTestResult(TestResult.NA);
                            }
                            // Added on both paths, so the voltage result appears whenever the 80
                            // mA switch was found.
                            testobj.AddTest(testverifyVracMax);
                        }
                        else
                        {
                            // expected load current switch was not found
                            testVerify_TargetLoadCurrentSwitch.UpdateTestResult(TestResult.NA);
                            testVerify_TargetLoadCurrentSwitch.UpdateTestDesc("80mA load current configuration was not found. Verify setup and rerun.");
                            testobj.AddTest(testVerify_TargetLoadCurrentSwitch);
                        }
                    }
                    else
                    {
                        // expected PT phase was not found
                        testVerifyPowerTransferPhase.UpdateTestResult(TestResult.NA);
                        testVerifyPowerTransferPhase.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                        testobj.AddTest(testVerifyPowerTransferPhase);
                    }
                }
                else
                {
                    //NE_Phase not found
                    testVerifyPowerTransferPhase.UpdateTestResult(TestResult.NA);
                    testVerifyPowerTransferPhase.UpdateTestDesc("Expected negotiation flow was not found. Verify setup and rerun");
                    testobj.AddTest(testVerifyPowerTransferPhase);
                }
            }
            catch (Exception ex)
            {
                // Logs the test ID and the exception. The method still returns false, and results
                // added before the failure remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetval;
        }
    }
}
