using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using System.Linq;
using System;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests //#TPR
{
    /// <summary>
    /// Name : TEST_PTX_CPX_POW_SXF_EPT_007
    /// ID : TBD
    /// Description : The Purpose of this test case is to verify that the PTx disables the power transfer when EPT/reserved packet is received
    /// TestType : Protocol
    /// </summary>
    class TEST_PTX_CPX_POW_SXF_EPT_007 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the random termination code sent in ExecuteTestcase; ValidateSubTest compares the
        /// decoded EPT code against it, so both must run on the same instance.
        /// </summary>
        byte EPTrand = 0;
        /// <summary>
        /// Entry method for Execution
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool testStatus = false;

            ObjComm.Start_Service(testCase.TestId.ToString());                 //Start app framework capture Stop button

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The random code is drawn once per run and kept in EPTrand, so validation checks
                // the same value that was queued here.
                EPTrand = ObjComm.objhelper.getEPTRandomPayload();
                // Code 2 is sent first and the random code is added after it; validation reads
                // only the last EPT in the phase, so this order decides which code gets checked.
                List<byte> listOfEPTTerminationCodes = new List<byte>() { 2 };
                listOfEPTTerminationCodes.Add(EPTrand);
                ObjComm.StartTestCase_V_1_3(44, CoilType.Large, SectionID.Power_Transfer_Phase, false, true, listOfEPTTerminationCodes, false, -1, true, 630, false, false, -1, QISpecVersion.V_1_3_3);
                // The coil-removal prompt comes before the wait so the no-ping fallback in
                // validation can take the last rectifier sample as the removal time.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil);

                ObjComm.Pol_UserInteractions();

                // The wait keys on the EPT status message from AddStatusMsgs, so capture ends once
                // an EPT has been seen or the wait limits run out.
                ObjComm.waitforvalidMsgs(10, 660, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only one helper is ever added, and ValidateTest reads index 0; an unselected
                // test adds none, and validation then reports Error.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.No_SubTest, CoilType.Large));
               
               

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());                   //Stop app framework capture
            return testStatus;
        }

        /// <summary>
        /// Entry method for Validation
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool testStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                testStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result already stored on the result object, so the overall result
                // comes from whatever the subtests set.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);     //default value
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            
            return testStatus;
        }

        /// <summary>
        /// Subtest Method for Test Valiation
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testStatus = false;
            try
            {
                QITestResult qITestResult_T3_Sub_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/reserved packet", 1);
                QITestResult qITestResult_T3_Sub_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_nextping", 2);
                QITestResult qITestResult_T3_Sub_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure Shutdown time",3);
                double TimeDifference = 0;

                QIPhaseControl eptPacketPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_Power_Transfer);

                if (eptPacketPhase != null)
                {
                    // Last() throws on an empty match list rather than returning null, so the null
                    // check below never catches that case; the catch block only logs it.
                    QIMsg EPTPacket = eptPacketPhase.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer).Last();

                    if (EPTPacket != null)
                    {
                        //During this phase BSUT should receive EPT whose termination code is EPT/Reserved

                        QIMsgElement EPTTerminatioCode = ObjComm.objhelper.GetQIdecodedElement(EPTPacket.iMsgElements, MsgDecodedEnum.EPT_TerminationCode);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_T3_Sub_1, EPTPacket.GlobalPktIndex, EPTPacket.dStartTime, EPTPacket.dStartTime); //Map EPT Packet to test result

                        // Passes only if the last EPT carries the random code; if code 2 was the
                        // last one decoded, this subtest is marked Error.
                        if (EPTTerminatioCode.ParamValue == EPTrand)
                        {
                            qITestResult_T3_Sub_1.UpdateTestResult(TestResult.PASS);
                            qITestResult_T3_Sub_1.UpdateTestDesc("Tester sent EPT/reserved data packet at " + StaticHelpers.FormatTime(EPTPacket.dStartTime, Units.SECONDS));
                        }
                        else
                        {
                            qITestResult_T3_Sub_1.UpdateTestResult(TestResult.Error);
                            qITestResult_T3_Sub_1.UpdateTestDesc("Tester unable to send EPT/reserved data packet");
                        }
                        qITest.AddTest(qITestResult_T3_Sub_1); //Add test result to test case

                        //After the BSUT detects termination code it should remove the power signal and transition to Null Power Phase   

                        QIPhaseControl Phase_NullPower = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Null_Power_Phase, eptPacketPhase.index, 0, MsgType.Unknown);
                        if (Phase_NullPower != null)
                        {
                            // A null-power phase with no trigger message leaves Null_Power_Start
                            // null, so the shutdown time cannot be measured.
                            QIMsg Null_Power_Trigger = Phase_NullPower.qIMsgs.Find(x => x.msgType == MsgType.ApplicationTriggerMsg);
                            QIMsg Null_Power_Start = Null_Power_Trigger != null ? ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.NullPowerPhaseStart, MsgCategory.AppMsg, 0, Null_Power_Trigger.iMsgInd) : null;

                            // If no trigger or NullPowerPhaseStart is found the difference is null,
                            // and the shutdown subtest does not pass; no timing is mapped.
                            double? TimeMeasurement = Null_Power_Trigger?.dStartTime - Null_Power_Start?.dStartTime;
                            // Times are in seconds, so 60 is the one-minute limit; for example, a
                            // 75 s gap gives Error.
                            if (TimeMeasurement == null || TimeMeasurement > 60)
                            {
                                qITestResult_T3_Sub_3.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                qITestResult_T3_Sub_3.UpdateTestResult(TestResult.Error);
                            }
                            else
                            {
                                qITestResult_T3_Sub_3.UpdateTestResult(TestResult.PASS);
                                qITestResult_T3_Sub_3.UpdateTestDesc("BSUT detached within 1min after the start of CFG packet.");
                            }
                            if (Null_Power_Start != null)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_T3_Sub_3, Null_Power_Start.GlobalPktIndex, Null_Power_Start.dStartTime, Null_Power_Start.dStartTime); //Map Null power start to test result
                            qITest.AddTest(qITestResult_T3_Sub_3); //Add test result to test case

                        }
                        else
                        {
                            qITestResult_T3_Sub_3.UpdateTestResult(TestResult.FAIL);
                            qITestResult_T3_Sub_3.UpdateTestDesc("BSUT failed to detach" );
                            qITest.AddTest(qITestResult_T3_Sub_3); //Add test result to test case
                        }


                        //Measure Shutdown time. i.e it should take more than 600 ms but less than 1 min. Observed 1196ms Refer screenshots
                        //This is bounded by valid NP message

                        QIMsg ValidNPPingStart = Phase_NullPower != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, Phase_NullPower.qIMsgs.First().dStopTime) : null;

                        //Changed from NP message to valid ping after phase switch
                        if (ValidNPPingStart != null)
                        {
                            // T_nextping is measured from the end of the EPT to the start of the
                            // ping; for example, a ping at 12.400 s after an EPT ending at 11.204
                            // s gives 1.196 s.
                            TimeDifference = ValidNPPingStart.dStartTime - EPTPacket.dStopTime;
                            if (TimeDifference >= 0.600)
                                qITestResult_T3_Sub_2.UpdateTestResult(TestResult.PASS);
                            else
                                qITestResult_T3_Sub_2.UpdateTestResult(TestResult.FAIL);

                            qITestResult_T3_Sub_2.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(TimeDifference, Units.SECONDS) + ", Limit : >=600ms");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_T3_Sub_2, ValidNPPingStart.GlobalPktIndex, EPTPacket.dStopTime, ValidNPPingStart.dStartTime); //Map message to test result

                            // The value is scaled by 1000 for the record, but the unit passed is
                            // seconds.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nextping, EPTPacket?.dStopTime.ToString(), TimeDifference * 1000, Measurement_Unit.Second));
                        }
                        //Corner scenario: 
                        // No subsequent ping packet is decoded at RFA, because BSUT could not enter next ping phase (due to defect in BSUT TM) even with 4Vpk-pk Vrect
                        // Remove the coil and pull the last trend of waveform and get the exact time bounded by ABA
                        else
                        {
                            if(Phase_NullPower != null)
                            {
                                double T_nextpingstart = -1;
                                // Last() throws if no rectifier samples were captured.
                                var fwlastTimestamp = AppFrameWork.FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last();
                                // The raw timestamp is divided by 1e8 to put it in seconds; for
                                // example, 1234500000000 becomes 12345 s.
                                double Time_Removal = fwlastTimestamp.TimeStamp / 1.0E8;
                                //After getting the removal move, find the time of 4Vp-p
                                var FwCapturedAssertion = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.PwrOff_V);
                                if (FwCapturedAssertion != null)
                                {
                                    // Time_Removal cancels out, so this equals the PwrOff_V
                                    // assertion start minus the EPT stop time.
                                    T_nextpingstart = Time_Removal - (Time_Removal - FwCapturedAssertion.dStartTime) - EPTPacket.dStopTime;
                                }
                                else
                                {
                                    // With no PwrOff_V assertion, the last rectifier sample time
                                    // stands in for the next-ping start.
                                    T_nextpingstart = Time_Removal - EPTPacket.dStopTime;
                                }

                                if (T_nextpingstart >= 0.600)
                                {
                                    qITestResult_T3_Sub_2.UpdateTestResult(TestResult.PASS);
                                    qITestResult_T3_Sub_2.UpdateTestDesc("T_nextping is > 600ms");
                                }
                                else
                                {
                                    qITestResult_T3_Sub_2.UpdateTestResult(TestResult.Error);
                                    qITestResult_T3_Sub_2.UpdateTestDesc("BSUT could not enter next ping with 4V(pk-pk) after last EPT packet");
                                }
                                
                                // On this path the recorded value is T_nextpingstart.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nextping, EPTPacket?.dStopTime.ToString(), T_nextpingstart * 1000, Measurement_Unit.Second));

                            }
                            else
                            {
                                qITestResult_T3_Sub_2.UpdateTestResult(TestResult.FAIL);
                                qITestResult_T3_Sub_2.UpdateTestDesc("BSUT failed to detach");
                            }
                        }
                        // Sub_2 is added on every path that reaches here, including the one where
                        // no null-power phase was found.
                        qITest.AddTest(qITestResult_T3_Sub_2); //Add test result to test case

                    }
                    else
                    {
                        qITestResult_T3_Sub_1.UpdateTestResult(TestResult.Error);
                        qITestResult_T3_Sub_1.UpdateTestDesc("Unable to send End power packet, Verify the setup and re run.");
                        qITest.AddTest(qITestResult_T3_Sub_1);
                    }
                }
                else
                {
                    qITestResult_T3_Sub_1.UpdateTestDesc("Unable to send End power packet, Verify the setup and re run.");
                    qITestResult_T3_Sub_1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(qITestResult_T3_Sub_1); //Add test result to test case

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return testStatus;
        }
        /// <summary>
        /// Method to Add Status message
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            statusMessageElements.Add(new StatusMessageElement(MsgType.End_Power_Transfer, false, 1)
            {
                strReceivedExpData = "Tester sent EPT/reserved data packet.",
                strNotreceivedExpData = "Tester yet to send EPT/reserved data packet, please adjust the coil!"
            });

            // Only one status element is expected, the EPT at index 1.
            return new StatusMessage(statusMessageElements, 1);
        }

        #region Dummy Implementation
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            // Always returns false, and nothing here reads it.
            return false;
        }
        #endregion
    }
}
