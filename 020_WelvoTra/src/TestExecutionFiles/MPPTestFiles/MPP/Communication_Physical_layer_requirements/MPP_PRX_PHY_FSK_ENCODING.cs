/*
 * Captures an FSK identification or configuration run at 128 kHz and checks how the PRx behaves
 * during it. The constructor registers the expected identification-phase packet list with the
 * shared MPP helper. ExecuteTestcase starts the tester service, starts the sub-test, waits for
 * messages and wraps them in a single QIvalidationhelper. ValidateTest passes that helper to
 * ValidateSubTest, which checks the 128 kHz assertion, the 360 kHz assertion, the XID packet and
 * the absence of an SRQ/en packet, in that order. Both sub-results are merged into the main result
 * in a finally block, so they are recorded even when a check returns early.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using WelvoTra.MPP_Development;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    class MPP_PRX_PHY_FSK_ENCODING : TCExecutionAbstract
    {
        public MPP_PRX_PHY_FSK_ENCODING() : base()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // This sets static MPP_Helper state, so it stays in effect for any code that reads
            // isMultipleCondition after this test is constructed.
            MPP_Helper.isMultipleCondition = true;
            // The expected packet list is built first because UpdatePhaseSeqParams takes it as its
            // argument together with the 128 kHz operating condition.
            List<PacketDataModel> lstPacketdataModel = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.IdentificationMode_MPP);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Operating_Condition_128_kHz, Phase_Type.Any_Phase, lstPacketdataModel);
        }

        public override void PreExecutionCheck()
        {

        }

        public override bool ExecuteTestcase()
        {

            bool proceed = false;
            ObjComm.Start_Service(testCase.TestId, auxilaryDevices: false, testType: (int)TestType.MPP);
            // The wait scales with the number of selected test cases; with three cases selected it
            // is three times the per-case constant.
            int waittime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            ObjComm.startTestCase_MPP((int)TestModuleTPT.Communication_and_physical_layer_requirements,
                                    MPP_Helper.subTestId,
                                    MPP_TestCase_Phase_TPT.Communication_and_physical_layer_requirements_1_FSK_run_identification_or_configuration,
                                    isStartTC: true,
                                    ignoresequencechecks: 0);


            // Wait till we capture packets.
            ObjComm.waitforvalidMsgs(10, waittime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // Only one helper is ever added, so ValidateTest reads index 0; if execution stops
            // before this line the list stays empty and ValidateTest reports Error.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), testCase.TestResultObject.TestCoilType));

            ObjComm.Stop_Service(testCase.TestId, IOPDeatchHandle: false);
            return proceed;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }


        public override bool ValidateTest()
        {
            bool status = false;
            // Step 7 & 9
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result that UpdateMainTestRes left on the object inside
                // ValidateSubTest.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }

        #region ---------- Validate sub-tests
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool update_flag = false;

            QITestResult itest2 = new QITestResult("Verify PRx supports Restricted mode", 1);
            QITestResult itest4 = new QITestResult("Verify PRx SRQ/en packet / EPT packet", 2);

            try
            {
                //Step-4:
                AssersionMsg assersion128KHz_Start_stop = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg assersion360KHz_start_stop = QiPktData.tcParams._360kHzAssertion;


                // StartInd starts at 0 and is passed by ref, so each check can move it forward for
                // the next one; StopInd bounds every search at TestStopInd.
                int StartInd = 0, StopInd = QiPktData.tcParams.TestStopInd;
                bool proceed = false;
                // The 128 kHz assertion must pass before the 360 kHz one is checked; any failure
                // returns at once, and the finally block still records itest2 and itest4.
                proceed = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, assersion128KHz_Start_stop, ref StartInd, "128kHz");
                if (!proceed) return update_flag;

                proceed = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, assersion360KHz_start_stop, ref StartInd, "360kHz");

                if (!proceed) return update_flag;
                //Step-5:
                proceed = ObjComm.obj_MPPhelper.PhyTC_ValidateMPPXIDPacket(QiPktData, itest2, ref StartInd, StopInd, RestrictedBit: 0);

                //Step-6:
                if (proceed)
                {
                    VerifySRQ_en_EPTPkt(QiPktData, itest4, StartInd, ref StopInd);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest2, itest4 });
            }

            return update_flag;
        }

        #endregion

        #region ---------- updateValidationHelper method



        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
        #endregion


        #region ---------- Private Helper methods

        /// <summary>
        /// Searches allmgs between StInd and SpInd for a directed Specific_Request packet; its
        /// absence passes and its presence fails with the packet start time in milliseconds.
        /// Returns true only on a pass, and an exception is logged and returns false.
        /// </summary>
        private bool VerifySRQ_en_EPTPkt(QIvalidationhelper QiPktData, QITestResult itest2, int StInd, ref int SpInd)
        {

            bool proceed = false;
            try
            {

                QIMsg ext_msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Specific_Request, MsgDecodedEnum.MessageCode, 0.00, out QIMsgElement qIdecdElement, StInd, SpInd, false, MsgCategory.DirectedPackets);

                if (ext_msg == null)
                {
                    proceed = true;
                    itest2.UpdateTestResult(TestResult.PASS);
                    itest2.UpdateTestDesc("[PASS] PRx does not send SRQ/en packet");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ext_msg, "[FAIL] SRQ/en packet found at " + ext_msg.dStartTime.FormatTime(Units.MILLI));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            return proceed;
        }
        #endregion

    }
}
