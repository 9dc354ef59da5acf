using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_DPLoss_25W
{
    /// <summary>
    /// Summary description for MPP_PTX_FOD_25W_RESPONSE_VALID_DEVICE_TC2
    /// </summary>
    public class MPP_PTX_FOD_25W_RESPONSE_VALID_DEVICE_TC2 : TCExecutionAbstract
    {
        /// <summary>
        /// Certain Actions need to be executed before the execution all the test cases/calling the execute test case function.
        /// Certain pre-requsites can be done through this function.
        /// Ex : Explore test is renamed to In Power Transfer Phase. Therefore the PC API Register Map is written at this phase.
        /// Ensure this function is called once.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// All the validations can be done in this function.

        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        // This test case verifies that the PTx does removes power signal before FOD as specified in Section 3.3.15.2.2.3. This test is applicable for MPP power levels: 1W, 2W, 5W, 15W, and 25W.
        //STEP1: Configure the PTU to enter the MPP PTx Continuous power phase and internal Load = 0% of PTU power capability.
        // STEP2: Configure the DpLoss2 limit to correspond to PTU max power capability 25 W.
        // STEP3: Configure BPP PRU as per FOD PRU prototype1( see 8.2.3.34 )
        // STEP5: Configure the test PRU to send FOD packet with < LineCurrentLossiFOD,AD > with power values near the threshold value
        public override bool ExecuteTestcase()
        {
            bool success = false;
            ObjComm.Start_Service(testCase.TestId, null);

            // Start the Test                        
            if (testCase.TestResultObject.m_IsSelected)
            {
                // One coil value feeds the test start, the ConnectCoil prompt and the validation
                // helper, so all three must stay on the same coil.
                CoilType coilType = CoilType.Coil2;

                #region Start Test Case

                // Start Actual Test
                ObjComm.startTestCase_MPP_25W((int)QIPhase_WPC_MPP_25W.PTX_CPX_In_Power_Transfer_25W, coilType, MPP_TestCase_Phase_25W.TC_PTX_CPX_PT_360, startPingObj: true, isPollStatusEnabled: true);
                #endregion Start Test Case



                #region config Load Percentage
                int loadPercent = 0;
                // Derives the TPR load from the sub-test number of this test case; an unknown
                // sub-test number leaves the load at 0%.
                GetLoadPercnt(out loadPercent);
                // The load is set before the power-loss configuration and the coil connection, so
                // the receiver is already at its target load when the PTx starts transferring
                // power.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower( loadPercent);
                #endregion

                #region Give Power Loss configuration internal TPR
                // The operator prompts below block until answered, and their order sets the order
                // of the physical setup steps.
                ObjComm.Pol_UserInteractions(TestAction.SetPowerLossConfiguration);
                #endregion

                #region PTU PRU Config
                ObjComm.Pol_UserInteractions(TestAction.ConnectCoil, coilType);
                #endregion



                //Wait for Packets
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));


                // Only the first helper is ever validated, so each run is expected to add exactly
                // one capture.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coilType));


            }

            // Stop the service
            ObjComm.Stop_Service(testCase.TestId);
            return success;
        }

        /// <summary>
        /// Maps sub-test numbers to load percent in two identical groups: 1–5 and 6–10 both step
        /// through 0, 25, 50, 75, 100. For example, sub-test 3 and sub-test 8 both give 50%. Any
        /// other number gives 0%.
        /// </summary>
        private void GetLoadPercnt(out int loadPercent)
        {
            loadPercent = 0;
            int objectiveNo = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
            switch (objectiveNo)
            {
                case 1:
                    loadPercent = 0;
                    break;
                case 2:
                    loadPercent = 25;
                    break;
                case 3:
                    loadPercent = 50;
                    break;
                case 4:
                    loadPercent = 75;
                    break;
                case 5:
                    loadPercent = 100;
                    break;
                case 6:
                    loadPercent = 0;
                    break;
                case 7:
                    loadPercent = 25;
                    break;
                case 8:
                    loadPercent = 50;
                    break;
                case 9:
                    loadPercent = 75;
                    break;
                case 10:
                    loadPercent = 100;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Validate the Test
        /// </summary>
        /// <returns></returns>


        // This test case verifies that the PTx does removes power signal before FOD as specified in Section 3.3.15.2.2.3. This test is applicable for MPP power levels: 1W, 2W, 5W, 15W, and 25W.
        //STEP1: Configure the PTU to enter the MPP PTx Continuous power phase and internal Load = 0% of PTU power capability.
        // STEP2: Configure the DpLoss2 limit to correspond to PTU max power capability 25 W.
        // STEP3: Configure BPP PRU as per FOD PRU prototype1( see 8.2.3.34 )
        // STEP5: Configure the test PRU to send FOD packet with < LineCurrentLossiFOD,AD > with power values near the threshold value
        public override bool ValidateTest()
        {
            bool success = false;


            // An empty helper list means ExecuteTestcase captured nothing, for example when the
            // test was not selected. That is reported as an operator abort, not a fail.
            if (qIvalidationhelpers.Count > 0)
            {
                // Validate All the Test Cases at one go.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Just Print Test Cases Results as is.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.OPERATOR_ABORT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return success;
        }

        // This test case verifies that the PTx does removes power signal before FOD as specified in Section 3.3.15.2.2.3. This test is applicable for MPP power levels: 1W, 2W, 5W, 15W, and 25W.
        //STEP1: Configure the PTU to enter the MPP PTx Continuous power phase and internal Load = 0% of PTU power capability.
        // STEP2: Configure the DpLoss2 limit to correspond to PTU max power capability 25 W.
        // STEP3: Configure BPP PRU as per FOD PRU prototype1( see 8.2.3.34 )
        // STEP5: Configure the test PRU to send FOD packet with < LineCurrentLossiFOD,AD > with power values near the threshold value
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool success = false; ;
            List<QITestResult> finalsubtestres = new List<QITestResult>();

            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx removes Power signal", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx responds with NAK to PLA_2 Packets and Throttle the Power ", 2);

            TestResult itest1_resultenum = TestResult.NotCompleted;
            TestResult itest2_resultenum = TestResult.NotCompleted;

            // This value only appears in the abort text of ValidateTR1, where it is printed as
            // milliwatts. It does not drive any check.
            double expectedOffsetValue = -669;

            AssersionMsg MPP_FOD = null;

            List<QIMsg> AllDataPacketsForConsideration = new List<QIMsg>();

            try
            {
                #region TR_1
                // ValidateTR1 fills in the results for both sub-tests. The TR_2 result is set even
                // when TR_1 aborts early.
                ValidateTR1(itest1, ref itest1_resultenum, ref MPP_FOD, QiPktData, ref itest2_resultenum, itest2, expectedOffsetValue, ref AllDataPacketsForConsideration);
                #endregion

                #region Update Final Test Result
                // Only a PASS counts here. An OPERATOR_ABORT or NotCompleted from either check
                // ends up reported as FAIL when neither check passes.
                finalsubtestres = UpdateFinaltestResult(itest1, itest2, itest1_resultenum, itest2_resultenum);
                #endregion
            }
            catch (Exception ex)
            {
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString());
                }
            }
            finally
            {
                // Runs even after an exception. If the exception happens before
                // UpdateFinaltestResult, an empty list is added.
                testobj.AddTest(finalsubtestres, true);
            }
            return success;
        }

        private void ValidateTR1(QITestResult itest1, ref TestResult en_result1, ref AssersionMsg MPP_FOD, QIvalidationhelper QiPktData, ref TestResult itest2_resultenum, QITestResult itest2, double expectedOffsetValue, ref List<QIMsg> DataPacketsforConsideration)
        {
            #region Phase Control analysis

            //Get the phase control information of this current testcase.
            QIPhaseControl PTphase360 = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QiPktData, false);
            #endregion
            // The checks run in order: power transfer phase, then control stabilised, then the
            // PRTC assertion. Each later search looks only at assertions after the first packet of
            // the phase, so the phase must exist first.
            if (PTphase360 == null)
            {
                itest1.UpdateTestDesc("BSUT failed to enter power transfer phase. Verify setup and rerun");
                itest1.UpdateTestResult(TestResult.OPERATOR_ABORT);
            }
            else if (VerifyControlStabilization(QiPktData, PTphase360) == null)
            {
                itest1.UpdateTestDesc("Control not stabilized, verify setup and rerun");
                itest1.UpdateTestResult(TestResult.OPERATOR_ABORT);
            }
            else if (VerifyPRECToffset(QiPktData, PTphase360, ref MPP_FOD) == null)
            {
                //Check if this is Configure PRTC = packet.
                itest1.UpdateTestResult(TestResult.OPERATOR_ABORT);
                // The PRTC assertion is the point the FOD offset is timed from; without it there
                // is nothing to judge removal against.
                itest1.UpdateTestDesc(string.Format("Unable to set TPR to send PLA Received power PPR to {0}mW.", expectedOffsetValue));
            }
            else
            {
                ValidatePowerSignalRemoval(PTphase360, ref en_result1, itest1, MPP_FOD, QiPktData, DataPacketsforConsideration);
            }

            // TR_2 is always evaluated. If the phase lookup failed, MPP_FOD is still null, so TR_2
            // takes its abort branch.
            TR_2VerifyPLA_2Response_Throttling(QiPktData, PTphase360, ref itest2_resultenum, MPP_FOD, itest2, itest1);
        }

        private void ValidatePowerSignalRemoval(QIPhaseControl PTphase360, ref TestResult en_testresult1, QITestResult itest1, AssersionMsg MPP_FOD, QIvalidationhelper QiPktData, List<QIMsg> DataPacketsforConsideration)
        {
            AssersionMsg FODassertion = MPP_FOD;
            // Packets strictly after the offset assertion are appended to the caller's list, not
            // replacing it.
            DataPacketsforConsideration.AddRange(QiPktData.qIMsgs.FindAll(x => x.dStartTime > FODassertion.dStartTime));

            // Get PTx remove Power signal
            QIPhaseControl expectedPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.NPP, PTphase360.index);
            if (expectedPhase != null)
            {
                QIMsg Pkt = expectedPhase.qIMsgs.FirstOrDefault();
                // Removal only counts when it starts strictly after the offset was applied.
                // Removal before the offset is treated as a setup problem (abort), not a pass.
                if (Pkt.dStartTime > FODassertion.dStartTime)
                {
                    en_testresult1 = TestResult.PASS;
                    itest1.UpdateTestDesc("PTx removed power signal");
                }
                else
                {
                    en_testresult1 = TestResult.OPERATOR_ABORT;
                    itest1.UpdateTestDesc("PTx removed power signal before applying offset");
                }
            }
            else
            {
                // No NPP phase after power transfer means power was never removed, which is a real
                // FAIL.
                en_testresult1 = TestResult.FAIL;
                itest1.UpdateTestDesc("PTx does not removed power signal");
            }
        }

        private AssersionMsg VerifyControlStabilization(QIvalidationhelper QiPktData, QIPhaseControl PTphase360)
        {
            // Takes the first stabilisation assertion that is strictly later than the start of the
            // phase. Assertions from before the phase are ignored.
            AssersionMsg controlStab = QiPktData.FWassersionMsgs.Find(x => x.dStartTime > PTphase360.qIMsgs.First().dStartTime && x.msgType == MsgType.TEST_CTRL_STABILIZED);

            return controlStab;
        }

        private AssersionMsg VerifyPRECToffset(QIvalidationhelper QiPktData, QIPhaseControl PTphase360, ref AssersionMsg MPP_FOD)
        {
            // Stores the assertion into the ref parameter and also returns it, so the caller can
            // both test for null and keep the timing anchor.
            MPP_FOD = QiPktData.FWassersionMsgs.Find(x => x.dStartTime > PTphase360.qIMsgs.First().dStartTime && x.msgType == MsgType.TEST_SET_PRTC);
            return MPP_FOD;
        }


        public void TR_2VerifyPLA_2Response_Throttling(QIvalidationhelper QiPktData, QIPhaseControl qIPhase_PT_360, ref TestResult itest2_resultenum, AssersionMsg MPP_FOD, QITestResult itest2, QITestResult itest1)
        {
            try
            {
                if (MPP_FOD != null)
                {
                    // The search starts at the message index of the offset assertion. An end index
                    // of 0 is passed through to the helper unchanged.
                    NAkResponseObservedInPLAP_2(itest2, qIPhase_PT_360.qIMsgs, MsgType.BPP_IID, MPP_FOD, MsgType.NAK_2, ref itest2_resultenum, MPP_FOD.iMsgInd, 0, true, QiPktData.FWassersionMsgs);
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.OPERATOR_ABORT);
                    itest2.UpdateTestDesc("PRECT/PPR offset configuration does not happened, Verify setup and rerun");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TR_2VerifyPLA_2Response_Throttling" + e.ToString());
            }
        }

        public void NAkResponseObservedInPLAP_2(QITestResult itest2, List<QIMsg> qIMsgs, MsgType expectedMsgtype, AssersionMsg MPP_FOD, MsgType responseMsgType, ref TestResult itest2_resultenum, int startIndex = 0, int endIndex = 0, bool isAfterOFFset = false, List<AssersionMsg> assersion = null)
        {
            try
            {
                List<MPP_Helper.ThrottleData> tdata = null;
                // When an assertion is given, its message index overrides startIndex.
                int startDataIndex = (MPP_FOD?.iMsgInd ?? startIndex);

                List<QIMsg> RecievedmsgsPTX = ObjComm.obj_MPPhelper.TakeAllExpectedPacketsForExpectedResponse(qIMsgs, expectedMsgtype, responseMsgType, startDataIndex, endIndex, false);
                int NakObservedcnt = ObjComm.obj_MPPhelper.PLA_2_Throttling(RecievedmsgsPTX, out tdata);
                // If no PLA_2 packets with a NAK_2 response are found, that is a FAIL, not an
                // abort, because the offset was already confirmed as applied.
                if (RecievedmsgsPTX.Count > 0)
                {
                    // One throttled PLA_2 packet is enough to pass. The reported counts show how
                    // many were seen and how many were throttled.
                    if (NakObservedcnt == 0)
                    {
                        itest2_resultenum = TestResult.FAIL;
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, RecievedmsgsPTX.First().GlobalPktIndex, RecievedmsgsPTX.First().dStartTime, RecievedmsgsPTX.Last().dStopTime, "PTx does not Throttle for any PLA_2 packet");
                    }
                    else
                    {
                        itest2_resultenum = TestResult.PASS;
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, RecievedmsgsPTX.First().GlobalPktIndex, RecievedmsgsPTX.First().dStartTime, RecievedmsgsPTX.Last().dStopTime, string.Format("PTx does Throttle for one or more PLA_2 packet, Total PLA_2 packets with {0} response: {1}, PLA_2 packets count where PTx throttled: {2}", responseMsgType, RecievedmsgsPTX.Count, NakObservedcnt));
                    }

                }
                else
                {
                    itest2_resultenum = TestResult.FAIL;
                    itest2.UpdateTestDesc("PLA_2 packet not observed with NAK response");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + e.Message);
            }
        }

        private List<QITestResult> UpdateFinaltestResult(QITestResult itest1, QITestResult itest2, TestResult itest1_resultenum, TestResult itest2_resultenum)
        {
            List<QITestResult> mainexceptions = new List<QITestResult>();
            // A pass in TR_1 alone reports only itest1, and a pass in TR_2 alone reports only
            // itest2. Only when neither passes are both reported, as FAIL.
            if (itest1_resultenum == TestResult.PASS)
            {
                itest1.UpdateTestResult(TestResult.PASS);
                mainexceptions.Add(itest1);
            }
            else if (itest2_resultenum == TestResult.PASS)
            {
                itest2.UpdateTestResult(TestResult.PASS);
                mainexceptions.Add(itest2);
            }
            else if (itest1_resultenum != TestResult.PASS && itest2_resultenum != TestResult.PASS)
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                mainexceptions.Add(itest1);
                itest2.UpdateTestResult(TestResult.FAIL);
                mainexceptions.Add(itest2);
            }
            return mainexceptions;
        }

    }
}
