/*
 * Runs one capture session with a flat coil and then grades the captured Qi traffic.
 * ExecuteTestcase starts the tester service, prompts for coil placement and then for detach, and
 * waits until an End Power Transfer message is seen or the three-minute limit passes. It stores
 * the captured messages in qIvalidationhelpers. ValidateTest must run after it, because it reads
 * qIvalidationhelpers[0]. ValidateSubtest1 walks the phases in order (ping,
 * identification/configuration, power transfer, detect) and adds one QITestResult per check to the
 * case result.
 */
using System;
using QiDataResultsModel;
using AppFrameWork;
using System.Collections.Generic;
using LordeLix;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_5_5_Test_22 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one helper per capture and read by ValidateTest only at
        /// index 0. An empty list is what ValidateTest reports as an incomplete capture.
        /// </summary>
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

        public TD_5_3_5_5_Test_22()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Works only when the result object is marked selected; an unselected case adds no helper,
        /// so ValidateTest later takes its empty-list branch. It returns false on every path, and
        /// the outcome is kept in testCase.TestResultObject.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;

            if (testCase.TestResultObject.m_IsSelected)
            {
                string strMeasurementSteps = "Monitor Picoscope application and measure  𝑡endpower from the last edge in the End Power Transfer Packet to detach.," + Environment.NewLine + "Update Measured values.";
                ObjComm.Start_Service(testObj.TestId, null, false);

                ObjComm.StartTestCase(25, 1, CoilType.Flat_Coil, false, true, true);
                ObjComm.Pol_UserInteractions(TestAction.CoilPlaced, CoilType.Flat_Coil,true);

                ObjComm.WaitFor(500);

                ObjComm.Pol_UserInteractions(TestAction.CoilForDetach, CoilType.Flat_Coil,true);
                // Blocks until the status list from AddStatusMsgs is met or the three-minute
                // timing parameter runs out, whichever comes first.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored below even when skipped. ValidateTest therefore sees a
                // non-empty list and turns the SKIPPED result into INCOMPLETE instead of FAIL.
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                // Pairs whatever Getupdatedmsgs returns with the flat coil. ValidateSubtest1 uses
                // only its QIPhaseControl list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.FullComplianceTest_0, CoilType.Flat_Coil));
                ObjComm.Stop_Service(testObj.TestId, null);
            }
            return retVal;
        }

        /// <summary>
        /// Converts a skip into INCOMPLETE and otherwise grades the first capture. It reports FAIL
        /// with a re-run hint when nothing was stored, and it returns false on every path.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult testResult;
                testResult = testCase.TestResultObject;
                if (testResult.TestResult == TestResult.SKIPPED)
                    testResult.TestResult = TestResult.INCOMPLETE;
                else
                    ValidateSubtest1(testResult, qIvalidationhelpers[0]);

            }
            else
            {

                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);

            }

            return retVal;
        }

        #region Implementations

        /// <summary>
        /// Each phase lookup starts from the index of the phase found just before it, so the checks
        /// follow the real packet order. Ping comes first, then identification/configuration, then
        /// power transfer, then detect. Subtests are appended to testobj in the order they finish.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool retVal = false;

            QITestResult ping_40ms_result = new QITestResult("TD 5_3_5_5 : Initiate Tester message at 40mS after BSUT initiate Digital Ping", 1);
            QITestResult Prbl = new QITestResult("TD 5_3_5_5 : 11 bit Preamble checking", 2);
            QITestResult SS_First = new QITestResult("TD 5_3_5_5 : Signal strenth packet as first packet", 3);
            QITestResult Id_Pkt_Chk = new QITestResult("TD 5_3_5_5 : Verify Identification packet", 4);
            QITestResult Conf_Pkt_Chk = new QITestResult("TD 5_3_5_5 : Verify Configuration packet", 5);
            QITestResult Timing = new QITestResult("TD 5_3_5_5 : Verifying timing parameters Tstart between packets", 6);
            QITestResult EPP_Vrfy = new QITestResult("TD 5_3_5_5 : Verify End power transfer packet", 7);
            QITestResult TEndPower = new QITestResult("TD 5_3_5_5 : Measure Tendpower ", 8);
            QIMsg SigStrn_Pkt_Chk = null;
            QIMsg IdPkt_Chk = null;
            QIMsg ConfPkt_Chk = null;
            QIMsg EPPPkt_Chk = null;
            QIMsg EPPPkt_Det = null;
            // A null result means no power transfer phase was found. Only the else branch runs
            // then, and it records the failure on EPP_Vrfy.
            QIPhaseControl qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.PowerTransferPhase_6, 0, 1);
            if (qIPhase != null)
            {
                // Steps back from the power transfer phase to the digital ping phase before it.
                // The Signal Strength packet and the ping timing are both taken from that ping
                // phase.
                qIPhase = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.DIG_POW_PHASE_3, qIPhase.index);
                SigStrn_Pkt_Chk = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.SIG_STRENGTH_1);
                m_ObjComm.objhelper.ValidatepingPhase(ping_40ms_result, qIPhase, 40, 0.25);
                testobj.AddTest(ping_40ms_result, true);
                if (SigStrn_Pkt_Chk != null)
                    SS_First.UpdateTestResult(TestResult.PASS);
                else
                {
                    SS_First.UpdateTestResult(TestResult.FAIL);
                    SS_First.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", -1);
                }
                // Finds the identification/configuration phase after the ping phase. The preamble
                // check then expects 11 bits in it.
                qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.IDNT_CFG_PHASE_4, qIPhase.index, 0);
                m_ObjComm.objhelper.ValidatePreamble(Prbl, qIPhase, 11);
                testobj.AddTest(Prbl, true);

                List<MsgType> Exp_MsgType = new List<MsgType>() { MsgType.PROP_ID_113, MsgType.PROP_CFG_81 };
                // The ID and configuration packets are fetched and verified only when the phase
                // validation returns true. The Timing result is added either way.
                if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(Timing, qIPhase, Exp_MsgType, 15, false, 0.25))
                {
                    IdPkt_Chk = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.PROP_ID_113);
                    ConfPkt_Chk = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.PROP_CFG_81);
                    m_ObjComm.objhelper.VerifyIdentificationPacket(Id_Pkt_Chk, IdPkt_Chk);
                    m_ObjComm.objhelper.VerifyConfigurationPacket(Conf_Pkt_Chk, ConfPkt_Chk);
                    testobj.AddTest(Id_Pkt_Chk, true);
                    testobj.AddTest(Conf_Pkt_Chk, true);
                }
                testobj.AddTest(Timing, true);
                // Searches forward from the identification/configuration index for the power
                // transfer phase that holds the End Power Transfer packet.
                qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.PowerTransferPhase_6, qIPhase.index, 0);

                EPPPkt_Chk = m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.END_POW_TRANSFER_2);
                // EPP_Vrfy is filled in here and added to testobj.
                m_ObjComm.objhelper.VerifyEndPowerTransferPacket(EPP_Vrfy, EPPPkt_Chk);
                testobj.AddTest(EPP_Vrfy, true);

                qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.DET_PHASE_8, qIPhase.index, 0);
                EPPPkt_Det = qIPhase != null ? m_ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.PROP_DETECTED) : null;
                // Tendpower is the detect packet's stop time minus the EPT packet's stop time. For
                // example, 12.520 − 12.500 gives 0.020, which passes against 0.028, reported as 28
                // mS. The 0 fallback never reaches the comparison, because a missing packet fails
                // first.
                double val = (EPPPkt_Det != null && EPPPkt_Chk != null) ? EPPPkt_Det.dStopTime - EPPPkt_Chk.dStopTime : 0;
                if (EPPPkt_Det == null || EPPPkt_Chk == null)
                {
                    TEndPower.UpdateTestResult(TestResult.FAIL);
                    TEndPower.UpdateTestDesc("Could not find End Power Transfer packet or following detect, verify setup and re-run.", -1);
                }
                else if (val <= 0.028)
                {
                    TEndPower.UpdateTestResult(TestResult.PASS);
                    TEndPower.UpdateTestDesc("Measured Tendpower value is: " + StaticHelpers.FormatTime(val, Units.mS) + ", Limit : <=28mS", -1);
                }
                else
                {
                    TEndPower.UpdateTestResult(TestResult.FAIL);
                    TEndPower.UpdateTestDesc("Tendpower is greater than 28ms, measured value is " + StaticHelpers.FormatTime(val, Units.mS), -1);

                }
                testobj.AddTest(TEndPower, true);

            }
            else
            {
                // Without a power transfer phase, EPP_Vrfy is the only entry added to the result.
                EPP_Vrfy.UpdateTestResult(TestResult.FAIL);
                EPP_Vrfy.UpdateTestDesc("BSUT could not enter into Power Transfer Phase, Verify the setup and re-run again.", -1);
                testobj.AddTest(EPP_Vrfy, true);
            }

            return retVal;
        }
        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: one End Power Transfer element. Its
        /// texts are shown to the user while the wait is pending and once it is met.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var status = new List<StatusMessageElement>();
            status.Add(new StatusMessageElement(MsgType.END_POW_TRANSFER_2, false, 2, MsgDecodedEnum.Reserved, null)
            {
                strReceivedExpData = "Tester sent End_Power_Transfer Message",
                strNotreceivedExpData = "Tester yet to send End_Power_Transfer message, please adjust the coil !"
            });
            return new StatusMessage(status, 4);
        }
        #endregion
    }
}
