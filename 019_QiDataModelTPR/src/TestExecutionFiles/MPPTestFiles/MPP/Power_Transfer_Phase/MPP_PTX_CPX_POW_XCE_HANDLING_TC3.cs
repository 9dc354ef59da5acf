/*
 * Runs one MPP power-transfer test against a PTx and then grades the captured traffic, following
 * the same capture steps and the same phase, load-ramp, target-load and -60 count checks as its
 * TC2 counterpart. ExecuteTestcase starts the service, drives test case 3 with the MPP coil,
 * applies a user-defined load, triggers PTx_Invalid2D and stores the capture as one
 * QIvalidationhelper. ValidateTest grades that first helper through ValidateSubTest. The
 * per-packet stage here walks the whole phase for -60 packets and requires an ACKBox message after
 * each one. It reads the first RMS voltage relative to that response and the second after a longer
 * delay. Results are labelled Uro3 - Uro4 and recorded as VOUT_TRAN_TP2.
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
    ///  QIMPP.3.1.7_SystemTest010_PTX_CPX_POW_XCE_HANDLING_TC3
    /// </summary>
    public class MPP_PTX_CPX_POW_XCE_HANDLING_TC3 : TCExecutionAbstract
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
        /// Stop_Service runs whether or not the test case is selected. An unselected run stores no
        /// helper, so ValidateTest reports Tester_Error.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool mRetval = false;
            // start service
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType fbctype = CoilType.MPP;
                ObjComm.startTestCase_MPP(3, fbctype, MPP_TestCase_Phase.ExecuteVRTestCase, true, true,null, 0, 0, false, true);
                // The load is applied before the PTx_Invalid2D action, in that order, and the -60
                // count in ValidateSubTest only considers packets after the LoadRamping assertion.
                ObjComm.Pol_UserInteractions(TestAction.ApplyLoad, CoilType.UserDefinedLoad, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PTx_Invalid2D, fbctype, true, true, false);
                // Waits for framework message updates counted from the current iFWmsupdateCount,
                // using an empty StatusMessage.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The helper is built only after the wait and becomes qIvalidationhelpers[0], the
                // one ValidateTest grades.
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
        /// count, and 4 onward for each answered -60 packet. Each missing prerequisite stops the
        /// descent with Tester_Error at that level.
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
                // When no power transfer phase is found, only sub-result 1 is added, as
                // Tester_Error. Result 1 is never added when the phase exists.
                if (pt_phase != null)
                {
                    // tp defaults to 0.005 and is replaced by the PTxDefinitionTp element of a CEP
                    // message divided by 1000, so a value of 5 keeps 0.005.
                    double tp = 0.005;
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
                    // and Find takes the first. The phase's message list must be non-empty for
                    // First() to succeed.
                    AssersionMsg LoadRamp = QiPktData.FWassersionMsgs.Find(x =>x.iMsgInd> pt_phase.qIMsgs.First().iMsgInd && x.msgType == MsgType.LoadRamping);//Find load ramp assertion
                    if (LoadRamp != null)
                    {
                        // The XCE_Ideal search is anchored on the load ramp's index. The packet
                        // returned for it gives the start time where the rectified values are
                        // read.
                        AssersionMsg xce_ideal = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.XCE_Ideal && x.iMsgInd > LoadRamp.iMsgInd);//Find xceideal assertion after load ramp
                        if (xce_ideal != null)
                        {
                            QIMsg xce = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(pt_phase.qIMsgs, xce_ideal);// fetch xcev packet
                            if (xce != null)
                            {
                                double prio_Prx_out, prio_Irx, max_cur, min_pow, max_pow;
                                double prio_Prx_in = 0, prio_Pfwd = 0;

                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce.dStartTime, out prio_Prx_out, out prio_Irx,
                                    out prio_Prx_in, out prio_Pfwd, out max_cur);
                                // The target load counts as reached only when prio_Prx_in is
                                // strictly above min_pow. A miss is Tester_Error, not FAIL.
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out min_pow, out max_pow);

                                // Check if target load reached?
                                TCValidationResult2.UpdateTestResult(
                                    prio_Prx_in > min_pow ? TestResult.PASS : TestResult.Tester_Error);

                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TCValidationResult2,
                                     xce.GlobalPktIndex, prio_Pfwd, prio_Pfwd + max_cur, (TCValidationResult2.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") +
                                     " at " + prio_Pfwd.FormatTime(Units.D4));
                            }
                            else
                            {
                                TCValidationResult2.UpdateTestResult(TestResult.Tester_Error);
                                TCValidationResult2.UpdateTestDesc("Tester failed to apply Target load, Verify setup and rerun");
                            }

                        }
                        // Result 2 is added even when no XCE_Ideal assertion was found, in which
                        // case it never had UpdateTestResult called.
                        testobj.AddTest(TCValidationResult2);
                        // Counts the phase's Extended_Control_Error packets after the load ramp
                        // whose XceCommand decodes to -60. This list only gates the loop and sets
                        // the span of result 3.
                        List<QIMsg> validxcevminus60s = pt_phase.qIMsgs.FindAll(x => x.iMsgInd > LoadRamp.iMsgInd && x.msgType == MsgType.Extended_Control_Error && x.iMsgElements.GetMsgElement(MsgDecodedEnum.XceCommand).DecodedVal == -60);
                        if (validxcevminus60s.Count >=5)
                        {
                            TCValidationResult3.UpdateTestResult(TestResult.PASS);
                            // The mapping spans from the first to the last counted packet's start
                            // time.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TCValidationResult3, validxcevminus60s.First().GlobalPktIndex,
                                validxcevminus60s.First().dStartTime, validxcevminus60s.Last().dStartTime, String.Format("Tester sent {0} XCE packets with -60 as value.", validxcevminus60s.Count));

                            testobj.AddTest(TCValidationResult3);
                            // PTx should respond within  0.001 s to Load ramping assertion with goodpacket for packet count number of packets
                            QIMsg xcevAckPacket = null;
                            double roundoffdiff = 0.0;
                            QiDataResultsModel.QITestResult TCValidationResult;

                            int MsgInd = 0;

                            double gapbetweenxce= 0.02;
                            // PTEntryTimeValidation is 0.021 plus tp, 0.026 with the default tp.
                            // Together with rectifier_stabilization it sets the delay for the
                            // second reading, 0.0475 by default.
                            double PTEntryTimeValidation = 0.021 + tp;
                            double rectifier_stabilization= 0.0215;
                            // cnt advances only for packets that have a response, so sub-results
                            // are numbered 4, 5, 6 and so on without gaps, independent of the loop
                            // index.
                            int cnt = 0;

                            // Do validation for all the valid packets in PTMC state
                            // we are sending -60 for 5pkts so we have to validate them all
                            for (int i = 0; i < pt_phase.qIMsgs.Count - 1; i++)
                            {
                                // The loop looks at indices 0 to Count - 2 of the phase messages.
                                // It picks every -60 Extended_Control_Error packet there,
                                // including any before the load ramp.
                                if (pt_phase.qIMsgs[i].msgType == MsgType.Extended_Control_Error &&
                                  pt_phase.qIMsgs[i].iMsgElements.GetMsgElement(MsgDecodedEnum.XceCommand).DecodedVal == -60)
                                {
                                    QIMsg xce = pt_phase.qIMsgs[i];

                                    // resp is the first phase message in list order with category
                                    // ACKBox that starts after this packet ends. A packet without
                                    // one gets no sub-result and does not advance cnt.
                                    QIMsg resp= pt_phase.qIMsgs.Find(x => x.dStartTime > xce.dStopTime && x.msgCategory== MsgCategory.ACKBox);//check if it has a response

                                    if (resp!=null)
                                    {
                                        // With cnt at 0, the first answered packet is labelled 1
                                        // and numbered 4.
                                        TCValidationResult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID
                                                        + String.Format(" : Verify Uro3 - Uro4 for {0} XCE-60", cnt+1), cnt + 4);
                                        cnt++;

                                        // Unlike TC2, the first RMS reading is looked up from resp
                                        // rather than from the XCE packet, with 0.016, 0.0011 and
                                        // true.
                                        AssersionMsg result2 = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, resp, 0.016, 0.0011, true); // get rms voltage 16ms before XCEV packet
                                        if (result2 != null)
                                        {
                                            // Find if it has a response
                                            xcevAckPacket = ObjComm.obj_MPPhelper.GetQImessageResponse(pt_phase.qIMsgs, xce, MsgDecodedEnum.MessageType);
                                            // The response for the MessageType check is looked up
                                            // from xce. Only an AckNak response leads to the
                                            // second reading; any other type, or none, is
                                            // Tester_Error.
                                            if (xcevAckPacket != null)
                                            {
                                                MsgInd = xcevAckPacket.iMsgInd;
                                                if (xcevAckPacket.msgType == MsgType.AckNak)
                                                {
                                                    // The second reading is taken from xce with the
                                                    // combined delay of 0.0475 at the default tp, using
                                                    // 0.0005 and false.
                                                    AssersionMsg result3 = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, xce, (PTEntryTimeValidation + rectifier_stabilization), 0.0005, false);
                                                    if (result3 != null)
                                                    {
                                                        double vin = result3.rmsVoltage;
                                                        double vin_1 = result2.rmsVoltage;
                                                        // The difference is absolute and rounded to three
                                                        // decimals; for example, 5.1234 and 5.0 give 0.123.
                                                        // The comparison with 100 is inclusive.
                                                        roundoffdiff = Math.Round(Math.Abs(vin - vin_1), 3);
                                                        TCValidationResult.UpdateTestResult((roundoffdiff <= 100) ? TestResult.PASS : TestResult.FAIL);

                                                        // Each checked packet adds a VOUT_TRAN_TP2
                                                        // measurement, keyed by result2.dStopTime as text,
                                                        // with the m prefix.
                                                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.VOUT_TRAN_TP2, result2.dStopTime.ToString(), roundoffdiff,
                                                              Measurement_Unit.VOLATGE, Measurement_Unit_Prefix.m));
                                                        // The format ##.### prints no digits for zero, hence
                                                        // the explicit "0"; a value of 0.123 prints as .123.
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TCValidationResult, xce.GlobalPktIndex, result2.dStopTime, result3.dStartTime, "Measured Uro3- Uro4 is " + (roundoffdiff != 0 ? roundoffdiff.ToString("##.###") : "0") + "mV, Limit [\u2264 100 mV(rms)].");
                                                        MsgInd = result3.iMsgInd;
                                                    }
                                                    else
                                                    {
                                                        // The time in this message is xce.dStopTime plus
                                                        // gapbetweenxce + tp + 0.021, which is xce.dStopTime
                                                        // + 0.046 with the default tp.
                                                        TCValidationResult.UpdateTestDesc("RMS data was not found at " + (xce.dStopTime + (gapbetweenxce + tp + 0.021)).FormatTime(Units.D4) + "after  XCE response packet");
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
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TCValidationResult, xce, "PTx did not respond to XCEV -60 at " + xce.dStartTime.FormatTime(Units.D3) + ".");
                                                TCValidationResult.UpdateTestResult(TestResult.Tester_Error);
                                            }
                                        }
                                        else
                                        {
                                            // MsgInd is left unchanged when the packet is at index
                                            // 0 of the phase and set to the packet's index
                                            // otherwise.
                                            if ((i - 1) >= 0)
                                            {
                                                MsgInd = xce.iMsgInd;
                                            }
                                            TCValidationResult.UpdateTestDesc("RMS data was not found before XCE packet");
                                            TCValidationResult.UpdateTestResult(TestResult.Tester_Error);
                                        }
                                        // Each answered packet's sub-result is added whichever
                                        // branch it took.
                                        testobj.AddTest(TCValidationResult);

                                    }

                                }
                            }   
                        }
                        else
                        {
                            // With fewer than 5 -60 packets after the ramp, the per-packet loop is
                            // skipped.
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
                // Any exception, for instance from a failed lookup, is only logged at Info level.
                // Sub-results added before it stay in testobj, and the method returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return mRetVal;
        }
        #endregion
    }
}
