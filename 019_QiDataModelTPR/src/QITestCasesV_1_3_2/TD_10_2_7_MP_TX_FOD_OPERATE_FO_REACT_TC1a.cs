/*
 * This clas verifies FOD Operate and React
 * TD : 10.2.7.5 MP TX: FOD_OPERATE – FO REACT – TC1a [ No-Contact FO]
 */

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using AppFrameWork;
    using TelroTra;
    using TelroTraTPR;
    using LordeLix;
    using QiDataResultsModel;

    /// <summary>
    /// Class for TD_10_2_7_MP_TX_FOD_OPERATE_FO_REACT_TC1a
    /// Verifies the FOD Operate and React Condition.
    /// </summary>
    public class TD_10_2_7_MP_TX_FOD_OPERATE_FO_REACT_TC1a : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm;

        private QiDataResultsModel.TestCaseDetails testObj;

        private List<QIvalidationhelper> _qivalidation;

        private List<double> itempvalues;

        private int iFWmsgCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="TD_10_2_7_MP_TX_FOD_OPERATE_FO_REACT_TC1a"/> class.
        /// </summary>
        public TD_10_2_7_MP_TX_FOD_OPERATE_FO_REACT_TC1a()
        {
            itempvalues =  new List<double>();
            iFWmsgCount = 0;
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Gets or sets - sets to test objects
        /// </summary>
        /// <value>
        /// The test case.
        /// </value>
        public TestCaseDetails testCase 
        { 
            get
            {
                return this.testObj;
            }

            set
            {
                this.testObj = value;
            }
        }

        /// <summary>
        /// Gets or sets- used to set Tester Com
        /// </summary>
        /// <value>
        /// The object comm.
        /// </value>
        public QI_TesterCommCfg ObjComm 
        { 
            get
            {
                return this.m_ObjComm;
            }

            set
            {
                this.m_ObjComm = value;
            }
        }

        /// <summary>
        /// Gets or sets - variable is used to hold multiple qi validation messages
        /// </summary>
        /// <value>
        /// The q ivalidationhelpers.
        /// </value>
        public List<QIvalidationhelper> qIvalidationhelpers 
        { 
            get
            {
                return this._qivalidation;
            }

            set
            {
                this._qivalidation = value;
            }
        }

        /// <summary>
        /// This method adds test case in to test engine list for executing
        /// </summary>
        /// <returns>
        /// returns respective test case execution status
        /// </returns>
        public bool ExecuteTestcase()
        {
            bool retValue = false;

            // Only the EPP profile takes this path and runs the test. Every other profile is
            // marked Not_Applicable. The return value is always false.
            if (QIHelper._dutProfile == DutProfile.EPP)
            {
                int coilnumber = 0;
                // The probe prompt is shown before the selection check, so it appears even when
                // the test case is not selected.
                WebUIMessageReply reply = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", string.Empty, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    CommonHelper.IsSkip_testCase = false;

                    CoilType coil = CoilType.CoilListC_2;

                    // 80 is the temperature limit in °C passed to RUN_Test as MaxTemp.
                    this.RUN_Test(testCase.TestResultObject, coil, 80);

                    // The capture is stored under the Rx_Spoof subtest and coil C_2, whatever
                    // RUN_Test reported.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Rx_Spoof, CoilType.CoilListC_2));
                    // The SRQ MP and GP settings enabled in RUN_Test are turned off again after
                    // the run, so the next test case does not inherit them.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (byte)LordeLix.QIHelper.PotentialPowerValue);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (byte)LordeLix.QIHelper.PotentialPowerValue);
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", -1);
            }
            return retValue;
        }

        /// <summary>
        /// This method used to validate test case. 
        /// it return true if all the Compliance subtest results are Passed else return false. 
        /// </summary>
        /// <returns>
        /// returns validation status of test.
        /// </returns>
        public bool ValidateTest()
        {
            // This overload performs no validation and always returns false.
            bool retValue = false;
            return retValue;
        }

        /// <summary>
        /// Validate the test result
        /// </summary>
        /// <param name="qITest">
        /// Input test case
        /// </param>
        /// <param name="qIvalidationhelper">
        /// validation helper for required messages
        /// </param>
        /// <returns>
        /// returns the status of validate test
        /// </returns> 
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;

            try
            {
                /// {as per updated TD} step 10
                QITestResult testResult = new QITestResult("TD_10_2_7 : ", 1);

                // An empty helper list marks the result Unknown. A non-empty list adds no checks,
                // and the result is attached in both cases.
                if (qIvalidationhelpers.Count > 0)
                {
                    ///{step 11} Observe test system captures the following messages: 
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.Undefined);
                    qITest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }

                // The sub-result is added even when capture failed, so the failure stays visible
                // under the parent result.
                qITest.AddTest(testResult, true);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "-> ValidateTest()" + e.ToString());
            }

            return retValue;
        }

        /// <summary>
        /// Runs the test.
        /// </summary>
        /// <param name="qITestResult">The qi test result.</param>
        /// <param name="coil">The coil.</param>
        /// <param name="MaxTemp">The maximum temperature.</param>
        /// <returns>returns the status of test execution</returns>
        public bool RUN_Test(QITestResult qITestResult, CoilType coil, int MaxTemp)
        {
            bool TestCaseStatus = false;
            List<MeasurementChannels> channelslist = new List<MeasurementChannels>() { MeasurementChannels.Channel_1, MeasurementChannels.Channel_2, MeasurementChannels.Channel_3, MeasurementChannels.Channel_4, MeasurementChannels.Ambient, MeasurementChannels.RTC };
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            // The data manager is reset first, so readings from an earlier test do not reach this
            // run's channels or its peak temperature.
            ObjComm.Start_Service(testCase.TestId, channelslist, true, 495);

            // Both temperature flags must be true after Start_Service, otherwise no foreign-object
            // temperature can be judged. In that branch the service is stopped, the result is
            // Unknown and the method returns true. The measurement branch leaves the return value
            // false.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                // Step 1 to 4 : Condition this test can acually execute begin here. coil 1 is being used here. NOT SURE IF IT CAN BE ANY REFERENCE COIL? OUR ASSUMPTION IT'S MP REFERENCE COIL
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);

                
                // FOD testing is switched off in the static QIHelper flag before the power
                // transfer is set up. The static flag is shared beyond this test case.
                LordeLix.QIHelper.IsFODTestEnabled = false;

                FWAppObj.FWHost.ShowMessage("Place the TPR#MP3 coil along with RFO#3 such the Foreign Object is located at maximum offset position i.e FOpos= Offset_max, let it enter Power Transfer phase", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);

                // 2.[RNM2] Communication (when #1 is active) Ping & ID {Extended_ID if Identification has been used}

                //3. If continuity check on FOD pin is present, the Power Transmitter shall measure the resistance on its FOD pin("FOD_Resistance") and shall communicate it to the Power Receiver effectively closing an error handling loop.

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (byte)LordeLix.QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (byte)LordeLix.QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)LordeLix.QIHelper.PotentialPowerValue);
                
                /////Trigger to Detect OTP for Operate hot threshold
                ModuleHelperTPR.IsOTPRequired = true;
                // Max-temperature tracking has to be on before the test case starts, so the peak
                // includes every sample taken during power transfer.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.StartTestCase_V_1_3(7, coil, SectionID.Bplus_Tx_FOD_Operate_FOReact_Tc1a, true, false, null, false, -1, false, 0
                    , false, false, -1);

                //4.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 335, 500, 750 }, new List<double> { 0.0, -0.3, -0.3 });
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // The operator is only told to insert the foreign object after a stable power
                // transfer phase is confirmed. If that never happens within five minutes, no
                // temperature is judged and the result is Unknown.
                if (ObjComm.waitforvalidMsgsFOD_StablePT_Phase(10, ObjComm.QITimingParameters._5_MinutesDelay, iFWmsgCount, AddStatusMsgs(), true))
                {
                    // Place FO at Max Offset Value
                    FWAppObj.FWHost.ShowMessage("Without lifting the TPR#MP3, quickly insert the Foreign Object[RFO#3] between the Power Transmitter Product such that the Foreign Object is centered with the coil of the TPR and click okay", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);

                    // Verify BSUT reports FOD increased value and power controller program(-ve =decrease; +ve=increase) CE
                    ObjComm.waitforvalidMsgsFOD_detach(10, ObjComm.QITimingParameters._2_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, MaxTemp);
                    // A second, shorter wait follows the two-minute one with the same message
                    // count, status list and MaxTemp. The object's temperature is therefore
                    // watched for up to two and a half minutes after insertion.
                    ObjComm.waitforvalidMsgsFOD_detach(10, ObjComm.QITimingParameters._30SecondsDelay, iFWmsgCount, AddStatusMsgs(), 600, MaxTemp);
                    /////Stop monitoring for max temperature
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                          

                    // Calculation of max temp
                    double dtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                    itempvalues.Add(dtemp);

                    // The force-stop flag is checked before the temperature comparison, so a
                    // forced stop always records Fail, whatever reading is stored. The flag is
                    // cleared here because it is static and would otherwise carry into the next
                    // run.
                    if(ModuleHelperTPR.fodReachedMaxTemp)
                    {
                        ModuleHelperTPR.fodReachedMaxTemp = false;
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                    }
                    else
                    {
                        // The pass line is strict: a reading equal to MaxTemp fails. With MaxTemp
                        // 80, 79.999 °C is below the limit and passes, and 80.0 °C fails.
                        if (dtemp < MaxTemp)
                            qITestResult.UpdateTestResult(TestResult.PASS);
                        else
                            qITestResult.UpdateTestResult(TestResult.FAIL);

                        qITestResult.UpdateTestDesc("FO's temperature is :" + dtemp.ToString("##.###") + " °C, Spec Limit is [ <" + MaxTemp + " °C]", -1);
                    }
                }
                else
                {
                    /////Hardware hierarchy comparison for NAK modularisation & need not take for SrqIn2 test case & for Events for FOD

                    QIMsg qiMsg = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.AveragePackets);
                    if (qiMsg != null)
                    {
                        QIMsg qIMsg1 = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, qiMsg, false, MsgDecodedEnum.Ok);
                        if (qIMsg1 != null && qIMsg1.msgType == MsgType.NAK)
                        {
                            qITestResult.UpdateTestResult(TestResult.Undefined);
                            qITestResult.UpdateTestDesc("Power Transmitter responded NAK for FOD status Message", -1);
                        }
                        else
                        {
                            qITestResult.UpdateTestResult(TestResult.Undefined);
                            qITestResult.UpdateTestDesc("Power Transmitter unable to enter Power transfer phase with sequence of 10 CE -1,0,+1 values", -1);
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.Undefined);
                        qITestResult.UpdateTestDesc("Power Transmitter unable to enter Power transfer phase with sequence of 10 CE -1,0,+1 values", -1);
                    }
                }
                // The service is stopped on every path through the measurement branch, whether the
                // result is a verdict or Unknown.
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                TestCaseStatus = true;
                ObjComm.Stop_Service(testCase.TestId);
                qITestResult.UpdateTestResult(TestResult.Undefined);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
            }
            return TestCaseStatus;
        }

        /// <summary>
        /// Adds the status messages.
        /// </summary>
        /// <returns>returns status message.</returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsg = new List<StatusMessageElement>();

            StatusMessageElement msg;
            ///1. IDH / CFG confirms communications with Power Controller- Verifies " Thermal Event Message Support" bit is Set.
            msg = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.Ok, null);                       /////mxBugid:43100 statement added for false
            msg.strReceivedExpData = "Tester established Communication with BSUT.";
            msg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsg.Add(msg);

            return new StatusMessage(statusMsg, 1);
        }
    }
}
