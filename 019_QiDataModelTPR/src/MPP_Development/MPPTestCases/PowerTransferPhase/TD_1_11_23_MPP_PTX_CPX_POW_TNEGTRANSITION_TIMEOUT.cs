/*
 * Checks a power transfer run in which the device must stop power within a window that opens at a
 * renegotiation Configuration Extended packet. ExecuteTestcase adds one message capture to
 * qIvalidationhelpers, and ValidateTest grades the first entry through ValidateSubtest.
 * ValidateSubtest locates phases in sequence: S1 identification, negotiation, renegotiation, the
 * negotiation that follows it, and termination. Each lookup is given the index of the phase found
 * before it, so a missing phase ends the chain with a single setup error or fail. When the full
 * chain is present, it measures the gap from the Configuration Extended packet to End Power
 * Transfer and passes it only between 1.8 and 2.0 seconds.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_11_23_MPP_PTX_CPX_POW_TNEGTRANSITION_TIMEOUT : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        /// <summary>
        /// Backing fields for the three properties. _qivalidation receives the capture that
        /// ExecuteTestcase adds, and ValidateTest checks its Count.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_11_23_MPP_PTX_CPX_POW_TNEGTRANSITION_TIMEOUT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty, so ValidateTest falls into its setup error branch until
            // ExecuteTestcase adds a capture.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool isExecuted = false;
            // The service is started and stopped whether or not the test is selected. Only a
            // selected test adds a capture, so an unselected one ends as a setup error in
            // ValidateTest.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.AD12;
                // Starts the MPP case with number 10 in the power transfer phase for an AD12 coil.
                // The operator is then prompted to configure and place the device before the tool
                // waits for valid messages.
                ObjComm.startTestCase_MPP(10, coilType, MPP_TestCase_Phase.Power_Transfer_Phase);
                ObjComm.Pol_UserInteractions(TestAction.ConfigureDUT, CoilType.ConfigureDUT);
                ObjComm.Pol_UserInteractions(TestAction.PlaceDUT, coilType);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The whole capture becomes one helper. ValidateSubtest later reads both its phase
                // list (QIPhaseControl) and its flat message list (qIMsgs).
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return isExecuted;
        }
        public bool ValidateTest()
        {
            bool isValidate = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded. The subresults are added to TestResultObject
                // before its own TestResult is passed back to UpdateTestResult.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SetupError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return isValidate;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isValidate = false;
            // Seven subresults are built up front, but only those passed to AddTest appear in the
            // report. tR_NegoPhase can be added from several branches below.
            QITestResult tR_360KHz_ID_pkt = new QITestResult("TD_1_11_23 : Verify 360KHz ID_Packet", 1);
            QITestResult tR_360KHz_XID_pkt = new QITestResult("TD_1_11_23 : Verify 360KHz XID_Packet", 2);
            QITestResult tR_360KHz_PCH_pkt = new QITestResult("TD_1_11_23 : Verify 360KHz PCH Packet", 3);
            QITestResult tR_PowerTransferPhase = new QITestResult("TD_1_11_23 : Verify PT Phase", 4);
            QITestResult tR_RenegoPhase = new QITestResult("TD_1_11_23 : Verify Renegotiation Phase", 5);
            QITestResult tR_NegoPhase = new QITestResult("TD_1_11_23 : Verify Negotiation Phase", 5);
            QITestResult tR_tnegtransitiontimeout = new QITestResult("TD_1_11_23 : Verify Tnegtransitiontimeout", 6);
            try
            {
                // The S1 phase is searched from index 0 and identified by an Extended
                // Identification packet. Its index then anchors the negotiation lookup further
                // down.
                QIPhaseControl S1QIPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.S1_Phase, 0, 0, MsgType.Extended_Identification, 1);
                if (S1QIPhase != null)
                {
                    // The last Identification packet is looked up by its IDPktOpFreq element with
                    // 2f. When it is found, the helper's verdict is added only if it set
                    // SetupError, so a passing ID check adds nothing to the report.
                    QIMsg ID_pkt = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(S1QIPhase.qIMsgs, MsgType.Identification, MsgDecodedEnum.IDPktOpFreq, 2f);
                    if (ID_pkt != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(tR_360KHz_ID_pkt, ID_pkt, 2);
                        if (tR_360KHz_ID_pkt.TestResult == TestResult.SetupError) testobj.AddTest(tR_360KHz_ID_pkt);
                    }
                    else
                    {
                        tR_360KHz_ID_pkt.UpdateTestDesc("360KHZ ID packet was not found, verify & rerun");
                        tR_360KHz_ID_pkt.UpdateTestResult(TestResult.SetupError);
                        testobj.AddTest(tR_360KHz_ID_pkt);
                    }

                    // The XID packet is handled the same way: it is looked up by
                    // XIDPktTotalXIDCount with 254f, and the helper's result is added only when it
                    // is a setup error.
                    QIMsg XID_pkt = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(S1QIPhase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.XIDPktTotalXIDCount, 254f);
                    if (XID_pkt != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(tR_360KHz_XID_pkt, XID_pkt, 254, 1);
                        if (tR_360KHz_XID_pkt.TestResult == TestResult.SetupError) testobj.AddTest(tR_360KHz_XID_pkt);
                    }
                    else
                    {
                        tR_360KHz_XID_pkt.UpdateTestDesc("360KHZ XID packet was not found, verify & rerun");
                        tR_360KHz_XID_pkt.UpdateTestResult(TestResult.SetupError);
                        testobj.AddTest(tR_360KHz_XID_pkt);
                    }

                    // The PCH packet is checked for presence only. Finding it adds no subresult,
                    // and missing it adds a setup error without stopping the chain.
                    QIMsg PCH_pkt = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(S1QIPhase.qIMsgs, MsgType.PowerControlHold, MsgDecodedEnum.PCHManufReserved);
                    if (PCH_pkt == null)
                    {
                        tR_360KHz_PCH_pkt.UpdateTestResult(TestResult.SetupError);
                        tR_360KHz_PCH_pkt.UpdateTestDesc("PCH packet was not found in 360KHz Sequence , verify & rerun");
                        testobj.AddTest(tR_360KHz_PCH_pkt);
                    }

                    // The negotiation lookup starts at S1QIPhase.index. A missing negotiation
                    // phase is reported on tR_PowerTransferPhase.
                    QIPhaseControl psnNegotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, S1QIPhase.index, 0, MsgType.Signal_Strength);
                    if (psnNegotiation != null)
                    {
                        // A signal strength between -3 and 3 inclusive means power settled; the
                        // renegotiation path runs only then, and no such packet is a setup error.
                        QIMsg SSEcapend = psnNegotiation.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SSSigStrength).DecodedVal <= 3 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SSSigStrength).DecodedVal >= -3);
                        if (SSEcapend != null)
                        {
                            // The renegotiation phase is found from the negotiation index by its
                            // ConfigExtended packet. Its absence is a setup error on
                            // tR_PowerTransferPhase.
                            QIPhaseControl Renegotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Re_negotiation, psnNegotiation.index, 0, MsgType.ConfigExtended);
                            if (Renegotiation != null)
                            {
                                // The first ConfigExtended in the renegotiation is both the packet
                                // whose response is checked and the start point of the timeout
                                // measurement. Its response is searched across the whole capture,
                                // not only the phase.
                                QIMsg ConfigExtended = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Renegotiation, MsgType.ConfigExtended, 1);
                                QIMsg ACK = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.qIMsgs, ConfigExtended, MsgDecodedEnum.LGD);
                                if (ACK != null)
                                {
                                    tR_RenegoPhase.UpdateTestResult(TestResult.PASS);
                                    testobj.AddTest(tR_RenegoPhase);
                                    // The negotiation after renegotiation is found from
                                    // Renegotiation.index by an FSK load modulation packet. Within
                                    // it, a Report and then a RampMsg must each have a response,
                                    // and both responses are searched in Nego's own messages.
                                    QIPhaseControl Nego = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.postReneogiation, Renegotiation.index, 0, MsgType.LoadModulationPacket_FSK);
                                    if (Nego != null)
                                    {
                                        QIMsg ReportPkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Nego, MsgType.Report, 1);
                                        if (ReportPkt != null)
                                        {
                                            // Adds the mapping for the Report packet to
                                            // tR_RenegoPhase after that subresult has already been
                                            // marked PASS and added.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tR_RenegoPhase, ReportPkt, "Report packet sent by TPR ");
                                            QIMsg TPRreportAck = ObjComm.obj_MPPhelper.GetQImessageResponse(Nego.qIMsgs, ReportPkt, MsgDecodedEnum.LGD);
                                            if (TPRreportAck != null)
                                            {
                                                QIMsg TPRECAP = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Nego, MsgType.RampMsg, 1);
                                                if (TPRECAP != null)
                                                {
                                                    QIMsg TPRECAPAck = ObjComm.obj_MPPhelper.GetQImessageResponse(Nego.qIMsgs, TPRECAP, MsgDecodedEnum.LGD);
                                                    if (TPRECAPAck != null)
                                                    {
                                                        tR_NegoPhase.UpdateTestResult(TestResult.PASS);
                                                        testobj.AddTest(tR_NegoPhase);
                                                        // The termination and power phase lookups both start
                                                        // from Nego.index. A termination with no power phase
                                                        // after Nego passes. Finding a power phase fails,
                                                        // and a missing termination also fails.
                                                        QIPhaseControl temination = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Termination, Nego.index, 0, MsgType.End_Power_Transfer);
                                                        if (temination != null)
                                                        {
                                                            QIPhaseControl Power = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PowerPhase, Nego.index, 0, MsgType.PowerTransferPacket);
                                                            if (Power == null)
                                                            {
                                                                tR_NegoPhase.UpdateTestResult(TestResult.PASS);
                                                                testobj.AddTest(tR_NegoPhase);
                                                                // The first End_Power_Transfer message in the
                                                                // termination phase is where the measured interval
                                                                // ends.
                                                                QIMsg EPToptional = temination.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer);
                                                                // The gap is the EPT start minus the ConfigExtended
                                                                // stop, less 28 µs. Example: ConfigExtended stops at
                                                                // 5.000000 s and EPT starts at 6.900028 s, giving
                                                                // 6.900028 - 5.000000 - 0.000028 = 1.9, which is
                                                                // inside the inclusive 1.8 to 2.0 range and passes.
                                                                // A value of 1.79 or 2.01 fails.
                                                                var Negotiationresendtimeout = EPToptional.dStartTime - ConfigExtended.dStopTime - 28 * 0.000001;
                                                                if (Negotiationresendtimeout >= 1.8 && Negotiationresendtimeout <= 2.0) tR_tnegtransitiontimeout.UpdateTestResult(TestResult.PASS);
                                                                else tR_tnegtransitiontimeout.UpdateTestResult(TestResult.FAIL);
                                                                // The description adds the 28 µs back, so it shows
                                                                // the raw gap, 1900.028 ms in the example, rather
                                                                // than the graded value. The mapping records the
                                                                // ConfigExtended packet index together with both
                                                                // timestamps.
                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tR_tnegtransitiontimeout, ConfigExtended.GlobalPktIndex, ConfigExtended.dStopTime, EPToptional.dStartTime, " Measured Tnegtransitiontimeout is " + StaticHelpers.FormatTime(Negotiationresendtimeout + 28 * 0.000001, Units.MILLI));
                                                                testobj.AddTest(tR_tnegtransitiontimeout);
                                                            }
                                                            else
                                                            {
                                                                tR_NegoPhase.UpdateTestResult(TestResult.FAIL);
                                                                tR_NegoPhase.UpdateTestDesc("MPP Power Transfer phase was found ");
                                                                testobj.AddTest(tR_NegoPhase);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            tR_NegoPhase.UpdateTestResult(TestResult.FAIL);
                                                            tR_NegoPhase.UpdateTestDesc("Power signal removed after ECAP ");
                                                            testobj.AddTest(tR_NegoPhase);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        tR_NegoPhase.UpdateTestResult(TestResult.SetupError);
                                                        tR_NegoPhase.UpdateTestDesc("ACK Response not found for TPR ECAP packet, verify & rerun");
                                                        testobj.AddTest(tR_NegoPhase);
                                                    }
                                                }
                                                else
                                                {
                                                    tR_NegoPhase.UpdateTestResult(TestResult.SetupError);
                                                    tR_NegoPhase.UpdateTestDesc(" ECAP packet was not found , verify & rerun");
                                                    testobj.AddTest(tR_NegoPhase);
                                                }
                                            }
                                            else
                                            {
                                                tR_NegoPhase.UpdateTestResult(TestResult.SetupError);
                                                tR_NegoPhase.UpdateTestDesc("ACK Response not found for TPR Report packet, verify & rerun");
                                                testobj.AddTest(tR_NegoPhase);
                                            }
                                        }
                                        else
                                        {
                                            tR_NegoPhase.UpdateTestResult(TestResult.SetupError);
                                            tR_NegoPhase.UpdateTestDesc("Report packet was not found, verify & rerun");
                                            testobj.AddTest(tR_NegoPhase);
                                        }
                                    }
                                    else
                                    {
                                        tR_NegoPhase.UpdateTestResult(TestResult.SetupError);
                                        tR_NegoPhase.UpdateTestDesc("Negotiation Phase is missing, verify & rerun");
                                        testobj.AddTest(tR_NegoPhase);
                                    }
                                }
                                else
                                {
                                    tR_RenegoPhase.UpdateTestResult(TestResult.SetupError);
                                    tR_RenegoPhase.UpdateTestDesc("Renego response packet is missing, verify & rerun");
                                    testobj.AddTest(tR_RenegoPhase);
                                }
                            }
                            else
                            {
                                tR_PowerTransferPhase.UpdateTestResult(TestResult.SetupError);
                                tR_PowerTransferPhase.UpdateTestDesc("Renegotiation phase is missing, verify & rerun");
                                testobj.AddTest(tR_PowerTransferPhase);
                            }
                        }
                        else
                        {
                            tR_PowerTransferPhase.UpdateTestDesc("Power not stabilized up to +-3 value , verify & rerun");
                            tR_PowerTransferPhase.UpdateTestResult(TestResult.SetupError);
                            testobj.AddTest(tR_PowerTransferPhase);
                        }
                    }
                    else
                    {
                        tR_PowerTransferPhase.UpdateTestDesc("powert Transfer Phase was not found, verify & rerun");
                        tR_PowerTransferPhase.UpdateTestResult(TestResult.SetupError);
                        testobj.AddTest(tR_PowerTransferPhase);
                    }
                }
                else
                {
                    tR_360KHz_ID_pkt.UpdateTestDesc("360KHZ ID phase was not found, verify & rerun");
                    tR_360KHz_ID_pkt.UpdateTestResult(TestResult.SetupError);
                    testobj.AddTest(tR_360KHz_ID_pkt);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level and not rethrown. Subresults already added
                // to testobj stay, and ValidateTest still reapplies the overall result afterwards.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> " + "ValidateSubtest()" + ex);
            }

            return isValidate;
        }
    }

}
