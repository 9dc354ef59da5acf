/*
 * Runs and judges the negotiation-phase test case for Base-profile units, using the same tester
 * object and capture-list pattern as the identification test. ExecuteTestcase picks a coil from
 * the potential power, starts the negotiation module and prompts the operator. It then waits,
 * passing the tester's five-minute delay value, for the requests listed by AddStatusMsgs and
 * stores the captured messages. ValidateTest sends the first capture to ValidateSubtest2, which
 * locates the negotiation phase that precedes power transfer and checks single fields of each
 * request as separate subtests.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest runs, since both read
    /// testObj.
    /// </summary>
    public class TD_5_3_4_1_Test_MP_TX_SYSCTRL_NEG_RESPCOR_TC2 : iTestCase
    {

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm //Object for Tester Communication Configuration
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        private QI_TesterCommCfg m_ObjComm = null; //Tester Configuration Object to handle Tester Inteface
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_5_3_4_1_Test_MP_TX_SYSCTRL_NEG_RESPCOR_TC2()
        {
            //call tester object get instance method
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty, so a run that never stored a capture is reported as Aborted
            // by ValidateTest unless the case is NA.
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// To execute test part of individual test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;

            // Other profiles are marked NA and never touch the tester, so ValidateTest later
            // leaves them as NA.
            if (QIHelper._dutProfile == DutProfile.Base)
            {
                ObjComm.Start_Service(testObj.TestId);
                // Coil choice: when CommonHelper.potentialPower cast to int is 6 or less, coil6 is
                // used; otherwise the Minus14_25_14_25 coil is kept. For example, a value of 5
                // selects coil6 and 10 keeps the default. The same coil goes to the module start,
                // the adjust prompt and the stored capture.
                CoilType _coilType = CoilType.Minus14_25_14_25;
                if ((int)CommonHelper.potentialPower <= 6)
                    _coilType = CoilType.coil6;

                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase(ModuleNumber.BPP_Negotiation_1_2, 2, _coilType, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.PositionDUT);

                    ObjComm.WaitFor(500);

                    ObjComm.Pol_UserInteractions(TestAction.AdjustBSUT, _coilType); // to request user to adjust BSUT

                    // The wait runs without checking whether the adjust prompt was confirmed. If
                    // it sets the skip flag, ValidateTest later turns SKIPPED into
                    // TestRerunManually.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", (int)TestSeqNumber.First);
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.BaseProfile, _coilType));
                }

                // Stopping sits outside the selection check, so the service started above is
                // stopped for every Base-profile run, selected or not.
                ObjComm.Stop_Service(testObj.TestId);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", (int)TestSeqNumber.Last);
            }


            return blnRetVal;

        }

        /// <summary>
        /// To Validate sub test and update test results
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {

            bool blnRetVal = false;
            // Exceptions are only written to the debug log together with the test id. A throw
            // partway through leaves the subtests added so far, and the overall result stays as it
            // was.
            try
            {
                QITestResult testobj;
                if (qIvalidationhelpers.Count > 0)
                {
                    testobj = testCase.TestResultObject; ;
                    if (testobj.TestResult == TestResult.SKIPPED)
                        testobj.TestResult = TestResult.TestRerunManually;
                    else
                        ValidateSubtest2(testobj, qIvalidationhelpers[0]);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", (int)TestSeqNumber.Last);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return blnRetVal;
        }

        /// <summary>
        /// To validate sub test 02 
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="qiPktdata"></param>
        /// <returns></returns>
        public bool ValidateSubtest2(QITestResult testobj, QIvalidationhelper qiPktdata)
        {
            bool blnRetVal = false;

            QITestResult subtest2 = new QITestResult("5.3.4.1: Check BSUT entered into Negotiation phase", 1);
            QITestResult subtest3 = new QITestResult("5.3.4.1: Check Specific request maximum Power (15w) ", 3);
            QITestResult subtest4 = new QITestResult("5.3.4.1: Check general request Power Transfer Capability", 4);
            QITestResult subtest5 = new QITestResult("5.3.4.1: Check general request 0xEF", 5);
            QITestResult subtest6 = new QITestResult("5.3.4.1: Check general request RPP (0x31)", 6);
            QITestResult subtest7 = new QITestResult("5.3.4.1: Check FOD status mode(0) RQF(20)", 7);
            QITestResult subtest8 = new QITestResult("5.3.4.1: Check general request change Count(3)", 8);

            // The power phase is found first, and then the negotiation phase before its index. A
            // negotiation that is not followed by power transfer therefore counts as not entered.
            QIPhaseControl currentphase = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Power);

            if (currentphase != null)
            {
                QIPhaseControl NegphaseSeq = m_ObjComm.objhelper.GetPreviousQIPhase(qiPktdata.QIPhaseControl, Phase_Type.Negotiation_phase, currentphase.index);
                if (NegphaseSeq != null)
                {
                    // Reaching negotiation is recorded as NA, not PASS, and it is always the first
                    // subtest added.
                    subtest2.UpdateTestResult(TestResult.NA);
                    subtest2.UpdateTestDesc("BSUT entered into Negotiation phase");
                    testobj.AddTest(subtest2);

                    // The byte-30 check expects the 5W packet type by default, and the 15W type
                    // when the potential power enum ranks above P0_to_7_5 by integer value.
                    MsgType subphase3 = MsgType.SpecificRequestPacketPower5W;
                    PotentialPower potentialPower = PotentialPower.P0_to_7_5;
                    if ((int)CommonHelper.potentialPower > (int)potentialPower)
                        subphase3 = MsgType.SpecificRequestPacketPower15W;
                    m_ObjComm.objhelper.ValidateSpecificRequest(NegphaseSeq, subtest3, new List<MsgType>() { subphase3}, MsgDecodedEnum.Index30_Byte30, 30);
                    testobj.AddTest(subtest3);
                    m_ObjComm.objhelper.ValidateGeneralRequest(NegphaseSeq, subtest4, MsgType.GeneralRequestPowerTransferCapability, 49);
                    testobj.AddTest(subtest4);
                    // 239 is 0xEF, the value named in subtest5's title.
                    m_ObjComm.objhelper.ValidateSpecificRequest(NegphaseSeq, subtest5, new List<MsgType>() { MsgType.SpecificRequestPacketPing }, MsgDecodedEnum.Index25_Byte25, 239);
                    testobj.AddTest(subtest5);
                    QITestResult subtest9 = null;
                    // Adds one subtest per guaranteed-power step, 63 in all. i runs from 63 down
                    // to 1 and stands for a power of i/2, from 31.5 down to 0.5 in half steps,
                    // while byte 28 is checked against the raw value i. With PotentialPowerValue
                    // 15, i=31 (15.5) expects the 15W packet type and i=30 (15.0) expects the 5W
                    // type.
                    for (int i = 63; i > 0; i--)
                    {
                        var subphase9 = MsgType.SpecificRequestPacketPower5W;
                        double potentialpower = ( i/2.0);
                        if (potentialpower >CommonHelper.PotentialPowerValue)
                            subphase9 = MsgType.SpecificRequestPacketPower15W;
                        // These subtests are built without an id number, unlike subtest2 to
                        // subtest8.
                        subtest9 = new QITestResult("Specific Request with Guaranteed Power " + (i / 2.0).ToString("#0.##"));
                        m_ObjComm.objhelper.ValidateSpecificRequest(NegphaseSeq, subtest9, new List<MsgType>() { subphase9 }, MsgDecodedEnum.Index28_Byte28, i);
                        testobj.AddTest(subtest9);
                    }                    
                    // 49 is 0x31, the RPP value in subtest6's title. Subtest6 to subtest8 come
                    // after the 63 loop entries in the result list, even though their ids are
                    // lower.
                    m_ObjComm.objhelper.ValidateSpecificRequest(NegphaseSeq, subtest6, new List<MsgType>() { MsgType.SpecificRequestPacketPower5W}, MsgDecodedEnum.Index29_Byte29, 49);
                    testobj.AddTest(subtest6);
                    m_ObjComm.objhelper.ValidateFODStatus(NegphaseSeq, subtest7, new List<MsgType>() { MsgType.SpecificRequestPacketPower5W}, false, 0, 20);
                    testobj.AddTest(subtest7);
                    // Checks the change count of 3 in byte 27 of the 5W specific request.
                    m_ObjComm.objhelper.ValidateSpecificRequest(NegphaseSeq, subtest8, new List<MsgType>() { MsgType.SpecificRequestPacketPower5W}, MsgDecodedEnum.Index27_Byte27, 3);
                    testobj.AddTest(subtest8);
                }
                else
                {
                    // A power phase without an earlier negotiation phase aborts subtest2 alone,
                    // and none of the request subtests are added.
                    subtest2.UpdateTestDesc("BSUT couldnot entered into Negotiation Phase,Verify the setup and re-run");
                    subtest2.UpdateTestResult(TestResult.Aborted);
                    testobj.AddTest(subtest2);
                }

            }
            else
            {
                // When no power phase is found at all, the result is the same single Aborted
                // subtest2 with a different description.
                subtest2.UpdateTestDesc("BSUT couldnot entered into Negotiation Phase with expected messages,Verify the setup and re-run");
                subtest2.UpdateTestResult(TestResult.Aborted);
                testobj.AddTest(subtest2);
            }




            return blnRetVal;
        }

        /// <summary>
        /// To verify and confirm if all status messages are received as part of current test
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds three elements with sequence numbers 1 to 3, for the general request,
            // specific request and FOD status packets. The general request is the only one built
            // with false as its second argument.
            List<StatusMessageElement> StatusMessageElementList = new List<StatusMessageElement>();

            StatusMessageElement statusMessageelement = new StatusMessageElement(MsgType.General_Request, false, 1);
            statusMessageelement.strReceivedExpData = "Tester sent General request data packet.";
            statusMessageelement.strNotreceivedExpData = "Tester yet to sent General request data packet, please adjust the coil!";
            StatusMessageElementList.Add(statusMessageelement);

            StatusMessageElement statusMessageelement1 = new StatusMessageElement(MsgType.Specific_Request, true, 2);
            statusMessageelement1.strReceivedExpData = "Tester sent Specific request data packet.";
            statusMessageelement1.strNotreceivedExpData = "Tester yet to sent Specific request data packet, please adjust the coil!";
            StatusMessageElementList.Add(statusMessageelement1);

            StatusMessageElement statusMessageelement2 = new StatusMessageElement(MsgType.FODstatusPacket, true, 3);
            statusMessageelement2.strReceivedExpData = "Tester sent FOD status data packet.";
            statusMessageelement2.strNotreceivedExpData = "Tester yet to sent FOD status data packet, please adjust the coil!";
            StatusMessageElementList.Add(statusMessageelement2);

            StatusMessage statusMessage = new StatusMessage(StatusMessageElementList, 3); // here 3 is expected count
            return statusMessage;
        }
    }
}
