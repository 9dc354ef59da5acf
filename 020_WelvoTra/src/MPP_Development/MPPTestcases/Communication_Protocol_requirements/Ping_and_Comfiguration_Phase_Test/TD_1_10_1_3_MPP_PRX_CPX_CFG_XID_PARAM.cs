/*
 * Runs one XID-parameter test case and judges its capture. The constructor registers the XID1
 * packet sequence for the identification and configuration phase at 128kHz. ExecuteTestcase runs
 * the test and stores the captured messages in qIvalidationhelpers. ValidateTest then picks one of
 * two subtest checks from the test case enum. Both checks find their start points from firmware
 * assertion messages and post their sub-results in a finally block, so the sub-results are
 * recorded even when a check returns early or throws.
 */
using System;
using System.Collections.Generic;

using QiDataResultsModel;
using AppFrameWork;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Ping_and_Comfiguration_Phase_Test
{
    public class TD_1_10_1_3_MPP_PRX_CPX_CFG_XID_PARAM : iTestCase
    {
        public TestCaseDetails testCase
        {
            set { testObj = value; }
            get { return testObj; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #region Global_Variables

        //Creating TestCaseSpecific object
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        //global var
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Copied from the validation helper's test parameters at the start of each subtest check,
        /// and reset to null first so no value is carried over from an earlier call.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        #endregion
        public TD_1_10_1_3_MPP_PRX_CPX_CFG_XID_PARAM()
        {
            // The phase setup below goes through the shared comm object, so the constructor must
            // run before ExecuteTestcase for the capture to be judged against the XID1 sequence.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;
            MPP_Helper.updatePhaseType = true;
            var pktdataLst = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.XID1);
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.khz128, Phase_Type.Identification_And_Configuration_Phase, pktdataLst);
        }

        /// <summary>
        /// ExecuteTestcase () is an method is used to start MPP Service Initiate session and call repective method to execute the Test case
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // The per-test wait is scaled by how many test cases are selected: if the constant
            // were 30 and three tests were selected, the wait would be 90 seconds.
            int timeout = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // An unselected test adds no validation helper, so ValidateTest later reports it as
            // INCOMPLETE. The service is still stopped below either way.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_MPP((uint)(TestCase_MPP_TPT.XID1_MPP), MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.ID_XID_Only);
                ObjComm.waitforvalidMsgs(10, timeout, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Exactly one helper is added per run, which is why ValidateTest only reads index
                // 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TotalTest_1, testCase.TestResultObject.TestCoilType));
            }
         
            ObjComm.Stop_Service(testCase.TestId,null,false);
            return retVal;
        }

        /// <summary>
        /// ValidateTest() is used to validate the messages captured and add the test results to testobj
        /// </summary>           
        public bool ValidateTest()
        {

            bool retVal = false;


            // The outcome is written into testCase.TestResultObject; the returned flag stays false
            // on every path.
            if(qIvalidationhelpers.Count > 0)
            {
                // The MPP and SPP variants of each test ID share the same check. An enum that
                // matches neither branch runs no subtest, and its result is re-posted unchanged.
                if (testCase.TestCaseEnum == Ping_AND_ConfigType_TC.TD_1_10_1_3_1011_MPP_XID_0_PARAM || testCase.TestCaseEnum == Ping_AND_ConfigType_TC.TD_1_10_1_3_1203_SPP_XID_0_PARAM) //1011
                {
                    ValidateSubtestTC1(testCase.TestResultObject, qIvalidationhelpers[0]);
                }
                else if (testCase.TestCaseEnum == Ping_AND_ConfigType_TC.TD_1_10_1_3_1012_MPP_XID_16_PARAM || testCase.TestCaseEnum == Ping_AND_ConfigType_TC.TD_1_10_1_3_1204_SPP_XID_16_PARAM)//1012
                {
                    ValidateSubtestTC2(testCase.TestResultObject, qIvalidationhelpers[0]);
                }
                //update MainTest res
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }


            return retVal;
        }



        /// <summary>
        /// ValidateSubtestTC1(testcasename,qivalidationhelper pktdata) method is used to validate the repective subtest and fill the testobj values
        /// </summary>
        public bool ValidateSubtestTC1(QITestResult testobj,QIvalidationhelper QiPktData)
        {
            _128kHzAssertion = null;
            _360kHzAssertion = null;

            bool retVal = false;
            QITestResult itestSeq = new QITestResult("Verify ID packet follows the Sequence : SIG - ID - XID", 1);
            QITestResult itestXIDpkt = new QITestResult("Verify XID Packet Format", 2);

            try
            {
                int _128kHzStInd = 0;
                // The search window runs from the 128kHz assertion index to the end of the
                // capture, so the XID sequence may appear anywhere after that point.
                int expectedstInd = QiPktData.allmgs.Count;

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;


                bool AssertionStatus = false;
                // CheckForAssertionStatus writes the 128kHz assertion position into _128kHzStInd
                // by reference. If it reports failure, the sequence check is skipped, but the
                // finally block still posts both sub-results.
                AssertionStatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itestSeq, _128kHzAssertion, ref _128kHzStInd, "128kHz");
                if (AssertionStatus == false)
                    return retVal;

                QIMsg XIDmessage = ObjComm.obj_MPPhelper.ValidateXIDSequence(QiPktData.allmgs, _128kHzStInd, expectedstInd, itestSeq);
                // The XID format is checked only when the sequence check returned an XID message.
                // If the sequence is not found, that sub-result keeps whatever state it was
                // created with.
                if (XIDmessage != null)
                {
                    ObjComm.obj_MPPhelper.ValidateXIDSelectorParam(itestXIDpkt, XIDmessage);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(default(DebugModeType), testCase.TestId + " --> ValidateTest()" + e);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itestSeq, itestXIDpkt });
            }

            return retVal;

        }
        /// <summary>
        /// ValidateSubtestTC2(testcasename,qivalidationhelper pktdata) method is used to validate the repective subtest and fill the testobj values
        /// </summary>
        public bool ValidateSubtestTC2(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            _128kHzAssertion = null;
            _360kHzAssertion = null;

            bool retVal = false;
            QITestResult itestReqCPST = new QITestResult("Verify EPT/rep Packet", 1);
            QITestResult itestSeq = new QITestResult("Verify ID packet follows the Sequence : SIG - ID - XID", 2);
            QITestResult itestXIDpkt = new QITestResult("Verify XID Packet Format", 3);

            try
            {
                int _128kHzStInd = 0;
                // Starts at the capture length. Unless the 360kHz assertion check moves it, the
                // EPT search therefore spans from the 128kHz start to the end of the capture.
                int _360kHzStInd = QiPktData.allmgs.Count;
                int _expectedstInd = QiPktData.allmgs.Count;
                

                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;


                bool AssertionStatus = false;
                AssertionStatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itestReqCPST, _128kHzAssertion, ref _128kHzStInd, "128kHz");
                if (AssertionStatus == false)
                    return retVal;


                 // The return value is not checked here, so a missing 360kHz assertion does not
                 // stop the EPT/rep check. The XID steps below are guarded instead by the null
                 // test on _360kHzAssertion.
                 ObjComm.obj_MPPhelper.CheckForAssertionStatus(itestSeq, _360kHzAssertion, ref _360kHzStInd,"360kHz");


                VerifyEPTRepPkt(testobj, QiPktData,itestReqCPST, _128kHzStInd, _360kHzStInd);

                if (_360kHzAssertion != null)
                {
                    QIMsg XIDmessage = ObjComm.obj_MPPhelper.ValidateXIDSequence(QiPktData.allmgs, _360kHzStInd, _expectedstInd, itestSeq);
                    if (XIDmessage != null)
                    {
                        ObjComm.obj_MPPhelper.ValidateXIDSelectorParam(itestXIDpkt, XIDmessage);
                    }
                }



            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(default(DebugModeType), testCase.TestId + " --> ValidateTest()" + e);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itestReqCPST, itestSeq, itestXIDpkt });
            }

            return retVal;

        }



        /// <summary>
        /// Passes only if an End Power Transfer message with reason Configuration_Value_incorrect
        /// lies between StInd and _360StInd. On a pass, the message is mapped to itest1 with its
        /// start time formatted in seconds.
        /// </summary>
        private void VerifyEPTRepPkt(QITestResult testobj, QIvalidationhelper QiPktData,QITestResult itest1, int StInd, int _360StInd)
        {
            QIMsg reqCPS_msg1;
            QIMsgElement _reasonforTermi;
            reqCPS_msg1 = (QIMsg)ObjComm.obj_MPPhelper.GetExpectedQIMessage(
                            QiPktData.allmgs,
                            MsgType.End_Power_Transfer,
                            MsgDecodedEnum.EPTReasonField,
                            Convert.ToDouble(EPT_ReasonType.Configuration_Value_incorrect),
                            out _reasonforTermi,
                            StInd,_360StInd,
                            true,
                            MsgCategory.EPT);

            if (reqCPS_msg1 != null)
            {
                itest1.UpdateTestResult(TestResult.PASS);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, reqCPS_msg1, "PRx requests re-ping using EPT/rep Packet at "+ StaticHelpers.FormatTime(reqCPS_msg1.dStartTime,Units.SECONDS));
            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestDesc("PRx failed to initiate EPT/rep request");
            }

          
          
        }

    }
}
