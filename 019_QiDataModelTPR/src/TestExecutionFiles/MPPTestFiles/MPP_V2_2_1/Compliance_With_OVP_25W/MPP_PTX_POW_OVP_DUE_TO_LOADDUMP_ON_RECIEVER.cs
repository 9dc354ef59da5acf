/*
 * Checks how a 25W MPP transmitter handles a receiver load dump at the maximum gain position.
 * ExecuteTestcase runs only when the shared QIHelper.MaximumGainPosition_25W is not -1; it prompts
 * the operator to place the product there and captures one message set into qIvalidationhelpers.
 * ValidateTest repeats the -1 check and passes the first helper to ValidateSubTest. That method
 * finds the 400 mA load message, the XCE_3_0 messages, the load-applied message and the detach
 * packet. It then judges whether the averaged rectified voltage after the load stays within 0.1 of
 * its starting level, and whether the peak rectified voltage stays at or below 24.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_OVP_25W
{
    public class MPP_PTX_POW_OVP_DUE_TO_LOADDUMP_ON_RECIEVER : TCExecutionAbstract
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
            bool ret = false;
            // This dependency check may update MaximumGainPosition_25W; -1 is treated as no sweep
            // result and sends control to the else branch.
            ObjComm.obj_MPPhelper.CheckIfDependencyTestCaseExecutedAndUpdateValue(TestDependencyFields.MaximumGainPosition);
            if (QIHelper.MaximumGainPosition_25W != -1)
            {

                DialogResult userResponse = FWAppObj.FWHost.ShowMessage("Place the power transmitter product on TPR in the maximum gain position Zmax_gain " + QIHelper.MaximumGainPosition_25W.ToString() + " mm derived from MPP.PTX.POW.MAX_GAIN_SWEEP test.");
                ObjComm.Start_Service(testCase.TestId);


                if (testCase.TestResultObject.m_IsSelected)
                {
                    var TestCoilType = CoilType.Feig751;
                    // The first argument is 2 here, while the other OVP classes in this folder
                    // pass 10 and 3; the remaining calls match theirs.
                    ObjComm.startTestCase_MPP_25W(2, TestCoilType, MPP_TestCase_Phase_25W.MPP_OVP, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Connect, CoilType.ACS, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.SetCoupling, TestCoilType, true, true);
                    ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, TestCoilType));

                }
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                FWAppObj.FWHost.ShowMessage("Please run MPP_PTX_POW_MAX_GAIN_SWEEP_PROCEDURE before " + testCase.DisplayName);
                // Returning here skips Start_Service and leaves qIvalidationhelpers unfilled;
                // ValidateTest then reports the same missing-sweep message.
                return false;
            }
            return ret;
        }

        public override bool ValidateTest()
        {
            bool ret = false;
            if (QIHelper.MaximumGainPosition_25W == -1)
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
            // Both sub-results are created before the try so the finally block can attach them to
            // testobj on every path, including early returns and caught exceptions.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify average rectified voltage level of Vrect_[k]", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify maximum rectified voltage level", 2);
            try
            {
                if (QIHelper.MaximumGainPosition_25W == -1)
                {
                    itest1.UpdateTestResult(TestResult.tTestFailedError);
                    itest1.UpdateTestDesc("MPP.PTX.POW.MAX_GAIN_SWEEP test case not executed, please execute and re-run this test case");
                    itest2.UpdateTestResult(TestResult.tTestFailedError);
                    itest2.UpdateTestDesc("MPP.PTX.POW.MAX_GAIN_SWEEP test case not executed, please execute and re-run this test case");
                    return false;
                }
                double _400MALoadExpectedVal = 400;
                // The search may yield null, but that is reported only after the XCE check, so a
                // missing XCE message takes precedence in the description.
                AssersionMsg _400MALoad = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, _400MALoadExpectedVal);

                // FindAll returns an empty list rather than null when nothing matches, so the
                // Count test below is what detects a missing XCE_3_0 message.
                List<AssersionMsg> xceStablizeList = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.XCE_3_0);
                if (xceStablizeList?.Count == 0)
                {
                    var data = "Extended Control Error not stabilized";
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
                QIMsg Detach;
                AssersionMsg _400mALoadDone;
                GetExpectedData(QiPktData, _400MALoad, xceStablizeList, out Detach, out _400mALoadDone);
                verify_TR1_Method2(QiPktData.FWassersionMsgs, itest1, _400mALoadDone, Detach);


                // TR2 measures from the 400 mA load message to Detach, not from the load-applied
                // message used by TR1.
                verify_TR2(itest2, _400MALoad, Detach);

            }
            catch (Exception exp)
            {
                // An exception is only logged; any sub-result not yet updated keeps its initial
                // state and is still attached in finally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Expert_Mode, MethodInfo.GetCurrentMethod().Name + " : " + exp.Message);
            }
            finally
            {
                testobj.AddTest(new List<QITestResult> { itest1, itest2 });
            }
            return false;

        }

        /// <summary>
        /// Detach starts as the last captured packet (null if none) and is replaced by the first
        /// Power_Detach starting strictly after the 400 mA load. With the load at 4.0, packets at
        /// 3.0 and 7.5 and a detach at 6.2, Detach is the 6.2 packet; with no detach it is the 7.5
        /// one. _400mALoadDone is the first CommandatedLoad_Applied message after the load start
        /// and may be null.
        /// </summary>
        static private void GetExpectedData(QIvalidationhelper QiPktData, AssersionMsg _400MALoad, List<AssersionMsg> xceStablizeList, out QIMsg Detach, out AssersionMsg _400mALoadDone)
        {
            Detach = QiPktData.qIMsgs.LastOrDefault();

            var detach = QiPktData.qIMsgs.Find(x => x.dStartTime > _400MALoad.dStartTime && x.msgType == MsgType.Power_Detach);
            if (detach != null) Detach = detach;

            _400mALoadDone = QiPktData.FWassersionMsgs.Find(x => x.dStartTime > _400MALoad.dStartTime && x.msgType == MsgType.CommandatedLoad_Applied);
        }

        /// <summary>
        /// Wraps the 400 mA assertion's times and packet index in a QIMsg so it can share a list
        /// with the shutdown packet. That list of one or two packets goes to
        /// measureVrectMaxBetweenPackets, which fills the maximum, its time, a KPI value and its
        /// packet through the ref arguments.
        /// </summary>
        void verify_TR2(QITestResult itest2, AssersionMsg _400MALoad, QIMsg shutDown)
        {
            double Vrect_max = 0;
            double Vrect_max_Time = 0;
            double Vrect_max_KPI = 0;

            QIMsg Vrect_For_Test = null;
            List<QIMsg> _400mALoad_To_Test_Stop = new List<QIMsg>();
            QIMsg _400MALoadIntoQIModal = new QIMsg();
            _400MALoadIntoQIModal.dStartTime = _400MALoad.dStartTime;
            _400MALoadIntoQIModal.dStopTime = _400MALoad.dStopTime;
            _400MALoadIntoQIModal.GlobalPktIndex = _400MALoad.GlobalPktIndex;
            _400mALoad_To_Test_Stop.Add(_400MALoadIntoQIModal);
            if (shutDown != null)
                _400mALoad_To_Test_Stop.Add(shutDown);


            ObjComm.obj_MPPhelper.measureVrectMaxBetweenPackets(ref Vrect_max, ref Vrect_max_Time, ref Vrect_max_KPI, ref Vrect_For_Test, _400mALoad_To_Test_Stop);
            // A null packet after the call is treated as no measurement and reported as an error
            // rather than a failure.
            if (Vrect_For_Test != null)
            {

                // Pass needs a positive maximum no larger than 24: 23.9 passes, 24.1 fails, and 0,
                // the initial value, fails as well.
                if (Vrect_max > 0 && Vrect_max <= 24)
                    itest2.UpdateTestResult(TestResult.tTestSuccess);
                else
                    itest2.UpdateTestResult(TestResult.tTestFailed);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(
                    itest2, Vrect_For_Test.GlobalPktIndex,
                    Vrect_max_Time, Vrect_max_KPI,
                    string.Format("Maximum rectified voltage level is {0}V, Limit[ ≤ 24V]", Vrect_max));
            }
            else
            {
                itest2.UpdateTestResult(TestResult.tTestFailedError);
                itest2.UpdateTestDesc("Unable to measure maximum rectified voltage");
            }
        }

        /// <summary>
        /// Compares the first and last Vrect assertion messages that start after the 400 mA load;
        /// both must be non-zero and differ by at most 0.1. For example, Vrect_0 12.00 with Vrect_K
        /// 12.08 passes, and with 12.15 it fails. No Vrect messages, or a zero at either end, gives
        /// an error with a blank description.
        /// </summary>
        void verify_TR1_Method1(List<AssersionMsg> Allmssgs, QITestResult itest1, AssersionMsg _400MALoad, List<AssersionMsg> xceStablizeList)
        {
            List<AssersionMsg> _400mALoadDump = new List<AssersionMsg>();

            _400mALoadDump = Allmssgs.FindAll(x => x.dStartTime > _400MALoad.dStartTime && x.msgType == MsgType.Vrect);

            if (_400mALoadDump.Count == 0)
            {
                itest1.UpdateTestResult(TestResult.tTestFailedError);
                itest1.UpdateTestDesc(" ");
                return;
            }

            double Vrect_K = 0;
            double Vrect_0 = 0;
            foreach (AssersionMsg msg in _400mALoadDump)
            {
                // Matching is by reference against the first and last items, so with a single
                // message both values come from it.
                if (msg == _400mALoadDump.FirstOrDefault())
                {
                    Vrect_0 = msg.iVrect;
                }
                if (msg == _400mALoadDump.LastOrDefault())
                {
                    Vrect_K = msg.iVrect;
                }
            }
            if (Vrect_K == 0 || Vrect_0 == 0)
            {
                itest1.UpdateTestResult(TestResult.tTestFailedError);
                itest1.UpdateTestDesc(" ");
                return;
            }

            if (Vrect_K + 0.1 >= Vrect_0 && Vrect_K - 0.1 <= Vrect_0)
            {
                itest1.UpdateTestResult(TestResult.tTestSuccess);
                itest1.UpdateTestDesc(string.Format("The averaged rectified voltage level Vrect_[k]- {0} is within ±100mV of Vrect_0-{1}", Vrect_K, Vrect_0));
            }
            else
            {
                itest1.UpdateTestResult(TestResult.tTestFailed);
                itest1.UpdateTestDesc(string.Format("The averaged rectified voltage level Vrect_[k]- {0} is not within ±100mV of Vrect_0-{1}", Vrect_K, Vrect_0));
            }

        }

        /// <summary>
        /// Samples the Vrect stream rather than Vrect messages. Vrect_0 is an average read 0.05
        /// after the load-applied message starts. Vrect_K is the mean of averages read at the end
        /// of each 0.25 step after that start, while the step end is still before detach. A null
        /// load-applied message is an error; otherwise pass needs the two values within 0.1.
        /// </summary>
        void verify_TR1_Method2(List<AssersionMsg> Allmssgs, QITestResult itest1, AssersionMsg _400MALoadDone, QIMsg detach)
        {
            if (_400MALoadDone == null)
            {
                itest1.UpdateTestResult(TestResult.tTestFailedError);
                itest1.UpdateTestDesc("Load dump incomplete at 400mA.");
                return;
            }
            double Vrect_0;
            double Vrect_K = 0;
            Vrect_0 = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                QIPingMessageType.iVrect, _400MALoadDone.dStartTime + 0.05, 0.002);

            double pacTime = _400MALoadDone.dStartTime;
            double pacInterval = 0.25;
            int count = 0;
            // With load done at 1.00 and detach at 2.00, pacTime takes 1.00, 1.25 and 1.50 (1.75 +
            // 0.25 is not below 2.00), so samples are read at 1.25, 1.50 and 1.75 and count ends
            // at 3. A null detach throws here and is caught by ValidateSubTest's handler.
            for (; pacTime + pacInterval < detach.dStartTime; pacTime += pacInterval)
            {
                var tempvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                    QIPingMessageType.iVrect,
                    pacTime + pacInterval,
                    0.002);
                Vrect_K += tempvalue;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Expert_Mode, $"vrect_K: {tempvalue} at {pacTime}");
                count++;
            }
            // If no step fits before detach, count is 0 and the double division gives NaN, so the
            // comparison below fails and the result is tTestFailed.
            Vrect_K /= count;

            if (Math.Abs(Vrect_K - Vrect_0) <= 0.1)
            {
                itest1.UpdateTestResult(TestResult.tTestSuccess);
                itest1.UpdateTestDesc(string.Format("The averaged rectified voltage level Vrect_[k]: {0}V is within ±100mV of Vrect_0: {1}V", Vrect_K, Vrect_0));
            }
            else
            {
                itest1.UpdateTestResult(TestResult.tTestFailed);
                itest1.UpdateTestDesc(string.Format("The averaged rectified voltage level Vrect_[k]: {0}V is not within ±100mV of Vrect_0: {1}V", Vrect_K, Vrect_0));
            }
        }
    }
}
