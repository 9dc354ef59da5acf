/*
 * Checks that the device advertises at least 15W in some supported power mode. ExecuteTestcase
 * captures the messages of a selected session into qIvalidationhelpers, and ValidateTest hands the
 * first entry to ValidateSubTest, which runs ValidateTR1 on one result item. ValidateTR1 finds two
 * negotiation phases in order and has VerifyTestResult pick out the MODECAP and MODEXCAP request
 * and response pairs from the second. One PowerMode object is shared between the MODECAP mode
 * checks and the final MODEXCAP check. Its FinalTestREsult gives PASS or FAIL; a missing phase or
 * message gives NOT_EXECUTED with a reason.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_Power_Mode_25W
{
    public class MPP_PTX_CPX_NEG_POWER_MODE_SPEC_2 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            
        }
        public override bool PreValidationCheck()
        {
            bool bpreValidcheck = true;
            return bpreValidcheck;
        }
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

           

            ObjComm.Start_Service(testCase.TestId);
            // The coil prompts, the wait and the Add are all inside this block despite the
            // indentation, so an unselected case leaves the list empty.
            if (testCase.TestResultObject.m_IsSelected)
            {

                CoilType RefCoil = CoilType.HCA1;
                ObjComm.startTestCase_MPP_25W(5, RefCoil, MPP_TestCase_Phase_25W.SPEC2_NEG360_POWER_MODE);

            ObjComm.Pol_UserInteractions(TestAction.Insert, CoilType.PCA1);
            ObjComm.Pol_UserInteractions(TestAction.Remove, RefCoil);


            ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), RefCoil));
            }

            // Always runs, selected or not, stopping the service started above.
            ObjComm.Stop_Service(testCase.TestId);
            
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured entry is validated; TestResultObject.TestResult is then
                // re-applied through UpdateTestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return retVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;

            QITestResult itest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTx advertise atleast 15W in any supported Power mode in MODEXCAP packet", 1);

            try
            {
                // If ValidateTR1 throws, itest1 keeps whatever state it had reached; the catch
                // logs the error and the finally still passes itest1 to UpdateMainTestRes.
                ValidateTR1(QiPktData, itest1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1 });
            }



            return retVal;
        }

        

        private void ValidateTR1(QIvalidationhelper QiPktData, QITestResult itest1)
        {
        QIMsg getModeCap_360 = null;
        QIMsg rspModeCap_360 = null;
        QIMsg getModeXCap_360 = null;
        QIMsg rspModeXCap_360 = null;
           
            // Threshold passed to the MODEXCAP power check; 15 matches the 15W named in the result
            // text.
            double powerlimit = 15;

            QIPhaseControl neg360 = null;

            // Shared result holder: VerifyTestResult's MODECAP checks and the later MODEXCAP check
            // both receive it, and its FinalTestREsult alone decides PASS or FAIL.
            PowerMode elem = new PowerMode();



            // First lookup, called with 0 where the second lookup below passes this phase's index.
            QIPhaseControl neg128Khz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.INEGOTIATION, 0,0, MsgType.MSG_ASK, 0);


            if (neg128Khz != null)

            {
                // The second phase is looked up only when the first exists, and VerifyTestResult
                // runs only when both are found; otherwise all four message variables stay null.
                neg360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.INEGOTIATION, neg128Khz.index, 0, MsgType.MSG_ASK, 0);

                if (neg360 != null)
                {
                    VerifyTestResult(out getModeCap_360, ref rspModeCap_360, out getModeXCap_360, ref rspModeXCap_360, neg360, elem);
                }

            }

            // When the first phase is missing, neg360 is also still null, so both this description
            // and the 360kHz one below are applied in turn.
            if (neg128Khz == null)
            {
                itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                itest1.UpdateTestDesc("PTx unable to enter Negotiation Phase at 128kHz");
            }


            // The else-if chain reports only the first missing item, in this order: second phase,
            // MODECAP request, MODECAP response, MODEXCAP request, MODEXCAP response.
            if (neg360 == null)
            {
                itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                itest1.UpdateTestDesc("PTx unable to enter at 360kHz Negotiation Phase with MODEXCAP packet ");

            }

            else if (getModeCap_360 == null)
            {
                itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                itest1.UpdateTestDesc("TPR did not send Get Request MODECAP packet");
            }
            else if (rspModeCap_360 == null)
            {
                itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                itest1.UpdateTestDesc("TPR did not receive the MODECAP packet");
            }
            else if (getModeXCap_360 == null)
            {
                itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                itest1.UpdateTestDesc("TPR did not send Get Request MODEXCAP packet");
            }
            else if (rspModeXCap_360 == null)
            {
                itest1.UpdateTestResult(TestResult.NOT_EXECUTED);
                itest1.UpdateTestDesc("TPR did not receive the MODEXCAP packet");
            }
            else
            {
                // The MODEXCAP check runs only on an MSG_ASK response; otherwise FinalTestREsult
                // is whatever the MODECAP checks left in elem.
                if (rspModeXCap_360.msgType == MsgType.MSG_ASK)
                    ObjComm.obj_MPPhelper.ValidateModeXCAPPacketPowerModeSupported(rspModeXCap_360, elem, powerlimit);
                
                if (elem.FinalTestREsult)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    // On PASS, the MODEXCAP response is also mapped into itest1 with a summary
                    // line.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, rspModeXCap_360, $"PTx advertise atleast 15W in supported Power mode in MODEXCAP packet");
                }

                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("PTx did not advertise atleast 15W in any supported Power mode in MODEXCAP packet");
                }
            }

        }

        /// <summary>
        /// Fills the four message variables from the given phase's messages. Each request is the
        /// one GetExpectedLastQIMessage returns for its request type, and each response is looked
        /// up against that request. The two responses are ref parameters, so they keep their
        /// incoming null when the matching request is not found. The MODECAP mode checks write
        /// their outcome into ParentPowerMode.
        /// </summary>
        private void VerifyTestResult(out QIMsg GetModeCap_360, ref QIMsg rspModeCap_360, out QIMsg GetModeXCap_360, ref QIMsg rspModeXCap_360,QIPhaseControl neg360,  PowerMode ParentPowerMode)
        {
            PowerModeElement ElemMOde15W = new PowerModeElement(MsgDecodedEnum.ModeCAP26); //15000 mode
            PowerModeElement ElemMOde1W = new PowerModeElement(MsgDecodedEnum.ModeCAP2); //1000 mode
            PowerModeElement ElemMOde2W = new PowerModeElement(MsgDecodedEnum.ModeCAP3); //2000 mode
            PowerModeElement ElemMOde5W = new PowerModeElement(MsgDecodedEnum.ModeCAP6); //5000 mode
            
            GetModeCap_360 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(neg360.qIMsgs, MsgType.REQUEST_DATA, MsgDecodedEnum.GetModeCap, 10, -1);

            if (GetModeCap_360 != null)
            {
                rspModeCap_360 = ObjComm.obj_MPPhelper.GetQImessageResponse(neg360.qIMsgs, GetModeCap_360, MsgDecodedEnum.ModeCAP90);

                // The four mode checks run only on an MSG_ASK response, all writing into the same
                // ParentPowerMode, in the order 15W, 2W, 5W, 1W.
                if ((rspModeCap_360 != null) && (rspModeCap_360?.msgType == MsgType.MSG_ASK))
                {
                    ObjComm.obj_MPPhelper.ValidateModeCAPPacketModeSupported(rspModeCap_360, ElemMOde15W, ParentPowerMode);
                    ObjComm.obj_MPPhelper.ValidateModeCAPPacketModeSupported(rspModeCap_360, ElemMOde2W, ParentPowerMode);
                    ObjComm.obj_MPPhelper.ValidateModeCAPPacketModeSupported(rspModeCap_360, ElemMOde5W, ParentPowerMode);
                    ObjComm.obj_MPPhelper.ValidateModeCAPPacketModeSupported(rspModeCap_360, ElemMOde1W, ParentPowerMode);
                }
                
            }

            // Searched for independently of the MODECAP result, so a missing MODECAP request does
            // not stop the MODEXCAP pair from being found.
            GetModeXCap_360 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(neg360.qIMsgs, MsgType.REQUEST_DATA, MsgDecodedEnum.GetModeXCap, 11, -1);

            if (GetModeXCap_360 != null)
            {
                rspModeXCap_360 = ObjComm.obj_MPPhelper.GetQImessageResponse(neg360.qIMsgs, GetModeXCap_360, MsgDecodedEnum.ModeXCAP126);
            }
            


        }
    }
}
