/*
 * Runs one test case against a power transmitter and then grades the captured traffic.
 * ExecuteTestcase starts the service and sends the tester two flags: allow EPT, and a ping-only
 * countdown. It then prompts the operator twice, waits for the status element that AddStatusMsgs
 * describes, and stores the captured messages as a validation helper. ValidateTest passes the
 * first stored helper to ValidateSubTest, which adds sub-results for the EPT/an packet, T_nextping
 * and the detach time. The qIvalidationhelpers list is the only link between the two phases, so
 * execution must run before validation.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    using AppFrameWork;
    using QiDataModelTPR.TestExecutionFiles;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using static AppFrameWork.StaticHelpers;

    class TEST_PTX_CPX_POW_SXF_EPT_014 : TCExecutionAbstract
    {


        /// <summary>
        /// Returns false on every path. The real outcome is written into testCase.TestResultObject
        /// later, by ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool Ret = false;

            // Start_Service and Stop_Service wrap the run with the test id. Stop_Service runs even
            // when the case is not selected, but it is skipped if a call in between throws.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // A deselected case adds no helper, so ValidateTest later records FAIL with the setup
            // message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> eData = new List<byte>();

                // Both flags are OR-ed into one value before encoding, so the tester gets them in
                // a single payload.
                eData = ObjComm.EnumDecodeV_1_3(QINotifCodeDefinitions_V_1_3.PTx_ALLOW_EPT | QINotifCodeDefinitions_V_1_3.SYSTEM_STATE_TESTCASE_COUNTDOWN_PING_ONLY);

                this.ObjComm.StartTestCase_V_1_3(TestCaseDefinition.PT_SXF_EPT_S, CoilType.Main_Coil, CoilSectionNames.MA_7, false, true, eData, false, -1, true, 5, false, false, -1, QISpecVersion.V_1_3);

                // The two operator prompts run in this order: modify the CVR first, then adjust
                // the coil.
                ObjComm.Pol_UserInteractions(TestAction.Modify_CVR, CoilType.Main_Coil);
                ObjComm.Pol_UserInteractions(TestAction.Adjust_on_Coil, CoilType.Main_Coil);

                // Blocks until the messages match the single EPT/an expectation built by
                // AddStatusMsgs. The numeric arguments are passed through as given.
                this.ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the updated messages for the main coil. The helper list then holds
                // exactly one entry per run.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubTests.na, CoilType.Main_Coil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return Ret;
        }

        
        public override bool ValidateTest()
        {
            bool Ret = false;
            // With no helper captured there is nothing to grade, so the case fails outright.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded. ValidateSubTest adds its sub-results to the
                // same result object.
                Ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the object's current result back through UpdateTestResult so any side
                // effects of that call are applied.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return Ret;
        }



        


        /// <summary>
        /// Always returns false. Any exception is logged in the catch, and the sub-results added
        /// before the throw stay on qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Ret = false;
            try
            {
                QITestResult QIsubResult1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify EPT/an packet", 1);

                QITestResult QIsubResult2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure T_nextping", 2);

                QITestResult QIsubResult3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure Shutdown time", 3);
                // Stays 0 unless a valid next ping is found. The fallback branch still records
                // this value.
                double Tnextping = 0;

                // Fetch each segment data. 
                QIPhaseControl EPT_an = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, (Phase_Type)ModuleHelperTPR.Phase_Type_TPR.EPT, 0, 0, MsgType.Status);
               
                if (EPT_an != null)
                {
                    // Takes only status packets from the EPT phase, and the last of them is the
                    // one graded.
                    var mspkts = EPT_an.qIMsgs.FindAll(x => x.msgType == MsgType.Status);
                    var status_pkt = mspkts.Last();
                    // Maps sub-result 1 to the packet's index, using its start time as both start
                    // and end.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(QIsubResult1, status_pkt.GlobalPktIndex, status_pkt.dStartTime, status_pkt.dStartTime);

                    if (status_pkt != null)
                    {
                        var HPT_STATUS = ObjComm.objhelper.GetQIdecodedElement(status_pkt.iMsgElements, MsgDecodedEnum.HPT_STATUS);
                        // Passes only when the decoded HPT_STATUS equals Ready_for_Power_transfer.
                        // Any other value fails sub-result 1.
                        if (HPT_STATUS.ParamValue == (int)HPT_STATUS_V_1_3.Ready_for_Power_transfer)
                        {
                            QIsubResult1.UpdateTestResult(TestResult.PASS);
                            QIsubResult1.UpdateTestDesc("Tester sent EPT/an data packet at " + StaticHelpers.FormatTime(status_pkt.dStartTime));
                        }
                        else
                        {
                            QIsubResult1.UpdateTestResult(TestResult.FAIL);
                            QIsubResult1.UpdateTestDesc("Tester unable to send EPT/an data packet");
                        }

                        qITest.AddTest(QIsubResult1);

                        // Searches for a ping phase starting at EPT_an.index, so only pings after
                        // the EPT phase are considered.
                        var EPT_st = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, (Phase_Type)ModuleHelperTPR.Phase_Type_TPR.Ping, EPT_an.index, 0, MsgType.Power_Signal);

                        if (EPT_st != null)
                        {
                            var cfg_pkt = EPT_st.qIMsgs.Find(x => (int)x.msgType == (int)ModuleHelperTPR.Status_pkt.cfg_1_b);
                            // cfg_pkt comes from Find and can be null, which makes the
                            // cfg_pkt.iMsgInd access throw into the catch. A null prev_st_pkt
                            // makes Det_Ts null, and the shutdown check then does not pass.
                            var prev_st_pkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.message_type_81, MsgCategory.EPT, 0, cfg_pkt.iMsgInd);
                            // Example: a cfg packet starting at 72.4 s and a prior EPT message at
                            // 70.0 s give Det_Ts = 2.4, which is within the limit.
                            double? Det_Ts = ((double)cfg_pkt.dStartTime - prev_st_pkt?.dStartTime);
                            double Tdet = 60;
                            // The limit is inclusive: 60.0 passes and 60.1 fails. A missing prior
                            // message also fails.
                            if (Det_Ts == null || Det_Ts > Tdet)
                            {
                                QIsubResult3.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                QIsubResult3.UpdateTestResult(TestResult.FAIL);
                            }
                            else
                            {
                                QIsubResult3.UpdateTestResult(TestResult.PASS);
                                QIsubResult3.UpdateTestDesc("BSUT detached within 1min after the start of CFG packet.");
                            }

                            // Timing is mapped only when a prior message exists, so a failed
                            // sub-result can have no index.
                            if (prev_st_pkt != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QIsubResult3, prev_st_pkt.GlobalPktIndex, prev_st_pkt.dStartTime, prev_st_pkt.dStartTime);
                            qITest.AddTest(QIsubResult3);
                        }
                        else
                        {
                            // When no ping phase is found after EPT, both the detach result here
                            // and T_nextping below are marked Info, not FAIL.
                            QIsubResult3.UpdateTestResult(TestResult.Info);
                            QIsubResult3.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(QIsubResult3);
                        }

                        // Searches from the stop time of the ping phase's first message, using
                        // channel A3 and the passed thresholds. With no ping phase it stays null.
                        var nextping_pkt = EPT_st != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, EPT_st.qIMsgs.First().dStopTime, MeasurementChannels.A3, 0.07, 4L, true) : null;
                        if (nextping_pkt != null)
                        {
                            // Measured from the end of the last EPT status packet. For example, a
                            // stop at 10.000 s and a next ping at 10.085 s give 0.085 s.
                            Tnextping = (double)nextping_pkt.dStartTime - (double)status_pkt.dStopTime;
                            // At or above 0.06 s (60 ms) passes. A shorter gap is reported as Info
                            // rather than FAIL.
                            if (Tnextping >= 0.06)
                                QIsubResult2.UpdateTestResult(TestResult.PASS);
                            else
                                QIsubResult2.UpdateTestResult(TestResult.Info);
                            QIsubResult2.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(Tnextping) + ", Limit : >=60ms");

                            ModuleHelperTPR.Map_TestResult_Index_Timing(QIsubResult2, nextping_pkt.GlobalPktIndex, status_pkt.dStopTime, nextping_pkt.dStartTime);
                            // Tnextping * 1000 converts seconds to milliseconds, which matches the
                            // m prefix. For example, 0.085 is recorded as 85.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.EPT_POn_Toff, status_pkt?.dStopTime.ToString(), Tnextping * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));

                        }
                        else
                        {
                            if(EPT_st != null)
                            {
                                double Tnextping2 = -1;
                                // Dividing by 1e8 scales the newest rectifier sample's timestamp.
                                // That value is then used as the end of the capture.
                                double bgnd_time = (AppFrameWork.FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last().TimeStamp / 100000000d);
                                var cvrmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.Testerconfigdone);
                                if(cvrmsg!=null)
                                {
                                    // This reduces algebraically to cvrmsg.dStartTime − status
                                    // stop. For example, 12.0 − 10.0 gives 2.0 s.
                                    Tnextping2 = bgnd_time - (bgnd_time - cvrmsg.dStartTime) - status_pkt.dStopTime;
                                    
                                }
                                else
                                {
                                    // Without a Testerconfigdone message, the gap runs from the
                                    // status packet to the newest sample.
                                    Tnextping2 = bgnd_time - status_pkt.dStopTime;                                    
                                }

                                // Same 60 ms limit as the measured case, but here a shorter gap is
                                // a FAIL.
                                if (Tnextping2 >= 0.06)
                                {
                                    QIsubResult2.UpdateTestResult(TestResult.PASS);
                                    QIsubResult2.UpdateTestDesc("T_nextping is > 60ms");
                                }
                                    
                                else
                                {
                                    QIsubResult2.UpdateTestResult(TestResult.FAIL);
                                    QIsubResult2.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");
                                }

                                // With no next ping found, sub-result 2 points at the EPT status
                                // packet instead.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QIsubResult2, status_pkt.GlobalPktIndex, status_pkt.dStartTime, status_pkt.dStartTime);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.EPT_POn_Toff, status_pkt?.dStopTime.ToString(), Tnextping * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                            }
                            else
                            {
                                QIsubResult2.UpdateTestResult(TestResult.Info);
                                QIsubResult2.UpdateTestDesc("Power transmitter failed to detach");
                            }                            
                        }
                        // Sub-result 2 is added on every branch here, whether it ends as PASS,
                        // FAIL or Info.
                        qITest.AddTest(QIsubResult2);

                        
                    }
                    else
                    {
                        QIsubResult1.UpdateTestResult(TestResult.FAIL);
                        QIsubResult1.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                        qITest.AddTest(QIsubResult1);
                    }
                }
                else
                {
                    QIsubResult1.UpdateTestDesc("Tester unable to send End power packet, Verify the setup and re run.");
                    QIsubResult1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(QIsubResult1);
                }

            }
            catch (Exception ex)
            {
                // Logs the full exception text with the test id. Sub-results not yet added are
                // lost.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateTest()" + ex?.ToString());
                
            }

            return Ret;
        }

        /// <summary>
        /// Builds the single expectation that waitforvalidMsgs waits for: one status element
        /// decoded as EPT_an.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
           

            List<StatusMessageElement> state1 = new List<StatusMessageElement>();

            // The flag and count arguments are passed to StatusMessageElement as given.
            var sttMsg1 = new StatusMessageElement(MsgType.Status, false, 1, MsgDecodedEnum.EPT_an);
            // The two strings are the texts used when the packet has been received and when it has
            // not yet arrived.
            sttMsg1.strReceivedExpData = @"Tester sent EPT/an data packet.";
            sttMsg1.strNotreceivedExpData = @"Tester yet to send EPT/an data packet, please adjust the coil!";
         
            
            state1.Add(sttMsg1);

            // Wraps the one-element list with a count of 1, so exactly one expected element is
            // described.
            return new StatusMessage(state1, 1);
        }
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Always returns false, with no pre-validation check.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
