/*
 * Runs the same ping and identification capture as the other identification case, but passes 2 as
 * the first startTestCase_MPP argument, and grades restricted-mode behaviour in three subtests.
 * Validation first finds an extended identification phase holding an XID packet, checked with
 * MPP_Restricted decoding. That XID check must PASS before anything else is examined. It then
 * finds a second extended identification phase with an Identification message and checks its ID
 * and XID packets. Finally it requires that no MPP acknowledgement follows the configuration
 * packet. ts1 carries both the first XID check and the later ID packet check, so its final verdict
 * is shaped by both.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using static AppFrameWork.ExtensionMethods;
using static AppFrameWork.StaticHelpers;
using static QiDataModelTPR.QIvalidationhelper;

namespace QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements.Ping_and_Identification_Phase
{
    public class TD_1_10_2_2_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC2 : iTestCase
    {
        #region Properties

        #region Base Class Members

        /// <summary>
        /// Tester communication object that the constructor fetches from GetTesterCommCfgObject. It
        /// is used for capture and for all packet lookups during validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the helpers captured by ExecuteTestcase. It starts empty, so an unselected or
        /// skipped run leaves Count at zero.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        public QiDataResultsModel.TestCaseDetails testCase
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
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        public TD_1_10_2_2_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion Base Class Members

        #endregion Properties

        #region Base Class Methods

        public bool ExecuteTestcase()
        {
            bool functionReturnValue = false;
            // Paired with Stop_Service at the end of the method, which runs even when the test is
            // not selected. When the test is not selected, no helper is added and ValidateTest
            // reports Error.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if ((testCase.TestResultObject.m_IsSelected))
            {
                CoilType action = CoilType.CoilC;
                ObjComm.startTestCase_MPP(2, action, MPP_TestCase_Phase.Ping_ID_Phase, true, true, null, 0, 0, false, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.CoilA, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, action, true, true);
                // Waits for the capture before Getupdatedmsgs reads the collected messages into
                // the new helper.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subTest1, action));
            }
            ObjComm.Stop_Service(testCase.TestId);
            // Returns false on every path; results live in testCase.TestResultObject.
            return functionReturnValue;
        }

        public bool ValidateTest()
        {
            bool functionReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages. Verify the setup and rerun.");
            }
            return functionReturnValue;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool functionReturnValue = false;
            try
            {
                var ts1 = new QiDataResultsModel.QITestResult($"TD_1_10_2_2 : Verify ID packet Major, Minor versions and Ext field", 1);
                var ts2 = new QiDataResultsModel.QITestResult($"TD_1_10_2_2 : Verify the restricted field and no frequency change", 2);
                var ts3 = new QiDataResultsModel.QITestResult($"TD_1_10_2_2 : Verify PTx enters MPP restricted mode", 3);

                // This search starts from phase index 0. The index of the phase it finds becomes
                // the starting index for the second phase search below.
                var MPPXID = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.qiPhase_ID_Extended, 0, 0, MsgType.XIdPkt);
                if (MPPXID != null)
                {
                    var XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPPXID.qIMsgs, MsgType.XIdPkt, MsgDecodedEnum.MPP_Restricted, -1);
                    // ts1 receives this verdict but is not added yet. It is added only after the
                    // ID packet check or on one of the Error branches.
                    ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(ts1, XID, 254, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                    // Only a PASS lets validation continue. Any other outcome sends ts1 to the
                    // branch that overwrites the verifier's result with Error and the
                    // restricted-bit description.
                    if (ts1.TestResult == TestResult.PASS)
                    {
                        // Passes the first phase's index as the search start, where the first
                        // search used 0.
                        var nextPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.qiPhase_ID_Extended, MPPXID.index, 0, MsgType.Identification);
                        if (nextPhase != null)
                        {
                            var idphase = ObjComm.obj_MPPhelper.GetExpectedQIMessage(nextPhase.qIMsgs, MsgType.Identification, MsgDecodedEnum.BasicDevice, -1);
                            if (idphase != null)
                                ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(ts1, idphase, 2, 0, -1, 1, -1, -1);
                            else
                            {
                                ts1.UpdateTestResult(TestResult.Error);
                                ts1.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                            }
                            // ts1 is added here whether or not the ID packet was found.
                            testobj.AddTest(ts1, true);

                            // The XID packet is taken from the second phase, not the first, and
                            // verified with the same arguments as the first XID check.
                            var prop_xid = ObjComm.obj_MPPhelper.GetExpectedQIMessage(nextPhase.qIMsgs, MsgType.XIdPkt, MsgDecodedEnum.MPP_Restricted, -1);
                            if (prop_xid != null)
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(ts2, prop_xid, 254, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                            else
                            {
                                ts2.UpdateTestResult(TestResult.Error);
                                ts2.UpdateTestDesc("XID packet was not sent. Verify setup and rerun.");
                            }
                            // ts2 is added whether the XID packet was verified or marked Error.
                            testobj.AddTest(ts2, true);

                            //verify the power phase entering into the FSK sequence.
                            var cfg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(nextPhase.qIMsgs, MsgType.MPP_Cfg, MsgDecodedEnum.Header, -1);
                            if (cfg != null)
                            {
                                // "if PRX transmits an ACk fromFSK when there is no restricted button set before sending the "CFG 1" message, then FSK pattern detection also must work correctly
                                //              And this ACK(FSK) may mislead the test, beacuse of these reasons we are verifying that no "MPP_Ack" msg should received after the Cfg msg(with neg =1).
                                var fskack = ObjComm.obj_MPPhelper.GetQImessageResponse(nextPhase.qIMsgs, cfg, MsgDecodedEnum.MPP_Ack);
                                // No MPP_Ack response to the configuration packet is the pass
                                // condition. Any response found is a FAIL, and the result is
                                // mapped to that response rather than to the configuration packet.
                                if (fskack == null)
                                {
                                    ts3.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ts3, cfg, "");
                                    testobj.AddTest(ts3, true);
                                }
                                else
                                {
                                    ts3.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ts3, fskack, $"FSK MPP pattern received after the CFG packet.");
                                    testobj.AddTest(ts3, true);
                                }
                            }
                            else
                            {
                                ts3.UpdateTestResult(TestResult.Error);
                                ts3.UpdateTestDesc("Configuration packet was not sent. Verify setup and rerun.");
                                testobj.AddTest(ts3, true);
                            }
                        }
                        else
                        {
                            // On this branch only ts1 is reported; ts2 and ts3 are never added.
                            ts1.UpdateTestResult(TestResult.Error);
                            ts1.UpdateTestDesc("Identification phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                            testobj.AddTest(ts1, true);
                        }
                    }
                    else
                    {
                        // The description is set before the result here, the reverse order of the
                        // other Error branches.
                        ts1.UpdateTestDesc("128kHz sequence restricted bit was not set to 1 in the XID packet. Verify setup and rerun.");
                        ts1.UpdateTestResult(TestResult.Error);
                        testobj.AddTest(ts1, true);
                    }
                }
                else
                {
                    ts1.UpdateTestDesc("Identification phase was not found at 128kHz operating frequency. Verify setup and rerun.");
                    ts1.UpdateTestResult(TestResult.Error);
                    testobj.AddTest(ts1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so subtests already added stay on testobj
                // and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }

            return functionReturnValue;
        }

        #endregion Base Class Methods
    }
}
