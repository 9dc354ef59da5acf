/*
 * Defines two configuration-phase test cases that differ in which negotiation-bit value fails.
 * Both run the same capture sequence: start the service, and if the case is selected, start the
 * run through startTestCase_V201, wait on the status prompts, and store the captured messages as
 * one validation group; then stop the service. ValidateTest later reads that group. The first case
 * delegates validation to its helper class, which fails on a bit of 1. The second carries its own
 * copy of the same checks, inverted so that a bit of 0 fails.
 */
using AppFrameWork;
using WelvoTra.TestExecutionFiles.QITestFiles.CommonTCHelperClasses;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// Case whose validation, including the bit rule, lives in Helper_PRX_CPX_CFG_S05_BPX_001, so
    /// changes to the checks belong there.
    /// </summary>
    public class PRX_CPX_CFG_S05_BPX_001 : TCExecutionAbstract
    {
        Helper_PRX_CPX_CFG_S05_BPX_001 objHelperTestCase = null;
        public PRX_CPX_CFG_S05_BPX_001()
        {
            // The flag is static, so constructing this case changes state seen by every piece of
            // code that reads ModuleHelperTPT.testSpecificPhaseCheck.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true; //set Configuration Phase specific testcase flag to true
            // The helper keeps the reference ObjComm holds at this point; a later reassignment of
            // ObjComm is not seen by the helper.
            objHelperTestCase = new Helper_PRX_CPX_CFG_S05_BPX_001(ObjComm);
        }

        public override bool ExecuteTestcase()
        {
            //Start the service with the TestID
            ObjComm.Start_Service(testCase.TestId, IsTempSensorEnable: false);
            // When the case is not selected, nothing is captured and qIvalidationhelpers is left
            // as it was; the service is still stopped afterwards.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The second argument, 8, is the only value here that differs from BPX_002, which
                // passes 9.
                ObjComm.startTestCase_V201(SectionID_V201.Configuration_Phase, 8, 1, CoilType.Small);
                //Wait for validMsgs count @ start of ifx table
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, objHelperTestCase.AddStatusMsgs());
                // Snapshots the updated messages into one group tagged with no compliance subtest
                // and the case's coil type; this is the group validated later.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            //stop the service with the testID
            ObjComm.Stop_Service(testCase.TestId);
            return false;
        }
        public override bool ValidateTest()
        {
            var flag = false;

            try
            {
                //Assual there will be one qi messages group, qi packet(s) log the data in table
                flag = objHelperTestCase.ValidateTest(testCase, qIvalidationhelpers);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
        }

        /// <summary>
        /// The base hooks are inert here: there is no pre-execution step, pre-validation always
        /// reports true, the ValidateSubTest override returns true without checking, and the group
        /// list is not adjusted.
        /// </summary>
        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck()
        {

            return true;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs) { }
    }
    /// <summary>
    /// Same capture and checks as BPX_001, but implemented inline, and sub-result 1 fails when the
    /// negotiation bit decodes as 0; edits to one copy do not reach the other.
    /// </summary>
    public class PRX_CPX_CFG_S05_BPX_002 : TCExecutionAbstract
    {
        public PRX_CPX_CFG_S05_BPX_002()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true; //set Configuration Phase specific testcase flag to true
        }

        public override bool ExecuteTestcase()
        {
            //Start the service with the TestID
            ObjComm.Start_Service(testCase.TestId, IsTempSensorEnable: false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Identical to BPX_001 except that the second argument is 9.
                ObjComm.startTestCase_V201(SectionID_V201.Configuration_Phase, 9, 1, CoilType.Small);
                //Wait for validMsgs count @ start of ifx table
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            //stop the service with the testID
            ObjComm.Stop_Service(testCase.TestId);
            return false;
        }
        public override bool ValidateTest()
        {
            bool flag = false;

            try
            {
                //Assual there will be one qi messages group, qi packet(s) log the data in table
                if (qIvalidationhelpers.Count > 0)
                {
                    // Calls the class's own ValidateSubtest (lowercase t), not the ValidateSubTest
                    // override, which only returns true.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Untested);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;
            QITestResult iTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify CFG data packet", 1);
            QITestResult iTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Log data packets upto second RP8 data packet", 2);
            try
            {
                QIPhaseControl qip = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Calibration_Phase, MsgType._8_bit_Received_Power);
                List<QIMsg> rep8msgcount = qip?.qIMsgs?.FindAll(x => x.msgType == MsgType._8_bit_Received_Power);
                // As in the helper, at least two RP8 packets are required; otherwise the parent
                // result becomes Untested.
                if (rep8msgcount?.Count > 1)
                {
                    QIPhaseControl qip1 = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qip.index);
                    if (qip1 != null)
                    {
                        QIMsg cfg = qip1.qIMsgs.Find(x => x.msgType == MsgType.Configuration);
                        if (cfg != null)
                        {
                            QIMsgElement ele = cfg.iMsgElements.GetMsgElement(MsgDecodedEnum.CFG_BitEnNegotiation);
                            // Inverse of the helper: only exactly 0 fails, so any nonzero decoded
                            // value passes.
                            if (ele.DecodedVal == 0)
                                iTest1.UpdateTestResult(TestResult.FAIL);
                            else
                                iTest1.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithMapping(iTest1, cfg.GlobalPktIndex, cfg.dStartTime, cfg.dStopTime, string.Format("Neg bit set to {0}", ele.DecodedVal));
                        }
                        else
                        {
                            iTest1.UpdateTestDesc("TPT didn't logged CFG packet", -1);
                            iTest1.UpdateTestResult(TestResult.Untested);
                        }
                        testobj.AddTest(iTest1, true);

                    }
                    else
                    {
                        iTest1.UpdateTestDesc("TPT didn't logged CFG packet", -1);
                        iTest1.UpdateTestResult(TestResult.Untested);
                        testobj.AddTest(iTest1, true);

                    }

                    int count = 0;
                    // Same walk as the helper: it stops once the second RP8 has been counted and
                    // fails on the first packet outside CE, RP8, Charge Status and the proprietary
                    // types. Example: CE, RP8, CHS, RP8, ID passes because ID comes after the
                    // second RP8; CE, ID, RP8, RP8 fails at ID.
                    foreach (QIMsg msg in qip.qIMsgs)
                    {
                        if (count > 1)
                            break;
                        if (msg.msgType == MsgType._8_bit_Received_Power)
                            count++;
                        if (msg.msgType != MsgType.Control_Error && msg.msgType != MsgType._8_bit_Received_Power && msg.msgType != MsgType.Charge_Status && !CommonHelper.allPropMsgTypes.Contains(msg.msgType))
                        {
                            iTest2.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(iTest2, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime, string.Format("TPT logged {0} at {1}", msg.msgType, msg.dStartTime.FormatTime(Units.MILLI)));
                            testobj.AddTest(iTest2, true);
                            break;
                        }
                        else
                            iTest2.UpdateTestResult(TestResult.PASS);


                    }
                    // A failure was already added inside the loop, so this adds the sub-result
                    // only on PASS, mapped across the whole phase's time span; either way it is
                    // added once.
                    if (iTest2.TestResult == TestResult.PASS)
                    {
                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(iTest2, qip.qIMsgs.First().dStartTime, qip.qIMsgs.Last().dStopTime, "TPT logged data packets in power transfer phase are in set of {CE, RP8, CHS, PROP}");

                        testobj.AddTest(iTest2, true);
                    }


                }
                else
                {
                    // Reported on the parent result; neither sub-result is added when fewer than
                    // two RP8 packets were found.
                    testobj.UpdateTestDesc("TPT didn't logged 2nd RP packet", -1);
                    testobj.UpdateTestResult(TestResult.Untested);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }

            return flag;
        }
        /// <summary>
        /// These prompts are passed to waitforvalidMsgs during capture and match the helper's.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement temp;
            temp = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.CFG_Month, null);
            temp.strReceivedExpData = "TPT logged Configuration packet.";
            temp.strNotreceivedExpData = "TPT yet to log Configuration packet, please wait until PRx sends Configuration packet!";
            statusMessageElements.Add(temp);
            temp = new StatusMessageElement(MsgType._8_bit_Received_Power, false, 2, MsgDecodedEnum.CFG_Month, null);
            temp.strReceivedExpData = "TPT logged RP8 packet.";
            temp.strNotreceivedExpData = "TPT yet to log RP8 packet, please wait until PRx sends RP8 packet!";
            statusMessageElements.Add(temp);
            return new StatusMessage(statusMessageElements, 2);
        }

        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck()
        {

            return true;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs) { }
    }
}
