/*
 * Runs negotiation phase section 3 on the initiator coil, waits with an empty status list, and
 * then grades the Specific Request packets the PRx sent. Validation takes the negotiation phase
 * from the capture and keeps the PRU control phase packets sent before the first SRQ whose request
 * value is 0. It passes as soon as one SRQ carries a request between 8 and 239 inclusive. The
 * outcome is one subtest numbered 3, or an Error on the main result when the phase or its packets
 * are missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using ElteNor;
using static WelvoTra.ModuleHelperTPT;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_2_1.Negotiation_Phase_Tests
{
    /// <summary>
    /// Response Configuration: SRQ only
    /// Test Purpose: Verify that the PRx sends SRQ correctly
    /// Test Criteria/Logic: PASS if TPT captures SRQ from the PRx.
    ///                      FAIL if TPT does not capture SRQ from the PRx.
    /// Checks if the list contains any message of type SRQ
    /// </summary>
    public class PRX_CPX_NEG_S07_SRQ_001 : TCExecutionAbstract
    {
        public PRX_CPX_NEG_S07_SRQ_001()
        {
            testSpecificPhaseCheck.negPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool retValue = false;
            this.ObjComm.Start_Service(this.testCase.TestId);
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                this.ObjComm.startTestCase_V201(SectionID_V201.CPX_NEG, 3, coilType: CoilType.INITIATOR_SIDE);

                ObjComm.waitforvalidMsgs(iEstTimeSecs: ObjComm.QITimingParameters._5_MinutesDelay, iPrevIndex: this.ObjComm.iFWmsupdateCount, statusmsgdatalst: AddStatusMsgs());
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(this.testCase.TestId);
            return retValue;
        }


        /// <summary>
        /// Unlike its sibling tests, this override has no try block; exceptions are caught inside
        /// the two-argument overload it calls.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retValue = false;
            if(qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retValue;
        }

        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            QITestResult subTestResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify all SRQ data packets", 3);
            QIPhaseControl neg_phase;
            List<QIMsg> packets_to_analyze;
            List<QIMsg> srq_msgs;
            double srq_request;
            double min_allowed, max_allowed;
            string reserved_srq;
            try
            {
                neg_phase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.NOTYPE, false);

                if(neg_phase != null)
                {
                   // First SRQ whose decoded request is 0. When found, it acts as a cut-off: only
                   // packets starting strictly before it are analysed, which also excludes that
                   // packet itself. Without it, every PRU control phase packet in the phase is
                   // kept.
                   QIMsg srq_en =  neg_phase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ).DecodedVal == 0);
                    packets_to_analyze = srq_en == null ? neg_phase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.PRU_CONTROL_PHASE) :
                        neg_phase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.PRU_CONTROL_PHASE && x.dStartTime < srq_en.dStartTime);

                    // An empty selection means no control-phase packets were logged before the
                    // cut-off. That is an Error on the main result, and no subtest is added.
                    if(packets_to_analyze.Count > 0)
                    {
                        srq_msgs = packets_to_analyze.FindAll(x => x.msgType == MsgType.Specific_Request);
                        if(srq_msgs.Count > 0)
                        {
                            // Accepted requests run from 8 to 239 inclusive; 239 is 0xEF, as the
                            // failure text states.
                            srq_request = 0;
                            min_allowed = 8;
                            max_allowed = 239;
                            // The first in-range packet ends the search. With requests 0x05 then
                            // 0x20, the first is below 8 and marks FAIL, and the second (32) then
                            // sets PASS. The subtest is mapped to that packet with text ending
                            // 0x20, and the method returns at once.
                            foreach (QIMsg item in srq_msgs)
                            {
                                srq_request = item.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ).DecodedVal;
                                // X2 formats the integer part as two uppercase hex digits, so a
                                // request of 32 becomes "20".
                                reserved_srq = ((int)(srq_request)).ToString("X2");
                                if (srq_request < min_allowed || srq_request > max_allowed)
                                {
                                    subTestResult.UpdateTestResult(TestResult.FAIL);
                                }
                                else
                                {
                                    subTestResult.UpdateTestResult(TestResult.PASS);                                    
                                    subTestResult.UpdateTestDescWithoutDecimalRounding($"TPT logged SRQ data packet with request as 0x{reserved_srq}");
                                    ObjComm.objhelper.UpdateTestResultswithMapping(subTestResult, item, "");
                                    testobj.AddTest(subTestResult);
                                    return retValue;
                                }
                            }
                            // Reaching here means every SRQ was out of range, so the failure is
                            // mapped across the span from the first SRQ's start to the last one's
                            // stop.
                            if(subTestResult.TestResult == TestResult.FAIL)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(subTestResult, srq_msgs.First().GlobalPktIndex, srq_msgs.First().dStartTime, srq_msgs.Last().dStopTime, $"TPT has not logged SRQ data packets containing a reserved Request," +
                                    $" Requests comprise values in the range of {min_allowed} up to and including 0xEF");
                                testobj.AddTest(subTestResult);
                            }
                        }
                        else
                        {
                            // A non-empty packet set with no SRQ at all is an Error on the
                            // subtest, which is still added.
                            subTestResult.UpdateTestResult(TestResult.Error);
                            subTestResult.UpdateTestDesc("TPT failed to log mandatory SRQ data packets in the Negotiation Phase");
                            testobj.AddTest(subTestResult);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestDesc("TPT failed to log data packets in Negotiation Phase");
                        testobj.UpdateTestResult(TestResult.Error);
                    }
                }
                else
                {
                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    testobj.UpdateTestResult(TestResult.Error);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }
            return retValue;
        }
        public StatusMessage AddStatusMsgs()
        {
            // The list stays empty, so ExecuteTestcase passes a status message with no elements to
            // check.
            List<StatusMessageElement> msgToCheck = new List<StatusMessageElement>();
            return new StatusMessage(msgToCheck, 1);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// This true-returning override is not the check ValidateTest runs; the SRQ check lives in
        /// the two-argument ValidateTest overload.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
