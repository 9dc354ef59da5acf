/*
 * Checks that a receiver captured in the negotiation phase sent no Specific Request packet whose
 * request value falls in the reserved span 0x07 to 0xEF. ExecuteTestcase runs the capture between
 * Start_Service and Stop_Service and stores the captured messages in qIvalidationhelpers.
 * ValidateTest later reads the first entry of that list and passes it to the overload that does
 * the check. That overload adds one sub-result to the test's result object, or marks the whole
 * test NotSelected when the negotiation phase or its data packets are missing.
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
    public class PRX_CPX_NEG_S07_SRQ_001 : TCExecutionAbstract
    {
        public PRX_CPX_NEG_S07_SRQ_001() : base()
        {
            // The flag is static, so it stays set after this test object is gone and is seen by
            // any other code that reads it.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        /// <summary>
        /// Starts the Testcase
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool flag = false;
            // Stop_Service below runs whether or not the test was selected, so this start is
            // always paired with a stop.
            ObjComm.Start_Service(this.testCase.TestId, null, false, 223);
            // Only a selected test drives the receiver and captures messages; an unselected one
            // adds nothing to qIvalidationhelpers.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Section_4, 3, 1, CoilType.MPP);
                // Waits up to the five-minute delay for valid messages, using the empty status
                // message built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                // Wraps the captured messages for validation; ValidateTest reads index 0 of this
                // list.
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
            // With no capture in the list, the test is marked NotSelected with a rerun hint
            // instead of being validated.
            if (qIvalidationhelpers.Count > 0)
            {
                flag = ValidateTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotSelected);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return flag;
        }
        /// <summary>
        /// Takes the negotiation-phase messages and keeps the data packets sent before the first
        /// Specific Request with request value 0. It then checks the request value of each Specific
        /// Request among them. The first value inside 0x07..0xEF fails the sub-result and returns
        /// at once; if none is inside, the sub-result passes and is mapped from the first to the
        /// last Specific Request.
        /// </summary>
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Verify all SRQ data packets", 3);
            try 
            {
                // negphase is null when no negotiation phase was found; the last else handles that
                // case.
                QIPhaseControl negphase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.DATA, false);
                if (negphase != null)
                {
                    // A Specific Request with value 0 marks the cut-off, and packets starting at
                    // or after it are ignored. Without one, every data packet in the phase is
                    // checked.
                    QIMsg SRQ_EN = negphase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.N_SRQ).DecodedVal == 0);
                    List<QIMsg> negMsgs = SRQ_EN != null ? negphase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Data && x.dStartTime < SRQ_EN.dStartTime) : negphase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Data);
                    if (negMsgs.Count > 0)
                    {
                        List<QIMsg> SRQMsg = negMsgs.FindAll(x => x.msgType == MsgType.Specific_Request);
                        if (SRQMsg.Count > 0)
                        {                            
                            double SRQValue = 0;
                            // Both bounds are inclusive and compared as doubles: 0x07 is 7 and
                            // 0xEF is 239. A request of 0x10 (16) therefore fails, while 0x03 (3)
                            // or 0xF0 (240) passes.
                            double lb = 0x07, ub = 0xEF;
                            foreach(QIMsg x in SRQMsg)
                            {
                                SRQValue = x.iMsgElements.GetMsgElement(MsgDecodedEnum.N_SRQ).DecodedVal;
                                // Formats the value as two uppercase hex digits for the report, so
                                // 16 becomes "10" and is shown as 0x10.
                                string SRQVal = ((int)SRQValue).ToString("X2");
                                if (SRQValue >=lb && SRQValue <= ub)
                                {
                                    itest2.UpdateTestResult(TestResult.FAIL);
                                    itest2.UpdateTestDescWithoutDecimalRounding($"TPT logged SRQ data packet with request as 0x{ SRQVal}");
                                    ObjComm.objhelper.UpdateTestResultswithMapping(itest2, x);
                                    testobj.AddTest(itest2);
                                    // Stops at the first reserved value, so only one offending
                                    // packet is reported.
                                    return flag;
                                }
                                else
                                {
                                    itest2.UpdateTestResult(TestResult.PASS);
                                }
                            }
                            // Reached only when no packet failed; SRQMsg is non-empty here, so at
                            // least one pass was set in the loop.
                            if (itest2.TestResult == TestResult.PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest2, SRQMsg.First().GlobalPktIndex, SRQMsg.First().dStartTime, SRQMsg.Last().dStopTime, $"TPT has not logged SRQ data packets containing a reserved Request," +
                                    $" Requests comprise values in the range of {lb} up to and including 0xEF");                                
                                testobj.AddTest(itest2);
                            }
                        }
                        else
                        {
                            // Data packets with no Specific Request among them are reported as
                            // NotSelected, not FAIL.
                            itest2.UpdateTestResult(TestResult.NotSelected);
                            itest2.UpdateTestDesc("TPT failed to log mandatory SRQ data packets in the Negotiation Phase");
                            testobj.AddTest(itest2);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestDesc("TPT failed to log data packets in Negotiation Phase");
                        testobj.UpdateTestResult(TestResult.NotSelected);
                    }
                }
                else
                {
                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    testobj.UpdateTestResult(TestResult.NotSelected);                    
                }
            }
            catch (Exception ex)
            { 
                // Any exception is logged and the method returns false, keeping whatever results
                // were recorded before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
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
        /// The framework's sub-test hook does nothing here; the check runs through the ValidateTest
        /// overload above.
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
