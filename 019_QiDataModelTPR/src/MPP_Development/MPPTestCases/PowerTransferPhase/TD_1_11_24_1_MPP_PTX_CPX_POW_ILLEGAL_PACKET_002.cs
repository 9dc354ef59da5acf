/*
 * Runs one tester scenario that injects an illegal packet during MPP power transfer, then grades
 * the captured message log into subtests. ExecuteTestcase sets up the tester, starts the run,
 * prompts the operator to swap coils, waits for messages and stores one QIvalidationhelper.
 * ValidateTest must run after that, because it reads only the first stored helper. ValidateSubtest
 * follows a chain of phase lookups, each one gated on the one before. It adds a subtest result to
 * the supplied QITestResult at whichever step the chain stops.
 */
using AppFrameWork;
using QiDataModelTPR.Helpers;
using System;
using System.Collections.Generic;
using QiDataResultsModel;


namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_11_24_1_MPP_PTX_CPX_POW_ILLEGAL_PACKET_002 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds one entry per selected run. ValidateTest reads only index 0, so
        /// entries from repeated runs are ignored.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set
            {
                _qivalidation = value;
            }
        }

        /// <summary>
        /// Gets the tester communication object from the static factory and starts with an empty
        /// helper list. If validation runs before any capture, the result is INCOMPLETE.
        /// </summary>
        public TD_1_11_24_1_MPP_PTX_CPX_POW_ILLEGAL_PACKET_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool _ret = false;
            // The service is started before the selection check and stopped after it. An
            // unselected test still opens and closes the service, but it stores no capture.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _TestCoil = CoilType.P1900_NFC_Ax11;

                // The tester is told which packet to inject before the MPP run starts. The
                // argument is passed through unchanged.
                ObjComm.objTester.ObjTesterAPI.illegelPacketwithTiming(0x31);

                ObjComm.startTestCase_MPP(13, _TestCoil, MPP_TestCase_Phase.FOD_LimitPt, false);
                // The operator is prompted to remove the MP_A1 coil and then insert the test coil.
                // Message capture is awaited only after both prompts.
                ObjComm.Pol_UserInteractions(TestAction.Remove_TestCoil, CoilType.MP_A1);
                ObjComm.Pol_UserInteractions(TestAction.Insert_TestCoil, _TestCoil);
                // Waits for messages, using the current firmware message update count as the
                // baseline. The updated messages are then snapshotted into a helper tagged with
                // the Main subtest and the coil in use.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Main, _TestCoil));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return _ret;
        }

        public bool ValidateTest()
        {
            bool _ret = false;
            // An empty list means no capture was stored, for example when the test was not
            // selected. In that case the overall result is INCOMPLETE and no subtests are added.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the object holds after ValidateSubtest has added its
                // subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return _ret;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool _ret = false;

            // All four subtest records are built up front, but each is added to testobj only on
            // the branch that reaches it. The first is used only when the opening phase is
            // missing.
            QITestResult _TestPTXPowerTransferPhase = new QITestResult("TD_1_11_24_1 : Verify DUT proceeds to full MPP mode", 1);
            QITestResult _Testvalidilliegalpkttest = new QITestResult("TD_1_11_24_1 : Verify illegal data packet", 2);
            QITestResult _TestremovePowerSignal = new QITestResult("TD_1_11_24_1 : Verify DUT removed power signal", 3);
            QITestResult _Testtterminatetest = new QITestResult("TD_1_11_24_1 : Verify Tteminate", 3);

            try
            {
                // Finds the PTx-specific phase that carries an ExtPackMod_2 message, searching
                // from index 0. Every later check depends on this phase being found.
                QIPhaseControl _ppte = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PTx_Specific_Phases, 0, 0, MsgType.ExtPackMod_2);
                if (_ppte != null)
                {
                    // This lookup receives _ppte.index, which ties it to the phase found first.
                    // The phase must contain a Control message.
                    QIPhaseControl _Ephase_ = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.ContinuePowerTransfer, _ppte.index, 0, MsgType.Control);
                    if (_Ephase_ != null)
                    {
                        // Every Control message in that phase counts as the injected packet. The
                        // first one is later the start point for T_terminate.
                        List<QIMsg> _validillegal = _Ephase_.qIMsgs.FindAll(x => x.msgType == MsgType.Control);
                        if (_validillegal.Count > 0)
                        {
                            _Testvalidilliegalpkttest.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(_Testvalidilliegalpkttest);

                            // Looks for a power-transfer phase with an MPPPowerLevel message, tied
                            // to the continue phase's index. If it is found, the power-removal
                            // subtest passes; if not, that subtest fails.
                            QIPhaseControl _powersignalremove = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, _Ephase_.index, 0, MsgType.MPPPowerLevel);
                            if (_powersignalremove != null)
                            {
                                _TestremovePowerSignal.UpdateTestResult(TestResult.PASS);
                                _TestremovePowerSignal.UpdateTestDesc("DUT removed power signal after an illegal packet");
                                testobj.AddTest(_TestremovePowerSignal);

                                QIMsg txpowcontext = _powersignalremove.qIMsgs.Find(x => x.msgType == MsgType.MPPPowerLevel);
                                // GetT_terminate writes its timing verdict into
                                // _Testtterminatetest, measured between the MPPPowerLevel message
                                // and the first Control message.
                                ObjComm.obj_MPPhelper.GetT_terminate(_Testtterminatetest, txpowcontext, _validillegal[0], isFail: true);
                                testobj.AddTest(_Testtterminatetest);

                            }
                            else
                            {
                                _TestremovePowerSignal.UpdateTestResult(TestResult.FAIL);
                                _TestremovePowerSignal.UpdateTestDesc("BSUT failed to remove power signal after an illegal packet");
                                testobj.AddTest(_TestremovePowerSignal);

                            }


                        }
                        else
                        {
                            // A missing Control message gives INCOMPLETE rather than FAIL, the
                            // same outcome as a missing continue phase.
                            _Testvalidilliegalpkttest.UpdateTestResult(TestResult.INCOMPLETE);
                            _Testvalidilliegalpkttest.UpdateTestDesc("Illegal data packet not found");
                            testobj.AddTest(_Testvalidilliegalpkttest);
                        }

                    }
                    else
                    {
                        _Testvalidilliegalpkttest.UpdateTestResult(TestResult.INCOMPLETE);
                        _Testvalidilliegalpkttest.UpdateTestDesc("Illegal data packet not found");
                        testobj.AddTest(_Testvalidilliegalpkttest);
                    }


                }
                else
                {

                    _TestPTXPowerTransferPhase.UpdateTestResult(TestResult.INCOMPLETE);
                    _TestPTXPowerTransferPhase.UpdateTestDesc("MPP Power transfer phase was not found, verify & rerun ");
                    testobj.AddTest(_TestPTXPowerTransferPhase);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Subtests added before the throw stay in testobj, and
                // the method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return _ret;
        }
    }
}
