/*
 * Runs one tester case that sends a randomly chosen reserved packet on the primary coil and grades
 * the receiver's termination after it. ExecuteTestcase picks the packet type into randomPacket,
 * builds the bytes from it, starts the test, prompts coil placement and removal, waits on
 * AddStatusMsgs and stores the capture as a QIvalidationhelper. AddStatusMsgs and ValidateTest
 * both read randomPacket.First(), so they depend on ExecuteTestcase having chosen the type in the
 * same instance. ValidateTest grades the first stored helper into a packet sub-result and, when
 * the packet is found, a T_terminate sub-result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using System.IO.Compression;
using TelbeTix;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be set before ExecuteTestcase or ValidateTest, since both dereference it
    /// unchecked.
    /// </summary>
    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_045 : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Gets one helper per selected run; only index 0 is graded.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Shared between ExecuteTestcase, AddStatusMsgs and ValidateTest; it stays empty until a
        /// selected run fills it, and First() on an empty list throws InvalidOperationException.
        /// </summary>
        List<MsgType> randomPacket = new List<MsgType>();

        /// <summary>
        /// constrcutor
        /// </summary>
        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_045()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty and non-null so ExecuteTestcase can append to it.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bTestRun = false;


            // The service is started and later stopped regardless of selection; only a selected
            // case chooses and sends a packet.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> bytes = new List<byte>();
                // Each selected run draws a fresh type, replacing the previous one; if the call
                // returned an empty list, the First() below would throw.
                randomPacket = ObjComm.objhelper.getRandomReservedPacket(1);
                // The MsgType value cast to byte is the first byte, and the same value feeds
                // UpdatePayload; for example a type valued 200 gives 200 followed by
                // UpdatePayload(200).
                bytes.Add((byte)randomPacket.First());
                bytes.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomPacket.First()));
                ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.PTx_CPC, false, true, bytes, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.Primary, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.Primary, true);
                // AddStatusMsgs is evaluated here, after randomPacket is set, so its First()
                // succeeds; the capture is read only once the wait ends.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PRx_am, CoilType.Primary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bTestRun;
        }

        public bool ValidateTest()
        {
            bool bValidation = false;
            // A helper exists only after a selected run, which also guarantees randomPacket is
            // filled before the inner overload reads it.
            if (qIvalidationhelpers.Count > 0)
            {
                bValidation = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_RUN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bValidation;
        }

        /// <summary>
        /// Grades one helper into qITest; exceptions are logged with the test id and swallowed, so
        /// earlier sub-results remain.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try
            {
                QITestResult qITestRes_TestIllegalidpacket;
                QITestResult qITestRes_TestCheckingTerminate;

                qITestRes_TestIllegalidpacket = new QITestResult("TD_8_2_2 : Verify Reserved packet", 1);
                qITestRes_TestCheckingTerminate = new QITestResult("TD_8_2_2 : Measure T_terminate");
                double terminate_time = 0.0;
                QIPhaseControl Qi_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (Qi_phase != null)
                {
                    // The phase is searched for the randomly chosen type, so validation must run
                    // on the instance that executed the case.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Qi_phase, randomPacket.First());
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestRes_TestIllegalidpacket, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITestRes_TestIllegalidpacket.UpdateTestResult(TestResult.PASS);
                        qITestRes_TestIllegalidpacket.UpdateTestDesc("Tester sent Reserved packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.uSec));
                        qITest.AddTest(qITestRes_TestIllegalidpacket, true);


                        // First Vcoil assertion strictly after the packet's start, or null; when
                        // present, T_terminate comes from coil voltage.
                        AssersionMsg AssersionMsg_Vcoil = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VcoilAssertion && x.dStartTime > Illegal_pkt.dStartTime);
                        if (AssersionMsg_Vcoil != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestRes_TestCheckingTerminate, AssersionMsg_Vcoil, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback reference is the first later power control message; with
                            // neither, the timing sub-result is FAIL.
                            QIMsg QiResponse_TxPC = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.QIPowerControlMsg && x.dStartTime > Illegal_pkt.dStartTime);
                            if (QiResponse_TxPC != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITestRes_TestCheckingTerminate, QiResponse_TxPC, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                qITestRes_TestCheckingTerminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITestRes_TestCheckingTerminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(qITestRes_TestCheckingTerminate, true);
                    }
                    else
                    {
                        // A packet absent from the phase is NOT_RUN, and T_terminate is not added.
                        qITestRes_TestIllegalidpacket.UpdateTestResult(TestResult.NOT_RUN);
                        qITestRes_TestIllegalidpacket.UpdateTestDesc("Tester unable to send Reserved packet,Verify the setup and rerun");
                        qITest.AddTest(qITestRes_TestIllegalidpacket, true);
                    }
                }
                else
                {
                    // With no power transfer phase, the packet sub-result is graded using the
                    // length derived from the chosen type, without a T_terminate sub-result.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITestRes_TestIllegalidpacket, qIvalidationhelper, randomPacket.First().GetMsgLengthfromEnum());
                    qITest.AddTest(qITestRes_TestIllegalidpacket, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bResult;
        }

        /// <summary>
        /// Builds one status element for the chosen type as a transmitted packet; calling this
        /// before randomPacket is filled throws from First().
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lStatusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement _statusMsgElement = new StatusMessageElement(randomPacket.First(), false, 1, MsgDecodedEnum.TrasmittedPkt);
            _statusMsgElement.strReceivedExpData = "Tester sent Reserved packet.";
            _statusMsgElement.strNotreceivedExpData = "Tester yet to send Reserved packet, please adjust the coil!";
            lStatusMsgElements.Add(_statusMsgElement);
            return new StatusMessage(lStatusMsgElements, 1);
        }
    }
}
