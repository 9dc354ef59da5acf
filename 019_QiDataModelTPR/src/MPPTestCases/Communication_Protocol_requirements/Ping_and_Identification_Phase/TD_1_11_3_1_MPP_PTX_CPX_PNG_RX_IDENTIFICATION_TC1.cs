/*
 * Runs one multi-protocol capture with an A60 coil and then grades it. The checks are the
 * identification packet, the extended identification packet, and whether the message that directly
 * follows the extended identification is a removed-power-signal message. ExecuteTestcase drives
 * the tester through the shared QI_TesterCommCfg and stores the captured messages in
 * qIvalidationhelpers. ValidateTest later reads only the first stored capture. ValidateSubtest
 * adds up to three child results to the parent result object, in order. The testCase property must
 * be set before either method runs, because both read its TestId and TestResultObject.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;
using QiDataResultsModel;
using TelroTra;

namespace QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements.Ping_and_Identification_Phase
{
    /// <summary>
    /// Entry point for the polling power transmitter test "TD_1_11_3_Part1_MPP_PTx_CPx_PNG_RX_Identification"
    /// </summary>
    public class TD_1_11_3_1_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC1 : iTestCase
    {
        /// <summary>
        /// Shared tester object returned by GetTesterCommCfgObject; every tester call and every
        /// packet check in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one capture each time it runs with the case selected;
        /// ValidateTest looks only at element 0, so later captures are ignored.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_11_3_1_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC1()
        {
            //Get Instance for Tester Comm Cfg object
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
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

        #region Execute and Validate Methods
        /// <summary>
        /// To Execute the test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool flag = false;
            // Start_Service and Stop_Service bracket the run for this TestId, and Stop_Service is
            // reached even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            // When the case is not selected, nothing is captured and the list stays empty, so
            // ValidateTest then marks the whole case as Error.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType Coil = CoilType.A60;
                ObjComm.startTestCase_MPP(1,
                    Coil, MPP_TestCase_Phase.PhaseAll,
                    true, true);

                // The user prompts run in order: place the coil, then remove the same coil, before
                // the message wait starts.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, Coil);

                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Getupdatedmsgs is read only after waitforvalidMsgs returns, so the capture holds
                // whatever messages had arrived by then.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A60, Coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return flag;
        }
        /// <summary>
        /// Validate the captured results
        /// </summary> 
        public bool ValidateTest()
        {
            bool bValidatedFlag = false;
            // An empty list means ExecuteTestcase never captured anything. In that case no
            // children are built and the parent gets Error plus a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after ValidateSubtest has attached its children, so the parent's current
                // TestResult is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bValidatedFlag;
        }
        /// <summary>
        /// Each outcome becomes a child QITestResult attached to testobj. A missing packet gives
        /// Error, a failed expectation gives FAIL, and a child never built is never attached.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bValidatedFlag = false;
            try
            {
                QITestResult gqiChild1 = new QITestResult("TD_1_11_3_1 : Verify ID packet Major/Minor Version, Ext field", 1);
                QITestResult gqiChild2 = new QITestResult("TD_1_11_3_1 : Verify XID selector and restricted field", 2);
                QITestResult gqiChild3 = new QITestResult("TD_1_11_3_1 : Verify PTx removes power signal", 3);

                // Finds the identification-and-configuration phase that contains a
                // QI_Identification message, passing 0 for both numeric arguments.
                QIPhaseControl qiid_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                    Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.QI_Identification);
                if (qiid_phase != null)
                {
                    QIMsg msg_Identification = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiid_phase.qIMsgs,
                        MsgType.QI_Identification, MsgDecodedEnum.QI_Identification);
                    if (msg_Identification != null)
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(gqiChild1, msg_Identification, 2,
                            0, -1, 1, -1, -1);
                    else
                    {
                        gqiChild1.UpdateTestResult(TestResult.Error);
                        gqiChild1.UpdateTestDesc("Identification packet was not found, Verify setup and rerun");
                    }
                    // Child 1 is attached whether it was verified or marked Error for a missing
                    // packet.
                    testobj.AddTest(gqiChild1);
                    // Unlike the identification lookup, this call passes 254 as an extra argument,
                    // and the same value is given to the packet check below.
                    QIMsg msg_XID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiid_phase.qIMsgs,
                         MsgType.QI_Extended_Identification, MsgDecodedEnum.QI_Extended_Identification, 254);
                    if (msg_XID != null)
                    {
                        ObjComm.objhelper.Verify_MPP_ExtendedIdentificationPacket(gqiChild2, msg_XID, 254,
                            1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                        testobj.AddTest(gqiChild2);

                        //get next msg
                        QIMsg findnextmsg = QiPktData.qIMsgs.Find(x => (x.iMsgInd == (msg_XID.iMsgInd + 1)));
                        if (findnextmsg != null && findnextmsg.msgType == MsgType.QI_RemovedPowerSignal)
                        {
                            gqiChild3.UpdateTestResult(TestResult.PASS);

                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(gqiChild3, findnextmsg, "BSUT removed power signal at" +
                                findnextmsg.dStartTime.FormatTime());

                            testobj.AddTest(gqiChild3);
                        }
                        else
                        {
                            // FAIL covers two cases: no message exists at the next index, or the
                            // message there is not QI_RemovedPowerSignal.
                            gqiChild3.UpdateTestResult(TestResult.FAIL);
                            gqiChild3.UpdateTestDesc("BSUT failed to remove Power signal after setting restricted bit set to 1.");
                            testobj.AddTest(gqiChild3);
                        }
                    }
                    else
                    {
                        // When the extended identification packet is missing, only child 2 is
                        // attached, and the power-removal check (child 3) is never reported.
                        gqiChild2.UpdateTestResult(TestResult.Error);
                        gqiChild2.UpdateTestDesc("XID Packet was not found, Verify setup and rerun");
                        testobj.AddTest(gqiChild2);
                    }

                }
                else
                {
                    // With no matching phase, only child 1 is attached, as Error; children 2 and 3
                    // are left out of the result tree.
                    gqiChild1.UpdateTestResult(TestResult.Error);
                    gqiChild1.UpdateTestDesc("Identification packet was not found, Verify setup and rerun");
                    testobj.AddTest(gqiChild1);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id. Children attached before the throw
                // stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ApplicationLevel, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return bValidatedFlag;
        }
        #endregion 
    }
}
