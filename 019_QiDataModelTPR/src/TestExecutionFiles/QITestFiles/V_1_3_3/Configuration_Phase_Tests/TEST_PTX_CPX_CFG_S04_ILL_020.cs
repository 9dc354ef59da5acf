/*
 * Runs one configuration-phase case in which the tester injects an Auxiliary_Data_Transport_4_Odd
 * packet, then judges the capture. ExecuteTestcase starts the service, builds the packet as a type
 * byte followed by the payload, and drives attach and detach. It then waits on the status
 * described by AddStatusMsgs and stores the captured messages in qIvalidationhelpers. ValidateTest
 * later hands the first stored capture to ValidateSubTest, which records whether the packet was
 * found and how T_terminate was measured after it.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
    
    namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
    {
        class TEST_PTX_CPX_CFG_S04_ILL_020 : TCExecutionAbstract
        {
            public override bool ExecuteTestcase()
            {
                bool bRetval = false;


            // The service is started even when the case is not selected, and Stop_Service at the
            // end runs on both paths, so start and stop stay paired.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
       
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Fills the payload field from the helper, keyed by the message type's integer
                // value; each run replaces the previous list.
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.Auxiliary_Data_Transport_4_Odd);
                // The type byte goes first so the packet starts with its header: if UpdatePayload
                // returns 3 bytes, ADT4o holds 4, the type byte and then those 3.
                List<byte> ADT4o = new List<byte> { (byte)MsgType.Auxiliary_Data_Transport_4_Odd };  
                ADT4o.AddRange(payload);             
                ObjComm.StartTestCase_V_1_3(8, CoilType.A10, SectionID.A4, false, true, ADT4o, false, -1, true, 0, false, false);

                ObjComm.Pol_UserInteractions(TestAction.Attach, CoilType.A10, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Detach, CoilType.A10, true, true, false);
     
                // The captured messages are read only after this wait, which is given the status
                // description from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // One capture is added per run, and ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
                return bRetval;
            }
       
        public override bool ValidateTest()
            {
                bool bRetval = false;

                // An empty list means no capture was stored, for example when the case was not
                // selected, so the result is marked NotValidated instead of being judged.
                if (qIvalidationhelpers.Count > 0)
                {
                    bRetval = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the result the object holds after ValidateSubTest added its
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

                    QITestResult qiTR = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/4o packet", 1);
                    QITestResult qiTR1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);

                    // A null phase skips the packet search and goes to the illegal-packet
                    // termination check in the else branch.
                    QIPhaseControl pxCpxPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1);

                    if (pxCpxPhase != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(pxCpxPhase, MsgType.Auxiliary_Data_Transport_4_Odd);

                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiTR, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                            qiTR.UpdateTestResult(TestResult.PASS);
                            qiTR.UpdateTestDesc("Tester sent ADT/4o data packet at " + Illegal_pkt.dStartTime.FormatTime(Units.mSecs));

                            qITest.AddTest(qiTR, true);

                            // Find returns the first FAShutdown_Msg assertion that starts strictly
                            // after the packet, so one starting at the same instant is skipped.
                            // This source is used before the PowerRemoved_Msg search below.
                            AssersionMsg assersionMsgFWT = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == ((int)MsgType.FAShutdown_Msg) && x.dStartTime > Illegal_pkt.dStartTime);

                            if (assersionMsgFWT != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTR1, assersionMsgFWT, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Fallback source: the first PowerRemoved_Msg after the packet. If
                                // neither message exists, qiTR1 is marked FAIL.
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
                            qiTR.UpdateTestDesc("Tester unable to send ADT/4o packet,Verify the setup and rerun");
                            qITest.AddTest(qiTR, true);
                        }
                    }
                    else
                    {
                        // On this path qiTR1 is never added, and only qiTR is recorded. It is
                        // filled by the helper using the message length EnumHelper gives for the
                        // type passed.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(qiTR,
                        qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_4_Odd));
                        qITest.AddTest(qiTR, true);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and not rethrown, so sub-results added before the
                    // failure stay in qITest.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                }
                return bRetval;
            }


        /// <summary>
        /// Describes the single packet watched for by the wait in ExecuteTestcase, with one text
        /// for when it is seen and one for when it is not yet seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> eDecodeVariable = new List<StatusMessageElement>();

            StatusMessageElement stmsgs = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_4_Odd, false, 1, MsgDecodedEnum.VALIDATION_STATUS);
            stmsgs.strReceivedExpData = "Tester sent ADT/4o data packet.";
            stmsgs.strNotreceivedExpData = "Tester yet to send ADT/4o data packet, please adjust the coil!";

            eDecodeVariable.Add(stmsgs);

            return new StatusMessage(eDecodeVariable, 1);

        }

        /// <summary>
        /// Written by ExecuteTestcase before each use and read only there.
        /// </summary>
        List<byte> payload = new List<byte>();
    }
}
