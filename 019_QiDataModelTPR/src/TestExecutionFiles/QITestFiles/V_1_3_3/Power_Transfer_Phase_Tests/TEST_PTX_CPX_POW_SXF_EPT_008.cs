using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests //#TPR
{
    /// <summary>
    /// Name : TEST_PTX_CPX_POW_SXF_EPT_008
    /// ID : TBD
    /// Description : The Purpose of this test case is to verify that the PTx disables the power transfer when EPT/reserved packet is received
    /// TestType : Compliance
    /// </summary>
    class TEST_PTX_CPX_POW_SXF_EPT_008 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the random termination code sent in ExecuteTestcase; ValidateSubTest compares
        /// against it, so both must run on the same instance.
        /// </summary>
        byte eptrand = 0;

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
                List<byte> listOfEPTTerminationCodes = new List<byte>();
                // The code is drawn once per run and kept, so validation checks the same value
                // that was sent.
                eptrand = ObjComm.objhelper.getEPTRandomPayload();
                // Code 2 goes in first and the random code last; validation reads only the last
                // EPT, so this order decides what gets checked.
                listOfEPTTerminationCodes.Add(2);
                listOfEPTTerminationCodes.Add(eptrand);

                ObjComm.StartTestCase_V_1_3(44, CoilType.Large, SectionID.Power_Transfer_Phase, false, true, listOfEPTTerminationCodes, false, -1, true, 630, false, false, -1, QISpecVersion.V_1_3_3);
                // The coil is removed before the wait, so the fallback can take the last rectifier
                // sample as the removal time.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil);
                ObjComm.Pol_UserInteractions();

                // The wait ends once the EPT status message is seen or the wait limits run out.
                ObjComm.waitforvalidMsgs(10, 660, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                
                // A single helper is added; an unselected test leaves the list empty, and
                // validation then reports Error.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.No_SubTest,CoilType.Large));

     
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());                        //Stop app framework capture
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
                // Re-applies the stored result, so the overall result comes from the subtests.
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
                    // Last() throws on an empty list instead of returning null; that exception is
                    // only logged by the catch.
                    QIMsg EPTPacket = eptPacketPhase.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer).Last();

                    if (EPTPacket != null)
                    {
                        //During this phase BSUT should receive EPT whose termination code is EPT/Reserved

                        QIMsgElement EPTTerminatioCode = ObjComm.objhelper.GetQIdecodedElement(EPTPacket.iMsgElements , MsgDecodedEnum.EPT_TerminationCode);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_T3_Sub_1, EPTPacket.GlobalPktIndex, EPTPacket.dStartTime, EPTPacket.dStartTime); //Map EPT Packet to test result

                        // Passes only if the last decoded EPT carries the random code.
                        if (EPTTerminatioCode.ParamValue == eptrand)
                        {
                            qITestResult_T3_Sub_1.UpdateTestResult(TestResult.PASS);
                            qITestResult_T3_Sub_1.UpdateTestDesc("Tester sent EPT/reserved data packet at " + StaticHelpers.FormatTime(EPTPacket.dStartTime , Units.SECONDS));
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
                            QIMsg Null_Power_Trigger = Phase_NullPower.qIMsgs.Find(x => x.msgType == MsgType.ApplicationTriggerMsg);
                            // A missing trigger message leaves Null_Power_Start null, so the
                            // shutdown time cannot be measured.
                            QIMsg Null_Power_Start = Null_Power_Trigger != null ? ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.NullPowerPhaseStart, MsgCategory.AppMsg, 0, Null_Power_Trigger.iMsgInd) : null;

                            // A missing trigger or start message makes the difference null, and
                            // the shutdown subtest then does not pass.
                            double? TimeMeasurement = Null_Power_Trigger?.dStartTime - Null_Power_Start?.dStartTime;
                            // The limit is 60 s, which is one minute.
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
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_T3_Sub_3, Null_Power_Start.GlobalPktIndex, Null_Power_Start.dStartTime,Null_Power_Start.dStartTime); //Map Null power start to test result
                            qITest.AddTest(qITestResult_T3_Sub_3); //Add test result to test case

                        }
                        else
                        {
                            qITestResult_T3_Sub_3.UpdateTestResult(TestResult.FAIL);
                            qITestResult_T3_Sub_3.UpdateTestDesc("Power transmitter failed to detach");
                            qITest.AddTest(qITestResult_T3_Sub_3); //Add test result to test case
                        }


                        //Measure Shutdown time. i.e it should take more than 600 ms but less than 1 min. Observed 1196ms Refer screenshots
                        //This is bounded by valid NP message

                        QIMsg ValidNP = Phase_NullPower != null ? ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, Phase_NullPower.qIMsgs.First().dStopTime) : null;

                        //Changed from NP message to valid ping after phase switch
                        if (ValidNP != null)
                        {
                            // For example, an EPT ending at 5.000 s and a ping at 5.700 s give
                            // 0.700 s, which passes.
                            TimeDifference = ValidNP.dStartTime - EPTPacket.dStopTime;
                            if (TimeDifference >= 0.600)
                                qITestResult_T3_Sub_2.UpdateTestResult(TestResult.PASS);
                            else
                                qITestResult_T3_Sub_2.UpdateTestResult(TestResult.FAIL);

                            qITestResult_T3_Sub_2.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(TimeDifference, Units.SECONDS) + ", Limit : >=600ms");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult_T3_Sub_2, ValidNP.GlobalPktIndex, EPTPacket.dStopTime, ValidNP.dStartTime); //Map message to test result



                            // The value is scaled by 1000 for the record, but the unit passed is
                            // seconds.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nextping, EPTPacket?.dStopTime.ToString(), TimeDifference * 1000, Measurement_Unit.Second));


                        }//Corner scenario: 
                        // No subsequent ping packet is decoded at RFA, because BSUT could not enter next ping phase (due to defect in BSUT TM) even with 4Vpk-pk Vrect
                        // Remove the coil and pull the last trend of waveform and get the exact time bounded by V_TX_OFF_MVP
                        else
                        {
                            if (Phase_NullPower != null)
                            {
                                double T_nextpingstart = -1;
                                var fwlastTimestamp = AppFrameWork.FWAppObj.FWHost.RTDataManager.RTDataStore_Rect.Last();
                                // Dividing by 1e8 gives seconds; for example, 500000000 becomes 5
                                // s.
                                double Time_Removal = fwlastTimestamp.TimeStamp / 1.0E8;
                                var FwCapturedAssertion = qIvalidationhelper.FWassersionMsgs.Find(x => x.testStatus == TestStatus.PwrOff_V);
                                if (FwCapturedAssertion != null)
                                {
                                    // This reduces to the PwrOff_V assertion start minus the EPT
                                    // stop time.
                                    T_nextpingstart = Time_Removal - (Time_Removal - FwCapturedAssertion.dStartTime) - EPTPacket.dStopTime;
                                }
                                else
                                {
                                    // With no assertion, the removal time itself bounds the next
                                    // ping.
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
                                qITestResult_T3_Sub_2.UpdateTestDesc("Power transmitter failed to detach");
                            }
                        }
                        // Sub_2 is added on every path that reaches here.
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

            return new StatusMessage(statusMessageElements, 1);
        }

        #region Dummy Implementation

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            // Always returns false.
            return false;
        }
        #endregion


    }
}
