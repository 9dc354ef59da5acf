/*
 * Runs one compliance case in which the tester sends a Proprietary_0x28 data packet, then grades
 * the captured traffic as up to three subresults. ExecuteTestcase must run before ValidateTest.
 * Between Start_Service and Stop_Service, ExecuteTestcase builds the payload, starts the session
 * and waits for the operator-guided capture. It then appends one QIvalidationhelper holding the
 * captured messages. ValidateTest reads only the first helper and looks for the packet in the
 * Identification and Configuration phase. It then checks the Identification packet and measures
 * termination time from a later coil-voltage assertion or PowerControlHold message.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Security.Permissions;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_019 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Holds the bytes UpdatePayload returns; it is replaced on every selected run and only
        /// feeds the prefixed payload.
        /// </summary>
        List<byte> payload = new List<byte>();

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_019()

        {
            // The validation list starts empty, so ValidateTest reports an operator abort unless
            // ExecuteTestcase has captured something.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool FnRetStatus = false;
            // Stop_Service at the end runs whether or not the case is selected, so this start is
            // matched by a stop unless an exception escapes.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload((Int32)MsgType.Proprietary_0x28);
                // The message type byte goes first, followed by the UpdatePayload bytes; if
                // UpdatePayload returned [a, b], the tester is given [0x28, a, b].
                List<byte> payload_prop = new List<byte> { 0x28 };
                payload_prop.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(6, CoilType.MP_A1, SectionID.PTxCxPair, false, true,payload_prop);
                ObjComm.Pol_UserInteractions();
                ObjComm.Pol_UserInteractions(TestAction.PositionCoil);
                // Waits on the expectation built by AddStatusMsgs, bounded by the one-minute
                // timing parameter; the captured messages are read back on the next line.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Each run appends one helper, but ValidateTest() only reads index 0, so a second
                // execution on the same object is not graded by it.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.TD_8_2_6,CoilType.MP_A1));


            }

         

            ObjComm.Stop_Service(testCase.TestId);

            return FnRetStatus;
        }

        public bool ValidateTest()
        {
            bool FnRetStatus = false;
            // An empty list means nothing was captured, and the whole case is marked
            // operator-aborted instead of being graded.
            if (qIvalidationhelpers.Count >0)
            {
                FnRetStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
               
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid_Test_Operator_Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }
            return FnRetStatus;
        }

        /// <summary>
        /// Subresults are numbered 1 to 3 and added with AddTest only on the branch that reaches
        /// them, so a missing phase or packet yields subresult 1 alone. Any exception is logged and
        /// swallowed, leaving subresults already added in place.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool FnRetStatus = false;
            try
            {
                QITestResult TD_8_2_6_Qi_1_10 = new QITestResult("TD_8_2_6 : Verify Prop/2e packet", 1);
                QITestResult TD_8_2_6_Qi_1_11= new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult TD_8_2_6_Qi_1_12= new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                // A null phase sends grading to the fallback at the end, which gets the whole
                // helper and the message length instead of a phase.
                QIPhaseControl negophase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 2, 0x0);//8.2.6!
                if (negophase != null)
                {
                    // Finding the Proprietary_0x28 packet in the phase is itself the pass
                    // condition for subresult 1.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(negophase, MsgType.Proprietary_0x28,1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_2_6_Qi_1_10, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        TD_8_2_6_Qi_1_10.UpdateTestResult(TestResult.PASS);
                        TD_8_2_6_Qi_1_10.UpdateTestDesc("Tester sent Prop/2e data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        qITest.AddTest(TD_8_2_6_Qi_1_10, true);
                        // The Identification packet from the same phase goes to
                        // VerifyIdentificationPacket, which fills subresult 2.
                        QIMsg identification = ObjComm.objhelper.GetExpectedPacketfromPhase(negophase, MsgType.Identification, 1);
                        ObjComm.objhelper.VerifyIdentificationPacket(TD_8_2_6_Qi_1_11, identification);
                        qITest.AddTest(TD_8_2_6_Qi_1_11, true);

                        //##Measure tterminate
                        AssersionMsg assertionmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VcoilValue && x.dStartTime > Illegal_pkt.dStartTime);
                        // Find returns the first match in list order. A VcoilValue assertion
                        // starting after the packet is preferred, then the first PowerControlHold
                        // after it; with neither, subresult 3 fails.
                        if (assertionmsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(TD_8_2_6_Qi_1_12, assertionmsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            QIMsg powercontrol = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PowerControlHold && x.dStartTime > Illegal_pkt.dStartTime);
                            if (powercontrol != null)
                            {
                                ObjComm.objhelper.GetT_terminate(TD_8_2_6_Qi_1_12, powercontrol, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                TD_8_2_6_Qi_1_12.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                TD_8_2_6_Qi_1_12.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(TD_8_2_6_Qi_1_12, true);
                    }
                    else
                    {
                        // Phase found but no packet: subresult 1 is operator-aborted and
                        // subresults 2 and 3 are not added.
                        TD_8_2_6_Qi_1_10.UpdateTestResult(TestResult.Invalid_Test_Operator_Aborted);
                        TD_8_2_6_Qi_1_10.UpdateTestDesc("Tester unable to send Prop/2e packet, Verify the setup and rerun");
                        qITest.AddTest(TD_8_2_6_Qi_1_10, true);
                    }
                }
                else
                {
                    // Without the phase, ValidateIllegalPacketsTermination grades subresult 1
                    // using the Proprietary_0x28 message length from EnumHelper.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(TD_8_2_6_Qi_1_10, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_0x28));
                    qITest.AddTest(TD_8_2_6_Qi_1_10, true);

                }

            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppTrace, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return FnRetStatus;
        }
        /// <summary>
        /// Builds the expectation the capture wait uses: one element for a Proprietary_0x28 data
        /// packet, with the prompts shown once it has arrived or while it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            
            List<StatusMessageElement> newstatus = new List<StatusMessageElement>();

            StatusMessageElement Prop2o = new StatusMessageElement(MsgType.Proprietary_0x28, false, 1, MsgDecodedEnum.DATAPKTVALUE);
            Prop2o.strReceivedExpData = "Tester sent Prop/2e data packet.";
            Prop2o.strNotreceivedExpData = "Tester yet to send Prop/2e data packet, please adjust the coil!";

            newstatus.Add(Prop2o);

            StatusMessage newobj = new StatusMessage(newstatus, 1);

            return newobj;
        }
    }
}
