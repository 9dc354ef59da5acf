/*
 * Tests how long the BSUT takes to go from detecting an object to identifying it. ExecuteTestcase
 * runs one section 5.3 session with the L coil for up to 180 s and stores the captured messages.
 * ValidateTest then checks them through ValidateSubtest1, which searches the phases of the first
 * captured run. It works backwards from power transfer to measure the time from signal strength to
 * identification.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Same iTestCase lifecycle as the thermal test: execute first to fill qIvalidationhelpers,
    /// then validate.
    /// </summary>
    public class TD_5_3_1_Object_Placed : iTestCase
    {
        #region Public Properties
        /// <summary>
        /// Get/Set TestCase data
        /// </summary>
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
        #endregion

        #region Protected/Private Members
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Constructor(s)

        /// <summary>
        /// Default Constructor
        /// </summary>
        public TD_5_3_1_Object_Placed()
        {
            // Each instance starts with an empty helper list, so ValidateTest() treats Count == 0
            // as nothing captured.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion


        /// <summary>
        /// Execute Testcase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool BRetVal = false;
            // Nothing in this method catches exceptions, so a tester failure here skips
            // Stop_Service and passes the exception on to the caller.
            if (testCase.TestResultObject.m_IsSelected)
            {
                {
                    // No monitored channels are passed, since this test only uses message
                    // timestamps.
                    ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                    ObjComm.StartTestCase_V_1_3(1, CoilType.eLCoil, SectionID.Section_5_3, false);
                    ObjComm.Pol_UserInteractions(TestAction.AddCoil, CoilType.eLCoil, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.RunTest, CoilType.eLCoil, true, true, false);
                    // Waits for up to 180 s for messages.
                    ObjComm.waitforvalidMsgs(10, 180, 0);
                    // Each run adds one helper; validation reads only the first one in the list.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance_5_3_1, CoilType.eLCoil));
                    ObjComm.Stop_Service(testCase.TestId.ToString());
                }

            }
            return BRetVal;
        }

        /// <summary>
        /// validating testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            try
            {
                QITestResult testobj = testCase.TestResultObject;
                // An empty list means ExecuteTestcase never completed a run on this instance.
                if (qIvalidationhelpers.Count > 0)
                    ValidateSubtest1(testobj);
                else
                {
                    testobj.UpdateTestResult(TestResult.SKIPPED);
                    testobj.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }

            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.L1_Error, testCase.TestId.ToString() + " ValidateTest()" + exp.ToString());
            }

            return bRetVal;
        }

        /// <summary>
        /// Validating BSUT indication timing
        /// </summary>
        /// <returns></returns>

        public bool ValidateSubtest1(QITestResult testobj)
        {
            bool bRetVal = false;

            try
            {
                QITestResult result_1 = new QITestResult("TD_5_3_1 : Verify BSUT indication Timing", 1);
                QIMsg checkpointmsg1 = null;
                QIMsg checkpointmsg2 = null;
                // Looks for the power transfer phase using the arguments 0 and 5 and the
                // AssertLoadModulation message type; without it, no timing points can be found,
                // and the subtest is SKIPPED.
                QIPhaseControl powertransfer = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 5, MsgType.AssertLoadModulation);
                if (powertransfer != null)
                {
                    // Steps back from power transfer to the identification/configuration phase
                    // before it, reusing the variable for each phase in turn.
                    powertransfer = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.CableIdentification_And_ConfigurationPhase, powertransfer.index);
                    checkpointmsg2 = m_ObjComm.objhelper.GetExpectedPacketfromPhase(powertransfer, MsgType.IdentificationInformation, 1);
                    // Steps back again, from the identification phase to the ping phase before it,
                    // which holds the signal strength packet.
                    powertransfer = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Ping_Phase, powertransfer.index);
                    checkpointmsg1 = m_ObjComm.objhelper.GetExpectedPacketfromPhase(powertransfer, MsgType.Signal_Strength, 1);
                    // The time runs from the signal strength packet to the identification packet.
                    // For example, signal strength at 2.100 s and identification at 2.480 s give
                    // 0.380 s.
                    double Tindicationval = checkpointmsg2.dStartTime - checkpointmsg1.dStartTime; //diff should be less than 0.5sec
                    // The limit is inclusive, so exactly 0.5 s still passes.
                    if (Tindicationval <= 0.5) result_1.UpdateTestResult(TestResult.PASS); else result_1.UpdateTestResult(TestResult.FAIL);
                    result_1.UpdateTestDesc("BSUT measured Tindication : " + StaticHelpers.FormatTime(Tindicationval, Units.MILLI) + " Tobjectdetected :  " + StaticHelpers.FormatTime(checkpointmsg1.dStartTime, Units.MILLI) + " Tidentified : " + StaticHelpers.FormatTime(checkpointmsg2.dStartTime, Units.MILLI));
                    testobj.AddTest(result_1);
                }
                else
                {
                    result_1.UpdateTestResult(TestResult.SKIPPED);
                    result_1.UpdateTestDesc("Tester could not enter into power transfer phase , verify the setup and re-run.");
                    testobj.AddTest(result_1);
                }
            }
            catch (Exception exp)
            {
                // A missing phase or packet above ends up here as an exception and is only logged;
                // result_1 is then never added to testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.L1_Error, testCase.TestId.ToString() + "-> ValidateTest()" + exp.ToString());
            }

            return bRetVal;


        }

    }
}
