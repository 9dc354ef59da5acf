/*
 * Checks how an MPP 25W transmitter recovers from an overvoltage load dump with gain linearization
 * on, and reports three sub-results. ExecuteTestcase sets the shared isOtherPositionTestcase flag,
 * requires the maximum gain position unless the case is for another coil position, then runs the
 * power transfer sequence and stores the captured messages. ValidateSubTest anchors everything on
 * the 400mA regulation load message and the list of stable XCE messages. From those anchors it
 * grades the XCE count through the helper, the maximum rectified voltage through verify_TR2 and
 * the gain linearization acknowledgement through verify_TR3. ValidateTest depends on the flag and
 * the capture that ExecuteTestcase leaves behind, so the two must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QiDataResultsModel;
using LordeLix;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_OVP_25W
{
    public class MPP_PTX_POW_OVP_FAST_RECOVERY_GAIN_LIN_ON : TCExecutionAbstract
    {
        #region User defined functions
        public override void PreExecutionCheck()
        {
            //Nothing found to support this method
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Public and written in ExecuteTestcase. Both validation methods read it to decide whether
        /// the maximum gain dependency applies.
        /// </summary>
        public bool isOtherPositionTestcase = false;
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // Every position other than Position1 counts as another position; those cases skip the
            // dependency and the placement prompt.
            isOtherPositionTestcase = !EnumHelper.GetCoilPositionFromEnum(testCase.TestCaseEnum).Equals(EnumHelper.GetEnumDescription(CoilPositionField.Position1));
            // Loads QIHelper.MaximumGainPosition_25W from the dependency test. When the value is
            // -1, a Position1 case is not run.
            ObjComm.obj_MPPhelper.CheckIfDependencyTestCaseExecutedAndUpdateValue(TestDependencyFields.MAX_GAIN_POSITION);
            if (QIHelper.MaximumGainPosition_25W != -1 || isOtherPositionTestcase)
            {
                if(!isOtherPositionTestcase)
                    FWAppObj.FWHost.ShowMessage("Place the power transmitter product on TPR in the maximum gain position Zmax_gain " + QIHelper.MaximumGainPosition_25W + " mm derived from MPP.PTX.POW.MAX_GAIN_SWEEP test.");
                // The service is stopped on every path through this block, even when the case is
                // not selected.
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType expectedCoilType = CoilType.MPP;
                    // Starts the power transfer phase on the MPP coil. The messages from this run
                    // feed the 400mA load and XCE searches in ValidateSubTest.
                    ObjComm.startTestCase_MPP_25W(4, expectedCoilType, MPP_TestCase_Phase_25W.PowerTransferPhase);
                    ObjComm.Pol_UserInteractions(TestAction.PTX_Click_Takeback_Button, CoilType.MPP_ReedSwitchCoil);
                    ObjComm.Pol_UserInteractions(TestAction.PTX_Remove_TakeBackButton, expectedCoilType);
                    ObjComm.waitforvalidMsgs();
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, expectedCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId, null);
            }
            else
            {
                FWAppObj.FWHost.ShowMessage("Please run MPP_PTX_POW_MAX_GAIN_SWEEP_PROCEDURE before " + testCase.DisplayName);
                return result;
            }
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // The dependency failure is reported before the capture check, so its message takes
            // precedence over the generic one.
            if (QIHelper.MaximumGainPosition_25W == -1 && !isOtherPositionTestcase)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Please run MPP_PTX_POW_MAX_GAIN_SWEEP_PROCEDURE before " + testCase.DisplayName);
            }
            else if (qIvalidationhelpers.Count > 0)
            {
                // Only the first stored capture is graded. The next line re-applies the overall
                // TestResult after the sub-results are added.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Three sub-results with indices 1 to 3. All three are added to testobj in the finally
            // block, even after a caught exception.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify final number of XCEP", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify maximum rectified voltage level", 2);
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify gain linearization request", 3);
            try
            {
                if (QIHelper.MaximumGainPosition_25W == -1 && !isOtherPositionTestcase)
                {
                    itest1.UpdateTestResult(TestResult.NA);
                    itest1.UpdateTestDesc("MPP.PTX.POW.MAX_GAIN_SWEEP test case not executed, please execute and re-run this test case");
                    itest2.UpdateTestResult(TestResult.NA);
                    itest2.UpdateTestDesc("MPP.PTX.POW.MAX_GAIN_SWEEP test case not executed, please execute and re-run this test case");
                }
                else
                {
                    double _400mA = 400;

                    // Finds the assertion message in which the TPR switches its load to 400mA in
                    // regulation mode. Its start time bounds the searches in verify_TR2 and
                    // verify_TR3.
                    AssersionMsg _400MALoad = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(
                                            QiPktData.FWassersionMsgs, _400mA, EloadMode.Regulation,
                                                   -1, 0);

                    // FindAll returns every stable XCE message in capture order. The first element
                    // is later used as the anchor for the test-stop search.
                    var xceStablizeList = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.MPP_NegoPhase_EOLXCE);


                    // At least two stable XCE messages are needed. For example, a count of 0
                    // reports "not stabilized" and a count of 1 reports "not stabilized in 2nd
                    // Sequence".
                    if (xceStablizeList?.Count < 2)
                    {
                        string errorMsg = (xceStablizeList?.Count == 0) ? "Extended Control Error not stabilized" : "Extended Control Error not stabilized in 2nd Sequence";
                        itest1.UpdateTestResult(TestResult.NA);
                        itest1.UpdateTestDesc(errorMsg);

                        itest2.UpdateTestResult(TestResult.NA);
                        itest2.UpdateTestDesc(errorMsg);
                    }
                    else if (_400MALoad == null)
                    {
                        string errorMsg = "TPR did not load current to 400mA within 50us of the last XCE packet";
                        itest1.UpdateTestResult(TestResult.NA);
                        itest1.UpdateTestDesc(errorMsg);

                        itest2.UpdateTestResult(TestResult.NA);
                        itest2.UpdateTestDesc(errorMsg);
                    }
                    else
                    {
                        // The first Test_Stop assertion after the first stable XCE becomes a
                        // possible end of the voltage window. The count check above guarantees
                        // FirstOrDefault is not null here.
                        var TestStop = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > xceStablizeList.FirstOrDefault().iMsgInd && x.testStatus == TestStatus.Test_Stop);
                        // The first Shutdown message after the 400mA load. When one exists,
                        // verify_TR2 prefers it over TestStop as the end of the window.
                        var ShutDown = QiPktData.qIMsgs.Find(x => x.dStartTime > _400MALoad.dStartTime && x.msgType == MsgType.Shutdown);

                        //1.TR1 message to check final number of XCEP

                        ObjComm.obj_MPPhelper.verify_OVP_XCE_Count_DuringLoadDump(QiPktData.qIMsgs, itest1, _400MALoad, xceStablizeList, 15, ObjComm);
                        // The helper grades itest1 from the XCE messages around the load dump. The
                        // value 15 is passed to it unchanged.
                        verify_TR2(QiPktData.qIMsgs, itest2, _400MALoad, TestStop, ShutDown);
                        // The gain linearization check depends only on the messages sent before
                        // the 400mA load.
                        verify_TR3(QiPktData.qIMsgs, itest3, _400MALoad);
                    }


                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionMsg, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                testobj.AddTest(new List<QITestResult>() { itest1, itest2, itest3 }, true);

            }
            bool result = false;
            return result;
        }

        private void verify_TR3(List<QIMsg> Allmssgs, QITestResult itest3, AssersionMsg _400MALoad)
        {
            // Stays null if no request is found, so the branches below can tell a missing request
            // apart from a missing response.
            QIMsg res = null;

            //locate GAIN_LINEARIZATION_REQUEST_CMD
            QIMsg Request = Allmssgs.FindLast(x => x.dStartTime < _400MALoad.dStartTime && x.msgType == MsgType.QiPowerControlChargeStatus
                                              && x.iMsgElements.GetMsgElement(MsgDecodedEnum.TR5_PRCSM_receipt_next_state) != null);

            // The response is only searched for when a request exists. GetQImessageResponse pairs
            // it with that request through the qLinp_ext_config_resp element.
            if (Request != null) res = ObjComm.obj_MPPhelper.GetQImessageResponse(Allmssgs, Request, MsgDecodedEnum.qLinp_ext_config_resp);//find response to above packet

            // The request is chosen with FindLast, so if several charge-status packets precede the
            // load, only the one closest before it is graded.
            if (Request == null)
            {
                itest3.UpdateTestResult(TestResult.NA);
                itest3.UpdateTestDesc("TPR did not sent gain linearization packet");
            }
            else if (res == null)
            {
                itest3.UpdateTestResult(TestResult.NA);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, Request, "TPR did not received gain linearization response");
            }
            else
            {
                // Only an Acknowledge response passes. Any other response type that the helper
                // returns counts as FAIL.
                if (res.msgType == MsgType.Acknowledge)
                { itest3.UpdateTestResult(TestResult.PASS); itest3.UpdateTestDesc("Gain linearization request is ACK"); }
                else { itest3.UpdateTestResult(TestResult.FAIL); itest3.UpdateTestDesc("Gain linearization request is not ACK"); }
                // The mapping is called with empty text, after the result description has already
                // been set.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, res, "");
            }
        }

        /// <summary>
        /// The voltage window starts at the 400mA load and ends at the shutdown. If there is no
        /// shutdown, it ends at the test stop. The maximum rectified voltage inside that window
        /// decides the result.
        /// </summary>
        private void verify_TR2(List<QIMsg> Allmssgs, QITestResult itest2, AssersionMsg _400MALoad, AssersionMsg TestStop, QIMsg ShutDown)
        {
            // These values are filled by measureVrectMaxBetweenPackets through ref parameters.
            // They stay at zero or null if that helper finds nothing.
            double maxRectVolt = 0;
            double pktStartTime = 0; double pktStopTime = 0;
            QIMsg vRectMaxPkt = null;

            // ADD the start time and stop time of the time based qi message 
            List<QIMsg> tempQi = new List<QIMsg>();
            List<QIMsg> tempQiFiltered = new List<QIMsg>();
            // The window needs an end. When both ShutDown and TestStop are null, the result is NA
            // without any measurement.
            if (_400MALoad != null && (ShutDown != null || TestStop != null))
            {
                // A placeholder QIMsg copies the load message's timing and global index, so the
                // window also contains an entry at the load start. The filter keeps messages that
                // start at or after the load start and stop before the end time.
                var temp400mALoad = new QIMsg()
                {
                    dStartTime = _400MALoad.dStartTime,
                    dStopTime = _400MALoad.dStopTime,
                    GlobalPktIndex = _400MALoad.GlobalPktIndex,
                };

                //add to temp 400maloadpkt
                tempQi.Add(temp400mALoad);

                //add all qimessages to temporary qi packets
                tempQi.AddRange(Allmssgs);

                //filter the post 400 ma qi messages. 
                tempQiFiltered = tempQi.FindAll(x =>
                                                 x.dStartTime >= _400MALoad.dStartTime &&
                                                 x.dStopTime < (ShutDown?.dStartTime ?? TestStop.dStartTime));

                //find maxrecvolt, pktstart and stop time, packet with that 
                ObjComm.obj_MPPhelper.measureVrectMaxBetweenPackets(ref maxRectVolt, ref pktStartTime, ref pktStopTime, ref vRectMaxPkt, tempQiFiltered);

                // A null packet means the helper found no rectified voltage in the window. This is
                // reported as NA, not FAIL.
                if (vRectMaxPkt != null)
                {
                    // The range is 0 to 24V, exclusive at zero and inclusive at 24V. For example,
                    // 24.0V passes while 24.1V and 0V fail.
                    if (maxRectVolt > 0 && maxRectVolt <= 24)
                        itest2.UpdateTestResult(TestResult.PASS);
                    else itest2.UpdateTestResult(TestResult.FAIL);
                    // The reported packet index and times come from the measuring helper, not from
                    // the 400mA load message.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, vRectMaxPkt.GlobalPktIndex, pktStartTime, pktStopTime, string.Format("Maximum rectified voltage level is {0}V, Limit[ ≤ 24V]", maxRectVolt));
                }

                else
                {
                    itest2.UpdateTestResult(TestResult.NA);
                    itest2.UpdateTestDesc("Unable to measure maximum rectified voltage");
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.NA);
                itest2.UpdateTestDesc("Unable to measure maximum rectified voltage");
            }
        }
        #endregion

    }
}
