/*
 * Drives the tester through a 128 kHz digital ping, captures the resulting messages and grades
 * them as four subtests: ping flow, a Signal Strength value above 28, an Identification packet
 * with its Ext bit at 1, and an Extended Identification byte 0 of 254. The constructor sets shared
 * MPP_Helper state and registers the expected packet sequence before ExecuteTestcase runs.
 * ExecuteTestcase stores one QIvalidationhelper, and ValidateTest reads only that first entry.
 * ValidateSubtest searches the packets in order, moving its start index past each packet it finds,
 * so each packet must follow the previous one.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcases.Digital_Ping
{
    public class TD_1_6_1_MPP_PRX_POW_Digital_Ping_128kHz : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_1_6_1_MPP_PRX_POW_Digital_Ping_128kHz()
        {
            // Every later tester call goes through this shared comm config object.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // isMultipleCondition is static on MPP_Helper, so this assignment holds for any code
            // reading MPP_Helper until something changes it.
            MPP_Helper.isMultipleCondition = false;
            // Builds the expected packet list for the ID/config phase up to Extended
            // Identification and registers it with 128 kHz and the power transfer phase. This is
            // done in the constructor, so it is in place before ExecuteTestcase starts the tester.
            var eventVerificationPktslist = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForIdConfigPhase(MsgType.Extended_Identification);
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Freq128kHz, Phase_Type.PowerTRansfer, eventVerificationPktslist);
           
        }

        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null);
            // The wait scales with the number of selected test cases: with a constant of N seconds
            // and 3 selected cases, the wait is 3N seconds.
            int durationInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // An unselected test adds no validation helper, so ValidateTest later reports it
            // Inconclusive.
            if (testCase.TestResultObject.m_IsSelected)
            {
                var coilType = CoilType.TPT_MPP1;
                ObjComm.startTestCase_MPP((int)MPP_TestCase_TPT.TestId_1, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Digital_Ping, true, 0);
                // Blocks until valid messages arrive or durationInSec runs out, whichever comes
                // first.
                ObjComm.waitforvalidMsgs(10, durationInSec, ObjComm.iFWmsupdateCount);
                // Snapshots the captured messages into a helper tagged MPP_Normal and TPT_MPP1,
                // which ValidateTest consumes.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_Normal, coilType));
            }
            // Runs whether or not the test was selected, pairing the Start_Service call above.
            ObjComm.Stop_Service(testCase.TestId);
            // The outcome goes into the test result objects, and the return value stays false.
            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;
            //Validation for subtest
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                //Update test result 
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retVal;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            // Subtest 1 takes its number from a constant, while subtests 2 to 4 use literals.
            var itest1 = new QITestResult("Verify digital ping flow", Constants_MPP_TPT.MPP_TEST_SUBTEST_1);
            var itest2 = new QITestResult("Verify Signal Strength Packet", 2);
            var itest3 = new QITestResult("Verify Identification Packet", 3);
            var itest4 = new QITestResult("Verify Extended Identification Packet ", 4);

            try
            {
                // Packet windows are exclusive at both ends: a packet must have an index above
                // StInd and below SpInd.
                int StInd = 0;//Packet start index
                int SpInd = QiPktData.tcParams.TestStopInd;//Packet end index
                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                bool IsSuccess = false;
                // On success, StInd moves by ref to the 128 kHz assertion point. On failure the
                // method returns early, but the finally block still reports all four subtests.
                IsSuccess = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StInd, "128kHz");
                if (!IsSuccess)
                {
                    return retVal;
                }

                // An empty window marks subtest 1 Inconclusive and skips the packet checks.
                List<QIMsg> pkts = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > StInd && x.iMsgInd < SpInd);
                if (pkts != null && pkts.Count > 0)
                {
                    ObjComm.obj_MPPhelper.ValidateDigitalPingflowCheck(itest1, pkts);
                    // Each check starts where the previous packet was found. If signal strength
                    // sits at index 40 and ID at 45, the XID search starts at 45. A missing packet
                    // leaves StInd unchanged for the next search.
                    var sigpkt = ValidateSigPkt(testobj, itest2, QiPktData.allmgs, StInd, SpInd);
                    if (sigpkt != null) StInd = sigpkt.iMsgInd;
                    var idpkt = ValidateIDPkt(testobj, itest3, QiPktData.allmgs, StInd, SpInd);
                    if (idpkt != null) StInd = idpkt.iMsgInd;
                    var xidpkt = ValidateXIDPkt(testobj, itest4, QiPktData.allmgs, StInd, SpInd);

                }
                else
                {

                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc("Couldn't capture 128kHz operating frequency packets");
                }
            }
            catch (Exception exp)
            {
                // Exceptions are logged and not rethrown, so the finally block still records
                // whatever subtest results were set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + exp);
            }
            finally
            {
                //Update main testcase result
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2, itest3, itest4 });
            }
            return retVal;
        }

        private QIMsg ValidateSigPkt(QITestResult testobj, QITestResult itest2, List<iMsg> expPktList, int StInd, int SpInd)
        {
            QIMsgElement TwkValMsgElem;
            // Returns the Signal Strength packet within the window and, through the out parameter,
            // its decoded DigiPingSigVal element. A null packet means nothing matched.
            var sigPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(expPktList, MsgType.Signal_Strength, MsgDecodedEnum.DigiPingSigVal, out TwkValMsgElem, StInd, SpInd, false);
            if (sigPkt != null)
            {
                // The comparison is strict: a value of 28 fails and 29 passes.
                if (TwkValMsgElem.DecodedVal > 28)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, sigPkt, "PRx sent SIG packet with value > 28." + string.Format("Obtained value:{0}", TwkValMsgElem.DecodedVal) + " at " + StaticHelpers.FormatTime(sigPkt.dStartTime));
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc(string.Format("Signal strength value is not greater than 28.Obtaine value:{0}", TwkValMsgElem.DecodedVal));
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest2.UpdateTestDesc("Signal strength packet is not found, verify setup and rerun");
            }
            return sigPkt;
        }

        private QIMsg ValidateIDPkt(QITestResult testobj, QITestResult itest3, List<iMsg> expPktList, int StInd, int SpInd)
        {
            QIMsgElement TwkValMsgElem;
            var idPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(expPktList, MsgType.Identification, MsgDecodedEnum.Ext, out TwkValMsgElem, StInd, SpInd, false);
            if (idPkt != null)
            {
                // The decoded Ext element must be exactly 1.
                if (TwkValMsgElem.DecodedVal == 1)
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, idPkt, "PRx sent ID packet with EXT bit set to 1." + string.Format("Obtained value:{0}", TwkValMsgElem.DecodedVal) + " at " + StaticHelpers.FormatTime(idPkt.dStartTime));
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    itest3.UpdateTestDesc("Ext bit of identification packet is not set to 1.Obtaine value:" + string.Format("{0}", TwkValMsgElem.DecodedVal));
                }
            }
            else
            {
                itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest3.UpdateTestDesc("Identification packet is not found, verify setup and rerun");
            }
            return idPkt;
        }

        private QIMsg ValidateXIDPkt(QITestResult testobj, QITestResult itest4, List<iMsg> expPktList, int StInd, int SpInd)
        {
            QIMsgElement TwkValMsgElem;
            var xidPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(expPktList, MsgType.Extended_Identification, MsgDecodedEnum.ExtIdB0, out TwkValMsgElem, StInd, SpInd, false);
            if (xidPkt != null)
            {
                // 254 is 0xFE, the value named in the pass and fail messages.
                if (TwkValMsgElem.DecodedVal == 254)
                {
                    itest4.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest4, xidPkt, "PRx sent XID packet with byte 0 set to 0xFE, at " + StaticHelpers.FormatTime(xidPkt.dStartTime));
                }
                else
                {
                    itest4.UpdateTestResult(TestResult.FAIL);
                    itest4.UpdateTestDesc("Byte 0 of extended identification packet is not set to 0xFE, at " + StaticHelpers.FormatTime(xidPkt.dStartTime));
                }
            }
            else
            {
                itest4.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest4.UpdateTestDesc("Extended identification packet is not found, verify setup and rerun");
            }
            return xidPkt;
        }
    }
}
