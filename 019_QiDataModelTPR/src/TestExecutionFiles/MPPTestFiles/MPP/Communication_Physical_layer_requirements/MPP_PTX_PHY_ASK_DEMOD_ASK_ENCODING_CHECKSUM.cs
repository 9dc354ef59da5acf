/*
 * Runs an MPP case on a P105 coil and then uses the captured packets and firmware assertions to
 * check how the transmitter handles an XCE packet whose checksum has been inverted.
 * ExecuteTestcase starts the service, starts the case in the negotiation phase, prompts for
 * receiver removal and then enumeration, waits for messages, and stores one QIvalidationhelper
 * before it stops the service. ValidateTest must run after that. It passes the first helper to
 * ValidateSubTest, which follows a fixed chain: the power transfer phase, then the 15000 mA load
 * assertion, the load ramp end, the stable XCE, the inverted-checksum assertion, the repeated XCE
 * packets and finally the tTimeout check. When a link in the chain is missing, the chain stops
 * there and one inconclusive or failed sub-result is added to the test object.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;
using System.CodeDom;
using System.Runtime.Remoting.Messaging;
using Newtonsoft.Json.Linq;
using System.Security.Policy;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    public class MPP_PTX_PHY_ASK_DEMOD_ASK_ENCODING_CHECKSUM : TCExecutionAbstract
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

            bool bRetVal = false;
            // The service starts before the selection check, so Stop_Service at the end pairs with
            // it even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
          
            // An unselected case captures nothing and leaves qIvalidationhelpers empty, so
            // ValidateTest skips validation.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType ptype = CoilType.P105;

                // Starts the MPP case in the negotiation phase with the P105 coil type, and the
                // argument values go unchanged to the communication object.
                ObjComm.startTestCase_MPP(5, ptype, MPP_TestCase_Phase.Negotiation_Phase, true, true, null, 1, 0, false, true);

                // The removal prompt comes before the enumeration prompt, and only the messages
                // gathered after both are validated.
                ObjComm.Pol_UserInteractions(TestAction.Removing, CoilType.P9Receiver, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.Enuming, ptype, true, true, false);

                // Waits with arguments 10 and 180, the current firmware message count and an empty
                // status message, and validation works only on what Getupdatedmsgs returns after
                // this wait.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));


                // Each run adds only one helper, and ValidateTest reads it at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Generic, ptype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // bRetVal is not assigned on any path, so the method returns false, and the outcome is
            // carried by the test result objects.
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            
            // Validation runs only when ExecuteTestcase captured a helper, and otherwise the
            // overall result is left unchanged.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the current result back through UpdateTestResult after the sub-tests have
                // been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            return bRetVal;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bRetVal = false;
            try
            {
                // The trailing numbers order the sub-results, and this first one is added only
                // when the power transfer phase is missing.
                QITestResult test = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Establish communication with PTx", 1);
                QITestResult testPower = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power level 15W", 2);
                QITestResult testStablePowerDelivery = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify stable power delivery", 4);
                QITestResult testPTxAttempts = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTX Attempts PT phase", 5);
                QITestResult testPTxTTimeout = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTX Ttimeout  ", 6);


                // Searches for the power transfer phase that holds an XCE message, and a null
                // result reports only the communication sub-result.
                QIPhaseControl phase_PT_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.tag_PowerTransfer, 0, 0, MsgType.id_msg_XCE);

                if (phase_PT_360 != null)
                {
                    // Finds the firmware assertion for a 15000 mA load in SEND_PTX_PWR mode, and
                    // every later search is ordered after it by iMsgInd.
                    var eload_15000 = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 15000, EloadMode.SEND_PTX_PWR);

                    if (eload_15000 != null)
                    {
                        // Only a Load_Ramp_End that comes later in the assertion list counts, so a
                        // ramp that happened before the load assertion cannot satisfy the power
                        // check.
                        var loadRamp_1071 = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > eload_15000.iMsgInd && x.msgType == MsgType.Load_Ramp_End);
                        if (loadRamp_1071 != null)
                        {
                            testPower.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testPower, loadRamp_1071, $"Load current changed 1071mA at {StaticHelpers.FormatTime(loadRamp_1071.dStartTime, Units.MILLI)}");
                            testobj.AddTest(testPower);
                            // The xcevIdeal assertion after the ramp end marks control as settled,
                            // and if it is missing, stable delivery is marked failed rather than
                            // inconclusive.
                            var XCE_assertvIdeal = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRamp_1071.iMsgInd && x.msgType == AppFrameWork.MsgType.id_assertion_xcevIdeal);

                            if (XCE_assertvIdeal != null)
                            {
                                // Gets the power transfer XCE packet that comes before the settled
                                // assertion, and its start time anchors the stable delivery
                                // mapping.
                                var msgXCE = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(phase_PT_360.qIMsgs, XCE_assertvIdeal);
                                if (msgXCE != null)
                                {
                                    testStablePowerDelivery.UpdateTestResult(TestResult.PASS);

                                    // The mapping start is 80 ms before the XCE start and the
                                    // second time is 3 ms earlier still, so an XCE at 2.500 s
                                    // gives 2.420 s and 2.417 s.
                                    double st_time_XCE_const = msgXCE.dStartTime - 80 * 0.001;
                                    double Le_mesrdmnt = 3 * 0.001;
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testStablePowerDelivery, msgXCE.GlobalPktIndex, st_time_XCE_const, st_time_XCE_const - Le_mesrdmnt, $"Power level stable operating point found at {StaticHelpers.FormatTime(msgXCE.dStartTime, Units.MILLI)}");
                                }
                                else
                                {
                                    testStablePowerDelivery.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    testStablePowerDelivery.UpdateTestDesc("XCE packet not found at power transfer stabilizing");
                                }
                                testobj.AddTest(testStablePowerDelivery);

                                // The inverted-checksum assertion must come after the stable XCE,
                                // so it is looked up by iMsgInd relative to msgXCE.
                                var checkSum_Invert = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > msgXCE.iMsgInd && x.msgType == MsgType.id_assertion_ctChksumInverted);


                                if (checkSum_Invert != null)
                                {
                                    // Collects every XCE packet after the inverted-checksum
                                    // assertion, and at least two are needed: the first is checked
                                    // for its checksum and the second is where the tTimeout search
                                    // begins.
                                    List<QIMsg> Re_attempt_impair_Xce = QIPktData.qIMsgs.FindAll(x => 

                                    (x.iMsgInd > checkSum_Invert.iMsgInd && x.msgType == AppFrameWork.MsgType.id_msg_XCE));

                                    if (Re_attempt_impair_Xce.Count > 1)
                                    {
                                        // FindAll with a predicate that always returns true copies
                                        // the packet bytes into a new list.
                                        List<byte> msgXCE_impaird_Checksum = Re_attempt_impair_Xce[0].PktByteList.FindAll(x => true);

                                        // Only a first repeated XCE of exactly three bytes is
                                        // checked, and any other length ends with an inconclusive
                                        // attempts result.
                                        if (msgXCE_impaird_Checksum.Count == 3)
                                        {

                                            // Passes when the third byte differs from the XOR of
                                            // the first two bytes, which means the checksum is
                                            // still wrong. For example, bytes 0x12 and 0x34 XOR to
                                            // 0x26, so a third byte of 0x26 is a valid checksum
                                            // and the result is inconclusive.
                                            if ((msgXCE_impaird_Checksum[0] ^ msgXCE_impaird_Checksum[1]) != msgXCE_impaird_Checksum[2])
                                                testPTxAttempts.UpdateTestResult(TestResult.PASS);
                                            else
                                            {
                                                testPTxAttempts.UpdateTestDesc("Invalid Checksum XCE packet was not found, verify & rerun");
                                                testPTxAttempts.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            }

                                            // The attempts result is mapped to the first XCE after
                                            // the assertion, with an empty description.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testPTxAttempts, Re_attempt_impair_Xce.First(), "");
                                            testobj.AddTest(testPTxAttempts);

                                            // Searches for an id_msg_0fe2 packet after the second
                                            // repeated XCE, and if none is found the tTimeout
                                            // result is inconclusive with a description saying
                                            // power was not removed.
                                            var xce_2 = QIPktData.qIMsgs.Find(x => x.iMsgInd > Re_attempt_impair_Xce[1].iMsgInd && x.msgType == MsgType.id_msg_0fe2);

                                            if (xce_2 != null)
                                            { 
                                                // Takes the last request packet in the power
                                                // transfer phase before the checksum assertion as
                                                // the start reference for tTimeout, and the packet
                                                // found above serves as the end.
                                                var pwrSgnlRmveMsg = phase_PT_360.qIMsgs.FindLast(x => x.iMsgInd < checkSum_Invert.iMsgInd && x.msgCategory == MsgCategory.packet_Request);
                                                if (pwrSgnlRmveMsg != null)
                                                {
                                                    // Writes the reference packet's type and start time
                                                    // to the debug log at error level.
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Message before corrupting XCE: {pwrSgnlRmveMsg.msgType},packet start time{pwrSgnlRmveMsg.dStartTime}");
                                                    // The helper receives the sub-result, the start and
                                                    // end packets and the case's measurement object, and
                                                    // it sets the outcome itself.
                                                    ObjComm.obj_MPPhelper.verify_tTimeout_ParyBits_testcase(testPTxTTimeout, pwrSgnlRmveMsg, xce_2, false, testCase.m_MeasurementObj);
                                                }
                                                else
                                                {
                                                    testPTxTTimeout.UpdateTestDesc("XCE data packet just before the checksum inverted XCE is missing, verify setup and rerun");
                                                    testPTxTTimeout.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                }
                                            }
                                            else
                                            {
                                                testPTxTTimeout.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                testPTxTTimeout.UpdateTestDesc("Power signal not removed");
                                            }

                                            testobj.AddTest(testPTxTTimeout);
                                        }
                                        else
                                        {
                                            // Reached when the first repeated XCE does not have
                                            // exactly three bytes.
                                            testPTxAttempts.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            testPTxAttempts.UpdateTestDesc("impair subsequent XCE was not found, verify & rerun");
                                            testobj.AddTest(testPTxAttempts);
                                        }
                                    }
                                    else
                                    {
                                        // Reached when fewer than two XCE packets follow the
                                        // inverted-checksum assertion.
                                        testPTxAttempts.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        testPTxAttempts.UpdateTestDesc("impair subsequent XCE was not found, verify & rerun");
                                        testobj.AddTest(testPTxAttempts);
                                    }
                                }
                                else
                                {
                                    // Reached when no inverted-checksum assertion follows the
                                    // stable XCE.
                                    testPTxAttempts.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    testPTxAttempts.UpdateTestDesc("impair subsequent XCE was not found, verify & rerun");
                                    testobj.AddTest(testPTxAttempts);
                                }
                            }
                            else
                            {
                                // A missing xcevIdeal assertion counts as a failure of stable
                                // delivery, unlike the inconclusive outcomes of the other missing
                                // links.
                                testStablePowerDelivery.UpdateTestResult(TestResult.FAIL);
                                testStablePowerDelivery.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                testobj.AddTest(testStablePowerDelivery);
                            }
                        }
                        else
                        {
                            testPower.UpdateTestResult(TestResult.INCONCLUSIVE);
                            testPower.UpdateTestDesc("Load current 1071mA was not applied, Verify setup and rerun");
                            testobj.AddTest(testPower);
                        }
                    }
                    else
                    {
                        testPower.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testPower.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun");
                        testobj.AddTest(testPower);
                    }
                }
                else
                {
                    test.UpdateTestResult(TestResult.INCONCLUSIVE);
                    test.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun");
                    testobj.AddTest(test);
                }

            }
            catch (Exception ex)
            {
                // An exception skips the remaining sub-tests, while sub-results already added stay
                // in place and the error is logged with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return bRetVal;

        }

    }
}
