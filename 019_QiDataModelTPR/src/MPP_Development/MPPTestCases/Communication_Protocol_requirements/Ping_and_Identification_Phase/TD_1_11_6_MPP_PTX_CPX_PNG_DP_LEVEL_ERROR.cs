/*
 * One ping-phase test case captures messages the same way as the power transfer cases, passing
 * Ping and 7 to startTestCase_MPP. Validation walks a chain: a Vrect average taken just before the
 * Signal Strength packet in the identification and configuration phase, then the reply to the
 * Configuration packet, then the reply to a BSUT_Power request in the following negotiation phase.
 * Each step runs only if the previous one found its packet and, for Vrect, was in range. A missing
 * packet or out-of-range Vrect ends the chain with an NT entry at that step.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Communication_Protocol_requirements.Ping_and_Identification_Phase
{
    /// <summary>
    /// Verifies Vrect at the second ping, the response to the Configuration packet and the GET[Error Status] response
    /// </summary>
    public class TD_1_11_6_MPP_PTX_CPX_PNG_DP_LEVEL_ERROR : QiDataModelTPR.iTestCase
    {
        #region IimplementMembers
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region Properties
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Constructor
        public TD_1_11_6_MPP_PTX_CPX_PNG_DP_LEVEL_ERROR()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region CPP_Methods
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil1 = CoilType.RX_PRU_Base;
                ObjComm.startTestCase_MPP(7, coil1, MPP_TestCase_Phase.Ping, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PTx_ON);
                ObjComm.Pol_UserInteractions(TestAction.RX_PRU_Base, coil1);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, coil1));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }

            return retVal;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retVal = false;
            try
            {

                var testPhaseMain = new QITestResult("TD_1_11_6 : Verify Identification Phase", 2);
                var test1 = new QITestResult("TD_1_11_6 : VrectPing2", 3);
                var test3 = new QITestResult("TD_1_11_6 : Vrect FSK-NAK after CFG Packet", 3);
                var test8 = new QITestResult("TD_1_11_6 : Verify  GET[Error Status] response", 3);



                // Searched from position 0 with no message type filter, unlike the negotiation
                // lookup further down, which starts at phID.index.
                var phID = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0);

                if (phID != null)
                {

                    // Takes the Signal Strength packet selected with argument 1 from the phase;
                    // its start time anchors the Vrect window.
                    var rx2 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(phID, MsgType.Signal_Strength, 1);

                    if (rx2 != null)
                    {

                        // Averages data channel 2 over a 0.003 window that starts 0.01 before
                        // rx2's start; the mapping calls below record this same window.
                        var vRect_Ping2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, rx2.dStartTime - 0.01, 0.003);


                        // The range is 8.5 inclusive to 13 exclusive: 8.5 and 12.99 pass, while
                        // 13.0 goes to the NT branch. Only a passing Vrect continues to the
                        // Configuration check.
                        if (vRect_Ping2 >= 8.5 && vRect_Ping2 < 13)
                        {
                            test1.UpdateTestResult(TestResult.PASS);

                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test1, rx2.GlobalPktIndex, rx2.dStartTime - 0.01, rx2.dStartTime - 0.01 + 0.003,"Measured vrect_ping2 is " +vRect_Ping2.FormatVolt());
                            testobj.AddTest(test1);

                            var qipackets = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(phID, MsgType.Configuration, 1);

                            if (qipackets != null)
                            {

                                // Finds the reply to the Configuration packet among the
                                // identification phase messages.
                                var rx4 = ObjComm.obj_MPPhelper.GetQImessageResponse(phID.qIMsgs, qipackets);

                                if (rx4 != null)
                                {
                                    // PASS only when the reply's msgType, cast to int, equals the
                                    // fixed code 0xAAE8; any other reply type is FAIL, but the
                                    // chain still continues.
                                    test3.UpdateTestResult((int)rx4.msgType == 0xAAE8 ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test3, rx4, "Response for Configuration packet at " + rx4.dStartTime.FormatTime());
                                    testobj.AddTest(test3);

                                    // Starting at phID.index with BSUT_Power as the expected type
                                    // makes this lookup read the negotiation phase that follows
                                    // identification.
                                    var qiBeforeNeg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, phID.index, 0, MsgType.BSUT_Power);
                                    if (qiBeforeNeg != null)
                                    {
                                        QIMsg neg;

                                        // Picks the BSUT_Power message whose Dig_Ping_state1ID
                                        // element matches 9.
                                        neg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiBeforeNeg.qIMsgs, MsgType.BSUT_Power, MsgDecodedEnum.Dig_Ping_state1ID, 9);

                                        if (neg != null)
                                        {

                                            var rxn = ObjComm.obj_MPPhelper.GetQImessageResponse(qiBeforeNeg.qIMsgs, neg);

                                            if (rxn != null)
                                            {

                                                // PASS when the reply's Dig_Ping_val_state1ID
                                                // decodes to exactly 1; any other value is FAIL.
                                                var val = rxn.iMsgElements.GetMsgElement(MsgDecodedEnum.Dig_Ping_val_state1ID).DecodedVal;

                                                test8.UpdateTestResult(val == 1 ? TestResult.PASS : TestResult.FAIL);

                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test8, rxn, "response for Get[ErrorStatus] at " + rxn.dStartTime.FormatTime());
                                                testobj.AddTest(test8);
                                            }
                                            else
                                            {
                                                test8.UpdateTestDesc("response for Get[ErrorStatus] was not found , verify & rerun");

                                                test8.UpdateTestResult(TestResult.NT);
                                                testobj.AddTest(test8);

                                            }

                                        }
                                        else
                                        {

                                            test8.UpdateTestDesc("Get[ErrorStatus] packet was not found , verify & rerun");
                                            test8.UpdateTestResult(TestResult.NT);
                                            testobj.AddTest(test8);


                                        }

                                    }
                                    else
                                    {

                                        test8.UpdateTestDesc("negphase was not found , verify & rerun");
                                        test8.UpdateTestResult(TestResult.NT);
                                        testobj.AddTest(test8);


                                    }


                                }
                                else
                                {
                                    test3.UpdateTestDesc("Response for Configuration packet was not found");
                                    test3.UpdateTestResult(TestResult.NT);
                                    testobj.AddTest(test3);
                                }

                            }
                            else
                            {
                                test3.UpdateTestDesc("configuration packet was not found, verify & rerun");
                                test3.UpdateTestResult(TestResult.NT);
                                testobj.AddTest(test3);
                            }

                        }
                        else
                        {

                            // An out-of-range Vrect is reported NT rather than FAIL, with the
                            // measured value still mapped, and none of the later checks run.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test1, rx2.GlobalPktIndex, rx2.dStartTime - 0.01, rx2.dStartTime - 0.01 + 0.003, "Measured vrect_ping2 is " + vRect_Ping2.FormatVolt());

                            test1.UpdateTestResult(TestResult.NT);
                            testobj.AddTest(test1);
                        }
                    }
                    else
                    {
                        testPhaseMain.UpdateTestDesc("Signal Strength Packet was not found in ID Phase, verify & rerun");
                        testPhaseMain.UpdateTestResult(TestResult.NT);
                        testobj.AddTest(testPhaseMain);
                    }

                }
                else
                {
                    testPhaseMain.UpdateTestDesc("ID Phase was not found, verify & rerun");
                    testPhaseMain.UpdateTestResult(TestResult.NT);
                    testobj.AddTest(testPhaseMain);
                }




            }
            catch (Exception ex)
            {
                // Unlike the power transfer cases, an exception here also adds an NT entry, so the
                // failure appears in the result tree and not only in the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateSubtest()" + ex);
                var testError = new QITestResult("TD_1_11_6 : Verify Identification Phase", 2);
                testError.UpdateTestDesc("Validation could not be completed, verify & rerun");
                testError.UpdateTestResult(TestResult.NT);
                testobj.AddTest(testError);
            }
            return retVal;
            #endregion
        }
    }
}
