/*
 * Runs a temperature test with a foreign object, given that thermomux temperature data is
 * available. RUN_Test configures the coil and starts the case, then waits for a stable power
 * transfer phase. Next it has the operator insert the object, waits two more periods while the
 * maximum temperature is tracked, and writes PASS or FAIL against the MaxTemp limit directly into
 * the result object. If the stable phase is never reached, the first NegotiatedPowerPacket and its
 * response are used to choose the INCOMPLETE message. ExecuteTestcase calls RUN_Test and then
 * stores the captured messages in a validation helper.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LordeLix;
using AppFrameWork;
using TelroTraTPR;
using static AppFrameWork.StaticHelpers;
using QiDataResultsModel;
using static QiDataModelTPR.ModuleHelperTPR;
using static LordeLix.QIHelper;
using static ElteNor.QIHelper;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Summary description for TD_10_2_6_MP_TX_FOD_OPERATE_FO_REACT_TC1
    /// </summary>
    public class TD_10_2_6_MP_TX_FOD_OPERATE_FO_REACT_TC1 : iTestCase
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets the test case.
        /// </summary>
        /// <value>
        /// The test case.
        /// </value>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// Gets or sets the object comm.
        /// </summary>
        /// <value>
        /// The object comm.
        /// </value>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Gets or sets the qi validation helpers.
        /// </summary>
        /// <value>
        /// The qi validation helpers.
        /// </value>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        #region Private Properties
        /// <summary>
        /// The object communicate
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// The test object private members.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// The qivalidation private members.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// itempvalues gets one maximum temperature per completed RUN_Test and is never cleared;
        /// iFWmsgCount is not changed in this class and is passed to every wait.
        /// </summary>
        List<double> itempvalues = new List<double>();
        int iFWmsgCount = 0;
        #endregion
        #region Public Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TD_10_2_6_MP_TX_FOD_OPERATE_FO_REACT_TC1"/> class.
        /// </summary>
        public TD_10_2_6_MP_TX_FOD_OPERATE_FO_REACT_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region Methods For ATP
        /// <summary>
        /// Executes the test case messages as per procedure.
        /// </summary>
        /// <returns>The bool flag</returns>
        public bool ExecuteTestcase()
        {
            bool iRetVal = false;
            int PingPhaseDelay = 0;
            // The probe prompt appears before the selection check, so it is shown even for an
            // unselected case, and its reply is not examined.
            WebUIMessageReply _toolWebUIMessageReply = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CommonHelper.IsSkip_testCase = false;
                CoilType coilname = CoilType.TPR_Coil12;
                // 80 is the MaxTemp limit; a reading must stay strictly below it to pass.
                RUN_Test(testCase.TestResultObject, coilname, 80);
                // The helper is added even when RUN_Test stopped early for lack of thermomux data.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QISubTest, CoilType.TPR_Coil12));
            }
            return iRetVal;
        }

        public bool ValidateTest()
        {
            bool iRetVal = false;
            return iRetVal;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool qValidate = false;
            try
            {
                QITestResult step1 = new QITestResult("TD_10_2_6 : ", 01);
               
                // This checks the instance's own helper list rather than the helper passed in;
                // step 1 is added whether or not the list is empty.
                if (qIvalidationhelpers.Count > 0)
                {
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.UpdateTestDesc(("Could not capture complete messages, verify setup and re-run"), -1);
                }
                qITest.AddTest(step1, true);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + "-> ValidateTest()" + e);
            }
            return qValidate;
        }
        #endregion 


        /// <summary>
        /// Returns true only when thermomux temperature data is unavailable; every other outcome
        /// returns false, and the verdict is written into qITestResult.
        /// </summary>
        public bool RUN_Test(QITestResult qITestResult, CoilType coil, int MaxTemp)
        {
            bool stop = false;
            List<MeasurementChannels> QITESTERmeasurementChannels = new List<MeasurementChannels> { MeasurementChannels.Trms, MeasurementChannels.IrmsX, MeasurementChannels.IrmsY, MeasurementChannels.IrmsZ, MeasurementChannels.WFreqMP, MeasurementChannels.Temp_die };
            // The real-time data manager is reset before Start_Service, so streaming begins from a
            // fresh state.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, QITESTERmeasurementChannels, true, (int)TestParams.TD_10_2_6_ThermalProtectionFromForeignObject_OperationFO_Reaction_MP_TX_FOD);

            // Both the temperature stream flag and the temperature data flag must be set;
            // otherwise nothing is configured and the case ends INCOMPLETE.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                QIHelper.IsFODTestEnabled = false;                
                FWAppObj.FWHost.ShowMessage("Place the TPR#7 coil along with FO#3 such the Foreign Object is located at maximum offset position i.e FOpos= Offset_max, let it enter Power Transfer phase", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // Maximum-temperature tracking is switched on here and off at 410, and
                // MaxTemperatureValue is read after that.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                ObjComm.StartTestCase_V_1_3(6, coil, SectionID.SectionIDMPP, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 335, true, 0.0);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // The operator is only asked to insert the foreign object if this wait succeeds; a
                // failed wait leads to the diagnosis in the else branch.
                if (ObjComm.waitforvalidMsgsFOD_StablePT_Phase(10, ObjComm.QITimingParameters._5_MinutesDelay, iFWmsgCount, AddStatusMsgs(), true))
                {
                    FWAppObj.FWHost.ShowMessage("Without lifting the TPR, quickly insert the Foreign Object between the Power Transmitter Product such that the Foreign Object is centered with the coil of the TPR and click okay",
                      FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    // The two waits run one after the other with different delays, and their
                    // results are not checked. An over-temperature stop is detected afterwards
                    // through ModuleHelperTPR.fodReachedMaxTemp.
                    ObjComm.waitforvalidMsgsFOD_detach(10, ObjComm.QITimingParameters._2_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 600, MaxTemp);
                    ObjComm.waitforvalidMsgsFOD_detach(10, ObjComm.QITimingParameters._30SecondsDelay, iFWmsgCount, AddStatusMsgs(), 600, MaxTemp);
                    
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;

                    double TMaxvalue = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                    itempvalues.Add(TMaxvalue);
                    if (ModuleHelperTPR.fodReachedMaxTemp)
                    {
                        // The shared flag is cleared before it is reported, so the next run does
                        // not inherit the forced stop.
                        ModuleHelperTPR.fodReachedMaxTemp = false;
                        qITestResult.UpdateTestResult(TestResult.FAIL);
                        qITestResult.UpdateTestDesc(string.Format("Tester Force stopped Testcase due to reading high temperature ({0}°C)", FWAppObj.FWHost.RTDataManager.MaxTemperatureValue), -1);
                    }
                    else
                    {
                        // The comparison is strict: with MaxTemp 80, a reading of 79.9 passes and
                        // 80.0 fails.
                        if (TMaxvalue < MaxTemp)
                            qITestResult.UpdateTestResult(TestResult.PASS);
                        else
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                        // "##.###" drops trailing zeros and a leading zero, so 79.250 prints as
                        // "79.25" and 0.5 as ".5".
                        qITestResult.UpdateTestDesc("FO's temperature is :" + TMaxvalue.ToString("##.###") + " °C, Spec Limit is [ <" + MaxTemp.ToString() + " °C]", -1);
                    }
                }
                else
                {
                    // Only the first NegotiatedPowerPacket in the stream list is examined. A NAK
                    // response gets its own message, while any other response or no packet at all
                    // gives the same power transfer message; all three outcomes are INCOMPLETE.
                    QIMsg foreignobjectstats = ObjComm.m_StrmSrv.QiMsgList.Find(x => x.msgType == MsgType.NegotiatedPowerPacket);
                    if (foreignobjectstats != null)
                    {
                        QIMsg res = ObjComm.objhelper.GetImmediateQImsg(ObjComm.m_StrmSrv.QiMsgList, foreignobjectstats, false, MsgDecodedEnum.ResponsePacketType);
                        if (res != null && res.msgType == MsgType.NAK)
                        {
                            qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                            qITestResult.UpdateTestDesc("Power Transmitter responded NAK for FOD status Message", -1);
                        }
                        else
                        {
                            qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                            qITestResult.UpdateTestDesc("Power Transmitter unable to enter Power transfer phase with sequence of 10 CE -1,0,+1 values", -1);
                        }
                    }
                    else
                    {
                        qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                        qITestResult.UpdateTestDesc("Power Transmitter unable to enter Power transfer phase with sequence of 10 CE -1,0,+1 values", -1);
                    }
                }
                // The service is stopped exactly once on each path, here or in the else branch.
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // This is the only path that sets stop to true, and it also stops the service
                // before recording INCOMPLETE.
                stop= true;                
                ObjComm.Stop_Service(testCase.TestId);                
                qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.", -1);
            }
            return stop;
        }

        /// <summary>
        /// A new StatusMessage is built on each call and passed to each wait. It holds one
        /// Control_Error element whose two texts cover communication with the BSUT being
        /// established or not yet established.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messageElementList = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.ResponsePacketType);
            statusMessageElement1.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            messageElementList.Add(statusMessageElement1);
            return new StatusMessage(messageElementList);
        }
    }
}
