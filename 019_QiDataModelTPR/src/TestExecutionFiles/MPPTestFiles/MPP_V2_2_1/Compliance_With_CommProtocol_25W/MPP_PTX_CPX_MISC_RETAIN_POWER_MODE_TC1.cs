/*
 * Runs one 25W MPP capture and grades two sub-results from it. ExecuteTestcase drives the tester
 * through negotiation on a Flat_Z1 coil, removes MP_A1, places Flat_Z1, waits for traffic and
 * stores the captured messages in qIvalidationhelpers. ValidateTest then hands the first stored
 * capture to ValidateSubTest. The first sub-result walks the ControlError phase that follows the
 * first one, looking for two Get requests, the extended capabilities response and a stabilized
 * control loop. It then compares the Vrect reported in a later SendPing message with the reference
 * voltage from that response. The second sub-result looks for a FreeAir phase, the ControlError
 * phase after it, a new capabilities request and its response, and then checks the reported power
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using System.Reflection;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_CommProtocol_25W
{
    /// <summary>
    /// Qi Spec V2.2.1 Version
    /// Test to retain the active power mode after free air response
    /// </summary>
    public class MPP_PTX_CPX_MISC_RETAIN_POWER_MODE_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Captures the data that ValidateTest grades. The capture runs only when the test case is
        /// selected, but Start_Service and Stop_Service bracket the method either way.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blnReturnValue = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                AppFrameWork.CoilType coilType = CoilType.Flat_Z1;
                // Starts the 25W MPP sequence through the Negotiation phase on the Flat_Z1 coil.
                // The numeric, boolean and null arguments are passed to ObjComm as they are.
                ObjComm.startTestCase_MPP_25W(6, coilType, MPP_TestCase_Phase_25W.Negotiation, true, true, null, 0, 0);
                // The MP_A1 coil is removed before the Flat_Z1 coil is placed, so the capture
                // spans a removal followed by a new placement.
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.MP_A1);
                ObjComm.Pol_UserInteractions(TestAction.PlaceOrlift_ploss, coilType);
                // Waits for valid messages, passing the current iFWmsupdateCount as the starting
                // count and an empty StatusMessage.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Snapshots the updated messages into a helper tagged LOAD_STEPS. ValidateTest
                // grades only the first helper in the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.LOAD_STEPS, coilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return blnReturnValue;
        }

        /// <summary>
        /// Grades the first stored capture. With none stored, the whole test is marked Invalid with
        /// a rerun hint and no sub-test check runs.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blnReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies, through UpdateTestResult, the aggregate result that ValidateSubTest
                // left on the test result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages. Verify setup and rerun.");

            }
            return blnReturnValue;
        }

        /// <summary>
        /// Creates the two numbered sub-results, fills them from the capture and merges both into
        /// testobj in the finally block.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            bool blnReturnValue = false;

            QITestResult itest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify rectified voltage (Vrect)", 1);
            QITestResult itest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify GET[PTx Power Modes Capabilities] request after free air response check", 2);

            try
            {
                // Neg128 is the first ControlError phase in the capture. TR1 searches onward from
                // its index for the 360 kHz ControlError phase.
                QIPhaseControl Neg128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ControlError);
                // TR2 anchors on the phase from Get360KhzExpectedphase, while TR1 derives its own
                // 360 kHz phase from Neg128.
                QIPhaseControl Neg360 = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QiPktData.QIPhaseControl, Phase_Type.ControlError);
                // TR1 catches and logs its own exceptions, so a failure inside it does not stop
                // TR2. An exception from TR2 reaches the catch below.
                TR1_Validate_Vrect(QiPktData, itest1, Neg128);
                TR2_Validate_GETrequestPMC(QiPktData, itest2, Neg360);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                //update the result
                List<QITestResult> itestlist = new List<QITestResult>();
                // The finally block adds both sub-results even when an exception cut validation
                // short, so an unfinished sub-result is merged in whatever state it reached.
                itestlist.Add(itest1);
                itestlist.Add(itest2);
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, itestlist);
            }
            return blnReturnValue;
        }
        /// <summary>
        /// to TR1_Validate_Vrect
        /// </summary>
        /// <param name="QiPktData">Qi packets captured by the PLA</param>
        /// <param name="itest1">test result of TR1</param>
        /// <param name="Neg128">Phase object of 128kHz Neogtiation</param>
        private void TR1_Validate_Vrect(QIvalidationhelper QiPktData, QITestResult itest1, QIPhaseControl Neg128)
        {

            // The checks form a chain in which each step needs the one before it: the 360 kHz
            // ControlError phase after Neg128, the two Get requests in that phase, the extended
            // capabilities response to the second request, a stabilized control loop, and finally
            // the Vrect comparison. The first missing item marks itest1 Invalid with a description
            // and skips everything after it.
            try
            {
                QIMsg Ren = null;
                QIMsg RenExt = null;
                QIMsg RenExtret = null;
                AssersionMsg AssereentMsgs = null;
                QIPhaseControl Neg360 = null;
                // Allowed Vrect deviation, in volts as the description shows. With a reference of
                // 12.0, the pass window runs from 11.95 to 12.05.
                double tolerance = 0.05;

                if (Neg128 == null)
                {
                    itest1.UpdateTestResult(TestResult.Invalid);
                    itest1.UpdateTestDesc("TPR unable to enter 128kHz Negotiation phase");
                }
                else
                {
                    Neg360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ControlError, Neg128.index);
                    if (Neg360 == null)
                    {
                        itest1.UpdateTestResult(TestResult.Invalid);
                        itest1.UpdateTestDesc("TPR unable to enter 360kHz Negotiation phase");
                    }
                    else
                    {
                        // Ren, the capabilities request, is only checked for presence. The
                        // response lookup further down uses RenExt instead.
                        Ren = VerifyGetRequestPMCPkt(Neg360.qIMsgs);
                        if (Ren == null)
                        {
                            itest1.UpdateTestResult(TestResult.Invalid);
                            itest1.UpdateTestDesc("TPR did not send Get Request [PTx Power Modes Capabilities] packet");
                        }
                        else
                        {
                            RenExt = VerifyGetRequestPMECPkt(Neg360.qIMsgs);
                            if (RenExt == null)
                            {
                                itest1.UpdateTestResult(TestResult.Invalid);
                                itest1.UpdateTestDesc($"TPR did not send Get Request [PTx Power Modes Extended Capabilities] packet");
                            }
                            else
                            {
                                // The response is searched for within the same phase's messages,
                                // relative to the RenExt request.
                                RenExtret = VerifyResponseForGetRequestPMECPkt(Neg360.qIMsgs, RenExt);
                                if (RenExtret == null)
                                {
                                    itest1.UpdateTestResult(TestResult.Invalid);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, RenExt, $"TPR did not received PTx Power Modes Extended Capabilities packet");
                                }
                                else
                                {
                                    // Stabilization is judged across the whole capture, not only
                                    // across Neg360's messages.
                                    AssereentMsgs = VerifyControlStabilization(itest1, QiPktData);
                                    if (AssereentMsgs == null)
                                    {
                                        itest1.UpdateTestResult(TestResult.Invalid);
                                        itest1.UpdateTestDesc("Extended control Error was not stabilized");
                                    }
                                    else
                                    {
                                        VerifyVrectForTestResult(itest1, QiPktData, AssereentMsgs, RenExtret, tolerance);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any step, including the private helpers below, are logged here.
                // itest1 keeps whatever result and description it had reached so far.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
        }
        /// <summary>
        /// To TR2_Validate_GETrequestPMC
        /// </summary>
        /// <param name="QiPktData">Qi packets captured by the PLA</param>
        /// <param name="itest2">test result of TR2</param>  
        /// <param name="Neg360">Phase object of 360kHz Neogtiation</param>
        private void TR2_Validate_GETrequestPMC(QIvalidationhelper QiPktData, QITestResult itest2, QIPhaseControl Neg360)
        {
            // Unlike TR1, this method has no try block, so an exception here propagates to the
            // catch in ValidateSubTest. A missing FreeAir phase or a missing response marks FAIL.
            // A missing phase or request on the tester side marks Invalid.
            QIMsg Ren = null;
            QIMsg RenExt = null;
            QIPhaseControl FreeAirPhase = null;
            QIPhaseControl RenPhases = null;
            if (Neg360 == null)
            {
                itest2.UpdateTestResult(TestResult.Invalid);
                itest2.UpdateTestDesc($@"TPR unable to enter 360kHz Negotiation phase");
            }
            else
            {
                // Find returns the first FreeAir phase whose index is at or after Neg360's, so a
                // FreeAir phase earlier in the capture is ignored.
                FreeAirPhase = QiPktData.QIPhaseControl.Find(c => (c.index >= Neg360.index && c.PhaseType == Phase_Type.FreeAir));
                if (FreeAirPhase == null)
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("PTx DUT is expected to remove power after exceeding timeout.");
                }
                else
                {
                    // Renegotiation is the next ControlError phase after the FreeAir phase. The
                    // capabilities request must be found in its messages.
                    RenPhases = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ControlError, FreeAirPhase.index);
                    if (RenPhases == null)
                    {
                        itest2.UpdateTestDesc($@"TPR unable to enter Negotiation phase");
                        itest2.UpdateTestResult(TestResult.Invalid);
                    }
                    else
                    {
                        // Uses the same request lookup as TR1, but over the renegotiation phase's
                        // messages.
                        Ren = VerifyGetRequestPMCPkt(RenPhases.qIMsgs);
                        if (Ren == null)
                        {
                            itest2.UpdateTestDesc($@"TPR did not send Get Request[PTx Power Modes Capabilities] packet");
                            itest2.UpdateTestResult(TestResult.Invalid);
                        }
                        else
                        {
                            // The response is matched against the request found just above, using
                            // the POWERMODE_CAP_EXT decoding.
                            RenExt = VerifyResponseForGetRequestPMECPkt(RenPhases.qIMsgs, Ren);
                            if (RenExt == null)
                            {
                                itest2.UpdateTestResult(TestResult.FAIL);
                                itest2.UpdateTestDesc($@"MODECAP response not received for TPR's Get Request[PTx Power Modes Capabilities] packet");
                            }
                            else
                            {
                                verifyActiveMode(RenExt, itest2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To verify Get[PTx Power Modes Cababilities] request packet
        /// </summary>
        /// <param name="Neg360Qimsgs">Phase object of 360kHz Neogtiation</param>
        private QIMsg VerifyGetRequestPMCPkt(List<QIMsg> Neg360Qimsgs)
        {
            // Returns the Get_Request chosen by GetExpectedLastQIMessage, or null when none
            // matches. It differs from VerifyGetRequestPMECPkt only in passing 10 instead of 11 as
            // the last argument.
            QIMsg Ren = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Neg360Qimsgs, (MsgType.Get_Request), MsgDecodedEnum.GETREQ_EXPC_PKT, 10);
            return Ren;
        }
        /// <summary>
        /// To verify Get[PTx Power Cababilities Extended] request packet
        /// </summary>
        /// <param name="Neg360Qimsgs">Phase object of 360kHz Neogtiation</param>
        private QIMsg VerifyGetRequestPMECPkt(List<QIMsg> Neg360Qimsgs)
        {
            // Same lookup as VerifyGetRequestPMCPkt, with 11 as the last argument. Null means the
            // request was not found.
            QIMsg Ren = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Neg360Qimsgs, (MsgType.Get_Request), MsgDecodedEnum.GETREQ_EXPC_PKT, 11);
            return Ren;
        }
        /// <summary>
        /// To verify response Get[PTx Power Cababilities Extended] request packet
        /// </summary>
        /// <param name="Neg360Qimsgs">Phase object of 360kHz Neogtiation</param>
        /// <param name="Ren">The request packet object of vaerify response for GetRequestPMEC packet</param>
        private QIMsg VerifyResponseForGetRequestPMECPkt(List<QIMsg> Neg360Qimsgs, QIMsg Ren)
        {
            // Returns the response to Ren decoded as POWERMODE_CAP_EXT, or null when none is
            // found. Both TR1 and TR2 rely on it.
            QIMsg RenExt = ObjComm.obj_MPPhelper.GetQImessageResponse(Neg360Qimsgs, Ren, MsgDecodedEnum.POWERMODE_CAP_EXT);
            return RenExt;
        }
        /// <summary>
        /// To verify XCE packets
        /// </summary>
        /// <param name="itest1">Test result of TR1</param>
        /// <param name="QiPktData">Qi packets captured by the PLA</param>
        private AssersionMsg VerifyControlStabilization(QITestResult itest1, QIvalidationhelper QiPktData)
        {
            AssersionMsg AssereentMsgs = null;
            QIPhaseControl PTphase360;
            // Finds the 360 kHz power transfer phase. Without it no stabilization message is
            // sought and null is returned, which TR1 reports as an unstabilized control loop.
            PTphase360 = ObjComm.obj_MPPhelper.verify360PTPhase(itest1, QiPktData, false);
            if (PTphase360 != null)
            {
                // Takes the first FSK_Response assertion message that starts strictly after the
                // first message of that phase. First throws on an empty message list, and
                // TR1_Validate_Vrect catches that exception.
                AssereentMsgs = QiPktData.FWassersionMsgs.FirstOrDefault<AssersionMsg>(x => (x.dStartTime > PTphase360.qIMsgs.First().dStartTime && x.msgType == MsgType.FSK_Response));
            }
            return AssereentMsgs;
        }
        /// <summary>
        /// To verify Vrect value from XCE packets versus MODECAP packets
        /// </summary>
        /// <param name="itest1">Test result of TR1</param>
        /// <param name="ModeXCAP">MODECAP packets</param>
        /// <param name="AssereentMsgs">XCE packet after control stabilization</param>
        /// <param name="tolerance">Tolerance difference between Vrect value in XCE packets and MODECAP packets</param>
        private void VerifyVrectForTestResult(QITestResult itest1, QIvalidationhelper QiPktData, AssersionMsg AssereentMsgs, QIMsg ModeXCAP, double tolerance)
        {
            // Collects every Control_Error message after the stabilization marker, across the
            // whole capture, for the interval check.
            List<QIMsg> XCEAftrControlStable = QiPktData.qIMsgs.FindAll(i => ((i.dStartTime > AssereentMsgs.dStartTime) && (i.msgType == MsgType.Control_Error)));
            verifyXCETimeInterval(itest1, XCEAftrControlStable);
            // The Vrect sample comes from the first SendPing message after the marker. When there
            // is none, this method records neither PASS nor FAIL.
            QIMsg Neg360LastpktHPM = QiPktData.qIMsgs.FirstOrDefault<QIMsg>(s => s.dStartTime > AssereentMsgs.dStartTime && s.msgType == MsgType.SendPing);
            if (Neg360LastpktHPM != null)
            {
                // The decoded PLA2_CFG_Vrect element of that message serves as the measured Vrect.
                double VrectFromPLA2 = Neg360LastpktHPM.iMsgElements.GetMsgElement(MsgDecodedEnum.PLA2_CFG_Vrect).DecodedVal;
                // Maps the SendPing packet into the result with an empty description before the
                // final verdict is written.
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, Neg360LastpktHPM, "");
                CalculateFinalVrect(itest1, ModeXCAP, VrectFromPLA2, tolerance);
            }
        }
        /// <summary>
        /// To verify the time intervl between two consecutive XCE packet
        /// </summary>
        /// <param name="itest1">Test result of TR1</param>
        /// <param name="XCEAftrControlStable">XCE packets</param>
        private void verifyXCETimeInterval(QITestResult itest1, List<QIMsg> XCEAftrControlStable)
        {
            // With zero or one message there is no gap to measure and nothing is recorded.
            if (XCEAftrControlStable.Count > 1)
            {
                for (int i = 0; i < XCEAftrControlStable.Count - 1; i++)
                {
                    double prevTime = XCEAftrControlStable[i].dStartTime;
                    double currTime = XCEAftrControlStable[i + 1].dStartTime;
                    double timeDiff = currTime - prevTime;
                    // Each gap is compared with 2.150 in dStartTime units, which the description
                    // reports as 2150 ms. For starts at 10.0 and 12.3, the gap of 2.3 exceeds the
                    // limit. The loop does not stop at the first offender, so every gap that is
                    // too long adds its own mapping entry.
                    if (timeDiff > 2.150)
                    {
                        itest1.UpdateTestResult(TestResult.Invalid);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, XCEAftrControlStable[i].GlobalPktIndex, prevTime, currTime, $"XCE packet interval time is more than 2150 mS");
                    }
                }
            }
        }
        /// <summary>
        /// To calculate final Vrect value and update the final test result
        /// </summary>
        /// <param name="itest1">Test result of TR1</param>
        /// <param name="ModeXCAP">MODECAP packets</param>
        /// <param name="VrectFromPLA2">Vrect value captured by PLA2</param>
        /// <param name="tolerance">Tolerance difference between Vrect value in XCE packets and MODECAP packets</param>
        private void CalculateFinalVrect(QITestResult itest1, QIMsg ModeXCAP, double VrectFromPLA2, double tolerance)
        {
            // Only a response typed PowerModeExtCapabilities is graded. Any other type is marked
            // Invalid and mapped with its packet.
            if (ModeXCAP.msgType != MsgType.PowerModeExtCapabilities)
            {
                itest1.UpdateTestResult(TestResult.Invalid);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, ModeXCAP, $"TPR did not received Power Modes Extended Capabilities packet");
            }
            else
            {
                string finaldesc = "";
                // The reference is the decoded HPM_VOLTAGE_REF_ANTENNA element of the extended
                // capabilities response.
                double HPMVoltageRefAntennaHigh = ModeXCAP.iMsgElements.GetMsgElement(MsgDecodedEnum.HPM_VOLTAGE_REF_ANTENNA).DecodedVal;
                // upperRange holds the reference minus the tolerance and LowerRange holds the
                // reference plus the tolerance, so the check below is an inclusive window. For a
                // reference of 12.0, a reading of 12.03 passes and 12.07 fails.
                double upperRange = HPMVoltageRefAntennaHigh - tolerance;
                double LowerRange = HPMVoltageRefAntennaHigh + tolerance;
                if (VrectFromPLA2 >= upperRange && VrectFromPLA2 <= LowerRange)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    finaldesc = "Measured Vrect is approximately equal to HPM Voltage Ref0 value from MODEXCAP response";
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    finaldesc = "Measured Vrect is not approximately equal to HPM Voltage Ref0 value from MODEXCAP response";
                }
                // The description always states both values, followed by the verdict text.
                itest1.UpdateTestDesc(string.Format("Measured Vrect is {0}V \n", VrectFromPLA2) +
                string.Format("HPM Voltage Ref0 value from MODEXCAP response is {0}V. \n", HPMVoltageRefAntennaHigh) + finaldesc);
            }
        }
        /// <summary>
        /// To verify active mode is high power mode
        /// </summary>
        /// <param name="ModeXCAP">MODECAP packets</param>
        /// <param name="itest2">Test result of TR2</param>
        private void verifyActiveMode(QIMsg ModeXCAP, QITestResult itest2)
        {
            // Only a response typed PowerModeChangeRequest goes on to the power mode check. Any
            // other type fails TR2.
            if (ModeXCAP.msgType == MsgType.PowerModeChangeRequest)
            {
                verifyTestResult(ModeXCAP, itest2);
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ModeXCAP, $"MODECAP response not received for TPR's GET[PTx Power Modes Capabilities] packet");
            }
        }
        /// <summary>
        /// To update the final test result
        /// </summary>
        /// <param name="ModeXCAP">MODECAP packets</param>
        /// <param name="itest2">Test result of TR2</param>
        private void verifyTestResult(QIMsg ModeXCAP, QITestResult itest2)
        {
            // Reads the POWER_MODE element of the response. PASS needs a decoded value of exactly
            // 3, and any other value fails.
            QIMsgElement Ren = ModeXCAP.iMsgElements.GetMsgElement(MsgDecodedEnum.POWER_MODE);
            if (Ren.DecodedVal == 3)
                itest2.UpdateTestResult(TestResult.PASS);
            else
                itest2.UpdateTestResult(TestResult.FAIL);
            // The description shows the element's own text and is written for both outcomes.
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ModeXCAP, $@"Received MODECAP data packet is with {Ren.ElementDes} : Expected ActiveMainMode = High Power Mode");
        }
    }
}
