/*
 * Checks the Identification packet sent at 360 kHz in the ping and configuration phase. The
 * constructor registers the expected ID packet list for the 360 kHz negotiation phase on the
 * shared MPP helper. It also fixes the accepted version: major 2, minor from 0 up to the value
 * returned by UpdateMinorVersionBasedonSpec. ExecuteTestcase starts the ping/config test, waits
 * for messages and stores one capture. ValidateSubTest first locates the 128 kHz and then the 360
 * kHz assertions, which give the start index. It then finds the ID packet between that index and
 * the capture's stop index and checks the version fields and the Ext bit, recording both as
 * measurements. All checks write into a single sub-result, which is merged into the main result in
 * a finally block.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WelvoTra.MPP_Development;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP_V2_1.MPP_MCPE.Ping_and_Configuration_Phase
{
    // <summary>
    // Reception  at 360 kHz: Ping_and_Configuration_Phase_(ID)_Latest Message Variant_(Coil 2)
    // </summary>
    class MPP_PRX_CPX_CFG_S02_IDX_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Both assertions are read from the capture's tcParams each time ValidateSubTest runs.
        /// </summary>
        AssersionMsg _360kHzAssertion = null;
        AssersionMsg _128kHzAssertion = null;
        /// <summary>
        /// Set in the constructor. ValIdVersionFld requires an exact major match and a minor value
        /// inside the inclusive range from MinorVersion_min to MinorVersion_max.
        /// </summary>
        int MajorVersion = 0, MinorVersion_max = 0, MinorVersion_min = 0;

        public MPP_PRX_CPX_CFG_S02_IDX_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            qIvalidationhelpers = new List<QIvalidationhelper>();

            // The expected ID packet list is set on the shared helper at construction, before
            // ExecuteTestcase starts the capture.
            List<PacketDataModel> configPhase_ExpectedPackets = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.Identification);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Freq_360kHz, Phase_Type.Negotiation_phase, configPhase_ExpectedPackets);

            MajorVersion = 2;
            MinorVersion_max = ObjComm.obj_MPPhelper_2_2.UpdateMinorVersionBasedonSpec();
            MinorVersion_min = 0;

        }

        public override void PreExecutionCheck()
        {

        }


        public override bool ExecuteTestcase()
        {
            bool status = false;

            ObjComm.Start_Service(testCase.TestId, null);

            // The wait limit scales with the number of selected test cases. For example, with 3
            // selected it is three times the per-test constant.
            int inMiliSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The test is started in the ping and configuration phase. The subtest id comes
                // from the static MPP_Helper.subTestId.
                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Ping_and_config_Phase);
                ObjComm.waitforvalidMsgs(10, inMiliSec, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return status;
        }


        public override bool PreValidationCheck()
        {
            return true;
        }


        public override bool ValidateTest()
        {
            bool status = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = default;
            // This is the only sub-result. Every check below writes into it, and the finally block
            // merges it into testobj even after an early return or an exception.
            QITestResult testRes = new QITestResult("Verify ID packet parameters", 1);
            try
            {
                // Passed by ref to both assertion checks, so the index left here after the 360 kHz
                // check becomes the start of the ID packet search.
                int _360StInd = 0;
                int spInd = QiPktData.tcParams.TestStopInd;

                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;

                // Validate pkt
                bool result = false;

                // The 128 kHz assertion must be found before the 360 kHz one is checked. On
                // failure the method returns, and the finally block still records testRes.
                result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(testRes, _128kHzAssertion, ref _360StInd, "128kHz",true);
                if (!result)
                    return status; // Returing false, as it indicates 128 kHz start indicator is not found yet.

                result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(testRes, _360kHzAssertion, ref _360StInd, "360kHz",true);
                if (!result)
                    return status; // Returing false, as it indicates 360 kHz start indicator is not found yet.

                // The ID packet is searched only between the assertion start index and the
                // capture's TestStopInd.
                ValidateIdPktDataFormat(QiPktData.allmgs, _360StInd, spInd, testRes);

                // ValidateTest ignores this return value. The verdict reaches the test only
                // through testRes, which is merged in the finally block.
                return status;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleWrite, testCase.TestId + " --> ValidateTest()" + ex);
            }

            finally
            {
                // Runs on both early returns and after a logged exception, so the main result
                // always receives testRes.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { testRes });
            }
            return status;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        #region user defined function
        // To validate ID packet parameters
        private void ValidateIdPktDataFormat(List<iMsg> allmgs, int _360StInd, int spInd, QITestResult testRes)
        {
            // Looks for an explicit Identification packet in the index window. A null result fails
            // the check without reading any fields.
            var _360IdPktList = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.Identification, _360StInd, spInd, true, MsgCategory.ExplicitPkts);
            if (_360IdPktList != null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testRes, _360IdPktList, $"ID Packet found at {StaticHelpers.FormatTime(_360IdPktList.dStartTime, Units.SECONDS)}");
                // The Ext bit check runs after the version check and writes to the same result
                // object, so its description and result are applied last.
                ValIdVersionFld(testRes, _360IdPktList);
                ValidateExtBit(testRes, _360IdPktList);
            }
            else
            {
                testRes.UpdateTestResult(TestResult.FAIL);
                testRes.UpdateTestDesc("Couldn't capture Id packet, please rerun the setup and verify");
            }
        }

        //To validate Major and minor version field
        private void ValIdVersionFld(QITestResult testRes, QIMsg _360IdPkt)
        {
            var majorVer = ObjComm.obj_MPPhelper.GetQIdecodedElement(_360IdPkt.iMsgElements, MsgDecodedEnum.IDPkt_VersionMajor);
            var minorVer = ObjComm.obj_MPPhelper.GetQIdecodedElement(_360IdPkt.iMsgElements, MsgDecodedEnum.IDPkt_VersionMinor);
            // Builds the accepted minor values for the description. For example, min 0 and max 2
            // give Range(0, 3) = "0", "1", "2", which become "0, 1 or 2". If max is below min,
            // Math.Max keeps the count at 0 and the text is empty.
            string[] involvedValues = Enumerable.Range(MinorVersion_min, Math.Max(0, MinorVersion_max - MinorVersion_min + 1)).Select(x => x.ToString()).ToArray();
            string involvedVal = involvedValues.Length > 1 ? string.Join(", ", involvedValues.Take(involvedValues.Length - 1)) + " or " + involvedValues.Last() : involvedValues.FirstOrDefault() ?? string.Empty;
            if (majorVer != null && minorVer != null)
            {
                double majorVersionTstVal = majorVer.DecodedVal;
                double minorVersionTstVal = minorVer.DecodedVal;
                // The decoded double is compared exactly with the integer 2.
                if (majorVersionTstVal == MajorVersion)
                {
                    if (minorVersionTstVal >= MinorVersion_min && minorVersionTstVal <= MinorVersion_max)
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
                // Updating Measurement Obj
                testRes.TestDesc = $"The Major Version is set to {majorVersionTstVal}, and the Minor version is set to {minorVersionTstVal}" +
                $"\n[Expected Major Version: {MajorVersion}, Expected Minor Version: {involvedVal}]";
                // Both version values are recorded as measurements whatever the verdict, stamped
                // with the packet's start time.
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.IDPkt_MajorVersion, _360IdPkt.dStartTime, majorVersionTstVal, Measurement_Unit.Hexidecimal));
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.IDPkt_MinorVersion, _360IdPkt.dStartTime, minorVersionTstVal, Measurement_Unit.Hexidecimal));
            }
            else
            {
                testRes.UpdateTestResult(TestResult.FAIL);
                testRes.UpdateTestDesc("Couldn't capture ID packet with major and minor version field");
            }
        }

        //To validate ext bit
        private void ValidateExtBit(QITestResult testRes, QIMsg _360IdPkt)
        {
            var ExtBitFld = ObjComm.obj_MPPhelper.GetQIdecodedElement(_360IdPkt.iMsgElements, MsgDecodedEnum.IDPkt_ExtBit);
            if (ExtBitFld != null)
            {
                double extBitValue = ExtBitFld.DecodedVal;
                // Only a decoded value of exactly 1 passes. Any other value fails and is shown in
                // the description.
                if (extBitValue == 1)
                {
                    testRes.UpdateTestResult(TestResult.PASS);
                    testRes.UpdateTestDesc($"ID packet with [Ext] bit is set to 1");
                }
                else
                {
                    testRes.UpdateTestResult(TestResult.FAIL);
                    testRes.UpdateTestDesc($"ID packet with [Ext] bit is not set to 1.Obtained value:{extBitValue}");
                }
                // Updating Measurement Obj
                testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.ExtendedPktBit, _360IdPkt.dStartTime, extBitValue, Measurement_Unit.Hexidecimal));
            }
            else
            {
                testRes.UpdateTestResult(TestResult.FAIL);
                testRes.UpdateTestDesc("Couldn't capture ID packet with ext field");
            }
        }
        #endregion
    }
}
