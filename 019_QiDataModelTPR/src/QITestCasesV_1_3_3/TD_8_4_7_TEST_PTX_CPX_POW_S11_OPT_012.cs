/*
 * Runs one Section 11 tester scenario with a payload headed by byte 0x84, then grades the messages
 * it captured. ExecuteTestcase starts the tester service, builds the payload and starts the test
 * case on coil A5. It sends the start and end interactions, waits for the messages named by
 * AddStatusMsgs, and stores the capture as a QIvalidationhelper. ValidateTest must come after it:
 * it uses only the first stored helper and adds up to three sub-results. These check the RP packet
 * in the power transfer phase, the number of Proprietary_0x84 packets in the earlier calibration
 * phase, and the identification packet in the earlier identification and configuration phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_3
{
    class TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_012 : iTestCase
    {


        #region iTestCase Members
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; } 
        }

        public QI_TesterCommCfg ObjComm { get { return this.m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return this._qivalidation; }
            set { this._qivalidation = value; }
        }


        /// <summary>
        /// Set in the constructor by GetTesterCommCfgObject(false) and replaceable through ObjComm.
        /// All tester calls in both execution and validation go through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Null until a caller sets testCase. Both ExecuteTestcase and ValidateTest read TestId and
        /// TestResultObject from it, so it must be assigned first.
        /// </summary>
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Each selected ExecuteTestcase run appends one helper here, and ValidateTest looks only
        /// at index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

        public TD_8_4_7_TEST_PTX_CPX_POW_S11_OPT_012()
        {
         m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
         _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion
        #region Execute

        public bool ExecuteTestcase()
        {
            bool custom_selecting_result = false;
            // Starting the service does not depend on selection, and the Stop_Service call below
            // also runs for selected and unselected cases alike.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // When the case is not selected, no helper is stored, and ValidateTest then reports
            // NOTAPPLICABLE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is the byte 0x84 followed by the bytes UpdatePayload returns for
                // that same byte.
                List<byte> byDatalist = new List<byte>();
                byDatalist.Add(0x84);//132
                byDatalist.AddRange(ObjComm.objhelper.UpdatePayload(0x84));

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(53, CoilType.A5, AppFrameWork.SectionID.S11,
                                               false, false, byDatalist, false, -1, true, 0, true, false, -1);

                // The start and end interactions on coil A5 are separated by WaitFor(500).
                ObjComm.Pol_UserInteractions(TestAction.STARTTEST, CoilType.A5, true, true, false);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.ENDTEST, CoilType.A5, true, true, false);

                // The captured messages are collected on the next line only after this wait for
                // the AddStatusMsgs list returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.A5));
            }
            ObjComm.Stop_Service(this.testCase.TestId, null, false);
            return custom_selecting_result;
        }

        #endregion

        #region Validate

        public bool ValidateTest()
        {
            bool flg_Result = false;

            // An empty list means nothing was captured for this case, because it was either not
            // selected or not executed. The case is then NOTAPPLICABLE with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                flg_Result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back to UpdateTestResult once the
                // sub-tests have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOTAPPLICABLE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return flg_Result;
        }

        /// <summary>
        /// Adds sub-results to qITest according to how far the phase search gets. With no power
        /// transfer phase, or no matching RP packet, only the RP check is added and marked FAIL.
        /// With both found, all three checks are added. Exceptions are logged with the test id, and
        /// sub-results added before them remain.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool flgResult = false;

            try
            {
                // The second constructor argument, 0, 1 or 2, matches the order in which these
                // checks are added.
                QITestResult t_RP_Packet_Check = new QITestResult("TD_8_4_7 : Verify RP/0 Packet", 0);
                QITestResult t_Prop8_Packet_Check = new QITestResult("TD_8_4_7 : Verify PROP/8 Packet", 1);
                QITestResult t_ID_MinVersion_Check = new QITestResult("TD_8_4_7 : Verify Minor version of ID Packet", 2);

                // Locates the power transfer phase by MsgType._24_bit_Received_Power. Its index is
                // the reference point for both later searches for earlier phases.
                QIPhaseControl Phase3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase
                                                                                    , 0, 0, MsgType._24_bit_Received_Power);
                if (Phase3 != null)
                {
                    // PASS is set once the phase is found, and the else branch below overwrites it
                    // with FAIL when no RP packet is returned.
                    t_RP_Packet_Check.UpdateTestResult(TestResult.PASS);
                    //check for RP/1
                    QIMsg rpattime = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase3, MsgType._24_bit_Received_Power, 1);
                    if (rpattime != null)
                    {
                        // The time is formatted with at most two decimals, so 3.14159 becomes
                        // "3.14" and 5.5 becomes "5.5".
                        t_RP_Packet_Check.UpdateTestDesc("Tester sent RP/0 packet at " + rpattime.dStartTime.ToString("0.##"), -1);
                        qITest.AddTest(t_RP_Packet_Check, true);
                        //Verify Prop/8
                        QIPhaseControl Phase5 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase
                                                                            , Phase3.index);
                        // Phase5 is the calibration phase that GetPreviousQIPhase finds from
                        // Phase3.index. A missing phase makes the PROP/8 check NOTAPPLICABLE, not
                        // FAIL.
                        if (Phase5 != null)
                        {
                            List<QIMsg> prop8 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(Phase5.qIMsgs
                                                                                                , MsgType.Proprietary_0x84);
                            // At least three Proprietary_0x84 packets give PASS. One packet gives
                            // NOTAPPLICABLE and the description "Tester sent 1 PROP/8 packets".
                            // First() is used only in this branch, where the list has at least
                            // three items.
                            if (prop8.Count >= 3)
                            {
                                t_Prop8_Packet_Check.UpdateTestResult(TestResult.PASS);
                                // Records the first packet's global index, with its start time
                                // given as both timing arguments.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(t_Prop8_Packet_Check, prop8.First().GlobalPktIndex
                                    , prop8.First().dStartTime, prop8.First().dStartTime);
                            }
                            else
                                t_Prop8_Packet_Check.UpdateTestResult(TestResult.NOTAPPLICABLE);

                            t_Prop8_Packet_Check.UpdateTestDesc("Tester sent " + prop8.Count.ToString() + " PROP/8 packets", -1);   
                
                        }
                        else
                        {
                            t_Prop8_Packet_Check.UpdateTestDesc ("BSUT could not enter into Calibration Phase.", -1);
                            t_Prop8_Packet_Check.UpdateTestResult(TestResult.NOTAPPLICABLE);
                        }
                        qITest.AddTest(t_Prop8_Packet_Check, true);
                     //Verify Minor Version
                        QIPhaseControl Phase2 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase
                                                                             , Phase3.index);
                        if (Phase2 != null)
                        {
                            // When no Identification message is in the phase, List.Find yields
                            // null, and that value goes straight into VerifyIdentificationPacket.
                            QIMsg id = Phase2.qIMsgs.Find(x => x.msgType == MsgType.Identification);
                            ObjComm.objhelper.VerifyIdentificationPacket(t_ID_MinVersion_Check, id, -1, 2, -1, 0);
                        }
                        else
                        {
                            t_ID_MinVersion_Check.UpdateTestDesc("BSUT could not enter into Configuration Phase.", -1);
                            t_ID_MinVersion_Check.UpdateTestResult(TestResult.NOTAPPLICABLE);
                        }
                        qITest.AddTest(t_ID_MinVersion_Check, true);


                    }
                    else
                    {
                        t_RP_Packet_Check.UpdateTestResult(TestResult.FAIL);
                        t_RP_Packet_Check.UpdateTestDesc("Tester failed to send RP/0 Packet .", -1);
                        qITest.AddTest(t_RP_Packet_Check, true);
                    }
                }
                else
                {
                    // No power transfer phase with a received power message was found, so the RP
                    // check alone is recorded as FAIL.
                    t_RP_Packet_Check.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.", -1);
                    t_RP_Packet_Check.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(t_RP_Packet_Check, true);
                }
            }
            catch (Exception ex)
            {
                // Only logged; the sub-results are not changed here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return flgResult;
        }
        #endregion
        #region Status Messages
        /// <summary>
        /// Defines the two expected message types for waitforvalidMsgs, PRU_Product_Data then
        /// Proprietary_0x84. Each has received and not-received texts for the operator prompts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsg = new List<StatusMessageElement>();
            StatusMessageElement setup = new StatusMessageElement(MsgType.PRU_Product_Data, false, 1,
                                                       MsgDecodedEnum.NA);
            setup.strReceivedExpData = "Tester establishes Communication with BSUT.";
            setup.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsg.Add(setup);

            StatusMessageElement rp = new StatusMessageElement(MsgType.Proprietary_0x84, false, 2,
                                                       MsgDecodedEnum.NA);
            rp.strReceivedExpData = "Tester sent Prop/8 data packet.";
            rp.strNotreceivedExpData = "Tester yet to send Prop/8 data packet, please adjust the coil!";
            StatusMsg.Add(rp);

            return new StatusMessage(StatusMsg, 2);
        }
        #endregion
    }
}
