/*
 * Checks that a PTx answers the PLAP_2 Get Request in the negotiation phase with a
 * PropSet_Def_NoSig packet whose g_coil_R element is 1. ExecuteTestcase places the power transfer
 * coil and captures one message set, and ValidateTest passes it to ValidateSubTest.
 * ValidateSubTest finds the negotiation phase and runs two checks in sequence. The first hands the
 * response it found to the second through a ref parameter, so the second grades only when a packet
 * of the right type exists. Both results are attached in a finally block whether or not a check
 * threw.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_MPLA2_PTx_1 : TCExecutionAbstract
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
            bool bReturn = false;

            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType eCoilType = CoilType.PowerTransferCoil;

                // Starts the 25W MPP sequence with argument 1 in the power transfer phase; the
                // remaining flags are passed as given.
                ObjComm.startTestCase_MPP_25W(1, eCoilType, MPP_TestCase_Phase_25W.PowerTransfer, true, true, null, 0, 0, false, true);
                ObjComm.Pol_UserInteractions(TestAction.ACTION_REMOVE_COIL, CoilType.OpenCoil);//Remove incase of any failure earlier
                ObjComm.Pol_UserInteractions(TestAction.ACTION_PLACE_COIL, eCoilType);
                // The capture is stored after the wait whether or not every expected message
                // arrived; ValidateSubTest reports what is missing.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, eCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return bReturn;
        }
        public override bool ValidateTest()
        {
            bool bReturn = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the test object's current result after the sub-results are attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }

            return bReturn;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bReturn = false;

            QITestResult maintestres = new QITestResult(string.Format("{0} : Verify Power Loss Accounting Parameters PLAP_2 packet", testCase.TestDetailsfromSpecVersion._testID), 1);
            QITestResult testres_2 = new QITestResult(string.Format("{0} : Verify g_COIL, RX, PLA2, PLAP_2 set to 1", testCase.TestDetailsfromSpecVersion._testID), 2);

            // A null phase is passed on unchanged, and VerifyPLAP2DataPacket turns it into
            // INCOMPLETE.
            QIPhaseControl QIPhase_1To360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ExpectedmsginPhase: MsgType.PropSet_Def_NoSig);

            QIMsg PLAP_2 = null;

            try
            {
                // Must run first: it sets PLAP_2, which the element check reads next.
                VerifyPLAP2DataPacket(maintestres, QIPhase_1To360, ref PLAP_2);
                VerifyPLAP2DataPacketElements(testres_2, PLAP_2);
            }
            catch (Exception ex)
            {
                // An exception here can leave the second result ungraded, but finally still
                // attaches both.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { maintestres, testres_2 });
            }

            return bReturn;
        }

        #region Validation Routines

        #region Test Routines

        /// <summary>
        /// Finds the last PropSet_Def request in the phase whose GEN_PROP_OBJ_NUM is 13 and its
        /// response by QI_PROP_ID; it passes only on a PropSet_Def_NoSig response, fails on no
        /// response or another type, and is INCOMPLETE when the phase or request is missing.
        /// </summary>
        bool VerifyPLAP2DataPacket(QITestResult itest1, QIPhaseControl NegPhase360, ref QIMsg PLAP_2)
        {
            bool bReturn = false;
            try
            {

                QIMsg Get_Request_PLAP_2 = null;
                if (NegPhase360 != null)
                    Get_Request_PLAP_2 = ObjComm.objhelper.GetExpectedLastQIMessage(NegPhase360.qIMsgs, MsgType.PropSet_Def, MsgDecodedEnum.GEN_PROP_OBJ_NUM, 13);

                if (NegPhase360 == null)
                {
                    itest1.UpdateTestDesc("TPR failed to enter negotiation phase with PLAP_2 packet", -1);
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                }
                else if (Get_Request_PLAP_2 == null)
                {
                    itest1.UpdateTestDesc("TPR unable to send Get Request PLAP_2 packet", -1);
                    itest1.UpdateTestResult(TestResult.INCOMPLETE);
                }
                else
                {
                    PLAP_2 = ObjComm.objhelper.GetQImessageResponse(NegPhase360.qIMsgs, Get_Request_PLAP_2, MsgDecodedEnum.QI_PROP_ID);
                    if (PLAP_2 == null)
                    {
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, Get_Request_PLAP_2, "TPR failed to receive Power Loss Accounting Parameter PLAP_2 packet");
                        itest1.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                    {
                        // When the response is not PropSet_Def_NoSig, the description names the
                        // type that was received.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, PLAP_2, PLAP_2.msgType == MsgType.PropSet_Def_NoSig ? "PTx sends Power Loss Accounting Parameter PLAP_2 packet" : string.Format( "PTx responded with {0} packet",PLAP_2.msgType));
                        itest1.UpdateTestResult(PLAP_2.msgType == MsgType.PropSet_Def_NoSig ? TestResult.PASS : TestResult.FAIL);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + ex);
            }
            return bReturn;
        }

        void VerifyPLAP2DataPacketElements(QITestResult itest2, QIMsg PLAP_2)
        {
            try
            {

                // A response of the wrong type was already failed by VerifyPLAP2DataPacket; here
                // it counts as INCOMPLETE because there is no PLAP_2 element to read.
                if (PLAP_2 != null && PLAP_2.msgType == MsgType.PropSet_Def_NoSig)
                {
                    QIMsgElement PLA_2_gb_coil_Rx_pla2 = PLAP_2?.iMsgElements.GetMsgElement(MsgDecodedEnum.g_coil_R);
                    ValidatePLAP2param(itest2, PLA_2_gb_coil_Rx_pla2);
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc("TPR failed to receive Power Loss Accounting Parameter PLAP_2 packet", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// PASS only when g_coil_R decodes to exactly 1; the description always reports the decoded
        /// value.
        /// </summary>
        void ValidatePLAP2param(QITestResult itest2, QIMsgElement PLA_2_gb_coil_Rx_pla2)
        {
            if (PLA_2_gb_coil_Rx_pla2.DecodedVal == 1)
                itest2.UpdateTestResult(TestResult.PASS);
            else
                itest2.UpdateTestResult(TestResult.FAIL);
            itest2.UpdateTestDesc(string.Format("PTx sets g_COIL, RX, PLA2 equal to {0} : expected 1", PLA_2_gb_coil_Rx_pla2.DecodedVal), -1);
        }
        #endregion Test Routines

        #endregion Validation Routines
    }
}
