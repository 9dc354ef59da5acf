/*
 * Runs a negotiation-phase test that starts remote test case 21, subtest 1, captures the logged
 * messages, and checks that an RPx data packet appears within the first 64 data packets.
 * ExecuteTestcase stores one QIvalidationhelper, and ValidateTest passes it to ValidateSubtest.
 * ValidateSubtest narrows allmgs with ModuleHelperTPT.GetAttachDetachPairMaxMsgs, keeps only
 * data-category messages and finds the earliest RPx. The verdict goes on a single sub-result
 * attached to the parent. If there are no messages or no data packets, eLogError is set on the
 * parent itself instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using PacketModuleLib;
using WelvoTra;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PRX_CPX_NEG_S10_EPX_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets the shared negotiation-phase check flag before any run.
        /// </summary>
        public PRX_CPX_NEG_S10_EPX_001()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            bool b = false;

            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Negotiation_Phase, 21, 1);
                // The wait estimate here is a fixed _5_MinutesDelay, not scaled by the number of
                // selected test cases.
                ObjComm.waitforvalidMsgs(iInitTimeoutSecs: 10, iEstTimeSecs: ObjComm.QITimingParameters._5_MinutesDelay, iPrevIndex: ObjComm.iFWmsupdateCount, statusmsgdatalst: AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return b;
        }

        /// <summary>
        /// Exceptions are logged at DebugModeType.None together with the method name. The returned
        /// flag stays false on every path.
        /// </summary>
        public override bool ValidateTest()
        {
            bool b = false;

            var QiPktData = qIvalidationhelpers;
            try
            {
                if (QiPktData.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, QiPktData[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.eLogError);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.None, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return b;
        }

        /// <summary>
        /// The sub-result is attached to the parent only when data packets exist. The returned flag
        /// is never set.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool b = false;

            QITestResult testResult_1_3_3_3_3_32_6_8_CPX = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": " + "Verify RP data packet", 2);
            try
            {
                #region Test case:1.3.3.3.3.32.6.8: SECTION 11.3.3.3, 11.3.3.6, 11.3.3.8 ERROR HANDLING ON THE PRx: UNEXPECTED POWER TRANSFER 
                // An empty list from the attach/detach helper is reported as a missing Digital
                // Ping on the parent.
                List<iMsg> allMsgList = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (allMsgList.Count > 0)
                {
                    var pt_onlyData_msgs = allMsgList.FindAll(v => v.msgCategory == MsgCategory.data);
                    if (pt_onlyData_msgs?.Count > 0)
                    {
                        // Maps the sub-result over the span from the first to the last data packet
                        // before any verdict is set.
                        ModuleHelperTPT.Map_TestResult_Index_Timing(testResult_1_3_3_3_3_32_6_8_CPX, pt_onlyData_msgs.First().GlobalPktIndex, pt_onlyData_msgs.First().dStartTime, pt_onlyData_msgs.Last().dStopTime);
                        

                        // RPS keeps list order, so RPS[0] is the earliest RPx.
                        var RPS = pt_onlyData_msgs.FindAll(y => y.msgType == MsgType.RPx);
                        if (RPS.Count > 0)
                        {
                            // pktInd is zero-based among data packets, so an RP at index 64 is the
                            // 65th packet; failure needs index 64 or more.
                            var pktInd = pt_onlyData_msgs.FindIndex(0, x => x.iMsgInd == RPS[0].iMsgInd);
                            if (pktInd >= 64)
                            {
                                testResult_1_3_3_3_3_32_6_8_CPX.UpdateTestResult(TestResult.FAIL);
                                testResult_1_3_3_3_3_32_6_8_CPX.UpdateTestDesc("TPT failed to log RP data packet within the first 64 received data packets");
                            }
                            else
                            {
                                // The pass text gives the total number of RPx packets, not their
                                // positions.
                                testResult_1_3_3_3_3_32_6_8_CPX.UpdateTestResult(TestResult.PASS);
                                testResult_1_3_3_3_3_32_6_8_CPX.UpdateTestDesc(string.Format("TPT has received {0} RP data packets", RPS.Count));
                            }
                        }
                        else
                        {
                            // Without any RPx, fewer than 64 data packets cannot show a miss, so
                            // the result is eLogError; for example, 30 packets gives "TPT logged
                            // 30 data packet...". At 64 or more packets with no RPx, the result is
                            // FAIL.
                            if (pt_onlyData_msgs.Count < 64)
                            {
                                testResult_1_3_3_3_3_32_6_8_CPX.UpdateTestResult(TestResult.eLogError);
                                testResult_1_3_3_3_3_32_6_8_CPX.UpdateTestDesc(String.Format("TPT logged {0} data packet in power transfer phase", pt_onlyData_msgs.Count));
                            }
                            else
                            {
                                testResult_1_3_3_3_3_32_6_8_CPX.UpdateTestResult(TestResult.FAIL);
                                testResult_1_3_3_3_3_32_6_8_CPX.UpdateTestDesc("TPT failed to log RP data packets");
                            }
                        }

                        testobj.AddTest(testResult_1_3_3_3_3_32_6_8_CPX, true);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.eLogError);
                        testobj.UpdateTestDesc("TPT failed to log data packets");
                    }

                }
                else
                {
                    testobj.UpdateTestResult(TestResult.eLogError);
                    testobj.UpdateTestDesc("TPT failed to transmit the Digital Ping");
                }

                #endregion
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.None, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }
            return b;

        }
        /// <summary>
        /// Builds a StatusMessage with no elements for waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgList = new List<StatusMessageElement>();

            return new StatusMessage(StatusMsgList, 1);
        }

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns true without any checks. The validation runs through ValidateSubtest instead.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
    }
}
