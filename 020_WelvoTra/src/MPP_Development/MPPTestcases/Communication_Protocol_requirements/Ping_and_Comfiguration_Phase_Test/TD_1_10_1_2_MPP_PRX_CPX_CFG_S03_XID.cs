/*
 * Checks configuration-phase behaviour around the extended ID packet, with two variants chosen by
 * the test case id. The constructor sets two static flags on MPP_Helper and registers the PTX
 * negotiation packet list at low frequency. ExecuteTestcase captures one set of messages into a
 * QIvalidationhelper, and ValidateTest dispatches it to ValidateSubtestTC1 or ValidateSubtestTC2.
 * TC1 checks only the 128 kHz assertion and then the SIG-ID-XID sequence. TC2 also looks for an
 * EPT/rep packet from the receiver before checking the sequence in the 360 kHz portion.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PelvoTec;
using QiDataResultsModel;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Ping_and_Comfiguration_Phase_Test
{
    public class TD_1_10_1_2_MPP_PRX_CPX_CFG_S03_XID : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// These instance fields are reset to null at the start of each subtest, so a value left by
        /// an earlier validation is not reused.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;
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

        public TD_1_10_1_2_MPP_PRX_CPX_CFG_S03_XID()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // These are static flags on MPP_Helper, so they stay set for whatever runs after this
            // constructor, not just for this case.
            MPP_Helper.isMultipleCondition = true;
            MPP_Helper.updatePhaseType = true;
            List<PacketDataModel> PhaseType = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.PTX_NEGO);
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.LOW_FREQ, Phase_Type.Phase_PTX_NEG, PhaseType, true);
        }

        public bool ExecuteTestcase()
        {
            var retvalue = false;
            ObjComm.Start_Service(testCase.TestId);
            int stableTimeforXcap = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            //Start ID validation
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                ObjComm.startTestCase_MPP(MPP_TestCase_Type.Type2, MPP_Helper.subTestId, AppFrameWork.MPP_TestCase_Phase_TPT.Configuration_Phase, false);

                //waiting for valid data
                ObjComm.waitforvalidMsgs(10, stableTimeforXcap, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // One helper is stored per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);            
            return retvalue;
        }        

        /// <summary>
        /// This is the function which is called by FW app to validate the results.
        /// </summary>
        public bool ValidateTest()
        {
            var retvalue = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Any TestCaseEnum other than these four runs no subtest, and the current result
                // is simply re-applied below.
                if (testCase.TestCaseEnum == TCID.TD_1_10_1_2_MPP_PRX_CPX_CFG_S03_001 || testCase.TestCaseEnum == TCID.MPP_TPT_PRX_CPX_CFG_01)
                {
                    ValidateSubtestTC1(testCase.TestResultObject, qIvalidationhelpers[0]);
                }
                else if(testCase.TestCaseEnum == TCID.TD_1_10_1_2_MPP_PRX_CPX_CFG_S03_002 || testCase.TestCaseEnum == TCID.MPP_TPT_PRX_CPX_CFG_05)
                {
                    ValidateSubtestTC2(testCase.TestResultObject, qIvalidationhelpers[0]);
                }

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retvalue;
        }


        #region Private Function
        /// <summary>
        /// Works on one sub-result. If the 128 kHz assertion check fails it returns at once, yet
        /// the finally block still merges itest1 into testobj. Otherwise ValidateXIDSequence checks
        /// the SIG-ID-XID order between StInd and the helper's stop index.
        /// </summary>
        public bool ValidateSubtestTC1(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retvalue = false;
            _128kHzAssertion = null;
            _360kHzAssertion = null;
            bool result = false;
            QITestResult itest1 = new QITestResult("Verify ID packet follows the Sequence : SIG - ID - XID", 1);            
            try
            {
                int StInd = 0;
                int SpInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                result = false;
                result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);
                if (result == false)
                {
                    return retvalue;
                }

                ObjComm.obj_MPPhelper.ValidateXIDSequence(QiPktData.allmgs, StInd, SpInd, itest1);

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


        /// <summary>
        /// Uses two sub-results: itest1 covers the 128 kHz assertion and the EPT/rep search, and
        /// itest2 covers the 360 kHz assertion and the sequence check. Both are merged in finally,
        /// even when the 128 kHz check returns early.
        /// </summary>
        public bool ValidateSubtestTC2(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retvalue = false;
            _128kHzAssertion = null;
            _360kHzAssertion = null;
            bool result = false;
            QITestResult itest1 = new QITestResult("Verify EPT/rep packet", 1);
            QITestResult itest2 = new QITestResult("Verify ID packet follows the Sequence : SIG - ID - XID", 1);
            int StInd = 0;
            // _360StInd starts at the message count and is passed by reference to the 360 kHz
            // assertion check. Its resulting value ends the EPT/rep window and starts the XID
            // window. SpInd covers the whole capture here rather than the helper's stop index.
            int _360StInd = QiPktData.allmgs.Count;
            int SpInd = QiPktData.allmgs.Count;
            try
            {
                
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                result = false;
                result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz", true);
                if (result == false)
                {
                    return retvalue;
                }
                
                result = false;
                result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest2, _360kHzAssertion, ref _360StInd, "360kHz", true);
                {
                    VerifyEPTRepPkt(testobj, QiPktData, itest1, StInd, _360StInd);
                    // The sequence check is skipped when the helper has no 360 kHz assertion,
                    // leaving itest2 with what the assertion check wrote.
                    if (_360kHzAssertion != null)
                        ObjComm.obj_MPPhelper.ValidateXIDSequence(QiPktData.allmgs, _360StInd, SpInd, itest2);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2 });
            }
            return retvalue;
        }

        #region Helper

        /// <summary>
        /// Searches between StInd and _360StInd for an end packet whose reason element matches 12,
        /// the value this case reports as EPT/rep. A found packet gives PASS with a time mapping;
        /// none gives FAIL.
        /// </summary>
        private void VerifyEPTRepPkt(QITestResult testobj, QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int _360StInd)
        {
                QIMsg _360EptRepPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.HOST_ENDPACKET,
                      MsgDecodedEnum.ENDPOWERTRANSFER_EPT_ResonPackContainerMsg, 12, out QIMsgElement _360Dec, StInd, _360StInd);
                if (_360EptRepPkt != null)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, _360EptRepPkt, $"PRx requests re-ping using EPT/rep Packet at {AppFrameWork.StaticHelpers.FormatTime(_360EptRepPkt.dStartTime)}");
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("PRx failed to initiate EPT/rep request");
                }

        }
        #endregion
        #endregion


    }
}
