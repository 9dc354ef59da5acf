/*
 * Checks the calibration exchanges in a decoded power transfer message log and writes a pass, fail
 * or warning verdict, with a message and usually a mapped message, onto the given test result
 * objects. All lookups and verdict writes go through ObjComm.obj_MPPhelper, so ObjComm must be set
 * before any method is called. The methods share no state and each one stands alone, so callers
 * may run them in any order and on separate results.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.PowerTransferHelper
{
    using QiDataResultsModel;
    using QiDataModel = QiDataModelTPR;


    class CalibrationHelper
    {
        /// <summary>
        /// Every method dereferences this, so it must be set before any call.
        /// </summary>
        internal QI_TesterCommCfg ObjComm { get ; set; }
        /// <summary>
        /// Inside validate_CAL_Enter_RSP, the parameter of the same name hides this property.
        /// </summary>
        internal QIvalidationhelper QiPktData { get; set; }
        internal void validate_CAL_Enter_RSP(QIvalidationhelper QiPktData, QITestResult itest5, QIPhaseControl mpp_PowerTransferPhase,
           bool isCal_3 = true)
        {
            int resumeVal = 0;
            //Filter the start time  using Handled ingeral power errror
            ValueTuple<bool, bool, QIMsg> IntegralPowerMsgPointsTuple = ObjComm.obj_MPPhelper.PowerStabilisesOrNotInPhase(itest5, mpp_PowerTransferPhase.qIMsgs, QiPktData.FWassersionMsgs);
            // && binds tighter than ||, so this reads (Item1 && isCal_3) || !isCal_3. With isCal_3
            // the check only goes on if power stabilised, and otherwise itest5 is left untouched.
            // Without it the check always goes on.
            if (IntegralPowerMsgPointsTuple.Item1 && isCal_3 || !isCal_3)
            {

                int imssgIndex = 0;
                // Only the isCal_3 case searches for Cal_Resume 1 after the stabilisation message.
                // Otherwise the search takes Cal_Resume 0 from the start of the log. Item3 is read
                // only here, where Item1 was true.
                if (isCal_3)
                {
                    resumeVal = 1;
                    imssgIndex = IntegralPowerMsgPointsTuple.Item3.iMsgInd;
                }
               
                QIMsg StIntegralPwrMsg = null;
                QIMsg ReqMsg = null;
                QIMsg RequestResponseMsg = null;
                int initialtimeIndexforProximityControl = 0;
                // Walks the matching calibration commands in list order and stops at the first one
                // that has a CAL_Comand_Response, or when no more are found. For example, with
                // commands at indexes 10 (unanswered) and 15 (answered), the first pass takes 10
                // and the second pass takes 15 and stops. The loop then holds the last command
                // tried and its response.
                do
                {
                    StIntegralPwrMsg = QiPktData.qIMsgs.Find(x  => x.iMsgInd > initialtimeIndexforProximityControl && x.iMsgInd > imssgIndex && x.msgType == MsgType.CALIBRATION_COMAND && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Cal_Resume) !=null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Cal_Resume).DecodedVal == resumeVal);
                    if (StIntegralPwrMsg == null) break;
                    ReqMsg = StIntegralPwrMsg;
                    initialtimeIndexforProximityControl = StIntegralPwrMsg.iMsgInd;
                    RequestResponseMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, ReqMsg, MsgDecodedEnum.CAL_Comand_Response);

                } while (RequestResponseMsg == null);

                // ReqMsg stays null only if not one matching command exists, which is a setup
                // warning and not a failure.
                if (ReqMsg == null) ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest5, TestResult.Warning, "CAL_ENTER packet not found in Power transfer phase");
                else
                {
                    // Commands were found but none was answered, so the fail is mapped to the last
                    // command tried.
                    if (RequestResponseMsg == null) ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest5, TestResult.FAIL, "CAL_ENTER_RSP not found in Power transfer phase", ReqMsg);
                    else
                        {
                        // A CAL_Status of 1 passes. Any other value, such as 0 or 2, fails and is
                        // shown in the message.
                        double status_cal_enter = RequestResponseMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.CAL_Status).DecodedVal;
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest5, status_cal_enter == 1 ? TestResult.PASS : TestResult.FAIL, string.Format(" PTxDUT sent CAL_ENTER_RSP[Response ={0}]", status_cal_enter), RequestResponseMsg);
                    }

                    }
            }

        }


        /// <summary>
        /// Checks ParameterA and ParameterB of every RpTData packet in the phase and fails on the
        /// first packet outside the limits. Calibration 3 allows ParameterB ≤ 10, while the other
        /// mode needs ParameterB to be exactly 10. For example, A=85 and B=9 passes in calibration
        /// 3 but fails otherwise, and A=79 fails in both.
        /// </summary>
        internal void valdaite__CAl_Enter_RSP_ParamValue(QITestResult itest4, QIPhaseControl mpp_PowerTransferPhase, bool isCalib_3 = true)
        {
            // Step 1: Find all RpTData packets
            var rpTDataPackets = mpp_PowerTransferPhase.qIMsgs.FindAll(x => x.msgType == MsgType.RpTData);
            if (rpTDataPackets.Count == 0){
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.Warning, "CAL_ENTER_RSP not found in Power transfer phase, verify setup and rerun");}

            else
            {
                
                bool validateParameter = false;
                // Step 2: Check each Rp packet
                foreach (var rpTPacket in rpTDataPackets)
                {

                    double ParameterA = rpTPacket.iMsgElements.GetMsgElement(MsgDecodedEnum.ParameterA).ParamValue;
                    double ParameterB = rpTPacket.iMsgElements.GetMsgElement(MsgDecodedEnum.ParameterB).ParamValue;
                    // ?: binds looser than ||, so each branch is a full || condition.
                    if (isCalib_3 ? ParameterA < 80 || ParameterB > 10 : ParameterA < 80 || ParameterB != 10)
                    { 
                        validateParameter = true;
                        // The fail is written without a mapped message, and the break stops at the
                        // first bad packet.
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest4, TestResult.FAIL, string.Format(isCalib_3 ? "PTxDUT sent CAL_ENTER_RSP[ParameterA :{0}], [ParameterB: {1}], Limit[Parameter A ≥ 80, Parameter B ≤ 10]" : "PTxDUT sent CAL_ENTER_RSP[ParameterA :{0}], [ParameterB: {1}], Limit[Parameter A ≥ 80, Parameter B = 10]", ParameterA, ParameterB), null);
                        break;
                    }
                }

                // Step 3: Update test result based on findings
                if (!validateParameter)
                {  if(isCalib_3) ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest4, TestResult.PASS, "PTxDUT sent CAL_ENTER_RSP[ParameterA ≥ 80],[ParameterB ≤ 10]", rpTDataPackets.FirstOrDefault());
                    else ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest4, TestResult.PASS, "PTxDUT sent CAL_ENTER_RSP[ParameterA ≥ 80],[ParameterB = 10]", rpTDataPackets.FirstOrDefault());
                }
                

            }
        }

        /// <summary>
        /// Collects the CAL_Capture messages and then requires each to have a response whose
        /// Response_Status is 0. The first missing or non-zero response fails the result and stops
        /// the check.
        /// </summary>
        internal void verify_CAL_CAp_RSP_Status(QITestResult itest2, QIPhaseControl mpp_PowerTransferPhase, bool cal_capture_rsp_Recorded = false)
        {
            List<QIMsg> calCaptureMessages = new List<QIMsg>();
            QIMsg CalCaptureMSG = null;
            int initialtimeIndex = 0;
            // The flag only changes the wording of the messages, not the check itself.
            string additionalLogNote = cal_capture_rsp_Recorded ? "RECORDED" : "ACCEPTED";
            // Each lookup starts from the index of the capture found last, so the list builds up
            // in search order until the helper returns null.
            do
            {
                CalCaptureMSG = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(mpp_PowerTransferPhase.qIMsgs, MsgType.CAL_Capture, MsgDecodedEnum.CAL_Capture_Status, initialtimeIndex);
                if (CalCaptureMSG != null)
                {
                    calCaptureMessages.Add(CalCaptureMSG);
                    initialtimeIndex = CalCaptureMSG.iMsgInd;
                }
                else
                {
                    break;
                }
            } while (CalCaptureMSG != null);

            if (calCaptureMessages.Count == 0){ ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.Warning, "CAL_CAPTURE not found, verify setup and rerun"); }
            else 
            {
                QIMsg response = null;
                bool failCheck = false;
                for (int i = 0; i < calCaptureMessages.Count; i++)
                {
                    response = ObjComm.obj_MPPhelper.GetQImessageResponse(mpp_PowerTransferPhase.qIMsgs, calCaptureMessages[i], MsgDecodedEnum.Response_Status);
                    if (response == null)
                    {
                        failCheck = true;
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest2, TestResult.FAIL, "CAL_CAPTURE_RSP not found, verify setup and rerun", calCaptureMessages[i]);
                        break;
                    }
                    // Status 0 is the only accepted value.
                    if (response.iMsgElements.GetMsgElement(MsgDecodedEnum.Response_Status).DecodedVal != 0)
                    {
                        failCheck = true;
                        ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest2, TestResult.FAIL, "CAL_CAPTURE_RSP[Status= 0("+ additionalLogNote +")] not found", calCaptureMessages[i]);
                        break;
                    }


                }
                if (!failCheck)
                {
                    // When every capture passed, response holds the reply to the last capture. The
                    // pass covers the time from the first capture's start to the last capture's
                    // stop.
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest2, TestResult.PASS, "PTxDUT sent CAL_CAPTURE_RSP[Status= 0(" + additionalLogNote + ")]", response == null ? calCaptureMessages.FirstOrDefault() : response, calCaptureMessages.FirstOrDefault().dStartTime, calCaptureMessages.LastOrDefault().dStopTime);

                }
            }
        }
        /// <summary>
        /// Runs the helper's CAL operation response check twice, with 0 and then 1, and both checks
        /// write their verdicts onto the same itest.
        /// </summary>
        internal void Validate__Delta_Ploss_CAL_Commit(QIPhaseControl PTPhase, QITestResult itest)
        {
            ObjComm.obj_MPPhelper.verifyCAL_OP_RSP_Status(itest, PTPhase.qIMsgs, 0 , true);
            ObjComm.obj_MPPhelper.verifyCAL_OP_RSP_Status(itest, PTPhase.qIMsgs, 1, true);
        }

    }
}
