using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using AppFrameWork;
using QiDataResultsModel;
using static WelvoTra.ModuleHelperTPT;

namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    /// <summary>
    /// Compliance check that drives the tester through the negotiation phase and fails if any SRQ
    /// data packet sent before SRQ/en carries a reserved Request value.
    /// </summary>
    public class TD_8_3_12_TEST_PRX_CPX_NEG_S07_SRQ_001 : iTestCase
    {
        #region Public Properties
        /// <summary>
        /// Object of TestCaseDetails Class
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// Object of TestComm class to interact with Test Interface
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// List of QI Validation Helper object which consists all the data required for a current test case Validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region Private member variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Public Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_3_12_TEST_PRX_CPX_NEG_S07_SRQ_001()
        {
            // The tester configuration object is fetched from a shared accessor, so every test
            // case built here talks to the same tester.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // This sets a flag in a static, shared by every test case that runs after this one,
            // not just this instance.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }
        #endregion

        #region Public Method
        /// <summary>
        /// This function include number of steps required to execute a test case.
        /// Test procedure present in specifications must be included in this function
        /// </summary>
        /// <returns> return true if the test case is successfully executed and false otherwise </returns>
        public bool ExecuteTestcase()
        {
            // ExecuteTestcase only drives the tester and captures packets, so it returns false
            // whatever happens; the verdict is produced later by ValidateTest.
            bool result = false;

            // Start Packet Logging Service
            ObjComm.Start_Service(testCase.TestId, null, false, 223);// control SID R1 :: 2.23 in PRx 1.33



            // When the test case is not selected, logging is still started and stopped, but
            // nothing is captured and ValidateTest reports Incomplete.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The 3 and 1 passed here are the tester's test and subtest selectors for this
                // section; the same pair is used by the TD_8_3_14 timing check.
                ObjComm.startTestCase_V201(SectionID_V201.Negotiation_Phase_Supported_Requests_Section_7_2_3_1, 3, 1, CoilType.AirGap_A10XP);

                // Below function waits untill all the sequences are captured and displays the captured sequence count
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());  // By default Time Stamps are enabled for all & add any additional cmd if required.
                // Only one capture is ever added, and validation reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default_Presence_of_data_packets_in_Negotiation_phase, testCase.TestResultObject.TestCoilType));
            }


            // Stop the Packet Logging Service
            ObjComm.Stop_Service(testCase.TestId, null, false);

            // This is always false; the outcome is carried by TestResultObject instead.
            return result;
        }
        // Validate test
        public bool ValidateTest()
        {
            // The return value stays false because the overload below never sets its result;
            // callers should read TestResultObject.
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = this.ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // This re-applies the result the overload already wrote into TestResultObject, so
                // the final status reflects the recorded subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else {
                // An empty helper list means ExecuteTestcase skipped the capture or was never run.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }
        /// <summary>
        /// This function used to validate test case by accepting the modified and captured packets 
        /// with decoded values for the result file creation. And returns the calculated result.
        /// Test results must be validated using the same function.
        /// </summary>
        /// <returns> true if test case is validated successfully and false otherwise </returns>
        public bool ValidateTest(QITestResult testobj,QIvalidationhelper  QiPktData)
        {
            bool result = false;
            // The subtest starts with no verdict. The loop below sets it to Pass or Fail, so with
            // no SRQ packets it is never given a Pass or Fail.
            QITestResult itest = new QITestResult("TD_8_3_12 : Verify all SRQ data packets", 3);
            try
            {
                // Uses the negotiation phase chosen by GetMaxPhaseMsgs; it returns null when the
                // capture holds no negotiation phase.
                QIPhaseControl srq_neg_control = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_Ph);

                //  if srq_neg_control is available then we hadd successfully moved into negotion phase 
                if (srq_neg_control != null)
                {

                    // Only the data packets sent before the SRQ/en packet are considered
                    QIMsg srq_en = srq_neg_control.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Request).DecodedVal == 0);
                    // Data packets sent after SRQ/en (Request 0) are excluded. If SRQ/en is never
                    // seen, every data packet in the phase is checked.
                    List<QIMsg> data_pkts = new List<QIMsg>();
                    if (srq_en != null)
                    {
                        data_pkts = srq_neg_control.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Data_Pkt && x.dStartTime < srq_en.dStartTime);
                    }
                    else {
                        data_pkts = srq_neg_control.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Data_Pkt);
                    }
                    if (data_pkts.Count > 0)
                    {
                        // Collecting all the SRQ packets from te packets before the srq 0 packet
                        List<QIMsg> srq_pkts = data_pkts.FindAll(x => x.msgType == MsgType.Specific_Request);
                        if (srq_pkts.Count > 0)
                        {

                            // The bounds are exclusive: 0x06 and 0xF0 themselves are not treated
                            // as reserved. For example, 0x07 fails, while 0x06 and 0xF0 pass.
                            double reserved = 0; double lower_limit = 0x06; double upper_limit = 0xF0;
                            // srqs sent before srq 0
                            foreach (QIMsg srq in srq_pkts)
                            {
                                // DecodedVal is a double, so the limits are kept as doubles and
                                // the value is cast to int only to format it as hex.
                                reserved = srq.iMsgElements.GetMsgElement(MsgDecodedEnum.Request).DecodedVal;
                                // request values above 0x06 and below 0xF0 are reserved
                                if (reserved > lower_limit && reserved < upper_limit)
                                {
                                    itest.UpdateTestResult(TestResult.FAIL);

                                    ObjComm.objhelper.UpdateTestResultswithMapping(itest, srq, string.Format("TPT logged SRQ data packet with request as 0x{0:X}", (int)reserved));
                                    testobj.AddTest(itest, true);
                                    // Stops at the first reserved Request found. Only that packet
                                    // is mapped, and the subtest keeps its Fail verdict.
                                    break;

                                }

                                else
                                {
                                    // Pass is written on every non-reserved packet. Because of the
                                    // break above, a Fail is never overwritten.
                                    itest.UpdateTestResult(TestResult.PASS);
                                }

                            }

                            // The Pass mapping spans from the first SRQ checked to the last one,
                            // so the report points at the whole checked range.
                            if (itest.TestResult == TestResult.PASS)
                            {
                         
                                    // The message prints lower_limit as a double, so it reads "6"
                                    // rather than a hex value, while the upper bound is written
                                    // out as 0xEF.
                                    ObjComm.objhelper.UpdateTestResultswithMapping(itest, srq_pkts.First().GlobalPktIndex, srq_pkts.First().dStartTime, srq_pkts.Last().dStopTime , "TPT has not logged SRQ data packets containing a reserved Request," + string.Format(" Requests comprise values in the range of {0} up to and including 0xEF", lower_limit));


                               

                                testobj.AddTest(itest, true);

                            }


                        }
                        else
                        {
                            // No SRQ packets before SRQ/en counts as Incomplete, not Fail, because
                            // this check has nothing to judge.
                            itest.UpdateTestResult(TestResult.INCOMPLETE);
                            itest.UpdateTestDesc("TPT failed to log mandatory SRQ data packets in the Negotiation Phase");

                            testobj.AddTest(itest, true);
                        }

                    }
                    else
                    {
                        // These failures set the parent result directly and do not add the
                        // subtest.
                        testobj.UpdateTestDesc("TPT failed to log data packets in Negotiation Phase");
                        testobj.UpdateTestResult(TestResult.INCOMPLETE);

                    }
                }
                else
                {
                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);

                }
            }
            catch (Exception ex)
            {
                
                // Any exception is only logged. The result then holds whatever status was set
                // before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return result;
        }

        #endregion
        /// <summary>
        /// Returns an empty status list, so the wait adds no extra status commands beyond the
        /// defaults.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();

            return new StatusMessage(msgs, 1);
        }

    }
    /// <summary>
    /// One class covers four subtests (SRQ/fsk, /gp, /rp, /rep). The test enum selects which
    /// Request value is looked up and whose reserved bits must be zero.
    /// </summary>
    public class TD_8_3_13_TEST_PRX_CPX_NEG_S07_SRQ : iTestCase
    {
        #region Public Properties
        /// <summary>
        /// Object of TestCaseDetails Class
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        /// <summary>
        /// Object of TestComm class to interact with Test Interface
        /// </summary>
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// List of QI Validation Helper object which consists all the data required for a current test case Validation
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region Private member variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Public Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_3_13_TEST_PRX_CPX_NEG_S07_SRQ()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
            // This also sets a static shared with later test cases; the subtest id and the number
            // of selected cases below come from the same helper.
            MPP_Helper.isMultipleCondition = true;
        }
        #endregion

        #region Public Method
        /// <summary>
        /// This function include number of steps required to execute a test case.
        /// Test procedure present in specifications must be included in this function
        /// </summary>
        /// <returns> return true if the test case is successfully executed and false otherwise </returns>
        public bool ExecuteTestcase()
        {
            bool result = false;

            // Start Packet Logging Service
            ObjComm.Start_Service(testCase.TestId, null, false, 223);// control SID R1 :: 2.23 in PRx 1.33


            if (testCase.TestResultObject.m_IsSelected)
            {

                // Runs selector 5, using the shared subtest id, so one tester run can serve
                // several selected subtests.
                ObjComm.startTestCase_V201(SectionID_V201.Negotiation_Phase_Supported_Requests_Section_7_2_3_1, 5, MPP_Helper.subTestId, CoilType.AirGap_A10XP);

                // Below function waits untill all the sequences are captured and displays the captured sequence count
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay * MPP_Helper.noOfTestCaseSel, ObjComm.iFWmsupdateCount, AddStatusMsgs());   // By default Time Stamps are enabled for all & add any additional cmd if required.

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default_Presence_of_data_packets_in_Negotiation_phase, testCase.TestResultObject.TestCoilType));
            }


            // Stop the Packet Logging Service
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return result;
        }
        // Validate test
        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    result = this.ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));

            }
            return result;
        }
        /// <summary>
        /// GetRespectiveRequestField returns ("", -1) for an unmatched enum. No Request decodes as
        /// -1, so that case reports "not logged" with an empty field name.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            try
            {

                (string reqField, int value) = GetRespectiveRequestField(testCase.TestCaseEnum);


                QITestResult itest0 = new QITestResult("TD_8_3_13 : Verify " + reqField + " is logged", 0);
                QITestResult itest1 = new QITestResult("TD_8_3_13 : Verify reserved bits in " + reqField + " data packet", 1);


                result = VerifySRQ(testobj, QiPktData, itest0, itest1, value, reqField);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);

            }
            return result;
        }
        public bool VerifySRQ(QITestResult testobj, QIvalidationhelper QiPktData, QITestResult itest0, QITestResult itest1, int SRQValue, string SpecificRequestField)
        {
            bool result = false;
            try
            {
                QIPhaseControl srq_neg_control = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_Ph);
                //  if srq_neg_control is available then we hadd successfully moved into negotion phase
                if (srq_neg_control != null)
                {
                    // Every SRQ in the phase with the matching Request is checked, whether it
                    // comes before or after SRQ/en.
                    List<QIMsg> srq_pkts_maxphase = srq_neg_control.qIMsgs.FindAll(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Request).DecodedVal == SRQValue);
                    if (srq_pkts_maxphase.Count > 0)
                    {
                        foreach (QIMsg srq in srq_pkts_maxphase)
                        {
                            QIMsgElement srq_reserved_bits = ObjComm.objhelper.GetQIdecodedElement(srq.iMsgElements, MsgDecodedEnum.Reserved);
                            if (srq_reserved_bits.DecodedVal == 0)
                            {
                                itest1.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                itest1.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest1, srq, string.Format("Reserved bits for {0} data packet is set to {1}", SpecificRequestField, srq_reserved_bits.DecodedVal));
                                testobj.AddTest(itest1, true);
                                // Stops at the first packet whose reserved bits are not zero; that
                                // packet is the one mapped in the report.
                                break;
                            }
                        }

                        if (itest1.TestResult == TestResult.PASS)
                        {

                            ObjComm.objhelper.UpdateTestResultswithMapping(itest1, srq_pkts_maxphase.First().GlobalPktIndex, srq_pkts_maxphase.First().dStartTime, srq_pkts_maxphase.Last().dStopTime, string.Format("All reserved bits set in all logged {0} data packets are set to ZERO", SpecificRequestField));
                            testobj.AddTest(itest1, true);
                        }


                    }
                    else
                    {

                        // The Pass result here is kept together with a "failed to log"
                        // description.
                        itest0.UpdateTestResult(TestResult.PASS);
                        itest0.UpdateTestDesc(string.Format("TPT failed to log {0} data packet", SpecificRequestField));
                        // This assumes the negotiation phase holds at least one message; First()
                        // throws on an empty list, and the exception is only logged.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest0, srq_neg_control.qIMsgs.First().GlobalPktIndex, srq_neg_control.qIMsgs.First().dStartTime, srq_neg_control.qIMsgs.Last().dStopTime, "");
                        testobj.AddTest(itest0, true);

                    }

                }
                else
                {

                    itest0.UpdateTestResult(TestResult.INCOMPLETE);
                    itest0.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    testobj.AddTest(itest0, true);



                }
            }
            catch (Exception ex)
            {
                // This catch logs at Informational level, unlike the Error level used by the other
                // handlers.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Informational, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return result;
        }
        private (string, int) GetRespectiveRequestField(ComplianceTestEnum testEnum)
        {
            string reqField = string.Empty;
            int value = -1;
            switch (testEnum)
            {
                case ComplianceTestEnum.TD_8_3_13_TEST_PRX_CPX_NEG_S07_SRQ_001:
                    {
                        reqField = "SRQ/fsk";
                        value = 3;
                        break;
                    }
                case ComplianceTestEnum.TD_8_3_13_TEST_PRX_CPX_NEG_S07_SRQ_002:
                    {
                        reqField = "SRQ/gp";
                        value = 1;
                        break;
                    }
                case ComplianceTestEnum.TD_8_3_13_TEST_PRX_CPX_NEG_S07_SRQ_003:
                    {
                        reqField = "SRQ/rp";
                        value = 4;
                        break;
                    }
                case ComplianceTestEnum.TD_8_3_13_TEST_PRX_CPX_NEG_S07_SRQ_004:
                    {
                        reqField = "SRQ/rep";
                        value = 5;
                        break;
                    }
            }
            return (reqField, value);
        }
        #endregion
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();

            return new StatusMessage(msgs, 1);
        }
    }

}
