/*
 * Checks that the PRx's identification packet reports version 2.1 or later and has its Ext flag
 * set to 1. The constructor registers the ID packet as the expected packet of a single-ping
 * identification sequence at k248. ExecuteTestcase captures the identification phase only when the
 * test is selected and stores the messages in qIvalidationhelpers. ValidateTest grades the first
 * capture. ValidateSubtest checks the 128kHz and 360kHz assertions, which move the start index
 * forward, then searches for the ID packet from that point. The version and Ext checks are both
 * written into one result.
 */
using AppFrameWork;
using TelbeTix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace WelvoTra.MPP_Development.MPPTestcasesV2_1.Ping_and_Configuration
{
    public class TD_10_1_1_MPP_PRX_CPX_CFG_S02_IDX_002 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// The minimum version is held as two separate parts, set in the constructor.
        /// ValIdVersionFld compares them part by part rather than as one decimal value.
        /// </summary>
        double MajorVersion;
        double MinorVersion;
        #region ITestKernel Members
        public TestCaseDetails testCase { get { return this.testObj; } set { this.testObj = value; } }
        /// <summary>Gets or sets the object comm.</summary>
        /// <value>The object comm.</value>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>Gets or Sets the IValidation QiMsg packets.</summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return this._qivalidation; } set { this._qivalidation = value; } }
      
        /// <summary>Initializes a new instance of the <see cref="TD_10_1_1_MPP_PRX_CPX_CFG_S02_IDX_002"/> class.</summary>
        public TD_10_1_1_MPP_PRX_CPX_CFG_S02_IDX_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // The expected-packet list for the identification phase is handed to obj_MPPhelper at
            // construction, so it is in place before ExecuteTestcase starts the capture.
            List<PacketDataModel> Temp = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.QIEPT_MPTPT_IDEN);
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.k248, Phase_Type.SinglePing, Temp);
            // The version is compared major first, and minor only when the majors are equal.
            MajorVersion = 2.0;
            MinorVersion = 1.0;
        }

        /// <summary>Executes the testcase.</summary>
        /// <returns>true if execution completed successfully otherwise false</returns>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null);
            // The wait scales with the number of selected test cases, the same way as in the other
            // MPP tests.
            int TIMEOUT = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // An unselected test still starts and stops the service but captures nothing. The list
            // stays empty, so ValidateTest reports INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_MPP(1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.IdentificationPhase, false);

                ObjComm.waitforvalidMsgs(10, TIMEOUT, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The coil type comes from the test result object rather than being fixed.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotSpecified, testCase.TestResultObject.TestCoilType));

            }
            ObjComm.Stop_Service(testCase.TestId);

            return retVal;

        }

        /// <summary>Validats the test.</summary>
        /// <returns>Compliance Validation Result.</returns>
        public bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retVal;
        }
        /// <summary>
        /// Validates the TestXX subtest.
        /// </summary>
        /// <param name="testobj">The testobj.</param>
        /// <param name="QiPktData">The qi PKT data.</param>
        /// <returns>a bool</returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            QITestResult TestResult1 = new QITestResult("Verify ID packet parameters", 1);
            try
            {
                int AssertStIndex = 0;
                int StopInd = QiPktData.tcParams.TestStopInd;
                this._128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                this._360kHzAssertion =  QiPktData.tcParams._360kHzAssertion;
                bool flag = false;

                // Both assertion checks write into TestResult1 and advance AssertStIndex by ref,
                // so the ID search starts after the 360kHz assertion. A failed check returns
                // early.
                flag =  ObjComm.obj_MPPhelper.CheckForAssertionStatus(TestResult1, _128kHzAssertion,ref AssertStIndex,"128kHz", true);
                if (!flag)
                    return retVal;

                flag = ObjComm.obj_MPPhelper.CheckForAssertionStatus(TestResult1, _360kHzAssertion, ref AssertStIndex, "360kHz", true);
                if (!flag)
                    return retVal;

                // The search is bounded above by StopInd, and the version and Ext checks write
                // straight into TestResult1.
                ValidateIdPktDataFormat(QiPktData.allmgs, AssertStIndex, StopInd, TestResult1);
            
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                // Runs on early return and on exception too, so TestResult1 is merged into the
                // main result on every path.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { TestResult1 });
            }
            return retVal;
        }
        /// <summary>Validats the ID packet data format.</summary>
        /// <param name="allmgs">The allmgs.</param>
        /// <param name="_360StInd">The 360kHz start ind.</param>
        /// <param name="spInd">The sp ind.</param>
        /// <param name="testRes">The test result.</param>
        private void ValidateIdPktDataFormat(List<iMsg> allmgs, int _360StInd, int spInd, QITestResult testRes)
        {
            // Searches allmgs for the QIEPT_MPTPT_IDEN packet between the 360kHz assertion
            // position and spInd.
            QIMsg idQiPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.QIEPT_MPTPT_IDEN, _360StInd, spInd, true);

            if (idQiPkt != null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testRes, idQiPkt, "ID Packet found at "+ StaticHelpers.FormatTime(idQiPkt.dStartTime, Units.SECONDS));

                ValIdVersionFld(testRes, idQiPkt);

                // The extension bit check runs after the version check on the same result; a
                // failed version stays failed.
                ValidateExtBit(testRes, idQiPkt);
            }
            else
            {
                testRes.UpdateTestResult(TestResult.FAIL);
                testRes.UpdateTestDesc("Couldn't capture Id packet, please rerun the setup and verify", -1);
            }

        }
        /// <summary>Vals the identifier version FLD.</summary>
        /// <param name="testRes">The test resource.</param>
        /// <param name="_360IdPkt">The _360 identifier PKT.</param>
        private void ValIdVersionFld(QITestResult testRes, QIMsg _360IdPkt)
        {
            // Both fields have to decode. If either is missing, the check fails without comparing
            // anything.
            QIMsgElement MajorVersionFld = ObjComm.obj_MPPhelper.GetQIdecodedElement(_360IdPkt.iMsgElements, MsgDecodedEnum.Major_Version);
            QIMsgElement MinVersionFld = ObjComm.obj_MPPhelper.GetQIdecodedElement(_360IdPkt.iMsgElements, MsgDecodedEnum.Minor_Version);

            if (MajorVersionFld != null && MinVersionFld != null)
            {
                double Major = MajorVersionFld.DecodedVal;

                double Minor = MinVersionFld.DecodedVal;

                // The minor version is checked only when the major version equals
                // MajorVersion. For example, 3.0 passes against 2.1 because its major part is
                // higher.
                if (Major >= MajorVersion)
                {
                    // Against the required 2.1: 2.1 and 2.5 pass, and 2.0 fails on the minor part.
                    // 1.9 fails in the outer else without the minor part being looked at.
                    if (Major > MajorVersion || Minor >= MinorVersion)
                    {
                        testRes.UpdateTestResult(TestResult.PASS);
                        testRes.UpdateTestDesc($"ID packet version is set to >= {MajorVersion}.{MinorVersion}. " +
                            $"Obtained major version:{Major} minor version:{Minor}", -1);
                    }
                    else
                    {
                        testRes.UpdateTestResult(TestResult.FAIL);
                        testRes.UpdateTestDesc($"Id packet version is not set to >= {MajorVersion}.{MinorVersion}. " +
                                               $"Obtained major version:{Major} minor version:{Minor}", -1);
                    }
                }
                else
                {
                    testRes.UpdateTestResult(TestResult.FAIL);
                    testRes.UpdateTestDesc($"Id packet version is not set to >= {MajorVersion}.{MinorVersion}. "+
                        $"Obtained major version:{Major} minor version:{Minor}", -1);
                }
                
            }
            else
            {
                testRes.UpdateTestResult(TestResult.FAIL);
                testRes.UpdateTestDesc("Couldn't capture ID packet with major and minor version field", -1);
            }

        }

        /// <summary>
        /// Validates the extended bit field in Id packet
        /// </summary>
        /// <param name="testRes">The test result.</param>
        /// <param name="_360IdPkt">The 360 IDPkt</param>
        private void ValidateExtBit(QITestResult testRes, QIMsg _360IdPkt)
        {
            QIMsgElement ExtFld = ObjComm.obj_MPPhelper.GetQIdecodedElement(_360IdPkt.iMsgElements, MsgDecodedEnum.ExtdMsgFlag);

            if (ExtFld != null)
            {
                double extFlag = ExtFld.DecodedVal;

                // Only exactly 1.0 passes. Any other decoded value, including 0, fails and is
                // shown in the description.
                if (extFlag == 1.0)
                {
                    testRes.UpdateTestResult(TestResult.PASS);
                    testRes.UpdateTestDesc($"ID packet with [Ext] bit is set to 1", -1);
                }
                else
                {
                    testRes.UpdateTestResult(TestResult.FAIL);
                    testRes.UpdateTestDesc($"ID packet with [Ext] bit is not set to 1.Obtained value:{extFlag}", -1);
                }
            }
            else
            {
                // A missing Ext element fails the result, even if the version check just passed.
                testRes.UpdateTestResult(TestResult.FAIL);
                testRes.UpdateTestDesc("Couldn't capture ID packet with ext field", -1);
            }
        }
        #endregion

    }
}
