using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    //*************************************************************************************************************
    /// <summary>
    /// class <c> TD_1_11_10_1_MPP_PTX_CPX_NEG_PHASE_ENTRY_FSK_02</c> concerns with verification of one XID exchange.
    /// In this testcase, the BSUT is expected to respond for extended capabilites of the pTx with GET_PLAPX_REQUEST and resopnding with 254 bytes of PTX_EXTENDED_IDENTIFICATION always.
    /// This testcase supports both FSK and megahertz frequencies
    /// Corresponds to bsut only 11_10_6
    /// </summary>
    //*************************************************************************************************************
    public class TD_1_11_10_1_MPP_PTX_CPX_NEG_PHASE_ENTRY_FSK_02 : iTestCase
    {
        /// <summary>
        /// Shared tester communication object, taken from the static accessor in the constructor.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        //******************************************************************************
        /// <summary>
        /// Testcase object
        /// </summary>
        //******************************************************************************
        private TestCaseDetails testObj = null;
        //******************************************************************************
        /// <summary>
        /// Store compliance messages for validation
        /// </summary>
        //******************************************************************************
        private List<QIvalidationhelper> _qivalidation = null;
        #region Iftestcase members

        //******************************************************************************
        /// <summary>
        /// Properties to Retieve and store testcase objects
        /// </summary>
        //******************************************************************************
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        //******************************************************************************
        /// <summary>
        /// Instance to the communication setup
        /// </summary>
        //******************************************************************************
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        //******************************************************************************
        /// <summary>
        /// Properties to Retieve and store testcase objects
        /// </summary>
        //******************************************************************************
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion

        //*****************************************************************************
        /// <summary>
        /// constructor
        /// Initialize testcase objects
        /// </summary>
        //*****************************************************************************
        public TD_1_11_10_1_MPP_PTX_CPX_NEG_PHASE_ENTRY_FSK_02()
        {
            // Like the other negotiation tests, this uses the accessor-provided object rather than
            // creating its own.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        //******************************************************************************
        /// <summary>
        /// Method -> ExecuteTestcase() will perform the following tasks: \n
        /// 1) collection of HW Referennce data via Fixeture Object \n
        /// 2) Execution of testcase
        /// 3) Initiation of validation of test case once execution is completed
        /// Returns boolean status to the caller.
        /// </summary>
        //******************************************************************************
        public bool ExecuteTestcase()
        {

            // Never set to true; the outcome is stored in the test result object.
            bool status = false;

            // Runs before the selection check and is paired with Stop_Service at the end.
            ObjComm.Start_Service(testCase.TestId);


            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType cTypeMPP = CoilType.eMPP_CoilType;

                //invoke stack for requested coil configuration
                m_ObjComm.startTestCase_MPP(5, cTypeMPP, MPP_TestCase_Phase.Negotiation_Phase, true, true);

                //Remove Load
                m_ObjComm.Pol_UserInteractions(TestAction.UserTouchAction_NONE, CoilType.eBPP_CoilType, true, true);

                //place the load in MEsh
                m_ObjComm.Pol_UserInteractions(TestAction.UserTouchAction_LOADDATAMESH, cTypeMPP, true, true);

                //wait for valid messages from BSUT
                m_ObjComm.waitforvalidMsgs(10, 180, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // One helper per run; ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_1_11_10_1_Subtc_1, cTypeMPP));



            }
            // Stops the service on both the selected and unselected paths.
            m_ObjComm.Stop_Service(testCase.TestId);
            return status;
        }//function

        //******************************************************************************
        /// <summary>
        /// Method -> ValidateTest() will validate following for the given MPP testcase
        /// -BSUT enters Identification & Configuration
        /// -BSUT sends Id packet
        /// -BSUT sends Xid packet
        /// -bsut enters negotation phase
        /// -tester sends GET/Req packet/PtxExtended capabaility
        /// -check if response message is encoded in 128 cylces
        /// Returns boolean status to the caller.
        /// </summary>
        //******************************************************************************
        public bool ValidateTest()
        {
            // Never set; the return value is always false.
            bool status = false;

            // An empty list means ExecuteTestcase captured nothing or the test was not selected.
            if (_qivalidation.Count > 0)
            {
                // Validates only the first captured helper.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                //update testcase
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With nothing captured, the whole test case fails.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }//function
        //******************************************************************************
        /// <summary>
        /// Method -> ValidateSubtest() will validate following for the given MPP testcase
        /// -BSUT enters Identification & Configuration
        /// -BSUT sends Id packet
        /// -BSUT sends Xid packet
        /// -bsut enters negotation phase
        /// -tester sends GET/Req packet/PtxExtended capabaility
        /// -check if response message is encoded in 128 cylces
        /// Returns boolean status to the caller.
        /// </summary>
        //******************************************************************************
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Never set; the results go into testobj.
            bool status = false;
            // Exceptions are only logged, so subtests added before a throw remain.
            try
            {

                //**************************************************************************
                //**Create all subtest items
                //**************************************************************************
                QITestResult IDPktTest = new QITestResult("TD_1_11_10_1: Verify Major and Minor,Ext field", 1);
                // Unlike the ID and XID subtests, later subtests are added only on the path that
                // reaches them.
                QITestResult XIDPkettest = new QITestResult("TD_1_11_10_1: Verify XID selector,Restricted , frequency change request bit", 2);

                QITestResult BSUT_Enter_phase = new QITestResult("TD_1_11_10_1: Verify BSUT entering Negotiation Phase", 3);
                QITestResult GetReq_PTX_XID_Packet = new QITestResult("TD_1_11_10_1: Verify GET request PTX XID and its response", 4);
                QITestResult FreqCyclesCalc = new QITestResult("TD_1_11_10_1: Verify FSK decoding cycles", 5);

                //**************************************************************************
                //**Get qiphase info
                //**************************************************************************
                QIPhaseControl qIphaseID = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.NONE, 1);

                //**************************************************************************
                //**Check if qiphase item is null
                //**************************************************************************
                if (qIphaseID != null)
                {
                    //**************************************************************************
                    //**Confirm that ID packet is reached with major version as 13 & Ext field as 2
                    //**************************************************************************
                    QIMsg IDMsg = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIphaseID.qIMsgs, MsgType.Identification, MsgDecodedEnum.DECODED_CORRECTLY);
                    //**************************************************************************
                    //**Check if IDMsg item is null
                    //**************************************************************************
                    if (IDMsg != null)
                        m_ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(IDPktTest, IDMsg, 2, 0, -1, 1);
                    else
                    {
                        // A missing ID packet is recorded as a failure but validation continues
                        // with the XID.
                        IDPktTest.UpdateTestResult(TestResult.FAIL);
                        IDPktTest.UpdateTestDesc("Identification packet was not found, Verify setup and rerun");

                    }
                    //**************************************************************************
                    //**Add the result..
                    //**************************************************************************
                    testobj.AddTest(IDPktTest);

                    //**************************************************************************
                    //**Confirm that XID packet is reached with XID selector is (254 byte response), Restricted bit is set to 0 and fc_r bit should be set to 1
                    //**************************************************************************
                    QIMsg XIDMsg = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIphaseID.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.DECODED_XID);

                    //**************************************************************************
                    //**Check if XIDMsg is null
                    //**************************************************************************
                    if (XIDMsg != null)
                        m_ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(XIDPkettest, XIDMsg, 254);
                    else
                    {
                        XIDPkettest.UpdateTestResult(TestResult.FAIL);
                        XIDPkettest.UpdateTestDesc("XID Packet not sent, Verify setup and rerun");
                    }

                    // Added on both the found and missing paths.
                    testobj.AddTest(XIDPkettest);

                    // Get qiphase
                    QIPhaseControl qIphaseNego = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, qIphaseID.index);
                    //**************************************************************************
                    //**Check if qiphase item is null
                    //**************************************************************************
                    if (qIphaseNego != null)
                    {
                        //**************************************************************************
                        //**Confirm that BSUT has entered negotiation
                        //**************************************************************************
                        BSUT_Enter_phase.UpdateTestResult(TestResult.PASS);
                        // The phase type name from the capture is put into the description.
                        BSUT_Enter_phase.UpdateTestDesc($"BSUT entered {qIphaseNego.PhaseType}");
                        testobj.AddTest(BSUT_Enter_phase);

                        //**************************************************************************
                        //**Confirm that tester has requesting for PTX extended capabilities
                        //**************************************************************************
                        QIMsg msgReqPTXXCap = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIphaseNego.qIMsgs, MsgType.GET_PLAPX, MsgDecodedEnum.Decode_Complete_MPP, 0);

                        //**************************************************************************
                        //**Check if qiphase item is null
                        //**************************************************************************
                        if (msgReqPTXXCap != null)
                        {
                            // Set before the response is searched for and set again when the
                            // response arrives; it is added only on the response-present path or
                            // one of the failure paths below.
                            GetReq_PTX_XID_Packet.UpdateTestResult(TestResult.PASS);
                            // Request value 0 selects the PTx extended identification request.
                            m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReq_PTX_XID_Packet, msgReqPTXXCap, $"Tester sent {msgReqPTXXCap.msgType} packet to get the PTx Extended Identification at {StaticHelpers.FormatTime(msgReqPTXXCap.dStartTime)}");

                            //**************************************************************************
                            //**Confirm that PTX responded to said GET request
                            //**************************************************************************
                            QIMsg plaXcapMsg = m_ObjComm.obj_MPPhelper.GetQImessageResponse(qIphaseNego.qIMsgs, msgReqPTXXCap, MsgDecodedEnum.DECODED_CODE_MPPXCAPORECAPRESPONSE);

                            //**************************************************************************
                            //**Check if qiphase item is null
                            //**************************************************************************
                            if (plaXcapMsg != null)
                            {

                                //**************************************************************************
                                //**Confirm that the XID response is encoded in 128 cycles
                                //**************************************************************************
                                {
                                    // The response being present is all that is required for this
                                    // subtest; the timing check is a separate subtest.
                                    GetReq_PTX_XID_Packet.UpdateTestResult(TestResult.PASS);
                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(GetReq_PTX_XID_Packet, plaXcapMsg, $"PTx sent {plaXcapMsg.msgType} packet at {StaticHelpers.FormatTime(plaXcapMsg.dStartTime)}");
                                    // Added once here, before the timing subtest, so a timing miss
                                    // does not affect it.
                                    testobj.AddTest(GetReq_PTX_XID_Packet);

                                    //check message length/cycles for 128KHZ case calculation
                                    //as Getrequest PLAPX9 response for 254 byte will always give 128 khz
                                    double cnt = 0.0078125;
                                    // Message duration in the capture's time units; the scaling
                                    // below treats it as seconds.
                                    double msglen = (plaXcapMsg.dStopTime - plaXcapMsg.dStartTime);
                                    // The constant is 1/128, so the value works out to msglen *
                                    // 1024. Example: a message lasting 0.125 gives 128.
                                    double lenStat = ((msglen / cnt) / 125) * 1000;
                                    //100 & 156 for devaition of 25%
                                    if (lenStat >= 100 && lenStat <= 156)
                                    {
                                        // The band from 100 to 156 accepts about 128 with some
                                        // tolerance on either side.
                                        FreqCyclesCalc.UpdateTestResult(TestResult.PASS);
                                        m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(FreqCyclesCalc, plaXcapMsg, $"Response message of GetRequest/PTx XID was encoded in 128 cycles");

                                    }
                                    else
                                    {
                                        // An out-of-range duration is reported as FAIL.
                                        FreqCyclesCalc.UpdateTestResult(TestResult.FAIL);
                                        m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(FreqCyclesCalc, plaXcapMsg, $"Response message of GetRequest/PTx XID was not encoded in 128 cycles");
                                    }
                                    // Added on both timing outcomes.
                                    testobj.AddTest(FreqCyclesCalc);

                                }
                            }
                            else
                            {
                                // Missing response: the GET request subtest is marked failed and
                                // the timing subtest is never added.
                                GetReq_PTX_XID_Packet.UpdateTestResult(TestResult.FAIL);
                                GetReq_PTX_XID_Packet.UpdateTestDesc($"PTx failed to send Extended Power Transmitter Identification packet, verify setup and rerun");
                                testobj.AddTest(GetReq_PTX_XID_Packet);
                            }

                        }
                        else
                        {
                            GetReq_PTX_XID_Packet.UpdateTestResult(TestResult.FAIL);
                            GetReq_PTX_XID_Packet.UpdateTestDesc($"GET_Request packet to get the PTx Extended capabilities was not found, Verify & rerun");
                            testobj.AddTest(GetReq_PTX_XID_Packet);
                        }

                    }
                    else
                    {
                        BSUT_Enter_phase.UpdateTestResult(TestResult.FAIL);
                        BSUT_Enter_phase.UpdateTestDesc($"BSUT failed to enter Negotiation Phase, verify setup and rerun");
                        testobj.AddTest(BSUT_Enter_phase);
                    }
                }
                else
                {
                    // Without an identification phase, only IDPktTest is recorded and none of the
                    // other subtests appear.
                    IDPktTest.UpdateTestResult(TestResult.FAIL);
                    IDPktTest.UpdateTestDesc($"Tester could not establish communication with BSUT");
                    testobj.AddTest(IDPktTest);
                }

            }
            catch (Exception ex)
            {
                // Only the exception is logged; results already added stay as they are.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FILE_ONLY, $"{ testCase.TestId } --> ValidateSubtest()" + ex);
            }
            // Always false; the outcome is in the subtest results.
            return status;
        }//function

    }
}
