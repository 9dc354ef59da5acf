/*
 * Runs one FSK encoding test case. Execution and pre-checks go to a same-named MPP test object,
 * and validation is done here. ExecuteTestcase copies the test case, communication object and
 * helper list into that object before running it, so ValidateTest reads the same helpers.
 * Validation takes the first helper and needs a 128kHz assertion and then a 360kHz assertion that
 * share a start index. The test passes when no SRQ/en packet appears in the messages from that
 * index to TestStopInd. The single sub-result is merged into the main result in a finally block.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec;
using PacketModuleLib;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Communication_Physical_layer_requirements
{
    class MPP_PRX_PHY_FSK_ENCODING : TCExecutionAbstract
    {

        /// <summary>
        /// Wrapped test object. State reaches it only through ExecuteTestcase, so the two pre-check
        /// calls use whatever state it already holds.
        /// </summary>
        WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements.MPP_PRX_PHY_FSK_ENCODING reflectionTestObj = null;
        public MPP_PRX_PHY_FSK_ENCODING()
        {
            reflectionTestObj = new WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements.MPP_PRX_PHY_FSK_ENCODING();
        }
        public override void PreExecutionCheck()
        {
            reflectionTestObj.PreExecutionCheck();
        }

        public override bool ExecuteTestcase()
        {
            // Must be assigned before the wrapped ExecuteTestcase runs. The list reference is
            // shared, so both objects see one helper list.
            reflectionTestObj.testCase = this.testCase;
            reflectionTestObj.ObjComm = this.ObjComm;
            reflectionTestObj.qIvalidationhelpers = this.qIvalidationhelpers;
            return reflectionTestObj.ExecuteTestcase();
        }
        public override bool PreValidationCheck()
        {
            return reflectionTestObj.PreValidationCheck(); ;
        }

        public override bool ValidateTest()
        {
            bool bResult = false;
            // Only the first helper is validated. An empty list marks the test unable to measure.
            // Both branches return false, and the outcome is read from TestResultObject.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_RESULT_FAIL_UNABLE_TO_MEASURE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bResult;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bResult = false;
            // This one sub-result, numbered 2, holds the outcome of both assertion checks and of
            // the packet search.
            QITestResult itestR1 = new QITestResult("Verify PRx SRQ/en packet / EPT packet", 2);
            try
            {
                AssersionMsg eAssersion128 = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg eAssersion360 = QiPktData.tcParams._360kHzAssertion;
                // StInd is passed by ref from 0. The index the 128kHz check leaves is where the
                // 360kHz check starts, and the index left after both is where the SRQ/en search
                // starts.
                int StInd = 0; int StopIndex = QiPktData.tcParams.TestStopInd;
                bool IsAssertionPresent = false;
                IsAssertionPresent = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itestR1, eAssersion128, ref StInd, "128kHz", true);
                //Exit if there is no assertion
                if (IsAssertionPresent == false) return bResult;
                IsAssertionPresent = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itestR1, eAssersion360, ref StInd, "360kHz", true);
                //Exit if there is no assertion
                if (IsAssertionPresent == false) return bResult;

                // Reached only when both assertions were found. An earlier return leaves itestR1
                // with whatever the assertion checks wrote.
                VerifySRQ_en_EPTPkt(QiPktData, itestR1, StInd, ref StopIndex);

            }
            catch (Exception ex)
            {
                // Logs the exception with this method's name. Nothing else changes, and the
                // finally block still merges itestR1.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MinimumDbg, testCase.TestId + " --> " + System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // Runs on early returns and after exceptions, so testobj always receives itestR1.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itestR1 });
            }
            return bResult;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            reflectionTestObj.updateValidationHelper(grpMsgs);
        }

        /// <summary>
        /// Searches QiPktData.allmgs from StInd to SpInd for a communication packet decoded as
        /// RX_Data_PKT_SS_EN, with the message type left as Unknown. Finding none is the passing
        /// case. Returns true only on pass; a found packet or a caught exception returns false.
        /// </summary>
        private bool VerifySRQ_en_EPTPkt(QIvalidationhelper QiPktData, QITestResult itest2, int StInd, ref int SpInd)
        {
            bool bResult = false;
            try
            {
                QIMsg eQIMsg; QIMsgElement __ind;
                eQIMsg =
                    ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Unknown, MsgDecodedEnum.RX_Data_PKT_SS_EN,
                    dStartTime: 0, out __ind, StInd, SpInd, false, MsgCategory.COMM_PACKETS);

                // Example: with StInd 40 and SpInd 500, if no matching packet lies in that range
                // the result is PASS. If one is found, the result is FAIL and the description
                // gives that packet's start time formatted in milliseconds.
                if (eQIMsg == null)
                {
                    bResult = true;
                    itest2.UpdateTestResult(TestResult.PASS);
                    itest2.UpdateTestDesc("[PASS] PRx does not send SRQ/en packet");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, eQIMsg, "[FAIL] SRQ/en packet found at " + StaticHelpers.FormatTime(eQIMsg.dStartTime, Units.MILLI));
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MinimumDbg, System.Reflection.MethodBase.GetCurrentMethod().Name + ex); }

            return bResult;
        }


    }
}
