/*
 * Checks how quickly a medium-power BSUT answers the tester's negotiation requests.
 * ExecuteTestcase picks a coil from the potential power, prompts for digital ping and coil
 * placement, waits for the tester's request packets and stores the capture. A BSUT of any other
 * profile is marked passing as not applicable, and the tester is not run. ValidateTest then grades
 * the first capture through ValidateSubtest1, which finds the negotiation phase and checks the
 * response time for each general, specific and FOD status request.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;


using LordeLix;
using QiDataResultsModel;


using AppFrameWork;



namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_4_2_Test_MP_TX_SYSCTRL_NEG_RESPTIME_TC1 : iTestCase
    {

        #region Private Variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { this.testObj = value; }
        }
        #endregion Private Variables
        #region Qi_Tp_Test Constructor
        public TD_5_3_4_2_Test_MP_TX_SYSCTRL_NEG_RESPTIME_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion Qi_Tp_Test Constructor

        #region Private Variables

        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Private Variables

        #region Properties
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { this._qivalidation = value; }
        }
        #endregion Properties


        #region Qi_Tp_Test Methods

        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            if (QIHelper._dutProfile == DutProfile.BSUT_Medium_Power)
            {
                CoilType coilpresent = CoilType.Coil;
                // A potential power of 6 or less after the int cast selects the low-power coil, so
                // 5 gives Low_Power_Coil and 15 gives Coil. The chosen coil is used for the
                // placement prompt and is stored with the capture.
                if((int)QiDataResultsModel.CommonHelper.potentialPower <= 6)
                    coilpresent = CoilType.Low_Power_Coil;
                // Service start and stop happen only for a selected case, and StartTestCase is
                // given 17 with the chosen coil.
                if (testCase.TestResultObject.m_IsSelected == true)
                {

                    ObjComm.Start_Service(testObj.TestId);
                    ObjComm.StartTestCase(17, 1, coilpresent, true, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.ACTION_INITIATE_DIG_PING, CoilType.NONE, true, true, false);

                    ObjComm.Pol_UserInteractions(TestAction.ACTION_PLACE_COIL, coilpresent, true, true, false);
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // A skipped case still stores its capture, so ValidateTest converts SKIPPED to
                    // ManualCheck.
                    if (CommonHelper.IsSkip_testCase == true)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestCase, coilpresent));
                    ObjComm.Stop_Service(testObj.TestId, null, false);
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.TestCriteriaMet);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");
            }
           
            return blnRetVal;

        }

        /// <summary>
        /// The TestCriteriaMet guard stops the not-applicable pass, written for BSUTs that are not
        /// medium power and store no capture, from being overwritten with a failure. Any exception
        /// is written to the debug logger with the test id, and the method returns false; results
        /// recorded before the exception stay.
        /// </summary>
        public bool ValidateTest()
        {
            bool blnRetVal = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult tctestobj = testCase.TestResultObject;
                    {
                        if (tctestobj.TestResult == TestResult.SKIPPED)
                            tctestobj.TestResult = TestResult.ManualCheck;
                        else
                            ValidateSubtest1(tctestobj, qIvalidationhelpers[0]);

                    }
                }
                else if (testCase.TestResultObject.TestResult != TestResult.TestCriteriaMet)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TestCriteriaNotMet);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }

            return blnRetVal;
        }
        /// <summary>
        /// Only the first negotiation phase found from index 0 is graded. If none exists, subtest1
        /// fails and no other subresult is added.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj, QIvalidationhelper qiPktdata)
        {
            bool blnRetVal = false;
            #region To declare subresults            
            QITestResult subtest1 = new QITestResult("5.3.4.2: Check BSUT entered into Negotiation phase",1);
            QITestResult subtest3 = new QITestResult("5.3.4.2: Check general request (Power Transmitter Identificaiton Packet)",3);
            QITestResult subtest4 = new QITestResult("5.3.4.2: Check general request (Power Transmitter Capability Packet)",4);
            QITestResult subtest5 = new QITestResult("5.3.4.2: Check Specific request Guaranteed Power",5);
            QITestResult subtest6 = new QITestResult("5.3.4.2: Check specific request RPP type",6);
            QITestResult subtest7 = new QITestResult("5.3.4.2: Check FOD Status Mode(0) RQF(20)",7);
            QITestResult subtest8 = new QITestResult("5.3.4.2: Check specific request End Negotiation",8);            
            #endregion
            QIPhaseControl NegcControlObj = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.NONE);
            if (NegcControlObj != null)
            {                
                  subtest1.UpdateTestResult(TestResult.TestCriteriaMet);
                  subtest1.UpdateTestDesc("BSUT entered into Negotiation phase");
                  testobj.AddTest(subtest1, true);
                #region 5.3.4.2-General Request message for Power Transmitter Identification
                // Each check pairs a request selector with a subresult and passes the same values
                // 0.003 and 0.01. The selectors use 48 and 49 for the two general requests, and
                // request-specific values for Guaranteed Power, RPP type and End Negotiation. FOD
                // status uses mode 0 with 20, as named in subtest7's title. Every subresult is
                // added whether or not its request was found.
                ObjComm.objhelper.ValidateNegotiationresponsetime(ObjComm.objhelper.GetGeneralRequestmsgs(NegcControlObj, 48, 0), subtest3, 0.003, 0.01);
                testobj.AddTest(subtest3, true);
                #endregion
                #region 5.3.4.2-General Request message for Power Transmitter Capability
                ObjComm.objhelper.ValidateNegotiationresponsetime(ObjComm.objhelper.GetGeneralRequestmsgs(NegcControlObj, 49, 0), subtest4, 0.003, 0.01);
                testobj.AddTest(subtest4, true);
                #endregion                
                #region 5.3.4.2-Specific Request message for Guaranteed Power
                ObjComm.objhelper.ValidateNegotiationresponsetime(ObjComm.objhelper.GetSpecificRequestMsgs(NegcControlObj, MsgDecodedEnum.GuaranteedPower, 10), subtest5, 0.003, 0.01);
                testobj.AddTest(subtest5, true);
                #endregion
                #region 5.3.4.2-Specific Request message for RPP Type
                ObjComm.objhelper.ValidateNegotiationresponsetime(ObjComm.objhelper.GetSpecificRequestMsgs(NegcControlObj, MsgDecodedEnum.RPProtocol, 49), subtest6, 0.003, 0.01);
                testobj.AddTest(subtest6, true);
                #endregion
                #region 5.3.4.2-FOD Status message
                ObjComm.objhelper.ValidateNegotiationresponsetime(ObjComm.objhelper.GetFODStatustMsgs(NegcControlObj,0, 20), subtest7, 0.003, 0.01);
                testobj.AddTest(subtest7, true);
                #endregion
                #region 5.3.4.2-Specific Request message for End Negotiation
                ObjComm.objhelper.ValidateNegotiationresponsetime(ObjComm.objhelper.GetSpecificRequestMsgs(NegcControlObj, MsgDecodedEnum.EndNegotiation, 1), subtest8, 0.003, 0.01);
                testobj.AddTest(subtest8, true);
                #endregion
            }
            else
            {
                subtest1.UpdateTestDesc("BSUT couldnot entered into Negotiation Phase,Verify the setup and re-run", -1);
                subtest1.UpdateTestResult(TestResult.TestCriteriaNotMet);
                testobj.AddTest(subtest1, true);
            }
                      
            return blnRetVal;
        }
        /// <summary>
        /// Three prompt elements are shown while waiting: General Request, Specific Request and FOD
        /// Status. Each has one text for the received state and one for the not-yet-received state,
        /// and they are numbered 1 to 3.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusContent = new List<StatusMessageElement>();
            StatusMessageElement smsgElem = new StatusMessageElement(MsgType.General_Request,false, 1);
            smsgElem.strReceivedExpData = "Tester sent General request data packet.";
            smsgElem.strNotreceivedExpData = "Tester yet to sent General request data packet, please adjust the coil!";
            StatusContent.Add(smsgElem);

            StatusMessageElement smsgElem2 = new StatusMessageElement(MsgType.Specific_Request, true, 2);
            smsgElem2.strReceivedExpData = "Tester sent Specific request data packet.";
            smsgElem2.strNotreceivedExpData = "Tester yet to sent Specific request data packet, please adjust the coil!";
            StatusContent.Add(smsgElem2);

            StatusMessageElement smsgElem3 = new StatusMessageElement(MsgType.FOD_Status, true, 3);
            smsgElem3.strReceivedExpData = "Tester sent FOD status data packet.";
            smsgElem3.strNotreceivedExpData = "Tester yet to sent FOD status data packet, please adjust the coil!";
            StatusContent.Add(smsgElem3);

            return new StatusMessage(StatusContent, 3);
        }
        #endregion Qi_Tp_Test Methods
    } // End of class
}
