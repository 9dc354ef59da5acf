/*
 * Checks, for one kind of Specific Request chosen by the test's enum, that every such packet
 * logged in the negotiation phase has its reserved bits at zero. The constructor sets two shared
 * static flags, and ExecuteTestcase takes its sub-test id and wait time from MPP_Helper before
 * storing the capture in qIvalidationhelpers. ValidateTest hands the first capture to
 * ValidateSubtest, which maps the enum to a field name and request value through
 * GetRespectiveRequestField. It then builds two sub-results for VerifySRQ, which adds exactly one
 * of them to the test's result object unless an exception stops it.
 */
using AppFrameWork;
using WelvoTra;
using WelvoTra.TestExecutionFiles.QITestFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PRX_CPX_NEG_S07_SRQ_002 : TCExecutionAbstract
    {
        public PRX_CPX_NEG_S07_SRQ_002() : base()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
            // A second static flag set alongside negPhaseCheck; both stay set after this object is
            // gone.
            MPP_Helper.isMultipleCondition = true;
        }
        /// <summary>
        /// Starts the Testcase
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool flag = false;
            ObjComm.Start_Service(this.testCase.TestId, null, false, 223);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // The sub-test id comes from shared MPP_Helper state rather than a fixed value.
                ObjComm.startTestCase_V201(SectionID_V201.Section_4, 5, MPP_Helper.subTestId, CoilType.MPP);
                // The wait scales with the number of selected test cases; with three selected, the
                // limit is three five-minute delays.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay * MPP_Helper.noOfTestCaseSel, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_NotDefined, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(this.testCase.TestId, null, false);
            return flag;
        }

        /// <summary>
        /// Validates the Testcase
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool flag = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // The returned flag is not used; the outcome is carried by the sub-result
                    // added to the test's result object.
                    ValidateSubtest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotSelected);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the method returns false; any result already added
                // stays on the object.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
        }

        /// <summary>
        /// Both sub-results share the test id prefix: srqF covers whether the field was logged, and
        /// srqR covers its reserved bits.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;
            try
            {
                // For an enum that GetRespectiveRequestField does not map, the name is empty and
                // the value is -1.
                var tuple = this.GetRespectiveRequestField(testCase.TestCaseEnum);
                string SpecificRequestField = tuple.Item1; int SRQValue = tuple.Item2;
                QITestResult srqF = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + SpecificRequestField + " is logged", 0);
                QITestResult srqR = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify reserved bits in " + SpecificRequestField + " data packet", 1);
                flag = this.VerifySRQ(testobj, QiPktData, srqF, srqR, SRQValue, SpecificRequestField);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            return flag;
        }
        /// <summary>
        /// Searches the whole negotiation phase, not only packets before a request of value 0, for
        /// Specific Requests whose request value equals SRQValue. It then checks the Reserved
        /// element of each match. The first non-zero value fails itest1 and returns; otherwise
        /// itest1 passes across the span of those packets. When no such packet exists, itest0
        /// passes because not logging the request counts as a pass here; a missing phase makes
        /// itest0 NotSelected.
        /// </summary>
        public bool VerifySRQ(QITestResult testobj, QIvalidationhelper QiPktData, QITestResult itest0, QITestResult itest1, int SRQValue, string SpecificRequestField)
        {
            bool flag = false;
            try
            {
                QIPhaseControl negphase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.DATA, false);
                if (negphase != null)
                {
                    // The decoded value is compared with the int from the enum mapping; SRQValue
                    // 3, for example, matches only packets whose request decodes to 3.
                    List<QIMsg> SRQMsg = negphase.qIMsgs.FindAll(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.N_SRQ).DecodedVal == SRQValue);

                    if (SRQMsg.Count > 0)
                    {
                        foreach (QIMsg x in SRQMsg)
                        {
                            QIMsgElement _res = ObjComm.objhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.Reserved);
                            // Any non-zero reserved value fails, and the report quotes that value.
                            if (_res.DecodedVal != 0)
                            {

                                itest1.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest1, x, $"Reserved bits for {SpecificRequestField} data packet is set to {_res.DecodedVal}");
                                testobj.AddTest(itest1);
                                // Returns at the first bad packet, so later packets are not
                                // checked.
                                return flag;
                            }
                            else
                            {
                                itest1.UpdateTestResult(TestResult.PASS);
                            }
                        }
                        if (itest1.TestResult == TestResult.PASS)
                        {
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest1, SRQMsg.First().GlobalPktIndex, SRQMsg.First().dStartTime, SRQMsg.Last().dStopTime, $"All reserved bits set in all logged {SpecificRequestField} data packets are set to ZERO");
                            testobj.AddTest(itest1);
                        }

                    }
                    else
                    {
                        itest0.UpdateTestResult(TestResult.PASS);
                        itest0.UpdateTestDesc($"The TPT has not logged an {SpecificRequestField} data packet");
                        // Maps the pass across the whole negotiation phase, from its first message
                        // to its last, with an empty description.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest0, negphase.qIMsgs.First().GlobalPktIndex, negphase.qIMsgs.First().dStartTime, negphase.qIMsgs.Last().dStopTime, "");
                        testobj.AddTest(itest0);
                    }
                }
                else
                {
                    // Without a negotiation phase, only the logged-field sub-result is added, as
                    // NotSelected.
                    itest0.UpdateTestResult(TestResult.NotSelected);
                    itest0.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    testobj.AddTest(itest0);
                }
            }
            catch (Exception ex)
            {
                // Logs through StaticHelpers with the Exception level; the method then returns
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return flag;
        }
        /// <summary>
        /// Maps each of the four SRQ_002 enum values to a display name and request value: FSK gives
        /// 3, GP gives 1, RP gives 4 and REP gives 5. Any other enum keeps the defaults, an empty
        /// name and -1.
        /// </summary>
        private (string, int) GetRespectiveRequestField(ComplianceTestEnum testEnum)
        {
            string retString = string.Empty;
            int iSRQvalue = -1;
            switch (testEnum)
            {
                case ComplianceTestEnum.PRx_NEG_S07_SRQ_002_a_FSK:
                    retString = "SRQ/fsk";
                    iSRQvalue = 3;
                    break;
                case ComplianceTestEnum.PRx_NEG_S07_SRQ_002_b_GP:
                    retString = "SRQ/gp";
                    iSRQvalue = 1;
                    break;
                case ComplianceTestEnum.PRx_NEG_S07_SRQ_002_c_RP:
                    retString = "SRQ/rp";
                    iSRQvalue = 4;
                    break;
                case ComplianceTestEnum.PRx_NEG_S07_SRQ_002_d_REP:
                    retString = "SRQ/rep";
                    iSRQvalue = 5;
                    break;                
            }

            return (retString, iSRQvalue);
        }
        #region "Framework Specific"
        /// <summary>
        /// Builds the empty status message that ExecuteTestcase passes to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            return new StatusMessage(statusMsgs, 1);
        }
        #endregion

        public override void PreExecutionCheck()
        {
            /*If any precondition to start testing*/
        }

        public override bool PreValidationCheck()
        {
            /*If any validation Specific Condition*/
            return true;
        }

        /// <summary>
        /// This capital-T override does nothing and returns true; the real check runs through
        /// ValidateSubtest, which ValidateTest calls directly.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            /*If any sub-test by the same name */
            return true;
        }

        /// <summary>
        /// If any individual packet validation required
        /// </summary>
        /// <param name="grpMsgs"></param>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            /*Update the validation helper if any specific Individual Packet validation is required*/
        }
    }
}
