/*
 * Runs one compliance case in which the tester sends a Proprietary_0x29 data packet, then grades
 * the capture as up to three subresults. ExecuteTestcase has to run first. It prefixes the
 * UpdatePayload bytes with the type byte, starts the session inside a Start_Service/Stop_Service
 * pair and waits for the operator-guided capture. It then stores one QIvalidationhelper.
 * ValidateTest grades only that first helper: the packet inside the Identification and
 * Configuration phase, the Identification packet of that phase, and the termination time taken
 * from a coil-voltage assertion or PowerControlHold message after the packet.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Security.Permissions;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_020 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Receives the UpdatePayload bytes on each selected run; the bytes sent to the tester are
        /// built from it.
        /// </summary>
        List<byte> payload = new List<byte>();

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_2_6_TEST_PTX_CPX_CFG_S03_ILL_020()

        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Empty until ExecuteTestcase captures, which makes ValidateTest report an operator
            // abort if it is called first.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool FnRetStatus = false;
            // Paired with Stop_Service below, which runs for selected and unselected cases alike.
            ObjComm.Start_Service(testCase.TestId);

            // When the case is not selected, nothing is captured and the helper list stays empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload((Int32)MsgType.Proprietary_0x29);
                // The payload is the type byte 0x29 followed by the UpdatePayload bytes, so a
                // returned [a, b] becomes [0x29, a, b].
                List<byte> payload_prop = new List<byte> { 0x29 };
                payload_prop.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(6, CoilType.MP_A1, SectionID.PTxCxPair, false, true, payload_prop);
                ObjComm.Pol_UserInteractions();
                ObjComm.Pol_UserInteractions(TestAction.PositionCoil);
                // The wait is driven by the Proprietary_0x29 expectation from AddStatusMsgs and
                // bounded by the one-minute timing parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Appends a helper per run, while ValidateTest() only grades index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_8_2_6, CoilType.MP_A1));


            }



            ObjComm.Stop_Service(testCase.TestId);

            return FnRetStatus;
        }

        public bool ValidateTest()
        {
            bool FnRetStatus = false;
            // No helper means no capture, so the case as a whole becomes operator-aborted.
            if (qIvalidationhelpers.Count > 0)
            {
                FnRetStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the result object's current TestResult back through UpdateTestResult once
                // the subresults have been added to it.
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
        /// Subresults 1 to 3 are created up front but only added on the branches that reach them.
        /// Exceptions are logged and swallowed, so the result keeps whatever was added before the
        /// throw.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool FnRetStatus = false;
            try
            {
                QITestResult TD_8_2_6_Qi_1_11 = new QITestResult("TD_8_2_6 : Verify Prop/2o packet", 1);
                QITestResult TD_8_2_6_Qi_1_12 = new QITestResult("TD_8_2_6 : Verify Ext bit field", 2);
                QITestResult TD_8_2_6_Qi_1_13 = new QITestResult("TD_8_2_6 : Measure T_terminate", 3);
                // If no such phase is found, the last branch grades subresult 1 from the whole
                // helper instead.
                QIPhaseControl negophase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 2, 0x0);//8.2.6!
                if (negophase != null)
                {
                    // The presence of this packet in the phase alone decides the PASS of subresult
                    // 1.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(negophase, MsgType.Proprietary_0x29, 1);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_2_6_Qi_1_11, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        TD_8_2_6_Qi_1_11.UpdateTestResult(TestResult.PASS);
                        TD_8_2_6_Qi_1_11.UpdateTestDesc("Tester sent Prop/2o data packet with at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        qITest.AddTest(TD_8_2_6_Qi_1_11, true);
                        // Subresult 2 is filled by VerifyIdentificationPacket from the first
                        // Identification packet in the same phase.
                        QIMsg identification = ObjComm.objhelper.GetExpectedPacketfromPhase(negophase, MsgType.Identification, 1);
                        ObjComm.objhelper.VerifyIdentificationPacket(TD_8_2_6_Qi_1_12, identification);
                        qITest.AddTest(TD_8_2_6_Qi_1_12, true);

                        //##Measure tterminate
                        AssersionMsg assertionmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VcoilValue && x.dStartTime > Illegal_pkt.dStartTime);
                        // The termination time is taken from the first VcoilValue assertion after
                        // the packet, else from the first PowerControlHold after it; if both are
                        // missing, subresult 3 is set to FAIL.
                        if (assertionmsg != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(TD_8_2_6_Qi_1_13, assertionmsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            QIMsg powercontrol = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PowerControlHold && x.dStartTime > Illegal_pkt.dStartTime);
                            if (powercontrol != null)
                            {
                                ObjComm.objhelper.GetT_terminate(TD_8_2_6_Qi_1_13, powercontrol, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                TD_8_2_6_Qi_1_13.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                TD_8_2_6_Qi_1_13.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(TD_8_2_6_Qi_1_13, true);
                    }
                    else
                    {
                        // Only subresult 1 is added here, marked operator-aborted, since later
                        // checks need the packet's start time.
                        TD_8_2_6_Qi_1_11.UpdateTestResult(TestResult.Invalid_Test_Operator_Aborted);
                        TD_8_2_6_Qi_1_11.UpdateTestDesc("Tester unable to send Prop/2o packet, Verify the setup and rerun");
                        qITest.AddTest(TD_8_2_6_Qi_1_11, true);
                    }
                }
                else
                {
                    // Fallback when the phase is missing: ValidateIllegalPacketsTermination grades
                    // subresult 1 with the Proprietary_0x29 message length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(TD_8_2_6_Qi_1_11, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Proprietary_0x29));
                    qITest.AddTest(TD_8_2_6_Qi_1_11, true);

                }

            }
            catch (System.Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppTrace, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return FnRetStatus;
        }

        /// <summary>
        /// Returns a single expectation for a Proprietary_0x29 data packet, with the prompts the
        /// operator sees while waiting and once it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> newstatus = new List<StatusMessageElement>();

            StatusMessageElement Prop2o = new StatusMessageElement(MsgType.Proprietary_0x29, false, 1, MsgDecodedEnum.DATAPKTVALUE);
            Prop2o.strReceivedExpData = "Tester sent Prop/2o data packet.";
            Prop2o.strNotreceivedExpData = "Tester yet to send Prop/2o data packet, please adjust the coil!";

            newstatus.Add(Prop2o);

            StatusMessage newobj = new StatusMessage(newstatus, 1);

            return newobj;
        }
    }
}
