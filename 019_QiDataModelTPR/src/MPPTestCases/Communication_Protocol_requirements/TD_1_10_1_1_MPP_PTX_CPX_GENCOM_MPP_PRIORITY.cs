/*
 * Checks that MPP communication is negotiated with the BSUT. It captures one run with phase
 * MPP_Communication_Priority, then grades an extended identification phase that holds a
 * configuration packet. Four subtest objects are created, with order numbers 1, 4, 2 and 3. ts1 is
 * reported only when that phase is missing; ts2 (XID), ts3 (negotiation bit) and ts4 (BSUT
 * response) cover the normal path. The XID check and the configuration checks are independent, so
 * a missing XID packet still lets ts3 and ts4 be graded.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using static AppFrameWork.ExtensionMethods;
using static AppFrameWork.StaticHelpers;
using static QiDataModelTPR.QIvalidationhelper;

namespace QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements
{
    public class TD_1_10_1_1_MPP_PTX_CPX_GENCOM_MPP_PRIORITY : iTestCase
    {
        #region Properties   

        #region Base Class Members

        /// <summary>
        /// Communication object shared by capture and validation. The constructor sets it from
        /// GetTesterCommCfgObject.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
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
        public TD_1_10_1_1_MPP_PTX_CPX_GENCOM_MPP_PRIORITY()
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
            // Start_Service is always paired with Stop_Service below, even when the test is not
            // selected. In that case no helper is added and ValidateTest reports Error.
            ObjComm.Start_Service(testCase.TestId,null,false,223);

            if ((testCase.TestResultObject.m_IsSelected))
            {
                CoilType action = CoilType.CoilC;

                // The arguments match the identification cases with first argument 1; only the
                // test case phase differs.
                ObjComm.startTestCase_MPP(1, action, MPP_TestCase_Phase.MPP_Communication_Priority, true, true,null,0,0,false,true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.CoilA, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, action, true, true);
                // Blocks on the capture before Getupdatedmsgs hands the collected messages to the
                // new helper.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subTest1, action));

            }
            ObjComm.Stop_Service(testCase.TestId);

            return functionReturnValue;
        }

        public bool ValidateTest()
        {
            bool functionReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded; the parent result is then re-applied from its
                // own TestResult.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun");
            }
            return functionReturnValue;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool functionReturnValue = false;

            try
            {
                // ts1 never passes. It is added only in the Error branch where the phase is not
                // found.
                var ts1 = new QiDataResultsModel.QITestResult($"TD_1_10_1_1 : Establish Communication with BSUT", 1);
                // The second constructor argument sets order numbers that differ from creation
                // order: the XID check is number 4, after the CFG (2) and ACK (3) checks.
                var ts2 = new QiDataResultsModel.QITestResult($"TD_1_10_1_1 : Verify XID packet", 4);
                var ts3 = new QiDataResultsModel.QITestResult($"TD_1_10_1_1 : Verify CFG packet NEG bit configured as 1", 2);
                var ts4 = new QiDataResultsModel.QITestResult($"TD_1_10_1_1 : Verify MPP-ACK from BSUT", 3);

                // The phase search is keyed on an MPP_Cfg message, so a phase with an XID packet
                // but no configuration packet is not selected.
                var MPP_ID_Ext_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.qiPhase_ID_Extended, 0, 0, MsgType.MPP_Cfg);
                if (MPP_ID_Ext_Phase != null)
                {
                    // The XID packet's mere presence passes ts2. Its fields are not verified here,
                    // unlike the identification cases that call
                    // Verify_MPP_ExtendedIdentificationPacket.
                    var XIDmsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPP_ID_Ext_Phase.qIMsgs, MsgType.XIdPkt, MsgDecodedEnum.QI_Capabilities, 254);
                    if (XIDmsg != null)
                    {
                        //XID message contains the "MPP support"
                        ts2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ts2, XIDmsg, $"PRX advertised MPP support in XID packet");
                        testobj.AddTest(ts2, true);
                    }
                    else
                    {
                        ts2.UpdateTestResult(TestResult.Error);
                        ts2.UpdateTestDesc($"PRx failed to send the XID packet with MPP support");
                        testobj.AddTest(ts2, true);
                    }

                    //contains Cfg Message
                    var ConfigMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPP_ID_Ext_Phase.qIMsgs, MsgType.MPP_Cfg, MsgDecodedEnum.MPP_NegotiationBit, 1);

                    if (ConfigMsg != null)
                    {
                        // The element is read again so its value can appear in the description. If
                        // it is missing, ts3 is not added, but the response check below still
                        // runs.
                        var negbit = ConfigMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.MPP_NegotiationBit);

                        if (negbit != null)
                        {
                            // A value other than 1 gives Error, not FAIL.
                            if (negbit.ParamValue == 1)
                                ts3.UpdateTestResult(TestResult.PASS);
                            else
                                ts3.UpdateTestResult(TestResult.Error);

                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ts3, ConfigMsg, $"Tester initiated CFG packet with Neg bit [{negbit.ParamValue}]");
                            testobj.AddTest(ts3, true);
                        }

                        //contains MPP_Ack
                        var ackmsg = ObjComm.obj_MPPhelper.GetQImessageResponse(MPP_ID_Ext_Phase.qIMsgs, ConfigMsg, MsgDecodedEnum.MPP_Ack);

                        if (ackmsg != null)
                        {
                            // The response passes only when its message type is Sig_str, and any
                            // other type fails. The description names the type found and its start
                            // time, for example a different type reports as that type with its
                            // timestamp.
                            if (ackmsg.msgType == MsgType.Sig_str)
                                ts4.UpdateTestResult(TestResult.PASS);
                            else
                                ts4.UpdateTestResult(TestResult.FAIL);

                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ts4, ackmsg, $"BSUT responded with {ackmsg.msgType} message at {StaticHelpers.FormatTime(ackmsg.dStartTime)}");
                            testobj.AddTest(ts4, true);
                        }
                        else
                        {
                            // A missing response is Error, not FAIL, so ts4 is still added and the
                            // run is flagged for a rerun.
                            ts4.UpdateTestResult(TestResult.Error);
                            ts4.UpdateTestDesc($"Response message for the configuration packet is not found. Verify setup and rerun");
                            testobj.AddTest(ts4, true);
                        }
                    }
                    else
                    {
                        ts3.UpdateTestResult(TestResult.Error);
                        ts3.UpdateTestDesc($"PRx failed to send the configuration packet with the Neg bit set to 1.");
                        testobj.AddTest(ts3, true);
                    }
                }
                else
                {
                    ts1.UpdateTestResult(TestResult.Error);
                    ts1.UpdateTestDesc($"Tester could not establish communication with BSUT.");
                    testobj.AddTest(ts1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown. Subtests added before the failure remain,
                // and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }

            return functionReturnValue;
        }

        #endregion Base Class Methods
    }
}
