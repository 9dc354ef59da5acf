/*
 * Runs a power transfer phase test that captures tester traffic on the primary coil and checks the
 * spacing between consecutive RP8 received-power packets. ExecuteTestcase starts the service, runs
 * a start and stop user interaction, waits for the messages listed by AddStatusMsgs, and stores
 * the capture in qIvalidationhelpers. ValidateTest passes the first stored helper to
 * ValidateSubTest, which adds one sub-result per check to the test result object. ExecuteTestcase
 * has to run first, because ValidateTest reports an empty helper list as an equipment or procedure
 * error.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_RP8_003 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool validationStatus = false;
            #region Test Cdeclaration
            ObjComm.Start_Service(testCase.TestId);
            // The service is started and stopped in either case, but an unselected test case adds
            // nothing to qIvalidationhelpers.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(16);
                #region Test Execution

                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.Primary, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.Primary, true);

                // The wait is given a two-minute timing parameter and the status list from
                // AddStatusMsgs, which names the messages the operator is prompted about.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored with no compliance subtest for the primary coil, and
                // ValidateTest reads only the first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Primary));

                #endregion
            }
            ObjComm.Stop_Service(testCase.TestId);
            #endregion

            return validationStatus;
        }

        public override bool ValidateTest()
        {
            bool validationstatus = false;
            #region V_1_3 Validation

            if (qIvalidationhelpers.Count > 0)
            {
                validationstatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The value applied here is whatever TestResult holds after ValidateSubTest has
                // added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_EQUIP_PROC_ERROR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }
            #endregion
            return validationstatus;
        }


        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool valStatus = false;
            try
            {
                QITestResult PTTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult RP8Count = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP8 packet", 2);
                #region constraint-1: BSUT Transferring into PT phase
                // A null phase means no power transfer phase was found in the capture, so the test
                // fails and the RP8 checks are skipped.
                QIPhaseControl cQiPhase_pt = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (cQiPhase_pt != null)
                {
                    PTTest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(PTTest);
                    #region constraint-2 Verify T-received of RP8
                    // Intervals are measured in the order of this list, with each packet's start
                    // time subtracted from the next packet's start time.
                    List<QIMsg> m_z = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(cQiPhase_pt.qIMsgs, MsgType._8_bit_Received_Power);
                    if (m_z?.Count == 0)
                        RP8Count.UpdateTestDesc("Tester unable to send atleast 2 RP8 packet", -1);
                    else if (m_z?.Count == 1)
                        RP8Count.UpdateTestDesc("Tester sent " + m_z.Count + " RP8 packet", -1);
                    else
                        RP8Count.UpdateTestDesc("Tester sent " + m_z.Count + " RP8 packets", -1);

                    // At least two packets are needed to form one interval. With fewer, RP8Count
                    // is still marked PASS, with a note that T_received could not be measured.
                    if (m_z.Count >= 2)
                    {
                        RP8Count.UpdateTestResult(TestResult.Info);
                        // The summary result is tied to the first RP8 packet's index and timing.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(RP8Count, m_z.First().GlobalPktIndex, m_z.First().dStartTime, m_z.First().dStopTime);
                        qITest.AddTest(RP8Count);
                        double TReceived = 0;
                        int pktno = 1;
                        QITestResult RP8_NextPacket = default;
                        for (int i = 0; i < m_z.Count - 1; i++)
                        {
                            // For example, start times of 100.000 and 124.005 give 24.005, which
                            // passes. Both bounds are exclusive, so exactly 23.996 or 24.016
                            // fails.
                            TReceived = (m_z[i+1].dStartTime - m_z[i].dStartTime);
                            // The arguments are evaluated left to right, so pktno and then ++pktno
                            // label the first pair "1 & 2" and the next pair "2 & 3".
                            RP8_NextPacket = new QITestResult(string.Format("{0} : Verify T received for RP8 packets {1} & {2}", testCase.TestDetailsfromSpecVersion._testID, pktno,++pktno), 3);
                            if ((TReceived > 23.996) && TReceived < 24.016)
                            {
                                RP8_NextPacket.UpdateTestResult(TestResult.PASS);
                                RP8_NextPacket.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(m_z[i].dStartTime) + " is " + StaticHelpers.FormatTime(TReceived));
                            }
                            else
                            {
                                RP8_NextPacket.UpdateTestResult(TestResult.FAIL_EQUIP_PROC_ERROR);
                                RP8_NextPacket.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(m_z[i].dStartTime) + " is " + StaticHelpers.FormatTime(TReceived));
                            }

                            // Each interval result is indexed at the earlier packet and spans from
                            // its start to the later packet's stop.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(RP8_NextPacket, m_z[i].GlobalPktIndex, m_z[i].dStartTime, m_z[i + 1].dStopTime);
                            qITest.AddTest(RP8_NextPacket);
                        }
                    }
                    else
                    {
                        RP8Count.UpdateTestResult(TestResult.PASS);
                        RP8Count.UpdateTestDesc("Unable to measure Treceived between consecutive RP8 packets.");
                        qITest.AddTest(RP8Count);
                    }
                }
                else
                {
                    PTTest.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase..");
                    PTTest.UpdateTestResult(TestResult.FAIL_EQUIP_PROC_ERROR);
                    qITest.AddTest(PTTest);
                }
                #endregion
                #endregion
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and are not rethrown. Any sub-results
                // added before the exception stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Core, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return valStatus;
        }
        /// <summary>
        /// Builds two status entries, numbered 1 and 2: one for MsgType.ALL_AUTHFMSG and one for
        /// the RP8 packet. Each entry carries a text for when the message has been received and a
        /// text for when it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement SM1 = new StatusMessageElement(MsgType.ALL_AUTHFMSG, false, 1, MsgDecodedEnum._1112_BIT_CODING);
            SM1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            SM1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessageElements.Add(SM1);
            StatusMessageElement SM2 = new StatusMessageElement(MsgType._8_bit_Received_Power, false, 2, MsgDecodedEnum._1112_BIT_CODING);
            SM2.strReceivedExpData = "Tester sent RP8 data packet.";
            SM2.strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!";
            StatusMessageElements.Add(SM2);
            // The number of elements is passed along with the list.
            return new StatusMessage(StatusMessageElements, StatusMessageElements.Count);

        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}
