/*
 * Runs one power transfer phase test in which the tester loops a packet built with header 0x68 and
 * a random payload, then grades what was captured. ExecuteTestcase starts the service, sets up the
 * looped packet, starts the test, waits for messages and stores one QIvalidationhelper in the
 * inherited qIvalidationhelpers list. ValidateTest reads that helper and hands it to
 * ValidateSubTest. ValidateSubTest finds the power transfer phase and grades three sub-results:
 * the Control Error packet, the proprietary packets (their count and header value), and the timing
 * of a proprietary packet measured against the Control Error packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_OPT_009 : TCExecutionAbstract
    {
        #region Override Methods
        /// <summary>
        /// On every path this returns the initial false. The captured data reaches ValidateTest
        /// through qIvalidationhelpers, not through the return value.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blRetVal = false;
            // Start_Service and Stop_Service run on both the selected and the unselected path, so
            // the service is stopped even when nothing is captured.
            ObjComm.Start_Service(testCase.TestId);

            // When the case is not selected, no helper is added, and ValidateTest then takes its
            // FAIL branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lstQiPkt = new List<QiPacket>();
                // 0x68 also appears in the UpdatePayload call and in the Proprietary_Header check
                // in ValidateSubTest. Changing one of them without the others makes the header
                // check fail.
                QiPacket Prop68 = new QiPacket(5, 0x00, 0x68, 0x00, false, false);
                Prop68.payload = new List<byte>();
                Prop68.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x68));
                Prop68.PreambleCount = 0;
                Prop68.enableRandomPayload = true;
                lstQiPkt.Add(Prop68);
                // The previous case is cleared and the packet loop is set up before
                // StartTestCase_V_1_3 is called, so the loop configuration is already in place
                // when the test starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, 0, lstQiPkt);

                ObjComm.StartTestCase_V_1_3(6, CoilType.WPT_REP_30MM, SectionID.section_G3, false);
                ObjComm.Pol_UserInteractions(TestAction.START);
                ObjComm.Pol_UserInteractions(TestAction.TESTING);
                // Capture Packets
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);

                // Wraps the messages from Getupdatedmsgs with index 0. ValidateTest reads only
                // element [0], so any later helpers added to the list are never validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return blRetVal;
        }

        public override bool ValidateTest()
        {
            // Stays false unless ValidateSubTest returns true.
            bool blRetVal = false;
            // process captured packets from ObjComm 
            if (qIvalidationhelpers.Count > 0)
            {
                // The sub-results are added to TestResultObject inside ValidateSubTest. Its own
                // TestResult is then passed back to UpdateTestResult.
                blRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // This branch is reached when ExecuteTestcase did not run or the case was not
                // selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blRetVal;
        }

        /// <summary>
        /// Builds three sub-results numbered 1, 2 and 3 and attaches whichever the reached branch
        /// fills. Is_success is returned unchanged as false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Is_success = false;
            QITestResult Prop68 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/6 Packet", 1);
            QITestResult Err = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error Packet", 2);
            QITestResult Time = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of Proprietary packet ", 3);
            try
            {
                // A null phase means no power transfer phase was found with PROPRIETARY_68 as its
                // expected message. In that case only Err is attached, marked FAIL.
                var phaseRes = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.PROPRIETARY_68);
                if (phaseRes != null)
                {
                    var errorControl = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseRes, MsgType.Control_Error);
                    if (errorControl != null)
                    {
                        // The Control Error start time is passed for both timing arguments, so the
                        // mapped span has zero length.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Err, errorControl.GlobalPktIndex, errorControl.dStartTime, errorControl.dStartTime);
                        Err.UpdateTestResult(TestResult.PASS);
                        var craftfSpall68 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(phaseRes.qIMsgs, MsgType.PROPRIETARY_68);
                        // Five or more 0x68 packets in the phase give PASS, mapped to the first
                        // one. Fewer packets, including zero, give PartiallyPass with no index
                        // mapping.
                        if (craftfSpall68.Count >= 5)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Prop68, craftfSpall68.First().GlobalPktIndex, craftfSpall68.First().dStartTime, craftfSpall68.First().dStartTime);
                            Prop68.UpdateTestResult(TestResult.PASS);
                        }
                        else
                            Prop68.UpdateTestResult(TestResult.PartiallyPass);

                        Prop68.UpdateTestDesc("Tester sent " + craftfSpall68.Count.ToString() + " PROP packets");
                        // A second lookup, separate from the counted list above. It can be null
                        // even after the count check.
                        var propPktstruct = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseRes, MsgType.PROPRIETARY_68);
                        if (propPktstruct != null)
                        {
                            // Both bounds are exclusive. For example, with the Control Error
                            // packet at 100.0 the proprietary packet must start strictly between
                            // 102.0 and 108.0, so 102.0 or 108.0 fails.
                            if (propPktstruct.dStartTime < (errorControl.dStartTime + 8.0) && propPktstruct.dStartTime > (errorControl.dStartTime + 2.0))
                                Time.UpdateTestResult(TestResult.PASS);
                            else
                                Time.UpdateTestResult(TestResult.FAIL);
                            Time.UpdateTestDesc("Tester sent Proprietary/6 packet at " + StaticHelpers.FormatTime(propPktstruct.dStartTime, Units.MILLI) + " Limits[ " + StaticHelpers.FormatTime(errorControl.dStartTime + 2.0, Units.MILLI) + "~" + StaticHelpers.FormatTime(errorControl.dStartTime + 8.0, Units.MILLI) + " ]");

                            // All PROPRIETARY_68 packets in the phase, with 5000 and 3000, are
                            // handed to ValidateConsecutivePacketTiming, which receives the same
                            // Time result to update.
                            var lessthan50ms = phaseRes.qIMsgs.FindAll(x => x.msgType == MsgType.PROPRIETARY_68);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(Time, lessthan50ms, 5000, 3000);


                            //test for packet spec
                            var payLoadTypeMsg = ObjComm.objhelper.GetQIdecodedElement(propPktstruct.iMsgElements, MsgDecodedEnum.Proprietary_Header);
                            // Prop68 is updated again here after the count check, so the header
                            // comparison is the last result applied to it.
                            if (payLoadTypeMsg.ParamValue == 0x68)
                            {
                                Prop68.UpdateTestResult(TestResult.PASS);
                                Prop68.UpdateTestDesc("Tester sent " + propPktstruct.msgType.ToString() + " at " + StaticHelpers.FormatTime(propPktstruct.dStartTime, Units.MILLI));
                            }
                            else
                            {
                                Prop68.UpdateTestResult(TestResult.FAIL);
                                Prop68.UpdateTestDesc("Tester unable to send Prop 0x68 data packet");
                            }
                        }
                        else
                        {
                            // Prop68 keeps whatever the count check set.
                            Time.UpdateTestResult(TestResult.FAIL);
                            Time.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }
                        // Attach order Prop68, Err, Time matches the sub-result numbers 1 and 2
                        // only in part, since Prop68 was created as 1 and Err as 2.
                        qITest.AddTest(Prop68, true);
                        qITest.AddTest(Err, true);
                        qITest.AddTest(Time, true);
                    }
                    else//negative case
                    {
                        // Without a Control Error packet, the proprietary checks are skipped and
                        // only Err is attached.
                        Err.UpdateTestResult(TestResult.FAIL);
                        Err.UpdateTestDesc("Tester failed to send Control error Packet .");
                        qITest.AddTest(Err, true);
                    }
                }
                else
                {
                    Err.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0x68 packets.");
                    Err.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(Err, true);
                }
            }
            catch (Exception E)
            {
                // The AddTest calls sit at the end of each branch, so an exception thrown before
                // them leaves qITest without any sub-result. The log entry labels the source as
                // ValidateTest().
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateTest()" + E);
            }
            return Is_success;
        }
        /// <summary>
        /// Builds two expected-message elements, Control_Error in slot 1 and PROPRIETARY_68 in slot
        /// 2, each with a message for the received case and one for the not-received case.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatus = new List<StatusMessageElement>();
            StatusMessageElement pkt = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Message_Valid);
            pkt.strReceivedExpData = "Tester establishes Communication with BSUT.";
            pkt.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatus.Add(pkt);

            StatusMessageElement pkt68 = new StatusMessageElement(MsgType.PROPRIETARY_68, false, 2, MsgDecodedEnum.Message_Valid);
            pkt68.strReceivedExpData = "Tester sent Proprietary/6 data packet.";
            pkt68.strNotreceivedExpData = "Tester yet to send Proprietary/6 data packet, please adjust the coil!";
            lstStatus.Add(pkt68);

            return new StatusMessage(lstStatus, 2);
        }
        #endregion
    }
}
