#if TPR_EXE
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Frequency_shift_keying_Tests
{
    public class MP_TX_COM_MOD_TC2a_Frequency_Modulation : TCExecutionAbstract
    {
        string outloaction = "";
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.MP_TX_COM_MOD_TC2A);
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            if (testCase.TestResultObject.m_IsSelected)
            {
                if ((int)ModuleHelperTPR.scopeModeOfRun == 1 || (int)ModuleHelperTPR.scopeModeOfRun == 2) // 1-no Scope, 2- scope connected, not connected
                {
                    CoilType coilType = CoilType.Coil14; // round coil
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true, true);

                    ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Config,
                              false, GeneralRequest.PicoScopePacketTrigger, SpecificRequest.EnableGeneral, 0, 0);

                    ObjComm.StartTestCase_V_1_3(2, coilType, SectionID.ALL_Sections, true, true, null, false, -1,
                        true, 0, false, false, -1, QISpecVersion.v1_3);

                    ObjComm.Pol_UserInteractions(TestAction.PowerUp, CoilType.Coil1, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Place, coilType, true, false, false);

                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));

                    if ((int)ModuleHelperTPR.scopeModeOfRun == (int)ModeOfRunningScope.ModuleTesting)
                        outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";
                    else
                    {
                        FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" +
                            FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok",
                          "", "", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);

                        outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                    }
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NONE,
                        false, GeneralRequest.PicoScopePacketTrigger, SpecificRequest.EnableGeneral, 0, 0);
                    ObjComm.Stop_Service(testCase.TestId, null, false);

                }
                else
                {
                    if (ScopeControl.ScopeConnectionStatus)
                    {
                        CoilType coilType = CoilType.Coil14; // round coil
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true, true);
                        ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);

                        ObjComm.ScopeObj.RunSingle();
                        ObjComm.ScopeObj.Wait();

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Config,
                            false, GeneralRequest.PicoScopePacketTrigger, SpecificRequest.EnableGeneral, 0, 0);

                        ObjComm.StartTestCase_V_1_3(2, coilType, SectionID.ALL_Sections, true, true, null, false, -1,
                            true, 0, false, false, -1, QISpecVersion.v1_3);

                        ObjComm.Pol_UserInteractions(TestAction.PowerUp, CoilType.Coil1, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Place, coilType, true, false, false);

                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));

                        FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again." + "\n"
                                  + " once captured click OK");
                        if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                        {
                            FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" +
                            FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }

                        ObjComm.ScopeObj.Wait();
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NONE,
                            false, GeneralRequest.PicoScopePacketTrigger, SpecificRequest.EnableGeneral, 0, 0);
                        ObjComm.Stop_Service(testCase.TestId, null, false);

                    }
                    else
                        FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC " +
                           "and in Scope turn ON TekVisa LAN Server control then Try again.");
                }

            }
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            try
            {
                if (testCase.TestResultObject.TestResult == TestResult.MANUALCHECK)
                {
                    testCase.TestResultObject.TestResult = TestResult.Undefined;
                    return false;
                }

                if (!(testCase.TestResultObject.TestResult == TestResult.PASS))
                {
                    QITestResult DeltaT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Difference of the average cycle lengths", 1);
                    QITestResult fopSD = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_op", 2);
                    QITestResult fmodSD = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : standard deviation of f_mod", 3);


                    if (File.Exists(outloaction))
                    {
                        FSKEyeData fSKEyeData = new FSKEyeData();

                        var expectedQIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Power, 0, 0, MsgType.NONE);

                        if (expectedQIPhase != null)
                        {
                            var PrevQIPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.ID, expectedQIPhase.index);
                            if (PrevQIPhase != null)
                            {
                                var expected81PC = ObjComm.objhelper.GetExpectedPacketfromPhase(PrevQIPhase, MsgType.Config, 1);
                                var res81PACKET = expected81PC != null ? ObjComm.objhelper.GetQImessageResponse(qIvalidationhelpers[0].qIMsgs, expected81PC, MsgDecodedEnum._0x08F0) : null;

                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, string.Format(" STart time Considered for DMA3 data is {0}", expected81PC != null ? expected81PC.dStopTime.ToString() : null));
                                QISignalLane FSK_LaneData = new QISignalLane();

                                double dDeltaTime = 0, dFopSD = 0, dFmodSD = 0;

                                if ((ModeOfRunningScope)ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.ModuleTesting)
                                {
                                    if (res81PACKET != null)
                                    {
                                        var analyzer = DataStreamService.getDatastreamerServiceObj(false);

                                        analyzer.FormatFSKEyeData(expected81PC.dStopTime, res81PACKET.dStartTime, out fSKEyeData);
                                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, string.Format(" Timestamp considered for calculations {0}", fSKEyeData.dtimestamp));

                                        if (fSKEyeData != null && fSKEyeData.Timeperiods.Count > 0)
                                        {
                                            FSK_LaneData.GetFrequencyModulationDepth(125, out dDeltaTime, out dFopSD, out dFmodSD, ModuleHelperTPR.scopeModeOfRun, fSKEyeData);
                                        }
                                        else
                                        {
                                            QITestResult errormsgs = new QITestResult("Unable to capture DMA data, verify setup and rerun", 0);
                                            errormsgs.UpdateTestResult(TestResult.Error);
                                            testCase.TestResultObject.AddTest(errormsgs, true);
                                            return bRetVal;
                                        }

                                    }
                                    else
                                    {
                                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                        testCase.TestResultObject.UpdateTestDesc(string.Format("Tester unable to find ACK response."));
                                        return bRetVal;
                                    }
                                }
                                else
                                {
                                    FSK_LaneData.ReadSignal(outloaction, 45);
                                    FSK_LaneData.UpdateEdgeCrossings(FSK_LaneData.m_Signal.HighValue, FSK_LaneData.m_Signal.LowValue, 0, FSK_LaneData.m_Signal.DataChunkBuffer.Length);
                                    FSK_LaneData.GetFrequencyModulationDepth(125, out dDeltaTime, out dFopSD, out dFmodSD, ModuleHelperTPR.scopeModeOfRun);
                                }
                                if (dDeltaTime >= 249 && dDeltaTime <= 282)
                                    DeltaT.UpdateTestResult(TestResult.PASS);
                                else
                                    DeltaT.UpdateTestResult(TestResult.FAIL);
                                DeltaT.UpdateTestDesc("Difference of the average cycle lengths is :" + dDeltaTime.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.QI_TX_Period_Combo_Ping_Ch, expected81PC != null ? expected81PC.dStopTime.ToString() : null, dDeltaTime, Measurement_Unit.Nano, Measurement_Unit_Prefix.NotApplicable));

                                if (dFopSD <= 20)
                                    fopSD.UpdateTestResult(TestResult.PASS);
                                else
                                    fopSD.UpdateTestResult(TestResult.FAIL);
                                fopSD.UpdateTestDesc("standard deviation of f_op is :" + dFopSD.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.QI_StdDev_Timeperiods_preamble, expected81PC != null ? expected81PC.dStopTime.ToString() : null, dFopSD, Measurement_Unit.Nano, Measurement_Unit_Prefix.NotApplicable));

                                if (dFmodSD <= 20)
                                    fmodSD.UpdateTestResult(TestResult.PASS);
                                else
                                    fmodSD.UpdateTestResult(TestResult.FAIL);
                                fmodSD.UpdateTestDesc("standard deviation of f_mod is :" + dFmodSD.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.QI_StdDev_Timeperiods_preamble, expected81PC != null ? expected81PC.dStopTime.ToString() : null, dFmodSD, Measurement_Unit.Nano, Measurement_Unit_Prefix.NotApplicable));

                                testCase.TestResultObject.AddTest(DeltaT, true);
                                testCase.TestResultObject.AddTest(fopSD, true);
                                testCase.TestResultObject.AddTest(fmodSD, true);
                            }
                            else
                            {
                                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                                testCase.TestResultObject.UpdateTestDesc("Unable to enter Identification Phase");
                            }
                        }
                        else
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                            testCase.TestResultObject.UpdateTestDesc("Unable to enter Negotiation Phase");
                        }
                    }
                    else
                    {
                        if (!(testCase.TestResultObject.TestResult == TestResult.PASS))
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                            testCase.TestResultObject.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " -> ValidateTest()" + exp);
            }
            return bRetVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstMsgEleData = new List<StatusMessageElement>();
            StatusMessageElement _StatMsgEle1 = new StatusMessageElement(MsgType.Config, false, 1,
                MsgDecodedEnum._0x08F0);
            _StatMsgEle1.strReceivedExpData = "Tester Sent Configuration Message";
            _StatMsgEle1.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            lstMsgEleData.Add(_StatMsgEle1);

            return new StatusMessage(lstMsgEleData, 1);
        }
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
    }
}
#endif
