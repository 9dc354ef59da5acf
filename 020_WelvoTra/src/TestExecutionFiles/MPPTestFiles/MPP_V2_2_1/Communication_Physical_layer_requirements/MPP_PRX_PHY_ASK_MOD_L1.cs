/*
 * Three compliance test-case runners built on TCExecutionAbstract. Each runner starts the tester
 * service, saves the MPP memory bank to MemBankData.bin, starts a test run on the tester, waits
 * for messages and stores the captured set as a single QIvalidationhelper. MPP_PRX_PHY_ASK_MOD_L1
 * passes its test case, communication object and helper list to a same-named class in the MPP
 * namespace during PreValidationCheck, and that object does the validation. The two 360_DP_LPM
 * runners validate eye measurements themselves. They check request packets from the identification
 * and negotiation phases and pass when Npass ≥ Ntotal−2. The two differ only in the first argument
 * to startTestCase_MPP (1 or 4) and in the eye-closure threshold (0.75 or 0.5).
 */
using AppFrameWork;
using DorvoNor;
using WelvoTra.MPP_Development;
using WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms.DataVisualization.Charting;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Communication_Physical_layer_requirements
{
    public class MPP_PRX_PHY_ASK_MOD_L1 : TCExecutionAbstract
    {
        /// <summary>
        /// Instance of the MPP-namespace class of the same name that performs ValidateTest for this
        /// runner; it has no test state until PreValidationCheck assigns it.
        /// </summary>
        private MPP.Communication_Physical_layer_requirements.MPP_PRX_PHY_ASK_MOD_L1 reflectionObj = null;
        /// <summary>
        /// Gets the tester communication object, starts an empty helper list and sets
        /// phase-sequence parameters for the identification and configuration phase, using the
        /// frequency enum's default (zero) value.
        /// </summary>
        public MPP_PRX_PHY_ASK_MOD_L1()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(default(OperatingFrequency), Phase_Type.Identification_And_Configuration_Phase, null, true);
            reflectionObj = new MPP.Communication_Physical_layer_requirements.MPP_PRX_PHY_ASK_MOD_L1();
        }
        /// <summary>
        /// Runs one capture cycle: start service, snapshot memory bank, start the run, wait,
        /// collect messages, stop service. It returns false in every case; the pass or fail result
        /// comes later from ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool CurrAppRetCode = false;
            ObjComm.Start_Service(testCase.TestId);
            // Wait budget scales with the number of selected test cases; with three selected, the
            // wait is three times the per-test constant.
            int waittime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // The memory bank is written to disk before the run starts, so the file holds the
            // state the run began with.
            JSONSerializer.SerializeInBin(FWAppObj.FWHost.RTDataManager.m_MemBank_MPP, FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");
            ObjComm.startTestCase_MPP(3, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Testing, true, 0);
            ObjComm.waitforvalidMsgs(10, waittime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // Everything captured becomes one helper tagged Other with the test's coil type; later
            // validation reads it as the single captured set.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Other, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId);
            return CurrAppRetCode;
        }
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Must run before ValidateTest. Assigning the list shares the same List instance, so
        /// helpers added by ExecuteTestcase are visible to reflectionObj. Returns false.
        /// </summary>
        public override bool PreValidationCheck()
        {
            bool CurrAppRetCode = false;
            reflectionObj.testCase = testCase;
            reflectionObj.ObjComm = ObjComm;
            reflectionObj.qIvalidationhelpers = qIvalidationhelpers;
            return CurrAppRetCode;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
           return false;
        }
        public override bool ValidateTest()
        {
            // The result comes entirely from the delegated object, which needs the state assigned
            // in PreValidationCheck.
            return reflectionObj.ValidateTest();
        }
    }

    /// <summary>
    /// Runner that captures a session at 115 to 200 and validates eye measurements on request
    /// packets; its limits use an eye-closure threshold of 0.75.
    /// </summary>
    class MPP_PRX_PHY_ASK_MOD_360_DP_LPM : TCExecutionAbstract
    {
        public MPP_PRX_PHY_ASK_MOD_360_DP_LPM()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Phase-sequence parameters target the negotiation phase in the 115 to 200 band, the
            // same band that ValidateSubTest later searches.
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Frequency_115_to_200, Phase_Type.Negotiation_phase);
        }
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Same capture sequence as the L1 runner, but it uses a sub-test ID and a coil-position
        /// bit from the test enum and a 15-minute base wait. Returns false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool CurrAppRetCode = false;
            ObjComm.Start_Service(testCase.TestId);
            JSONSerializer.SerializeInBin(FWAppObj.FWHost.RTDataManager.m_MemBank_MPP, FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");
            // Bit value for the lateral coil position (for example LatPos3 gives 4), passed as the
            // last argument of startTestCase_MPP.
            int positionID = GetPositionId(testCase.TestCaseEnum);
            int TestID = ObjComm.obj_MPPhelper_2_2.GetSubTestID(testCase.TestCaseEnum);
            int waittime = ObjComm.QITimingParameters._15_MinutesDelay * MPP_Helper.noOfTestCaseSel;
            // First argument is 1 here; the _P1 runner passes 4 with otherwise identical
            // arguments.
            ObjComm.startTestCase_MPP(1, TestID, MPP_TestCase_Phase_TPT.Testing, true, positionID);
            ObjComm.waitforvalidMsgs(10, waittime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Other, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId);
            return CurrAppRetCode;
        }
        public override bool PreValidationCheck()
        {
         
            return true;
        }
        /// <summary>
        /// Validates only the first captured helper. With no helpers, the test is marked FAIL with
        /// a rerun hint. Always returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool CurrAppRetCode = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result that ValidateSubTest left on the test result object after
                // merging its sub-tests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return CurrAppRetCode;
        }

        /// <summary>
        /// Builds one "Validate NPass" sub-test and a list of per-packet eye sub-tests. The steps
        /// are: check the ping phase, locate the identification and negotiation phases, collect
        /// request packets, run eye measurements against the magnitude and phase limits, then grade
        /// Npass against Ntotal. The finally block attaches both to testobj on every path,
        /// including early returns and exceptions.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool CurrAppRetCode = false;
            int Npass = 0;
            int NpassMag = 0;
            int NpassSlew = 0;
            int Ntotal = 0;
            bool skip = false;
            QITestResult MainSubTest = new QITestResult("Validate NPass");
            MainSubTest.UpdateTestDesc("Expected: Npass ≥ Ntotal-2");
            List<QITestResult> MagPhaeSubTest = new List<QITestResult>();
            try
            {
                // ValidatePingPhase records its own findings on MainSubTest. A false result ends
                // validation here, and the finally block still attaches MainSubTest.
                CurrAppRetCode = ObjComm.obj_MPPhelper_2_2.ValidatePingPhase(new List<QITestResult>() { MainSubTest }, QiPktData, OperatingFrequency.Frequency_115_to_200);
                if (!CurrAppRetCode)
                    return CurrAppRetCode;

                // MsgType.NONE is passed as the message filter. A missing phase marks MainSubTest
                // FAIL and returns the ping-phase result, which is true at this point.
                QIPhaseControl IdPhase = ObjComm.obj_MPPhelper_2_2.GetMaxPhaseMsgs(QiPktData, Phase_Type.Identification_And_Configuration_Phase, OperatingFrequency.Frequency_115_to_200, MsgType.NONE);
                if (IdPhase == null)
                {
                    MainSubTest.UpdateTestResult(TestResult.FAIL);
                    MainSubTest.UpdateTestDesc("TPT failed to log identification and configuration phase");
                    return CurrAppRetCode;
                }
                QIPhaseControl NeogoPhase = ObjComm.obj_MPPhelper_2_2.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, OperatingFrequency.Frequency_115_to_200, MsgType.NONE);
                if (NeogoPhase == null)
                {
                    MainSubTest.UpdateTestResult(TestResult.FAIL);
                    MainSubTest.UpdateTestDesc("TPT failed to log negotiation phase");
                    return CurrAppRetCode;
                }
                //Adding just req packets
                List<QIMsg> finalEyeQipkts = AddReqPktsToList(IdPhase, NeogoPhase, MainSubTest);
                // Limits are set through out parameters; if construction throws, both are null
                // when passed to the eye measurement.
                EyeResultsLimits PhaseEyeResults; EyeResultsLimits MagEyeResults;
                UpdateTestLimits(out PhaseEyeResults, out MagEyeResults);
                // Ntotal counts the identification packets found plus every negotiation request
                // packet. With both identification packets and five negotiation requests, Ntotal
                // is 7 and a pass needs Npass ≥ 5.
                Ntotal = finalEyeQipkts.Count;

                //Validate phase eye test results
                (Npass, NpassMag, NpassSlew, skip) = ObjComm.obj_MPPhelper.UpdateEyeMeasureForQIPkts(MagPhaeSubTest, finalEyeQipkts, Npass, MagEyeResults, PhaseEyeResults, true);
                // A user skip marks FAIL and a skip description, but execution continues to the
                // grading below.
                if (skip)
                {
                    MainSubTest.UpdateTestDesc("User stopped or skipped the test case");
                    MainSubTest.UpdateTestResult(TestResult.FAIL);
                }
                // Npass is recorded as a unitless measurement stamped with the first packet's
                // start time; nothing is recorded when no packets were collected.
                if (finalEyeQipkts?.Count > 0)
                {
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tFSKMaxPingDelay_s, finalEyeQipkts.FirstOrDefault().dStartTime, Npass, Measurement_Unit.Unitless));
                }
                // A shortfall gives NotTested rather than FAIL. Tracing the comparison, Ntotal 0
                // gives a threshold of −2, so Npass 0 yields PASS.
                if (Npass >= (Ntotal - 2)) MainSubTest.UpdateTestResult(TestResult.PASS); else MainSubTest.UpdateTestResult(TestResult.NotTested);
                // NpassSlew is the count reported as the phase pass count.
                MainSubTest.UpdateTestDesc($"Npass_mag: {NpassMag}\n" +
              $"Npass_phase: {NpassSlew}\n" +
              $"Ntotal: {Ntotal}\n" +
              $"Npass: {Npass}");
            }
            catch (Exception ex)
            {
                // An exception is only logged. The return value keeps whatever ValidatePingPhase
                // produced.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                // MainSubTest is merged first through UpdateMainTestRes, then the per-packet eye
                // sub-tests are appended to testobj.TestList.
                List<QITestResult> MainSubTestObjs = new List<QITestResult>() { MainSubTest };
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, MainSubTestObjs);
                testobj.TestList.AddRange(MagPhaeSubTest);

            }
            return CurrAppRetCode;

        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
        /// <summary>
        /// Maps lateral positions 1 to 5 to single bits 1, 2, 4, 8 and 16; any other position gives
        /// 0.
        /// </summary>
        private int GetPositionId(ComplianceTestEnum testCaseEnum)
        {
            int pos = 0;
            CoilPositionField CoilPos = EnumHelper.GetEnumBasedOnAttribute<CoilPositionField>(EnumHelper.GetCoilPositionFromEnum(testCaseEnum), TestCaseAttributes.CoilPositionFields);
            switch (CoilPos)
            {
                case CoilPositionField.LatPos1:
                    pos = 1; break;
                case CoilPositionField.LatPos2:
                    pos = 2; break;
                case CoilPositionField.LatPos3:
                    pos = 4; break;
                case CoilPositionField.LatPos4:
                    pos = 8; break;
                case CoilPositionField.LatPos5:
                    pos = 16; break;
                default:
                    pos = 0; break;

            }
            return pos;
        }

        /// <summary>
        /// Phase and magnitude eye limits for this runner, both with an eye-closure threshold of
        /// 0.75. On an exception both outputs are null and the error is logged at Info level.
        /// </summary>
        private void UpdateTestLimits(out EyeResultsLimits PhaseEyeResults, out EyeResultsLimits MagEyeResults)
        {
            try
            {
                PhaseEyeResults = new EyeResultsLimits(t_minus: 3, e_minus: 13, is_e_plus: false, t_plus: -1, EyeClosureThreshold: 0.75);
                MagEyeResults = new EyeResultsLimits(t_minus: 150, e_minus: 13, t_plus: 3, is_e_plus: true, EyeClosureThreshold: 0.75);
            }
            catch (Exception ex)
            {
                PhaseEyeResults = null;
                MagEyeResults = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Returns the packets to measure, in order: the SelReq1 and JoinReq packets from the
        /// identification phase, then every Req-category message from the negotiation phase in its
        /// logged order. A missing identification packet marks itest FAIL and is left out, while
        /// the rest are still gathered. An exception returns whatever was collected up to that
        /// point.
        /// </summary>
        private List<QIMsg> AddReqPktsToList(QIPhaseControl idPhase, QIPhaseControl negPhase, QITestResult itest)
        {
            List<QIMsg> reqPktslist = new List<QIMsg>();
            try
            {
                (MsgType msgType, MsgDecodedEnum decodedEnum)[] ids = new[]{
                (MsgType.SelectionRequestConfigurationID,MsgDecodedEnum.SelReq1),
                (MsgType.JoinRequest_PT_to_PTU,MsgDecodedEnum.JoinReq)
            };

                //for id packets validation
                foreach (var (msgType, decodedEnum) in ids)
                {
                    // Each lookup is independent, so a missing SelReq1 does not stop the JoinReq
                    // lookup.
                    AddMessageToList(idPhase, itest, reqPktslist, msgType, decodedEnum);
                }

                //Add req packets from negotiation
                reqPktslist.AddRange(negPhase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Req));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(null) + " - Exception: " + ex.Message);
            }
            return reqPktslist;
        }
        /// <summary>
        /// Adds the matching request-category message from the phase, or marks itest FAIL with the
        /// packet's short name when none is found.
        /// </summary>
        private void AddMessageToList(QIPhaseControl qIPhase, QITestResult itest, List<QIMsg> reqPktslist, MsgType msgType, MsgDecodedEnum decodedEnum)
        {
            QIMsg ReqPkt = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(qIPhase.qIMsgs, msgType, decodedEnum, MsgCategory.Req);
            if (ReqPkt != null)
            {
                reqPktslist.Add(ReqPkt);
            }
            else
            {
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc("TPT failed to log " + msgType.GetPacketShortForm() + " packet");
            }
        }


    }


    /// <summary>
    /// Same flow as MPP_PRX_PHY_ASK_MOD_360_DP_LPM, except that startTestCase_MPP receives 4 as its
    /// first argument and both eye limits use a closure threshold of 0.5.
    /// </summary>
    class MPP_PRX_PHY_ASK_MOD_360_DP_LPM_P1 : TCExecutionAbstract
    {
        public MPP_PRX_PHY_ASK_MOD_360_DP_LPM_P1()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Frequency_115_to_200, Phase_Type.Negotiation_phase);
        }
        public override void PreExecutionCheck()
        {
        }
        public override bool ExecuteTestcase()
        {
            bool CurrAppRetCode = false;
            ObjComm.Start_Service(testCase.TestId);
            JSONSerializer.SerializeInBin(FWAppObj.FWHost.RTDataManager.m_MemBank_MPP, FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");
            int positionID = GetPositionId(testCase.TestCaseEnum);
            int TestID = ObjComm.obj_MPPhelper_2_2.GetSubTestID(testCase.TestCaseEnum);
            int waittime = ObjComm.QITimingParameters._15_MinutesDelay * MPP_Helper.noOfTestCaseSel;
            // First argument is 4 here, against 1 in the sibling runner; the other arguments are
            // built the same way.
            ObjComm.startTestCase_MPP(4, TestID, MPP_TestCase_Phase_TPT.Testing, true, positionID);
            ObjComm.waitforvalidMsgs(10, waittime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Other, testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId);
            return CurrAppRetCode;
        }
        public override bool PreValidationCheck()
        {

            return true;
        }
        public override bool ValidateTest()
        {
            bool CurrAppRetCode = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return CurrAppRetCode;
        }

        /// <summary>
        /// Same grading as the sibling runner: the ping phase, both phases and the request packets
        /// must be found, then Npass ≥ Ntotal−2 gives PASS and anything less gives NotTested.
        /// Sub-tests are attached in finally on every path.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool CurrAppRetCode = false;
            int Npass = 0;
            int NpassMag = 0;
            int NpassSlew = 0;
            int Ntotal = 0;
            bool skip = false;
            QITestResult MainSubTest = new QITestResult("Validate NPass");
            MainSubTest.UpdateTestDesc("Expected: Npass ≥ Ntotal-2");
            List<QITestResult> MagPhaeSubTest = new List<QITestResult>();
            try
            {
                CurrAppRetCode = ObjComm.obj_MPPhelper_2_2.ValidatePingPhase(new List<QITestResult>() { MainSubTest }, QiPktData, OperatingFrequency.Frequency_115_to_200);
                if (!CurrAppRetCode)
                    return CurrAppRetCode;

                QIPhaseControl IdPhase = ObjComm.obj_MPPhelper_2_2.GetMaxPhaseMsgs(QiPktData, Phase_Type.Identification_And_Configuration_Phase, OperatingFrequency.Frequency_115_to_200, MsgType.NONE);
                if (IdPhase == null)
                {
                    MainSubTest.UpdateTestResult(TestResult.FAIL);
                    MainSubTest.UpdateTestDesc("TPT failed to log identification and configuration phase");
                    return CurrAppRetCode;
                }
                QIPhaseControl NeogoPhase = ObjComm.obj_MPPhelper_2_2.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, OperatingFrequency.Frequency_115_to_200, MsgType.NONE);
                if (NeogoPhase == null)
                {
                    MainSubTest.UpdateTestResult(TestResult.FAIL);
                    MainSubTest.UpdateTestDesc("TPT failed to log negotiation phase");
                    return CurrAppRetCode;
                }
                //Adding just req packets
                List<QIMsg> finalEyeQipkts = AddReqPktsToList(IdPhase, NeogoPhase, MainSubTest);
                EyeResultsLimits PhaseEyeResults; EyeResultsLimits MagEyeResults;
                UpdateTestLimits(out PhaseEyeResults, out MagEyeResults);
                // Example: one identification packet missing and four negotiation requests gives
                // Ntotal 5, so PASS needs Npass ≥ 3.
                Ntotal = finalEyeQipkts.Count;

                //Validate phase eye test results
                (Npass, NpassMag, NpassSlew, skip) = ObjComm.obj_MPPhelper.UpdateEyeMeasureForQIPkts(MagPhaeSubTest, finalEyeQipkts, Npass, MagEyeResults, PhaseEyeResults, true);
                if (skip)
                {
                    MainSubTest.UpdateTestDesc("User stopped or skipped the test case");
                    MainSubTest.UpdateTestResult(TestResult.FAIL);
                }
                if (finalEyeQipkts?.Count > 0)
                {
                    testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tFSKMaxPingDelay_s, finalEyeQipkts.FirstOrDefault().dStartTime, Npass, Measurement_Unit.Unitless));
                }
                // As in the sibling runner, Ntotal of 0 or 1 makes the threshold negative, so any
                // Npass passes.
                if (Npass >= (Ntotal - 2)) MainSubTest.UpdateTestResult(TestResult.PASS); else MainSubTest.UpdateTestResult(TestResult.NotTested);
                MainSubTest.UpdateTestDesc($"Npass_mag: {NpassMag}\n" +
              $"Npass_phase: {NpassSlew}\n" +
              $"Ntotal: {Ntotal}\n" +
              $"Npass: {Npass}");
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                // Runs even after early returns, so a failed phase lookup still reaches the test
                // result.
                List<QITestResult> MainSubTestObjs = new List<QITestResult>() { MainSubTest };
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, MainSubTestObjs);
                testobj.TestList.AddRange(MagPhaeSubTest);
            }
            return CurrAppRetCode;

        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
        /// <summary>
        /// Same position-to-bit mapping as the sibling runner: LatPos1 to LatPos5 become 1, 2, 4, 8
        /// and 16, and other positions become 0.
        /// </summary>
        private int GetPositionId(ComplianceTestEnum testCaseEnum)
        {
            int pos = 0;
            CoilPositionField CoilPos = EnumHelper.GetEnumBasedOnAttribute<CoilPositionField>(EnumHelper.GetCoilPositionFromEnum(testCaseEnum), TestCaseAttributes.CoilPositionFields);
            switch (CoilPos)
            {
                case CoilPositionField.LatPos1:
                    pos = 1; break;
                case CoilPositionField.LatPos2:
                    pos = 2; break;
                case CoilPositionField.LatPos3:
                    pos = 4; break;
                case CoilPositionField.LatPos4:
                    pos = 8; break;
                case CoilPositionField.LatPos5:
                    pos = 16; break;
                default:
                    pos = 0; break;

            }
            return pos;
        }

        /// <summary>
        /// Identical to the sibling's limits except for EyeClosureThreshold, which is 0.5 here
        /// instead of 0.75.
        /// </summary>
        private void UpdateTestLimits(out EyeResultsLimits PhaseEyeResults, out EyeResultsLimits MagEyeResults)
        {
            try
            {
                PhaseEyeResults = new EyeResultsLimits(t_minus: 3, e_minus: 13, is_e_plus: false, t_plus: -1, EyeClosureThreshold: 0.5);
                MagEyeResults = new EyeResultsLimits(t_minus: 150, e_minus: 13, t_plus: 3, is_e_plus: true, EyeClosureThreshold: 0.5);
            }
            catch (Exception ex)
            {
                PhaseEyeResults = null;
                MagEyeResults = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(ex));
            }
        }
        /// <summary>
        /// Builds the same packet list as the sibling: identification SelReq1 and JoinReq first,
        /// then negotiation requests.
        /// </summary>
        private List<QIMsg> AddReqPktsToList(QIPhaseControl idPhase, QIPhaseControl negPhase, QITestResult itest)
        {
            List<QIMsg> reqPktslist = new List<QIMsg>();
            try
            {
                (MsgType msgType, MsgDecodedEnum decodedEnum)[] ids = new[]{
                (MsgType.SelectionRequestConfigurationID,MsgDecodedEnum.SelReq1),
                (MsgType.JoinRequest_PT_to_PTU,MsgDecodedEnum.JoinReq)
            };

                //for id packets validation
                foreach (var (msgType, decodedEnum) in ids)
                {
                    AddMessageToList(idPhase, itest, reqPktslist, msgType, decodedEnum);
                }

                //Add req packets from negotiation
                reqPktslist.AddRange(negPhase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Req));
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, StaticHelpers.GetCurrentClassMethodName(null) + " - Exception: " + ex.Message);
            }
            return reqPktslist;
        }
        /// <summary>
        /// A null lookup marks itest FAIL but does not stop the caller from measuring the other
        /// packets.
        /// </summary>
        private void AddMessageToList(QIPhaseControl qIPhase, QITestResult itest, List<QIMsg> reqPktslist, MsgType msgType, MsgDecodedEnum decodedEnum)
        {
            QIMsg ReqPkt = ObjComm.obj_MPPhelper_2_2.GetExpectedQIMessage(qIPhase.qIMsgs, msgType, decodedEnum, MsgCategory.Req);
            if (ReqPkt != null)
            {
                reqPktslist.Add(ReqPkt);
            }
            else
            {
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc("TPT failed to log " + msgType.GetPacketShortForm() + " packet");
            }
        }
    }

}
