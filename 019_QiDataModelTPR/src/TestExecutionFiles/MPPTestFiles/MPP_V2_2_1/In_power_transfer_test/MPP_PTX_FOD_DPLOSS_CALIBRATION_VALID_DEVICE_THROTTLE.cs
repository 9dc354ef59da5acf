/*
 * Runs one MPP in-power-transfer test and then grades what it captured. ExecuteTestcase picks a
 * load percentage and an offset from the sub-test number and sends both to the tester. It then
 * asks the operator to mate the coils, waits for messages and stores them in qIvalidationhelpers,
 * so it must run before ValidateTest. ValidateSubTest works through three checks in order: a power
 * transfer phase with MPP_FOD, a completed DP loss calibration, and constant power. Only when all
 * three hold does it check NAK-answered data packets for throttling, a renegotiated power of 15,
 * and the DPCAL payload of the last MPP_FOD. If an earlier check fails, results 2 and 3 are marked
 * FAIL with the reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using QiDataResultsModel;
using System.Windows.Forms;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_THROTTLE : TCExecutionAbstract
    {


        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
        #region TestCaseFlow
        public override bool ExecuteTestcase()
        {
            bool blnsavetocloud = false;
            //Initialize DLL with required registry Id
            ObjComm.Start_Service(testCase.TestId, null, false, 0xdf);

            //Execute TC if it is selected.
            if (testCase.TestResultObject.m_IsSelected)
            {


                // The same coil type is used to start the test case, for the port mating prompt
                // and in the validation helper that stores the captured messages.
                CoilType Pcoiltype = CoilType.Hague_29mm_805_Slc_Loosely_Coupled_Coil;

                // The test case is started before the load and offset are sent. The other test
                // classes pass a different first argument here (11 and 5).
                ObjComm.startTestCase_MPP_25W(2, Pcoiltype, MPP_TestCase_Phase_25W.In_Power_Transfer_Phase, true, true, null, 0, 0, false, true, -1, false);

                //apply offset and load
                int offset;
                int loadPercent;
                // For sub-test IDs outside 1 to 12, both values stay 0, so the tester is
                // configured with zero load and zero offset.
                GetOffsetandLoadPercnt(out offset, out loadPercent);
                // The load percentage goes to the potential-power load setting, and the offset
                // value of -770, 770 or 0 goes to PutConfigure_25W_PrectOffset.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(loadPercent);
                ObjComm.objTester.ObjTesterAPI.PutConfigure_25W_PrectOffset(offset);

                //show messages to set the PTx coil and mate with TPR coil for execution
                ObjComm.Pol_UserInteractions(TestAction.MATE_PTX_P9530_TPR_SENSOR_COIL, CoilType.Hague_29mm_805_Slc_Loosely_Coupled_Coil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.MATE_P9530_PORT_PRIMARY, Pcoiltype, true, true, false);

                // Blocks on waitforvalidMsgs with the current firmware update count and an empty
                // status message, before any messages are collected.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // Only the first helper in qIvalidationhelpers is read by ValidateTest, so a
                // second capture added here would not be graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP, Pcoiltype));

            }

            //Stop DLL
            ObjComm.Stop_Service(testCase.TestId, null, false);
            // Nothing in this method changes blnsavetocloud, so ExecuteTestcase returns false.
            return blnsavetocloud;
        }


        /// <summary>
        /// Maps the sub-test ID to an offset and load pair. Sub-tests 1 to 3 use -770 with loads of
        /// 100, 80 and 60, and sub-tests 4 to 6 use 770 with the same loads. For example, sub-test
        /// 5 gives an offset of 770 and a load of 80. The out parameter named percentOfPP is the
        /// value the caller stores as offset.
        /// </summary>
        private void GetOffsetandLoadPercnt(out int percentOfPP, out int loadPercent)
        {
            percentOfPP = 0;
            loadPercent = 0;
            // The switch uses the sub-test number taken from the test case enum, not the full enum
            // value.
            int TCEnum = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
            switch (TCEnum)
            {
                case 1:
                    //-770,100
                    percentOfPP = -770;
                    loadPercent = 100;
                    break;
                case 2:
                    //-770,80
                    percentOfPP = -770;
                    loadPercent = 80;
                    break;
                case 3:
                    //-770,60
                    percentOfPP = -770;
                    loadPercent = 60;
                    break;
                case 4:
                    //770,100
                    percentOfPP = 770;
                    loadPercent = 100;
                    break;
                case 5:
                    //770,80
                    percentOfPP = 770;
                    loadPercent = 80;
                    break;
                case 6:
                    //770,60
                    percentOfPP = 770;
                    loadPercent = 60;
                    break;
                // Cases 7 to 12 repeat the pairs of cases 1 to 6 in the same order, so sub-test 11
                // gives the same 770 and 80 as sub-test 5.
                case 7:
                    //-770,100
                    percentOfPP = -770;
                    loadPercent = 100;
                    break;
                case 8:
                    //-770,80
                    percentOfPP = -770;
                    loadPercent = 80;
                    break;
                case 9:
                    //-770,60
                    percentOfPP = -770;
                    loadPercent = 60;
                    break;
                case 10:
                    //770,100
                    percentOfPP = 770;
                    loadPercent = 100;
                    break;
                case 11:
                    //770,80
                    percentOfPP = 770;
                    loadPercent = 80;
                    break;
                case 12:
                    //770,60
                    percentOfPP = 770;
                    loadPercent = 60;
                    break;
                // Any other sub-test ID keeps the 0 and 0 set at the top of the method.
                default:
                    break;
            }
        }
        #endregion

        #region TestCaseValidation
        /// <summary>
        /// The returned flag is always false. The outcome lives in testCase.TestResultObject, which
        /// ValidateSubTest fills through AddTest.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blnValResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The object's own current result is written back to it after the sub-results are
                // added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // If ExecuteTestcase captured nothing, for example because the test case was not
                // selected, the whole test case fails with a rerun message.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return blnValResult;
        }

        /// <summary>
        /// Returns false on every path. Its results reach testobj only through the finally block,
        /// which adds all three entries even when an exception was caught and logged.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Entry 1 covers NAK responses and throttling, entry 2 the renegotiated power, and
            // entry 3 the DPCAL_PARAM payload. Each gate below either runs the check for an entry
            // or fails entries 2 and 3 with a reason.
            QITestResult itestTR1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID+" : Verify PTx responds with NAK to PLA_2 data packets and throttle power "  , 1);
            QITestResult itestTR2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RENEG_POWER = 15W" , 2);
            QITestResult itestTR3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify dPCAL_PARAM payload  " , 3);
          
            try
            {
            
                // Returns the phase that contains MPP_FOD, or null. A null result ends validation
                // with the third failure message.
                QIPhaseControl ptPhaseObserved = ObjComm.obj_MPPhelper.verify360PTPhase(itestTR1, QiPktData, false, MsgType.MPP_FOD);
              
                //verify DPloss Calibration phase observed after MPP_FOD packet
                if (ptPhaseObserved != null)
                {
                    // The search for the calibration completion assertion is limited to the
                    // message index range from the phase's first message to its last.
                    AssersionMsg caldPhaseCompleteAssMsg = ObjComm.obj_MPPhelper.DPLossCalibrationCompleted(itestTR1, ptPhaseObserved.qIMsgs.FirstOrDefault().iMsgInd, ptPhaseObserved.qIMsgs.LastOrDefault().iMsgInd, QiPktData.FWassersionMsgs);

                    if (caldPhaseCompleteAssMsg != null)
                    {
                      
                        (bool powerIsconstant, bool loadStepInPower, QIMsg lastMessageWithConstantPower) = ObjComm.obj_MPPhelper.PowerStabilisesOrNotInPhase(itestTR1, ptPhaseObserved.qIMsgs, QiPktData.FWassersionMsgs);

                        // The index of the last message with constant power is where the NAK check
                        // and the renegotiation search start. The NAK check may move its own start
                        // to the first MPP_FOD assertion instead.
                        if (powerIsconstant == true)
                        {
                            //Verify PLA_2 with NAk response thrtoeling yes/no
                            NAkResponseObservedInPLAP_2(itestTR1, ptPhaseObserved.qIMsgs, MsgType.DATA, MsgType.NAK, lastMessageWithConstantPower.iMsgInd, 0, true, QiPktData.FWassersionMsgs);

                            //Verify Renegotiation initiated with power stabilisation only
                            QIMsg ReneWguidedLastMsg = ObjComm.obj_MPPhelper.VerifyPTxinitiatedRenegotiationPower(itestTR2, ptPhaseObserved.qIMsgs, lastMessageWithConstantPower.iMsgInd, 15, ComparisonType.EQ, true, "power stabilize");

                            //Verify offsetApplied in the dpClac"
                            verifyDPCALPayloads(itestTR3, ptPhaseObserved, QiPktData.FWassersionMsgs);

                        }
                        else
                            ObjComm.obj_MPPhelper.UpdateSameTestResultsDescWithOutMapping(new List<QITestResult>() { itestTR2,itestTR3 }, TestResult.FAIL, "power transfer not stabilized. Verify setup and rerun.");
                    }
                    else
                        ObjComm.obj_MPPhelper.UpdateSameTestResultsDescWithOutMapping(new List<QITestResult>() { itestTR2, itestTR3 }, TestResult.FAIL, "DPLOSS Calibration not Completed. Verify setup and rerun.");
                }
                else
                    ObjComm.obj_MPPhelper.UpdateSameTestResultsDescWithOutMapping(new List<QITestResult>() { itestTR2, itestTR3 }, TestResult.FAIL, "Power transfer phase not observed. Verify setup and rerun.");

            }
            catch (Exception ex)
            {
                // An exception here is only logged, so the results keep whatever state they had
                // reached when it was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // The three entries are added in the order 1, 2, 3, whichever branch ran.
                testobj.AddTest(new List<QITestResult>() { itestTR1, itestTR2,itestTR3 }, true);
            }



            // The return value carries no result; testobj holds the outcome.
            return false;

        }
        /// <summary>
        /// Collects the packets of type expectedMsgtype that were answered by responseMsgType,
        /// between startIndex and endIndex, and counts how many of them the PTx throttled. Zero
        /// throttled gives PASS, and one or more gives Info with both counts. Having no such
        /// packets at all also gives PASS. With isAfterOFFset set and assertions given, the passed
        /// startIndex is replaced by the index of the first MPP_FOD assertion. For example, a start
        /// of 120 becomes 95 if that assertion sits at 95.
        /// </summary>
        public void NAkResponseObservedInPLAP_2(QITestResult itest, List<QIMsg> qIMsgs, MsgType expectedMsgtype, MsgType responseMsgType, int startIndex = 0, int endIndex = 0, bool isAfterOFFset = false, List < AssersionMsg > assersion = null)
        {
            try
            {
                if (isAfterOFFset && assersion != null)
                {
                    // Find returns the first MPP_FOD assertion. verifyDPCALPayloads uses FindLast
                    // instead.
                    AssersionMsg assMsg= assersion.Find(x => x.msgType == MsgType.MPP_FOD);
                    // If there is no MPP_FOD assertion, the start index passed by the caller is
                    // kept.
                    startIndex = assMsg?.iMsgInd??startIndex;
                }
                

                List<QIMsg> payloadExpectedMsgs = ObjComm.obj_MPPhelper.TakeAllExpectedPacketsForExpectedResponse(qIMsgs, expectedMsgtype, responseMsgType, startIndex, endIndex, true);

                if (payloadExpectedMsgs.Count > 0)
                {
                    List<MPP_Helper.ThrottleData> throttleData;
                    int NumberOfTrottledPLA_2 = ObjComm.obj_MPPhelper.PLA_2_Throttling(payloadExpectedMsgs, out throttleData);
                    if (NumberOfTrottledPLA_2 == 0)
                    {
                        itest.UpdateTestResult(TestResult.PASS);

                        // The mapping spans from the first matched packet's global index and start
                        // time to the last matched packet's stop time.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, payloadExpectedMsgs.First().GlobalPktIndex, payloadExpectedMsgs.First().dStartTime, payloadExpectedMsgs.Last().dStopTime, "PTx does not throttle for any PLA_2 packet"); 
                    }
                    else
                    {
                        // Throttling is reported as Info, not FAIL, together with the count of
                        // NAK-answered packets and the count of throttled ones.
                        itest.UpdateTestResult(TestResult.Info);
                        //the number of PLA_2 packets with NAK responses and PLA_2 packets where PTx throttles will be same, Info will be given only for false positive cases
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, payloadExpectedMsgs.First().GlobalPktIndex, payloadExpectedMsgs.First().dStartTime, payloadExpectedMsgs.Last().dStopTime, string.Format("PTx does throttle for one or more PLA_2 packet, Total PLA_2 packets with {0} response: {1}, PLA_2 packets count where PTx throttled: {2}", responseMsgType, payloadExpectedMsgs.Count, NumberOfTrottledPLA_2));

                    }
                }
                else
                {
                    // When no data packet with a NAK response is found, the result is PASS with a
                    // note saying so.
                    itest.UpdateTestResult(TestResult.PASS);
                    itest.UpdateTestDesc($"PLA_2 packet not observed with NAK response");
                }



            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
        /// <summary>
        /// Takes the messages that come after the last MPP_FOD assertion and looks for an MPP_FOD
        /// packet with status field value 17 answered by NAK. It then checks three DPCAL_PARAM
        /// fields of that packet: EPT_REASON equal to 1, DP_CAL_PARM_DATA_TYPE equal to 0 and
        /// DP_CAL_PARM_ADD_PT_POWER_LOSS equal to 0.
        /// </summary>
        public void verifyDPCALPayloads(QITestResult itest, QIPhaseControl qimsgs,List<AssersionMsg> assersions)
        {
            try
            {
                List<QIMsg> DpLossCalb = new List<QIMsg>();
                AssersionMsg mppfod = assersions.FindLast(x => x.msgType == MsgType.MPP_FOD);
                if (mppfod != null)
                {
                    // Only messages with an index strictly greater than the assertion's index are
                    // kept, so the message at the assertion itself is excluded.
                    DpLossCalb = qimsgs.qIMsgs.FindAll(x => x.iMsgInd > mppfod.iMsgInd);
                }
                     
                // This search runs even when mppfod is null, on an empty list. The FAIL set just
                // below then overrides whatever it wrote.
                QIMsg mppFodResponseDPloss = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(itest, DpLossCalb, MsgType.MPP_FOD, MsgDecodedEnum.MPP_FOD_STATUS, 17, MsgType.NAK,false,true);
               
                if (mppfod == null)
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("Offset configuration was not applied in PLA_2 packet");
                    return;
                }

                // If no matching packet was found, the result keeps what the search helper wrote
                // and no field checks run.
                if (mppFodResponseDPloss == null)
                    return;

                // The result is reset so that only the three field checks below decide it.
                itest.ResetTestResults();
                string cmnName = "DPCAL_PARAM";
                ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, mppFodResponseDPloss, MsgDecodedEnum.EPT_REASON, 1, ComparisonType.EQ,true, cmnName);
                ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, mppFodResponseDPloss, MsgDecodedEnum.DP_CAL_PARM_DATA_TYPE, 0, ComparisonType.EQ, true, cmnName);
                ObjComm.obj_MPPhelper.verifyPacketExpectedFieldWithUpdateItest(itest, mppFodResponseDPloss, MsgDecodedEnum.DP_CAL_PARM_ADD_PT_POWER_LOSS, 0, ComparisonType.EQ, true, cmnName);

               

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }

        }

        #endregion
    }
}
