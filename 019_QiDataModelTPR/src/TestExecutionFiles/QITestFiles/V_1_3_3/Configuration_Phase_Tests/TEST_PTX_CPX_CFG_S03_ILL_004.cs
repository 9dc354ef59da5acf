/*
 * Drives a configuration-phase run on a PTx coil in which the tester sends an 8-bit Received Power
 * packet after Identification, then grades how the system under test responds. ExecuteTestcase
 * sets up the tester with the Illegal_RP8 bytes, prompts for placement and power transfer, waits
 * for the packet and stores the capture. ValidateTest passes the first stored capture to
 * ValidateSubTest, which reports the packet payload, the Identification Ext bit and T_terminate as
 * up to three sub-results.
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
    internal class TEST_PTX_CPX_CFG_S03_ILL_004 : TCExecutionAbstract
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
            // The service opened here is closed by Stop_Service whether or not the test is
            // selected.
            ObjComm.Start_Service(testCase.TestId, null, false);
            // An unselected test captures nothing, leaves qIvalidationhelpers unchanged and
            // returns false.
            if (testCase.TestResultObject.m_IsSelected)
            {
                var LDO_Debug_Messages = new List<byte>();
                // The bytes for Illegal_RP8 replace the empty list and are handed to
                // StartTestCase_V_1_3 as its byte-list argument.
                LDO_Debug_Messages = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Illegal_RP8, -1);
                ObjComm.StartTestCase_V_1_3(6, CoilType.PTx, SectionID.Configuration_Phase, false, true,
                                                       LDO_Debug_Messages, false, -1, true, 0, false, false, -1, QISpecVersion.Typical);
                // The device is placed before power transfer is started, since the two prompts run
                // in this order.
                ObjComm.Pol_UserInteractions(TestAction.PlacetheDevice, CoilType.PTx,
                                                        true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartPowerTransfer, CoilType.PTx,
                                                        true, true, false);
                // Waits with the one-minute timing parameter for the _8_bit_Received_Power entry
                // built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stored as the capture that ValidateTest takes from index 0.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MeasurePing, CoilType.PTx));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return functionReturnValue;
        }

        public override bool ValidateTest()
        {
            bool functionReturnValue = false;
            // An empty qIvalidationhelpers list marks the whole test NT instead of running
            // ValidateSubTest.
            if (qIvalidationhelpers.Count > 0)
            {
                functionReturnValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once ValidateSubTest has added its sub-results, the object's own TestResult is
                // passed back through UpdateTestResult.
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
                var dResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Received Power packet", 1);
                var dResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                var dResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                // Start of Test - Sub test 1
                List<QIMsg> newQImsgList = new List<QIMsg>();
                // The sequence must run SSP, Identification, then _8_bit_Received_Power.
                var _mType_Order = new List<MsgType>() { MsgType.SSP, MsgType.Identification, MsgType._8_bit_Received_Power};
                var _listofqimsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, _mType_Order);
                if (_listofqimsgs.Count > 0)
                {
                    QIMsg qIdmsg = null;
                    // Stops at the first sequence containing an Identification packet, keeping
                    // that packet in qIdmsg and copying the sequence into newQImsgList.
                    foreach (var _newQImsgList in _listofqimsgs)
                    {
                        qIdmsg = _newQImsgList.Find(x => x.msgType == MsgType.Identification);
                        if (qIdmsg != null)
                        {
                            newQImsgList.AddRange(_newQImsgList);
                            break;
                        }
                    }



                    // A Received Power packet counts only if it starts after that Identification
                    // packet.
                    var _rpqimsg = newQImsgList.Find(x => x.msgType == MsgType._8_bit_Received_Power && x.dStartTime > qIdmsg.dStartTime);

                    if (_rpqimsg != null)
                    {
                        // EPTCommand holds the Received_Power_Value element, and sub-test 1 passes
                        // only when its ParamValue equals 99. Any other value is NT, and its
                        // description omits the timestamp.
                        var EPTCommand = ObjComm.objhelper.GetQIdecodedElement(_rpqimsg.iMsgElements, MsgDecodedEnum.Received_Power_Value);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(dResult1, _rpqimsg.GlobalPktIndex, _rpqimsg.dStartTime, _rpqimsg.dStopTime);
                        if (EPTCommand.ParamValue == 99)
                        {
                            dResult1.UpdateTestResult(TestResult.P);
                            // ToString("X") prints ParamValue in hexadecimal after the 0x prefix.
                            dResult1.UpdateTestDesc("Tester sent RP8 data packet with payload as 0x" + EPTCommand.ParamValue.ToString("X") + "at " + _rpqimsg.dStartTime.FormatTime(Units.MILLI));
                            qITest.AddTest(dResult1);
                        }
                        else
                        {
                            dResult1.UpdateTestResult(TestResult.NT);
                            dResult1.UpdateTestDesc("Tester sent RP8 data packet with payload as 0x" + EPTCommand.ParamValue.ToString("X"));
                            qITest.AddTest(dResult1);
                        }

                        // Sub-test 2 checks the Ext bit of the Identification packet found above.
                        ObjComm.objhelper.VerifyIdentificationPacket(dResult2, qIdmsg, 1);
                        qITest.AddTest(dResult2);
                        // The first CoilCurrRMS_AssertHigh assertion after the packet is preferred
                        // for T_terminate, and the first later TXST message is the fallback. If
                        // neither exists, sub-test 3 fails.
                        var tempvrmsmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilCurrRMS_AssertHigh && x.dStartTime > _rpqimsg.dStartTime);
                        if (!(tempvrmsmsg == null))
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(dResult3, tempvrmsmsg, _rpqimsg, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            var TxStatusmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.TXST && x.dStartTime > _rpqimsg.dStartTime);
                            if (TxStatusmsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(dResult3, TxStatusmsg, _rpqimsg, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                dResult3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                dResult3.UpdateTestResult(TestResult.F);
                            }
                        }

                        // All three branches above leave dResult3 set, so it is added once here.
                        qITest.AddTest(dResult3);
                    }
                    else
                    {
                        // With no Received Power packet after Identification, only sub-result 1 is
                        // added, as NT.
                        dResult1.UpdateTestResult(TestResult.NT);
                        dResult1.UpdateTestDesc("Tester unable to send RP8 packet, Verify the setup and rerun");
                        qITest.AddTest(dResult1);
                    }
                }
                else
                {
                    // No matching sequence sends the whole capture to
                    // ValidateIllegalPacketsTermination with the _8_bit_Received_Power message
                    // length, and only sub-result 1 is reported.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(dResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType._8_bit_Received_Power));
                    qITest.AddTest(dResult1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so sub-results added before the throw
                // remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Wait condition for waitforvalidMsgs: one _8_bit_Received_Power entry, with texts for
        /// when it has arrived and when it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var _statusMsgs = new List<StatusMessageElement>();
            _statusMsgs.Add(new StatusMessageElement(MsgType._8_bit_Received_Power, false, 1, MsgDecodedEnum.NONE) { strReceivedExpData = "Tester sent RP8 data packet.", strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!" });
            return new StatusMessage(_statusMsgs, 1);
        }
    }
}
