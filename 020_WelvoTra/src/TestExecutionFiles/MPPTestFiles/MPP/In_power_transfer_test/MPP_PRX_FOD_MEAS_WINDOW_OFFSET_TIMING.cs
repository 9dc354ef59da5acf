/*
 * Captures receiver messages from the tester during power transfer and checks two things: the
 * Configuration packet must report a 32 ms measurement window with a 16 ms offset, and the
 * negotiated power must lie between 5 and 15. ExecuteTestcase starts the service and runs the
 * sub-test only for a selected case. It then waits for messages and stores them in one
 * QIvalidationhelper. ValidateTest passes the first helper to ValidateSubTest. That method needs
 * both assertion stages to pass before it checks the packets, and its finally block folds both
 * sub-results into the case result.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    public class MPP_PRX_FOD_MEAS_WINDOW_OFFSET_TIMING : TCExecutionAbstract
    {
        /// <summary>
        /// Assertion records copied from the captured test parameters in ValidateSubTest, and read
        /// only inside that method.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;

        public MPP_PRX_FOD_MEAS_WINDOW_OFFSET_TIMING()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            qIvalidationhelpers = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = false;
        }
        public override void PreExecutionCheck()
        {
        }
        public override bool  ExecuteTestcase()
        {
            bool bReturnStatus = false;

            ObjComm.Start_Service(testCase.TestId, null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                AppFrameWork.CoilType coilTtype = AppFrameWork.CoilType._v2_TestMPPPass_FSK;

                // The wait grows with the number of selected test cases: with three selected it is
                // three times the per-case constant.
                int waitTimeInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

                ObjComm.startTestCase_MPP(2, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.MPLA_CHECK_25W);

                ObjComm.waitforvalidMsgs(10, waitTimeInSec, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_PRX_FOD_MPLA_PARAM_CHECK, coilTtype));
            }

            // This runs even when the case is not selected, so the Start_Service at the top is
            // always paired with a stop.
            ObjComm.Stop_Service(testCase.TestId,null,false);

            return bReturnStatus;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            bool bReturnStatus = false;

            // Only ExecuteTestcase adds a helper, and only for a selected case, so an empty list
            // means nothing was captured and the result becomes Aborted.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);


                // ValidateSubTest has already written the combined sub-results into
                // TestResultObject through UpdateMainTestRes, and this passes that result back
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);

                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return bReturnStatus;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bReturnStatus = false;

            QITestResult itest = new QITestResult("Validate PTx Negotiated power", 1);
            QITestResult itest1 = new QITestResult("Validate Configuration packet", 2);

            try
            {
                int MIN_NEGOTIATED_PWR = 5;
                int MAX_NEGOTIATED_PWR = 15;

                int start_index = 0;
                // start_index goes by ref through both assertion checks, so the later searches
                // begin at whatever index those checks leave; stop_index bounds every search.
                int stop_index = QiPktData.tcParams.TestStopInd;

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                //Validate the assertion stage
                bool ret_res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest, _128kHzAssertion, ref start_index, "128kHz", true);
                // An assertion failure returns at once, but the finally block still reports itest
                // and itest1, with itest1 left as constructed.
                if (!ret_res)
                    return bReturnStatus;
                ret_res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest, _360kHzAssertion, ref start_index, "360kHz", true);
                if (!ret_res)
                    return bReturnStatus;

                //Config packet check
                this.VerifyCFGPkt(itest1, QiPktData, start_index, stop_index);

                // Negotiated power must lie in 5 to 15. VerifyCFGPkt took start_index by value, so
                // this check starts from the same index as the Configuration search.
                ObjComm.obj_MPPhelper.ValNegoLoadInEacpPkt(ref start_index, stop_index, QiPktData.allmgs, MIN_NEGOTIATED_PWR, MAX_NEGOTIATED_PWR, itest, out _, ValidateValue: true);

                
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + Ex);
            }

            finally
            {
                // This runs on normal end, early return and exception alike, so both sub-results
                // always reach testobj.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest, itest1 });
            }
            return bReturnStatus;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
           
        }
        /// <summary>
        /// Looks up a Configuration message between the two indexes. It records the window size and
        /// offset as measurements before judging them, so the values are logged even when they
        /// fail. A missing packet gives Aborted with an [INC] note, and an exception is only logged
        /// and leaves itest unchanged.
        /// </summary>
        private void VerifyCFGPkt(QITestResult itest, QIvalidationhelper QiPktData, int start_index, int stop_index)
        {
            try
            {
                QIMsg info_msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Configuration, start_index, stop_index, false, MsgCategory.MPT);

                if (info_msg != null)
                {
                    double dWindSize = ObjComm.obj_MPPhelper.GetQIdecodedElement(info_msg.iMsgElements, MsgDecodedEnum.Window_size_ms).DecodedVal;
                    double dWindOffset = ObjComm.obj_MPPhelper.GetQIdecodedElement(info_msg.iMsgElements, MsgDecodedEnum.Window_offset_ms).DecodedVal;

                    //add PRx measurements
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.RX_MEASUREMENT_WINDOW_SIZE_PING_STAGE, info_msg.dStartTime, dWindSize, Measurement_Unit.Second, Measurement_Unit_Prefix.MILLI));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.RX_MEASUREMENT_WINDOW_OFFSET_PING_STAGE, info_msg.dStartTime, dWindOffset, Measurement_Unit.Second, Measurement_Unit_Prefix.MILLI));

                    // This is an exact comparison of the decoded values: 32 ms with 16 ms passes,
                    // while 32 ms with 20 ms, or 31.5 ms with 16 ms, fails.
                    if (dWindSize == 32 && dWindOffset == 16)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);

                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, info_msg, "Configuration found at " + StaticHelpers.FormatTime(info_msg.dStartTime, Units.SECONDS) + "\n" + string.Format("Measured value: Window size: {0}ms, Window offset: {1}ms.", dWindSize, dWindOffset));

                }
                else
                {
                    itest.UpdateTestResult(TestResult.Aborted);
                    itest.UpdateTestDesc("[INC] PRx failed to send configuration packet", -1);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> " + System.Reflection.MethodBase.GetCurrentMethod().Name + Ex);
            }
        }

    }
}
