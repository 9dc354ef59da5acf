/*
 * Runs a tester scenario that leads into power renegotiation and measures how long the device
 * takes to get back to power transfer. ExecuteTestcase starts the run, prompts a coil swap, waits
 * for messages and stores one QIvalidationhelper. ValidateTest grades only the first stored
 * helper. ValidateSubtest first gates on the PTx-specific phase, the firmware test-control
 * assertion and a settled signal-strength packet. It then finds the renegotiation phase, its
 * response and the next MPPPowerLevel packet, and grades the gap between them. Each failed gate
 * adds an INCOMPLETE subtest and stops the chain.
 */
using AppFrameWork;
using QiDataModelTPR.Helpers;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_11_25_MPP_PTX_CPX_POW_RENEGOTIATION : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Receives one capture per selected run from ExecuteTestcase. Validation looks only at
        /// element 0.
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
        /// Fetches the tester communication object from the static factory and starts with no
        /// captures, so early validation reports INCOMPLETE.
        /// </summary>
        public TD_1_11_25_MPP_PTX_CPX_POW_RENEGOTIATION()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool _ret = false;
            // The service runs around the selection check, so unselected tests still start and
            // stop it but store nothing.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _TestCoil = CoilType.P1900_NFC_Ax11;

          
                // Unlike the illegal-packet scenarios, no packet injection is configured before
                // the run.
                ObjComm.startTestCase_MPP(14, _TestCoil, MPP_TestCase_Phase.FOD_LimitPt, true);
                ObjComm.Pol_UserInteractions(TestAction.Remove_TestCoil, CoilType.MP_A1);
                ObjComm.Pol_UserInteractions(TestAction.Insert_TestCoil, _TestCoil);
                // Waits against the current firmware update count, then snapshots the updated
                // messages with the Main subtest tag and the coil used.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Main, _TestCoil));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return _ret;
        }

        public bool ValidateTest()
        {
            bool _ret = false;
            // An empty list means no capture exists, so the overall result becomes INCOMPLETE with
            // a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's result after ValidateSubtest has attached its subtests.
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

            // Each record is attached only on the branch that reaches it. _Argument is used only
            // when the opening phase is missing, and _Renegotioationtest only for a missing phase
            // or response.
            QITestResult _Argument = new QITestResult("TD_1_11_25 : VerifyPT phase", 1);
            QITestResult _Signaltesttimings = new QITestResult("TD_1_11_25 : Verify Target load", 2);
            QITestResult _Renegotioationtest = new QITestResult("TD_1_11_25 : Verify Renegotiation Phase", 3);
            QITestResult _trenegotiatetimingest = new QITestResult("TD_1_11_25 : Verify trenegotiate Phase", 3);

            try
            {
                // Looks from index 0 for the PTx-specific phase carrying ExtPackMod_2. All later
                // checks search its messages or depend on it being present.
                QIPhaseControl _FSK360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PTx_Specific_Phases, 0, 0, MsgType.ExtPackMod_2);

                if (_FSK360 != null)
                {
                    // Only the first firmware assertion of type PTXTestControl is used. Its
                    // message index is the lower bound for the signal-strength search.
                    AssersionMsg loadRampEndAssertion = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.PTXTestControl);

                    if (loadRampEndAssertion != null)
                    {
                        // Takes the first Signal_Strength packet after the assertion whose decoded
                        // value lies between -3 and 3 inclusive. A value of 3 or -3 qualifies,
                        // while 4 does not. The packet only gates the rest of the chain; its value
                        // is not recorded.
                        QIMsg _confirmedSigstrengthpacket = _FSK360.qIMsgs.Find(x => x.iMsgInd > loadRampEndAssertion.iMsgInd && x.msgType == MsgType.Signal_Strength
                        && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SignalStrength).DecodedVal <= 3 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SignalStrength).DecodedVal >= -3);
                        if (_confirmedSigstrengthpacket != null)
                        {
                            // The renegotiation phase is searched from index 0, not from the
                            // signal-strength packet's position.
                            QIPhaseControl _Renegotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Renegotiation_phase, 0, 0, MsgType.ReNegotiatingPowerContracts);
                            if (_Renegotiation != null)
                            {
                                // The ReNegotiatingPowerContracts packet is the start point of the
                                // timing. Its reply of type Specific1 must exist before the timing
                                // is measured.
                                QIMsg _Renegotiationpacket = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(_Renegotiation, MsgType.ReNegotiatingPowerContracts);
                                QIMsg _Renegotiationpacketresponse = ObjComm.obj_MPPhelper.GetQImessageResponse(_Renegotiation.qIMsgs, MsgType.Specific1);
                                // We obtained the response packet in the renegotiation packet for PTX

                                if (_Renegotiationpacketresponse != null)
                                {
                                    // Now UUt has to reach power transfer phase
                                    QIPhaseControl _PTtrenegotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.MPPPowerLevel);
                                    // The power-transfer lookup also starts at index 0, so it
                                    // relies on the helper returning the phase that holds the
                                    // MPPPowerLevel packet after renegotiation.
                                    if (_PTtrenegotiation != null)
                                    {
                                        QIMsg _PTtrenegotiationpacketcpacket = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(_PTtrenegotiation, MsgType.MPPPowerLevel);
                                        // The stop-time difference is divided by 1000. For
                                        // example, a difference of 800000 gives 800 and passes,
                                        // while 950000 gives 950 and fails the 728 to 928 window
                                        // below.
                                        double _timings = (_PTtrenegotiationpacketcpacket.dStopTime - _Renegotiationpacket.dStopTime) / 1000d;

                                        _trenegotiatetimingest.UpdateTestResult((_timings >= 728) && (_timings <= 928) ? TestResult.PASS : TestResult.FAIL);
                                        // Maps the subtest to the renegotiation packet's global
                                        // index and to both stop times, so the report can point at
                                        // the measured span.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_trenegotiatetimingest, _Renegotiationpacket.GlobalPktIndex, _Renegotiationpacket.dStopTime, _PTtrenegotiationpacketcpacket.dStopTime);
                                        testobj.AddTest(_trenegotiatetimingest);


                                    }
                                    else
                                    {
                                        // A missing power-transfer phase is INCOMPLETE rather than
                                        // a timing failure.
                                        _trenegotiatetimingest.UpdateTestResult(TestResult.INCOMPLETE);
                                        _trenegotiatetimingest.UpdateTestDesc("BSUT failed to remove signal.");
                                        testobj.AddTest(_trenegotiatetimingest);

                                    }


                                }
                                else
                                {

                                    _Renegotioationtest.UpdateTestResult(TestResult.INCOMPLETE);
                                    _Renegotioationtest.UpdateTestDesc("Response for renegotiate packet is missing.");
                                    testobj.AddTest(_Renegotioationtest);
                                }

                            }


                            else
                            {
                                // Reached when no renegotiation phase with a
                                // ReNegotiatingPowerContracts message is found.
                                _Renegotioationtest.UpdateTestResult(TestResult.INCOMPLETE);
                                _Renegotioationtest.UpdateTestDesc("Renegotiation Phase was not found, Verify setup and rerun");
                                testobj.AddTest(_Renegotioationtest);
                            }
                        }
                        else
                        {
                            // No settled signal-strength packet after the assertion stops the
                            // check as INCOMPLETE.
                            _Signaltesttimings.UpdateTestResult(TestResult.INCOMPLETE);
                            _Signaltesttimings.UpdateTestDesc(" Power not stabilized up to +=3 value, Verify setup and rerun");
                            testobj.AddTest(_Signaltesttimings);
                        }


                    }
                    else
                    {
                        // Without the test-control assertion there is no reference index for the
                        // later searches, so the result is INCOMPLETE.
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
                // Logs and swallows any exception. Subtests attached before it stay, and the
                // method still returns.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return _ret;
        }
    }
}
