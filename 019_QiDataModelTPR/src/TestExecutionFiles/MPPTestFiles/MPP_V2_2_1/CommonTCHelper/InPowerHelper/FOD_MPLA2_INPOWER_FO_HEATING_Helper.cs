/*
 * Checks a heating scenario in which the tester raises temperature during power transfer. It looks
 * up the last Test_Setup assertion, the power-transfer phase entered with a PLA_2 request, and the
 * temperature-info assertion. A missing phase fails the test at once. After the offset and
 * abrupt-removal checks, MPP_Helper compares the temperature information against thresholdTemp.
 * The abrupt-removal check can end validation early.
 */
using QiDataResultsModel;
using AppFrameWork;
using TelroTraTPR;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.InPowerHelper
{
    public class FOD_MPLA2_INPOWER_FO_HEATING_Helper
    {

        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }

        /// <summary>
        /// Passed unchanged as the limit to CheckTempInfoAssertion, so it must be set before
        /// TR1ValidateTemperatureLimit runs.
        /// </summary>
        public double thresholdTemp { get; set; }
        public void TR1ValidateTemperatureLimit(QIvalidationhelper QiPktData, QITestResult itest1, List<Measurement> m_MeasurementObj=null)
        {
            var TestSetup = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.Test_Setup);
            var PT360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.PLA_2_Power_Level_Change_Request, 0);
            AssersionMsg tempInformation = ObjComm.obj_MPPhelper.GetTempinfoassertion(QiPktData);

            if (PT360 == null)
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestDesc("BSUT unable to enter Power transfer phase with at least one PLA_2 packet", -1);
                return;
            }

            if (GetPOffsetValue(QiPktData, PT360, itest1))
            {
                return;
            }

            if (IsdeatchObserved(tempInformation, QiPktData, itest1, PT360))
            {
                return;
            }
            ObjComm.obj_MPPhelper.CheckTempInfoAssertion(tempInformation, itest1, TestSetup, thresholdTemp,m_MeasurementObj);
        }

        double expectedOffsetValue = 101.00;
        /// <summary>
        /// Only assertions starting strictly after the first packet of the power-transfer phase
        /// count, so an MPP_Offset logged earlier marks the result FAIL.
        /// </summary>
        private bool GetPOffsetValue(QIvalidationhelper QiPktData, QIPhaseControl PT360, QITestResult itest1)
        {
            bool value = false;
            var POffsetMsg = QiPktData.FWassersionMsgs.Find(x => x.dStartTime > PT360.qIMsgs.First().dStartTime && x.msgType == MsgType.MPP_Offset);
            if (POffsetMsg == null)
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestDesc("TPR unable to apply offset", -1);
            }
            return value;
        }

        /// <summary>
        /// Runs its search only when no temperature-info assertion exists. A Test_Stop assertion
        /// plus a PCAL packet between the start of power transfer and that stop counts as abrupt
        /// power removal; the result is marked FAIL and true is returned so the caller skips the
        /// temperature comparison.
        /// </summary>
        private bool IsdeatchObserved(AssersionMsg tempInfo, QIvalidationhelper QiPktData, QITestResult itest1, QIPhaseControl PT360)
        {
            bool value = false;
            if (tempInfo == null)
            {
                var TestStop = QiPktData.FWassersionMsgs.Find(x => x.testStatus == TestStatus.Test_Stop);
                if (TestStop != null)
                {
                    // Both bounds are strict. With power transfer starting at 5 s and Test_Stop at
                    // 30 s, a PCAL at 12 s matches, but one at exactly 30 s does not.
                    var PCAL = QiPktData.qIMsgs.FindLast(x => x.msgType == MsgType.PCAL && x.dStartTime < TestStop.dStartTime && x.dStartTime > PT360.qIMsgs.First().dStartTime);
                    if (PCAL != null)
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        itest1.UpdateTestDesc("BSUT removes power abruptly, verify setup and rerun", -1);
                        value = true;
                        return value;
                    }
                }
            }
            return value;
        }
    }
}
