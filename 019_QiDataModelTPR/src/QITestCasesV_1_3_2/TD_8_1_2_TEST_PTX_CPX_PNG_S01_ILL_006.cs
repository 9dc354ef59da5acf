/*
 * Carries out a TD 8.1.2 case on the resting PTx coil where the tester is to send a NEGO packet,
 * then validates the result. ExecuteTestcase prepares the tester with the encoded test identifier
 * and prompts the user to place and lift the receiver. It then waits for the Renegotiate status
 * and stores one snapshot. ValidateTest checks that snapshot through Validate812 with the Request
 * decoded kind.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_006 : iTestCase
    {
        /// <summary>
        /// Tester connection taken from GetTesterCommCfgObject at construction and used for every
        /// step in both phases.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One entry is added per selected execution; validation reads entry 0 only and reports
        /// INCONCLUSIVE when the list is empty.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #region Public Members

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion


        public TD_8_1_2_TEST_PTX_CPX_PNG_S01_ILL_006()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Called before the selection check and matched by Stop_Service afterwards, so the
            // service is opened and closed whether or not the case runs.
            ObjComm.Start_Service(testCase.TestId.ToString(),null,false);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> ldata = new List<byte>();
                // The NEGO test identifier is encoded to bytes, replacing the empty list and
                // forming the data for StartTestCase_V_1_3.
                ldata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Verify_Negotiation_NEGO_packet_rev_1_6);
                ObjComm.StartTestCase_V_1_3(2, CoilType.PTx_restingCoil, SectionID.Section_7, false, true, ldata);
                ObjComm.Pol_UserInteractions(TestAction.Place_RX_On_TX_Below_Corner, CoilType.PTx_restingCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Lift_RX_From_corner_of_the_TX, CoilType.PTx_restingCoil, true, true, false);
                // The wait is driven by the Renegotiate status from AddStatusMsgs, the one-minute
                // delay, and the update count held by ObjComm.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages are wrapped with no compliance subtest and the resting
                // coil for later validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PTx_restingCoil));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bRetVal;
        }

        public bool ValidateTest()
        {
            bool bRetVal = false;
            // An empty list means no capture, for example when the case was unselected, and this
            // leads to INCONCLUSIVE.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return bRetVal;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                // update the functional level description. 
                QITestResult testResult = new QITestResult("TD_8_1_2 : Verify Negotiation packet");
                QITestResult testResultPoints = new QITestResult("TD_8_1_2 : Verify T-terminate", 1);
                double tValue = 0;
                // Validates against MsgType.Renegotiate with argument 0 and
                // MsgDecodedEnum.Request; the qITest parameter is not passed on.
                ObjComm.objhelper.Validate812(qIvalidationhelper, testCase.TestResultObject, MsgType.Renegotiate, 0, MsgDecodedEnum.Request,ObjComm);
            }
            catch (Exception ex)
            {
                // The exception is written to the debug log with the test id and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bRetVal;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> txsmg = new List<StatusMessageElement>();
            // The single expected element uses the Renegotiate type, which is the same type
            // Validate812 checks.
            StatusMessageElement t1Figsmgs1e = new StatusMessageElement(MsgType.Renegotiate, false, 1, MsgDecodedEnum.initialstatusmg);
            t1Figsmgs1e.strReceivedExpData = "Tester sent NEGO packet.";
            t1Figsmgs1e.strNotreceivedExpData = "Tester yet to send NEGO packet!";
            txsmg.Add(t1Figsmgs1e);
            return new StatusMessage(txsmg, 1);
        }
    }
}
