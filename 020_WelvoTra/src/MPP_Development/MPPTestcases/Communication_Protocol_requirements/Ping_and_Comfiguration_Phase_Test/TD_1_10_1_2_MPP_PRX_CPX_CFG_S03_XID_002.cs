/*
 * Runs one MPP capture and checks that signal strength, identification and extended identification
 * packets come in that order after a phase holding a POWER_CONTROL message. ExecuteTestcase starts
 * the tester service. When the test is selected, it runs a high power mode session on coil3_3,
 * waits for messages, stores them as one QIvalidationhelper, and then stops the service.
 * ValidateTest runs afterwards on the first stored helper and delegates to ValidateSubtest.
 * ValidateSubtest chains three phase lookups, passing each phase's index to the next, and records
 * at most one pass or error subtest. testCase must be set before either method is called.
 */
using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Ping_and_Comfiguration_Phase_Test
{
    public class TD_1_10_1_2_MPP_PRX_CPX_CFG_S03_XID_002 : iTestCase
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
        public TD_1_10_1_2_MPP_PRX_CPX_CFG_S03_XID_002()
        {
            // Takes the communication object from GetTesterCommCfgObject; the helper list starts
            // empty, which ValidateTest reports as Error.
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

            // Stop_Service below sits outside the selection check, so the service is stopped
            // whether or not the test ran.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType WPC_CoilType = AppFrameWork.CoilType.coil3_3;
                ObjComm.startTestCase_MPP(2, WPC_CoilType, MPP_TestCase_Phase_TPT.HIGH_POWER_MODE, true, false, null, 2, 0, false);

                // Getupdatedmsgs is read only after waitforvalidMsgs returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Each run appends a helper, but validation reads only index 0.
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
            // An empty list means nothing was captured, and the test is marked Error with a rerun
            // hint.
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
            // Three phase lookups run in a chain. First comes an identification and configuration
            // phase holding POWER_CONTROL, then a SIGNAL phase holding Signal_Strength, then an
            // identification and configuration phase holding Extended_Identification. SIGPhase
            // holds the first of these, IDnXIDPhase holds the SIGNAL phase, and DigPingPhase holds
            // the phase searched for ID and XID. Each failure records Error with its own
            // description. Returns false on every path.
            bool rval = false;

            QITestResult MainTestObj = new QITestResult("TD_1_10_1_2 : Verify ID packet follows the Sequence : SIG - ID - XID", 1);
            try
            {
                // A failure of this first lookup is reported as the 128 PT phase not being found.
                QIPhaseControl SIGPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.POWER_CONTROL, 0);

                if (SIGPhase != null)
                {
                    // SIGPhase.index is passed on here, so this lookup depends on the phase found
                    // first.
                    QIPhaseControl IDnXIDPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.SIGNAL, SIGPhase.index, 0, MsgType.Signal_Strength, 0);
                    if (IDnXIDPhase != null)
                    {
                        // A missing packet here gets the same description as a missing SIGNAL
                        // phase.
                        QIMsg SIGPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDnXIDPhase.qIMsgs, MsgType.Signal_Strength, MsgDecodedEnum.SIGNAL_STRENGTH, -1);

                        if (SIGPkt != null)
                        {
                            // IDnXIDPhase.index is passed on in the same way, so the ID and XID
                            // phase depends on the SIGNAL phase found before it.
                            QIPhaseControl DigPingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, IDnXIDPhase.index, 0, MsgType.Extended_Identification, 0);

                            if (DigPingPhase != null)
                            {
                                // This takes the first message in list order that is an
                                // Identification with an iMsgInd above the SIG packet's.
                                QIMsg IDPkt = DigPingPhase.qIMsgs.Find(x => x.msgType == MsgType.Identification && x.iMsgInd > SIGPkt.iMsgInd);

                                if (IDPkt != null)
                                {
                                    // The XID must follow that ID by iMsgInd.
                                    QIMsg XIDPkt = DigPingPhase.qIMsgs.Find(x => x.msgType == MsgType.Extended_Identification && x.iMsgInd > IDPkt.iMsgInd);

                                    if (XIDPkt != null)
                                    {
                                        MainTestObj.UpdateTestResult(TestResult.PASS);
                                        // The mapping is keyed by the SIG packet's iMsgInd and
                                        // spans from the SIG start time to the XID stop time.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MainTestObj, SIGPkt.iMsgInd, SIGPkt.dStartTime, XIDPkt.dStopTime, "The ID Phase Contains proper sequence  Digital Ping - SIG - ID - XID");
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
                else
                {
                    MainTestObj.UpdateTestResult(TestResult.Error);
                    MainTestObj.UpdateTestDesc("128 PT phase was not found, verify setup and rerun");
                    testobj.AddTest(MainTestObj);
                }
            }
            catch (Exception e)
            {
                // An exception is only logged; MainTestObj is not added, so testobj gets nothing
                // from this call.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + e);
            }
            return rval;
        }
        #endregion #region Private Methods

    }
}
