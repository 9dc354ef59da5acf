/*
 * Runs one negotiation-phase test against a TPT coil and grades the captured Qi traffic.
 * ExecuteTestcase always starts and stops the service around the run, and only for a selected test
 * it starts the negotiation section, waits for messages and stores a validation helper built from
 * them. ValidateTest reads the first stored helper, finds the negotiation-phase messages and the
 * SRQ/en request in them, and turns the type of reply into a PASS, FAIL or Error sub-result added
 * to the test result. ExecuteTestcase must run first: without it the helper list is empty and the
 * whole test is marked Error.
 */
namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AppFrameWork;
    using static WelvoTra.ModuleHelperTPT;
    using QiDataResultsModel;

    public class TD_8_3_3_TEST_PRX_CPX_NEG_S07_ENX_001 : iTestCase
    {
        #region Local Variables

        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with at most one helper per run; validation reads only index
        /// 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region Constructor

        public TD_8_3_3_TEST_PRX_CPX_NEG_S07_ENX_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // This flag is set on testSpecificPhaseCheck, not on the instance, so constructing the
            // test is enough to turn the negotiation-phase check on.
            testSpecificPhaseCheck.negPhaseCheck = true;            
        }

        #endregion

        #region Public Properties

        public TestCaseDetails testCase { get { return (testObj); } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return (m_ObjComm); } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #endregion        

        #region Public Methods

        public bool ExecuteTestcase()
        {
            bool retval = false;           
            ObjComm.Start_Service((int)testCase.TestId);
            // An unselected test adds no helper, so a later ValidateTest reports Error.
            if (testCase.TestResultObject.m_IsSelected)
            {                  
                ObjComm.startTestCase_V201(SectionID_V201.Negotiation_Phase, 3, 1, CoilType.TPT);
                // Waits with a count of 10, a five-minute timeout, the current update count and a
                // status message that has no elements.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.defaultDirection_DisplayInMsg, testCase.TestResultObject.TestCoilType));
            }
            // Reached whether or not the test was selected, so every Start_Service is paired with
            // a Stop_Service.
            ObjComm.Stop_Service((int)testCase.TestId);
            return (retval);
        }

        public bool ValidateTest()
        {
            bool retval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload adds the sub-result; the aggregate result is then written back
                // through UpdateTestResult.
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return (retval);
        }

        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retval = false;
            var itest1 = new QITestResult("TD_8_3_3 : Verify logged SRQ/en packet elements changed is equal", 1);
            try
            {
                // Takes the phase-3 message group found via SendInformationDown; null means the
                // negotiation phase was not reached, so only an Error sub-result is added and the
                // method returns early.
                var Negphase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.QI_Processing_Phase_3, MsgType.SendInformationDown, false);
                if (Negphase == null)
                {
                    itest1.UpdateTestResult(TestResult.Error);
                    itest1.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    testobj.AddTest(itest1, true);
                    return false;
                }
                // SRQ/en is the SendRequestData message whose data packet ID equals
                // End_Negotiation.
                var en = ObjComm.objhelper.GetExpectedQIMessage(Negphase.qIMsgs, MsgType.SendRequestData, MsgDecodedEnum.data_packet_ID, (int)QITestScriptCommandTPT.End_Negotiation);
                if (en != null)
                {
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, en);
                    // The reply to SRQ/en is located through its MsgAckRcvdTime element.
                    var srq_ack = ObjComm.objhelper.GetQImessageResponse(Negphase.qIMsgs, en, MsgDecodedEnum.MsgAckRcvdTime);
                    if (srq_ack != null)
                    {
                        // Reply type decides the grade: ReceiveSignalStrengthAmbSignal gives PASS,
                        // ReceiveSpecificAcknowledgement gives FAIL, and any other type gives
                        // Error.
                        if (srq_ack.msgType == MsgType.ReceiveSignalStrengthAmbSignal)
                        {
                            itest1.UpdateTestResult(TestResult.PASS);
                            itest1.UpdateTestDesc("Logged SRQ/en data packet is equals the number Nchanged of elements changes in Power transfer contract");
                        }
                        else if (srq_ack.msgType == MsgType.ReceiveSpecificAcknowledgement)
                        {
                            itest1.UpdateTestResult(TestResult.FAIL);
                            itest1.UpdateTestDesc("Logged SRQ/en data packet is not equals the number Nchanged of elements changes in Power transfer contract");
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.Error);
                            itest1.UpdateTestDesc("Tester not able to Complete the Negotiation Phase");
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.Error);
                        itest1.UpdateTestDesc("TPT failed to transmit response for SRQ/en at " + StaticHelpers.FormatTime(en.dStartTime, Units.SECONDS));
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.Error);
                    // With no SRQ/en, the Error is mapped to the span from the first message's
                    // start time to the last message's stop time in the phase.
                    ObjComm.objhelper.UpdateTestResultswithTimeMapping(itest1, Negphase.qIMsgs.First().dStartTime, Negphase.qIMsgs.Last().dStopTime, "TPT failed to log SRQ/en data packet");
                }
                testobj.AddTest(itest1, true);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the sub-result may never be added to
                // testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return retval;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();

            // An empty element list is passed with a count of 1.
            return new StatusMessage(statusMessages, 1);
        }
        #endregion

    }
}
