/*
 * Runs an MPP power-transfer capture, then checks that after a checksum-invert marker the
 * transmitter receives an XCE packet whose checksum does not match. It then passes the span up to
 * the next power message to the helper's timeout check. ExecuteTestcase drives the tester and
 * stores the captured messages in qIvalidationhelpers, and ValidateTest hands the first stored
 * capture to ValidateSubTest. ValidateSubTest walks the messages by index, and each search starts
 * after the message found by the step before it. A missing step ends the chain with a Warning or
 * FAIL, and no later sub-results are added, so ExecuteTestcase must run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

using TelroTraTPR;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    #region MPP_PTX_PHY_ASK_ENCODING_CHECKSUM
    public class MPP_PTX_PHY_ASK_ENCODING_CHECKSUM : TCExecutionAbstract
    {
        // '' MPP_PTX_PHY_ASK_ENCODING_CHECKSUM
        //'' Purpose: Power Transfer Phase-ASK modulation corrupted checksum test

        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck() { return true; }

        /// <summary>
        /// Starts the service and runs the capture only when the test case is selected. It stops
        /// the service in either case and returns false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ret = false;

            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType;
                coilType = CoilType.P100M;
                // The P100M coil chosen here is also the coil used for phone removal and the coil
                // stored with the capture; load maximizing below uses A11 instead.
                ObjComm.startTestCase_MPP(5, coilType, MPP_TestCase_Phase.PTpwr,true,true,null,1,0,false);
                ObjComm.Pol_UserInteractions(TestAction.MaximizeLoad, CoilType.A11, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemovePhone, coilType);
                // Waits for messages using the tester's update counter. The messages collected
                // afterwards are the set that ValidateSubTest searches.
                ObjComm.waitforvalidMsgs(10,
                    180,
                    ObjComm.iFWmsupdateCount,
                    new StatusMessage());
                // Each run appends one helper, but ValidateTest only reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    default(ComplianceSubtestEnum),
                    coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        /// <summary>
        /// Does nothing when no capture was stored. Otherwise it validates the first capture and
        /// reapplies the overall result already held by the result object; it returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                this.ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            //>> 1. Applying Generic Global declaration 
            bool isAddResult = false;
            // An exception from any lookup is logged by the catch block. Sub-results added before
            // it stay in testobj, and later ones are never added.
            try
            {
                //>> 2. Declaring Local Variables
                QITestResult Testcase1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Establish communication with PTx", 1);
                QITestResult Testcase2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power level 15W", 2);
                QITestResult Testcase4 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify stable power delivery", 4);
                QITestResult Testcase5 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTX Attempts PT phase", 5);
                QITestResult Testcase6 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTX Ttimeout  ", 6);

                //>> 3. Getting the Test Specific packets.
                QIPhaseControl pteal = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                //>> 4. Verifying: Power Transfer Phase  
                if (pteal != null)  
                {
                    //>> 4.1.Find Expected Usecase << Load current 1071mA
                    AssersionMsg Irect = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 15000);
                    // Irect is the load message the helper returns for 15000 in the firmware
                    // assertion list. If it is null, only a Testcase2 Warning is added.
                    if (Irect != null)
                    {
                        // The first CentroidLoadState after Irect marks the load change. Its index
                        // is the lower bound for the charge-status search.
                        AssersionMsg loadRamp_1071 = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > Irect.iMsgInd && x.msgType == MsgType.CentroidLoadState_msg);
                        if (loadRamp_1071 != null)
                        {
                            Testcase2.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Testcase2, loadRamp_1071, $"Load current changed 1071mA at {StaticHelpers.FormatTime(loadRamp_1071.dStartTime)}");
                            testobj.AddTest(Testcase2);
                            // Takes the first Chrg_status message after the load change. The XCE
                            // lookup below is made relative to this message.
                            AssersionMsg ExpectedAssersionMsg = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRamp_1071.iMsgInd && x.msgType == MsgType.Chrg_status_msg);
                            //>> 4.2.Verifying stable power delivery
                            if (ExpectedAssersionMsg != null)
                            {
                                // The helper picks the XCE packet from the power-transfer phase
                                // packets relative to the charge-status message.
                                QIMsg msgXCE = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(pteal.qIMsgs, ExpectedAssersionMsg);
                                if (msgXCE != null)
                                {
                                    Testcase4.UpdateTestResult(TestResult.PASS);
                                    // Example: an XCE starting at 12.500 s gives 12.420, and with
                                    // the 0.003 window 12.417 is the second time passed to the
                                    // mapping.
                                    double mapStartTime = msgXCE.dStartTime - 0.08;
                                    double mapWindow = 0.003;
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Testcase4, msgXCE.GlobalPktIndex, mapStartTime, mapStartTime - mapWindow, $"Power level stable operating point found at {StaticHelpers.FormatTime(msgXCE.dStartTime)}");
                                }
                                else
                                {
                                    Testcase4.UpdateTestResult(TestResult.Warning);
                                    Testcase4.UpdateTestDesc("XCE packet not found at power transfer stabilizing");
                                }
                                // Testcase4 is added whether or not the XCE was found. The marker
                                // search below then starts after msgXCE's index.
                                testobj.AddTest(Testcase4);
                                //>> 4.3.Verify: XCE checksum error testcase 
                                AssersionMsg checkSum_Invert = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > msgXCE.iMsgInd && x.msgType == MsgType.MPP_Checksum_Invert);
                                if (checkSum_Invert != null)
                                {
                                    // Collects all Extended_Control_Error packets after the
                                    // checksum-invert marker, in capture order.
                                    List<QIMsg> Re_attempt_impair_Xce = QIPktData.qIMsgs.FindAll(x => x.iMsgInd > checkSum_Invert.iMsgInd && x.msgType == MsgType.Extended_Control_Error);
                                   
                                    // Two packets are needed: the first is checked for a bad
                                    // checksum, and the second bounds the search for the power
                                    // message.
                                    if (Re_attempt_impair_Xce.Count > 1)
                                    {
                                     
                                        // FindAll with an always-true predicate copies the byte
                                        // list. The check needs exactly three bytes.
                                        var DataList = Re_attempt_impair_Xce[0].PktByteList.FindAll(x => true);
                                        if (DataList.Count == 3)
                                        {
                                            // PASS means the third byte differs from the XOR of
                                            // the first two. Example: 0x12 and 0x34 XOR to 0x26,
                                            // so a third byte of 0x26 gives a Warning, while 0xD9
                                            // passes.
                                            if ((DataList[0] ^ DataList[1]) != DataList[2])
                                                Testcase5.UpdateTestResult(TestResult.PASS);
                                            else 
                                            {
                                                Testcase5.UpdateTestDesc("Invalid Checksum XCE packet was not found, verify & rerun");
                                                Testcase5.UpdateTestResult(TestResult.Warning);
                                            }
                                            // The mapping always points at the first XCE after the
                                            // marker, whatever result Testcase5 got.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Testcase5, Re_attempt_impair_Xce.First());
                                            testobj.AddTest(Testcase5);

                                            // Finds the first App_base_pwr_msg after the second
                                            // XCE, which is the end point handed to the timing
                                            // check.
                                            var Force_PT_End_Xce = QIPktData.qIMsgs.Find(x => x.iMsgInd > Re_attempt_impair_Xce[1].iMsgInd  && x.msgType== MsgType.App_base_pwr_msg);

                                            if (Force_PT_End_Xce != null)
                                            {
                                                // The last Data-category packet in the
                                                // power-transfer phase before the marker is the
                                                // start reference for the timing check.
                                                var checksum_invert = pteal.qIMsgs.FindLast(x => x.iMsgInd < checkSum_Invert.iMsgInd  && x.msgCategory == MsgCategory.Data);
                                                if(checksum_invert !=null)
                                                {
                                                    // Logged at Error level only to record which packet
                                                    // precedes the corruption.
                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                                                        $"Message before corrupting XCE: {checksum_invert.msgType},packet start time{checksum_invert.dStartTime}");

                                                 // Passes Testcase6, the start packet, the power
                                                 // message, false and the test case's measurement
                                                 // list; how Testcase6's result is set is left to the
                                                 // helper.
                                                 ObjComm.obj_MPPhelper.verify_tTimeout_ParyBits_testcase(Testcase6, checksum_invert, Force_PT_End_Xce, false, testCase.m_MeasurementObj);
                                                }
                                                else
                                                {
                                                    Testcase6.UpdateTestDesc("XCE data packet just before the checksum inverted XCE is missing, verify setup and rerun");
                                                    Testcase6.UpdateTestResult(TestResult.Warning);
                                                }
                                            }
                                            else
                                            {
                                                Testcase6.UpdateTestResult(TestResult.Warning);
                                                Testcase6.UpdateTestDesc($"Power signal not removed");
                                            }
                                            // Testcase6 is added on all three branches above.
                                            testobj.AddTest(Testcase6);
                                        }
                                       
                                        else
                                        {
                                            // Reached when the first XCE after the marker does not
                                            // have exactly three bytes.
                                            Testcase5.UpdateTestResult(TestResult.Warning);
                                            Testcase5.UpdateTestDesc($"impair subsequent XCE was not found, verify & rerun");
                                            testobj.AddTest(Testcase5);
                                        }

                                    }
                                    else
                                    {
                                        // Reached when fewer than two XCE packets follow the
                                        // marker.
                                        Testcase5.UpdateTestResult(TestResult.Warning);
                                        Testcase5.UpdateTestDesc($"impair subsequent XCE was not found, verify & rerun");
                                        testobj.AddTest(Testcase5);
                                    }
                                }
                                else
                                {
                                    // Reached when no MPP_Checksum_Invert marker follows the
                                    // stable-point XCE.
                                    Testcase5.UpdateTestResult(TestResult.Warning);
                                    Testcase5.UpdateTestDesc($"impair subsequent XCE was not found, verify & rerun");
                                    testobj.AddTest(Testcase5);
                                }
                            }

                            else
                            {
                                // A missing charge-status message is a FAIL, not a Warning.
                                Testcase4.UpdateTestResult(TestResult.FAIL);
                                Testcase4.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                testobj.AddTest(Testcase4);
                            }
                         }
                        else
                        {
                            // A missing CentroidLoadState is reported on Testcase4, and Testcase2
                            // is not added in this case.
                            Testcase4.UpdateTestResult(TestResult.Warning);
                            Testcase4.UpdateTestDesc("Load current 1071mA was not applied, Verify setup and rerun");
                            testobj.AddTest(Testcase4);
                        }
                    }
                    else
                    {
                        // Reached when the helper found no load message for 15000.
                        Testcase2.UpdateTestResult(TestResult.Warning);
                        Testcase2.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun");
                        testobj.AddTest(Testcase2);
                    }
                }
                else
                {
                    // Without a power-transfer phase, only Testcase1 is added.
                    Testcase1.UpdateTestResult(TestResult.Warning);
                    Testcase1.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun");
                    testobj.AddTest(Testcase1);
                }
            }
            catch (Exception ex)
            {
                // The log entry carries the test id, so failures from different test cases can be
                // told apart.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }
            // Returns false; the outcome is carried by the sub-results added to testobj.
            return isAddResult;
        }
    }
    #endregion MPP_PTX_PHY_ASK_ENCODING_CHECKSUM
}
