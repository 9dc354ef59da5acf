/*
 * Checks the identification packet sent after the 128 kHz and 360 kHz assertions. It must carry
 * major version 2, a minor version between 0 and a maximum read from the helper at construction,
 * and an Ext bit of 1. ExecuteTestcase captures one batch of messages when the case is selected.
 * ValidateTest hands the first capture to ValidateSubTest, which runs both assertion checks and
 * then validates the identification packet found between the resulting index and the capture's
 * stop index. Every check writes into one sub-result, which a finally block posts to the main
 * result.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;



namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase
{
    class MPP_PRX_CPX_CFG_S02_IDX_002 : TCExecutionAbstract
    {

        /// <summary>
        /// Defines the accepted version range. The major version must equal MajorVersion exactly,
        /// and the minor version must lie inclusively between MinorVersion_min and
        /// MinorVersion_max. The maximum is read once, in the constructor.
        /// </summary>
        private int MajorVersion;
        private int MinorVersion_max;
        private int MinorVersion_min;

        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        public MPP_PRX_CPX_CFG_S02_IDX_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Expects the basic identification packet at normal ping frequency, unlike the
            // extended-identification setups.
            var expPktlst = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.Identification);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.NormalPingFrequency, Phase_Type.Identification_And_Configuration_Phase, expPktlst);
            MajorVersion = 2;

            MinorVersion_max = ObjComm.obj_MPPhelper_2_2.UpdateMinorVersionBasedonSpec();
            MinorVersion_min = 0;
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;

            // The service is started and stopped whether or not the case is selected; messages are
            // captured only when it is.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            int time = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            // An unselected case leaves qIvalidationhelpers empty, and ValidateTest then reports
            // the test as incomplete.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId);
                ObjComm.waitforvalidMsgs(10, time, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotSelected, testCase.TestResultObject.TestCoilType));
            }


            ObjComm.Stop_Service(testCase.TestId, null, false);
            return result;

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {

            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is validated.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }


            return result;

        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            QITestResult iTest11 = new QITestResult("Verify ID packet parameters", 1);

            try
            {

                // This index starts at 0 and is passed by ref to both assertion checks. Whatever
                // index they leave is where the identification search begins.
                int _360stInd = 0;
                int spInd = QiPktData.tcParams.TestStopInd;


                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool _Res = false;
                //1. Verifying 128 KHz ASSERTION

                _Res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(iTest11, _128kHzAssertion, ref _360stInd, "128kHz");
                // If either assertion fails, validation ends with only the assertion status in
                // iTest11, and the finally block still posts it.
                if (!_Res)
                {
                    return result;
                }
                //1.1. Verifying 360 KHz ASSERTION
                _Res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(iTest11, _360kHzAssertion, ref _360stInd, "360kHz");
                if (!_Res)
                {
                    return result;
                }
                //2. Verifying Packets
                ValidateIdPktDataFormat(QiPktData.allmgs, _360stInd, spInd, iTest11);

            }
            catch (Exception _Ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + _Ex); }
            finally
            {
                // Runs on every exit, including early returns and logged exceptions.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { iTest11 });
            }

            return result;

        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        //ID packet verification algo
        private void ValidateIdPktDataFormat(List<iMsg> allmgs, int _360StInd, int spInd, QITestResult testRes)
        {
            QIMsg _360IdPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.Identification, _360StInd, spInd, isAssertionNeeded: true);

            if (_360IdPkt != null)
            {
                // The mapping description shows the packet time in microseconds.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testRes, _360IdPkt, "ID Packet found at " + _360IdPkt.dStartTime.FormatTime(Units.MICRO));
                // The Ext-bit check runs after the version check on the same result, and a
                // version failure stands, so the final result reflects both checks.
                ValIdVersionFld(testRes, _360IdPkt);
                ValidateExtBit(testRes, _360IdPkt);

            }
            else
            {
                // A missing identification packet is a failure here rather than incomplete, and
                // neither field check runs.
                testRes.UpdateTestResult(TestResult.FAIL);
                testRes.UpdateTestDesc("Couldn't capture Id packet, please rerun the setup and verify");
            }
        }

        private void ValIdVersionFld(QITestResult testRes, QIMsg _360IdPkt)
        {
            QIMsgElement requiredMajorVersion = ObjComm.obj_MPPhelper.GetQIdecodedElement(_360IdPkt.iMsgElements, MsgDecodedEnum.ID_MajorVersion);
            QIMsgElement requiredMinorVersion = ObjComm.obj_MPPhelper.GetQIdecodedElement(_360IdPkt.iMsgElements, MsgDecodedEnum.ID_MinorVersion);

            // Builds the text listing the accepted minor versions. Range takes the minimum and a
            // count of max minus min plus 1, clamped at 0. With max 2 this gives 0, 1, 2 and the
            // text "0, 1 or 2"; with max 0 it gives "0"; with max below min the count is 0 and the
            // text is empty.
            var Supp_Minver = Enumerable.Range(MinorVersion_min, Math.Max(0, MinorVersion_max - MinorVersion_min + 1)).Select(x => x.ToString()).ToArray();
            string result;
            if (Supp_Minver.Length <= 1)
                result = Supp_Minver.FirstOrDefault() ?? string.Empty;
            else
                result = string.Join(", ", Supp_Minver.Take(Supp_Minver.Length - 1)) + " or " + Supp_Minver.Last();
            var notSupp_minVer = result;

            // Both decoded fields must be present. Otherwise the result fails and no version
            // measurement is recorded.
            if ((requiredMajorVersion != null) && (requiredMinorVersion != null))
            {
                var Responded_majorversion = requiredMajorVersion.DecodedVal;
                var Responded_MinorVersion = requiredMinorVersion.DecodedVal;

                if (Responded_majorversion == MajorVersion)
                {
                    // The range is inclusive at both ends: with max 2, minor 2 passes and minor 3
                    // fails.
                    if (Responded_MinorVersion >= MinorVersion_min && Responded_MinorVersion <= MinorVersion_max)
                    {
                        testRes.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        testRes.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    testRes.UpdateTestResult(TestResult.FAIL);
                }
                // TestDesc is assigned directly with the received and expected versions rather
                // than added through UpdateTestDesc.
                testRes.TestDesc = string.Format("The Major Version is set to {0}, and the Minor version is set to {1}", Responded_majorversion, Responded_MinorVersion)
                                      + string.Format("\n[Expected Major Version: {0}, Expected Minor Version: {1}]", MajorVersion, notSupp_minVer);

                // Both version numbers are recorded whether the check passed or failed.
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.ID_MAJOR_VERSION, _360IdPkt.dStartTime, Responded_majorversion, Measurement_Unit.None, Measurement_Unit_Prefix.None));
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.ID_MINOR_VERSION, _360IdPkt.dStartTime, Responded_MinorVersion, Measurement_Unit.None, Measurement_Unit_Prefix.None));
            }
            else
            {
                testRes.UpdateTestResult(TestResult.FAIL);
                testRes.UpdateTestDesc("Couldn't capture ID packet with major and minor version field");
            }
        }

        private void ValidateExtBit(QITestResult testRes, QIMsg _360IdPkt)
        {
            // The Ext bit is read from the ID_Flag element. Only a decoded value of exactly 1
            // passes, and the value is recorded as a measurement in either case.
            QIMsgElement extbitele = ObjComm.obj_MPPhelper.GetQIdecodedElement(_360IdPkt.iMsgElements, MsgDecodedEnum.ID_Flag);

            if (extbitele != null)
            {
                var value = extbitele.DecodedVal;

                if (value == 1)
                {
                    testRes.UpdateTestResult(TestResult.PASS);
                    testRes.UpdateTestDesc("ID packet with [Ext] bit is set to 1");
                }
                else
                {
                    testRes.UpdateTestResult(TestResult.FAIL);
                    testRes.UpdateTestDesc(string.Format("ID packet with [Ext] bit is not set to 1.Obtained value:{0}", value));
                }

                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.ID_FLAG, _360IdPkt.dStartTime, value, Measurement_Unit.None, Measurement_Unit_Prefix.None));
            }
            else
            {
                testRes.UpdateTestResult(TestResult.FAIL);
                testRes.UpdateTestDesc("Couldn't capture ID packet with ext field");
            }
        }
    }
}
