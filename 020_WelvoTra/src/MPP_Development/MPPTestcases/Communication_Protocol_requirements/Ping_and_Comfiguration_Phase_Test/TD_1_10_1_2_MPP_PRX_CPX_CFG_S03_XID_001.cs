/*
 * Runs one MPP capture and checks that an identification packet and then an extended
 * identification packet follow a signal strength packet. ExecuteTestcase starts the tester
 * service. When the test is selected, it runs a high power mode session on coil3_3, waits for
 * messages, stores the captured set as one QIvalidationhelper, and then stops the service.
 * ValidateTest must run afterwards: it reads only the first stored helper and hands it to
 * ValidateSubtest. ValidateSubtest walks through phase and message lookups and records at most one
 * pass or error subtest. testCase must be set before either method runs, since both read it
 * without a null check.
 */
using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Ping_and_Comfiguration_Phase_Test
{
    public class TD_1_10_1_2_MPP_PRX_CPX_CFG_S03_XID_001 : iTestCase
    {

        #region Init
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

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion #region Public Members


        #region Constructor(s)
        /// <summary>
        /// Takes the tester communication object from GetTesterCommCfgObject and starts with an
        /// empty helper list, which ValidateTest treats as a failed capture.
        /// </summary>
        public TD_1_10_1_2_MPP_PRX_CPX_CFG_S03_XID_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion #region Constructor(s)

        #endregion #region Init

        #region Public Methods

        /// <summary>
        /// This method developed to execute a test case.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool rval = false;

            // Start_Service and Stop_Service bracket the run. Stop_Service sits outside the
            // selection check, so it runs even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType WPC_CoilType = AppFrameWork.CoilType.coil3_3;
                ObjComm.startTestCase_MPP(2, WPC_CoilType, MPP_TestCase_Phase_TPT.HIGH_POWER_MODE, true, false, null, 1, 0, false);
                // waitforvalidMsgs is called before Getupdatedmsgs, so the messages are read only
                // after that wait returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Each run appends one helper, and ValidateTest uses only index 0, so a second run
                // on the same object does not change what gets validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, WPC_CoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return rval;
        }

        /// <summary>
        /// This method developed to validate test case.
        /// </summary>
        public bool ValidateTest()
        {
            bool rval = false;
            // An empty list means ExecuteTestcase stored nothing, for example because the test was
            // not selected, and the test is marked Error.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return rval;
        }

        /// <summary>
        /// This methods is specifically developed to create a list of subtest and execute them.
        /// it is easier to append a subtest to main test case object (QITestResult).
        /// This feature was implemented for the communicaiton protocol testcases which has all subtest in one test case.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Checks the SIG, ID, XID order through nested lookups. Each failed lookup records
            // Error with its own description and ends the chain. Order between packets is judged
            // by iMsgInd, not by position in the phase's message list. Returns false on every
            // path.
            bool rval = false;

            QITestResult MainTestObj = new QITestResult("TD_1_10_1_2 : Verify ID packet follows the Sequence : SIG - ID - XID", 1);
            try
            {
                // The first lookup looks for a SIGNAL phase holding a Signal_Strength message. A
                // missing phase and a missing SIG packet both end with the same Signal Strength
                // description.
                QIPhaseControl SIGPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.SIGNAL, 0, 0, MsgType.Signal_Strength, 0);

                if (SIGPhase != null)
                {
                    QIMsg SIGPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(SIGPhase.qIMsgs, MsgType.Signal_Strength, MsgDecodedEnum.SIGNAL_STRENGTH, -1);
                    if (SIGPkt != null)
                    {
                        // The second lookup looks for an identification and configuration phase
                        // holding an Extended_Identification message; the ID and XID packets are
                        // searched only inside this phase.
                        QIPhaseControl IDnXIDPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Extended_Identification, 0);

                        if (IDnXIDPhase != null)
                        {
                            // List.Find returns the first match in list order, or null if there is
                            // none. The ID only needs a larger iMsgInd than the SIG packet, which
                            // came from the other phase's list.
                            QIMsg IDPkt = IDnXIDPhase.qIMsgs.Find(x => x.msgType == MsgType.Identification && SIGPkt.iMsgInd < x.iMsgInd);

                            if (IDPkt != null)
                            {
                                // The XID must follow that ID by iMsgInd; any XID with a lower
                                // index is skipped.
                                QIMsg XIDPkt = IDnXIDPhase.qIMsgs.Find(x => x.msgType == MsgType.Extended_Identification && x.iMsgInd > IDPkt.iMsgInd);

                                if (XIDPkt != null)
                                {
                                    MainTestObj.UpdateTestResult(TestResult.PASS);
                                    // The mapping is keyed by the SIG packet's GlobalPktIndex and
                                    // spans from the SIG packet's start time to the XID packet's
                                    // stop time.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MainTestObj, SIGPkt.GlobalPktIndex, SIGPkt.dStartTime, XIDPkt.dStopTime, "The ID Phase Contains proper sequence  Digital Ping - SIG - ID - XID");
                                }
                                else
                                {
                                    MainTestObj.UpdateTestResult(TestResult.Error);
                                    MainTestObj.UpdateTestDesc("Extended Identification Packet was not found");
                                }
                                // This single AddTest serves both the pass outcome and the
                                // missing-XID outcome.
                                testobj.AddTest(MainTestObj);
                            }
                            else
                            {
                                MainTestObj.UpdateTestResult(TestResult.Error);
                                MainTestObj.UpdateTestDesc("Identification Packet was not found");
                                testobj.AddTest(MainTestObj);
                            }
                        }
                        else
                        {
                            MainTestObj.UpdateTestResult(TestResult.Error);
                            MainTestObj.UpdateTestDesc("Identification Phase was not found, verify setup and rerun");
                            testobj.AddTest(MainTestObj);
                        }
                    }
                    else
                    {
                        MainTestObj.UpdateTestResult(TestResult.Error);
                        MainTestObj.UpdateTestDesc("Signal Strength Packet was not found");
                        testobj.AddTest(MainTestObj);
                    }
                }
                else
                {
                    MainTestObj.UpdateTestResult(TestResult.Error);
                    MainTestObj.UpdateTestDesc("Signal Strength Packet was not found");
                    testobj.AddTest(MainTestObj);
                }
            }
            catch (Exception e)
            {
                // An exception is only logged. MainTestObj is never added in that case, so testobj
                // gets no subtest from this call.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + e);
            }
            return rval;
        }
        #endregion #region Private Methods

    }
}
