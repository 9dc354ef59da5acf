/*
 * Runs one power transfer phase test in which the tester loops a packet built with header 0x78 and
 * a random payload, then grades the capture. ExecuteTestcase starts the service, sets up the
 * looped packet, starts the test and waits for messages, passing the status elements from
 * AddStatusMsgs to waitforvalidMsgs. It then stores one QIvalidationhelper in qIvalidationhelpers,
 * which ValidateTest hands to ValidateSubTest. ValidateSubTest finds the power transfer phase and
 * grades the Control Error packet, the count and header of the 0x78 packets, and the timing of a
 * proprietary packet relative to the Control Error packet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_OPT_010 : TCExecutionAbstract
    {
        #region Override Methods
        /// <summary>
        /// Returns the initial false on every path. The results travel through qIvalidationhelpers
        /// and testCase.TestResultObject instead.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blRetVal = false;
            // The service is started before the selection check and stopped after it, so both
            // paths stop it.
            ObjComm.Start_Service(testCase.TestId);

            // If the case is not selected, no helper is stored, and ValidateTest reports FAIL with
            // "Could not capture complete messages".
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lstQiPkt = new List<QiPacket>();
                // The header value 0x78 must match the argument to UpdatePayload and the
                // Proprietary_Header value ValidateSubTest expects.
                QiPacket Prop78 = new QiPacket(5, 0x00, 0x78, 0x00, false, false);
                Prop78.payload = new List<byte>();
                Prop78.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x78));
                Prop78.PreambleCount = 0;
                Prop78.enableRandomPayload = true;
                lstQiPkt.Add(Prop78);
                // Clearing the previous case and setting up the loop both happen before
                // StartTestCase_V_1_3, so the loop is ready when the test begins.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, 0, lstQiPkt);

                ObjComm.StartTestCase_V_1_3(6, CoilType.WPT_REP_30MM, SectionID.section_G3, false);
                ObjComm.Pol_UserInteractions(TestAction.START);
                ObjComm.Pol_UserInteractions(TestAction.TESTING);
                // Capture Packets
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only index 0 of qIvalidationhelpers is read by ValidateTest, so the first helper
                // added is the one graded.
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
                // ValidateSubTest attaches its sub-results to TestResultObject. The object's
                // current TestResult is then re-applied through UpdateTestResult.
                blRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when no helper was stored by ExecuteTestcase.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blRetVal;
        }

        /// <summary>
        /// Creates sub-results 1 to 3 for the packet, Control Error and timing checks. It attaches
        /// those the reached branch fills and returns Is_success, which stays false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Is_success = false;
            QITestResult Prop78 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary/7 Packet", 1);
            QITestResult Err = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error Packet", 2);
            QITestResult Time = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of Proprietary packet ", 3);
            try
            {
                // Null means no power transfer phase containing PROPRIETARY_78 was found. In that
                // case only Err is attached, with FAIL.
                var phaseRes = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.PROPRIETARY_78);
                if (phaseRes != null)
                {
                    var errorControl = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseRes, MsgType.Control_Error);
                    if (errorControl != null)
                    {
                        // The same start time is given for both timing arguments, so Err is tied
                        // to a single instant.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Err, errorControl.GlobalPktIndex, errorControl.dStartTime, errorControl.dStartTime);
                        Err.UpdateTestResult(TestResult.PASS);
                        var craftfSpall78 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(phaseRes.qIMsgs, MsgType.PROPRIETARY_78);
                        // Five or more 0x78 packets give PASS with the first packet's index and
                        // time. Four or fewer, including none, give PartiallyPass with no mapping.
                        if (craftfSpall78.Count >= 5)
                        {
                            Prop78.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Prop78, craftfSpall78.First().GlobalPktIndex, craftfSpall78.First().dStartTime, craftfSpall78.First().dStartTime);
                        }
                        else
                            Prop78.UpdateTestResult(TestResult.PartiallyPass);


                        Prop78.UpdateTestDesc("Tester sent " + craftfSpall78.Count.ToString() + " PROP packets");
                        // A separate lookup from the counted list. A null result here sends the
                        // timing check to FAIL.
                        var propPktstruct = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseRes, MsgType.PROPRIETARY_78);
                        if (propPktstruct != null)
                        {
                            // An exclusive window of +2.0 to +8.0 after the Control Error start.
                            // For example, with Control Error at 50.0, a packet at 55.0 passes,
                            // while 52.0 or 58.0 fails.
                            if (propPktstruct.dStartTime < (errorControl.dStartTime + 8.0) && propPktstruct.dStartTime > (errorControl.dStartTime + 2.0))
                                Time.UpdateTestResult(TestResult.PASS);
                            else
                                Time.UpdateTestResult(TestResult.FAIL);
                            Time.UpdateTestDesc("Tester sent Proprietary/7 packet at " + StaticHelpers.FormatTime(propPktstruct.dStartTime, Units.MILLI) + " Limits[ " + StaticHelpers.FormatTime(errorControl.dStartTime + 2.0, Units.MILLI) + "~" + StaticHelpers.FormatTime(errorControl.dStartTime + 8.0, Units.MILLI) + " ]");

                            // Every PROPRIETARY_78 packet in the phase, together with 5000 and
                            // 3000, goes to ValidateConsecutivePacketTiming, which updates the
                            // Time result.
                            var lessthan50ms = phaseRes.qIMsgs.FindAll(x => x.msgType == MsgType.PROPRIETARY_78);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(Time, lessthan50ms, 5000, 3000);


                            //test for packet spec
                            var payLoadTypeMsg = ObjComm.objhelper.GetQIdecodedElement(propPktstruct.iMsgElements, MsgDecodedEnum.Proprietary_Header);
                            // This second update of Prop78 comes after the count-based one, so the
                            // header outcome is applied last.
                            if (payLoadTypeMsg.ParamValue == 0x78)
                            {
                                Prop78.UpdateTestResult(TestResult.PASS);
                                Prop78.UpdateTestDesc("Tester sent " + propPktstruct.msgType.ToString() + " at " + StaticHelpers.FormatTime(propPktstruct.dStartTime, Units.MILLI));
                            }
                            else
                            {
                                Prop78.UpdateTestResult(TestResult.FAIL);
                                Prop78.UpdateTestDesc("Tester unable to send Prop 0x78 data packet");
                            }
                        }
                        else
                        {
                            // Prop78 keeps the result from the count check.
                            Time.UpdateTestResult(TestResult.FAIL);
                            Time.UpdateTestDesc("Tester failed to send Proprietary Packet .");
                        }
                        // Sub-results are attached in the order Prop78, Err, Time.
                        qITest.AddTest(Prop78, true);
                        qITest.AddTest(Err, true);
                        qITest.AddTest(Time, true);
                    }
                    else//negative case
                    {
                        // No Control Error packet means the proprietary checks never run and only
                        // Err is attached.
                        Err.UpdateTestResult(TestResult.FAIL);
                        Err.UpdateTestDesc("Tester failed to send Control error Packet .");
                        qITest.AddTest(Err, true);
                    }
                }
                else
                {
                    Err.UpdateTestDesc("BSUT could not enter into Power transfer phase with 5 Prop 0x78 packets.");
                    Err.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(Err, true);
                }
            }
            catch (Exception E)
            {
                // An exception before the AddTest calls leaves qITest without these sub-results.
                // The log text names ValidateTest() as the source.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateTest()" + E);
            }
            return Is_success;
        }
        /// <summary>
        /// Two expected-message elements, Control_Error as 1 and PROPRIETARY_78 as 2, each with
        /// texts for the received and not-received states. They are passed to waitforvalidMsgs
        /// during capture.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatus = new List<StatusMessageElement>();
            StatusMessageElement pkt = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Message_Valid);
            pkt.strReceivedExpData = "Tester establishes Communication with BSUT.";
            pkt.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatus.Add(pkt);

            StatusMessageElement pkt78 = new StatusMessageElement(MsgType.PROPRIETARY_78, false, 2, MsgDecodedEnum.Message_Valid);
            pkt78.strReceivedExpData = "Tester sent Proprietary/7 data packet.";
            pkt78.strNotreceivedExpData = "Tester yet to send Proprietary/7 data packet, please adjust the coil!";
            lstStatus.Add(pkt78);

            return new StatusMessage(lstStatus, 2);
        }
        #endregion
    }
}
