/*
 * Drives a configuration-phase run on a PTx coil in which the tester sends a Charge Status packet
 * after Identification, then grades the captured traffic. ExecuteTestcase starts the service,
 * applies the Illegal_CHS tester setup, prompts the user, waits for the packet and records the
 * capture in qIvalidationhelpers. ValidateTest grades the first recorded capture through
 * ValidateSubTest, which adds sub-results for the CHS payload, the Identification Ext bit and
 * T_terminate to the test's result object.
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
    internal class TEST_PTX_CPX_CFG_S03_ILL_005 : TCExecutionAbstract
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
            // Paired with Stop_Service below, which runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // When the test is not selected, no capture is stored, and ValidateTest falls back to
            // NT.
            if (testCase.TestResultObject.m_IsSelected)
            {
                var LDO_Debug_Messages = new List<byte>();
                // The Illegal_CHS bytes overwrite the empty list and are passed to
                // StartTestCase_V_1_3.
                LDO_Debug_Messages = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Illegal_CHS, -1);
                // Configures the PTx coil run in the Configuration_Phase section under the Typical
                // spec version.
                ObjComm.StartTestCase_V_1_3(6, CoilType.PTx, SectionID.Configuration_Phase, false, true,
                                                       LDO_Debug_Messages, false, -1, true, 0, false, false, -1, QISpecVersion.Typical);
                // Placement is prompted first, then the start of power transfer.
                ObjComm.Pol_UserInteractions(TestAction.PlacetheDevice, CoilType.PTx,
                                                        true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartPowerTransfer, CoilType.PTx,
                                                        true, true, false);
                // Waits for the Charge_Status entry described by AddStatusMsgs, using the
                // one-minute timing parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads this capture back from index 0.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MeasurePing, CoilType.PTx));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return functionReturnValue;
        }

        public override bool ValidateTest()
        {
            bool functionReturnValue = false;
            // Only qIvalidationhelpers[0] is graded, and an empty list yields NT with a re-run
            // prompt.
            if (qIvalidationhelpers.Count > 0)
            {
                functionReturnValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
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
                var dResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CHS packet", 1);
                var dResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                var dResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                // Start of Test - Sub test 1
                List<QIMsg> newQImsgList = new List<QIMsg>();
                // Looks for SSP, then Identification, then Charge_Status.
                var _mType_Order = new List<MsgType>() { MsgType.SSP, MsgType.Identification, MsgType.Charge_Status };
                var _listofqimsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, _mType_Order);
                if (_listofqimsgs.Count > 0)
                {
                    QIMsg qIdmsg = null;
                    // The first sequence with an Identification packet is kept: qIdmsg holds that
                    // packet and its messages fill newQImsgList.
                    foreach (var _newQImsgList in _listofqimsgs)
                    {
                        qIdmsg = _newQImsgList.Find(x => x.msgType == MsgType.Identification);
                        if (qIdmsg != null)
                        {
                            newQImsgList.AddRange(_newQImsgList);
                            break;
                        }
                    }



                    // Only a Charge Status packet starting after that Identification packet is
                    // graded.
                    var _chsqimsg = newQImsgList.Find(x => x.msgType == MsgType.Charge_Status && x.dStartTime > qIdmsg.dStartTime);

                    if (_chsqimsg != null)
                    {
                        // Sub-test 1 passes when the CHSPacketValue element's ParamValue equals
                        // 82. Otherwise it is NT, and the description gives the payload in
                        // hexadecimal without a timestamp.
                        var EPTCommand = ObjComm.objhelper.GetQIdecodedElement(_chsqimsg.iMsgElements, MsgDecodedEnum.CHSPacketValue);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(dResult1, _chsqimsg.GlobalPktIndex, _chsqimsg.dStartTime, _chsqimsg.dStopTime);
                        if (EPTCommand.ParamValue == 82)
                        {
                            dResult1.UpdateTestResult(TestResult.P);
                            dResult1.UpdateTestDesc("Tester sent CHS data packet with payload as 0x" + EPTCommand.ParamValue.ToString("X") + "at " + _chsqimsg.dStartTime.FormatTime(Units.MILLI));
                            qITest.AddTest(dResult1);
                        }
                        else
                        {
                            dResult1.UpdateTestResult(TestResult.NT);
                            dResult1.UpdateTestDesc("Tester sent CHS data packet with payload as 0x" + EPTCommand.ParamValue.ToString("X"));
                            qITest.AddTest(dResult1);
                        }

                        // Sub-test 2 grades the Ext bit of the chosen Identification packet.
                        ObjComm.objhelper.VerifyIdentificationPacket(dResult2, qIdmsg, 1);
                        qITest.AddTest(dResult2);

                        // T_terminate is computed from the first CoilCurrRMS_AssertHigh assertion
                        // after the packet, or else from the first later TXST message. If both are
                        // absent, sub-test 3 is failed.
                        var tempvrmsmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilCurrRMS_AssertHigh && x.dStartTime > _chsqimsg.dStartTime);
                        if (!(tempvrmsmsg == null))
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(dResult3, tempvrmsmsg, _chsqimsg, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            var TxStatusmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.TXST && x.dStartTime > _chsqimsg.dStartTime);
                            if (TxStatusmsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(dResult3, TxStatusmsg, _chsqimsg, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                dResult3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                dResult3.UpdateTestResult(TestResult.F);
                            }
                        }

                        // Every branch above sets dResult3, so it is added here once.
                        qITest.AddTest(dResult3);
                    }
                    else
                    {
                        // If no Charge Status packet follows Identification, only sub-result 1 is
                        // reported, as NT.
                        dResult1.UpdateTestResult(TestResult.NT);
                        dResult1.UpdateTestDesc("Tester unable to send CHS packet, Verify the setup and rerun");
                        qITest.AddTest(dResult1);
                    }
                }
                else
                {
                    // No matching sequence hands the full capture to
                    // ValidateIllegalPacketsTermination with the Charge_Status message length, and
                    // only sub-result 1 is reported.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(dResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Charge_Status));
                    qITest.AddTest(dResult1);
                }

            }

            catch (Exception ex)
            {
                // The exception is logged and not rethrown, and sub-results added before it stay
                // in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Builds the single-entry wait condition for Charge_Status, with the texts shown once it
        /// has arrived and while it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var _statusMsgs = new List<StatusMessageElement>();
            _statusMsgs.Add(new StatusMessageElement(MsgType.Charge_Status, false, 1, MsgDecodedEnum.NONE) { strReceivedExpData = "Tester sent CHS data packet.", strNotreceivedExpData = "Tester yet to send CHS data packet, please adjust the coil!" });
            return new StatusMessage(_statusMsgs, 1);
        }
    }
}
