/*
 * Runs an MPP negotiation test on an A31 coil, then grades the captured traffic in up to five
 * subtests: identification fields, extended identification fields, a GET request for the PTx XID
 * and its response, re-entry into the ping phase, and the bit length of the MPP-ACK FSK response
 * that follows. ExecuteTestcase drives the tester between Start_Service and Stop_Service and
 * stores one QIvalidationhelper built from the updated messages. ValidateTest must run after it
 * and hands the first stored helper to ValidateSubtest. ValidateSubtest walks the captured phases
 * in order, and from the ping phase on each found phase's index anchors the search for the next.
 * Each subtest that is reached is added to the parent QITestResult.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Numerics;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_11_MPP_PTX_CPX_NEG_PING_REENTRY_FSK_02 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled only by ExecuteTestcase; ValidateTest reads element 0 alone, so a second run
        /// appends a capture that validation never looks at.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

       public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_1_11_11_MPP_PTX_CPX_NEG_PING_REENTRY_FSK_02()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// The tester is driven only when the case is selected, but Start_Service and Stop_Service
        /// bracket the call either way; an unselected run adds no helper, so ValidateTest later
        /// reports NA.
        /// </summary>
        public bool ExecuteTestcase()
        {
            var ret = false;

            ObjComm.Start_Service(testCase.TestId);
           
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.A31;

                // The tester case is started before the connect and place prompts, and the capture
                // taken below covers what happens after them.
                ObjComm.startTestCase_MPP(Convert.ToByte(MPPProtocol.MPP_PTx_CPx_Negotiation), coilType, (MPP_TestCase_Phase)MPP_TestCase_Phase.Normal_MPP, true, true, null, 1);
                ObjComm.Pol_UserInteractions(TestAction.Connect, Config.PsType, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Place, coilType, true, true);               
                // Waits on the tester's message updates, counted from the current
                // iFWmsupdateCount; the messages are taken for validation only after this returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Pos, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }
        public bool ValidateTest()
        {
            bool ret = false;
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-submits the parent's own result after ValidateSubtest has added its subtests
                // to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when no capture was stored, for example when the case was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }
        /// <summary>
        /// START: TD_1_11_11
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            try
            {
                // All five results are built up front with their ordinal numbers, but each is
                // added to testobj only if its branch is reached, so a missing early phase leaves
                // later subtests out of the report entirely.
                var XID_Packet = new QITestResult("TD_1_11_11 : Verify Major and Minor,Ext field", 1);
                var ExtXID_Packet = new QITestResult("TD_1_11_11 : Verify XID selector,Restricted bit", 2);
                var XID_Req_Packet = new QITestResult("TD_1_11_11 : Verify GET request PTx XID and its response", 3);
                var Reentry_Ping = new QITestResult("TD_1_11_11 : Verify BSUT entering ping phase", 4);
                var MPP_ACK_FSK = new QITestResult("TD_1_11_11 : Verify MPP 512 cycle", 5);

                // The identification and configuration phase is searched from index 0; if it is
                // absent, only XID_Packet is reported, as NA.
                var Negotiation_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0);

                
                if (Negotiation_Phase != null) 
                {
                    var Identification_Packet = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Negotiation_Phase.qIMsgs, MsgType.Identification, MsgDecodedEnum.PTxIDPacket, -1);
                    if (Identification_Packet != null)
                    {
                        // The helper writes its verdict into XID_Packet, which is added below
                        // whether or not the packet was found.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(XID_Packet, Identification_Packet, 2, 0, -1, 1, -1, -1);

                    }
                    else
                    {
                        XID_Packet.UpdateTestResult(TestResult.NA);
                        XID_Packet.UpdateTestDesc("Identification packet was not found, Verify setup and rerun");
                    }
                    testobj.AddTest(XID_Packet);
                    // A missing extended identification packet is reported NA but does not stop
                    // the negotiation checks that follow.
                    var Extended_Identification_Packet = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Negotiation_Phase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.PTxExtendedID, -1);
                    if (Extended_Identification_Packet != null)
                    {
                        ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(ExtXID_Packet, Extended_Identification_Packet, 254, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                    }
                    else
                    {
                        ExtXID_Packet.UpdateTestResult(TestResult.NA);
                        ExtXID_Packet.UpdateTestDesc("XID Packet not sent, Verify setup and rerun");
                    }
                    testobj.AddTest(ExtXID_Packet);

                    // The negotiation phase is also searched from index 0; if it is missing,
                    // XID_Req_Packet is reported NA and neither Reentry_Ping nor MPP_ACK_FSK is
                    // added.
                    var Reentry_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0);

                    if (Reentry_Phase != null)
                    {
                        var XID_Req_Pkt = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(Reentry_Phase.qIMsgs,MsgType.Get_Request, MsgDecodedEnum.TXIDRequest, 0);

                        if (XID_Req_Pkt != null)
                        {
                            // Pairs the last XID GET request in the phase with its TXIDRespEPP
                            // response; both must be present for the request subtest to pass.
                            var XID_Request = ObjComm.obj_MPPhelper.GetQImessageResponse(Reentry_Phase.qIMsgs, XID_Req_Pkt, MsgDecodedEnum.TXIDRespEPP);

                            if (XID_Request != null)
                            {
                                XID_Req_Packet.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(XID_Req_Packet, XID_Request, $"Tester sent {XID_Request.msgType} at {XID_Request.dStartTime.FormatTime(Units.TimeMs)}");
                                testobj.AddTest(XID_Req_Packet);

                                // Reentry_Phase.index is passed so the ping phase is looked up
                                // relative to the negotiation phase just found; a missing ping
                                // phase is a FAIL, not NA.
                                var Ping_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, Reentry_Phase.index);
                                if (Ping_Phase != null)
                                {
                                    Reentry_Ping.UpdateTestResult(TestResult.PASS);
                                    // If the ping phase holds no messages, First() throws and the
                                    // catch block only logs it, so Reentry_Ping is not added.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Reentry_Ping, Ping_Phase.qIMsgs.First(), "BSUT entered Ping phase at " + Ping_Phase.qIMsgs.First().dStartTime.FormatTime(Units.TimeMs));
                                    testobj.AddTest(Reentry_Ping);

                                    // The identification phase is looked up relative to the ping
                                    // phase's index, which ties the MPP-ACK check to the re-entry.
                                    var Identification_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Ping_Phase.index);

                                    if (Identification_Phase != null)
                                    {
                                        var MppWSTPS = ObjComm.obj_MPPhelper.GetQImessageResponse(Identification_Phase.qIMsgs, MsgType.MPP_ACK, 0);

                                        if (MppWSTPS != null)
                                        {
                                            // Only a response of type MPP_FSK_REQ is timed; a
                                            // response of any other type is reported NA.
                                            if (MppWSTPS.msgType == MsgType.MPP_FSK_REQ)
                                            {
                                                // This PASS is provisional: the range check below
                                                // overwrites it with PASS or FAIL.
                                                MPP_ACK_FSK.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPP_ACK_FSK, MppWSTPS, "PTx sent MPP-ACK response at " + MppWSTPS.dStartTime.FormatTime(Units.MICRO));
                                                // The measured duration of the response is the stop
                                                // time minus the start time.
                                                double iFskDuration = ((MppWSTPS.dStopTime - MppWSTPS.dStartTime));
                                                double bitFactor = 0.0078125;
                                                // Example: a duration of 0.028 gives 0.028 /
                                                // 0.0078125 = 3.584, divided by 7 is 0.512, times
                                                // 1000 is 512 bit cycles.
                                                double bitCycles = iFskDuration / bitFactor / 7 * 1000;

                                                // The inclusive window 490 to 534 corresponds to
                                                // durations of about 0.0268 to 0.0292; a duration of
                                                // 0.030 gives about 548.6 and fails.
                                                if (bitCycles >= 490 && bitCycles <= 534)
                                                {
                                                    MPP_ACK_FSK.UpdateTestResult(TestResult.PASS);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPP_ACK_FSK, MppWSTPS, "Measured one bit length in the MPP-ACK response is in 512 range");
                                                }
                                                else
                                                {
                                                    MPP_ACK_FSK.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPP_ACK_FSK, MppWSTPS, "Measured one bit length in the MPP-ACK response is not in 512 range");
                                                }
                                                testobj.AddTest(MPP_ACK_FSK);
                                            }
                                            else
                                            {
                                                MPP_ACK_FSK.UpdateTestResult(TestResult.NA);
                                                MPP_ACK_FSK.UpdateTestDesc("MPP-ACK response was not found, Verify setup and rerun");
                                                testobj.AddTest(MPP_ACK_FSK);
                                            }
                                        }
                                        else
                                        {
                                            MPP_ACK_FSK.UpdateTestResult(TestResult.NA);
                                            MPP_ACK_FSK.UpdateTestDesc("MPP ACK FSK response was not found, Verify setup and rerun");
                                            testobj.AddTest(MPP_ACK_FSK);
                                        }
                                    }
                                    else
                                    {
                                        MPP_ACK_FSK.UpdateTestResult(TestResult.NA);
                                        MPP_ACK_FSK.UpdateTestDesc("BSUT failed to enter Identification phase, unbale to verify MPP ACK FSK Pattern");
                                        testobj.AddTest(MPP_ACK_FSK);
                                    }
                                }
                                else
                                {
                                    Reentry_Ping.UpdateTestResult(TestResult.FAIL);
                                    Reentry_Ping.UpdateTestDesc("BSUT failed to enter Ping Phase, verify setup and rerun");
                                    testobj.AddTest(Reentry_Ping);
                                }
                            }
                            else
                            {
                                XID_Req_Packet.UpdateTestResult(TestResult.NA);
                                XID_Req_Packet.UpdateTestDesc("PTx failed to send response for GET Request PTx XID ");
                                testobj.AddTest(XID_Req_Packet);
                            }
                        }
                        else
                        {
                            XID_Req_Packet.UpdateTestResult(TestResult.NA);
                            XID_Req_Packet.UpdateTestDesc("GET Request PTX XID packet was not found, verify setup and rerun");
                            testobj.AddTest(XID_Req_Packet);
                        }
                    }
                    else
                    {
                        XID_Req_Packet.UpdateTestResult(TestResult.NA);
                        XID_Req_Packet.UpdateTestDesc("BSUT failed to enter Negotiation Phase, verify setup and rerun");
                        testobj.AddTest(XID_Req_Packet);
                    }
                }
                else
                {
                    XID_Packet.UpdateTestResult(TestResult.NA);
                    XID_Packet.UpdateTestDesc("Tester could not establish communication with BSUT");
                    testobj.AddTest(XID_Packet);
                }
            }
            catch (Exception ex)
            {
                // Subtests added before an exception stay in testobj; later ones are not added,
                // and the method still returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return ret;
        }
    }
}
