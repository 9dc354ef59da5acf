/*
 * Runs a reactive foreign-object temperature test. The test receiver and object are placed with
 * the object at maximum offset; after power transfer is stable, the operator inserts the object
 * centred under the receiver coil. The tester then waits two minutes and then thirty seconds while
 * tracking peak temperature against an 80 °C limit. There is a single run with no re-runs, and the
 * capture service uses the plain TestId. ExecuteTestcase returns false whatever RUN_Test reports,
 * so the verdict is carried only by the QITestResult. ValidateSubTest attaches an empty child
 * result and marks the parent INCOMPLETE only when no validation helper was collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    public class MP_TX_FOD_OPERATE_FO_REACT_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRetValue = false;
            // Shown before the selection check, so the prompt appears even when the test case is
            // not selected.
            WebUIMessageReply dr1 = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", "", "",
              MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CommonHelper.IsSkip_testCase = false;
                CoilType coiltype = CoilType.TPRTx_7TurnWithSGICE1_coil_C1;
                // The 80 is the temperature limit in °C. The return value is not kept, so
                // ExecuteTestcase still returns false.
                RUN_Test(testCase.TestResultObject, coiltype, 80);
                // Stores the captured messages with the same coil; ValidateSubTest only checks
                // whether any were stored.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.Negotiation, CoilType.TPRTx_7TurnWithSGICE1_coil_C1));
            }
            return bRetValue;
        }

        public override bool ValidateTest()
        {
            bool bRetValue = false;
            return bRetValue;

        }

        /// <summary>
        /// Creates a child result named from the spec test ID. When helpers exist, the parent is
        /// left unchanged; otherwise it is marked INCOMPLETE. The child is attached in both cases,
        /// and the method returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetValue = false;
            try
            {
                QITestResult qITestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : ", 1);
                if (qIvalidationhelpers.Count > 0)
                {
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }

                qITest.AddTest(qITestResult, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Live, testCase.TestId + "-> ValidateTest()" + ex);
            }
            return bRetValue;
        }
        int iFWmsgCount = 0;
        /// <summary>
        /// A field rather than a local, so readings build up across RUN_Test calls on the same
        /// instance.
        /// </summary>
        private List<double> itempvalues = new List<double>();
        public bool RUN_Test(QITestResult qITestResult, CoilType coil, int MaxTemp)
        {
            bool bRetValue = false;
            List<MeasurementChannels> l_OptChList = new List<MeasurementChannels>() { MeasurementChannels.Temperature_Channel1, MeasurementChannels.Temperature_Channel2, MeasurementChannels.Temperature_Channel_3, MeasurementChannels.Temperature_Channel_4, MeasurementChannels.AmbientTemperature_Channel_1, MeasurementChannels.AmbientTemperature_Channel_3 };
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, l_OptChList);

            // Both streaming flags must be true after the service starts; otherwise the capture is
            // stopped and the result is INCOMPLETE with a return of true.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                QIHelper.IsFODTestEnabled = false;
                FWAppObj.FWHost.ShowMessage("Place the TPR#7 coil along with FO#3 such the Foreign Object is located at maximum offset position i.e FOpos= Offset_max, let it enter Power Transfer phase", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                // Peak tracking starts after the placement prompt and before the test sequence, so
                // the maximum covers the whole power transfer.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.StartTestCase_V_1_3(6, coil, AppFrameWork.SectionID.Section_5_1_SPP_Establishment_Tx, true);
                // Unlike the multi-range table in the critical test, a single received-power value
                // of 335 is configured here.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 335, true);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);


                // If the stable phase is not reached within five minutes, RUN_Test runs the
                // ACK/NAK diagnosis and the result is INCOMPLETE.
                if (ObjComm.waitforvalidMsgsFOD_StablePT_Phase(10, ObjComm.QITimingParameters._5_MinutesDelay, iFWmsgCount, AddStatusMsgs(), true))
                {
                    FWAppObj.FWHost.ShowMessage("Without lifting the TPR, quickly insert the Foreign Object between the Power Transmitter Product such that the Foreign Object is centered with the coil of the TPR and click okay", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                    // The two detach waits run back to back, for two minutes and then thirty
                    // seconds. Their return values are not read, so the verdict depends only on
                    // the over-temperature flag and the peak reading.
                    ObjComm.waitforvalidMsgsFOD_detach(10, ObjComm.QITimingParameters._2_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, MaxTemp);
                    ObjComm.waitforvalidMsgsFOD_detach(10, ObjComm.QITimingParameters._30SecondsDelay, iFWmsgCount, AddStatusMsgs(), 600, MaxTemp);
                    // Tracking is switched off before the read, so the value below is the peak up
                    // to this point.
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                    double itemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                    itempvalues.Add(itemp);

                    // The over-temperature flag takes priority and is cleared for later runs. Its
                    // description reports MaxTemperatureValue directly.
                    if (ModuleHelperTPR.fodReachedMaxTemp)
                    {
                        ModuleHelperTPR.fodReachedMaxTemp = false;
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_DetectionTime, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), FWAppObj.FWHost.RTDataManager.MaxTemperatureValue, Measurement_Unit.Celcius, Measurement_Unit_Prefix.U_Micro));
                    }
                    else
                    {
                        // The comparison is strict, so 79.9 passes and 80.0 fails.
                        if (itemp < MaxTemp)
                        {
                            qITestResult.UpdateTestResult(TestResult.PASS);
                        }
                        else { qITestResult.UpdateTestResult(TestResult.FAIL); }
                        qITestResult.UpdateTestDesc("FO's temperature is :" + itemp.ToString("##.###") + " °C" + ", Spec Limit is [ <" + MaxTemp + " °C]");
                        // As in the forced-stop case, the detection-time value is the first
                        // captured message's start time.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.FOD_DetectionTime, ObjComm?.m_StrmSrv?.QiMsgList?.First()?.dStartTime.ToString(), itemp, Measurement_Unit.Celcius, Measurement_Unit_Prefix.U_Micro));

                    }
                }
                else
                {
                    // Finds the first Start_Power_Transfer_ACK, then the next message decoded as
                    // Rx_FOD_Status. Only a FOD_Status_NAK gives the NAK description; every path
                    // here ends INCOMPLETE.
                    QIMsg qIMsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.Start_Power_Transfer_ACK);
                    if (qIMsg != null)
                    {
                        QIMsg sPT_msg = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, qIMsg, false, MsgDecodedEnum.Rx_FOD_Status);
                        if (sPT_msg != null && sPT_msg.msgType == MsgType.FOD_Status_NAK)
                        {
                            qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                            qITestResult.UpdateTestDesc("Power Transmitter responded NAK for FOD status Message");
                        }
                        else
                        {
                            qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                            qITestResult.UpdateTestDesc("Power Transmitter unable to enter Power transfer phase with sequence of 10 CE -1,0,+1 values");
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                        qITestResult.UpdateTestDesc("Power Transmitter unable to enter Power transfer phase with sequence of 10 CE -1,0,+1 values");
                    }
                }
                // Runs after both the stable and unstable outcomes, stopping the capture started
                // under the same TestId.
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                bRetValue = true;
                ObjComm.Stop_Service(testCase.TestId);
                qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
            }
            return bRetValue;
        }

        /// <summary>
        /// Builds a new one-element Rx_Fod_Status expectation with operator texts on every call;
        /// each of the three wait calls gets its own instance.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> l_StatusMessageElement = new List<StatusMessageElement>();
            StatusMessageElement l_test4 = new StatusMessageElement(MsgType.Rx_Fod_Status, false, 1, MsgDecodedEnum.Rx_FOD_Status);
            l_test4.strReceivedExpData = "Tester established Communication with BSUT.";
            l_test4.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            l_StatusMessageElement.Add(l_test4);
            StatusMessage dictionary_Ack = new StatusMessage(l_StatusMessageElement, 1);
            return dictionary_Ack;
        }
    }
}
