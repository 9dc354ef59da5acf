/*
 * Checks the PTx's estimated K while the device slides, comparing it against the K value from the
 * tester configuration. PreExecutionCheck loads that K. If it is not positive, ExecuteTestcase
 * captures nothing and ValidateTest marks the test FAIL. Otherwise one negotiation-phase capture
 * on the MPP_SLIDING coil is cut into ten sequences at the Data_PTX_slide_dock messages in the
 * stream service's full message list. Each sequence must contain a GET TxEstimatedK request and a
 * Data reply, and the error value in that reply is scored. The result is PASS when at least 7
 * sequences score under 0.06, Passed_Warning when fewer do, and FAIL when a packet is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.K_est_requirements
{
    public class MPP_PTX_NEG_POW_KEST_SLIDING : TCExecutionAbstract
    {
        /// <summary>
        /// Reference K read from kiActual_P1. The initial value of -1 keeps ExecuteTestcase and
        /// ValidateTest on their no-K path until PreExecutionCheck loads a positive value.
        /// </summary>
        double KvalFromTesteronfig = -1;
        /// <summary>
        /// Counts the sequences whose Kest(Err) is below 0.06. CalculateKerr increments it, and
        /// VerifyTestresult compares it with 7.
        /// </summary>
        int Passcount = 0;
        /// <summary>
        /// Holds Kest(Err) for each sequence, keyed by the reply packet's dStartTime, so two
        /// replies with the same start time keep only the later value. It stores passing and
        /// failing values alike and is used only for the min/max report.
        /// </summary>
        Dictionary<double,double> allKestvalues = new Dictionary<double, double>();
        public override void PreExecutionCheck()
        {
            KvalFromTesteronfig = AppController.projectConfiguration.TesterConfigurationModel.kiActual_P1;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;
            // The K check covers Start_Service as well, so when no K is set the service is neither
            // started nor stopped.
            if (KvalFromTesteronfig > 0)
            { 
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType sCurrentActiveCoil = CoilType.MPP_SLIDING;
                FWAppObj.FWHost.ShowMessage($"Note : Positioning tool is not required for this test");
                FWAppObj.FWHost.ShowMessage("Position the PTxDUT initially at (50,0) position and then click Ok");
                ObjComm.startTestCase_MPP_25W(3, sCurrentActiveCoil , MPP_TestCase_Phase_25W.Negotiation, true, true, null, 0, 0, false, false, 40000);
                ObjComm.waitforvalidMsgs_KestSliding(1, CommonConstants.TEST_TIMEOUT_MILLISECONDS, sCurrentActiveCoil, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The subtest enum is fixed here rather than taken from vSubtestEnum.
                // FilterRequiredSeq uses the same enum when it builds each sequence.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_PTX_CMP_NUMBERSCALEPROP_GJDINE_REQ1_GENERAL, sCurrentActiveCoil));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            }
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            if (KvalFromTesteronfig > 0)
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
                }
            }
            else
            {
                // No positive K means no capture was made, so the test fails and the note points
                // at the test case that measures K.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("The k value input field received from the TMBX100001/01 - MPP.PTX.LQK_Measurement test case has not been updated");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            // The single sub-result for this check. The finally block merges it into testobj even
            // when validation throws, so a FAIL set before the exception still reaches the main
            // result.
            QITestResult itest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Kest(Err)", 1);
            try
            {
                TR1VerifykestValue(QiPktData, itest1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1 });
            }

            return result;
        }

        private void TR1VerifykestValue(QIvalidationhelper QiPktData, QITestResult itest1)
        {
            bool result = true;
            List<QIvalidationhelper> ConsiderableSeq = FilterRequiredSeq(QiPktData);
            QIMsg EstimatedK = null;
            QIMsg EstimatedK1 = null;
            // FilterRequiredSeq builds at most ten sequences, so a count of 10 or more means every
            // sequence was formed. With fewer than 10 slide-dock messages the list is empty and
            // this else branch fails the test.
            if (ConsiderableSeq != null && ConsiderableSeq.Count>=10)
            {
                foreach (QIvalidationhelper Seq in ConsiderableSeq)
                {
                    EstimatedK = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Seq.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.TxEstimatedK, 7);

                    // Cleared on each pass, so after a full loop it holds the reply from the last
                    // sequence; VerifyTestresult uses it for mapping when fewer than 7 sequences
                    // pass.
                    EstimatedK1 = null;
                    if (EstimatedK == null)
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, Seq.qIMsgs.FirstOrDefault(), "TPR could not capture GET[ PTx Estimated K ] packet");
                        // The break stops at the first missing packet. Because the test is already
                        // FAIL, VerifyTestresult leaves the result as it is.
                        break;
                    }

                    EstimatedK1 = verifyGetReqpktResponse(Seq.qIMsgs, EstimatedK);
                    if (EstimatedK1 == null)
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, EstimatedK, "PTx could not capture Estimated K packet");
                        break;
                    }
                    ValidateKestErr(EstimatedK1, itest1, KvalFromTesteronfig);
                }
                VerifyTestresult(Passcount, itest1, ConsiderableSeq, EstimatedK1);
            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestDesc("Unable to capture 10 sequences for validation");
            }
        }
        private QIMsg verifyGetReqpkt(List<QIMsg> NegPhaseMsgs)
        {
            QIMsg result = (ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegPhaseMsgs, MsgType.Get_Request, MsgDecodedEnum.TxEstimatedK, 7));
            return result;
        }
        private QIMsg verifyGetReqpktResponse(List<QIMsg> NegPhaseMsgs, QIMsg GetReqpacket)
        {
            QIMsg result = (ObjComm.obj_MPPhelper.GetQImessageResponse(NegPhaseMsgs, GetReqpacket, MsgDecodedEnum.PtxEstimatedK));
            return result;
        }
        private void ValidateKestErr(QIMsg EstimatedK, QITestResult itest1, double KfromtesterConfig)
        {
            // A reply that is not Data marks the test FAIL but does not break the loop, so later
            // sequences are still scored.
            if (MsgType.Data == EstimatedK.msgType)
            {
                double KestSliding = EstimatedK.iMsgElements.GetMsgElement(MsgDecodedEnum.PktCntPtxErrEstKLt6pA).DecodedVal;
                allKestvalues[EstimatedK.dStartTime] = CalculateKerr(KestSliding, KfromtesterConfig, itest1, EstimatedK);
            }
            else {
                itest1.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, EstimatedK, $"Captured {EnumHelper.GetEnumDescription(EstimatedK.msgType)} packet, Expected : Estimated K packet");
            }
        }

        double CalculateKerr(double KestSliding, double K, QITestResult itest1, QIMsg EstimatedK)
        {
            // The error is relative to the configured K, which the guard in ValidateTest keeps
            // above zero. For example, with K 10 and a decoded value of 10.5, the error is 0.5/10
            // = 0.05, so the sequence counts as a pass and is recorded as a measurement. A decoded
            // value of 11 gives 0.1, which is stored but not counted.
            double KestErr = Math.Abs(KestSliding - K) / K;
            if (KestErr < 0.06)
            {Passcount++;
                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Value, EstimatedK.dStartTime.ToString(), KestErr, Measurement_Unit.unitless, Measurement_Unit_Prefix.None));
            }
            return KestErr;
        }

        private List<QIvalidationhelper> FilterRequiredSeq(QIvalidationhelper QiPktData)
        {
            List<QIvalidationhelper> trimmedQImsgs = new List<QIvalidationhelper>();
            // If AllQImsgs is null, slideMsgs is null and the method returns an empty list.
            List<iMsg> slideMsgs = ObjComm.m_StrmSrv.AllQImsgs?.FindAll(x => x.msgType == MsgType.Data_PTX_slide_dock);
            if (slideMsgs != null && slideMsgs.Count>=10)
            {
                int start = -1, end = -1;
                // Pairs the first ten slide-dock messages as (0,1) through (8,9). GetRange takes
                // everything from one marker up to, but not including, the next marker.
                for (int i = 0; i < 10-1; i++)
                {
                    start = ObjComm.m_StrmSrv.AllQImsgs.FindIndex(x => x.Equals(slideMsgs[i]));
                    end = ObjComm.m_StrmSrv.AllQImsgs.FindIndex(x => x.Equals(slideMsgs[(i + 1)]));
                    // FindIndex returns the first matching position. A pair whose end does not
                    // come after its start is dropped, which leaves fewer than ten sequences.
                    if (start >= 0 && end >= 0 && end>start)
                        trimmedQImsgs.Add(new QIvalidationhelper(ObjComm.m_StrmSrv.AllQImsgs.GetRange(start, end - start), ComplianceSubtestEnum.MPP_PTX_CMP_NUMBERSCALEPROP_GJDINE_REQ1_GENERAL, CoilType.MPP_SLIDING));
                }
                // The tenth sequence runs from the tenth slide-dock message to the end of the
                // list, so it includes any later slide-dock messages.
                start = ObjComm.m_StrmSrv.AllQImsgs.FindIndex(x => x.Equals(slideMsgs[9]));
                end = ObjComm.m_StrmSrv.AllQImsgs.Count;
                if (start >= 0 && end >= 0 && end > start)
                    trimmedQImsgs.Add(new QIvalidationhelper(ObjComm.m_StrmSrv.AllQImsgs.GetRange(start, end - start), ComplianceSubtestEnum.MPP_PTX_CMP_NUMBERSCALEPROP_GJDINE_REQ1_GENERAL, CoilType.MPP_SLIDING));
            }
            return trimmedQImsgs;
        }
        
        private void VerifyTestresult(int passcount, QITestResult itest1, List<QIvalidationhelper> ConsiderableSeq, QIMsg EstimatedK)
        {

            // A FAIL set by any sequence is left unchanged.
            if (itest1.TestResult != TestResult.FAIL)
            {
                if (passcount >= 7)
                {
                    // When several sequences share the minimum or maximum error, the key taken is
                    // the first matching entry in the dictionary's enumeration order.
                    double minkey = allKestvalues.FirstOrDefault(kv => kv.Value == allKestvalues.Values.Min()).Key;
                    double maxkey = allKestvalues.FirstOrDefault(kv => kv.Value == allKestvalues.Values.Max()).Key;

                    itest1.UpdateTestResult(TestResult.PASS);
                // The mapping spans from the first packet of the first sequence to the stop time
                // of the last packet of the last sequence.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, ConsiderableSeq[0].qIMsgs.FirstOrDefault().GlobalPktIndex, ConsiderableSeq.FirstOrDefault().qIMsgs.FirstOrDefault().dStartTime, ConsiderableSeq.LastOrDefault().qIMsgs.LastOrDefault().dStopTime, "Calculated Kest(Err) value is <0.06 for atleast 7 sequences\n"
                        + $"Minimum Kest(Err) value for 10 sequence is {allKestvalues.Values.Min()} at {StaticHelpers.FormatTime(minkey, Units.Time_us)}\n" +
                        $"Maximum Kest(Err) value for 10 sequence is {allKestvalues.Values.Max()} at {StaticHelpers.FormatTime(maxkey, Units.Time_us)}");
                }
                else
                {
                    // Fewer than 7 passing sequences gives a warning, not a FAIL.
                    itest1.UpdateTestResult(TestResult.Passed_Warning);
                    if (EstimatedK != null)
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, EstimatedK, "Calculated Kest(Err) value is not <0.06 for atleast 7 sequences");
                    else
                        itest1.UpdateTestDesc("Calculated Kest(Err) value is not <0.06 for atleast 7 sequences");
                }
            }
        }
    }
}
