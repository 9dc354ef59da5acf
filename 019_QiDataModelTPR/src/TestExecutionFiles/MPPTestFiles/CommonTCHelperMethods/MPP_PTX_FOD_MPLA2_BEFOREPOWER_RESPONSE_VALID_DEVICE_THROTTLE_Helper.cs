/*
 * Checks a recorded power-transfer log for a case where, after a PRECT/PPR offset is applied, the
 * PTx should remove the power signal and throttle while answering PLA_2 packets with NAK.
 * ValidateSubTest finds the 360 power-transfer phase and the first CTRL_IDEAL_SETTING assertion,
 * then runs TR_1 and then TR_2, and each fills in its own QITestResult. TR_1 looks for a CEP
 * message after the offset assertion. TR_2 gathers the NAK-answered PLA_2 packets after the offset
 * and asks the MPP helper for a throttle count. Both results are added to _testobj in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using Newtonsoft.Json;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    public class MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_Helper
    {
        /// <summary>
        /// ObjComm supplies obj_MPPhelper, which does the phase lookup, packet collection, throttle
        /// counting and report mapping; it and the other three properties are dereferenced without
        /// null checks, so all must be assigned before ValidateSubTest runs.
        /// </summary>
        internal QI_TesterCommCfg ObjComm { get; set; }
        internal QIvalidationhelper QIPktData { get; set; }
        internal TestCaseDetails _testCase { get; set; }
        internal QITestResult _testobj { get; set; }
        /// <summary>
        /// Method to Write Logics to verify 
        /// Verify if PTx throttles when sending NAK responses to PLA_2 
        /// after PTx applied the Offset with Hi XC 
        /// </summary>
        /// <returns>Execution status of Test Sub case</returns>
        public bool ValidateSubTest()
        {
            // Both results are built before the try block so that the finally clause can add them
            // even when a lookup throws before either check has run.
            QITestResult itest1 = new QITestResult(String.Format("{0} : {1}", _testCase.TestDetailsfromSpecVersion._testID,
                                 "Verify PTx removes the Power Signal"), 1);
            QITestResult itest2 = new QITestResult(String.Format("{0} : {1}", _testCase.TestDetailsfromSpecVersion._testID,
                                  "Verify PLA_2 response and PTx throttles while sending NAK "), 2);
            QIPhaseControl qIPhase_PTx_Power_Transfer; AssersionMsg XCEIdealLogid;
            try
            {
                qIPhase_PTx_Power_Transfer = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QIPktData);
                // Find returns the first CTRL_IDEAL_SETTING assertion in list order, or null; TR_1
                // uses its message index as the lower bound when it searches for the offset.
                XCEIdealLogid = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.CTRL_IDEAL_SETTING);
                TR_1VerifyPowerSignalRemoval(QIPktData, qIPhase_PTx_Power_Transfer, XCEIdealLogid, itest1);
                // TR_2 still runs when TR_1 logs a missing prerequisite, because each method
                // catches its own exceptions; it looks up the offset itself and does not use the
                // ideal-setting assertion.
                TR_2VerifyPLA_2Response_NAK_throttle(QIPktData, qIPhase_PTx_Power_Transfer, itest2);
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorOnly, MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
            finally
            { _testobj.AddTest(new List<QITestResult>() { itest1, itest2 }, true); }
            return false;
        }
        /// <summary>
        /// Method to Write Logics to verify Either PTx removes the power signal during the Power Transfer phase after the device applies offset.
        /// </summary>
        /// <param name="QiPktData">QI Controller Data Object</param>
        /// <param name="itest1">Test Result Object</param>
        /// <returns>Execution Status of Sub Case</returns>
        public bool TR_1VerifyPowerSignalRemoval(QIvalidationhelper QiPktData, QIPhaseControl qIPhase_PT_360, AssersionMsg XCE_Ideal, QITestResult itest1)
        {
            bool rTType;
            try
            {
                AssersionMsg PrectConfigMsg = null;
                QIMsg qimsg = null;
                // Only an offset assertion whose index is strictly greater than the ideal
                // setting's is used: with the ideal assertion at 40 and offsets at 30 and 55, the
                // one at 55 is chosen.
                if (XCE_Ideal != null)
                    PrectConfigMsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.PRECTPPR_OFFSET && x.iMsgInd > XCE_Ideal.iMsgInd);
                if (qIPhase_PT_360 != null)
                {
                    // When PrectConfigMsg is null, the lifted comparison with a null start time is
                    // false for every message, so qimsg stays null; otherwise it is the first CEP
                    // starting after the offset.
                    qimsg = QiPktData.qIMsgs.Find(x => x.dStartTime > PrectConfigMsg?.dStartTime && x.msgType == MsgType.CEP);
                }
                // Prerequisites are checked in the order phase, ideal setting, offset; the first
                // one missing is tagged TagTestLog, and only a missing CEP after the offset is
                // tagged TagFailed.
                if (qIPhase_PT_360 == null)
                {
                    itest1.UpdateTestResult(TestResult.TagTestLog); itest1.UpdateTestDesc("PTx Failed to enter power transfer phase", -1);
                }
                else if (XCE_Ideal == null)
                {
                    itest1.UpdateTestResult(TestResult.TagTestLog); itest1.UpdateTestDesc("Control Error stabilization did not occurred", -1);
                }
                else if (PrectConfigMsg == null)
                {
                    itest1.UpdateTestResult(TestResult.TagTestLog); itest1.UpdateTestDesc("PRECT/PPR offset configuration does not happened, Verify setup and rerun", -1);
                }
                else if (qimsg == null)
                {
                    itest1.UpdateTestResult(TestResult.TagFailed); itest1.UpdateTestDesc("PTx does not remove the power signal", -1);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.TagPassed);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qimsg, "PTx removed the power signal during the PT phase");
                }
                rTType = false;
                return rTType;
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorOnly, "TR1_VerifyPowerSignalRemoval" + ex?.ToString()); }
            rTType = false;
            return rTType;
        }
        /// <summary>
        /// Method to Write Logics to verify
        /// PTx throttles while sending NAK responses to PLA_2 After PTx applied the Offset with Hi XC 
        /// </summary>
        /// <param name="QiPktData">Pkt Data</param>
        /// <param name="qIPhase_PT_360">Power Transfer Phase object</param>
        /// <param name="itest2">Test Result Object</param>
        /// <returns>Execution Status of Sub Case</returns>
        public bool TR_2VerifyPLA_2Response_NAK_throttle(QIvalidationhelper QiPktData, QIPhaseControl qIPhase_PT_360, QITestResult itest2)
        {
            bool rTType = false;
            List<QIMsg> PLA_2_Response = new List<QIMsg>();
            List<MPP_Helper.ThrottleData> PLA_2_ThrotlePowerList;
            int npla_2_throttle;
            try
            {
                // The first PRECTPPR_OFFSET assertion in the list is taken here, with no
                // requirement that it follow the ideal setting.
                AssersionMsg XCE_Ideal = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.PRECTPPR_OFFSET);
                if (XCE_Ideal != null)
                {
                    // PLA_2 packets answered with NAK, counted from the offset's message index
                    // onward.
                    PLA_2_Response = ObjComm.obj_MPPhelper.TakeAllExpectedPacketsForExpectedResponse(qIPhase_PT_360.qIMsgs,
                                   MsgType.Power_Loss_Accounting_2, MsgType.NAK, XCE_Ideal.iMsgInd);
                }
                // The count is computed even when the list is still empty; only the returned count
                // decides the result below.
                npla_2_throttle = ObjComm.obj_MPPhelper.PLA_2_Throttling(PLA_2_Response, out PLA_2_ThrotlePowerList);
                if (XCE_Ideal == null)
                {
                    itest2.UpdateTestResult(TestResult.TagTestLog); itest2.UpdateTestDesc("Offset not applied in PLA_2 packets", -1);
                }
                else if (PLA_2_Response?.Count == 0)
                {
                    // This branch is reached only when an offset exists but no PLA_2 packet after
                    // it drew a NAK; the list cannot be null because it starts empty.
                    itest2.UpdateTestResult(TestResult.TagFailed); itest2.UpdateTestDesc("PLA_2 did not receive a NAK response after applying the offset", -1);
                }
                else if (npla_2_throttle <= 0)
                {
                    // A count of zero or less fails; the mapping runs from the first NAK-answered
                    // packet's start time to the last one's stop time.
                    itest2.UpdateTestResult(TestResult.TagFailed);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, PLA_2_Response.FirstOrDefault().iMsgInd, PLA_2_Response.FirstOrDefault().dStartTime,
                                PLA_2_Response.LastOrDefault().dStopTime, "PTx did not throttle while sending NAK to PLA_2 packets");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.TagPassed);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, PLA_2_Response.FirstOrDefault().iMsgInd, PLA_2_Response.FirstOrDefault().dStartTime, 
                                PLA_2_Response.LastOrDefault().dStopTime,
                                "PTx throttled while sending NAK to PLA_2 packets");
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorOnly, MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
            // rTType stays false on every path, so the outcome is read from itest2, not from the
            // return value.
            return rTType;
        }
    }
}
