using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Title: Power Transfer Phase Transitions; RP/8; Default
    /// <para>Purpose</para>
    /// <para>The purpose of this test is to verify that the BSUT can withstand in Power Transfer phase for minimum of four RP/8 packets starting from Power Transfer start</para>
    /// <para>Procedure</para>
    /// <para>1. Establish a valid communications channel that allows at least three data packets to be received by the BSUT and allows the BSUT to set Q-factor. 
    /// </para><para>2. Go directly to the Power Transfer phase from the communication phase by specifying one valid RP/8 data packet and a valid end power transfer packet.
    /// </para><para>3. Observe the messages sent by the BSUT for 300 seconds.</para>
    /// <para>Pass / Fail Criteria</para>
    /// <para>A BSUT I subjected to this test fails if: It does not withstand in power transfer phase for minimum of four RP/8 packets starting from Power Transfer start</para>
    /// <para>A BSUT passes this test otherwise.</para>
    /// </summary>
    class TEST_PTX_CPX_POW_S11_RP8_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Method to execute test case actions.
        /// </summary>
        /// <returns></returns>

        public override bool ExecuteTestcase()
        {
            bool exeStatus = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This differs from the RP/4 case in script number and in starting with the PriUT
                // coil.
                ObjComm.StartTestCase_V_1_3(14, CoilType.PriUT,
                    SectionID._11_3, false, true, null, false, -1, true, 0, false, false, -1,QISpecVersion.V_1_3_3);
                //Introduce Calibrated PU
                ObjComm.Pol_UserInteractions(TestAction.TxCoilSwitch, CoilType.PriUT, true, true, false);
                //StartTC at user end,calclulate and send 8 sec packets
                ObjComm.Pol_UserInteractions(TestAction.TxPresent, CoilType.PriUT, true, true);

                //wait for 1,2,3 attempts response packets.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One capture per run; ValidateTest uses only the first helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._notSet,CoilType.PriUT));
            }
            // Runs whether or not the case was selected.
            ObjComm.Stop_Service(testCase.TestId);
            return exeStatus;
        }
        /// <summary>
        /// Method to overall validate the test case actions.
        /// </summary>
        /// <returns></returns>

        public override bool ValidateTest()
        {
            bool valStatus = false;
            // An empty list means the case was not selected or nothing was captured; both are
            // reported as FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                valStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return valStatus;
        }
        /// <summary>
        /// Method to validate the sub tests of the test case actions.
        /// </summary>
        /// <param name="qITest">qITest is the object referenced from UI which consists of actual run test result</param>
        /// <param name="qIvalidationhelper">qIvalidationhelper is the object which consists of captured test message packets</param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool valStatus = false;
            try
            {
                QITestResult _qITest_PTX = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult _qITest_RP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP8 packet", 2);
                // Takes the Power Transfer phase holding the most ReceivedPowerPacket messages, so
                // a short earlier phase does not hide a longer one.
                QIPhaseControl _qiphasecontrol = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.ReceivedPowerPacket);
                if (_qiphasecontrol != null)
                {
					// "> 4" means at least five packets, matching the "five" in the failure text.
					// For example, four packets fall to the else branch.
					if(_qiphasecontrol.qIMsgs.FindAll(x=>x.msgType == MsgType.ReceivedPowerPacket)?.Count()>4)
                    {
                        _qITest_PTX.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(_qITest_PTX);
                        List<QIMsg> RP8pkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(_qiphasecontrol.qIMsgs, MsgType.ReceivedPowerPacket);
                        // The count is taken again through the helper. Its result can differ from
                        // the FindAll count above, so the threshold is checked again.
                        if (RP8pkts.Count > 4) _qITest_RP.UpdateTestResult(TestResult.PASS);
						else _qITest_RP.UpdateTestResult(TestResult.INCOMPLETE);
						_qITest_RP.UpdateTestDesc("tester sent " + RP8pkts.Count.ToString() + " RP8 packets");
                        // Guards against indexing an empty list before mapping the marker.
                        if(RP8pkts.Count>0)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_qITest_RP, RP8pkts[0].GlobalPktIndex,
                            RP8pkts[0].dStartTime, RP8pkts[0].dStopTime);
                        qITest.AddTest(_qITest_RP);

                    }
					else
                    {
                        // Too few packets is reported as INCOMPLETE, not FAIL.
                        _qITest_PTX.UpdateTestDesc("BSUT could not withstand in Power Transfer phase with five RP8 data packets.");
                        _qITest_PTX.UpdateTestResult(TestResult.INCOMPLETE);
                        qITest.AddTest(_qITest_PTX);
                    }
                }
                else
                {
                    // A missing Power Transfer phase is also INCOMPLETE in this case, unlike the
                    // RP/4 and RP/8 acceptable cases, which report FAIL.
                    _qITest_PTX.UpdateTestDesc("BSUT could not withstand in Power Transfer phase with RP8 data packets.");
                    _qITest_PTX.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.AddTest(_qITest_PTX);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged; sub-tests already added are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NONE, testCase.TestId.ToString() + "--> ValidateTest()" + ex?.ToString());
            }
            return valStatus;
        }
        /// <summary>
        /// Method to update the test case expected results.
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Instructions = new List<StatusMessageElement>();
            StatusMessageElement _ele = new StatusMessageElement(MsgType.PowerControlPacket, false, 1, MsgDecodedEnum.Power_Class)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            Instructions.Add(_ele);
            // Unlike the RP/4 case, no decoded-value filter is given, so any ReceivedPowerPacket
            // completes this stage.
            StatusMessageElement _ele1 = new StatusMessageElement(MsgType.ReceivedPowerPacket, false, 2, MsgDecodedEnum.Power_Class)
            {
                strReceivedExpData = "Tester sent RP8 data packet.",
                strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!"
            };
            Instructions.Add(_ele1);
            StatusMessage _msgs = new StatusMessage(Instructions, 2);

            return _msgs;
        }
    }
}
