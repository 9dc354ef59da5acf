/*
 * Runs one power transfer phase test in which the tester loops a packet built with header 0x84 and
 * a random payload, then grades the capture. ExecuteTestcase starts the service, sets up the loop,
 * starts the test, waits for messages using the status elements from AddStatusMsgs, and stores one
 * QIvalidationhelper. ValidateTest passes the first stored helper to ValidateSubTest.
 * ValidateSubTest locates the power transfer phase and grades the Control Error packet, the number
 * and header of the 0x84 packets, and a proprietary packet's timing relative to the Control Error
 * packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_OPT_011 : TCExecutionAbstract
    {
        #region Override Methods
        /// <summary>
        /// The returned value is the initial false on every path. ValidateTest gets its data from
        /// qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blRetVal = false;
            // Stop_Service at the end runs whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId);

            // Unselected cases store no helper, which leads ValidateTest into its FAIL branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lstQiPkt = new List<QiPacket>();
                // 0x84 is repeated in the UpdatePayload argument and in the header value checked
                // by ValidateSubTest. All three must stay equal for the header check to pass.
                QiPacket Prop84 = new QiPacket(5, 0x00, 0x84, 0x00, false, false);
                Prop84.payload = new List<byte>();
                Prop84.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x84));
                Prop84.PreambleCount = 0;
                Prop84.enableRandomPayload = true;
                lstQiPkt.Add(Prop84);
                // The previous case is cleared and the loop is set up ahead of
                // StartTestCase_V_1_3, so the looped packet is configured before the test starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, 0, lstQiPkt);

                ObjComm.StartTestCase_V_1_3(6, CoilType.WPT_REP_30MM, SectionID.section_G3, false);
                ObjComm.Pol_UserInteractions(TestAction.START);
                ObjComm.Pol_UserInteractions(TestAction.TESTING);
                // Capture Packets
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // ValidateTest reads only element [0], so this first helper is the one graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return blRetVal;
        }

        public override bool ValidateTest()
        {
            bool blRetVal = false;
            // process captured packets from ObjComm 
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its sub-results to TestResultObject, and the object's
                // TestResult is then passed back into UpdateTestResult.
                blRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Taken when no helper was stored.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blRetVal;
        }

        /// <summary>
        /// Fills the Prop84 (1), Err (2) and Time (3) sub-results and attaches those the reached
        /// branch sets. The returned Is_success stays false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Is_success = false;
            QITestResult Prop84 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/8 Packet", 1);
            QITestResult Err = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error Packet", 2);
            QITestResult Time = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of Proprietary packet ", 3);
            try
            {
                // A null phase means none was found with PROPRIETARY_84 expected. Only Err is then
                // attached, as FAIL.
                var phaseRes = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.PROPRIETARY_84);
                if (phaseRes != null)
                {
                    var errorControl = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseRes, MsgType.Control_Error);
                    if (errorControl != null)
                    {
                        // Start and end timing are both the Control Error start time.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Err, errorControl.GlobalPktIndex, errorControl.dStartTime, errorControl.dStartTime);
                        Err.UpdateTestResult(TestResult.PASS);
                        var craftfSpall84 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(phaseRes.qIMsgs, MsgType.PROPRIETARY_84);
                        // At least five 0x84 packets give PASS with the first one's index and time
                        // mapped. Fewer, down to zero, give PartiallyPass without mapping.
                        if (craftfSpall84.Count >= 5)
                        {
                            Prop84.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Prop84, craftfSpall84.First().GlobalPktIndex, craftfSpall84.First().dStartTime, craftfSpall84.First().dStartTime);
                        }
                        else
                            Prop84.UpdateTestResult(TestResult.PartiallyPass);

                        Prop84.UpdateTestDesc("Tester sent " + craftfSpall84.Count.ToString() + " PROP packets");
                        // This is independent of the counted list and can return null, which fails
                        // the timing check.
                        var propPktstruct = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseRes, MsgType.PROPRIETARY_84);
                        if (propPktstruct != null)
                        {
                            // Both limits are exclusive. With Control Error at 10.0, a start of
                            // 11.0 or 18.0 fails and 14.0 passes.
                            if (propPktstruct.dStartTime < (errorControl.dStartTime + 8.0) && propPktstruct.dStartTime > (errorControl.dStartTime + 2.0))
                                Time.UpdateTestResult(TestResult.PASS);
                            else
                                Time.UpdateTestResult(TestResult.FAIL);
                            Time.UpdateTestDesc("Tester sent Proprietary/8 packet at " + StaticHelpers.FormatTime(propPktstruct.dStartTime, Units.MILLI) + " Limits[ " + StaticHelpers.FormatTime(errorControl.dStartTime + 2.0, Units.MILLI) + "~" + StaticHelpers.FormatTime(errorControl.dStartTime + 8.0, Units.MILLI) + " ]");

                            // All PROPRIETARY_84 packets in the phase go to
                            // ValidateConsecutivePacketTiming with 5000 and 3000, updating the
                            // Time result.
                            var lessthan50ms = phaseRes.qIMsgs.FindAll(x => x.msgType == MsgType.PROPRIETARY_84);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(Time, lessthan50ms, 5000, 3000);

                            //test for packet spec
                            var payLoadTypeMsg = ObjComm.objhelper.GetQIdecodedElement(propPktstruct.iMsgElements, MsgDecodedEnum.Proprietary_Header);
                            // This is the last update to Prop84 on this path, coming after the
                            // count check.
                            if (payLoadTypeMsg.ParamValue == 0x84)
                            {
                                Prop84.UpdateTestResult(TestResult.PASS);
                                Prop84.UpdateTestDesc("Tester sent " + propPktstruct.msgType.ToString() + " at " + StaticHelpers.FormatTime(propPktstruct.dStartTime, Units.MILLI));
                            }
                            else
                            {
                                Prop84.UpdateTestResult(TestResult.FAIL);
                                Prop84.UpdateTestDesc("Tester unable to send Prop 0x84 data packet");
                            }
                        }
                        else
                        {
                            // Prop84 retains the count-check result.
                            Time.UpdateTestResult(TestResult.FAIL);
                            Time.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }
                        // Attach order is Prop84, Err, Time.
                        qITest.AddTest(Prop84, true);
                        qITest.AddTest(Err, true);
                        qITest.AddTest(Time, true);
                    }
                    else//negative case
                    {
                        // When no Control Error packet is found, only Err is attached, and the
                        // proprietary checks do not run.
                        Err.UpdateTestResult(TestResult.FAIL);
                        Err.UpdateTestDesc("Tester failed to send Control error Packet .");
                        qITest.AddTest(Err, true);
                    }
                }
                else
                {
                    Err.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0x84 packets.");
                    Err.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(Err, true);
                }
            }
            catch (Exception E)
            {
                // An exception thrown before the AddTest calls leaves qITest with none of these
                // sub-results. The log text names ValidateTest() as the source.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateTest()" + E);
            }
            return Is_success;
        }
        /// <summary>
        /// Returns two expected-message elements, Control_Error as 1 and PROPRIETARY_84 as 2, each
        /// with received and not-received texts. ExecuteTestcase passes them to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatus = new List<StatusMessageElement>();
            StatusMessageElement pkt = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Message_Valid);
            pkt.strReceivedExpData = "Tester establishes Communication with BSUT.";
            pkt.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatus.Add(pkt);

            StatusMessageElement pkt84 = new StatusMessageElement(MsgType.PROPRIETARY_84, false, 2, MsgDecodedEnum.Message_Valid);
            pkt84.strReceivedExpData = "Tester sent Proprietary/8 data packet.";
            pkt84.strNotreceivedExpData = "Tester yet to send Proprietary/8 data packet, please adjust the coil!";
            lstStatus.Add(pkt84);

            return new StatusMessage(lstStatus, 2);
        }
        #endregion
    }
}
