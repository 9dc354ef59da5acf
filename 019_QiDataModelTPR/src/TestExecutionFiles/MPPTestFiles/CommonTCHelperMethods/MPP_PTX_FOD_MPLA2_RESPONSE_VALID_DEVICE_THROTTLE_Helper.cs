/*
 * Evaluates a logged power-transfer session in which the PTx applies a PRECT/PPR offset and is
 * then expected to cut the power signal and throttle while NAKing PLA_2 packets. ValidateSubTest
 * locates the 360 power-transfer phase and the first CTRL_IDEAL_SETTING assertion, then calls TR_1
 * and TR_2 in sequence, and each updates one QITestResult. TR_1 passes when a CEP message appears
 * after the offset assertion. TR_2 passes when the MPP helper reports a positive throttle count
 * over the NAK-answered PLA_2 packets that follow the offset. A finally block adds both results to
 * _testobj.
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
    public class MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_THROTTLE_Helper
    {
        /// <summary>
        /// All four properties are read without null checks, so they must be assigned before
        /// ValidateSubTest is called; ObjComm.obj_MPPhelper does the packet searches and report
        /// mapping.
        /// </summary>
        internal QI_TesterCommCfg ObjComm { get; set; }
        internal QIvalidationhelper QIPktData { get; set; }
        internal TestCaseDetails _testCase { get; set; }
        internal QITestResult _testobj { get; set; }
        /// <summary>
        /// Method to Write Logics to verify 
        /// Verify if PTx throttles the power when sending NAK responses to PLA_2 
        /// after PTx applied the Offset with Hi XC 
        /// </summary>
        /// <returns>Execution status of Test Sub case</returns>
        public bool ValidateSubTest()
        {
            // The results exist before the try so the finally block can record both, even when an
            // exception cuts the checks short.
            QITestResult itest1 = new QITestResult(String.Format("{0} : {1}", _testCase.TestDetailsfromSpecVersion._testID,
                                 "Verify PTx removes the Power Signal"), 1);
            QITestResult itest2 = new QITestResult(String.Format("{0} : {1}", _testCase.TestDetailsfromSpecVersion._testID,
                                  "Verify PLA_2 response and PTx throttles while sending NAK "), 2);
            QIPhaseControl qIPhase_PTx_Power_Transfer; AssersionMsg XCEIdealLogid;
            try
            {
                qIPhase_PTx_Power_Transfer = ObjComm.obj_MPPhelper.verify360PTPhase(itest1,QIPktData);
                // The first CTRL_IDEAL_SETTING assertion, or null when there is none; TR_1
                // searches for the offset only after its message index.
                XCEIdealLogid = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.CTRL_IDEAL_SETTING);
                TR_1VerifyPowerSignalRemoval(QIPktData, qIPhase_PTx_Power_Transfer, XCEIdealLogid, itest1);
                // Because TR_1 swallows its own exceptions, TR_2 always runs next and does its own
                // offset lookup instead of reusing XCEIdealLogid.
                TR_2VerifyPLA_2Response_NAK_throttle(QIPktData,qIPhase_PTx_Power_Transfer, itest2);
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorOnly, MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
            finally
            { _testobj.AddTest(new List<QITestResult>() { itest1, itest2 }, true); }
            // The returned value is false whatever the checks find; the outcomes are held in
            // itest1 and itest2.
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
            bool rTType=false;
            try
            {
                AssersionMsg PrectConfigMsg = null;
                QIMsg qimsg = null;
                // The offset must come strictly after the ideal setting: with the ideal assertion
                // at index 12 and offsets at 10 and 20, PrectConfigMsg is the one at 20.
                if (XCE_Ideal != null)
                    PrectConfigMsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.PRECTPPR_OFFSET && x.iMsgInd > XCE_Ideal.iMsgInd);
                if (qIPhase_PT_360 != null)
                {
                    // With no offset found, comparing against a null start time is false for every
                    // message, so no CEP can match and qimsg remains null.
                    qimsg = QiPktData.qIMsgs.Find(x => x.dStartTime > PrectConfigMsg?.dStartTime && x.msgType == MsgType.CEP);
                }
                // The first missing prerequisite (phase, then ideal setting, then offset) is
                // reported as TagTestLog; the result is TagFailed only when all three exist and no
                // CEP follows the offset.
                if (qIPhase_PT_360 == null)
                {
                    itest1.UpdateTestResult(TestResult.TagTestLog); itest1.UpdateTestDesc("PTx Failed to enter power transfer phase",-1);
                }
                else if (XCE_Ideal == null)
                {
                    itest1.UpdateTestResult(TestResult.TagTestLog); itest1.UpdateTestDesc("Control Error stabilization did not occured",-1);
                }
                else if (PrectConfigMsg == null)
                {
                    itest1.UpdateTestResult(TestResult.TagTestLog); itest1.UpdateTestDesc("PRECT/PPR offset configuration does not happened, Verify setup and rerun",-1);
                }
                else if (qimsg == null)
                { 
                    itest1.UpdateTestResult(TestResult.TagFailed); itest1.UpdateTestDesc("PTx does not remove the power signal",-1);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.TagPassed); 
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, qimsg, 
                                        "PTx removed the power signal during the PT phase");
                }
                return rTType;
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorOnly, "TR1_VerifyPowerSignalRemoval" + ex?.ToString()); }
            return rTType;
        }
        /// <summary>
        /// Method to Write Logics to verify
        /// PTx throttles the power while sending NAK responses to PLA_2 After PTx applied the Offset with Hi XC 
        /// </summary>
        /// <param name="QiPktData">Pkt Data</param>
        /// <param name="qIPhase_PT_360">Power Transfer Phase object</param>
        /// <param name="itest2">Test Result Object</param>
        /// <returns>Execution Status of Sub Case</returns>
        public bool TR_2VerifyPLA_2Response_NAK_throttle(QIvalidationhelper QiPktData, QIPhaseControl qIPhase_PT_360, QITestResult itest2)
        {
            bool rTType = false;
            List<QIMsg> PLA_2_Response=new List<QIMsg>();
            List<MPP_Helper.ThrottleData> PLA_2_ThrotlePowerList;
            int npla_2_throttle;
            try
            {
                // This search takes the first PRECTPPR_OFFSET assertion in the list, whatever its
                // position relative to the ideal setting.
                AssersionMsg XCE_Ideal = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.PRECTPPR_OFFSET);
                // If an offset exists but qIPhase_PT_360 is null, reading qIMsgs throws, the catch
                // logs the error, and itest2 keeps no verdict from this method.
                if (XCE_Ideal != null)
                {
                    // NAK-answered PLA_2 packets from the offset index onward form the set checked
                    // for throttling.
                    PLA_2_Response = ObjComm.obj_MPPhelper.TakeAllExpectedPacketsForExpectedResponse(qIPhase_PT_360.qIMsgs,
                                    MsgType.Power_Loss_Accounting_2, MsgType.NAK, XCE_Ideal.iMsgInd);
                }
                // PLA_2_Throttling runs even on an empty list; the branches below use only its
                // returned count.
                npla_2_throttle = ObjComm.obj_MPPhelper.PLA_2_Throttling(PLA_2_Response, out PLA_2_ThrotlePowerList);
              
                if (XCE_Ideal == null)
                {
                    itest2.UpdateTestResult(TestResult.TagTestLog); itest2.UpdateTestDesc("Offset not applied in PLA_2 packets",-1);
                }
                else if (PLA_2_Response?.Count == 0)
                {
                    // The list starts empty, so with an offset present this means no PLA_2 packet
                    // after the offset index was answered with NAK.
                    itest2.UpdateTestResult(TestResult.TagFailed); itest2.UpdateTestDesc("PLA_2 did not receive a NAK response after applying the offset.",-1);
                }
                else if (npla_2_throttle <= 0)
                {
                    itest2.UpdateTestResult(TestResult.TagFailed);
                    // The failed result maps to the span from the first NAK-answered packet's
                    // start time to the last packet's stop time, keyed by the first packet's
                    // message index.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, PLA_2_Response.FirstOrDefault().iMsgInd, 
                                PLA_2_Response.FirstOrDefault().dStartTime, PLA_2_Response.LastOrDefault().dStopTime,
                                "PTx did not throttle while sending NAK to PLA_2 packets");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.TagPassed);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, PLA_2_Response.FirstOrDefault().iMsgInd,
                                PLA_2_Response.FirstOrDefault().dStartTime, PLA_2_Response.LastOrDefault().dStopTime,
                                "PTx throttled while sending NAK to PLA_2 packets");
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorOnly, MethodBase.GetCurrentMethod().Name + " : " + ex.Message); }
            // rTType is assigned false at declaration and never changed.
            return rTType;
        }
        
    }
}
