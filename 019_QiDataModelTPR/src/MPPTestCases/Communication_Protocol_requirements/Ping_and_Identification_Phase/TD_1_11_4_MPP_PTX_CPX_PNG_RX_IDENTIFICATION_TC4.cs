/*
 * Runs one multi-protocol capture with an A60 coil, using 4 as the first argument to
 * startTestCase_MPP, and grades four children. Grading anchors on a BPP_POWER phase containing
 * QI_128K_Ping. It then looks up an identification phase containing
 * QI_Serial_Number_MPPRestrictedMode and a Ping_Phase containing MPP_128K_PCH, both relative to
 * that anchor's index. The identification phase provides the identification packet, extended
 * identification packet and configuration reply checks. The gap between the ping and the
 * MPP_128K_PCH message is graded against 2.4. ExecuteTestcase stores the capture, ValidateTest
 * grades only the first stored capture, and testCase must be set before either method runs.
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
    public class TD_1_11_4_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC4 : iTestCase
    {
        /// <summary>
        /// Shared tester object returned by GetTesterCommCfgObject, used for the capture and every
        /// packet check.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One entry per selected ExecuteTestcase run; ValidateTest reads only element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_11_4_MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC4()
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
            // Start_Service and Stop_Service bracket the run; the stop call is made even for an
            // unselected case.
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case captures nothing, so ValidateTest reports Error for the empty
            // list.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                int TF = 4;
                CoilType Coil = CoilType.A60;
                ObjComm.startTestCase_MPP(TF,
                    Coil, MPP_TestCase_Phase.PhaseAll,
                    true, true);
                // The operator places, then removes, the same coil before the tester waits for
                // messages and takes the Getupdatedmsgs snapshot.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, Coil);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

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
            // No capture gives the parent Error with a rerun hint and no children.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs after the children are attached, passing the parent's current TestResult
                // back through UpdateTestResult.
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
        /// Each lookup depends on the previous one. A missing anchor or identification phase leaves
        /// only child 1, as Error; a missing Ping_Phase leaves children 1 to 3, with no child 4.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bValidatedFlag = false;

            try
            {
                #region
            QITestResult gqiChild1 = new QITestResult("TD_1_11_4 : Verify Major and Minor,Ext field", 1);
            QITestResult gqiChild2 = new QITestResult("TD_1_11_4 : Verify XID selector, Restricted, frequency change request bit", 2);
            QITestResult gqiChild3 = new QITestResult("TD_1_11_4 : Verify Treping", 3);
            QITestResult gqiChild4 = new QITestResult("TD_1_11_4 : Verify MPP ACK FSK pattern", 4);
                #endregion
            // Unlike the other cases, this lookup passes a trailing 0 argument and anchors on the
            // QI_128K_Ping message.
            QIPhaseControl qiPTphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.BPP_POWER,
                0, 0, MsgType.QI_128K_Ping, 0);
            if (qiPTphase != null)
            {
                // Passes qiPTphase.index as the third argument, tying this identification phase to
                // the anchor phase found above.
                QIPhaseControl qiID128KHSphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase,
                    qiPTphase.index, 0, MsgType.QI_Serial_Number_MPPRestrictedMode, 0);
                if (qiID128KHSphase != null)
                {
                    QIMsg msgID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiID128KHSphase.qIMsgs,
                        MsgType.QI_Identification, MsgDecodedEnum.QI_Identification);
                    if(msgID !=null)
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(gqiChild1, msgID, 2, 0, -1, 1, -1, -1);
                    else
                    {
                        gqiChild1.UpdateTestResult(TestResult.Error);
                        gqiChild1.UpdateTestDesc("Identification Packet was not found, Verify setup and rerun");
                    }    
                    testobj.AddTest(gqiChild1);
                     QIMsg msgXID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiID128KHSphase.qIMsgs,
                        MsgType.QI_Extended_Identification, MsgDecodedEnum.MPP_Extended_Identification);
                    // The extended identification check passes 0 in the fourth position, as in the
                    // third case.
                    if(msgXID != null)
                        ObjComm.objhelper.Verify_MPP_ExtendedIdentificationPacket(gqiChild2, msgXID, 254, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                    else
                    {
                        gqiChild2.UpdateTestResult(TestResult.Error);
                        gqiChild2.UpdateTestDesc("QI_Extended_Identification Packet was not found, verify Setup and rerun");
                    }    
                    testobj.AddTest(gqiChild2);
                    //find Treaping timer
                    {
                        // Also passes qiPTphase.index, so this lookup is tied to the same anchor
                        // as the identification phase.
                        QIPhaseControl gqiPTphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase,
                            qiPTphase.index, 0, MsgType.MPP_128K_PCH);
                        if (gqiPTphase != null)
                        {
                            // The ping is taken from the anchor phase and the MPP_128K_PCH message
                            // from the Ping_Phase. The first match of each type is used.
                            QIMsg msgPing = qiPTphase.qIMsgs.Find(x => x.msgType == MsgType.QI_128K_Ping);
                            QIMsg msgPTR = gqiPTphase.qIMsgs.Find(x => x.msgType == MsgType.MPP_128K_PCH);
                            // Measures from the ping's stop time to the PCH's start time. For
                            // example, a stop at 1.0 and a start at 3.5 give 2.5, which is above
                            // 2.4, so PASS; a gap of exactly 2.4 is FAIL.
                            double dDeltatime = msgPTR.dStartTime - msgPing.dStopTime;
                            if (dDeltatime > 2.4)
                                gqiChild3.UpdateTestResult(TestResult.PASS);
                            else
                                gqiChild3.UpdateTestResult(TestResult.FAIL);
                            // Child 3 is attached before its mapping is updated below; the mapping
                            // spans from the ping's start to the PCH's stop.
                            testobj.AddTest(gqiChild3);

                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(gqiChild3, msgPTR.GlobalPktIndex,
                                msgPing.dStartTime, msgPTR.dStopTime, "Treping is " + dDeltatime.FormatTime(Units.SECONDS));
                            // The configuration reply is searched in the identification phase, not
                            // in the ping phase just used.
                            QIMsg msgFSK = ObjComm.obj_MPPhelper.GetQImessageResponse(qiID128KHSphase.qIMsgs, MsgType.QI_Config, 0);
                            if (msgFSK != null)
                            {
                                // Only QI_MPP_ACK passes. Any other reply is FAIL, and the reply
                                // type and start time are recorded either way.
                                if(msgFSK.msgType == MsgType.QI_MPP_ACK)
                                    gqiChild4.UpdateTestResult(TestResult.PASS);
                                else
                                    gqiChild4.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(gqiChild4, msgFSK, string.Format("BSUT responded with {0} message at {1}",
                                msgFSK.msgType,
                                msgFSK.dStartTime.FormatTime()));
                            }
                            else
                            {
                                // Error when no reply to QI_Config exists in the identification
                                // phase.
                                gqiChild4.UpdateTestResult(TestResult.Error);
                                gqiChild4.UpdateTestDesc("Response message for configuration packet is not found, Verify setup and rerun");
                            }
                            testobj.AddTest(gqiChild4);
                        }
                        else
                        {
                            // Missing Ping_Phase marks child 3 as Error and skips the
                            // configuration reply check, so child 4 is never attached.
                            gqiChild3.UpdateTestDesc("360KHz ping phase was not found, verify & rerun");
                            gqiChild3.UpdateTestResult(TestResult.Error);
                            testobj.AddTest(gqiChild3);
                        }
                    }
                }
                else
                {
                    // Child 1 is attached a single time on this path, as Error; children 2 to 4
                    // are never built into the tree.
                    gqiChild1.UpdateTestResult(TestResult.Error);
                    gqiChild1.UpdateTestDesc("360Khz Identification phase was not found, Verify setup and rerun");
                    testobj.AddTest(gqiChild1);
                }

            }
            else
            {
                // Without the anchor phase, nothing else is looked up and only child 1 is
                // attached, as Error.
                gqiChild1.UpdateTestResult(TestResult.Error);
                gqiChild1.UpdateTestDesc("128KHz sequence PT phase was not found, Verify setup and rerun");
                testobj.AddTest(gqiChild1);
            }
            }
            catch (Exception ex)
        {
            // Exceptions are logged with the test id; children attached before the throw remain on
            // testobj.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ApplicationLevel, testCase.TestId + " --> ValidateSubtest()" + ex);
        }

            return bValidatedFlag;
    }
#endregion 
}
}
