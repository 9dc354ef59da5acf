/*
 * Runs one compliance test in which the tester sends a proprietary packet with type byte 226
 * (Prop/20), then checks how the BSUT ends the session. ExecuteTestcase sends the packet between
 * Start_Service and Stop_Service, waits for messages and stores one QIvalidationhelper.
 * ValidateTest hands the first helper to ValidateSubTest. ValidateSubTest matches a PING,
 * EXT_IDENT, Prop/20 sequence and records the packet, the identification bits and the termination
 * time as sub-results 1 to 3. When no sequence matches, it falls back to a shared termination
 * check.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// ILL_044 : Verify BSUT powers off AC adapter and terminates the rendezvous if Reserved values
    /// are used in the Prop/20 data-packet
    /// </summary>
    class TEST_PTX_CPX_CFG_S03_ILL_044 : TCExecutionAbstract
    {
        /// <summary>
        /// Overwritten with the type-226 payload on each run; not read elsewhere in this class.
        /// </summary>
        private List<byte> payload = new List<byte>();
        /// <summary>
        /// 1. Set the Propreierty Wireless settings to 226. 
        /// 2. Start the service.
        /// 3. Place the coil at specified spot.
        /// 4. Validate and store the packets in qIValidation helper.
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            // Not changed before the return; results are written to testCase.TestResultObject
            // instead.
            bool success = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            // An unselected test sends nothing and stores no helper, which later yields
            // SystemError in ValidateTest; Stop_Service still runs.
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload(226);
                // The packet body is the type byte 226 followed by the payload bytes built for
                // that same type.
                List<byte> PropType226 = new List<byte>() { 226 };
                PropType226.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(6, CoilType.PTx, SectionID.Section8,
                    false, true, PropType226, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.SetupCoilDistance, CoilType.PTx);
                ObjComm.Pol_UserInteractions(TestAction.MoveSetup, CoilType.PTx);
                // Captured messages are read with Getupdatedmsgs only after this wait;
                // AddStatusMsgs provides the Prop/20 texts used during it.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.PTx));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return success;
        }
        /// <summary>
        /// Executes the validation functionality. 
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool success = false;
            // An empty list means ExecuteTestcase stored no capture, reported as SystemError with
            // a hint to re-run.
            if (qIvalidationhelpers.Count > 0)
            {
                success = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current TestResult once ValidateSubTest has attached its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SystemError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return success;
        }
        /// <summary>
        /// Validate the expected result
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool success = false;
            try
            {
                // Each sub-result is added only when its check is reached, so fewer than three may
                // appear.
                var TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Prop/20 packet", 1);
                var TestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                var TestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);

                var IllegalPackets = new List<QIMsg>();
                // The expected order is PING, EXT_IDENT, then the Prop/20 packet.
                var expectedData = new List<MsgType>() { MsgType.QIDT_PING, MsgType.EXT_IDENT, MsgType.Proprietary_0xE2 };
                var QImsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, expectedData);

                QIMsg Ext = null;
                if (QImsgs.Count > 0)
                {
                    // The first sequence containing EXT_IDENT is used. With none, IllegalPackets
                    // remains empty, so the Find below returns null without touching the null Ext.
                    foreach (var low in QImsgs)
                    {
                        Ext = low.Find(x => x.msgType == MsgType.EXT_IDENT);
                        if (Ext != null)
                        {
                            IllegalPackets.AddRange(low);
                            break;
                        }

                    }

                    // The type-226 packet must start after EXT_IDENT; a type-226 message before it
                    // in the sequence is ignored.
                    QIMsg Illegal_pkt = IllegalPackets.Find(x => (int)x.msgType == 226 && x.dStartTime > Ext.dStartTime);
                    if (Illegal_pkt != null)
                    {

                        //Verifying the Prop/20 received packet.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        TestResult1.UpdateTestResult(TestResult.PASS);
                        TestResult1.UpdateTestDesc("Tester sent Prop/20 data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        qITest.AddTest(TestResult1);

                        //Validation the Ext bit field of the packet.
                        ObjComm.objhelper.VerifyIdentificationPacket(TestResult2, Ext, 1);
                        qITest.AddTest(TestResult2);

                        //Verifying the T_termination time taken for Prop/20 packet.
                        var AssertionPwrOff = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);
                        // A type-4105 framework assertion after the packet is preferred and
                        // measured from coil voltage. Otherwise a type-4066 Qi message after the
                        // packet is used.
                        if (AssertionPwrOff != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(TestResult3, AssertionPwrOff, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            var QIAbort = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (QIAbort != null)
                            {
                                ObjComm.objhelper.GetT_terminate(TestResult3, QIAbort, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither message followed the packet, so sub-result 3 fails
                                // without a measured time.
                                TestResult3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                TestResult3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(TestResult3);
                    }
                    else
                    {
                        // The sequence exists but lacks a type-226 packet after EXT_IDENT, so the
                        // setup, not the BSUT, is blamed.
                        TestResult1.UpdateTestResult(TestResult.SystemError);
                        TestResult1.UpdateTestDesc("Tester unable to send Prop/20 packet, Verify the setup and rerun");
                        qITest.AddTest(TestResult1);
                    }
                }
                else
                {
                    // No matching sequence; the shared check is given the expected length of
                    // Proprietary_0xE2 and fills sub-result 1 only.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(TestResult1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_0xE2));
                    qITest.AddTest(TestResult1);
                }
            }
            catch (Exception e)
            {
                // Sub-results added before the exception stay on qITest; the remaining checks are
                // skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IntegratedDebug, testCase.TestId + " --> ValidateTest()" + e.ToString());
            }
            return success;
        }
        
        /// <summary>
        /// Adding status messages for the current test execution
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            // Watches for Proprietary_0xE2, with one text for received and one for not yet
            // received.
            StatusMessageElement statmsg = new StatusMessageElement(MsgType.Proprietary_0xE2, false, 1, AppFrameWork.MsgDecodedEnum.Identify);
            statmsg.strReceivedExpData = "Tester sent Prop/20 data packet.";
            statmsg.strNotreceivedExpData = "Tester yet to send Prop/20 data packet, please adjust the coil!";
            statusMessages.Add(statmsg);

            return new StatusMessage(statusMessages);
        }
    }
}
