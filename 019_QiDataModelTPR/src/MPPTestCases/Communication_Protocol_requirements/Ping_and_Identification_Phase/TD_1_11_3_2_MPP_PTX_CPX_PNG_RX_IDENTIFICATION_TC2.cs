/*
 * Runs one multi-protocol capture with an A60 coil, using 2 as the first argument to
 * startTestCase_MPP, and grades it in two stages. The first stage needs an identification phase
 * whose extended identification packet passes its check. The second stage uses a later
 * identification phase to check the identification packet, the extended identification packet, and
 * the configuration exchange. Child 3 passes only when the configuration packet gets no
 * MPP_Ack_WrappedData reply and a MultiCommTransport phase carrying QI_MPP_Indication is present.
 * ExecuteTestcase stores the capture in qIvalidationhelpers, and ValidateTest grades only the
 * first stored capture. The testCase property must be set before either method runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using QiDataResultsModel;
using TelroTra;

namespace QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements.Ping_and_Identification_Phase
{
    /// <summary>
    /// Entry point for the polling power transmitter test "TD_1_11_3_Part1_MPP_PTx_CPx_PNG_RX_Identification"
    /// </summary>
    public class TD_1_11_3_2_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC2 : iTestCase
    {
        /// <summary>
        /// Shared tester object returned by GetTesterCommCfgObject; both the capture and the packet
        /// checks go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one capture per selected run, and ValidateTest reads only
        /// element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_11_3_2_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC2()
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
            // Start_Service and Stop_Service bracket the run for this TestId; Stop_Service is
            // called even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            // If the case is not selected, nothing is captured, so ValidateTest later reports
            // Error for an empty list.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                int TF = 2;
                CoilType Coil = CoilType.A60;
                ObjComm.startTestCase_MPP(TF,
                    Coil, MPP_TestCase_Phase.PhaseAll,
                    true, true);

                // The operator places the coil, then removes the same coil, before the tester
                // waits for messages.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, Coil);

                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The snapshot from Getupdatedmsgs is taken only after waitforvalidMsgs returns.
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
            // No capture means no children: the parent alone is set to Error with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // ValidateSubtest has already attached its children here, and the parent's current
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
        /// Each outcome becomes a child QITestResult on testobj. Which children are attached
        /// depends on how far the chain of lookups gets, and child 1 carries the first-stage gate.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bValidatedFlag = false;
            try
            {
                QITestResult gqiChild1 = new QITestResult("TD_1_11_3_2 : Verify ID packet Major/Minor Version, Ext field", 1);
                QITestResult gqiChild2 = new QITestResult("TD_1_11_3_2 : Verify restricted field and No Frequency change", 2);
                QITestResult gqiChild3 = new QITestResult("TD_1_11_3_2 : Verify PTx enters MPP restricted mode", 3);

                // The first lookup is keyed on QI_Extended_Identification, not on
                // QI_Identification as in the later lookup.
                QIPhaseControl qiid_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl,
                    Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.QI_Extended_Identification);
                if (qiid_phase != null)
                {

                    // No null check guards this message before the packet check, unlike the later
                    // lookups, which fall back to Error.
                    QIMsg msgXID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiid_phase.qIMsgs,
                        MsgType.QI_Extended_Identification, MsgDecodedEnum.MPP_Extended_Identification);
                    ObjComm.objhelper.Verify_MPP_ExtendedIdentificationPacket(gqiChild1, msgXID, 254, 1, -1, -1, -1, -1, -1
                        , -1, -1, -1, -1, -1, -1);
                    // Only a PASS from the first extended identification check moves on to the
                    // second stage. Any other outcome replaces child 1's description and marks it
                    // Error.
                    if (gqiChild1.TestResult == TestResult.PASS)
                    {
                        // Passes qiid_phase.index as the third argument, where the first lookup
                        // passed 0, so this phase is looked up relative to the one just found.
                        QIPhaseControl next128kSeq = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl,
                            Phase_Type.Identification_And_Configuration_Phase, qiid_phase.index, 0, MsgType.QI_Identification);
                        if (next128kSeq != null)
                        {
                            QIMsg msg_Identification = ObjComm.obj_MPPhelper.GetExpectedQIMessage(next128kSeq.qIMsgs,
                                MsgType.QI_Identification, MsgDecodedEnum.QI_Identification);
                            // The identification check writes into the same child 1 object that
                            // already holds the first-stage extended identification result.
                            if (msg_Identification != null)
                                ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(gqiChild1, msg_Identification, 2, 0, -1, 1, -1, -1);
                            else
                            {
                                gqiChild1.UpdateTestResult(TestResult.Error);
                                gqiChild1.UpdateTestDesc("Identification packet was not found, Verify setup and rerun");
                            }
                            testobj.AddTest(gqiChild1);

                            QIMsg msghostxid = ObjComm.obj_MPPhelper.GetExpectedQIMessage(next128kSeq.qIMsgs,
                                MsgType.QI_Extended_Identification, MsgDecodedEnum.MPP_Extended_Identification);
                            if (msghostxid != null)
                                ObjComm.objhelper.Verify_MPP_ExtendedIdentificationPacket(gqiChild2, msghostxid, 254,
                                    1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                            else
                            {
                                gqiChild2.UpdateTestResult(TestResult.Error);
                                gqiChild2.UpdateTestDesc("XID Packet not sent, Verify setup and rerun");
                            }
                            // Child 2 is attached whether verified or marked Error. Both extended
                            // identification checks use 254 and 1 as their leading expected
                            // values.
                            testobj.AddTest(gqiChild2);
                            //Find config packet
                            QIMsg msgRequestMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(next128kSeq.qIMsgs,
                            MsgType.QI_Config, MsgDecodedEnum.Configuration);
                            // A missing configuration packet sets child 3 to Error, and the
                            // restricted-mode outcome is never evaluated.
                            if (msgRequestMsg != null)
                            {
                                //find match FSK from Config packet request to MPP reply
                                QIMsg MPPFSKReply = ObjComm.obj_MPPhelper.GetQImessageResponse(next128kSeq.qIMsgs,
                                  msgRequestMsg, MsgDecodedEnum.MPP_Ack_WrappedData);
                                // A null reply is the condition that leads toward PASS here.
                                // Receiving an MPP_Ack_WrappedData reply goes to the FAIL branch
                                // below.
                                if (MPPFSKReply == null)
                                {
                                    //Find MPP phase

                                    QIPhaseControl MPPPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl,
                                        Phase_Type.MultiCommTransport, 0, 0, MsgType.QI_MPP_Indication);
                                    if (MPPPhase != null)
                                    {
                                        gqiChild3.UpdateTestResult(TestResult.PASS);
                                        gqiChild3.UpdateTestDesc("MPP Restricted Mode was found");
                                    }
                                    else
                                    {
                                        gqiChild3.UpdateTestResult(TestResult.FAIL);
                                        gqiChild3.UpdateTestDesc("MPP Restricted Mode was not found");
                                    }
                                    testobj.AddTest(gqiChild3);
                                }

                                else
                                {
                                    // FAIL records which reply was received, through
                                    // UpdateTestResultswithMapping.
                                    gqiChild3.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(gqiChild3, MPPFSKReply, "FSK MPP Pattern received after CFG Packet");
                                    testobj.AddTest(gqiChild3);
                                }
                            }
                            else
                            {
                                gqiChild3.UpdateTestResult(TestResult.Error);

                                gqiChild3.UpdateTestDesc("Configuration packet not sent, verify setup and rerun");
                                testobj.AddTest(gqiChild3);
                            }
                        }
                        else
                        {
                            // When the second identification phase is missing, child 1 is attached
                            // as Error, and children 2 and 3 are never reported.
                            gqiChild1.UpdateTestResult(TestResult.Error);
                            gqiChild1.UpdateTestDesc("360Khz Identification phase was not found, Verify setup and rerun");
                            testobj.AddTest(gqiChild1);
                        }
                    }
                    else
                    {
                        gqiChild1.UpdateTestDesc("128KHz sequence restricted bit was not set to 1 in  XID Packet, verify & rerun");
                        gqiChild1.UpdateTestResult(TestResult.Error);
                        testobj.AddTest(gqiChild1);
                    }
                }
                else
                {
                    // The description is set before the result here, the reverse of the order used
                    // in the other branches.
                    gqiChild1.UpdateTestDesc("128KHz ID Phase was not found, verify & rerun");
                    gqiChild1.UpdateTestResult(TestResult.Error);
                    testobj.AddTest(gqiChild1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id; children already attached to testobj
                // stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ApplicationLevel, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return bValidatedFlag;
        }
        #endregion 
    }
}
