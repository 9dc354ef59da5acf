/*
 * Runs one configuration-phase case in which the tester injects an Auxiliary_Data_Transport_5_Even
 * packet, then evaluates what was captured. ExecuteTestcase builds the packet as a type byte plus
 * payload, starts the test, drives attach and detach, waits on the status from AddStatusMsgs and
 * stores one capture in qIvalidationhelpers. ValidateTest hands the first capture to
 * ValidateSubTest. ValidateSubTest records whether the packet appears in the expected phase and
 * then measures T_terminate after it.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
    
    namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
    {
        class TEST_PTX_CPX_CFG_S04_ILL_023 : TCExecutionAbstract
        {
            public override bool ExecuteTestcase()
            {
                bool bRetval = false;


            // Started even for an unselected case, and the Stop_Service below runs on both paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
       
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Replaces the payload field with the helper's payload for this message type's
                // integer value.
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.Auxiliary_Data_Transport_5_Even);
                // The header byte must lead the packet: with a 2-byte payload, ADT5e becomes 3
                // bytes, the type byte then the 2 payload bytes.
                List<byte> ADT5e = new List<byte> { (byte)MsgType.Auxiliary_Data_Transport_5_Even };  
                ADT5e.AddRange(payload);             
                ObjComm.StartTestCase_V_1_3(8, CoilType.A10, SectionID.A4, false, true, ADT5e, false, -1, true, 0, false, false);

                ObjComm.Pol_UserInteractions(TestAction.Attach, CoilType.A10, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Detach, CoilType.A10, true, true, false);
    
                // The message list is read only after this wait, which receives the status
                // description from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                // One capture per run, and ValidateTest reads only the first.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
                return bRetval;
            }
       
        public override bool ValidateTest()
            {
                bool bRetval = false;

                // No stored capture, as when the case was not selected, gives NotValidated with a
                // setup hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    bRetval = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the object's own result once ValidateSubTest has added its
                    // sub-results.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotValidated);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
                return bRetval;
            }

            public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
            {
                bool bRetval = false;
                try
                {

                    QITestResult qiTR = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/5e packet", 1);
                    QITestResult qiTR1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);

                    // If no phase is found, the else branch runs the termination check instead of
                    // the packet search.
                    QIPhaseControl pxCpxPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1);

                    if (pxCpxPhase != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(pxCpxPhase, MsgType.Auxiliary_Data_Transport_5_Even);

                        if (Illegal_pkt != null)
                        {
                            // The packet is found, so qiTR gets its index and timing and is marked
                            // PASS without any content check.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiTR, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                            qiTR.UpdateTestResult(TestResult.PASS);
                            qiTR.UpdateTestDesc("Tester sent ADT/5e data packet at " + Illegal_pkt.dStartTime.FormatTime(Units.mSecs));

                            qITest.AddTest(qiTR, true);

                            // The first FAShutdown_Msg assertion strictly after the packet start
                            // is used ahead of the PowerRemoved_Msg search.
                            AssersionMsg assersionMsgFWT = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == ((int)MsgType.FAShutdown_Msg) && x.dStartTime > Illegal_pkt.dStartTime);

                            if (assersionMsgFWT != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTR1, assersionMsgFWT, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Fallback: the first PowerRemoved_Msg after the packet. If there
                                // is none, qiTR1 is marked FAIL.
                                QIMsg message = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == ((int)MsgType.PowerRemoved_Msg) && x.dStartTime > Illegal_pkt.dStartTime);

                                if (message != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(qiTR1, message, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    qiTR1.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    qiTR1.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            qITest.AddTest(qiTR1, true);


                        }
                        else
                        {
                            qiTR.UpdateTestResult(TestResult.NotValidated);
                            qiTR.UpdateTestDesc("Tester unable to send ADT/5e packet,Verify the setup and rerun");
                            qITest.AddTest(qiTR, true);
                        }
                    }
                    else
                    {
                        // qiTR1 is not added here, and only qiTR is filled, with a length taken
                        // from EnumHelper for this message type.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(qiTR,
                        qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_5_Even));
                        qITest.AddTest(qiTR, true);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so sub-results added earlier remain in
                    // qITest.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
                }
                return bRetval;
            }


        /// <summary>
        /// Builds the single status element that the wait in ExecuteTestcase watches, with its seen
        /// and not-yet-seen texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> eDecodeVariable = new List<StatusMessageElement>();

            StatusMessageElement stmsgs = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_5_Even, false, 1, MsgDecodedEnum.VALIDATION_STATUS);
            stmsgs.strReceivedExpData = "Tester sent ADT/5e data packet.";
            stmsgs.strNotreceivedExpData = "Tester yet to send ADT/5e data packet, please adjust the coil!";

            eDecodeVariable.Add(stmsgs);

            return new StatusMessage(eDecodeVariable, 1);

        }

        /// <summary>
        /// Written by ExecuteTestcase before each use and read only there.
        /// </summary>
        List<byte> payload = new List<byte>();
    }
}
