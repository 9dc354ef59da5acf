/*
 * Runs one compliance test on the primary coil, where the tester must send its Signal Strength
 * packet, and then grades what was captured. ExecuteTestcase starts the tester service and moves
 * the test through the ping phase into power transfer. It then waits for the packet listed by
 * AddStatusMsgs and stores the captured messages in qIvalidationhelpers. ValidateTest must run
 * afterwards: it grades only the first stored capture, adding sub-results for the SIG packet and
 * the ping phase check to the test case's result object, and marks the case INCOMPLETE when
 * nothing was captured.
 */
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_1_5_TEST_PTX_CPX_PNG_S01_TIM_002 : iTestCase
    {
        #region Properties
        /// <summary>
        /// Tester link used by both execution and validation; the constructor fills it from
        /// GetTesterCommCfgObject(false).
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        private QiDataResultsModel.TestCaseDetails testObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Filled by ExecuteTestcase, one entry per run of the selected case; validation reads only
        /// index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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
        #endregion
        public TD_8_1_5_TEST_PTX_CPX_PNG_S01_TIM_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool TestExecution = false;
            // The service is started before the selection check and stopped after it, so a start
            // is paired with a stop whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                ObjComm.StartTestCase_V_1_3(5, CoilType.Primary, SectionID.B4toB11, false);
                ObjComm.Pol_UserInteractions(TestAction.WaitForPingPhase, CoilType.Primary);
                ObjComm.Pol_UserInteractions(TestAction.StartPowerTranfer, CoilType.Primary);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount,AddStatusMsgs());
                // Messages captured after the wait are tagged Target1 and the primary coil;
                // ValidateTest grades this entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Target1,CoilType.Primary));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return TestExecution;
        }

        /// <summary>
        /// With a capture, the work is delegated and the resulting TestResult is passed back
        /// through UpdateTestResult; with none, the case becomes INCOMPLETE with a hint to check
        /// the setup.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }

        /// <summary>
        /// Builds sub-results 1 (SIG packet) and 2 (ping timing), adding them to qITest; any
        /// exception is logged with the test id and swallowed, so sub-results added before it stay
        /// in place.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            try
            {
                QITestResult sig = new QITestResult("TD_8_1_5 : Verify Signal Strength Packet", 1);
                QITestResult strong_fod = new QITestResult("TD_8_1_5 : Verify T_wake", 2);

                // Looks up the WPT_TC_CPT phase in the captured phase list, passing 0 and 2
                // unchanged; when it is null, only the SIG sub-result is added, as FAIL, and
                // sub-result 2 is never added.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.WPT_TC_CPT, 0, 2);
                if (qIPhaseControl != null)
                {
                    // The phase's first message supplies the packet index and start and stop times
                    // for the SIG sub-result.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(sig, qIPhaseControl.qIMsgs.First().GlobalPktIndex, qIPhaseControl.qIMsgs.First().dStartTime, qIPhaseControl.qIMsgs.First().dStopTime);

                    // Finds receiver packet 1 within the phase; when it is found, the SIG check
                    // passes and reports that packet's start time in milliseconds.
                    var sigqmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Receiver, 1);
                    if(sigqmsg!=null)
                    {
                        sig.UpdateTestResult(TestResult.PASS);
                        sig.UpdateTestDesc("TPR sent SIG data packet at " + StaticHelpers.FormatTime( sigqmsg.dStartTime,Units.MilliSeconds));
                        qITest.AddTest(sig);
                    }
                    else
                    {
                        sig.UpdateTestResult( TestResult.FAIL);
                        sig.UpdateTestDesc( "TPR cannot send its SIG data packet");
                        qITest.AddTest(sig);
                    }
                    // The ping phase check writes its outcome into strong_fod, with 70.1 passed as
                    // given.
                    ObjComm.objhelper.ValidatepingPhase(strong_fod, qIPhaseControl, 70.1);
                    qITest.AddTest(strong_fod);
                }
                else
                {
                    sig.UpdateTestDesc("TPR cannot send its SIG data packet");
                    sig.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(sig);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return retval;
        }

        /// <summary>
        /// Builds the wait list for ExecuteTestcase: one element for a receiver AdditionalQIPacket,
        /// with the texts shown before and after it is seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MsgsList = new List<StatusMessageElement>();

            StatusMessageElement status = new StatusMessageElement(MsgType.Receiver, false, 1, MsgDecodedEnum.AdditionalQIPacket);
            status.strReceivedExpData = "Tester sent Signal Strength packet.";
            status.strNotreceivedExpData = "Tester yet to send Signal Strength packet!";
            MsgsList.Add(status);
            return new StatusMessage(MsgsList, 1);
        }
    }
}
