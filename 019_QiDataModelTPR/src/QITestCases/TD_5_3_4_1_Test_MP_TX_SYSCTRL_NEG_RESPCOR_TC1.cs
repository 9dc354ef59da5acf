/*
 * Runs a negotiation-phase compliance test for MPP devices under test and then grades the captured
 * traffic. ExecuteTestcase opens a tester session and drives the coil actions. It then waits for
 * the general request, specific request and FOD status packets described by AddStatusMsgs, and
 * stores the captured messages as one QIvalidationhelper entry. ValidateTest later reads that
 * entry and hands it to ValidateSubtest1, which locates the negotiation phase and records one
 * sub-result per expected request. The shared qIvalidationhelpers list carries the data between
 * the two calls, so ExecuteTestcase must run first; other device profiles capture nothing and get
 * a pass with a not-applicable note instead.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest is called, because the
    /// constructor leaves it null and both methods dereference it.
    /// </summary>
    public class TD_5_3_4_1_Test_MP_TX_SYSCTRL_NEG_RESPCOR_TC1 : iTestCase
    {
        //declaring variables
        #region
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds at most one entry per run, so ValidateTest treats index 0 as the
        /// capture.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Interfaces

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        //@constructor
        public TD_5_3_4_1_Test_MP_TX_SYSCTRL_NEG_RESPCOR_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        //@method for executing the given testcase
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Only the MPP profile is exercised; any other profile skips the tester session
            // entirely.
            if (QIHelper._dutProfile == DutProfile.MPP)
            {
                //session initiation
                ObjComm.Start_Service(testObj.TestId);

                CoilType defaultCoil = CoilType.ERMCoil;
                // Picks the coil from potential power: a value of 5 selects MPP_Coil, while 15
                // leaves ERMCoil.
                if ((int)CommonHelper.potentialPower <= 6)
                    defaultCoil = CoilType.MPP_Coil;

                // An unselected case still gets Start_Service and Stop_Service but stores no
                // capture, so ValidateTest later finds an empty list.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Starts the test on the chosen coil; the detection step below uses the TPR
                    // coil instead.
                    ObjComm.StartTestCase(16, 1, defaultCoil, true, true);
                    //wireless power detection
                    ObjComm.Pol_UserInteractions(TestAction.CC, CoilType.TPR_Coil);
                    //remove power
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.REMPOW, defaultCoil);

                    // Waits for the packets described by AddStatusMsgs, passing the five-minute
                    // timing parameter as the limit; the result is read back afterwards through
                    // Getupdatedmsgs.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // A skip flagged during the wait marks the result SKIPPED, yet the capture is
                    // still stored, and ValidateTest then turns SKIPPED into Undefined instead of
                    // grading it.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, defaultCoil));
                }

                // Runs whether or not the case was selected, pairing the Start_Service call above.
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // Non-MPP devices get PASS with a not-applicable note; ValidateTest keeps that
                // PASS because no capture exists for them.
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", -1);

            }
            return retval;
        }

        //@method for validate the gien testcase either Pass or Fail
        public bool ValidateTest()
        {
            bool retval = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    if (testCase.TestResultObject.TestResult != TestResult.SKIPPED)
                    {
                        ValidateSubtest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                    }
                    else
                        testCase.TestResultObject.TestResult = TestResult.Undefined;
                }
                else
                {
                    // Within this class, a PASS at this point comes from the non-MPP branch and is
                    // kept; any other state means the capture is missing.
                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed, and the method returns
                // false on every path.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }

            return retval;
        }

        #region Validation
        /// <summary>
        /// Builds sub-results t1 and t3 to t22 (there is no t2), fills each one through the shared
        /// helper against the located negotiation phase, and attaches them to testobj in that
        /// order.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj, QIvalidationhelper qiPktdata)
        {
            bool _retVal = false;

            QITestResult t1 = new QITestResult("5.3.4.1: Verify BSUT entered into Negotiation phase", 1);
            QITestResult t3 = new QITestResult("5.3.4.1: Verify general request with Power Transmitter Identification packet ", 3);
            QITestResult t4 = new QITestResult("5.3.4.1: Verify general request with Power Transmitter Capability packet", 4);
            QITestResult t5 = new QITestResult("5.3.4.1: Verify general request with 0xFF", 5);
            QITestResult t6 = new QITestResult("5.3.4.1: Verify specific request_Guaranteed Power(31.5w)", 6);
            QITestResult t7 = new QITestResult("5.3.4.1: Verify FOD Status_mode(1)_RQF(20)", 7);
            QITestResult t8 = new QITestResult("5.3.4.1: Verify specific request_maximumPower(15w)", 8);
            QITestResult t9 = new QITestResult("5.3.4.1: Verify specific request_RPPheader(4)", 9);
            QITestResult t10 = new QITestResult("5.3.4.1: Verify specific request_RPPheader(0x31)", 10);
            QITestResult t11 = new QITestResult("5.3.4.1: Verify FOD Status_mode(0)_RQF(20)", 11);
            QITestResult t12 = new QITestResult("5.3.4.1: Verify specific request_polarity(0)_Depth(1)", 12);
            QITestResult t13 = new QITestResult("5.3.4.1: Verify specific request_0xEF", 13);
            QITestResult t14 = new QITestResult("5.3.4.1: Verify specific request_End Ngotiation(0)", 14);
            QITestResult t15 = new QITestResult("5.3.4.1: Verify specific request_proprietary packet", 15);
            QITestResult t16 = new QITestResult("5.3.4.1: Verify specific request_Guaranteed Power value(31.5w)", 16);
            QITestResult t17 = new QITestResult("5.3.4.1: Verify specific request_Polarity(0)_depth(1)", 17);
            QITestResult t18 = new QITestResult("5.3.4.1: Verify specific request_maximumPowervalue(31.5w)", 18);
            QITestResult t19 = new QITestResult("5.3.4.1: Verify specific request GuaranteedPower(5w)", 19);
            QITestResult t20 = new QITestResult("5.3.4.1: Verify specific request RPP(0x31)", 20);
            QITestResult t21 = new QITestResult("5.3.4.1: Verify FOD Status Mode(0) RQF(20)", 21);
            QITestResult t22 = new QITestResult("5.3.4.1: Verify specific request Change Count(1)", 22);

            // A null phase means negotiation was never reached; in that case only t1 is recorded,
            // as NA, and none of the later checks run.
            QIPhaseControl negotiationphase = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 36);
           
            //validate BSUT Entered into NEGO
            if (negotiationphase != null)
            {
                t1.UpdateTestResult(TestResult.PASS);
                t1.UpdateTestDesc("BSUT entered into Negotiation phase", -1);
                testobj.AddTest(t1, true);

                // General requests are matched by the requested value: 48 and 49 are 0x30 and
                // 0x31, the suffixes of the group names, and 255 is the 0xFF request.
                ObjComm.objhelper.ValidateGeneralRequest(negotiationphase, t3, MsgType.Grp_0xFF30, 48, 0, false); //st_1_3
                testobj.AddTest(t3, true);

                ObjComm.objhelper.ValidateGeneralRequest(negotiationphase, t4, MsgType.Grp_0xFF31, 49, 0, true); //st_1_4
                testobj.AddTest(t4, true);
                
                ObjComm.objhelper.ValidateGeneralRequest(negotiationphase, t5, MsgType.Grp_0xFF00, 255, 0, false); //st_1_5
                testobj.AddTest(t5, true);

                // Expected raw values line up with the descriptions: 63 goes with 31.5 W here, 30
                // with 15 W for t8, and 10 with 5 W for t19.
                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase, t6, new List<MsgType> { MsgType.Grp_0xAAE8, MsgType.Grp_0xAAE7 }, MsgDecodedEnum.ReqPower, 63, false); //st_1_6
                testobj.AddTest(t6, true);

                // FOD status checks pass mode and RQF as the descriptions list them: mode 1 with
                // RQF 20 here, mode 0 with RQF 20 for t11 and t21.
                ObjComm.objhelper.ValidateFODStatus(negotiationphase, t7, new List<MsgType> { MsgType.Grp_0xAAE9 }, false, 1, 20, 0); //st_1_7
                testobj.AddTest(t7, true);

                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase, t8, new List<MsgType> { MsgType.Grp_0xAAE7 }, MsgDecodedEnum.ReqMaximumPower, 30, false);//st_1_8
                testobj.AddTest(t8, true);

                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase, t9, new List<MsgType> {MsgType.Grp_0xAAE8}, MsgDecodedEnum.ReqRPPHeader, 4, false);//st_1_9
                testobj.AddTest(t9, true);

                // 49 is 0x31, the header value named in the t10 description.
                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase, t10, new List<MsgType> {MsgType.Grp_0xAAE7}, MsgDecodedEnum.ReqRPPHeader, 49, false);//st_1_10
                testobj.AddTest(t10, true);

                //validate FOD packet
                ObjComm.objhelper.ValidateFODStatus(negotiationphase, t11, new List<MsgType> { MsgType.Grp_0xAAE7 }, false, 0, 20, 0); //st_1_11   
                testobj.AddTest(t11, true);

                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase, t12, new List<MsgType> { MsgType.Grp_0xAAE7 }, MsgDecodedEnum.ReqPolarity_Depth, 0, false); //st_1_12   

                // t12 is filled twice into the same result, polarity first and then depth, so a
                // passing polarity check has its text cleared before the depth check writes to it.
                if (t12.TestResult == TestResult.PASS)
                    t12.TestDesc = "";
                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase,t12, new List<MsgType> { MsgType.Grp_0xAAE7 }, MsgDecodedEnum.ReqDepth, 1, false); //st_1_12   
                testobj.AddTest(t12, true);

                // 239 is 0xEF, the value in the t13 description, and is checked against the
                // change-count field.
                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase, t13, new List<MsgType> { MsgType.Grp_0xAAE9 }, MsgDecodedEnum.ReqChangeCount, 239, false); //st_1_13   
                testobj.AddTest(t13, true);

                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase, t14, new List<MsgType> { MsgType.Grp_0xAAE8 }, MsgDecodedEnum.ReqEndNegotiation, 0, false); //st_1_14   
                testobj.AddTest(t14, true);

                // The proprietary request is searched in all three message groups used in this
                // method.
                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase, t15, new List<MsgType> { MsgType.Grp_0xAAE9, MsgType.Grp_0xAAE8, MsgType.Grp_0xAAE7 }, MsgDecodedEnum.ReqProprietary, 0, false); //st_1_15
                testobj.AddTest(t15, true);
                // Repeats the t6 power check on the 0xAAE9 group only, with an extra trailing
                // argument of 1; t17, t20 and t21 pass the same argument.
                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase, t16, new List<MsgType> { MsgType.Grp_0xAAE9 }, MsgDecodedEnum.ReqPower, 63, false, 1); //st_1_16
                testobj.AddTest(t16, true);

                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase,t17, new List<MsgType> { MsgType.Grp_0xAAE9 }, MsgDecodedEnum.ReqPolarity_Depth, 0, false, 1); //st_1_17
                // Same two-step polarity-then-depth handling as t12, with the description cleared
                // on a pass.
                if (t17.TestResult == TestResult.PASS)
                    t17.TestDesc = "";
                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase,t17, new List<MsgType> { MsgType.Grp_0xAAE9 }, MsgDecodedEnum.ReqDepth, 1, false, 1); 
                testobj.AddTest(t17, true);

                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase, t18, new List<MsgType> { MsgType.Grp_0xAAE9 }, MsgDecodedEnum.ReqMaximumPower, 63, false); //st_1_18
                testobj.AddTest(t18, true);

                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase, t19, new List<MsgType> { MsgType.Grp_0xAAE8, MsgType.Grp_0xAAE9 }, MsgDecodedEnum.ReqPower, 10, true); //st_1_19
                testobj.AddTest(t19, true);

                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase, t20, new List<MsgType> { MsgType.Grp_0xAAE7 }, MsgDecodedEnum.ReqRPPHeader, 49, false, 1); //st_1_20
                testobj.AddTest(t20, true);

                ObjComm.objhelper.ValidateFODStatus(negotiationphase, t21, new List<MsgType> { MsgType.Grp_0xAAE9 }, false, 0, 20, 1); //st_1_21
                testobj.AddTest(t21, true);

                ObjComm.objhelper.ValidateSpecificRequest(negotiationphase, t22, new List<MsgType> { MsgType.Grp_0xAAE7 }, MsgDecodedEnum.ReqEndNegotiation, 1, false); //st_1_22
                testobj.AddTest(t22, true);
            }
            else
            {
                t1.UpdateTestDesc("BSUT couldnot entered into Negotiation Phase with expected packets,Verify the setup and re-run", -1);
                t1.UpdateTestResult(TestResult.NA);
                testobj.AddTest(t1, true);

            }



            return _retVal;
        }
        #endregion

        #region selfhelper

        //@method for adding statusmsgs
        public StatusMessage AddStatusMsgs()
        {
            // Lists the packets the wait looks for, in order: general request (0x07 group),
            // specific request (0x20) and FOD status (0x22). Each entry carries a text for the
            // received state and one for the not-yet-received state.
            List<StatusMessageElement> statuslist = new List<StatusMessageElement>();
            StatusMessageElement st = new StatusMessageElement(MsgType.Grp_0x07, false, 1, MsgDecodedEnum.unknown);
            st.strReceivedExpData = "Tester sent General request data packet.";
            st.strNotreceivedExpData = "Tester yet to sent General request data packet, please adjust the coil!";
            statuslist.Add(st);
            StatusMessageElement st2 = new StatusMessageElement(MsgType.Grp_0x20, true, 2, MsgDecodedEnum.unknown);
            st2.strReceivedExpData = "Tester sent Specific request data packet.";
            st2.strNotreceivedExpData = "Tester yet to sent Specific request data packet, please adjust the coil!";
            statuslist.Add(st2);
            StatusMessageElement st3 = new StatusMessageElement(MsgType.Grp_0x22, true, 3, MsgDecodedEnum.unknown);
            st3.strReceivedExpData = "Tester sent FOD status data packet.";
            st3.strNotreceivedExpData = "Tester yet to sent FOD status data packet, please adjust the coil!";
            statuslist.Add(st3);
            // The count given here equals the number of elements added, three.
            StatusMessage _stmsg = new StatusMessage(statuslist, 3);
            return _stmsg;
        }

        #endregion

    }

}
