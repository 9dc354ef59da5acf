/*
 * Runs one test case against a tester and grades what it captured. ExecuteTestcase configures the
 * tester, has the operator place the coil, waits for traffic and stores the captured messages in a
 * validation helper. The ValidateTest overload then reads that helper to grade four steps: entry
 * into the calibration phase, the response to an SRQ/en packet in the thermal phase before it, the
 * ACK to an RP/2 packet, and the time between those two responses. ExecuteTestcase must run first,
 * because ValidateTest() only grades the first helper in qIvalidationhelpers and marks the case
 * INCOMPLETE when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a class provides routines to support test case
    /// </summary>
    public class TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a : iTestCase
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
        #endregion

        #region Public Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a"/> class.
        /// </summary>
        public TD_10_2_5_MP_TX_FOD_CALIBRATE_FO_ABSENT_TC1a()
        {
            // The helper list starts empty, so ValidateTest() can tell whether ExecuteTestcase
            // captured anything.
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
            // The service starts before the selection check, and the disable and Stop_Service
            // calls after the if block run in either case, so an unselected case still opens and
            // closes the service.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)TestParams.TD_10_2_5_ThermalProtectionFromForeignObject_CalibrateMP_TX_FOD);
            // Only a selected case configures hardware and captures messages; otherwise no helper
            // is added and ValidateTest() reports INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil type goes to CoilSelection, StartTestCase_V_1_3 and the stored
                // helper, so a change here has to stay consistent across all three.
                CoilType type = CoilType.TPR_7;
                // Earlier test state is cleared before the coil and its parameters are set, so
                // settings from a previous case do not carry into this one.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(type, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(false, 10);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.SetPotentialPower((byte)QIHelper.PotentialPowerValue);
                // SRQ for MP and GP is enabled here with the same power value used just above, and
                // both are disabled again after the if block.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(true, (byte)QIHelper.PotentialPowerValue);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(true, (byte)QIHelper.PotentialPowerValue);
                QIHelper.IsFODTestEnabled = false;
                ObjComm.StartTestCase_V_1_3(5, type, SectionID.SectionIDMPP, true);
                // The modal prompt blocks until the operator clicks OK, so the coil action and the
                // message wait only start once the coil and spacer are in place.
                FWAppObj.FWHost.ShowMessage("Place the coil along with 1.5mm spacer on the BSUT and click ok", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                ObjComm.HwCoilAction(testCase.TestCaseEnum);
                // Getupdatedmsgs on the next line takes whatever was collected by the end of this
                // wait.
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount);
                // One helper is added for each run, but ValidateTest() only reads index 0, so
                // extra runs on the same instance add helpers that are never graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QISubTest, type));
            }
            // These calls undo the SRQ enables from the selected branch and come before
            // Stop_Service.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQMP(false, (byte)QIHelper.PotentialPowerValue);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigSRQGP(false, (byte)QIHelper.PotentialPowerValue);
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return iRetVal;
        }
        /// <summary>
        /// Validation on Communication messages.
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool iRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload writes its step results into TestResultObject; its own return value
                // is passed through unchanged.
                iRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result object's current TestResult is re-applied after the overload has
                // added its steps.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No captured helper, for example because the case was not selected, gives
                // INCOMPLETE plus a rerun hint and no step entries.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return iRetVal;
        }

        /// <summary>
        /// Step entries are added in the order 1, 3, 2, 4. If the calibration phase is missing,
        /// only step 1 is recorded, as INCOMPLETE. If the thermal phase before it is missing, step
        /// 2 is INCOMPLETE and step 4 is not added. Exceptions are logged, and qValidate stays
        /// false on every path.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool qValidate = false;
            try
            {
                QITestResult step1 = new QITestResult("TD_10_2_5 : Verify Calibration Phase", 01);
                QITestResult step2 = new QITestResult("TD_10_2_5 : Verify SRQ/en data packet", 02);
                QITestResult step3 = new QITestResult("TD_10_2_5 : Verify RP/2 data packet", 03);
                QITestResult step4 = new QITestResult("TD_10_2_5 : Measure T_calibrate", 04);
                // Looks for a calibration phase that contains a received power packet whose
                // decoded Received_Power_Value is 2; null means none was found.
                QIPhaseControl calibratephase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.ReceivedPowerPacket, 2, MsgDecodedEnum.Received_Power_Value);
                if (calibratephase != null)
                {
                    // Step 1 is tied to the first message of the phase, with its start time used
                    // for both timing arguments.
                    Map_TestResult_Index_Timing(step1, calibratephase.qIMsgs.First().GlobalPktIndex, calibratephase.qIMsgs.First().dStartTime, calibratephase.qIMsgs.First().dStartTime);
                    step1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(step1, true);
                    QIMsg RP_33 = null;
                    QIMsg SrqEnRes = null;
                    QIMsg ACK_RP2 = null;
                    // Step -2 :Get the RP/2 packet
                    QIMsg RP2_packet = ObjComm.objhelper.GetExpectedQIMessage(calibratephase.qIMsgs, MsgType.ReceivedPowerPacket, MsgDecodedEnum.Received_Power_Value, 2);
                    // This lookup only decides between the search below and the "unable to send"
                    // message; the ACK itself comes from the loop.
                    if (RP2_packet != null)
                    {
                        // Step - 4   Check the responses for RP/2 packets
                        List<QIMsg> listofforeign = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(calibratephase.qIMsgs, MsgType.ReceivedPowerPacket);
                        // Takes the first received power packet with value 2 whose response is an
                        // ACK. For example, with packets [value 2 answered by NAK, value 2
                        // answered by ACK], the second packet's ACK is used.
                        foreach (var msg in listofforeign)
                        {
                            var decodedEle = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Received_Power_Value);
                            if (decodedEle.DecodedVal == 2)
                            {
                                RP_33 = ObjComm.objhelper.GetQImessageResponse(calibratephase.qIMsgs, msg, MsgDecodedEnum.ResponsePacketType);    // Get the response packet
                                if (RP_33 != null && RP_33.msgType == MsgType.ACK)
                                {
                                    ACK_RP2 = RP_33;
                                    break;
                                }
                            }
                        }

                        // Step 3 is either PASS or INCOMPLETE; a missing ACK never makes it FAIL.
                        if (ACK_RP2 != null)
                        {
                            step3.UpdateTestResult(TestResult.PASS);
                            step3.UpdateTestDesc("Response generated for RP/2 data packet at " + ACK_RP2.dStartTime.FormatTime(Units.mS) + " is " + ACK_RP2.msgType.ToString(), -1);
                            Map_TestResult_Index_Timing(step3, ACK_RP2.GlobalPktIndex, ACK_RP2.dStartTime, ACK_RP2.dStartTime);
                            qITest.AddTest(step3, true);
                        }
                        else
                        {
                            step3.UpdateTestResult(TestResult.INCOMPLETE);
                            step3.UpdateTestDesc("No ACK response is generated for RP/2 data packet ", -1);
                            qITest.AddTest(step3, true);
                        }
                    }
                    else
                    {
                        step3.UpdateTestDesc("Tester unable to send RP/2 data packet, Verify the setup and rerun", -1);
                        step3.UpdateTestResult(TestResult.INCOMPLETE);
                        qITest.AddTest(step3, true);
                    }
                    //Step -1 :Get the MPP_Operating_Phase
                    QIPhaseControl MPP_Operating_Phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.ThermalPhase, calibratephase.index);
                    if (MPP_Operating_Phase != null)
                    {
                        // Step -2 :Get the SRQ/en packet:Health_En_Packet
                        QIMsg Health00En_packet = ObjComm.objhelper.GetExpectedQIMessage(MPP_Operating_Phase.qIMsgs, MsgType.SpecificationRevisionResponseExtended, MsgDecodedEnum.Health, 00);
                        if (Health00En_packet != null)
                        {
                            // Step -3 Expect Response for SRQ/en previours packet
                            SrqEnRes = ObjComm.objhelper.GetQImessageResponse(MPP_Operating_Phase.qIMsgs, Health00En_packet, MsgDecodedEnum.ResponsePacketType);
                            if (SrqEnRes != null)
                            {
                                // Any response other than an ACK makes step 2 FAIL, while no
                                // response at all makes it INCOMPLETE.
                                if (SrqEnRes.msgType == MsgType.ACK)
                                    step2.UpdateTestResult(TestResult.PASS);
                                else
                                    step2.UpdateTestResult(TestResult.FAIL);
                                Map_TestResult_Index_Timing(step2, SrqEnRes.GlobalPktIndex, SrqEnRes.dStartTime, SrqEnRes.dStartTime);
                                step2.UpdateTestDesc("Response generated for SRQ/en data packet at " + SrqEnRes.dStartTime.FormatTime(Units.mS) + " is " + SrqEnRes.msgType.ToString(), -1);
                                qITest.AddTest(step2, true);
                            }
                            else
                            {
                                step2.UpdateTestResult(TestResult.INCOMPLETE);
                                step2.UpdateTestDesc("No response generated for SRQ/en data packet", -1);
                                qITest.AddTest(step2, true);
                            }
                        }
                        else
                        {
                            step2.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun", -1);
                            step2.UpdateTestResult(TestResult.INCOMPLETE);
                            qITest.AddTest(step2, true);
                        }

                        // Step - 7 Calculate Calibrate T_Calibrate timings
                        QIProtocolTimeParams QITimingParameters = new QIProtocolTimeParams();
                        double DTCalibrate = 0;
                        // Needs both the RP/2 ACK and an SRQ/en response of any type, so
                        // T_calibrate can be measured even when step 2 failed on a non-ACK
                        // response.
                        if (ACK_RP2 != null && SrqEnRes != null)
                        {
                            // The stop times of the two responses are subtracted. For example,
                            // with the SRQ/en response stopping at 1200 and the ACK at 1450, the
                            // result is 250, compared against
                            // ObjComm.QITimingParameters.t_Calibrate. A value equal to the limit
                            // passes because the comparison is strictly greater than.
                            DTCalibrate = ACK_RP2.dStopTime - SrqEnRes.dStopTime;
                            if (DTCalibrate > ObjComm.QITimingParameters.t_Calibrate)
                                step4.UpdateTestResult(TestResult.FAIL);
                            else
                                step4.UpdateTestResult(TestResult.PASS);
                            step4.UpdateTestDesc("Measured T_calibrate is " + DTCalibrate.FormatTime(Units.mS), -1);
                            qITest.AddTest(step4, true);
                        }
                        else
                        {
                            step4.UpdateTestResult(TestResult.INCOMPLETE);
                            step4.UpdateTestDesc("Unable to measure T_calibrate", -1);
                            qITest.AddTest(step4, true);
                        }
                    }
                    else
                    {
                        // Without the thermal phase, step 2 is recorded as INCOMPLETE and step 4
                        // is skipped entirely.
                        step2.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun", -1);
                        step2.UpdateTestResult(TestResult.INCOMPLETE);
                        qITest.AddTest(step2, true);
                    }
                }
                else
                {
                    // If the calibration phase is missing, only step 1 is recorded, so steps 2 to
                    // 4 have no entries at all.
                    step1.UpdateTestDesc("BSUT couldnot enter into Calibration phase, Verify the setup and rerun", -1);
                    step1.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.AddTest(step1, true);
                }
            }
            catch (Exception e)
            {
                // Any exception is logged at Info level with the test id, and no step records the
                // failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + "-> ValidateTest()" + e);
            }
            return qValidate;
        }
        #endregion
    }
}
