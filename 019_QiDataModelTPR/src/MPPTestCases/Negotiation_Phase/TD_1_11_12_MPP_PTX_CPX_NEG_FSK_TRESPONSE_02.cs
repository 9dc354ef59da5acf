/*
 * Runs an MPP negotiation test on an A31 coil and checks that the device under test entered the
 * negotiation phase and met tResponse timing on three GET requests, each graded by
 * Verify_tResponse. ExecuteTestcase drives the tester between Start_Service and Stop_Service and
 * stores one capture; ValidateTest, run afterwards, passes the first capture to ValidateSubtest.
 * The checks are nested, so a missing XID request leaves out both the ECAP and PLAP subtests, and
 * a missing ECAP request leaves out PLAP.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Numerics;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_12_MPP_PTX_CPX_NEG_FSK_TRESPONSE_02 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_1_11_12_MPP_PTX_CPX_NEG_FSK_TRESPONSE_02()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Only a selected case drives the tester; the service is started and stopped either way,
        /// and an unselected run stores no capture, so ValidateTest reports NA.
        /// </summary>
        public bool ExecuteTestcase()
        {
            var ret = false;

            ObjComm.Start_Service(testCase.TestId);
           
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.A31;


                ObjComm.startTestCase_MPP(Convert.ToByte(MPPProtocol.MPP_PTx_CPx_NEG), coilType,(MPP_TestCase_Phase)MPP_TestCase_Phase.Normal_MPP);
                ObjComm.Pol_UserInteractions(TestAction.Connect, Config.PsType, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Place, coilType, true, true);                
                // Waits on the tester's message updates, counted from the current
                // iFWmsupdateCount, before the captured messages are taken.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Pos, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return ret;
        }
        public bool ValidateTest()
        {
            bool ret = false;
            // Element 0 is the capture from ExecuteTestcase; anything added later is ignored.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-submits the parent's own result after ValidateSubtest has added its subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }
        /// <summary>
        /// START: TD_1_11_12
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            try
            {
                // Built up front, but each result is added to testobj only when its branch is
                // reached.
                var Negotiation_Enter_Verify = new QITestResult("TD_1_11_12 : Verify BSUT entering Negotiation Phase", 1);

                var Response_Time_XID = new QITestResult("TD_1_11_12 : Verify tResponse timing for GetRequest XID ", 2);
                var Response_Time_ECAP = new QITestResult("TD_1_11_12 : Verify tResponse timing for GetRequest ECAP ", 3);
                var Response_Time_PLAP = new QITestResult("TD_1_11_12 : Verify tResponse timing for GetRequest PLAP ", 4);

                // The extra arguments (0, 0, MsgType.NONE, 1) narrow the phase search. Only a
                // non-null phase counts as entering negotiation.
                var Negotiation_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.NONE, 1);

                if (Negotiation_Phase != null)
                {
                    // Entering the negotiation phase is the first subtest and passes on the phase
                    // alone.
                    Negotiation_Enter_Verify.UpdateTestResult(TestResult.PASS);
                    Negotiation_Enter_Verify.UpdateTestDesc("BSUT entered Negotiation Phase");
                    testobj.AddTest(Negotiation_Enter_Verify);

                    // Takes the last TXIDRequest GET request in the phase; the final argument 0
                    // sets this lookup apart from the two below.
                    var GetXID_Req_Packet = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Negotiation_Phase.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.TXIDRequest, 0);

                    if (GetXID_Req_Packet != null)
                    {
                        // Verify_tResponse measures against the phase's messages and writes the
                        // verdict into Response_Time_XID.
                        ObjComm.obj_MPPhelper.Verify_tResponse(Negotiation_Phase.qIMsgs, Response_Time_XID, GetXID_Req_Packet, MsgDecodedEnum.TXIDRequest);

                        testobj.AddTest(Response_Time_XID);

                        // Uses the same decoded type as the XID lookup and differs from it only in
                        // the final argument, 4.
                        var GET_Req_ECap = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Negotiation_Phase.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.TXIDRequest, 4);

                        if (GET_Req_ECap != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_tResponse(Negotiation_Phase.qIMsgs, Response_Time_ECAP, GET_Req_ECap, MsgDecodedEnum.TXIDRequest);

                            testobj.AddTest(Response_Time_ECAP);

                            // Differs from the XID lookup only in the final argument, 3.
                            var GetReq_PLAP = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Negotiation_Phase.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.TXIDRequest, 3);
                            // This if has no braces, so only the Verify_tResponse call is
                            // conditional; the else fills Response_Time_PLAP with NA.
                            if (GetReq_PLAP != null)

                                ObjComm.obj_MPPhelper.Verify_tResponse(Negotiation_Phase.qIMsgs, Response_Time_PLAP, GetReq_PLAP, MsgDecodedEnum.TXIDRequest);
                            else
                            {
                                Response_Time_PLAP.UpdateTestResult(TestResult.NA);
                                Response_Time_PLAP.UpdateTestDesc("GET Request PTx Power Loss Accounting Parameter packet was not found, Verify & rerun");

                            }
                            // Response_Time_PLAP is added in both cases, so a missing PLAP request
                            // never hides the two earlier results.
                            testobj.AddTest(Response_Time_PLAP);
                        }
                        else
                        {
                            Response_Time_ECAP.UpdateTestResult(TestResult.NA);
                            Response_Time_ECAP.UpdateTestDesc("GET Request PTx Extended Capabilities packet was not found, Verify & rerun");
                            testobj.AddTest(Response_Time_ECAP);

                        }
                    }
                    else
                    {
                        // Reported NA, and the ECAP and PLAP subtests are not added at all.
                        Response_Time_XID.UpdateTestResult(TestResult.NA);
                        Response_Time_XID.UpdateTestDesc("GET Request PTx Extended identification packet was not found, Verify & rerun");
                        testobj.AddTest(Response_Time_XID);
                    }

                }
                else
                {
                    // When the phase is missing, this is the only subtest reported.
                    Negotiation_Enter_Verify.UpdateTestResult(TestResult.NA);
                    Negotiation_Enter_Verify.UpdateTestDesc("BSUT failed to enter Negotiation Phase");
                    testobj.AddTest(Negotiation_Enter_Verify);
                }

            }
            catch (Exception ex)
            {
                // Results added before an exception stay in testobj; the rest are not added.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return ret;
        }
    }
}
