/*
 * Checks that a 360 kHz power transfer delivers a Prect of at least 14.7 W after power control
 * stabilises. ValidateSubTest first finds the power transfer phase and the first stabilisation
 * assertion. TR1ValidatePrect then looks the phase up again and reads Prect from a PLA_2 packet
 * after that assertion through obj_MPPhelper, and validatePrect grades the value and records the
 * measurement. Only one sub-result, numbered 2, is produced, and it is merged into _testobj in a
 * finally block, so it is kept even when an exception is logged.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_GUARANTEED_POWER_15W_Helper
    {
        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }
        public TestCaseDetails _testCase { get; set; }
        public QITestResult _testobj { get; set; }

        public bool ValidateSubTest()
        {
            var status = false;
            QITestResult itest2 = new QITestResult($"{_testCase.TestDetailsfromSpecVersion._testID} : Calculate Prect", 2);
            QIPhaseControl _360KPT = null;
            AssersionMsg _XCEIDDLE = null;
            // Besides filling the two refs, this call can mark _testobj itself Invalid when more
            // than one stabilisation assertion exists, and the Prect check below still runs.
            GettheXCEIdlePkts(_testobj, ref _360KPT, ref _XCEIDDLE, QiPktData);

            // The minimum Prect in watts, and the comparison in validatePrect includes this value.
            var tolerance = 14.7;
            var prect = -1.0;
           var PrectString = "Prect";
            // for TR1
            try
            {
                TR1ValidatePrect(QiPktData, itest2, ref _360KPT, ref _XCEIDDLE, ref prect, tolerance, _testobj, PrectString);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name}" + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(_testobj, new List<QITestResult>() { itest2 });
            }
            return status;
        }
        private void TR1ValidatePrect(QIvalidationhelper QiPktData, QITestResult itest, ref QIPhaseControl PT360, ref AssersionMsg XCEIdeal, ref double prect, double tolerance, QITestResult testobj, string PrectString)
        {
            QIMsg dataPkt = null;
            // The assignment replaces the phase found by GettheXCEIdlePkts with the one from
            // Get360KhzExpectedphase before the null test.
            if ((PT360 = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QiPktData.QIPhaseControl, Phase_Type.Ext_PT)) == null)
            {
                itest.UpdateTestResult(TestResult.Invalid);
                itest.UpdateTestDesc("TPR unable to find 360kHz Power transfer phase sequence");
                return;
            }
            if (XCEIdeal == null)
            {
                itest.UpdateTestResult(TestResult.Invalid);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, PT360.qIMsgs.FirstOrDefault(), "Power control was not stabilized");
                return;
            }
            // When the helper cannot supply a PLA_2 Prect, this method returns without touching
            // itest, and dataPkt and prect are used only after success.
            if (!ObjComm.obj_MPPhelper.GetPLA_2_Prect_afterXCEIdeal(XCEIdeal, PT360.qIMsgs, ref dataPkt, ref prect, itest))
            {
                return;
            }
            validatePrect(prect, tolerance, itest, dataPkt,PrectString);

        }
        /// <summary>
        /// Since the test is prect ≥ tolerance, 14.7 W passes and 14.69 W fails.
        /// </summary>
        private void validatePrect(double prect, double tolerance, QITestResult itest1, QIMsg PLAAftrXCEIdeal,string PrectString)
        {
            if (prect >= tolerance)
            {
                itest1.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
            }
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, PLAAftrXCEIdeal, $"The measured Prect is {prect}W. Limits [{PrectString} ≥ {tolerance}W]");
            this._testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP_Prect, PLAAftrXCEIdeal.dStartTime.ToString(), prect, Measurement_Unit.Watt, Measurement_Unit_Prefix.None));

        }
        private void GettheXCEIdlePkts(QITestResult testObj, ref QIPhaseControl PT360, ref AssersionMsg _1stXCEIdeal, QIvalidationhelper QiPktData)
        {
            PT360 = ObjComm.obj_MPPhelper.verify360PTPhase(testObj, QiPktData, false, MsgType.EXTPLT360_PT);

            if (PT360 != null)
            {
                // Both MPP_PTx and XCE_IDEAL assertions count as stabilisation, and only the first
                // one in list order is kept.
                var filteredAssersions = QiPktData.FWassersionMsgs.Where(x => x.msgType == MsgType.MPP_PTx || x.msgType == MsgType.XCE_IDEAL).ToList();

                if (filteredAssersions.Count > 0)
                    _1stXCEIdeal = filteredAssersions[0];

                if (filteredAssersions.Count > 1)
                {
                    testObj.UpdateTestResult(TestResult.Invalid);
                    testObj.UpdateTestDesc("Power control stabilized more than the expected occurance,throughout the execution of test");
                }

            }

        }
    }
}
