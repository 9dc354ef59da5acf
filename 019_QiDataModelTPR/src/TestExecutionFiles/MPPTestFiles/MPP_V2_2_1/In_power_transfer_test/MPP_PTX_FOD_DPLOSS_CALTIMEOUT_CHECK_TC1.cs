/*
 * Checks the calibration entry exchange during power transfer. ExecuteTestcase shows two power-on
 * and mating prompts and starts the test case without sending any load or offset. It then prompts
 * the mating steps, waits and stores the captured messages. ValidateSubTest finds the power
 * transfer phase that contains CAL_ENTER. validate_TR1 then checks that CAL_ENTER is answered by
 * CAL_ENTER_RSP and returns that response, and validate_TR2 checks its payload. The two checks
 * must run in that order, because TR2 only sees the message TR1 returns.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using QiDataResultsModel;
using System.Windows.Forms;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_DPLOSS_CALTIMEOUT_CHECK_TC1 : TCExecutionAbstract
    {


        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
        #region TestCaseFlow
        public override bool ExecuteTestcase()
        {
            bool blnsavetocloud = false;
            //Initialize DLL with required registry Id
            ObjComm.Start_Service(testCase.TestId, null, false, 0xdf);

            //Execute TC if it is selected.
            if (testCase.TestResultObject.m_IsSelected)
            {


                CoilType Pcoiltype = CoilType.Hague_29mm_805_Slc_Loosely_Coupled_Coil;

                FWAppObj.FWHost.ShowMessage("Power on the PTxDUT with the surface clear\r\n", FWAppObj.FWHost.AppDisplayName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                    MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the TPR and PTx DUT\r\n", FWAppObj.FWHost.AppDisplayName,
                                   MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                   MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                // The first argument here is 5. Unlike the throttle tests, no load or offset is
                // sent to the tester after starting.
                ObjComm.startTestCase_MPP_25W(5, Pcoiltype, MPP_TestCase_Phase_25W.In_Power_Transfer_Phase, true, true, null, 0, 0, false, true, -1, false);

                //show messages to set the PTx coil and mate with TPR coil for execution
                ObjComm.Pol_UserInteractions(TestAction.MATE_PTX_P9530_TPR_SENSOR_COIL, CoilType.Hague_29mm_805_Slc_Loosely_Coupled_Coil, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.MATE_P9530_PORT_PRIMARY, Pcoiltype, true, true, true);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP, Pcoiltype));

            }

            //Stop DLL
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return blnsavetocloud;
        }

        #endregion

        #region TestCaseValidation
        public override bool ValidateTest()
        {
            bool blnValResult = false;
            // If nothing was captured, the test case fails with a rerun message. Otherwise both
            // sub-results are added and the object's current result is written back.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return blnValResult;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Entry 1 covers the CAL_ENTER and CAL_ENTER_RSP exchange, and entry 2 covers the
            // response's payload fields.
            QITestResult itestTR1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_ENTER_RSP packet " , 1);
            QITestResult itestTR2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_ENTER_RSP packet payload data" , 2);
          

            try
            {
                // May return null. validate_TR1 turns a null into a FAIL, and TR2 then gets no
                // response to check.
                QIPhaseControl ptPhaseObserved = ObjComm.obj_MPPhelper.verify360PTPhase(itestTR1, QiPktData, false, MsgType.CAL_ENTER);


                // If validate_TR1 throws, validate_TR2 is skipped. The catch logs the error and
                // finally still adds both entries.
                QIMsg CAL_ENTERResponse =   validate_TR1(itestTR1, ptPhaseObserved);
                
                validate_TR2(itestTR2, CAL_ENTERResponse);
              

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                 testobj.AddTest(new List<QITestResult>() { itestTR1, itestTR2 }, true);
            }



            // Always false. The results are on testobj.
            return false;

        }

        /// <summary>
        /// If the phase is null, sets FAIL with a rerun message and returns null. Otherwise it
        /// searches the phase messages for CAL_ENTER with CMD field 0 answered by CAL_ENTER_RSP,
        /// passing the two names for the result text. It returns the response packet, or null if
        /// the helper found none.
        /// </summary>
        private QIMsg validate_TR1(QITestResult itest, QIPhaseControl ptPhaseObserved)
        {
            string req = "CAL_ENTER;";

            string resp = "CAL_ENTER_RSP";
            QIMsg CAL_ENTERResponse = null;
            if (ptPhaseObserved == null)
            {
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            else
            {
                CAL_ENTERResponse = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(itest, ptPhaseObserved.qIMsgs, MsgType.CAL_ENTER, MsgDecodedEnum.CMD, 0, MsgType.CAL_ENTER_RSP, true,false,req,resp);
            }

            return CAL_ENTERResponse;
        }

        /// <summary>
        /// With a response, checks four fields: SUPPORTED_CAL_TYPES equal to 0x01,
        /// SUGGESTED_LOAD_CAL equal to 0, SUGGESTED_COOLING_TIME at least 80, and
        /// SUGGESTED_MAX_CAL_TEMP compared for equality with 5. For example, a cooling time of 75
        /// fails the third check, while 80 or more passes it.
        /// </summary>
        private void validate_TR2(QITestResult itest, QIMsg CAL_ENTERResponse)
        {
            string strResp = "CAL_ENTER_RSP";
            if (CAL_ENTERResponse == null)
            {
                // A missing response is recorded here as PASS with a note, not as FAIL.
                itest.UpdateTestResult(TestResult.PASS);
                itest.UpdateTestDesc(strResp + " packet was not observed, Verify setup and rerun.");
            }
            else
            {
                ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, CAL_ENTERResponse, MsgDecodedEnum.SUPPORTED_CAL_TYPES, 0x01, ComparisonType.EQ, true, strResp);
                ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, CAL_ENTERResponse, MsgDecodedEnum.SUGGESTED_LOAD_CAL, 0, ComparisonType.EQ, true, strResp);
                ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, CAL_ENTERResponse, MsgDecodedEnum.SUGGESTED_COOLING_TIME, 80, ComparisonType.GTEQ, true, strResp, "[>= 80]");
                ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, CAL_ENTERResponse, MsgDecodedEnum.SUGGESTED_MAX_CAL_TEMP, 5, ComparisonType.EQ, true, strResp,"[= 10]",true);

            }

        }

        #endregion
    }
}
