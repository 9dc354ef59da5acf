/*
 * Runs one MPP capture, then checks the SIG, ID, XID order and the format of the XID packet as
 * separate subtests. ExecuteTestcase starts the tester service. When the test is selected, it runs
 * a high power mode session on coil3_3, waits for messages, stores them as one QIvalidationhelper,
 * and then stops the service. ValidateTest must follow it and passes the first stored helper to
 * ValidateSubtest. ValidateSubtest chains three phase lookups to reach the packets, then adds
 * whichever of three result objects the outcome reaches. testCase must be set first.
 */
using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Ping_and_Comfiguration_Phase_Test
{
    public class TD_1_10_1_3_MPP_PRX_CPX_CFG_XID_FORMAT_01 : iTestCase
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
        public TD_1_10_1_3_MPP_PRX_CPX_CFG_XID_FORMAT_01()
        {
            // The helper list starts empty; ValidateTest reports an empty list as Error.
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

            // Stop_Service below runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType WPC_CoilType = AppFrameWork.CoilType.coil3_3;
                ObjComm.startTestCase_MPP(2, WPC_CoilType, MPP_TestCase_Phase_TPT.HIGH_POWER_MODE, true, false, null, 2, 0, false);
                // Getupdatedmsgs is read only after waitforvalidMsgs returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Validation reads only index 0, so extra runs on the same object do not change
                // what is checked.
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
            // An empty list means nothing was captured, and the test is marked Error.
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
            // Three result objects split the outcome. MainTestObj reports a missing first or third
            // phase, subTestObj reports the SIG, ID, XID order, and subTestObj1 reports the XID
            // format. On success, both subTestObj and subTestObj1 are added. A missing XID adds
            // only subTestObj1, marked Error. Every other failure adds one object with its own
            // description. Returns false on every path.
            bool rval = false;

            QITestResult MainTestObj = new QITestResult("TD_1_10_1_3 : Verify Identification Packet", 1);
            QITestResult subTestObj = new QITestResult("TD_1_10_1_3 : Verify ID packet follows the Sequence : SIG - ID - XID", 2);
            QITestResult subTestObj1 = new QITestResult("TD_1_10_1_3 : Verify XID Packet Format", 3);
            try
            {

                // SIGPhase holds an identification and configuration phase with a POWER_CONTROL
                // message, and its index is passed to the next lookup.
                QIPhaseControl SIGPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.POWER_CONTROL, 0);
                if (SIGPhase != null)
                {
                    // IDnXIDPhase holds the SIGNAL phase, and its index is passed on to find the
                    // phase that holds ID and XID.
                    QIPhaseControl IDnXIDPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.SIGNAL, SIGPhase.index, 0, MsgType.Signal_Strength, 0);
                    if (IDnXIDPhase != null)
                    {
                        QIMsg SIGPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDnXIDPhase.qIMsgs, MsgType.Signal_Strength, MsgDecodedEnum.SIGNAL_STRENGTH, -1);
                        if (SIGPkt != null)
                        {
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
                                        subTestObj.UpdateTestResult(TestResult.PASS);
                                        // The mapping is keyed by the SIG packet's iMsgInd and
                                        // spans from the SIG start time to the XID stop time.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(subTestObj, SIGPkt.iMsgInd, SIGPkt.dStartTime, XIDPkt.dStopTime, "The ID Phase Contains proper sequence  Digital Ping - SIG - ID - XID");
                                        testobj.AddTest(subTestObj);

                                        // The format check runs only once the XID has been found
                                        // in order. It takes 0xFE followed by a run of -1
                                        // arguments, whose meaning is defined by
                                        // Verify_MPP_ExtendedIdentificationPacket. It is handed
                                        // subTestObj1, which is added right after.
                                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(subTestObj1, XIDPkt, 0xFE, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                                        testobj.AddTest(subTestObj1);
                                    }
                                    else
                                    {
                                        // Here the sequence subtest is not added; only the format
                                        // subtest records the missing XID.
                                        subTestObj1.UpdateTestResult(TestResult.Error);
                                        subTestObj1.UpdateTestDesc("XID Packet was not found, Verify setup and rerun");
                                        testobj.AddTest(subTestObj1);
                                    }
                                }
                                else
                                {
                                    subTestObj.UpdateTestResult(TestResult.Error);
                                    subTestObj.UpdateTestDesc("Identification Packet was not found");
                                    testobj.AddTest(subTestObj);
                                }
                            }
                            else
                            {
                                // A missing ID and XID phase is reported on MainTestObj rather
                                // than on a subtest.
                                MainTestObj.UpdateTestResult(TestResult.Error);
                                MainTestObj.UpdateTestDesc("Identification Phase was not found, verify setup and rerun");
                                testobj.AddTest(MainTestObj);
                            }
                        }
                        else
                        {
                            subTestObj.UpdateTestResult(TestResult.Error);
                            subTestObj.UpdateTestDesc("Signal Strength Packet was not found");
                            testobj.AddTest(subTestObj);
                        }
                    }
                    else
                    {
                        subTestObj.UpdateTestResult(TestResult.Error);
                        subTestObj.UpdateTestDesc("Signal Strength Packet was not found");
                        testobj.AddTest(subTestObj);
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
                // Objects added before an exception stay on testobj. The remaining ones are
                // dropped, and the error is only logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + e);
            }
            return rval;
        }

        #endregion #region Private Methods

    }
}
