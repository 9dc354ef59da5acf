/*
 * Runs one MPP power-transfer test against a PTx and then grades the captured traffic.
 * ExecuteTestcase starts the service, drives the test case with the MPP coil, applies a
 * user-defined load, triggers the PTx_Invalid2D action, waits for messages and stores the capture
 * as one QIvalidationhelper. ValidateTest later hands the first stored helper to ValidateSubTest.
 * ValidateSubTest finds the power transfer phase, a LoadRamping assertion, an XCE_Ideal assertion
 * and the Extended_Control_Error packets carrying -60 after the ramp. For each such packet it
 * compares an RMS voltage read before the packet with one read after the PTx's ACK, against a
 * limit of 100.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using System.Windows.Forms;

#endregion
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{
    /// <summary>
    ///  QIMPP.3.1.7.13_SystemTest009_PTX_CPX_POW_XCE_HANDLING_TC2
    /// </summary>
    public class MPP_PTX_CPX_POW_XCE_HANDLING_TC2 : TCExecutionAbstract
    {
        #region Abstract Methods

        /// <summary>
        /// Nothing is prepared before execution; the run depends only on what ExecuteTestcase sets
        /// up.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Validation is never blocked here; whether there is anything to grade is decided by
        /// whether ExecuteTestcase stored a helper.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Stop_Service runs whether or not the test case is selected. When it is unselected no
        /// helper is stored, and ValidateTest then reports Tester_Error.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool mRetval = false;
            // start service
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType fbctype =  CoilType.MPP;
                // Passes 2 as the first argument, where the TC3 class passes 3 with the rest of
                // the arguments the same.
                ObjComm.startTestCase_MPP(2, fbctype, MPP_TestCase_Phase.ExecuteVRTestCase, true,true, null, 0, 0, false,true);
                // The load is applied before the PTx_Invalid2D action, in that order, and
                // ValidateSubTest looks for the -60 XCE packets after the LoadRamping assertion.
                ObjComm.Pol_UserInteractions(TestAction.ApplyLoad, CoilType.UserDefinedLoad, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PTx_Invalid2D, fbctype, true, true, false);
                // Waits for framework message updates counted from the current iFWmsupdateCount,
                // using an empty StatusMessage.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Getupdatedmsgs is read only after the wait. The helper built from it becomes
                // qIvalidationhelpers[0], the only one ValidateTest grades.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, fbctype));
            }
            // Close service
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return mRetval;
        }

        /// <summary>
        /// Only the first stored helper is graded. With none stored, the whole test becomes
        /// Tester_Error with a rerun hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool mRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After ValidateSubTest has added its sub-results, the object's own TestResult is
                // passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return mRetVal;
        }

        /// <summary>
        /// Builds sub-results under testobj: 1 for the phase, 2 for the target load, 3 for the -60
        /// count, and 4 onward for each -60 packet. Each missing prerequisite stops the descent and
        /// records Tester_Error at that level.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool mRetVal = false;
            QiDataResultsModel.QITestResult TCValidationResult1 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID
           + " : Verify power transfer phase", 1);
          QiDataResultsModel.QITestResult TCValidationResult2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID
           + " : Verify target load", 2);
            QiDataResultsModel.QITestResult TCValidationResult3 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID
           + " : Verify XCEV is -60", 3);
            try
            {
                // Get the expected phase data
                QIPhaseControl pt_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl,
                    Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Extended_Control_Error);
                // pt_phase is looked up with Power_transfer_Phase and Extended_Control_Error. When
                // it is null, only sub-result 1 is added, as Tester_Error; result 1 is never added
                // when the phase is found.
                if (pt_phase != null)
                {
                    // tp defaults to 0.005 and is overwritten from the PTxDefinitionTp element of
                    // a CEP message when both are found. ParamValue is divided by 1000, so a value
                    // of 5 gives the same 0.005.
                    double tp= 0.005;
                    {
                        QIMsg tpdetail = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.qIMsgs, MsgType.CEP, MsgDecodedEnum.PTxDefinitionTp, -1);
                        if (tpdetail != null)
                        {
                            QIMsgElement tp_elememnt = tpdetail.iMsgElements.GetMsgElement(MsgDecodedEnum.PTxDefinitionTp);
                            if (tp_elememnt != null)
                                tp = ((double)tp_elememnt.ParamValue / 1000);
                        }
                    }
                    // Only LoadRamping assertions indexed after the phase's first message count,
                    // and Find takes the first of them. pt_phase.qIMsgs must be non-empty for
                    // First() to succeed.
                    AssersionMsg LoadRamp = QiPktData.FWassersionMsgs.Find(x =>x.iMsgInd> pt_phase.qIMsgs.First().iMsgInd && x.msgType == MsgType.LoadRamping);//Find load ramp assertion
                    if (LoadRamp != null)
                    {
                        // The XCE_Ideal search is anchored on the load ramp's index. The packet
                        // returned for it supplies the start time at which the rectified values
                        // are read.
                        AssersionMsg xce_ideal= QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.XCE_Ideal && x.iMsgInd >LoadRamp.iMsgInd);//Find xceideal assertion after load ramp
                        if (xce_ideal != null)
                        {
                            QIMsg xce = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(pt_phase.qIMsgs, xce_ideal);// fetch xcev packet
                            if (xce!=null)
                            {
                                double prio_Prx_out, prio_Irx, max_cur, min_pow, max_pow;
                                double prio_Prx_in = 0, prio_Pfwd = 0;

                                // Of these outputs only prio_Prx_in, prio_Pfwd and max_cur are
                                // used afterwards.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce.dStartTime, out prio_Prx_out, out prio_Irx,
                                    out prio_Prx_in, out prio_Pfwd, out max_cur);
                                // The target load counts as reached only when prio_Prx_in is
                                // strictly above min_pow. Otherwise result 2 is Tester_Error
                                // rather than FAIL, so a missed load is reported as a tester
                                // problem, not a PTx failure.
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5,5, out min_pow, out max_pow);
                               
                                // Check if target load reached?
                                TCValidationResult2.UpdateTestResult(
                                    prio_Prx_in > min_pow ? TestResult.PASS : TestResult.Tester_Error);

                                // The description text follows the result set just above and shows
                                // prio_Pfwd formatted as a time.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TCValidationResult2,
                                     xce.GlobalPktIndex, prio_Pfwd, prio_Pfwd + max_cur, (TCValidationResult2.TestResult==TestResult.PASS? "Target load is reached":"Target load is not reached")+
                                     " at " + prio_Pfwd.FormatTime(Units.D4));
                            }
                           else
                            {
                                TCValidationResult2.UpdateTestResult(TestResult.Tester_Error);
                                TCValidationResult2.UpdateTestDesc("Tester failed to apply Target load, Verify setup and rerun");
                            }

                        }
                        // Result 2 is added even when no XCE_Ideal assertion was found. In that
                        // case no UpdateTestResult call was made on it.
                        testobj.AddTest(TCValidationResult2);
                        //Find XCE -60 packets after load ramp
                        List<QIMsg> validxcevminus60s = pt_phase.qIMsgs.FindAll(x => x.iMsgInd > LoadRamp.iMsgInd && x.msgType == MsgType.Extended_Control_Error && x.iMsgElements.GetMsgElement(MsgDecodedEnum.XceCommand).DecodedVal == -60);
                        // The list keeps the phase's Extended_Control_Error packets after the load
                        // ramp whose XceCommand decodes to -60. At least 5 are required, and if
                        // there are more, every one is checked in the loop.
                        if (validxcevminus60s.Count>=5)
                        {
                            TCValidationResult3.UpdateTestResult(TestResult.PASS);
                            // The mapping spans from the first to the last matching packet's start
                            // time.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TCValidationResult3, validxcevminus60s.First().GlobalPktIndex,
                                validxcevminus60s.First().dStartTime, validxcevminus60s.Last().dStartTime, String.Format("Tester sent {0} XCE packets with -60 value.", validxcevminus60s.Count));
                            testobj.AddTest(TCValidationResult3);

                            // PTx should respond within  0.001 s to Load ramping assertion with goodpacket for packet count number of packets
                            QIMsg xcevAckPacket = null;
                            double roundoffdiff=0.0;
                            QiDataResultsModel.QITestResult TCValidationResult;

                            int MsgInd = 0;
                            // PTEntryTimeValidation (0.016) is used for the reading before each
                            // packet. recheck_pt_ent is 0.021 plus tp, so it is 0.026 with the
                            // default tp.
                            double PTEntryTimeValidation = 0.016;
                            double recheck_pt_ent = 0.021 + tp;

                            // Do validation for all the validate packets in PTMC state
                            for (int i = 0; i < validxcevminus60s.Count; i++)
                            {
                                // Sub-result numbers start at 4, so the fifth packet (i = 4) is
                                // labelled 5 and numbered 8.
                                QIMsg pkt = validxcevminus60s[i];
                                TCValidationResult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID
                                    + String.Format(" : Verify Uro1 - Uro2 for {0} XCE -60", i+1), i + 4);

                                // result2 is the first RMS reading, taken from pkt with
                                // PTEntryTimeValidation, 0.001 and true. A null marks this packet
                                // Tester_Error without looking for a response.
                                AssersionMsg result2 = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, pkt, PTEntryTimeValidation, 0.001, true); // get rms voltage 16ms before XCEV packet
                                if (result2!=null)
                                {
                                    // Only an AckNak response leads to the second RMS reading. Any
                                    // other response type, or no response, makes this packet
                                    // Tester_Error.
                                    xcevAckPacket = ObjComm.obj_MPPhelper.GetQImessageResponse(pt_phase.qIMsgs, pkt, MsgDecodedEnum.MessageType);
                                    if (xcevAckPacket != null)
                                    {
                                        MsgInd = xcevAckPacket.iMsgInd;
                                        if (xcevAckPacket.msgType == MsgType.AckNak)
                                        {
                                            // pkt, not the ACK, is passed with recheck_pt_ent.
                                            // This matches the time reported as pkt.dStopTime +
                                            // recheck_pt_ent when the reading is missing.
                                            AssersionMsg result3 = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, pkt, recheck_pt_ent, 0.0005, false);
                                            if (result3 != null)
                                            {
                                                double vin = result3.rmsVoltage;
                                                double vin_1 = result2.rmsVoltage;
                                                // The difference is absolute and rounded to three
                                                // decimals; for example, 5.1234 and 5.0 give 0.123.
                                                // The limit check is inclusive, so exactly 100
                                                // passes.
                                                roundoffdiff = Math.Round(Math.Abs(vin - vin_1), 3);
                                                TCValidationResult.UpdateTestResult((roundoffdiff <= 100) ? TestResult.PASS : TestResult.FAIL);

                                                // Each checked packet adds its own VOUT_TRAN_TP1
                                                // measurement, keyed by result2.dStopTime as text,
                                                // with the m prefix.
                                                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.VOUT_TRAN_TP1, result2.dStopTime.ToString(), roundoffdiff,
                                                      Measurement_Unit.VOLATGE, Measurement_Unit_Prefix.m));
                                                // The format ##.### prints no digits for zero, hence
                                                // the explicit "0"; a value of 0.123 prints as .123.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TCValidationResult,pkt.GlobalPktIndex, result2.dStopTime, result3.dStartTime, "Measured Uro1- Uro2 is " + (roundoffdiff != 0 ? roundoffdiff.ToString("##.###") : "0") + "mV, Limit [\u2264 100 mV(rms)].");
                                                MsgInd = result3.iMsgInd;
                                            }
                                            else
                                            {
                                                TCValidationResult.UpdateTestDesc("RMS data was not found at " + (pkt.dStopTime + recheck_pt_ent).FormatTime(Units.D4) + " after  XCE response packet");
                                                TCValidationResult.UpdateTestResult(TestResult.Tester_Error);
                                            }
                                        }
                                        else
                                        {
                                            MsgInd = xcevAckPacket.iMsgInd;
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TCValidationResult, xcevAckPacket, "ACK response is not observed for XCE -60 at " + xcevAckPacket.dStartTime.FormatTime(Units.D3) + ".");
                                            TCValidationResult.UpdateTestResult(TestResult.Tester_Error);
                                        }
                                    }
                                    else
                                    {
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TCValidationResult, pkt, "PTx did not respond to XCEV -60 at " + pkt.dStartTime.FormatTime(Units.D3) + ".");
                                        TCValidationResult.UpdateTestResult(TestResult.Tester_Error);
                                    }
                                }
                                else
                                {
                                    // MsgInd is left unchanged for the first packet and set to
                                    // pkt's index for later ones.
                                    if ((i - 1) >= 0)
                                    {
                                        MsgInd = pkt.iMsgInd;
                                    }
                                    TCValidationResult.UpdateTestDesc("RMS data was not found before XCE packet");
                                    TCValidationResult.UpdateTestResult(TestResult.Tester_Error);
                                }
                                // Every packet's sub-result is added whichever branch it took, so
                                // testobj gets one entry per -60 packet.
                                testobj.AddTest(TCValidationResult);
                            }
                        }
                        else
                        {
                            // With fewer than 5 matching packets, no per-packet checks run.
                            TCValidationResult3.UpdateTestResult(TestResult.Tester_Error);
                            TCValidationResult3.UpdateTestDesc("Tester did not send 5 XCE packets with -60 as value, verify setup and rerun.");
                            testobj.AddTest(TCValidationResult3);
                        }
                    }
                    else
                    {
                        // Without a LoadRamping assertion, neither result 3 nor any per-packet
                        // result is added.
                        TCValidationResult2.UpdateTestResult(TestResult.Tester_Error);
                        TCValidationResult2.UpdateTestDesc("Target load was not applied, verify setup and rerun.");
                        testobj.AddTest(TCValidationResult2);
                    }
                }
                else
                {
                    TCValidationResult1.UpdateTestResult(TestResult.Tester_Error);
                    TCValidationResult1.UpdateTestDesc("PTx did not enter power transfer phase at 360kHz operating frequency, verify setup and rerun.");
                    testobj.AddTest(TCValidationResult1);
                }
            }
    
            catch (Exception ex)
            {
                // Any exception, such as from a failed lookup, is only logged at Info level.
                // Sub-results already added stay in testobj, and the method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return mRetVal;
        }
        #endregion
    }
}
