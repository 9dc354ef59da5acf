/*
 * Drives the tester through one limited-power run on the device under test, then judges the
 * captured messages in several sub results. ExecuteTestcase acts only when the test case is
 * selected and the DUT profile is Medium. It starts the service, sends user interactions, waits
 * for messages and stores one QIvalidationhelper built from them. ValidateTest calls
 * ValidateSubtest1 only if that helper list is non-empty, so a skipped run adds no sub results.
 * ValidateSubtest1 reads only the first helper and checks, in order, power transfer entry, the
 * supply assertion, communication, three load steps and a control error scan.
 */
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// TD_5_3_7
    /// 
    /// This class contains implementation of the BSUT limited power validation
    /// </summary>
    public class TD_5_3_7_Limited_Power : iTestCase
    {

        #region Declarations

        /// <summary>
        /// Tester object to access function from tester and libary.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Holds the results object.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds one entry for each run that reaches capture; validation reads only
        /// index 0, so entries from later runs are never used.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion


        #region Properties

        /// <summary>
        /// Must be set before either method runs, because both read testCase.TestResultObject or
        /// TestId without a null check.
        /// </summary>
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


        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #endregion

        #region constructor
        /// <summary>
        /// constructor 
        /// </summary>
        public TD_5_3_7_Limited_Power()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region Base class functions

        /// <summary>
        /// Execute Testcase.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // Only selected test cases run; an unselected one leaves the helper list empty, which
            // makes ValidateTest skip validation.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Any profile other than Medium skips the whole sequence, so nothing is captured
                // and ValidateTest adds no sub results.
                if (QIHelper._dutProfile == DutProfile.Medium)
                {
                    // The service starts before the test case sequence. TURN_OFF, TURN_ON_SUPPLY
                    // and BUTTON_PRESS_SW1_MOMETARY follow in that order, and capture comes only
                    // after the wait, so the TURN_ON_SUPPLY assertion that ValidateSubtest1 looks
                    // for can be among the collected data.
                    ObjComm.Start_Service(testCase.TestId);
                    ObjComm.StartTestCase_V_1_3(7, CoilType.TX,SectionID.Power_Transfer_Phase);
                    ObjComm.Pol_UserInteractions(TestAction.TURN_OFF, CoilType.TX, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.TURN_ON_SUPPLY, CoilType.TX, false, true);
                    ObjComm.Pol_UserInteractions(TestAction.BUTTON_PRESS_SW1_MOMETARY, CoilType.TX, true, true);
                    ObjComm.waitforvalidMsgs(10, 180);
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_5_3_7, CoilType.TX));
                    ObjComm.Stop_Service(testCase.TestId);
                }
                
            }
            return ret;
        }

        /// <summary>
        /// Validate the Test Case
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            try
            {
                // Without a captured helper, the test result object gets no sub results at all.
                if(qIvalidationhelpers.Count>0)
                {
                    QITestResult mainTest = testCase.TestResultObject;
                    // The bool from ValidateSubtest1 is not used. Its exceptions are caught inside
                    // it, so this catch sees only failures outside it, such as a null testCase.
                    ValidateSubtest1(mainTest);
                }
              
                }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger, testCase.TestId + " ValidateTest()" + ex.ToString());
            }
            return ret;
        }

        #endregion

        #region Private functions
        public bool ValidateSubtest1(QITestResult testobj)
        {
            bool ret = false;
            try
            {
                //Initialize and add each sub test objects with test procedure sentences
                QITestResult st1 = new QITestResult("TD_5_3_7 (1):Configure_BSUT_to_draw_2.5W_Power ", 1);
                QITestResult st2 = new QITestResult("TD_5_3_7 (2): Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V)", 2);
                QITestResult st3 = new QITestResult("TD_5_3_7 (3): Set_TPR_to_16ohms_Load", 3);
                QITestResult st4 = new QITestResult("TD_5_3_7 (4): Set_TPR_to 8ohms_Load", 4);
                QITestResult st5 = new QITestResult("TD_5_3_7 (4): Set_TPR_to_3.5ohms_Load", 5);
                QITestResult st7 = new QITestResult("TD_5_3_7 (5): Limited power indication for atleast 3 minutes", 6);
                // Looks in the first helper's phase control data for the power transfer phase; a
                // null result sends the code to the else branch, where only st1 is recorded, as
                // NOT_EXECUTED.
                var Controlphase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10, MsgType.BIST);
                if (Controlphase != null)
                {
                    // st1 passes when the captured firmware assertions include one tied to
                    // TURN_ON_SUPPLY, the action ExecuteTestcase sent.
                    var AppVersionAssertion = ObjComm.objhelper.GetFWAssertionMsg(qIvalidationhelpers[0].FWassersionMsgs, TestAction.TURN_ON_SUPPLY);
                    if (AppVersionAssertion != null)
                    {
                        st1.UpdateTestResult(TestResult.PASS);
                        st1.UpdateTestDesc("BSUT set to draw power from 2.5W USB power Supply.", -1);
                    }
                    else
                    {
                        st1.UpdateTestResult(TestResult.FAIL);
                        st1.UpdateTestDesc("BSUT could not set to draw power from 2.5W USB power Supply.verify setup and re-run.", -1);
                    }
                    testobj.AddTest(st1, true);
                    //Check Comm Established
                    if (m_ObjComm.objhelper.ValidateBSUT_PTC(st2, qIvalidationhelpers[0].QIPhaseControl, 4.2, 2))
                    {
                        // ValidateBSUT_PTC receives st2 together with the 4.2 and 2 arguments, and
                        // st2 is added only when it returns true. On false, the else branch
                        // updates st1, which testobj already holds, and no later sub result is
                        // added.
                        testobj.AddTest(st2, true);
                        // Check 16ohm resistance at the start of each power transfer phase
                        var loadChangeAssertion = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 16);
                        // The 16 load assertion is looked up again for this condition; the
                        // averages below read loadChangeAssertion from the line above.
                        if (ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 16) != null)
                        {
                            // Both averages use indices 3 and 2 of RTDataManager, starting 0.1
                            // after the assertion's dStartTime with 0.05 as the last argument. The
                            // reported power is their product, so averages of 0.5 and 5.0 are
                            // shown as 2.5 through FormatPower.
                            double RX_PowerDdrop = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, loadChangeAssertion.dStartTime + 0.1, 0.05);
                            double RX_VRECT = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, loadChangeAssertion.dStartTime + 0.1, 0.05);

                            // Above the 0.2 threshold, st3 gets a description with the measured
                            // power and time; at or below it, st3 still passes but gets no
                            // description.
                            if (RX_PowerDdrop > 0.2)
                            { st3.UpdateTestResult(TestResult.PASS);
                                st3.UpdateTestDesc("TPR_1A Switched its load to 16ohms. Measured power is :" + StaticHelpers.FormatPower(RX_PowerDdrop*RX_VRECT,Units.UnitLess) + "Measured time:" + StaticHelpers.FormatTime(loadChangeAssertion.dStartTime + 0.1, Units.UnitLess),-1);
                            }
                            else
                            {
                                st3.UpdateTestResult(TestResult.PASS);
                            }
                        }
                        else
                        {
                            // A missing 16 load assertion marks st3 NOT_EXECUTED rather than FAIL,
                            // and the later load checks still run.
                            st3.UpdateTestResult(TestResult.NOT_EXECUTED);
                            st3.UpdateTestDesc("TPR_1A could not switched its load to 16ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(st3, true);

                        // Check 8ohm resistance at the start of each power transfer phase
                        var loadChangeAssertion1 = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 8);
                        // Same pattern as the 16 step, with 0.4 as the threshold for adding the
                        // measurement description.
                        if (loadChangeAssertion1 != null)
                        {
                            double RX_PowerDdrop1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, loadChangeAssertion1.dStartTime + 0.1, 0.05);
                            double RX_VRECT1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, loadChangeAssertion1.dStartTime + 0.1, 0.05);

                            if (RX_PowerDdrop1 > 0.4)
                            {
                                st4.UpdateTestResult(TestResult.PASS);
                                st4.UpdateTestDesc("TPR_1A Switched its load to 8ohms. Measured power is :" + StaticHelpers.FormatPower(RX_PowerDdrop1 * RX_VRECT1, Units.UnitLess) + "Measured time:" + StaticHelpers.FormatTime(loadChangeAssertion1.dStartTime + 0.1, Units.UnitLess), -1);
                            }
                            else
                            {
                                st4.UpdateTestResult(TestResult.PASS);
                            }
                        }
                        else
                        {
                            st4.UpdateTestResult(TestResult.NOT_EXECUTED);
                            st4.UpdateTestDesc("TPR_1A could not switched its load to 8ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(st4, true);
                        
                        // Check 3.5ohm resistance at the start of each power transfer phase
                        var loadChangeAssertion2 = ObjComm.objhelper.GetloadMessage(qIvalidationhelpers[0].FWassersionMsgs, 3.5);
                        if (loadChangeAssertion2 != null)
                        {
                            double RX_PowerDdrop2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, loadChangeAssertion2.dStartTime + 0.1, 0.05);
                            double RX_VRECT2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, loadChangeAssertion2.dStartTime + 0.1, 0.05);

                            // Same pattern again with a threshold of 0.9; the error scan below
                            // runs only when this 3.5 assertion exists.
                            if (RX_PowerDdrop2 > 0.9)
                            {
                                st5.UpdateTestResult(TestResult.PASS);
                                st5.UpdateTestDesc("TPR_1A Switched its load to 3.5ohms. Measured power is :" + StaticHelpers.FormatPower(RX_PowerDdrop2 * RX_VRECT2, Units.UnitLess) + "Measured time:" + StaticHelpers.FormatTime(loadChangeAssertion2.dStartTime + 0.1, Units.UnitLess), -1);
                            }
                            else
                            {
                                st5.UpdateTestResult(TestResult.PASS);
                            }

                            //Check Limited power error message at BSUT
                            bool found = false;
                            // Scans every captured message from the 3.5 assertion's iMsgInd to the
                            // end, so errors before the last load change are not considered.
                            for (int i = loadChangeAssertion2.iMsgInd; i < qIvalidationhelpers[0].allmgs.Count; i++)
                            {

                                if (qIvalidationhelpers[0].allmgs[i].msgCategory == MsgCategory.WPC_PACKET)
                                {
                                    // The cast relies on WPC_PACKET entries being QIMsg; any
                                    // exception here ends ValidateSubtest1 in its catch, which
                                    // logs and returns false.
                                    QIMsg qIMsg = (QIMsg)qIvalidationhelpers[0].allmgs[i];
                                    if (qIMsg.msgType == MsgType.QDef_Error)
                                    {
                                        var Err = m_ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Error_Control);
                                        if (Err != null)
                                        {
                                            // ParamValue is cut to one byte and read as two's
                                            // complement, so 0x00, 0x01 and 0xFF give 0, 1 and -1
                                            // and stop the scan, while 0xFE gives -2 and the scan
                                            // goes on.
                                            int val = StaticHelpers.ConvertTwosComplementByteToInteger((byte)Err.ParamValue);
                                            if (val == 0 || val == 1 || val == -1)
                                            {
                                                found = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // Any such value fails st7; if the rest of the capture holds no match,
                            // st7 passes.
                            if (found)
                            {
                                st7.UpdateTestResult(TestResult.FAIL);
                                st7.UpdateTestDesc("BSUT could not enabled limited Power, received Control Error value : 0,1,-1", -1);
                            }
                            else
                            {
                                st7.UpdateTestResult(TestResult.PASS);
                            }


                        }
                        else
                        {
                            // In this branch st7 gets no result update, yet it is still added
                            // below next to st5.
                            st5.UpdateTestResult(TestResult.NOT_EXECUTED);
                            st5.UpdateTestDesc("TPR_1A could not switched its load to 3.5ohms.verify setup and re-run.", -1);
                        }
                        testobj.AddTest(st5, true);
                        testobj.AddTest(st7, true);
                    }
                    else
                    {
                        // This rewrites st1, already held by testobj, to FAIL; st2 through st7 are
                        // not added on this path.
                        st1.UpdateTestResult(TestResult.FAIL);
                        st1.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 4.2V ", -1);
                    }
                }
                else
                {
                    // Only st1 is recorded when the power transfer phase is missing.
                    st1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    st1.UpdateTestDesc("Tester could not enter into power transfer phase.", -1);
                    testobj.AddTest(st1, true);
                }

            }
            catch (Exception ex)
            {
                // Sub results added before the exception stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugLogger, testCase.TestId + " ValidateTest()" + ex.ToString());
            }
            return ret;
        }
        #endregion
    }
}
