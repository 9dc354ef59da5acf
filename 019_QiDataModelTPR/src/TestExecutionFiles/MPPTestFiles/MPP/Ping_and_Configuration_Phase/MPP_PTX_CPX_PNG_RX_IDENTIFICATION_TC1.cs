/*
 * Checks how the transmitter handles identification in MPP test case 1. ExecuteTestcase captures
 * messages for about 3 * 60 after the operator swaps the base for the coil, and ValidateTest
 * grades the first captured helper. ValidateSubTest locates the selection phase that holds an
 * Identification message and verifies the ID packet there. It then verifies the XID packet read
 * with 254 and checks that a negotiation phase immediately follows, where the first Uro message is
 * taken as the point the signal stopped. Each check that cannot find its packet is marked MANUAL
 * and stops the checks that depend on it.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Ping_and_Configuration_Phase
{
    public class MPP_PTX_CPX_PNG_RX_IDENTIFICATION_TC1 : TCExecutionAbstract
    {
        #region PreExecution Check

        public override void PreExecutionCheck()
        {
        }


        public override bool PreValidationCheck()
        {
            return true;
        }


        #endregion

        #region ExecuteTest_Methods
        public override bool ExecuteTestcase()
        {
            bool blRetVal = false;
            // The service is started and stopped around the run whether or not the test is
            // selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Transmitter_4_CUV_Reference_power_Reflect_Mode;

                // Starts test case 1 in the identification and negotiation phase, with both
                // optional flags set to true.
                ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.Identification_and_Negotiation_Phase, true, true);

                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Base_1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place, coilType);

                // Uses a wait limit of 3 * 60, much shorter than the connected-load test, since
                // only the early phases are captured.
                ObjComm.waitforvalidMsgs(10, 3 * 60, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.BaseLine, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return blRetVal;
        }

        #endregion

        #region validation
        /// <summary>
        /// Grades only the first helper and then applies the result object's current TestResult
        /// back to it. The returned flag stays false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blTestResult = false;

            if (qIvalidationhelpers.Count > 0)
            {

                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With nothing captured, the whole test is marked MANUAL.
                testCase.TestResultObject.UpdateTestResult(TestResult.MANUAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return blTestResult;
        }
        #endregion


        #region validate sub tests
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool blRetVal = false;


            try
            {
                // The three sub-tests are numbered 1 to 3, and each is added only once the check
                // that feeds it has run.
                QITestResult itestMajorMinorExtField = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ID packet Major, Minor versions and Ext field", 1);
                QITestResult itestXIDSelector = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XID selector and restricted fields", 2);
                QITestResult itestPRurdr = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Uro dropping below 200 mV (pk-pk)", 3);

                // Looks for a selection phase that contains an Identification message. The ID and
                // XID packets are both searched only inside that phase.
                QIPhaseControl qIPhase_ID = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Selection_Phase, ExpectedmsginPhase: MsgType.Identification);

                if (qIPhase_ID != null)
                {
                    #region verify Identification packet
                    QIMsg idPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID.qIMsgs, MsgType.Identification, MsgDecodedEnum.ID);



                    if (idPacket != null)
                    {
                        // Verification and result mapping for the ID packet are delegated to the
                        // MPP helper.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(itestMajorMinorExtField, idPacket, 2);
                    }
                    else
                    {
                        itestMajorMinorExtField.UpdateTestResult(TestResult.MANUAL);
                        itestMajorMinorExtField.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                    }
                    testobj.AddTest(itestMajorMinorExtField, true);
                    #endregion

                    #region verify  XID packet
                    // The XID lookup passes 254 to the finder, and the same 254 is then passed to
                    // Verify_MPP_ExtendedIdentificationPacket.
                    QIMsg xidPacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_ID.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.MSG_XID, 254);


                    if (xidPacket != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(itestXIDSelector, xidPacket, 254, 1);

                        testobj.AddTest(itestXIDSelector, true);



                        // The negotiation phase must have an index exactly one more than the ID
                        // phase, so only the phase right after it counts.
                        var negoPhase = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.Negotiation_phase && x.index == qIPhase_ID.index + 1);

                        #region verify Pr urdr

                        if (negoPhase != null)
                        {
                            // The first Uro message in that negotiation phase is used as the
                            // moment the Uro signal stopped.
                            var stoppingUro = negoPhase.qIMsgs.Find(x => x.msgType == MsgType.Uro);

                            itestPRurdr.UpdateTestResult(TestResult.PASS);

                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itestPRurdr, stoppingUro, "Uro dropped below 200mV (pk-pk) at " + StaticHelpers.FormatTime(stoppingUro.dStartTime) + ".");

                            // Logs coil channel data over the span of the Uro message.
                            ObjComm.obj_MPPhelper.LogCoilChnlData(stoppingUro.dStartTime, stoppingUro.dStopTime);

                        }
                        else
                        {
                            // Without a following negotiation phase, the Uro check fails, and its
                            // result is mapped to the XID packet.
                            itestPRurdr.UpdateTestResult(TestResult.FAIL);

                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itestPRurdr, xidPacket, "PTx did not remove the power signal after setting the restricted bit to 1.");
                        }

                        testobj.AddTest(itestPRurdr, true);
                        #endregion

                    }
                    else
                    {
                        // Without an XID packet, the Uro check is skipped and not reported.
                        itestXIDSelector.UpdateTestResult(TestResult.MANUAL);
                        itestXIDSelector.UpdateTestDesc("XID packet was not found. Verify setup and rerun.");
                        testobj.AddTest(itestXIDSelector, true);
                    }
                    #endregion
                }
                else
                {
                    // Without the selection phase, only the first sub-test is reported, and the
                    // XID and Uro checks are absent.
                    itestMajorMinorExtField.UpdateTestResult(TestResult.MANUAL);
                    itestMajorMinorExtField.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
                    testobj.AddTest(itestMajorMinorExtField, true);
                }




            }
            catch (System.Exception ex)
            {
                // Any exception is logged at Info level, and sub-results added before the throw
                // stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return blRetVal;

        }
        #endregion
    }
}
