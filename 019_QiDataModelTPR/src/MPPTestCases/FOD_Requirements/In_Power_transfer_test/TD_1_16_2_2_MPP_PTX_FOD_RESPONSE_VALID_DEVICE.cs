/*
 * Two test classes run and check the same MPP foreign object detection scenario on a 360 kHz coil
 * at the mpp2 power mode. They differ only in the value passed to
 * configureMPP_LoadForPTXPotentialPower, 0 or 100, and in the second declaring iTestCase. In each
 * class, ExecuteTestcase sets the load value, starts the run, issues the DUT check and the 360 kHz
 * power-up, waits for messages and stores the capture. ValidateTest then passes the first stored
 * capture to ValidateSubtest, which finds a baseline collection phase and the EloadEnd firmware
 * assertion message. It then checks Get_Sys_Op_Param traffic after that point, looks for a later
 * Data_TX_Phase power transfer phase, and checks each LoadMotify packet's response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    /// <summary>
    /// Load value 0 variant. Its code matches the 100 variant below apart from the load argument,
    /// so the two stay in step only if they are edited together.
    /// </summary>
    public class TD_1_16_2_2_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC1_00
    {
        #region Private Members
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets; ExecuteTestcase appends one per selected run, and ValidateTest
        /// reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the tester communication object and the list of validation helpers.
        /// </summary>
        public TD_1_16_2_2_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC1_00()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Test Case Details
        /// <summary>
        /// Gets or sets the details of the test case.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// This class property instantiates <see cref="ObjComm"/> to facilitate QI communication and implement QI operations.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// This property is used to return the Validation helper class elements
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }

        /// <summary>
        /// This function intializes the test instruments.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Started before the selection check and stopped after it, so the service runs for
            // this test ID even when nothing is captured.
            ObjComm.Start_Service(testCase.TestId, null, false, 1000);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType actualcointet = CoilType.Coil_Type360;

                // The load value is set before startTestCase_MPP, so the run starts with it
                // already configured; this argument is what separates this class from the 100
                // variant.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(0);

                // Unlike the mpp15 test, this starts at mpp2 with five arguments; the DUT check on
                // the 128 coil and the 360 kHz power-up follow in the same order.
                ObjComm.startTestCase_MPP((int)PMCPower_Mode.mpp2, actualcointet, MPP_TestCase_Phase.PassiveForeignObjectDetection, false, true);

                ObjComm.Pol_UserInteractions(TestAction.CheckDut, CoilType.Coil_Type128, true, true);

                ObjComm.Pol_UserInteractions(TestAction.PowerUp360KHz, actualcointet, true, true);

                // Must return before Getupdatedmsgs reads the capture; 10 and 180 are passed as
                // given, with the current firmware message count.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.baseline, actualcointet));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return result;
        }
        /// <summary>
        /// This function verifies the results
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool result = false;
            // Requires a stored capture. An unselected case leaves the list empty, and this index
            // then throws outside the try in ValidateSubtest.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return result;
        }

        /// <summary>
        /// Sub-result 1 is added only when the baseline phase or the EloadEnd message is missing,
        /// and in that case 2 to 4 are never added. Otherwise 2, 3 and 4 are each added once, in
        /// that order.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result_ = false;
            try
            {
                var subtestsub = new QITestResult("TD_1_16_2_2 : Establish communication with BSUT", 1);

                var subtest2_2 = new QITestResult("TD_1_16_2_2 : Verify Target load power", 2);

                var subtest2_3 = new QITestResult("TD_1_16_2_2 : Verify power signal maintained", 3);
                
                var subtest1 = new QITestResult("TD_1_16_2_2 : Verify PLA response", 4);

                // Anchor phase: baseline collection searched from index 0 with the
                // Get_Sys_Op_Param type. Every later lookup reads its messages or starts from its
                // index.
                var Ptveriphase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.BASELINE_COLLECTION, 0,0 , MsgType.Get_Sys_Op_Param,0);
                if (Ptveriphase360 != null)
                {
                    // First EloadEnd firmware assertion message; its iMsgInd is the cut-off for
                    // the target load check.
                    var msgLOadEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.EloadEnd);
                    if(msgLOadEnd!=null)
                    {
                        // Keeps only Get_Sys_Op_Param messages whose index is strictly greater
                        // than the EloadEnd index, so a message at an equal index is excluded.
                        var msgPTVload = Ptveriphase360.qIMsgs.FindAll(x => (x.msgType == MsgType.Get_Sys_Op_Param)&&(x.iMsgInd> msgLOadEnd.iMsgInd));

                        // Receives subtest2_2 with the filtered messages and the values 3 and 5;
                        // both out values are discarded. Only a return above zero sets PASS here,
                        // and zero or less leaves the sub-result as it stood after the call.
                        var iTargetload = ObjComm.obj_MPPhelper.IsconsecutiveXCE(subtest2_2, out _, out _, msgPTVload, 3,5);
                        if (iTargetload>0)
                            subtest2_2.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(subtest2_2);

                        // Any power transfer phase after the anchor found with the Data_TX_Phase
                        // type counts as a detach. A detach fails sub-result 3 and maps it to that
                        // phase's first message, and its absence passes.
                        var Detachmesg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, Ptveriphase360.index, 0, MsgType.Data_TX_Phase, 0);
                        if (Detachmesg != null)
                        {
                            subtest2_3.UpdateTestResult(TestResult.FAIL);
                            // First() throws on an empty message list; the catch below would then
                            // log the exception, and no later sub-result would be added.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest2_3, Detachmesg.qIMsgs.First(), "Detach found at " + StaticHelpers.FormatTime(Detachmesg.qIMsgs.First().dStartTime, Units.MILLI));
                            testobj.AddTest(subtest2_3);
                        }
                        else
                        { subtest2_3.UpdateTestResult(TestResult.PASS); testobj.AddTest(subtest2_3); }

                        // FindAll returns an empty list, not null, when nothing matches. The loop
                        // then does nothing, qiMsgrsp stays null, and subtest1 is added with no
                        // result update or mapping.
                        var qiMsgadeRequest = Ptveriphase360.qIMsgs.FindAll(x => x.msgType == MsgType.LoadMotify);
                        if (qiMsgadeRequest != null)
                        {
                            QIMsg qiMsgrsp=null;
                            // Stops at the first response that is not an ACK or is missing.
                            // Example: three LoadMotify packets answered ACK, NAK, ACK give PASS,
                            // then FAIL and a break at the second, so the third is never checked
                            // and the mapping points at the NAK.
                            for (int i = 0; i < qiMsgadeRequest.Count; i++)
                            {
                                 qiMsgrsp = ObjComm.obj_MPPhelper.GetQImessageResponse(Ptveriphase360.qIMsgs, qiMsgadeRequest[i], MsgDecodedEnum.ResponsePLAPX);
                                if (qiMsgrsp != null)
                                {
                                    if (qiMsgrsp.msgType == MsgType.ACK)
                                        subtest1.UpdateTestResult(TestResult.PASS);
                                    else
                                    {
                                        subtest1.UpdateTestResult(TestResult.FAIL);
                                        subtest1.UpdateTestDesc(string.Format("{0} Response found for PLA packet at {1}", qiMsgrsp.msgType, StaticHelpers.FormatTime(qiMsgrsp.dStartTime, Units.MILLI)));
                                        break;
                                    }
                                }
                                else
                                {
                                    // A missing response breaks with qiMsgrsp null, so this
                                    // Incomplete result is added without a mapping.
                                    subtest1.UpdateTestResult(TestResult.INCOMPLETE);
                                    subtest1.UpdateTestDesc("Response message for PLA packet was not found, Verify sequence and rerun");
                                    break;
                                }
                            }
                            // Maps to the last response examined: the failing one after a break,
                            // or the final ACK when every packet was acknowledged.
                            if (qiMsgrsp!=null)
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest1, qiMsgrsp.GlobalPktIndex, qiMsgrsp.dStartTime, qiMsgrsp.dStopTime, "");

                            testobj.AddTest(subtest1);
                        }
                        else
                        {
                            subtest1.UpdateTestResult(TestResult.INCOMPLETE);
                            subtest1.UpdateTestDesc("PLA packet was not found, Verify sequence and rerun");
                            testobj.AddTest(subtest1);
                        }
                    }
                    else
                    {
                        subtestsub.UpdateTestResult(TestResult.INCOMPLETE);
                        subtestsub.UpdateTestDesc("Target load power was not regulated, Verify setup and rerun");
                        testobj.AddTest(subtestsub);
                    }
                }
                else
                {
                    subtestsub.UpdateTestResult(TestResult.INCOMPLETE);
                    subtestsub.UpdateTestDesc("360KHz sequence Power transfer phase was not found verify setup and rerun");
                    testobj.AddTest(subtestsub);
                }
            }
            catch (Exception ex)
            {
                // Logs with the test ID; sub-results already added stay on testobj, and the rest
                // are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
             
            return result_;
        }
        #endregion
    }

    /// <summary>
    /// Load value 100 variant that implements iTestCase. Apart from the load argument its members
    /// match the 0 variant line for line, so the notes there apply here.
    /// </summary>
    public class TD_1_16_2_2_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC1_100 : iTestCase
    {
        #region Private Members
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest reads only its first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the tester communication object and the list of validation helpers.
        /// </summary>
        public TD_1_16_2_2_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC1_100()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region ICUEtesterCase(Interface) Implementation
        /// <summary>
        /// Gets or sets the details of the test case.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// This class property instantiates <see cref="ObjComm"/> to facilitate QI communication and implement QI operations.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// This property is used to return the Validation helper class elements
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }

        /// <summary>
        /// This function intializes the test instruments.
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Starts and stops the service around the selection check, as in the 0 variant.
            ObjComm.Start_Service(testCase.TestId, null, false, 1000);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType actualcointet = CoilType.Coil_Type360;

                // Sets the load value to 100 before the run starts; this is the only step that
                // differs from the 0 variant.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(100);

                ObjComm.startTestCase_MPP((int)PMCPower_Mode.mpp2, actualcointet, MPP_TestCase_Phase.PassiveForeignObjectDetection, false, true);

                ObjComm.Pol_UserInteractions(TestAction.CheckDut, CoilType.Coil_Type128, true, true);

                ObjComm.Pol_UserInteractions(TestAction.PowerUp360KHz, actualcointet, true, true);

                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.baseline, actualcointet));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return result;
        }
        /// <summary>
        /// This function verifies the results
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool result = false;
            // Requires a stored capture; an unselected case leaves the list empty, and this index
            // throws outside any try.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return result;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool result_ = false;
            try
            {
                var subtestsub = new QITestResult("TD_1_16_2_2 : Establish communication with BSUT", 1);

                var subtest2_2 = new QITestResult("TD_1_16_2_2 : Verify Target load power", 2);

                var subtest2_3 = new QITestResult("TD_1_16_2_2 : Verify power signal maintained", 3);
                
                var subtest1 = new QITestResult("TD_1_16_2_2 : Verify PLA response", 4);

                // Same anchor as the 0 variant: baseline collection from index 0 with the
                // Get_Sys_Op_Param type.
                var Ptveriphase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.BASELINE_COLLECTION, 0,0 , MsgType.Get_Sys_Op_Param,0);
                if (Ptveriphase360 != null)
                {
                    var msgLOadEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.EloadEnd);
                    if(msgLOadEnd!=null)
                    {
                        // Only Get_Sys_Op_Param messages after the EloadEnd index feed the target
                        // load check; a message at an equal index is left out.
                        var msgPTVload = Ptveriphase360.qIMsgs.FindAll(x => (x.msgType == MsgType.Get_Sys_Op_Param)&&(x.iMsgInd> msgLOadEnd.iMsgInd));

                        var iTargetload = ObjComm.obj_MPPhelper.IsconsecutiveXCE(subtest2_2, out _, out _, msgPTVload, 3,5);
                        if (iTargetload>0)
                            subtest2_2.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(subtest2_2);

                        // A later power transfer phase found with the Data_TX_Phase type fails
                        // sub-result 3; its absence passes it.
                        var Detachmesg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, Ptveriphase360.index, 0, MsgType.Data_TX_Phase, 0);
                        if (Detachmesg != null)
                        {
                            subtest2_3.UpdateTestResult(TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest2_3, Detachmesg.qIMsgs.First(), "Detach found at " + StaticHelpers.FormatTime(Detachmesg.qIMsgs.First().dStartTime, Units.MILLI));
                            testobj.AddTest(subtest2_3);
                        }
                        else
                        { subtest2_3.UpdateTestResult(TestResult.PASS); testobj.AddTest(subtest2_3); }

                        // FindAll never yields null, so when there are no LoadMotify messages,
                        // subtest1 is added without any update.
                        var qiMsgadeRequest = Ptveriphase360.qIMsgs.FindAll(x => x.msgType == MsgType.LoadMotify);
                        if (qiMsgadeRequest != null)
                        {
                            QIMsg qiMsgrsp=null;
                            // The loop stops at the first non-ACK or missing response; if every
                            // packet gets an ACK, the result stays PASS and is mapped to the last
                            // ACK.
                            for (int i = 0; i < qiMsgadeRequest.Count; i++)
                            {
                                 qiMsgrsp = ObjComm.obj_MPPhelper.GetQImessageResponse(Ptveriphase360.qIMsgs, qiMsgadeRequest[i], MsgDecodedEnum.ResponsePLAPX);
                                if (qiMsgrsp != null)
                                {
                                    if (qiMsgrsp.msgType == MsgType.ACK)
                                        subtest1.UpdateTestResult(TestResult.PASS);
                                    else
                                    {
                                        subtest1.UpdateTestResult(TestResult.FAIL);
                                        subtest1.UpdateTestDesc(string.Format("{0} Response found for PLA packet at {1}", qiMsgrsp.msgType, StaticHelpers.FormatTime(qiMsgrsp.dStartTime, Units.MILLI)));
                                        break;
                                    }
                                }
                                else
                                {
                                    subtest1.UpdateTestResult(TestResult.INCOMPLETE);
                                    subtest1.UpdateTestDesc("Response message for PLA packet was not found, Verify sequence and rerun");
                                    break;
                                }
                            }
                            if (qiMsgrsp!=null)
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subtest1, qiMsgrsp.GlobalPktIndex, qiMsgrsp.dStartTime, qiMsgrsp.dStopTime, "");

                            testobj.AddTest(subtest1);
                        }
                        else
                        {
                            subtest1.UpdateTestResult(TestResult.INCOMPLETE);
                            subtest1.UpdateTestDesc("PLA packet was not found, Verify sequence and rerun");
                            testobj.AddTest(subtest1);
                        }
                    }
                    else
                    {
                        subtestsub.UpdateTestResult(TestResult.INCOMPLETE);
                        subtestsub.UpdateTestDesc("Target load power was not regulated, Verify setup and rerun");
                        testobj.AddTest(subtestsub);
                    }
                }
                else
                {
                    subtestsub.UpdateTestResult(TestResult.INCOMPLETE);
                    subtestsub.UpdateTestDesc("360KHz sequence Power transfer phase was not found verify setup and rerun");
                    testobj.AddTest(subtestsub);
                }
            }
            catch (Exception ex)
            {
                // Logs with the test ID; sub-results added before the throw are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return result_;
        }
        #endregion
    }
}
