/*
 * Runs one MPP PRx test that checks the receiver's reply to each expected proprietary DSR packet
 * from the tester, then grades the capture. The constructor registers the expected 360 kHz
 * power-transfer packet list. ExecuteTestcase captures the traffic into one QIvalidationhelper,
 * and ValidateTest hands it to ValidateSubTest. There, the 128 kHz assertion, the 360 kHz
 * assertion and the power-transfer phase must pass in that order before each expected packet is
 * paired with the PRx reply that follows it. START_INDEX and STOP_INDEX are fields shared by all
 * the helpers and move forward as each step finds a message, so every search depends on the calls
 * made before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using static AppFrameWork.StaticHelpers;
using WelvoTra.MPP_Development;
using static AppFrameWork.ExtensionMethods;
namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Other_MPP_Tests
{
    /// <summary>
    /// Class containing code to execute MPP_PRX_CPX_MISC_DSR_PROP.
    /// </summary>
    public class MPP_PRX_CPX_MISC_DSR_PROP : TCExecutionAbstract
    {
        /// <summary>
        /// Message-index window for the packet searches; the helpers move both bounds as they go,
        /// and the searches in this class treat both bounds as exclusive.
        /// </summary>
        int START_INDEX = -1, STOP_INDEX = -1;
        /// <summary>
        /// Expected tester packet type, chosen from the test case by get_prop_packet; it stays
        /// Unknown when the test case matches none of its cases.
        /// </summary>
        MsgType prop_packet = MsgType.Unknown;
        QITestResult itest1 = new QITestResult("Verify power transfer phase", 1);
        /// <summary>
        /// Parent result for the per-sequence children that get_all_prop_packet adds, one for each
        /// expected packet found.
        /// </summary>
        QITestResult itest2 = new QITestResult("Verify PROP packets and response", 2);
        List<QIMsg> PROP_list = new List<QIMsg>();
        public MPP_PRX_CPX_MISC_DSR_PROP()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Sets a shared static flag on MPP_Helper, then registers the expected 360 kHz
            // power-transfer packets, built around FSK_Ping360, as the sequence for the PT_PropPT
            // phase.
            MPP_Helper.isMultipleCondition = true;
            List<PacketDataModel> PackDataModel_lst_2 = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForPTPhase_360kHz(MsgType.FSK_Ping360);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.OpFreq360Khz, Phase_Type.PT_PropPT, PackDataModel_lst_2);
        }

        /// <summary>
        /// For MPP_PRX_CPX_MISC_DSR_PROP no tasks are done in this method
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// For MPP_PRX_CPX_MISC_DSR_PROP the following tasks are done in this method
        /// 1.Start Service
        /// 2.Start MPPTestCase
        /// 3.Stop Service
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool functionReturn = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait budget scales with the number of selected test cases; for example, three
            // selected cases wait three times the per-case constant.
            int TEST_CASE_TIME = WelvoTra.MPP_Development.Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            CoilType coilInfo = CoilType.NONE;
            ObjComm.startTestCase_MPP(3, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.LinearPowerTransfer_Vrect, true);
            ObjComm.waitforvalidMsgs(10, TEST_CASE_TIME, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // Only the first helper in this list is validated later.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Qi_V1_30_MPP_PRx_Misc, coilInfo));
            ObjComm.Stop_Service(testCase.TestId);
            return functionReturn;
        }


        /// <summary>
        /// For MPP_PRX_CPX_MISC_DSR_PROP this method will do nothing
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// For MPP_PRX_CPX_MISC_DSR_PROP the following tasks are done in this method
        /// 1) Validate the test by analyzing the data.
        /// 2) Set the "iResult" with the appropriate result enum value.
        /// 3) Set the "sResultDesc" with the appropriate result description string.
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool functionReturn = false;
            // With no captured helper, the result is INCOMPLETE rather than FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc(@"Could not capture complete messages, Verify the setup and rerun");
            }
            return functionReturn;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var functionReturn = false;
            try
            {

                AssersionMsg Assertion_128 = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg Assertion_360 = QiPktData.tcParams._360kHzAssertion;
                STOP_INDEX = QiPktData.tcParams.TestStopInd;
                bool isAssertionPassed = false;
                // START_INDEX is passed by ref, so each passed assertion moves the search start
                // past it, and the 360 kHz check begins where the 128 kHz one ended.
                isAssertionPassed = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, Assertion_128, ref START_INDEX, "128kHz");
                if (!isAssertionPassed)
                {
                    return functionReturn;
                }
                isAssertionPassed = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, Assertion_360, ref START_INDEX, "360kHz");
                if (!isAssertionPassed)
                {
                    return functionReturn;
                }

                // The expected packet type must be chosen before get_all_prop_packet filters on
                // it.
                get_prop_packet();
                bool chk_cts_1 = verify_cts_1(QiPktData);
                if (chk_cts_1)
                {
                    get_all_prop_packet(QiPktData);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> " + "ValidateSubTest()" + ex);
            }
            finally
            {
                // This runs on every exit, including the early returns and after a logged
                // exception, so itest1 and itest2 are always merged into the parent result.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2 });
            }
            return functionReturn;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
        private void map_update_itest(QIMsg msg, QITestResult testobj)
        {
            if (msg != null)
            {
                // Moves the shared search start to the mapped message, so the next search in the
                // same window begins after it.
                START_INDEX = msg.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj, msg, "");
            }

        }

        private bool verify_cts_1(QIvalidationhelper QiPktData)
        {
            bool passfail = false;

            (passfail, START_INDEX) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest1, START_INDEX, STOP_INDEX, false, true);

            return passfail;
        }
        private void get_prop_packet()
        {

            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.Qi_V1_30_MPP_PRx_PROP_DSR_BBPrimeSuc:
                    prop_packet = MsgType.PrxPropBpSuc;
                    break;
                case ComplianceTestEnum.Qi_V1_30_MPP_PRx_PROP_DSR_BBPrimeFail:
                    prop_packet = MsgType.PrxPropBpFail;
                    break;
                case ComplianceTestEnum.Qi_V1_30_MPP_PRx_PROP_DSR_CEPSuc:
                    prop_packet = MsgType.PrxPropCepSuc;
                    break;
                case ComplianceTestEnum.Qi_V1_30_MPP_PRx_PROP_DSR_CEPFail:
                    prop_packet = MsgType.PrxPropCepFail;
                    break;
                case ComplianceTestEnum.Qi_V1_30_MPP_PRx_PROP_DSR_Change:
                    prop_packet = MsgType.PropDsrChange;
                    break;
                case ComplianceTestEnum.Qi_V1_30_MPP_PRx_PROP_DSR_Renegotiation:
                    prop_packet = MsgType.PropDsrRenegotiation;
                    break;
                case ComplianceTestEnum.Qi_V1_30_MPP_PRx_PROP_DSR_Removal:
                    prop_packet = MsgType.PropDsrRemoval;
                    break;
                case ComplianceTestEnum.Qi_V1_30_MPP_PRx_PROP_DSR_Ignored:
                    prop_packet = MsgType.PropPtPropDinternalignored;
                    break;
            }
        }

        private void get_all_prop_packet(QIvalidationhelper QiPktData)
        {
            // Only XPlrReduced messages strictly inside the window count; ATN messages in the same
            // window are counted only for the report when the expected packets are short.
            PROP_list = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > START_INDEX && x.iMsgInd < STOP_INDEX && x.msgType == prop_packet && x.msgCategory == MsgCategory.XPlrReduced);
            List<QIMsg> atnlst = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > START_INDEX && x.iMsgInd < STOP_INDEX && x.msgType == MsgType.ATN && x.msgCategory == MsgCategory.XPlrReduced);
            if (PROP_list.Count > 0)
            {
                // Ten packets are expected. Extra ones are dropped, and fewer mark itest2
                // INCOMPLETE, but the packets found are still checked below.
                if (PROP_list.Count >= 10)
                    PROP_list = PROP_list.Take(10).ToList();
                else
                {
                    itest2.UpdateTestResult(TestResult.INCOMPLETE);
                    itest2.UpdateTestDesc($"[{TestDescriptionStatus.INC}]: {PROP_list.Count}/10 {prop_packet} packets were found");
                    itest2.UpdateTestDesc($"{atnlst.Count} ATN packets were found");
                    if (atnlst.Count > 0) map_update_itest(atnlst.First(), itest2);
                }
                // Sequence i covers the messages from packet i to packet i+1, and the last
                // sequence runs to the end of allmgs. For example, packets at indices 50, 80 and
                // 110 give the windows (50,80), (80,110) and (110, allmgs.Count).
                for (int i = 1; i <= PROP_list.Count; i++)
                {
                    if (i >= PROP_list.Count)
                    {
                        STOP_INDEX = QiPktData.allmgs.Count;
                    }
                    else
                    {
                        STOP_INDEX = PROP_list[i].iMsgInd;
                    }
                    QITestResult test = new QITestResult($"Sequence-{i}");
                    // This must run before check_prop_response, because it sets START_INDEX to
                    // this packet's index.
                    map_update_itest(PROP_list[i - 1], test);
                    test.UpdateTestDesc($"PTx: {PROP_list[i - 1].msgType}, {PROP_list[i - 1].dStartTime}s");
                    check_prop_response(test, QiPktData, PROP_list[i - 1]);
                    itest2.AddTest(test, true);
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.INCOMPLETE);
                itest2.UpdateTestDesc($"[{TestDescriptionStatus.INC}]:{prop_packet} packets were not found");
                itest2.UpdateTestDesc($"{atnlst.Count} ATN packets were found");
                if (atnlst.Count > 0) map_update_itest(atnlst.First(), itest2);
            }
        }
        private void check_prop_response(QITestResult testobj, QIvalidationhelper QiPktData, QIMsg prop)
        {
            // Takes the first bootstrap message in the window, skipping extended control errors
            // and 360 kHz pings; if that first message is anything else, the sequence fails.
            QIMsg resp = QiPktData.qIMsgs.Find(x => x.iMsgInd > START_INDEX && x.iMsgInd < STOP_INDEX && x.msgCategory == MsgCategory.Bootstrap && x.msgType != MsgType.ExtCtrlError && x.msgType != MsgType.FSK_Ping360);
            // The sequence passes only if that message is a DataReq whose decoded value is 0x55;
            // the reply time is then stored as a T_PropResponse measurement.
            if (resp != null && resp.msgType == MsgType.DataReq && ObjComm.obj_MPPhelper.GetQIdecodedElement(resp.iMsgElements, MsgDecodedEnum.DataReq).DecodedVal == 0x55)
            {
                map_update_itest(resp, testobj);
                testobj.UpdateTestResult(TestResult.PASS);
                testobj.UpdateTestDesc($"PRx: DSR/nd, {resp.dStartTime}s");
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.T_PropResponse, resp.dStartTime, 0, Measurement_Unit.Unknown, Measurement_Unit_Prefix.None));
            }
            else
            {
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc($"[{TestDescriptionStatus.FAIL}]: DSR/nd response was not found");
            }
        }
    }
}
