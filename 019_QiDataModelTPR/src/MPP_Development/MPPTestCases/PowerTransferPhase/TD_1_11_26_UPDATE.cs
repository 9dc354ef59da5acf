/*
 * Runs a tester scenario and checks a response and capability-update sequence in the captured log.
 * ExecuteTestcase starts the run, prompts a coil swap, waits for messages and stores one
 * QIvalidationhelper, which ValidateTest later grades. ValidateSubtest finds the PTx-specific
 * phase and the firmware test-control assertion. It takes PowerLossAuthentication packets after
 * that assertion and finds the first one answered by a BPP_AllCaps response. It then walks forward
 * by message index to a DSR poll and an Extended_Power_Receiver_Capabilities packet. The gap from
 * that response to the capabilities packet is graded against a limit.
 */
using AppFrameWork;
using QiDataModelTPR.Helpers;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_11_26_UPDATE : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one capture per selected run. Only index 0 is validated.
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
        /// Gets the tester communication object from the static factory. The empty helper list
        /// makes validation before execution report INCOMPLETE.
        /// </summary>
        public TD_1_11_26_UPDATE()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool _ret = false;
            // Starting and stopping the service around the selection check means an unselected
            // test touches the service but stores no capture.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _TestCoil = CoilType.P1900_NFC_Ax11;

          
                // Runs the MPP scenario for the test coil, with no packet injection configured
                // beforehand.
                ObjComm.startTestCase_MPP(15, _TestCoil, MPP_TestCase_Phase.FOD_LimitPt, true);
                ObjComm.Pol_UserInteractions(TestAction.Remove_TestCoil, CoilType.MP_A1);
                ObjComm.Pol_UserInteractions(TestAction.Insert_TestCoil, _TestCoil);
                // Waits for messages relative to the current firmware update count, then keeps
                // them in a helper tagged Main with the coil in use.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Main, _TestCoil));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return _ret;
        }

        public bool ValidateTest()
        {
            bool _ret = false;
            // If no capture was stored, the overall result is INCOMPLETE and ValidateSubtest is
            // not called.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result held by the object after the subtests have been attached.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return _ret;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _ret = false;

            // These records are attached only on the branches that use them. _Argument is used
            // only when the opening phase is absent.
            QITestResult _Argument = new QITestResult("TD_1_11_21 : VerifyPT phase", 1);
            QITestResult _Signaltesttimings = new QITestResult("TD_1_11_21: Verify Target load", 2);
            QITestResult _mppbdyde = new QITestResult("TD_1_11_21: Verify ATN response for PLA Packet", 2);
            QITestResult _PingATN = new QITestResult("TD_1_11_21: Verify tcapupdate Timing", 2);


            try
            {
                // Looks from index 0 for the PTx-specific phase with ExtPackMod_2. All message
                // searches below run over this phase's messages.
                QIPhaseControl _FSK360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PTx_Specific_Phases, 0, 0, MsgType.ExtPackMod_2);

                if (_FSK360 != null)
                {
                    // The first firmware assertion of type PTXTestControl sets the message index
                    // after which PowerLossAuthentication packets are considered.
                    AssersionMsg loadRampEndAssertion = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.PTXTestControl);

                    if (loadRampEndAssertion != null)
                    {
                        // Collects every PowerLossAuthentication packet after the assertion, in
                        // phase order, so the loop below tries them from earliest to latest.
                        List<QIMsg> _listPLApacket = _FSK360.qIMsgs.FindAll(x => x.iMsgInd > loadRampEndAssertion.iMsgInd && x.msgType == MsgType.PowerLossAuthentication);
                        if (_listPLApacket.Count > 0)
                        {
                            QIMsg _responseatn = null;
                            bool _checkreceived = false;
                            foreach (QIMsg plax in _listPLApacket)
                            {
                                // Asks the helper for the response to this packet, keyed on the
                                // MeasuredPwrLoss element. Only a response of type BPP_AllCaps
                                // counts.
                                _responseatn = ObjComm.obj_MPPhelper.GetQImessageResponse(_FSK360.qIMsgs, plax, MsgDecodedEnum.MeasuredPwrLoss);
                                if (_responseatn != null && _responseatn.msgType == MsgType.BPP_AllCaps)
                                {
                                    _checkreceived = true;
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_mppbdyde, _responseatn, "ATN response received from PTx at " + _responseatn.dStartTime.FormatTime(Units.MILLI));
                                    // Leaving at the first match keeps _responseatn pointing at
                                    // that response. Continuing the loop would overwrite it with
                                    // later lookups, which the DSR poll search and the timing rely
                                    // on.
                                    break;
                                }

                            }
                            // If no packet got a BPP_AllCaps response, _responseatn may still hold
                            // some other result, so only this flag decides.
                            if (_checkreceived)
                            {
                                // The DSR poll is searched only after the ATN response. ECAP must
                                // come after the poll by message index.
                                QIMsg DSR_poll = _FSK360.qIMsgs.Find(x => x.iMsgInd > _responseatn.iMsgInd && x.msgType == MsgType.DSR_Poll);
                                // A missing poll is reported on the ATN subtest, not on the timing
                                // subtest.
                                if (DSR_poll != null)
                                {
                                    QIMsg _ecappacket = _FSK360.qIMsgs.Find(x => x.iMsgInd > DSR_poll.iMsgInd && x.msgType == MsgType.Extended_Power_Receiver_Capabilities);

                                    if (_ecappacket != null)
                                    {
                                        // The gap runs from the ATN response's stop to the
                                        // capabilities packet's start, divided by 1000 and
                                        // formatted in milliseconds. For example, 320000 gives 320
                                        // and passes, while 520000 gives 520 and fails the 500
                                        // limit below.
                                        double _timing = (_ecappacket.dStartTime - _responseatn.dStopTime) / 1000d;
                                        _PingATN.UpdateTestResult(_timing <= 500 ? TestResult.PASS : TestResult.FAIL);
                                        // Maps the subtest to the response's global index and both
                                        // time points, and adds the measured value to the
                                        // description.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_PingATN, _responseatn.GlobalPktIndex, _responseatn.dStopTime, _ecappacket.dStartTime, "Measured tcapupdate timing is" + _timing.FormatTime(AppFrameWork.Units.MILLI));
                                        testobj.AddTest(_PingATN);
                                    }
                                    else
                                    {
                                        // Finding the poll but no capabilities packet after it is
                                        // INCOMPLETE rather than a timing failure.
                                        _PingATN.UpdateTestResult(TestResult.INCOMPLETE);
                                        _PingATN.UpdateTestDesc(" ECAP packet was not found, Verify setup and rerun");
                                        testobj.AddTest(_PingATN);
                                    }
                                }
                                else
                                {
                                    _mppbdyde.UpdateTestResult(TestResult.INCOMPLETE);
                                    _mppbdyde.UpdateTestDesc(" DSR/poll packet was not found, Verify setup and rerun");
                                    testobj.AddTest(_mppbdyde);
                                }

                            }
                            else
                            {
                                // Reached when PowerLossAuthentication packets exist but none
                                // received a BPP_AllCaps response.
                                _mppbdyde.UpdateTestResult(TestResult.INCOMPLETE);
                                _mppbdyde.UpdateTestDesc(" Insufficient PLA Packet found, Verify setup and rerun");
                                testobj.AddTest(_mppbdyde);

                            }

                        }

                        else
                        {
                            // No PowerLossAuthentication packet after the assertion stops the
                            // chain as INCOMPLETE.
                            _Signaltesttimings.UpdateTestResult(TestResult.INCOMPLETE);
                            _Signaltesttimings.UpdateTestDesc(" Insufficient PLA Packet found, Verify setup and rerun");
                            testobj.AddTest(_Signaltesttimings);
                        }

                    }
                    else
                    {
                        // A missing test-control assertion leaves no reference index for the
                        // packet search, so the result is INCOMPLETE.
                        _Signaltesttimings.UpdateTestResult(TestResult.INCOMPLETE);
                        _Signaltesttimings.UpdateTestDesc(" Target load configuration was failed, Verify setup and rerun");
                        testobj.AddTest(_Signaltesttimings);
                    }
                }
                else
                {

                    _Argument.UpdateTestResult(TestResult.INCOMPLETE);
                    _Argument.UpdateTestDesc("360khz PT Phase missing, verify setup and rerun");
                    testobj.AddTest(_Argument);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed. Subtests already attached stay, and the
                // method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return _ret;
        }
    }
}
