/*
 * Runs an MPP negotiation case that captures one message log after swapping the calibration coil
 * for the uncalibrated coil, then measures tResponse for four configuration GET requests.
 * ExecuteTestcase fills qIvalidationhelpers, and ValidateTest passes its first entry to
 * ValidateSubTest, which records child results on the case's result object. Validation anchors on
 * the first power transfer phase holding an end power transfer, finds the following negotiation
 * phase, and checks XID, ECAP, PLAP and estimated K in a chain. XID must be found before ECAP is
 * examined, and ECAP before the other two; every missing step is marked NOT_RUN.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    public class MPP_PTX_CPX_NEG_FSK_TRESPONSE_TC2 : TCExecutionAbstract
    {
        /// <summary>
        /// Does nothing; this case has no pre-execution work.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always returns true, so pre-validation never stops this case.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool ret = false;

            // Paired with Stop_Service, which runs even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil value is passed to the start call, the PlaceCoil action and the
                // helper.
                var testCoil = CoilType.UNCALI;

                ObjComm.startTestCase_MPP(7, testCoil, MPP_TestCase_Phase.Negoriation, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.CALIBRATION, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, testCoil, true);

                // Waits on the incoming messages, starting from the current iFWmsupdateCount and
                // an empty StatusMessage.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPPTest1, testCoil));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        public override bool ValidateTest()
        {
            bool retvalue = false;

            // An empty list, for example from an unselected case, yields NOT_RUN with the capture
            // description.
            if (qIvalidationhelpers.Count > 0)
            {
                // Child results are added first, and then the object's own TestResult is applied
                // back through UpdateTestResult.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
            }
            return retvalue;
        }

        /// <summary>
        /// Adds results to testobj only as far as the chain of lookups succeeds; exceptions are
        /// logged, and the method returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retvalue = false;

            try
            {
                QITestResult resultTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx enter negotiation phase", 1);
                QITestResult resultTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tResponse timing for Get request XID ", 2);
                QITestResult resultTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tResponse timing for Get request ECAP ", 3);
                QITestResult resultTest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tResponse timing for Get request PLAP ", 4);
                QITestResult resultTest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tResponse timing for Get request PTx Estimated K ", 4);

                // Passes 0, 0 and the end power transfer type; the phase found becomes the anchor
                // for the negotiation search.
                QIPhaseControl phase_CALIBRATION = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.qIEndPowerTransfer_03);
                if (phase_CALIBRATION != null)
                {
                    // The negotiation phase must hold a configuration packet FF24; its absence is
                    // reported as no negotiation at 360kHz.
                    QIPhaseControl qIPhase_GET_XID = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, phase_CALIBRATION.index, 0, MsgType.qIConfigurationPacket_FF24);
                    if (qIPhase_GET_XID != null)
                    {
                        // With no selector, the last configuration GET is the one treated as the
                        // XID request.
                        QIMsg qIMsg_GetExtXIDMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_GET_XID.qIMsgs, MsgType.qIConfiguration_FF23, MsgDecodedEnum.qIConfiguration);
                        if (qIMsg_GetExtXIDMsg != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_tResponse(qIPhase_GET_XID.qIMsgs, resultTest2, qIMsg_GetExtXIDMsg, MsgDecodedEnum.qIConfiguration, false, testCase.m_MeasurementObj);
                            // On this path resultTest2 holds the measured timing; the else branch
                            // adds it as NOT_RUN instead.
                            testobj.AddTest(resultTest2);

                            // Selector 4 picks the GET treated as ECAP; PLAP uses 3 below.
                            QIMsg qIMsg_GetExtCAPMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_GET_XID.qIMsgs, MsgType.qIConfiguration_FF23, MsgDecodedEnum.qIConfiguration,4);
                            if (qIMsg_GetExtCAPMsg != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_tResponse(qIPhase_GET_XID.qIMsgs, resultTest3, qIMsg_GetExtCAPMsg, MsgDecodedEnum.qIConfiguration, false, testCase.m_MeasurementObj);
                                testobj.AddTest(resultTest3);

                                QIMsg qIMsg_GetPLAPMsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qIPhase_GET_XID.qIMsgs, MsgType.qIConfiguration_FF23, MsgDecodedEnum.qIConfiguration, 3);
                                if (qIMsg_GetPLAPMsg != null)
                                    ObjComm.obj_MPPhelper.Verify_tResponse(qIPhase_GET_XID.qIMsgs, resultTest4, qIMsg_GetPLAPMsg, MsgDecodedEnum.qIConfiguration, false, testCase.m_MeasurementObj);
                                else
                                {
                                    resultTest4.UpdateTestResult(TestResult.NOT_RUN);
                                    resultTest4.UpdateTestDesc("GET request PTx power loss accounting parameter packet was not found. Verify setup and rerun.");
                                }
                                // PLAP and estimated K do not depend on each other; both are
                                // checked once ECAP is found.
                                testobj.AddTest(resultTest4);

                                // Uses GetExpectedQIMessage with selector 7 rather than the Last
                                // variant used for the other GETs.
                                QIMsg qIMsg_GetPLAPMsg1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_GET_XID.qIMsgs, MsgType.qIConfiguration_FF23, MsgDecodedEnum.qIConfiguration, 7);
                                if (qIMsg_GetPLAPMsg1 != null)
                                    ObjComm.obj_MPPhelper.Verify_tResponse(qIPhase_GET_XID.qIMsgs, resultTest5, qIMsg_GetPLAPMsg1, MsgDecodedEnum.qIConfiguration, false, testCase.m_MeasurementObj);
                                else
                                {
                                    resultTest5.UpdateTestResult(TestResult.NOT_RUN);
                                    resultTest5.UpdateTestDesc("GET[PTx Estimated K] packet was not found, Verify setup and rerun");
                                }
                                testobj.AddTest(resultTest5);
                            }
                            else
                            {
                                resultTest3.UpdateTestResult(TestResult.NOT_RUN);
                                resultTest3.UpdateTestDesc("GET request PTx extended capabilities packet was not found. Verify setup and rerun.");
                                testobj.AddTest(resultTest3);
                            }
                        }
                        else
                        {
                            resultTest2.UpdateTestResult(TestResult.NOT_RUN);
                            resultTest2.UpdateTestDesc("GET request PTx extended identification packet was not found. Verify setup and rerun.");
                            testobj.AddTest(resultTest2);
                        }
                    }
                    else
                    {
                        // resultTest1 reports two different failures, told apart only by their
                        // descriptions.
                        resultTest1.UpdateTestResult(TestResult.NOT_RUN);
                        resultTest1.UpdateTestDesc("PTx did not enter negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
                        testobj.AddTest(resultTest1);
                    }
                }
                else
                {
                    resultTest1.UpdateTestDesc("Power transfer phase was not found at 128kHz operating frequency. Verify setup and rerun.");
                    resultTest1.UpdateTestResult(TestResult.NOT_RUN);
                    testobj.AddTest(resultTest1);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed, so results already added
                // stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return retvalue;
        }
    }
}
