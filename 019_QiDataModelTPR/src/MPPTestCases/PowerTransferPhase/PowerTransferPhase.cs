/*
 * Three power transfer test cases share one flow. ExecuteTestcase starts the tester service. If
 * the case is selected, it starts the MPP run in the power transfer phase with the RX_PRU_Base
 * coil, issues the operator actions, waits for valid messages and stores one QIvalidationhelper
 * built from them, then stops the service. ValidateTest passes the first stored helper to
 * ValidateSubtest, which locates the power transfer phase holding CEV messages and adds child
 * QITestResult entries to the case's result object. The two XCE handling cases differ only in
 * their startTestCase_MPP arguments, while the timeout case measures timing after the
 * Load_Ramp_End assertion.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.PowerTransferPhase
{
    /// <summary>
    ///  Verify XCE handling after error condition ACK from BSUT to MPP
    /// </summary>
    public class TD_1_11_17_MPP_PTX_CPX_POW_XCE_HANDLING_TC1a : QiDataModelTPR.iTestCase
    {
        #region IimplementMembers
        /// <summary>
        /// These members only wrap the private fields below; testCase stays null until the caller
        /// assigns it, and both ExecuteTestcase and ValidateTest dereference it, so it must be set
        /// before either runs.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region Properties
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region Constructor
        public TD_1_11_17_MPP_PTX_CPX_POW_XCE_HANDLING_TC1a()
        {
            // The comm object comes from QI_TesterCommCfg.GetTesterCommCfgObject; the helper list
            // starts empty and only ExecuteTestcase adds to it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // Start_Service and Stop_Service are called whether or not the case is selected; an
            // unselected case captures no helper, so ValidateTest later reports it as NT.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil1 = CoilType.RX_PRU_Base;
                ObjComm.startTestCase_MPP(1, coil1, MPP_TestCase_Phase.Power_Tranfer,true,true, null, 1);
                ObjComm.Pol_UserInteractions(TestAction.PTx_ON);
                ObjComm.Pol_UserInteractions(TestAction.RX_PRU_Base, coil1);
                // Waits for valid messages, passing 10, 180 and the current iFWmsupdateCount;
                // whatever Getupdatedmsgs returns afterwards becomes the single helper that
                // validation reads.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, coil1));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;
            // Only the first helper is validated; an empty list means ExecuteTestcase captured
            // nothing and the case is marked NT with a rerun description.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }

            return retVal;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            var testpoweReg = new QITestResult("TD_1_11_17 : Verify Power Tranfer Phase", 1);
            var infovad = new QITestResult("TD_1_11_17 : Verify XCE (+ or -)3 value", 2);
            var buttpt = new QITestResult("TD_1_11_17 : Verify tResponse", 3);
            try
            {

                // Looks up the power transfer phase containing CEV messages in the phase control
                // data; null means the phase was not found, and only the testpoweReg entry is
                // added.
                var pt = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.CEV);

                if (pt != null)
                {

                    //---------------------------XCE Handling ------------------------------------------
                    var readings = pt.qIMsgs.Find(x => x.msgType == MsgType.CEV &&
                                    x.iMsgElements.GetMsgElement(MsgDecodedEnum.CE_Value1ID).DecodedVal <= 3 &&
                                    x.iMsgElements.GetMsgElement(MsgDecodedEnum.CE_Value1ID).DecodedVal >= -3);

                    // readings is the first CEV message whose CE_Value1ID decodes to a value from
                    // -3 to 3 inclusive, and one such message is enough to pass infovad. For
                    // example, a sequence 12, 7, 2 passes on the 2, while 12, 7, 4 fails.
                    if (readings != null)
                    {

                        infovad.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(infovad);
                        // Collects every CEV message of the phase, in list order, for the
                        // tResponse checks.
                        var allxce = pt.qIMsgs.FindAll(x => x.msgType == MsgType.CEV);


                        // At least 100 CEV messages are required; with fewer, buttpt is set to NT
                        // and no tResponse check runs.
                        if (allxce.Count >= 100)
                        {
                            for (int i = 0; i < allxce.Count; i++)
                            {

                                // Each call records into buttpt for one CEV message, checked
                                // against the full phase message list. The break at i == 100
                                // limits the loop to indices 0 through 100, so 150 messages give
                                // 101 checks and exactly 100 messages give 100 checks.
                                ObjComm.obj_MPPhelper.Verify_tResponse(pt.qIMsgs, buttpt, allxce[i], MsgDecodedEnum.CE_Value1ID,false);

                                if (i == 100)
                                {
                                    break;
                                }
                            }

                        }
                        else
                        {
                            buttpt.UpdateTestResult(TestResult.NT);
                            buttpt.UpdateTestDesc("Sufficient count of XCE packet was not found");
                        }


                        // buttpt is added on both the checked path and the NT path, always after
                        // infovad.
                        testobj.AddTest(buttpt);
                    }
                    else
                    {
                        // With no CEV message inside ±3, only infovad is added, as FAIL, and the
                        // tResponse check is skipped.
                        infovad.UpdateTestResult(TestResult.FAIL);
                        infovad.UpdateTestDesc("CEV sequence not up to + or - 3 value");
                        testobj.AddTest(infovad);
                    }

                }
                else
                {
                    testpoweReg.UpdateTestResult(TestResult.NT);
                    testpoweReg.UpdateTestDesc("BSUT failed to enter Power transfer phase in 360khz, verify setup and rerun");
                    testobj.AddTest(testpoweReg);
                }
            }

            catch (Exception ex)
            {
                // Exceptions are only logged: entries already added to testobj stay, later entries
                // are never added, and no error entry is created.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return retVal;
        }
    }
    /// <summary>
    ///  Verify XCE Handling Generic Load Drop from BSUT to MPP
    /// </summary>
    public class TD_1_11_17_MPP_PTX_CPX_POW_XCE_HANDLING_TC1 : QiDataModelTPR.iTestCase
    {
        #region IimplementMembers
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region Properties
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region Constructor
        public TD_1_11_17_MPP_PTX_CPX_POW_XCE_HANDLING_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil1 = CoilType.RX_PRU_Base;
                // Same flow and checks as the TC1a case; this call leaves out the last two
                // arguments that TC1a passes to startTestCase_MPP.
                ObjComm.startTestCase_MPP(1, coil1, MPP_TestCase_Phase.Power_Tranfer, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PTx_ON);
                ObjComm.Pol_UserInteractions(TestAction.RX_PRU_Base, coil1);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, coil1));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }

            return retVal;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            var testpoweReg = new QITestResult("TD_1_11_17 : Verify Power Tranfer Phase", 1);
            var infovad = new QITestResult("TD_1_11_17 : Verify XCE (+ or -)3 value", 2);
            var buttpt = new QITestResult("TD_1_11_17 : Verify tResponse", 3);
            try
            {

                var pt = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.CEV);

                if (pt != null)
                {

                    //---------------------------XCE Handling ------------------------------------------
                    var readings = pt.qIMsgs.Find(x => x.msgType == MsgType.CEV &&
                                    x.iMsgElements.GetMsgElement(MsgDecodedEnum.CE_Value1ID).DecodedVal <= 3 &&
                                    x.iMsgElements.GetMsgElement(MsgDecodedEnum.CE_Value1ID).DecodedVal >= -3);

                    if (readings != null)
                    {

                        infovad.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(infovad);
                        var allxce = pt.qIMsgs.FindAll(x => x.msgType == MsgType.CEV);


                        // Same 100-message minimum and 101-check cap as in the TC1a case.
                        if (allxce.Count >= 100)
                        {
                            for (int i = 0; i < allxce.Count; i++)
                            {

                                ObjComm.obj_MPPhelper.Verify_tResponse(pt.qIMsgs, buttpt, allxce[i], MsgDecodedEnum.CE_Value1ID, false);

                                if (i == 100)
                                {
                                    break;
                                }
                            }

                        }
                        else
                        {
                            buttpt.UpdateTestResult(TestResult.NT);
                            buttpt.UpdateTestDesc("Sufficient count of XCE packet was not found");
                        }


                        testobj.AddTest(buttpt);
                    }
                    else
                    {
                        infovad.UpdateTestResult(TestResult.FAIL);
                        infovad.UpdateTestDesc("CEV sequence not up to + or - 3 value");
                        testobj.AddTest(infovad);
                    }

                }
                else
                {
                    testpoweReg.UpdateTestResult(TestResult.NT);
                    testpoweReg.UpdateTestDesc("BSUT failed to enter Power transfer phase in 360khz, verify setup and rerun");
                    testobj.AddTest(testpoweReg);
                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return retVal;
        }

    }
    /// <summary>
    /// Verify Timeout for Load Drop from BSUT to MPP
    /// </summary>
    public class TD_1_11_18_1_MPP_PTX_CPX_POW_XCE_TIMEOUT : QiDataModelTPR.iTestCase
    {
        #region IimplementMembers
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion
        #region Properties
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region Constructor
        public TD_1_11_18_1_MPP_PTX_CPX_POW_XCE_TIMEOUT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil1 = CoilType.RX_PRU_Base;
                // Passes 4 as the first argument, where both XCE handling cases pass 1.
                ObjComm.startTestCase_MPP(4, coil1, MPP_TestCase_Phase.Power_Tranfer, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PTx_ON);
                ObjComm.Pol_UserInteractions(TestAction.RX_PRU_Base, coil1);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, coil1));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }

            return retVal;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            // Entry indexes 1, 2, 4 and 5 are used here; testpoweReg serves both the missing-phase
            // outcome and the no-CEV-after-assertion outcome.
            var testpoweReg = new QITestResult("TD_1_11_18_1 : Verify PT Phase ", 1);
            var infotarget = new QITestResult("TD_1_11_18_1 : Verify Target load ", 2);
            var test4 = new QITestResult("TD_1_11_18_1 : Verify BSUT removed Power Signal", 4);
            var infovadEPt = new QITestResult("TD_1_11_18_1 : Verify Ttimeout for Last XCE packet", 5);


            try
            {

                var pt = this.ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.CEV);

                if (pt != null)
                {
                    // The Load_Ramp_End assertion is read from FWassersionMsgs, not from the phase
                    // messages; without it, infotarget is reported NT and no timing is measured.
                    var loadRampEndAssertion = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Load_Ramp_End);
                    if (loadRampEndAssertion != null)
                    {


                        // Only CEV messages whose iMsgInd comes after the assertion's index are
                        // counted. Zero messages gives NT on testpoweReg, one message measures the
                        // timeout against the BSUT_Power_Signal phase, and more than one measures
                        // the gap between the first two.
                        var lastCEV = pt.qIMsgs.FindAll(x => x.iMsgInd > loadRampEndAssertion.iMsgInd && x.msgType == MsgType.CEV);

                        //---------------------------XCE Timeout-BSUT EPT ------------------------------------------
                        if (lastCEV.Count > 0)
                        {
                            double cal = 0;
                            
                            if (lastCEV.Count ==1)
                            {
                                // Searches from pt.index for a BSUT_Power_Signal phase holding LPT
                                // messages; finding it passes test4 before the timeout is
                                // measured.
                                var ept = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.BSUT_Power_Signal, pt.index, 0, MsgType.LPT);

                                if (ept != null)
                                {
                                    test4.UpdateTestResult(TestResult.PASS);
                                    testobj.AddTest(test4);

                                    var lastPLA = ept.qIMsgs.Find(x => x.msgType == MsgType.LPT);

                                    // cal is the first LPT message's dStopTime minus the CEV's
                                    // dStartTime, divided by 1000, and PASS needs 2000 < cal <
                                    // 2100. A difference of 2,050,000 gives 2050 and passes, while
                                    // 2,100,000 gives exactly 2100 and fails.
                                    cal = (lastPLA.dStopTime - lastCEV[0].dStartTime) / 1000;
                                    infovadEPt.UpdateTestResult(cal > 2000 && cal < 2100 ? TestResult.PASS : TestResult.FAIL);

                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(infovadEPt, lastCEV[0].GlobalPktIndex, lastCEV[0].dStartTime, lastPLA.dStopTime, "Measured pla_timeout is " + cal.FormatTime());

                                    testobj.AddTest(infovadEPt);

                                }
                                else
                                {
                                    test4.UpdateTestDesc("BSUT failed to remove Power Signal");
                                    test4.UpdateTestResult(TestResult.NT);
                                    testobj.AddTest(test4);
                                }
                            }
                            else if (lastCEV.Count > 1)
                            {
                                // The gap runs from the first CEV's dStartTime to the second CEV's
                                // dStartheaderTime. A difference of 2,600,000 gives cal 2600,
                                // which reaches the 2500 limit and adds the description.
                                cal = (lastCEV[1].dStartheaderTime - lastCEV[0].dStartTime) / 1000;

                                if (cal >= 2500)
                                    test4.UpdateTestDesc("BSUT failed to remove Power Signal within Ttimeout");

                                // test4 is NT on this branch whatever cal is; the measured value
                                // appears only in the mapping text.
                                test4.UpdateTestResult( TestResult.NT);

                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(test4, lastCEV[0].GlobalPktIndex, lastCEV[0].dStartTime, lastCEV[1].dStartheaderTime, "Measured timing between PLA packets is " + cal.FormatTime());

                                testobj.AddTest(test4);


                            }

                        }
                        else
                        {
                            testpoweReg.UpdateTestResult(TestResult.NT);
                            testpoweReg.UpdateTestDesc("Insufficient XCE Packet, verify setup and rerun");
                            testobj.AddTest(testpoweReg);
                        }

                    }
                    else
                    {
                        infotarget.UpdateTestResult(TestResult.NT);
                        infotarget.UpdateTestDesc(" Target load configuration was failed, Verify setup and rerun");
                        testobj.AddTest(infotarget);
                    }

                }
                else
                {
                  
                   testpoweReg.UpdateTestResult(TestResult.NT);
                    testpoweReg.UpdateTestDesc("360khz PT Phase missing, verify setup and rerun");
                    testobj.AddTest(testpoweReg);
                }

            }
            catch (Exception ex)
            {
                // As in the XCE handling cases, exceptions are only logged, and entries not yet
                // added are dropped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return retVal;
        }
    }
}
