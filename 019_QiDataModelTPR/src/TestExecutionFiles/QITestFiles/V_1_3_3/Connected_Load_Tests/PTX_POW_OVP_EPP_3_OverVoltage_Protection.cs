using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using AppFrameWork;
using QiDataModelTPR;
using LordeLix;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    class PTX_POW_OVP_EPP_3_OverVoltage_Protection : TCExecutionAbstract
    {
        double FirstLoad_Status_Msg = QIHelper.PotentialPowerValue;
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3((int)TestIDQi_V_1_3_3.PTX_POW_OVP_EPP_3, CoilType.UNDER_TEST_EPP, SectionID.Active_substrate_only, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Connected_WPCPRMP1A_Rcvr, CoilType.STD_PRMP1A, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Adjust_the_Tx_over_Rcvr_to_get_PP, CoilType.UNDER_TEST_EPP, true, true);
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.IEC_92K_5, CoilType.UNDER_TEST_EPP));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retValue;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            
            if (qIvalidationhelpers.Count > 0)
            {
                     ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                     testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SRV_INVALIDTEST);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            double VrAftertolerence = 0;
            double Load = 0;
            QITestResult EstablishPTinMP1aLoad = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
            QITestResult VerifyControlErrorpackets = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets ", 2);
            QITestResult FirstLoad = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : set TPR to First load" , 3);
            QITestResult StabilityofVrforfirstLoad = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Monitor Rectfied Voltage through out the recording", 4);
            QITestResult SecondLoad = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : set TPR to 2.4K ohm Load", 5);
            QITestResult SwitchingtoSecondLoad = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Monitor Rectfied Voltage After switching load", 6);
            QITestResult BeforeSwitchingSecondLoad = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Switch 2.4K ohm within 1ms", 7);
            QITestResult afterSwitchingSecondLoad = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure Rectified voltage before and after the 2.4K ohm load", 8);
            QIPhaseControl QIPktPhase = ObjComm.objhelper.GetExpectedQIphaseWithLoad(QiPktData, Phase_Type.Power_transfer_Phase, 0, 0, 2400);
            if (QIPktPhase != null)
            {
                EstablishPTinMP1aLoad.UpdateTestResult(TestResult.PASS);
                testobj.AddTest(EstablishPTinMP1aLoad, true);
                double VrBefore, VrAfter;

                Load = QIHelper.PotentialPowerValue;
                QIPhaseControl prevphase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, QIPktPhase.index);
                if (prevphase != null)
                {
                    QIMsg neghiationmsg = prevphase.qIMsgs.Find(x => x.msgType == MsgType.ePropRect);
                    if (neghiationmsg != null)
                    {
                        Load = ObjComm.objhelper.GetQIdecodedElement(neghiationmsg.iMsgElements, MsgDecodedEnum.ePropPowerValue).DecodedVal;
                    }
                }
                if (100 / Load < 20)
                    Load = 20;
                else
                    Load = ObjComm.objhelper.getUptoNvaluesInDouble((double)100 / Load, 3);
                FirstLoad_Status_Msg = Load;
                //Find first load status Message
                AssersionMsg asrohms = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Load, EloadMode.Active_load);
                if (asrohms != null)
                {
                    FirstLoad.UpdateTestResult(TestResult.PASS);
                    FirstLoad.UpdateTestDesc("TPR_MP1A Switched its load to " + Load.ToString() + " ohms. observed at " + StaticHelpers.FormatTime(asrohms.dStartTime, Units.MILLI));
#if NSeriesPlatformBuild || PModelPlatformBuild
                    ModuleHelperTPR.Map_TestResult_Index_Timing(FirstLoad, asrohms.GlobalPktIndex, asrohms.dStartTime, asrohms.dStopTime);
#else
                    ModuleHelperTPR.Map_TestResult_Index_Timing(FirstLoad,asrohms.MsgIndex + QiPktData.PhaseStartIndex, asrohms.dStartTime, asrohms.dStopTime);
#endif
                    testobj.AddTest(FirstLoad, true);
                    //Find TPR Load Status message 2400 ohm
                    AssersionMsg asr2400ohms = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, 2400, EloadMode.Active_load, Load);
                    if (asr2400ohms != null)
                    {
                        SecondLoad.UpdateTestResult(TestResult.PASS);
                        SecondLoad.UpdateTestDesc("TPR_MP1A Switched its load to 2.4Kohms. Observed at " + StaticHelpers.FormatTime(asr2400ohms.dStartTime, Units.MILLI));
#if NSeriesPlatformBuild || PModelPlatformBuild
                        ModuleHelperTPR.Map_TestResult_Index_Timing(BeforeSwitchingSecondLoad, asr2400ohms.GlobalPktIndex, asr2400ohms.dStartTime, asr2400ohms.dStopTime);
#else
                        ModuleHelperTPR.Map_TestResult_Index_Timing(BeforeSwitchingSecondLoad,asr2400ohms.MsgIndex + QiPktData.PhaseStartIndex, asr2400ohms.dStartTime, asr2400ohms.dStopTime);
#endif
                        testobj.AddTest(SecondLoad, true);

                        //get voltage values before and after switching 2400ohms
                        FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTDataCommandTPR.RectV, asr2400ohms.dStartTime - 1.0, asr2400ohms.dStartTime + 1, out VrBefore, out VrAfter);
                        //evaluate if voltage after switching reaches 20V
                        if (((VrAfter) >= (20)))
                        {
                            StabilityofVrforfirstLoad.UpdateTestResult(TestResult.FAIL);
                            StabilityofVrforfirstLoad.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [20V], Measured regulated Voltage is "  + StaticHelpers.FormatVolt(VrAfter,Units.VOLTS) );
                        }
                        else
                        {
                            StabilityofVrforfirstLoad.UpdateTestResult(TestResult.PASS);
                            StabilityofVrforfirstLoad.UpdateTestDesc("TPR regulated Rectified voltage Vr to [20V], Measured regulated Voltage is "  + StaticHelpers.FormatVolt(VrAfter,Units.VOLTS) );
                        }
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.VRECT, asr2400ohms == null ? null : (asr2400ohms.dStartTime - 1).ToString(), VrAfter, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));

                        testobj.AddTest(StabilityofVrforfirstLoad, true);
                        #region Verify switching time with respect to Control Error and Stabilty
                        VrAftertolerence = 0;
                        List<QIMsg> PTCE = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QiPktData.qIMsgs, MsgType.PROPRECT);
                        PTCE = PTCE.FindAll(x => x.dStartTime < asr2400ohms.dStartTime);
                        PTCE = PTCE.FindAll(x => x.dStartTime > asrohms.dStartTime);
                        PTCE = PTCE.FindAll(x => x.phaseType == Phase_Type.Power_transfer_Phase);
                        int Invalidcecount = 0;
                        foreach (QIMsg item in PTCE)
                        {
                            if (item.dStartTime > (asrohms.dStartTime) & item.dStartTime < (asr2400ohms.dStartTime))
                            {
                                QIMsgElement ce = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.ePropControlError);
                                //count CE values of -1, 0 and 1
                                if (ce.DecodedVal == 1 || ce.DecodedVal == 0 || ce.DecodedVal == -1)
                                {
                                    Invalidcecount++;
                                }
                            }

                        }
                        if (Invalidcecount < 10)
                            VerifyControlErrorpackets.UpdateTestResult(TestResult.PASS);
                        else
                            VerifyControlErrorpackets.UpdateTestResult(TestResult.FAIL);
                        VerifyControlErrorpackets.UpdateTestDesc("Tester sent " + Invalidcecount + " CE's with -1,0 and 1 CE values before applying 2.4K ohm.");
                        testobj.AddTest(VerifyControlErrorpackets, true);
                        #endregion Verify switching time with respect to Control Error and Stabilty
                        #region Verify Time to bring down the voltage from 20V to 16V with 2.4k ohms
                        VrAftertolerence = 0;
                        QIMsg nextmsg = QiPktData.qIMsgs.Find(x => x.dStartTime > asr2400ohms.dStartTime);
                        if (nextmsg == null || nextmsg.msgType != MsgType.HEADER)
                        {
                            foreach (QIMsg item in QiPktData.qIMsgs)
                            {
                                if (item.msgType == MsgType.HEADER && item.dStartTime > asr2400ohms.dStartTime)
                                {
                                    break; ;
                                }
                                if (item.dStartTime >= asr2400ohms.dStartTime + 1)
                                {
                                    break;
                                }
                                //giving half ping cycle time to settle voltages
                                if (item.dStartTime > (asr2400ohms.dStartTime + 0.5))
                                {
                                    VrAftertolerence = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RTDataCommandTPR.RectV, item.dStartTime+ 0.03, 0.1);
                                    if (VrAftertolerence > 16)
                                    {
                                        SwitchingtoSecondLoad.UpdateTestDesc("Load voltage exceeded 16V measured Vr is " + StaticHelpers.FormatVolt(VrAftertolerence,Units.VOLTS) + " at " + StaticHelpers.FormatTime(item.dStartTime + 0.01));
                                        SwitchingtoSecondLoad.UpdateTestResult(TestResult.FAIL);
#if NSeriesPlatformBuild || PModelPlatformBuild
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(SwitchingtoSecondLoad, item.GlobalPktIndex, item.dStartTime, item.dStartTime);
#else
                                         ModuleHelperTPR.Map_TestResult_Index_Timing(SwitchingtoSecondLoad,item.MsgIndex + QiPktData.PhaseStartIndex, item.dStartTime, item.dStartTime);
#endif
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.VRECT, item == null ? null : item.dStartTime.ToString(), VrAftertolerence, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));

                                        break;
                                    }
                                }
                            }
                            if (SwitchingtoSecondLoad.TestResult != TestResult.FAIL)
                            {
                                SwitchingtoSecondLoad.UpdateTestResult(TestResult.PASS);
                                SwitchingtoSecondLoad.UpdateTestDesc("Load voltage does not exceed 16V at any time in between data packets from 500 ms after switching to 2.4Kohms");

                            }
                        }
                            else
                            {
                                SwitchingtoSecondLoad.UpdateTestResult(TestResult.FAIL);
                                SwitchingtoSecondLoad.UpdateTestDesc("BSUT detached after applying 2.4K ohm.");

                            }
                        testobj.AddTest(SwitchingtoSecondLoad, true);
                        #endregion Verify Time to bring down the voltage from 20V to 16V with 2.4k ohms
                    }
                    else
                    {
                        StabilityofVrforfirstLoad.UpdateTestResult(TestResult.SRV_INVALIDTEST);
                        StabilityofVrforfirstLoad.UpdateTestDesc("TPR_MP1A could not switched its load to 2400 ohms.verify setup and re-run.");
                        testobj.AddTest(StabilityofVrforfirstLoad, true);
                    }
                }
                else
                {
                    FirstLoad.UpdateTestResult(TestResult.SRV_INVALIDTEST);
                    FirstLoad.UpdateTestDesc("Tester failed to apply  " + Load.ToString() + " ohm.verify setup and re-run.");
                    testobj.AddTest(FirstLoad, true);
                }
            }
            else
            {
                EstablishPTinMP1aLoad.UpdateTestDesc("Power Transmitter failed to enter Power transfer phase with load of 2400 ohms.\"");
                EstablishPTinMP1aLoad.UpdateTestResult(TestResult.SRV_INVALIDTEST);
                testobj.AddTest(EstablishPTinMP1aLoad, true);
            }
            return retValue;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> tempstatusmsgs = new List<StatusMessageElement>();

            StatusMessageElement ActiveLoad = new StatusMessageElement(MsgType.HEADER, false, 1);
            ActiveLoad.strReceivedExpData = "Tester established Communication with BSUT.";
            ActiveLoad.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            tempstatusmsgs.Add(ActiveLoad);
            StatusMessageElement LoadCmd = new StatusMessageElement(MsgType.AssertLoad, true, 2);
            LoadCmd.EloadinOhms = FirstLoad_Status_Msg;
            LoadCmd.strReceivedExpData = "Tester draws Load of " + FirstLoad_Status_Msg.ToString() + " ohms.";
            tempstatusmsgs.Add(LoadCmd);
            StatusMessageElement LoadCmd2 = new StatusMessageElement(MsgType.AssertLoad, true, 3);
            LoadCmd2.EloadinOhms = 2400;
            LoadCmd2.strReceivedExpData = "Tester draws Load of 2400 ohms.";
            tempstatusmsgs.Add(LoadCmd2);
            return new StatusMessage(tempstatusmsgs, 3);

        }
    }
}
