/*
 * Drives a configuration-phase run on a PTx coil in which the tester sends an End Power Transfer
 * packet after Identification, then grades the captured traffic. ExecuteTestcase configures the
 * tester, prompts the user, waits for that packet and stores the capture in qIvalidationhelpers.
 * ValidateTest then grades the first stored capture through ValidateSubTest, which adds
 * sub-results for the packet value, the Identification Ext bit and T_terminate.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using AppFrameWork;
using TelbeTix;
using QiDataModelTPR.TestExecutionFiles;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    // Config phase
    internal class TEST_PTX_CPX_CFG_S03_ILL_003 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool functionReturnValue = false;
            // Stop_Service at the end runs on both paths, so the service started here is stopped
            // even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // If the test is not selected, nothing is added to qIvalidationhelpers, so
            // ValidateTest later reports NT.
            if (testCase.TestResultObject.m_IsSelected)
            {
                var LDO_Debug_Messages = new List<byte>();
                // The empty list created above is replaced straight away by the bytes
                // EnumDecodeV_1_3 yields for EPT_NULL, which then go to StartTestCase_V_1_3.
                LDO_Debug_Messages = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EPT_NULL, -1);
                ObjComm.StartTestCase_V_1_3(6, CoilType.PTx, SectionID.Configuration_Phase, false, true,
                                                       LDO_Debug_Messages, false, -1, true, 0, false, false, -1, QISpecVersion.Typical);
                ObjComm.Pol_UserInteractions(TestAction.PlacetheDevice, CoilType.PTx,
                                                        true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartPowerTransfer, CoilType.PTx,
                                                        true, true, false);
                // Waits for the End Power Transfer entry from AddStatusMsgs, with the one-minute
                // timing parameter as its delay argument.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The updated messages are wrapped with the MeasurePing subtest and the PTx coil,
                // and ValidateTest reads this entry at index 0.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MeasurePing, CoilType.PTx));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return functionReturnValue;
        }

        /// <summary>
        /// Only the first captured helper is graded, and any further entries are ignored.
        /// </summary>
        public override bool ValidateTest()
        {
            bool functionReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                functionReturnValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture gives NT rather than F, with a prompt to check the setup.
                testCase.TestResultObject.UpdateTestResult(TestResult.NT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return functionReturnValue;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool functionReturnValue = false;
            try
            {

                // Defining the individual result vars here for copy and paste sub-test code
                var dResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT packet", 1);
                var dResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                var dResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                // Start of Test - Sub test 1
                List<QIMsg> newQImsgList = new List<QIMsg>();
                // The pattern searched for is SSP, then Identification, then End Power Transfer,
                // and the result is a list of message lists walked below.
                var _mType_Order = new List<MsgType>() { MsgType.SSP, MsgType.Identification, MsgType.End_Power_Transfer };
                var _listofqimsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, _mType_Order);
                if (_listofqimsgs.Count > 0)
                {
                    QIMsg qIdmsg = null;
                    // The first sequence holding an Identification packet wins: qIdmsg keeps that
                    // packet and the sequence's messages are copied into newQImsgList.
                    foreach (var _newQImsgList in _listofqimsgs)
                    {
                        qIdmsg = _newQImsgList.Find(x => x.msgType == MsgType.Identification);
                        if (qIdmsg != null)
                        {
                            newQImsgList.AddRange(_newQImsgList);
                            break;
                        }
                    }



                    // Only an End Power Transfer packet that starts after the Identification
                    // packet is graded.
                    var _eptqimsg = newQImsgList.Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > qIdmsg.dStartTime);

                    if (_eptqimsg != null)
                    {
                        // A decoded ExtendedPowerLevel of exactly 0.0 passes sub-test 1, and any
                        // other value is marked NT, not F.
                        var EPTCommand = ObjComm.objhelper.GetQIdecodedElement(_eptqimsg.iMsgElements, MsgDecodedEnum.ExtendedPowerLevel);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(dResult1, _eptqimsg.GlobalPktIndex, _eptqimsg.dStartTime, _eptqimsg.dStopTime);
                        if (EPTCommand.DecodedVal == 0.0d)
                        {
                            dResult1.UpdateTestResult(TestResult.P);
                            dResult1.UpdateTestDesc("Tester sent EPT/null data packet at " + _eptqimsg.dStartTime.FormatTime(Units.MILLI));
                            qITest.AddTest(dResult1);
                        }
                        else
                        {
                            dResult1.UpdateTestResult(TestResult.NT);
                            dResult1.UpdateTestDesc("Tester unable to send EPT/null data packet at " + _eptqimsg.dStartTime.FormatTime(Units.MILLI));
                            qITest.AddTest(dResult1);
                        }

                        // Sub-test 2 checks the Identification packet found above, with 1 passed
                        // as given.
                        ObjComm.objhelper.VerifyIdentificationPacket(dResult2, qIdmsg, 1);
                        qITest.AddTest(dResult2);
                        // T_terminate is taken from the first CoilCurrRMS_AssertHigh assertion
                        // after the packet; failing that, from the first TXST message after it;
                        // with neither, sub-test 3 fails.
                        var tempvrmsmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilCurrRMS_AssertHigh && x.dStartTime > _eptqimsg.dStartTime);
                        if (!(tempvrmsmsg == null))
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(dResult3, tempvrmsmsg, _eptqimsg, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            var TxStatusmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.TXST && x.dStartTime > _eptqimsg.dStartTime);
                            if (TxStatusmsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(dResult3, TxStatusmsg, _eptqimsg, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                dResult3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                dResult3.UpdateTestResult(TestResult.F);
                            }
                        }

                        qITest.AddTest(dResult3);
                    }
                    else
                    {
                        // Without a qualifying packet only sub-result 1 is reported, as NT, and
                        // sub-tests 2 and 3 are skipped.
                        dResult1.UpdateTestResult(TestResult.NT);
                        dResult1.UpdateTestDesc("Tester unable to send EPT packet, Verify the setup and rerun");
                        qITest.AddTest(dResult1);
                    }
                }
                else
                {
                    // When the SSP, Identification, End Power Transfer sequence never appears, the
                    // whole capture goes to ValidateIllegalPacketsTermination with the End Power
                    // Transfer message length, and only sub-result 1 is reported.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(dResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.End_Power_Transfer));
                    qITest.AddTest(dResult1);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and swallowed; sub-results already added to qITest stay
                // there, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Builds the wait condition used by waitforvalidMsgs: a single End_Power_Transfer entry,
        /// with the texts shown once it has or has not arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var _statusMsgs = new List<StatusMessageElement>();
            _statusMsgs.Add(new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.NONE) { strReceivedExpData = "Tester sent EPT/null data packet.", strNotreceivedExpData = "Tester yet to send EPT/null data packet, please adjust the coil!" });
            return new StatusMessage(_statusMsgs, 1);
        }
    }
}
