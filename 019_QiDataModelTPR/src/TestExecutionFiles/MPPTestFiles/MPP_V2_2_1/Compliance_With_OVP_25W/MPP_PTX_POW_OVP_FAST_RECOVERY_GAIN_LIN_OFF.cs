/*
 * Scores a 25W MPP OVP case by the number of XCE packets during a 400 mA load dump and by the peak
 * rectified voltage. ExecuteTestcase first decides from the test case enum whether this is an
 * other-position variant; only the default-position variant needs MaximumGainPosition_25W and the
 * operator prompt. It captures one message set into qIvalidationhelpers. ValidateTest passes the
 * first helper to ValidateSubTest, which needs at least two XCE_3_0 messages and the 400 mA load
 * message. The isOtherPositionTestcase field carries the position decision into both validation
 * methods, so they must run after ExecuteTestcase.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_OVP_25W
{
    public class MPP_PTX_POW_OVP_FAST_RECOVERY_GAIN_LIN_OFF : TCExecutionAbstract
    {
        /// <summary>
        /// Stays false until ExecuteTestcase sets it, so validating without an execution treats the
        /// case as the default position and applies the sweep check.
        /// </summary>
        bool isOtherPositionTestcase = false;
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // False when the coil position from the test case enum equals the description of
            // field_title_only; only that case needs the sweep value and the placement prompt.
            isOtherPositionTestcase = !EnumHelper.GetCoilPositionFromEnum(testCase.TestCaseEnum).Equals(EnumHelper.GetEnumDescription(CoilPositionField.field_title_only, true));
            ObjComm.obj_MPPhelper.CheckIfDependencyTestCaseExecutedAndUpdateValue(TestDependencyFields.MaximumGainPosition);
            // An other-position variant runs even when MaximumGainPosition_25W is -1.
            if (LordeLix.QIHelper.MaximumGainPosition_25W != -1 || isOtherPositionTestcase)
            {
                if (!isOtherPositionTestcase)
                {
                    var userResponse = FWAppObj.FWHost.ShowMessage("Place the power transmitter product on TPR in the maximum gain position Zmax_gain " + LordeLix.QIHelper.MaximumGainPosition_25W.ToString() + " mm derived from MPP.PTX.POW.MAX_GAIN_SWEEP test.");
                }
                ObjComm.Start_Service(testCase.TestId);


                if (testCase.TestResultObject.m_IsSelected)
                {
                    var TestCoilType = CoilType.Feig751;
                    ObjComm.startTestCase_MPP_25W(3, TestCoilType, MPP_TestCase_Phase_25W.MPP_OVP, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Connect, CoilType.ACS, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.SetCoupling, TestCoilType, true, true);
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, TestCoilType));

                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // Returning early skips the capture, so ValidateTest finds the same -1 condition
                // and reports it.
                FWAppObj.FWHost.ShowMessage("Please run MPP_PTX_POW_MAX_GAIN_SWEEP_PROCEDURE before " + testCase.DisplayName);
                return false;
            }
            return ret;
        }

        public override bool ValidateTest()
        {
            bool ret = false;
            if (LordeLix.QIHelper.MaximumGainPosition_25W == -1 && !isOtherPositionTestcase)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.tTestFailedError);
                testCase.TestResultObject.UpdateTestDesc("Please run MPP_PTX_POW_MAX_GAIN_SWEEP_PROCEDURE before " + testCase.DisplayName);
            }
            else if (qIvalidationhelpers.Count > 0)
            {
                //verify the captured packet data
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //updation of Test result of complete subtest
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.tTestFailedError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return ret;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Both sub-results exist before the try so finally attaches them on every path.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify final number of XCEP", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify maximum rectified voltage level", 2);
            try
            {
                if (LordeLix.QIHelper.MaximumGainPosition_25W == -1 && !isOtherPositionTestcase)
                {
                    itest1.UpdateTestResult(TestResult.tTestFailedError);
                    itest1.UpdateTestDesc("MPP.PTX.POW.MAX_GAIN_SWEEP test case not executed, please execute and re-run this test case");
                    itest2.UpdateTestResult(TestResult.tTestFailedError);
                    itest2.UpdateTestDesc("MPP.PTX.POW.MAX_GAIN_SWEEP test case not executed, please execute and re-run this test case");
                    return false;
                }

                double _400MALoadExpectedVal = 400;
                AssersionMsg _400MALoad = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, _400MALoadExpectedVal);

                List<AssersionMsg> xceStablizeList = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.XCE_3_0);
                // FindAll never returns null, so this catches zero or one message: zero reports no
                // stabilization, and one reports that the second sequence did not stabilize.
                if (xceStablizeList?.Count < 2)
                {
                    var data = xceStablizeList?.Count == 0 ? "Extended Control Error not stabilized":"Extended Control Error not stabilized in 2nd Sequence";
                    itest1.UpdateTestResult(TestResult.tTestFailedError);
                    itest1.UpdateTestDesc(data);
                    itest2.UpdateTestResult(TestResult.tTestFailedError);
                    itest2.UpdateTestDesc(data);
                    return false;
                }

                if (_400MALoad == null)
                {
                    var data = "TPR did not load current to 400mA within 50us of the last XCE packet";
                    itest1.UpdateTestResult(TestResult.tTestFailedError);
                    itest1.UpdateTestDesc(data);
                    itest2.UpdateTestResult(TestResult.tTestFailedError);
                    itest2.UpdateTestDesc(data);
                    return false;
                }


                // TestStop is the first RX_TEST_COMPLETED message whose index follows the first
                // XCE_3_0 message; it may be null and serves as the end bound when there is no
                // detach.
                var TestStop = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > xceStablizeList.FirstOrDefault().iMsgInd && x.testStatus == TestStatus.RX_TEST_COMPLETED);

                // Detach stays null when no Power_Detach starts after the 400 mA load; verify_TR2
                // then uses TestStop as the end bound.
                var Detach = QiPktData.qIMsgs.Find(x => x.dStartTime > _400MALoad.dStartTime && x.msgType == MsgType.Power_Detach);

                // The XCE count check is delegated to the shared helper with the full packet list,
                // the load message, the XCE list and the values 40 and 0.
                ObjComm.obj_MPPhelper.verify_OVP_XCE_Count_DuringLoadDump(QiPktData.qIMsgs, itest1, _400MALoad, xceStablizeList, 40, ObjComm, 0);

                verify_TR2(QiPktData.qIMsgs, itest2, _400MALoad, TestStop, Detach);

            }
            catch (Exception exp)
            {
                // Exceptions are only logged; sub-results keep their last state and are still
                // attached in finally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Expert_Mode, MethodInfo.GetCurrentMethod().Name + " : " + exp.Message);
            }
            finally
            {
                testobj.AddTest(new List<QITestResult> { itest1, itest2 });
            }
            return false;

        }

        /// <summary>
        /// Measures the peak rectified voltage over packets from the 400 mA load up to the detach
        /// start, or the TestStop start when there is no detach. It passes for a peak above 0 and
        /// at most 24.
        /// </summary>
        void verify_TR2(List<QIMsg> Allmssgs, QITestResult itest2, AssersionMsg _400MALoad, AssersionMsg TestStop, QIMsg shutDown)
        {
            double Vrect_max = 0;
            double Vrect_max_time = 0;
            double Vrect_max_KPI = 0;

            QIMsg Vrect_Under_Ping_A = null;

            List<QIMsg> _400mALoad_To_Test_Stop = new List<QIMsg>();
            List<QIMsg> _400mALoad_To_Test_Stop_employed = new List<QIMsg>();
            // Without a load message or either end bound there is no span to measure, so the
            // result is an error.
            if (_400MALoad == null || (shutDown == null && TestStop == null))
            {
                itest2.UpdateTestResult(TestResult.tTestFailedError);
                itest2.UpdateTestDesc("Unable to measure maximum rectified voltage");
                return;
            }

            // The load assertion is copied into a QIMsg so it can join the packet list as the
            // first entry of the span.
            QIMsg _400MALoadIntoQIModal = new QIMsg();
            _400MALoadIntoQIModal.dStartTime = _400MALoad.dStartTime;
            _400MALoadIntoQIModal.dStopTime = _400MALoad.dStopTime;
            _400MALoadIntoQIModal.GlobalPktIndex = _400MALoad.GlobalPktIndex;
            _400mALoad_To_Test_Stop.Add(_400MALoadIntoQIModal);
            _400mALoad_To_Test_Stop.AddRange(Allmssgs);
            // Keeps entries that start at or after the load and end strictly before the end bound.
            // With the load at 5.0 and detach at 9.0, a packet from 8.5 to 8.9 is kept and one
            // from 8.9 to 9.1 is dropped. The ?? picks TestStop only when shutDown is null, and
            // the guard above ensures one of them exists.
            _400mALoad_To_Test_Stop_employed = _400mALoad_To_Test_Stop.FindAll(x => x.dStartTime >= _400MALoad.dStartTime && x.dStopTime < (shutDown?.dStartTime ?? TestStop.dStartTime));

            ObjComm.obj_MPPhelper.measureVrectMaxBetweenPackets(ref Vrect_max, ref Vrect_max_time, ref Vrect_max_KPI, ref Vrect_Under_Ping_A, _400mALoad_To_Test_Stop_employed);
            // A null packet after the call is treated as no measurement and reported as an error.
            if (Vrect_Under_Ping_A != null)
            {

                if (Vrect_max > 0 && Vrect_max <= 24)
                    itest2.UpdateTestResult(TestResult.tTestSuccess);
                else
                    itest2.UpdateTestResult(TestResult.tTestFailed);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
                    itest2, Vrect_Under_Ping_A.GlobalPktIndex,
                    Vrect_max_time, Vrect_max_KPI,
                    string.Format("Maximum rectified voltage level is {0}V, Limit[ ≤ 24V]", Vrect_max));
            }
            else
            {
                itest2.UpdateTestResult(TestResult.tTestFailedError);
                itest2.UpdateTestDesc("Unable to measure maximum rectified voltage");
            }
        }
    }
}
