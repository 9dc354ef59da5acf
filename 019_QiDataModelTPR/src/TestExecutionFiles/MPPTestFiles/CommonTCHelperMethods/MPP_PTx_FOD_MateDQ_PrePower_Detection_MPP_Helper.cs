/*
 * Checks the T_FO temperature measurement in the 360 kHz MPP power transfer phase. ValidateSubTest
 * delegates to ValidateTR2, and its finally block adds the result even when an exception occurs.
 * ValidateTR2 needs the power transfer phase, then a control-stabilized assertion unless
 * is2_3_testcase is set, and then compares the hot-temperature assertions against _thresholdTemp.
 */
using System;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    class MPP_PTX_FOD_MATEDQ_PREPOWER_DETECTION_MPP_Helper
    {
        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }
        public TestCaseDetails _testCase { get; set; }
        public QITestResult _testobj { get; set; }

        /// <summary>
        /// Passed unchanged to CheckTempInfoAssertion as the temperature limit.
        /// </summary>
        internal double _thresholdTemp { get; set; }

        /// <summary>
        /// When true, a missing control-stabilized assertion does not stop the temperature check.
        /// </summary>
        internal bool is2_3_testcase { get; set; }
        public bool ValidateSubTest()
        {
            bool qiTestRst = false;
            QITestResult ValidateTFO = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify T_FO measurement throughout the test case", 2);
            try
            {
                ValidateTR2(ValidateTFO, QiPktData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                 _testobj.AddTest(ValidateTFO);
                // -1 means no X_FO,max was recorded, so no description is added.
                if (LordeLix.QIHelper.x_FO_max != -1) _testobj.UpdateTestDesc(string.Format("Recorded X_FO,max is {0}mm", LordeLix.QIHelper.x_FO_max), -1);
            }
            return qiTestRst;
        }

        /// <summary>
        /// Returns true when no PTx_Assertion_DPCalError assertion exists or the assertion list is
        /// null, and false when one is found.
        /// </summary>
        private bool CheckIfDPCalErrorInSeq(QIvalidationhelper QiPktData)
        {
            bool error = false;
            AssersionMsg assersionMsg = QiPktData.FWassersionMsgs?.Find(x => x.msgType == MsgType.PTx_Assertion_DPCalError);
            if (assersionMsg is null)
            {
                error = true;
            }
            else
            {
                error = false;
            }
            return error;
        }

        private void ValidateTR2(QITestResult itest1,QIvalidationhelper QiPktData)
        {
            AssersionMsg controlStabilized = null;
            QIPhaseControl pTPhase360 = null;
            // Uses the latest hot-temperature assertion in the capture.
            AssersionMsg hotTempSpecified = QiPktData.FWassersionMsgs.FindLast(z => z.msgType == MsgType.PTx_Assertion_TFOHotTemp);
            AssersionMsg hotTempUpdated = ObjComm.obj_MPPhelper.GetTempinfoassertion(QiPktData);
            if ((pTPhase360 = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase)) == null)
            {
                itest1.UpdateTestResult(TestResult.NotTested);
                itest1.UpdateTestDesc("TPR unable to find 360kHz Power transfer phase sequence", -1);
            }
            else if ((controlStabilized = VerifyControlStabilization(QiPktData, pTPhase360)) == null && !is2_3_testcase)
            {
                itest1.UpdateTestResult(TestResult.NotTested);
                itest1.UpdateTestDesc("Power control not stabilized", -1);
            }
            else 
            {
                ObjComm.obj_MPPhelper.CheckTempInfoAssertion(hotTempUpdated, itest1, hotTempSpecified, _thresholdTemp, _testCase.m_MeasurementObj);
            }
                                          
        }

        private AssersionMsg VerifyControlStabilization(QIvalidationhelper QiPktData, QIPhaseControl PTphase360)
        {
            AssersionMsg FODStatusRspAfterTestStablize = null;
            // Only assertions starting after the first message of the phase count; First throws if
            // the phase has no messages.
            FODStatusRspAfterTestStablize = QiPktData.FWassersionMsgs.FirstOrDefault(x => x.dStartTime > PTphase360.qIMsgs.First().dStartTime && x.msgType == MsgType.PTx_Assertion_ControlStabilized);
            return FODStatusRspAfterTestStablize;
        }
       
    }
}
