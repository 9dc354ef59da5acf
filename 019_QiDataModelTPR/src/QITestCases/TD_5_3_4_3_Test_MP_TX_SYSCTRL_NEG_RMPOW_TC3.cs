/*
 * Runs a negotiation test for MPP devices in which the device under test is expected to move from
 * negotiation to calibration without the tester's SRQ/en packet, and then drop power.
 * ExecuteTestcase opens the tester session, performs the coil actions, waits for a specific
 * request packet and stores the capture in qIvalidationhelpers. ValidateTest passes that capture
 * to ValidateSubtest2. ValidateSubtest2 checks a chain: calibration phase, then the negotiation
 * phase before it, then the absence of SRQ/en, then the power-off delay. It stops adding
 * sub-results at the first missing link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest is called, as the
    /// constructor leaves it null and both methods dereference it.
    /// </summary>
    public class TD_5_3_4_3_Test_MP_TX_SYSCTRL_NEG_RMPOW_TC3 : iTestCase
    {
        //declaring variables
        #region
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;


        #endregion

        #region Interfaces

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

        //@constructor
        public TD_5_3_4_3_Test_MP_TX_SYSCTRL_NEG_RMPOW_TC3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        //@method for executing the given testcase
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Coil choice follows potential power: a value of 6 or less selects MPP_Coil, anything
            // higher keeps ERMCoil.
            if (QIHelper._dutProfile == DutProfile.MPP)
            {
                CoilType defaultCoil = CoilType.ERMCoil;
                if ((int)CommonHelper.potentialPower <= 6)
                    defaultCoil = CoilType.MPP_Coil;

                //session initiation
                ObjComm.Start_Service(testObj.TestId);
                // An unselected case still runs Start_Service and Stop_Service but stores no
                // capture.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase(18, 2, defaultCoil, true, true);
                    //wireless power detection
                    ObjComm.Pol_UserInteractions(TestAction.CC, CoilType.TPR_Coil);
                    //remove power
                    ObjComm.Pol_UserInteractions(TestAction.REMPOW, defaultCoil);

                    // Waits for the single specific-request packet described by AddStatusMsgs_2,
                    // with the five-minute timing parameter as the limit.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_2());

                    // Skipping marks the result SKIPPED but still stores the capture, which
                    // ValidateTest then turns into Undefined.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, defaultCoil));
                }

                // Runs for selected and unselected cases alike, pairing Start_Service.
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // Non-MPP devices are marked not applicable with an explanation. ValidateTest then
                // leaves the NA intact when no capture exists.
                testObj.TestResultObject.UpdateTestResult(TestResult.NA);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.", -1);

            }
            return retval;
        }

        //@method for validate the gien testcase either Pass or Fail
        public bool ValidateTest()
        {
            bool retval = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    if (testCase.TestResultObject.TestResult != TestResult.SKIPPED)
                    {
                        ValidateSubtest2(testCase.TestResultObject, qIvalidationhelpers[0]);
                    }
                    else
                        testCase.TestResultObject.TestResult = TestResult.Undefined;
                }
                else
                {
                    // An earlier NA, the not-applicable branch, is preserved. Any other state
                    // becomes NA with a re-run hint.
                    if (testCase.TestResultObject.TestResult != TestResult.NA)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are logged with the test id and swallowed; the method returns false on
                // every path.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }

            return retval;
        }

        #region Validation
        /// <summary>
        /// Returns false on every path; outcomes are written only into the sub-results attached to
        /// testobj.
        /// </summary>
        public bool ValidateSubtest2(QITestResult testobj, QIvalidationhelper qiPktdata)
        {
            bool _retVal = false;

            QITestResult t1 = new QITestResult("5.3.4.3: Verify BSUT entered into Calibration phase", 1);
            QITestResult t2 = new QITestResult("5.3.4.3: Verify BSUT entered into Negotiation phase", 2);
            QITestResult t3 = new QITestResult("5.3.4.3: Verify SRQ/en data packet", 3);
            QITestResult t4 = new QITestResult("5.3.4.3: Verify BSUT to terminate Power", 4);

            // The calibration phase anchors the search, because its index is passed both to the
            // lookup for the earlier negotiation phase and to the power-transfer lookup.
            QIPhaseControl calibrationphase = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Calibration_Phase);
            
            //validate BSUT entered into Calibration phase
            if (calibrationphase != null)
            {
                t1.UpdateTestResult(TestResult.PASS);
                testobj.AddTest(t1, true);
                
                //validate BSUT entered into Negotiation phase
                QIPhaseControl negotiationphase = m_ObjComm.objhelper.GetPreviousQIPhase(qiPktdata.QIPhaseControl, Phase_Type.Negotiation_phase,calibrationphase.index);
                if (negotiationphase != null)
                {
                    t2.UpdateTestResult(TestResult.PASS);
                    testobj.AddTest(t2, true);

                    //validate SRQ/en packet
                    QIMsg ssrpkt = ObjComm.objhelper.GetExpectedQIMessage(negotiationphase.qIMsgs, MsgType.Grp_0x20, MsgDecodedEnum.ReqChangeCount);
                    // A missing SRQ/en is the passing case, since the device moved on without it;
                    // if one is found, t3 is marked NA as a setup problem.
                    if (ssrpkt == null)
                    {
                        t3.UpdateTestResult(TestResult.PASS);
                        t3.UpdateTestDesc("BSUT entered Calibration Phase without sending SRQ/en data packet.", -1);
                        // Timing is mapped to the last negotiation message, with its stop time
                        // used as both the start and the end.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(t3, negotiationphase.qIMsgs.Last().GlobalPktIndex, negotiationphase.qIMsgs.Last().dStopTime, negotiationphase.qIMsgs.Last().dStopTime);
                        testobj.AddTest(t3, true);

                        //validate Power off time
                        QIPhaseControl powerTransferphase = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Pow, calibrationphase.index);
                        if (powerTransferphase != null)
                        {
                            QIMsg lsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(powerTransferphase, MsgType.Grp_0x0FE2, 1);
                            if (lsg != null)
                            {
                                // The delay runs from the end of the last negotiation message to
                                // the start of the 0x0FE2 packet taken from the power-transfer
                                // phase. For example, a stop at 10.2 and a start at 11.5 give 1.3
                                // s, a pass, while a start at 12.4 gives 2.2 s, a fail.
                                double estimatedtime = lsg.dStartTime - negotiationphase.qIMsgs.Last().dStopTime;
                                if (estimatedtime < 2)
                                    t4.UpdateTestResult(TestResult.PASS);
                                else
                                    t4.UpdateTestResult(TestResult.FAIL);
                                t4.UpdateTestDesc(string.Format("BSUT removed power signal at {0}, Limit is <2Sec", StaticHelpers.FormatTime(estimatedtime, Units.SECONDS)), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(t4, negotiationphase.qIMsgs.Last().GlobalPktIndex, negotiationphase.qIMsgs.Last().dStopTime, lsg.dStartTime);
                                testobj.AddTest(t4, true);
                            }
                        }
                        else
                        {
                            // When no power-transfer phase is found, t4 is recorded as FAIL rather
                            // than NA.
                            t4.UpdateTestResult(TestResult.FAIL);
                            t4.UpdateTestDesc("BSUT could not terminate Power.", -1);
                            testobj.AddTest(t4, true);
                        }
                    }
                    else
                    {
                        t3.UpdateTestDesc("Tester sent SRQ/en data packet, Verify the setup and rerun.", -1);
                        t3.UpdateTestResult(TestResult.NA);
                        testobj.AddTest(t3, true);
                    }
                }
                else
                {
                    t2.UpdateTestDesc("BSUT couldnot enter into Negotiation phase,Verify the setup and re-run it again", -1);
                    t2.UpdateTestResult(TestResult.NA);
                    testobj.AddTest(t2, true);
                }
            }
            else{
                // A missing calibration phase ends validation with only t1 recorded, as NA.
                t1.UpdateTestDesc("BSUT couldnot enter into Calibration phase,Verify the setup and re-run it again", -1);
                t1.UpdateTestResult(TestResult.NA);
                testobj.AddTest(t1, true);
                return false;
            }


            return _retVal;
        }
        #endregion

        #region selfhelper

        //@method for adding statusmsgs
        public StatusMessage AddStatusMsgs_2()
        {
            // Holds a single element, a specific request in the 0x20 group, and the count of 1
            // matches the list size.
            List<StatusMessageElement> statuslist = new List<StatusMessageElement>();
            StatusMessageElement st = new StatusMessageElement(MsgType.Grp_0x20, false, 1, MsgDecodedEnum.unknown);
            st.strReceivedExpData = "Tester sent Specific Request data packet.";
            st.strNotreceivedExpData = "Tester yet to sent Specific Request data packet, please adjust the coil!";
            statuslist.Add(st);
            StatusMessage _stmsg = new StatusMessage(statuslist, 1);
            return _stmsg;
        }

        #endregion

    }

}
