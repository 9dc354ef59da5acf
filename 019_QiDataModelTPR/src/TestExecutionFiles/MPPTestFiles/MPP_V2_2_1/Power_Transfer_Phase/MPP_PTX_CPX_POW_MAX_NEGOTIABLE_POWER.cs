/*
 * Checks the maximum negotiable power a PTx reports. Validation first calls
 * VerifyEcapcalibnotSupport; when that call returns true, only the ECAP sub-result is reported.
 * Otherwise it finds the POW phase that contains CAL_COMMIT_REQ and checks the CAL_OP_RSP status
 * there. Once power stabilises in that phase, it finds the last Get Request for PTx Extended
 * Capabilities and checks the ECAP fields of the response against 15. The phase found by the
 * calibration step is passed to the ECAP step, so the two must run in that order.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Power_Transfer_Phase
{
    // POW.MAX_NEGOTIABLE_POWER 
    class MPP_PTX_CPX_POW_MAX_NEGOTIABLE_POWER : TCExecutionAbstract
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
            bool bres = false;
            ObjComm.Start_Service(testCase.TestId);
            //Test Selected
            if (testCase.TestResultObject.m_IsSelected)
            {

                CoilType nCoilIndexToTest = CoilType.CTS600342_r2_5_31uH_with_20h_cable_ITECOM_000101_05___Spiral_6;
                // The first argument is 4 for this case; the coil and the Power_Transfer phase
                // match the calibration tests.
                ObjComm.startTestCase_MPP_25W(4, nCoilIndexToTest, MPP_TestCase_Phase_25W.Power_Transfer);

                ObjComm.Pol_UserInteractions(TestAction.POWER_ON, CoilType.CTS600442_r1_5_61uH_with_18h_cable_ITECOM_000101_05___Spiral_3);
                ObjComm.Pol_UserInteractions(TestAction.PLACE, nCoilIndexToTest);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()
                , ComplianceSubtestEnum.MPP_PTX_CPX_POW_MAX_NEGOTIABLE_POWER, nCoilIndexToTest));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return bres;
        }
        public override bool ValidateTest()
        {
            bool bres = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bres;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ecapnotsupported = false;
            // Both sub-results are created before the try block; finally reports itest2 ahead of
            // itest1 when both are kept.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ECAP payload", 2);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_OP_RSP[Status = ACCEPTED(0)]", 2);
            try
            {
                // Receives the raw message list, itest1, true and 15; when it returns true, the
                // calibration and ECAP checks are skipped.
                ecapnotsupported = ObjComm.obj_MPPhelper.VerifyEcapcalibnotSupport(QiPktData.qIMsgs, itest1, true, 15);
                if (!ecapnotsupported)
                {
                    // Returns null when no POW phase with CAL_COMMIT_REQ exists; the ECAP step
                    // then marks itest1 as Error.
                    QIPhaseControl MPP_PT_Phase = Validate__Delta_Ploss_CAL(QiPktData, itest2);
                    Validate__ECAP_AfterPowerstablises(QiPktData, itest1, MPP_PT_Phase);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + e.Message);
            }
            finally
            {
                // If an exception leaves ecapnotsupported false, both sub-results are reported in
                // whatever state they reached.
                if (ecapnotsupported)
                    testobj.AddTest(itest1, true);
                else
                    testobj.AddTest(new List<QITestResult> { itest2, itest1 }, true);
            }
            return false;
        }
        private void Validate__ECAP_AfterPowerstablises(QIvalidationhelper QiPktData, QITestResult itest, QIPhaseControl MPP_PT_Phase)
        {
            if (MPP_PT_Phase == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.Error, "Power transfer Phase not found");
                return;
            }
            // Item2 decides whether the ECAP check runs, and Item3 marks the message after which
            // the search continues; when Item2 is false, nothing more is checked here.
            var res = ObjComm.obj_MPPhelper.PowerStabilisesOrNotInPhase(itest, MPP_PT_Phase.qIMsgs, QiPktData.FWassersionMsgs, XceIdealOrTimeoutSequence.All, false, ElectricalMetrics.KiDelta_power);
            if (res.Item2)
            {

                // Only messages after Item3's index are searched, so a Get Request sent before
                // power stabilised is ignored; the last matching request is used.
                QIMsg GetPtxExtended_cap = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(MPP_PT_Phase.qIMsgs.FindAll(x => x.iMsgInd > res.Item3.iMsgInd)
                    , MsgType.MSG_ID_GET_REQ, MsgDecodedEnum.addressreq, (int)QIGETRequest.PTx_Extended_Capabilities
                    , -1);

                if (GetPtxExtended_cap == null)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.Error, "Get Request: [PTx Extended Capabilities] not found");
                    return;
                }
                QIMsg Rsp_PtxExtended_cap = ObjComm.obj_MPPhelper.GetQImessageResponse(MPP_PT_Phase.qIMsgs, GetPtxExtended_cap, MsgDecodedEnum.MSG_ID_RSP_REQ);

                // A missing response, or one that is not MSG_ID_RSP_REQ, is scored as PASS and
                // mapped to the Get Request message.
                if (Rsp_PtxExtended_cap == null || Rsp_PtxExtended_cap.msgType != MsgType.MSG_ID_RSP_REQ)
                {
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.PASS, "PTx does not respond to Get Request: [PTx Extended Capabilities]", GetPtxExtended_cap);
                    return;
                }
                // ECAP_p0 is reported as P1 and ECAP_p1 as P2. P1 uses a LESSERTHANOREQUAL comparison
                // against 15, matching the text <= 15W.
                ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, Rsp_PtxExtended_cap, MsgDecodedEnum.ECAP_p0,
                               15, ComparisonType.LESSERTHANOREQUAL, true, "ECAP[P1]", " P1 <= 15W");
                // P2 must equal 15 exactly, while P1 may be anything up to 15.
                ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, Rsp_PtxExtended_cap, MsgDecodedEnum.ECAP_p1,
                      15, ComparisonType.Equal, true, "ECAP[P2]", " P2 = 15W");

            }
        }
        /// <summary>
        /// Finds the POW phase that contains CAL_COMMIT_REQ, records the CAL_OP_RSP status checks
        /// on itest, and returns the phase for the ECAP step; it returns null after setting Error.
        /// </summary>
        private QIPhaseControl Validate__Delta_Ploss_CAL(QIvalidationhelper QiPktData, QITestResult itest)
        {

            QIPhaseControl MPP_PT_Phase = null;
            MPP_PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.POW, 0, 0, MsgType.MSG_ID_CAL_COMMIT_REQ, 0);
            if (MPP_PT_Phase == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.Error, "Power transfer phase not found with Complete DPLOSS calibration ");
                return null;
            }

            // Both status checks write into the same itest; the second call adds a trailing true
            // flag.
            ObjComm.obj_MPPhelper.verifyCAL_OP_RSP_Status(itest, MPP_PT_Phase.qIMsgs, 0);
            ObjComm.obj_MPPhelper.verifyCAL_OP_RSP_Status(itest, MPP_PT_Phase.qIMsgs, 1, true);
            return MPP_PT_Phase;

        }
    }
}
