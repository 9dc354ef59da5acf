/*
 * Drives a tester run that injects an illegal packet in MPP power transfer and then checks from
 * the captured log how the device reacted. ExecuteTestcase configures the injection, starts the
 * run, walks the operator through a coil swap and stores one QIvalidationhelper. ValidateTest
 * grades only that first helper and falls back to INCOMPLETE if nothing was stored.
 * ValidateSubtest chains phase lookups, each gated on the one before. It records a subtest result
 * on the supplied QITestResult wherever the chain stops.
 */
using AppFrameWork;
using QiDataModelTPR.Helpers;
using System;
using System.Collections.Generic;
using QiDataResultsModel;


namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_11_24_1_MPP_PTX_CPX_POW_ILLEGAL_PACKET_003 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the captures from ExecuteTestcase. Only the first element is ever validated.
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
        /// Obtains the tester communication object from the static factory. The helper list starts
        /// empty, so validating before executing yields INCOMPLETE.
        /// </summary>
        public TD_1_11_24_1_MPP_PTX_CPX_POW_ILLEGAL_PACKET_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool _ret = false;
            // Start_Service and Stop_Service bracket the selection check. A test that is not
            // selected still opens and closes the service without capturing anything.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _TestCoil = CoilType.P1900_NFC_Ax11;

                // Configures the packet to inject before startTestCase_MPP runs. The value is
                // forwarded as is.
                ObjComm.objTester.ObjTesterAPI.illegelPacketwithTiming(0x4);

                ObjComm.startTestCase_MPP(13, _TestCoil, MPP_TestCase_Phase.FOD_LimitPt, false);
                // Prompts the operator to take out the MP_A1 coil and put in the test coil before
                // capture is awaited.
                ObjComm.Pol_UserInteractions(TestAction.Remove_TestCoil, CoilType.MP_A1);
                ObjComm.Pol_UserInteractions(TestAction.Insert_TestCoil, _TestCoil);
                // Blocks until messages are available, using iFWmsupdateCount as the baseline. The
                // updated messages are then wrapped in a helper labelled Main with the coil used.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Main, _TestCoil));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return _ret;
        }

        public bool ValidateTest()
        {
            bool _ret = false;
            // Nothing captured, for instance because the test was unselected, leads to an
            // INCOMPLETE overall result with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result that the object holds once the subtests from
                // ValidateSubtest are attached.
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

            // The records are created in advance, and each is attached only on the branch that
            // uses it. The first appears only if the initial phase is absent.
            QITestResult _TestPTXPowerTransferPhase = new QITestResult("TD_1_11_24_1 : Verify DUT proceeds to full MPP mode", 1);
            QITestResult _Testvalidilliegalpkttest = new QITestResult("TD_1_11_24_1 : Verify illegal data packet", 2);
            QITestResult _TestremovePowerSignal = new QITestResult("TD_1_11_24_1 : Verify DUT removed power signal", 3);
            QITestResult _Testtterminatetest = new QITestResult("TD_1_11_24_1 : Verify Tteminate", 3);

            try
            {
                // Searches from index 0 for the PTx-specific phase containing an ExtPackMod_2
                // message. The rest of the chain needs it.
                QIPhaseControl _ppte = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PTx_Specific_Phases, 0, 0, MsgType.ExtPackMod_2);
                if (_ppte != null)
                {
                    // Passing _ppte.index links this lookup to the first phase. The
                    // continue-power-transfer phase must hold a Specific message.
                    QIPhaseControl _Ephase_ = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.ContinuePowerTransfer, _ppte.index, 0, MsgType.Specific);
                    if (_Ephase_ != null)
                    {
                        // Each Specific message in the phase is treated as the injected packet.
                        // The first is the reference point for T_terminate below.
                        List<QIMsg> _validillegal = _Ephase_.qIMsgs.FindAll(x => x.msgType == MsgType.Specific);
                        if (_validillegal.Count > 0)
                        {
                            _Testvalidilliegalpkttest.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(_Testvalidilliegalpkttest);

                            // A power-transfer phase with MPPPowerLevel, linked to the continue
                            // phase's index, passes the power-removal subtest when found and fails
                            // it when absent.
                            QIPhaseControl _powersignalremove = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, _Ephase_.index, 0, MsgType.MPPPowerLevel);
                            if (_powersignalremove != null)
                            {
                                _TestremovePowerSignal.UpdateTestResult(TestResult.PASS);
                                _TestremovePowerSignal.UpdateTestDesc("DUT removed power signal after an illegal packet");
                                testobj.AddTest(_TestremovePowerSignal);

                                QIMsg txpowcontext = _powersignalremove.qIMsgs.Find(x => x.msgType == MsgType.MPPPowerLevel);
                                // The T_terminate subtest is filled by GetT_terminate from the
                                // MPPPowerLevel message and the first Specific message, and only
                                // then attached.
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
                            // Finding the phase but no Specific message is INCOMPLETE, not FAIL,
                            // matching the case where the phase itself is missing.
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
                // The exception is logged and swallowed. Results attached before it remain, and
                // the remaining checks are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return _ret;
        }
    }
}
