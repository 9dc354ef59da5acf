/*
 * Runs a calibration-timeout check on an MPP transmitter. ExecuteTestcase walks the operator
 * through the prompts and the 25 W sequence, then stores the captured packet log in
 * qIvalidationhelpers. ValidateTest later hands the first stored capture to ValidateSubTest.
 * Validation is a chain of three checks that share one value: validate_TR1 finds the CAL_ENTER_RSP
 * that answers CAL_ENTER, validate_TR2 checks that response's fields, and validate_TR3 uses its
 * message index as the starting point for the cloak event and a second CAL_ENTER exchange.
 * ExecuteTestcase must run before ValidateTest, because validation reads only what it stored.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    /// <summary>
    /// Test Case Id : 6.2.5.4.2 
    /// Calibration Time Out Check
    /// 
    /// Objective:
    /// The objective of this test is to ensure UUT is sending CAL_ENTER command after the calibration 
    /// timeout if the PTU doesn’t send the Cal Ret packet and also UUT should provide the calibration
    ///  power based upon the COIL used for calibration.
    /// 
    /// test 1. Verify UUT Transmit CAL_ENTER_RSP is after Calibration Timeout
    /// test 2. Verify CAL_ENTER_RSP Fields 
    /// test 3. Packet validation from HAAS after CLOAK
    /// </summary>
    public class MPP_PTX_FOD_DPLOSS_CALTIMEOUT_CHECK_TC2 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns false on every path, so the outcome is carried by the stored capture rather than
        /// the return value. Start_Service and Stop_Service bracket the run even when the case is
        /// not selected. In that case nothing is captured and ValidateTest later reports
        /// NOT_EXECUTED.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bContinue = false;
            CoilType selectedCoil;
            StatusMessage message;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                selectedCoil = CoilType.MPP_Coil;

                FWAppObj.FWHost.ShowMessage("Power on the PTxDUT with the surface clear\r\n", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);

                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the TPR and PTx DUT\r\n", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);

                // The first argument picks the scripted scenario. This case uses 6, the preserve
                // case uses 8 and the extended-calibration case uses 10.
                ObjComm.startTestCase_MPP_25W(6, selectedCoil, MPP_TestCase_Phase_25W.Complete, true);

                // Mating is requested for the PRU_PAD coil and removal for the MPP coil, in that
                // order, so the capture spans both user actions.
                ObjComm.Pol_UserInteractions(TestAction.Mating, CoilType.PRU_PAD, true);
                ObjComm.Pol_UserInteractions(TestAction.Removal, selectedCoil, true);

                // Blocks until valid messages arrive, passing 10, 600 and the current firmware
                // update count to the helper. The next line then snapshots the updated messages.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, message = new StatusMessage(new List<StatusMessageElement>(), 0));
                // Only one helper is added per run, which is why ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), currentSubTestPhase, selectedCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bContinue;
        }

        public override bool ValidateTest()
        {
            bool bContinue = false;
            // An empty list means ExecuteTestcase captured nothing, either because the case was
            // not selected or because it has not run yet.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest attaches its sub-results to TestResultObject. The next line then
                // re-applies the object's own TestResult through UpdateTestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bContinue;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // All three sub-results are created before any check runs, so each one is still
            // attached in the finally block even if an earlier check throws.
            QITestResult itest = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify CAL_ENTER_RSP packet ", 1);
            QITestResult itest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify CAL_ENTER_RSP packet payload data", 2);
            QITestResult itest3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify CAL_ENTER_RSP packet payload data after CLOAK EXIT ", 2);
            QIMsg CAL_ENTERResponse;
            try
            {
                // validate_TR1 may return null. TR2 and TR3 each handle a null response
                // themselves, so the chain never stops at this point.
                CAL_ENTERResponse = validate_TR1(itest, QiPktData);
                validate_TR2(itest2, CAL_ENTERResponse);
                validate_TR3(itest3, CAL_ENTERResponse, QiPktData.FWassersionMsgs, QiPktData.qIMsgs);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. The finally block still attaches whatever
                // the three sub-results hold at that moment.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                testobj.AddTest(new List<QITestResult> { itest, itest2, itest3 });
            }

            return false;
        }

        /// <summary>
        /// Finds the power-transfer phase containing CAL_ENTER through verify360PTPhase, then looks
        /// in that phase's messages for a CAL_ENTER command answered by CAL_ENTER_RSP, recording
        /// the outcome on itest. Returns null when the phase is missing, which makes TR2 record
        /// False and TR3 record NOT_EXECUTED.
        /// </summary>
        private QIMsg validate_TR1(QITestResult itest, QIvalidationhelper QiPktData)
        {
            QIMsg CAL_ENTERResponse = null;
            var NegPacketCheckPhase = ObjComm.obj_MPPhelper.verify360PTPhase(itest, QiPktData, false, MsgType.MPP_CAL_ENTER_CMD);
            if (NegPacketCheckPhase == null)
            {
                return CAL_ENTERResponse;
            }
            // These names are passed as the request and response labels used in the recorded
            // description.
            string reqpkt = "CAL_ENTER;";
            string rspkt = "CAL_ENTER_RSP";
            CAL_ENTERResponse = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(itest, NegPacketCheckPhase.qIMsgs, MsgType.MPP_CAL_ENTER_CMD, MsgDecodedEnum.packetvalidated_NoUuid, 00, MsgType.MPP_CAL_ENTER_RSP, true, false, reqpkt, rspkt);

            return CAL_ENTERResponse;
        }
        private void validate_TR2(QITestResult itest, QIMsg CAL_ENTERResponse)
        {
            string packetname = "CAL_ENTER_RSP";
            // A missing response is recorded as False here, whereas validate_TR3 records
            // NOT_EXECUTED for the same condition.
            if (CAL_ENTERResponse == null)
            {
                itest.UpdateTestResult(TestResult.False);
                itest.UpdateTestDesc($"{packetname} packet not found, Verify setup and rerun.");
                return;
            }
            // Each call compares one decoded field of the response against a value using the given
            // comparison type and updates itest. The four calls run independently, so a failing
            // field does not stop the rest; the bracketed text on the last two is passed as a
            // label.
            ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, CAL_ENTERResponse, MsgDecodedEnum.MPP_IMaxInit, 00, ComparisonType.NotEqual, true, packetname);
            ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, CAL_ENTERResponse, MsgDecodedEnum.StatusCode, 2, ComparisonType.NotEqual, true, packetname);
            ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, CAL_ENTERResponse, MsgDecodedEnum.MPP_ExtCalFlag, 00, ComparisonType.NotEqual, true, packetname, string.Concat("[Excepted :0]"));
            ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, CAL_ENTERResponse, MsgDecodedEnum.MPP_CalQOption, 00, ComparisonType.NotEqual, true, packetname, string.Concat("[Excepted :0]"));
        }
        /// <summary>
        /// Walks three steps. First it takes the first Cloak assertion with a message index later
        /// than the first CAL_ENTER_RSP. Next it takes the first CAL_ENTER command starting after
        /// that assertion. Last it takes that command's HAAS-validated response. Missing anchor,
        /// cloak or command give NOT_EXECUTED; a missing response gives False, mapped to the
        /// command.
        /// </summary>
        private void validate_TR3(QITestResult itest, QIMsg CAL_ENTERResponse, List<AssersionMsg> assersions, List<QIMsg> mssgs)
        {
            if (CAL_ENTERResponse == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.NOT_EXECUTED, "CAL_ENTER_RSP packet not found, Verify setup and rerun.");
                return;
            }
            // The comparison uses message indices, with the assertion's index cast to long.
            // List.Find returns the first match in list order, so a cloak assertion at or before
            // the response index is never chosen.
            AssersionMsg cloakEnterAssersion = assersions.Find(x => ((long)x.iMsgInd) > CAL_ENTERResponse.iMsgInd && x.msgType == MsgType.Cloak);
            if (cloakEnterAssersion == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.NOT_EXECUTED, "CLOAK EXIT not found, Verify setup and rerun.");
                return;
            }
            // Ordering switches from message index to start time. The comparison is strict, so a
            // CAL_ENTER starting at exactly the cloak's start time is not matched.
            QIMsg calreq = mssgs.Find(x => x.dStartTime > cloakEnterAssersion.dStartTime && x.msgType == MsgType.MPP_CAL_ENTER_CMD);
            if (calreq == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest, TestResult.NOT_EXECUTED, "CAL_ENTER packet not found after CLOAK sequence");
                return;
            }
            // The response is searched for in the whole message list rather than inside one phase.
            QIMsg CAL_ENTERResponse3 = ObjComm.obj_MPPhelper.GetQImessageResponse(mssgs, calreq, MsgDecodedEnum.packetvalidateByHaas);
            if (CAL_ENTERResponse3 == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.False, "CAL_ENTER_RSP packet not found after CLOAK sequence", calreq);
                return ;
            }
            string packetname = "CAL_ENTER_RSP";
            // Same four fields as in TR2, but checked on the post-cloak response with different
            // expected values and comparison types.
            ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, CAL_ENTERResponse3, MsgDecodedEnum.MPP_IMaxInit, 1, ComparisonType.NotEqual, true, packetname);
            ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, CAL_ENTERResponse3, MsgDecodedEnum.StatusCode, 00, ComparisonType.NotEqual, true, packetname);
            ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, CAL_ENTERResponse3, MsgDecodedEnum.MPP_ExtCalFlag, 80, ComparisonType.LessThanOrEqualTo, true, packetname, string.Concat("[>= 80]"));
            ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, CAL_ENTERResponse3, MsgDecodedEnum.MPP_CalQOption, 5, ComparisonType.NotEqual, true, packetname, string.Concat("[= 10]"), true);
        }
    }

}
