/*
 * Runs MPP case 13, in which the tester injects a malformed packet chosen by the subtest ID, and
 * checks that the device under test then removes power. The byte list from
 * illegalPacketConfigurationBasedOnEnum is built twice from testCase.TestCaseEnum. ExecuteTestcase
 * sends it to the tester before starting the case, and ValidateSubtest derives the expected
 * message type from the same bytes, so the two stay in step. ValidateSubtest follows the phases
 * from an MPP ping phase to the phase holding the injected packet type, then to a shutdown phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    /// <summary>
    /// ExecuteTestcase must run before ValidateTest, and testCase must be set before either.
    /// ValidateTest grades only the first capture.
    /// </summary>
    public class TD_1_10_4_13_MPP_PTX_CPX_POW_ILLEGAL_PACKET : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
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

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_1_10_4_13_MPP_PTX_CPX_POW_ILLEGAL_PACKET()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The service is stopped on both the selected and the unselected path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);//<0xDF> = 1101.1111 binary 

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.aReferenceA11;
                // Earlier case state is cleared before the illegal packet is configured, so the
                // new configuration is the one in force when case 13 starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                // The byte list sent here comes from the same subtest mapping that ValidateSubtest
                // uses to decide what to look for.
                ObjComm.objTester.ObjTesterAPI.illegelPacketwithTiming(0, illegalPacketConfigurationBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum)), false);

                // Starts case 13 only after the illegal packet is configured, then issues the same
                // coil and power-transfer prompts as the other power-transfer cases.
                ObjComm.startTestCase_MPP(13, coilType, MPP_TestCase_Phase. Power_Transfer_Phase, false, true, null);

                ObjComm.Pol_UserInteractions(TestAction.SetCouplingCoilA11, CoilType.aReferenceA11, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartPowerTransfer, coilType, true, true, false);

                // The message snapshot is taken only after this wait.
                ObjComm.waitforvalidMsgs(10, 300,ObjComm.iFWmsupdateCount, new StatusMessage());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, coilType));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return bResult;
        }

        public bool ValidateTest()
        {
            bool bResult = false;
            // With no capture, the case is marked run incomplete; otherwise the first capture is
            // graded.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TestRunIncomplete);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify setup and rerun.");
            }
            return bResult;
        }

        /// <summary>
        /// Sub-results are added only as far as the ping, injected-packet and shutdown searches
        /// succeed.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bResult = false;
            try
            {
              
             List<byte> expectedIllegelPkt =   illegalPacketConfigurationBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
            // A leading 0x00 is the fallback for an unmapped subtest ID, so no sub-result is added
            // in that case.
            if (expectedIllegelPkt[0] != 0x00)
            {

                    QITestResult objTestResult1 = new QITestResult("TD_1_10_4_13 : Verify DUT proceeds to full MPP mode", 1);
                    MsgType expectedMsgType;
                    // A leading 0x81 pair maps to the XID packet type. Any other list casts its
                    // first byte to MsgType; for example, subtest 5 gives VendorSpecificXIDPacket
                    // and subtest 0 gives (MsgType)0x03.
                    if (expectedIllegelPkt[0] == 0x81 && expectedIllegelPkt[1] == 0x81)
                      expectedMsgType = MsgType.VendorSpecificXIDPacket;
                    else
                        expectedMsgType = (MsgType)expectedIllegelPkt[0];


                    QITestResult objTestResult2 = new QITestResult("TD_1_10_4_13 : Verify-" + expectedMsgType + " illegal data packet", 2);
                    QITestResult objTestResult3 = new QITestResult("TD_1_10_4_13 : Verify DUT removed power signal", 3);
                    QITestResult objTestResult4 = new QITestResult("TD_1_10_4_13 : Verify Tterminate", 3);

                    // When the helper maps the packet type to the renegotiation phase, none of the
                    // checks below run.
                    Phase_Type expectedPhase = ObjComm.obj_MPPhelper.expectedPhaseBasedOnIllegal(expectedMsgType);

                    if (expectedPhase!= Phase_Type.Renegotiation_phase)
                    {
                        // The ping phase carrying MPPSER_0x12C8, searched from phase 0, is the
                        // anchor. Without it, only objTestResult1 is reported, as incomplete.
                        var BSUTpingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, 0, 0, MsgType.MPPSER_0x12C8, 0);

                        if (BSUTpingPhase != null)
                        {
                            // The phase must come after the ping phase and contain the expected
                            // packet type.
                            var EhpectedPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, expectedPhase, BSUTpingPhase.index, 0, expectedMsgType, 0);
                            if (EhpectedPhase != null)
                            {
                                var expectedPkts = EhpectedPhase.qIMsgs.FindAll(x => x.msgType == expectedMsgType);
                                if (expectedPkts.Count > 0)
                                {
                                    objTestResult2.UpdateTestResult(TestResult.PASS);

                                    // The first matching packet in that phase is the evidence that
                                    // the injected packet was sent.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(objTestResult2, expectedPkts[0]);
                                    testobj.AddTest(objTestResult2, true);

                                    // The shutdown phase must follow the injected-packet phase and
                                    // carry MPPSER_0xFE2. If it is missing, objTestResult3 is the
                                    // FAIL outcome.
                                    var shutDownPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.ShutDownPhase, EhpectedPhase.index, 0, MsgType.MPPSER_0xFE2, 0);
                                    if (shutDownPhase != null)
                                    {
                                        QIMsg MsgShutdown = shutDownPhase.qIMsgs.Find(x => x.msgType == MsgType.MPPSER_0xFE2);
                                        // The last expected-type packet starting before the
                                        // shutdown message is searched across all captured
                                        // messages, not only that phase.
                                        var lastExpectedPkt = QIPktData.qIMsgs.FindAll(x => x.msgType == expectedMsgType && x.dStartTime < MsgShutdown.dStartTime).Last();

                                        objTestResult3.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(objTestResult3, MsgShutdown, "DUT removed power signal after an illegal packet.");
                                        testobj.AddTest(objTestResult3, true);

                                        // T_terminate is measured from that last illegal packet to
                                        // the shutdown message, with isFail set to true.
                                        ObjComm.obj_MPPhelper.GetT_terminate(objTestResult4, MsgShutdown, lastExpectedPkt, isFail: true);
                                        testobj.AddTest(objTestResult4, true);
                                    }
                                    else
                                    {
                                        objTestResult3.UpdateTestResult(TestResult.FAIL);
                                        objTestResult3.UpdateTestDesc("BSUT did not remove power signal after an illegal packet");
                                        testobj.AddTest(objTestResult3, true);
                                    }

                                }
                                else
                                {
                                    objTestResult2.UpdateTestResult(TestResult.TestRunIncomplete);
                                    objTestResult2.UpdateTestDesc("Tester did not send illegal packet, verify setup and rerun.");
                                    testobj.AddTest(objTestResult2, true);
                                }
                               
                            }
                            else
                            {
                                objTestResult2.UpdateTestResult(TestResult.TestRunIncomplete);
                                objTestResult2.UpdateTestDesc("Tester did not send illegal packet, verify setup and rerun.");
                                testobj.AddTest(objTestResult2, true);
                            }
                        }
                        else
                        {
                            objTestResult1.UpdateTestResult(TestResult.TestRunIncomplete);
                            objTestResult1.UpdateTestDesc("BSUT did not enter MPP Power transfer phase, verify setup & rerun ");
                            testobj.AddTest(objTestResult1, true);
                        }
                }

            }
               

             }
             catch (Exception  exc)
             {
                 // A thrown exception is logged with the test id, and sub-results already added
                 // stay on testobj.
                 FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + exc);
             }
          
            return bResult;
        }

        /// <summary>
        /// Maps subtest IDs 0 to 7 to fixed byte lists. Any other ID yields the single byte 0x00,
        /// which ValidateSubtest treats as nothing to check.
        /// </summary>
        private List<byte> illegalPacketConfigurationBasedOnEnum(int testCaseID)
        {
            bool bResult = false;

            List<byte> illegelPackts = new List<byte>();
            if (testCaseID == 0)
            {
                illegelPackts.Add(0x03);
                illegelPackts.Add(0xFF); //Invalid check byte
            }
            else if (testCaseID == 1)
            {
                illegelPackts.Add(0x31);
                illegelPackts.Add(0xFF);
                illegelPackts.Add(0xFF);
                illegelPackts.Add(0xFF);

            }
            else if (testCaseID == 2)
            {
                illegelPackts.Add(0x04);

                illegelPackts.Add(0xFF); //Invalid check byte
            }
            else if (testCaseID == 3)
            {

                illegelPackts.Add(0x01); // signal strength 

                illegelPackts.Add(0xFF); // invalid check byte
            }

            else if (testCaseID == 4)
            {
                illegelPackts.Add(0x71);
                illegelPackts.Add(0x71);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);

            }
            else if (testCaseID == 5)
            {
                illegelPackts.Add(0x81);
                illegelPackts.Add(0x81);
                illegelPackts.Add(0xFE);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);
            }
            else if (testCaseID == 6)
            {
                illegelPackts.Add(0x06);
                illegelPackts.Add(0x06);

                illegelPackts.Add(0x10);
            }
            else if (testCaseID == 7)
            {
                illegelPackts.Add(0x51);
                illegelPackts.Add(0x51); 
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);
                illegelPackts.Add(0x10);

            }
            else
                illegelPackts.Add(0x00);


            // The list is never empty, so ValidateSubtest can always read index 0. Index 1 is read
            // only after index 0 equals 0x81, and the only list starting with 0x81 has more than
            // one byte.
            return illegelPackts;
        }
    }
}
