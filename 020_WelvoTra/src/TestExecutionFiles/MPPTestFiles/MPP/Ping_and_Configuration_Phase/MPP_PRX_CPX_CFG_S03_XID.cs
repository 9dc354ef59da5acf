/*
 * Checks the identification sequence at short ping frequency for two sub-tests, chosen by the test
 * case's enum value. The constructor sets two static flags on MPP_Helper and registers an expected
 * packet list built around the extended identification packet. ExecuteTestcase captures one batch
 * of messages when the case is selected. ValidateTest sends that capture to ValidateSubtestTC1,
 * which checks the 128 kHz assertion and then the SIG-ID-XID sequence. Alternatively it goes to
 * ValidateSubtestTC2, which also looks for an end-power-transfer re-ping request between the 128
 * kHz and 360 kHz assertions before checking the sequence.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using QiDataResultsModel;
using System;
using System.Collections.Generic;



namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase
{
    class MPP_PRX_CPX_CFG_S03_XID : TCExecutionAbstract
    {


        /// <summary>
        /// Both sub-test validators reset these to null and then reload them from the capture.
        /// </summary>
        private AssersionMsg _128kHzAssertion = null;
        private AssersionMsg _360kHzAssertion = null;

        public MPP_PRX_CPX_CFG_S03_XID()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // These flags are set on the shared static MPP_Helper, not on this instance.
            MPP_Helper.isMultipleCondition = true;
            MPP_Helper.updatePhaseType = true;
            var expPktlst = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.Extended_Identification);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.ShortPingFrequency, Phase_Type.Identification_And_Configuration_Phase, expPktlst);

        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            int time = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Runs scenario 2, and the capture is stored only for a selected case.
                ObjComm.startTestCase_MPP(2, MPP_Helper.subTestId);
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
                // The sub-test is chosen by the numeric enum value. Any other value runs neither
                // validator but still re-applies the current result.
                if ((int)testCase.TestCaseEnum == 1373)//subtest-1
                {
                    ValidateSubtestTC1(testCase.TestResultObject, qIvalidationhelpers[0]);
                }
                else if ((int)testCase.TestCaseEnum == 1374)//subtest-2
                {
                    ValidateSubtestTC2(testCase.TestResultObject, qIvalidationhelpers[0]);
                }
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }



            return result;
        }

        /// <summary>
        /// Returns true without checking anything, because ValidateTest calls the two sub-test
        /// validators directly.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }


        /// <summary>
        /// Verify if ID follows the sequence SIG-ID-XID 
        /// </summary>
        public bool ValidateSubtestTC1(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            _128kHzAssertion = null;
            _360kHzAssertion = null;

            bool result = false;
            QITestResult iTest11 = new QITestResult("Verify ID packet follows the Sequence : SIG - ID - XID", 1);
            try
            {

                int _360stInd = 0;
                int spInd = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool _Res = false;
                // Only the 128 kHz assertion is checked on this path. The index it leaves is where
                // the sequence check starts, running up to the capture's stop index.
                _Res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(iTest11, _128kHzAssertion, ref _360stInd, "128kHz");
                if (!_Res)
                {
                    return result;
                }
                // The sequence helper writes into iTest11 and adds its measurements to the test
                // case.
                ObjComm.obj_MPPhelper.ValidateXIDSequence(QiPktData.allmgs, _360stInd, spInd, iTest11, testCase.m_MeasurementObj);

            }
            catch (Exception _Ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + _Ex); }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { iTest11 });
            }
            return result;
        }

        public bool ValidateSubtestTC2(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            _128kHzAssertion = null;
            _360kHzAssertion = null;
            bool result = false;
            QITestResult iTest11 = new QITestResult("Verify EPT/rep packet", 1);
            QITestResult iTest12 = new QITestResult("Verify ID packet follows the Sequence : SIG - ID - XID", 1);

            try
            {

                int _128stInd = 0;
                // The EPT window runs from the 128 kHz index to _360stInd, which starts at the
                // message count. If the 360 kHz check leaves that index unchanged, the window
                // covers the rest of the capture. The sequence check here also ends at the message
                // count rather than at TestStopInd.
                int _360stInd = QiPktData.allmgs.Count;
                int spInd = QiPktData.allmgs.Count;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                bool _Res = false;
                _Res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(iTest11, _128kHzAssertion, ref _128stInd, "128kHz");
                if (!_Res)
                {
                    return result;
                }
                //=========================VERIFYING ID PKT START=================//
                _Res = ObjComm.obj_MPPhelper.CheckForAssertionStatus(iTest12, _360kHzAssertion, ref _360stInd, "360kHz");

                // The 360 kHz result does not stop validation, so the EPT check always runs. The
                // sequence check runs only when the capture holds a 360 kHz assertion.
                VerifyEPTRepPkt(testobj, QiPktData, iTest11, _128stInd, _360stInd);

                if (_360kHzAssertion != null)
                {
                    ObjComm.obj_MPPhelper.ValidateXIDSequence(QiPktData.allmgs, _360stInd, spInd, iTest12, testCase.m_MeasurementObj);
                }

            }
            catch (Exception _Ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + _Ex); }
            finally
            {
                // Both sub-results are posted on every exit, including the early return when the
                // 128 kHz assertion fails.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { iTest11, iTest12 });
            }
            return result;
        }


        private void VerifyEPTRepPkt(QITestResult testobj, QIvalidationhelper QiPktData, QITestResult itest1, int StInd, int _360StInd)
        {
            QIMsg _EPT_Msg;
            QIMsgElement ele;
            // Searches for an end-power-transfer packet whose upper-byte reason decodes to 12
            // between the two assertion indices. A match gives PASS, with its time shown in
            // milliseconds; no match gives FAIL.
            _EPT_Msg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.End_Power_Transfer, MsgDecodedEnum.EPT_UpperByteReason, 12, out ele, StInd, _360StInd, isAssertionNeeded: true);
            if (_EPT_Msg != null)
            {
                itest1.UpdateTestResult(TestResult.PASS);

                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, _EPT_Msg, "PRx requests re-ping using EPT/rep Packet at " + _EPT_Msg.dStartTime.FormatTime(Units.MILLI));
            }

            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);

                itest1.UpdateTestDesc("PRx failed to initiate EPT/rep request");
            }

        }

    }

}
