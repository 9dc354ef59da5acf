/*
 * Checks that the receiver's ID packet in the configuration phase reports a version of at least
 * 2.0 and has its Ext bit set. The constructor registers the expected ID packet for the phase
 * sequence at high frequency. ExecuteTestcase runs the tester and stores one QIvalidationhelper
 * holding the captured messages, and ValidateTest later hands that helper to ValidateSubtest.
 * ValidateSubtest narrows the message window with the 128 kHz and 360 kHz assertion checks.
 * ValidateIdPktDataFormat then finds the ID packet and runs the version and Ext checks on one
 * sub-result, which is finally merged into the main test result.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec;
using QiDataResultsModel;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Ping_and_Comfiguration_Phase_Test
{
    /// <summary>
    /// ExecuteTestcase must run before ValidateTest, because ValidateTest only reads the helper
    /// list that ExecuteTestcase fills.
    /// </summary>
    public class TD_1_10_1_1_MPP_PRX_CPX_CFG_S02_IDX_002 : iTestCase
    {
        #region Initialization

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Overwritten from the helper's test parameters on each ValidateSubtest call, so they hold
        /// the values of the last validation.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Minimum ID version accepted by ValIdVersionFld; the constructor sets major to 2.0 and
        /// minor to 0.0.
        /// </summary>
        double MajorVersion;
        double MinorVersion;
        /// <summary>
        /// This property holds the details of the Test Case Objects
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        /// <summary>
        /// Communicates with tester 
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        /// <summary>
        /// List of Qi packet validation that embedds all unique packets for application over air information received during execution of this command
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        public TD_1_10_1_1_MPP_PRX_CPX_CFG_S02_IDX_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Builds the expected-packet list for the ID/configuration phase around the ID
            // information packet. UpdatePhaseSeqParams registers it on the shared helper at high
            // frequency before the test executes.
            List<PacketDataModel> PhaseType = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.SRC_ID_INFORMATIONPACKET);
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.HIGH_FREQ, Phase_Type.Phase_PTX_NEG, PhaseType, true);           

            MajorVersion = 2.0;
            MinorVersion = 0.0;
        }

        #endregion
        #region Main Function
        public bool ExecuteTestcase()
        {
            var retvalue = false;
            // Start_Service and Stop_Service bracket the run. Stop_Service is reached even when
            // the case is not selected; in that case no helper is added and ValidateTest reports
            // NA.
            ObjComm.Start_Service(testCase.TestId);

            // The stabilisation wait scales with the number of selected test cases: a per-case
            // value of 5 with 3 cases selected would give 15.
            int stableTimeforXcap = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            //Start ID validation
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                ObjComm.startTestCase_MPP(MPP_TestCase_Type.Type1, MPP_Helper.subTestId, AppFrameWork.MPP_TestCase_Phase_TPT.Configuration_Phase, false);

                //waiting for valid data
                ObjComm.waitforvalidMsgs(10, stableTimeforXcap, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Getupdatedmsgs is read only after the wait, so the helper holds the messages
                // captured up to that point. Only one helper is added, and ValidateTest reads
                // index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return retvalue;
        }

        //// <summary>
        /// This is the function which is called by FW app to validate the results.
        /// </summary>
        public bool ValidateTest()
        {
            var retvalue = false;
            // An empty list means ExecuteTestcase captured nothing, for example because the case
            // was not selected, so the result is NA rather than FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // ValidateSubtest has already merged its sub-result into TestResultObject in its
                // finally block; this call re-applies that merged result.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retvalue;
        }
        #endregion
        #region Private Function
        /// <summary>
        /// The returned bool stays false on every path, and the outcome goes to testobj through
        /// UpdateMainTestRes in the finally block. That block also runs after the early returns and
        /// after a logged exception, so itest1 is merged whatever it holds.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retvalue = false;
            QITestResult itest1 = new QITestResult("Verify ID packet parameters", 1);
            try
            {
                int StInd = 0;
                // The window starts at 0 and ends at the helper's stop index. StInd is passed by
                // reference to both assertion checks, so each can move the start forward before
                // the ID packet search.
                int SpInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool result = false;
                // A failed 128 kHz check stops here, leaving itest1 with whatever
                // CheckForAssertionStatus wrote; the 360 kHz check below follows the same rule.
                result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);
                if (result == false)
                {                    
                    return retvalue;
                }
                result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StInd, "360kHz", true);
                if (result == false)
                {                    
                    return retvalue;
                }

               

                ValidateIdPktDataFormat(QiPktData.allmgs, StInd, SpInd, itest1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1 });
            }
            return retvalue;
        }

        #region Helper methods
        /// <summary>
        ///Helper Function to check the Packet for the Correctness of the bit field information.
        /// </summary>
        private void ValidateIdPktDataFormat(List<iMsg> allmgs, int _360StInd, int spInd, QITestResult testRes)
        {
            // Only the ID information packet returned for the window between the assertion start
            // index and the stop index is examined.
            QIMsg _360IdPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(allmgs, MsgType.SRC_ID_INFORMATIONPACKET, _360StInd, spInd);
            if (_360IdPkt != null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testRes, _360IdPkt, $"ID Packet found at {AppFrameWork.StaticHelpers.FormatTime(_360IdPkt.dStartTime, Units.SECONDS)}");

                // The version check runs first and the extension-bit check runs second, on the
                // same result. A version PASS can end as FAIL, and a version FAIL stands.
                ValIdVersionFld(testRes, _360IdPkt);

                // The Ext bit must decode to exactly 1.0. Any other value, or a missing Ext
                // element, sets FAIL, and the obtained value is included in the description when
                // there is one.
                ValidateExtBit(testRes, _360IdPkt);
            }
            else
            {
                testRes.UpdateTestResult(TestResult.FAIL);
                testRes.UpdateTestDesc("Couldn't capture Id packet, please rerun the setup and verify");
            }
        }

        /// <summary>
        /// With the 2.0 minimum, a decoded major 2 with minor 0 or minor 3 passes, and a major 1
        /// with any minor fails in the outer branch. A missing major or minor element fails without
        /// any comparison.
        /// </summary>
        private void ValIdVersionFld(QITestResult testRes, QIMsg _360IdPkt)
        {
            QIMsgElement _360MajorVer = ObjComm.obj_MPPhelper.GetQIdecodedElement(_360IdPkt.iMsgElements, MsgDecodedEnum.ID_Version_Major);
            QIMsgElement _360MinorVer = ObjComm.obj_MPPhelper.GetQIdecodedElement(_360IdPkt.iMsgElements, MsgDecodedEnum.ID_Version_Minor);
            if (_360MajorVer != null && _360MinorVer != null)
            {
                double MajorVer = _360MajorVer.DecodedVal;
                double MinorVer = _360MinorVer.DecodedVal;

                if (MajorVer >= MajorVersion)
                {
                    if (MinorVer >= MinorVersion)
                    {
                        testRes.UpdateTestResult(TestResult.PASS);
                        testRes.UpdateTestDesc($"ID packet version is set to >= {MajorVersion}.{MinorVersion}. " +
                            $"Obtained major version:{MajorVer} minor version:{MinorVer}");
                    }
                    else
                    {
                        testRes.UpdateTestResult(TestResult.FAIL);
                        testRes.UpdateTestDesc($"Id packet version is not set to >= {MajorVersion}.{MinorVersion}. " +
                            $"Obtained major version:{MajorVer} minor version:{MinorVer}");
                    }
                }
                else
                {
                    testRes.UpdateTestResult(TestResult.FAIL);
                    testRes.UpdateTestDesc($"Id packet version is not set to >= {MajorVersion}.{MinorVersion}. " +
                      $"Obtained major version:{MajorVer} minor version:{MinorVer}");
                }
            }
            else
            {
                testRes.UpdateTestResult(TestResult.FAIL);
                testRes.UpdateTestDesc("Couldn't capture ID packet with major and minor version field");
            }
        }

        private void ValidateExtBit(QITestResult testRes, QIMsg _360IdPkt)
        {
            QIMsgElement _360ExtBit = ObjComm.obj_MPPhelper.GetQIdecodedElement(_360IdPkt.iMsgElements, MsgDecodedEnum.ID_Ext);
            if (_360ExtBit != null)
            {
                double ExtBit = _360ExtBit.DecodedVal;                
                if (ExtBit == 1.0)
                {
                    testRes.UpdateTestResult(TestResult.PASS);
                    testRes.UpdateTestDesc($"ID packet with [Ext] bit is set to 1");
                }
                else
                {
                    testRes.UpdateTestResult(TestResult.FAIL);
                    testRes.UpdateTestDesc($"ID packet with [Ext] bit is not set to 1.Obtained value:{ExtBit}");
                }
            }
            else
            {
                testRes.UpdateTestResult(TestResult.FAIL);
                testRes.UpdateTestDesc("Couldn't capture ID packet with ext field");
            }
        }

        #endregion
        #endregion
    }
}
