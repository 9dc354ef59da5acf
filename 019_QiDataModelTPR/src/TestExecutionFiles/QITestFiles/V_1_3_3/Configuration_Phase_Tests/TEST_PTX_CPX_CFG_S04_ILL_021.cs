/*
 * Runs one case in which the tester sends a WPID_hi packet during the negotiation phase, then
 * checks the capture. ExecuteTestcase gets the payload from EnumDecodeV_1_3, starts the test,
 * drives attach and detach, waits on the status from AddStatusMsgs and stores one capture in
 * qIvalidationhelpers. ValidateTest passes that capture to ValidateSubTest. ValidateSubTest
 * compares the packet's decoded model number and CRC with fixed values, then measures T_terminate
 * from the first shutdown assertion or power-removed message after the packet.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
    
    namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
    {
        class TEST_PTX_CPX_CFG_S04_ILL_021 : TCExecutionAbstract
        {
            public override bool ExecuteTestcase()
            {
                bool bRetval = false;


            // Start_Service runs whether or not the case is selected, and the matching
            // Stop_Service after the if block runs on both paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
       
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // No type byte is prepended here; the list from EnumDecodeV_1_3 goes to
                // StartTestCase_V_1_3 as returned.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WPID_reserved_hi);
                ObjComm.StartTestCase_V_1_3(8, CoilType.A10, SectionID.A4, false, true, payload, false, -1, true, 0, false, false);


                // Attach is requested before detach, and the capture is collected only after both
                // interactions.
                ObjComm.Pol_UserInteractions(TestAction.Attach, CoilType.A10, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Detach, CoilType.A10, true, true, false);
         

                // The message list is read only after this wait, which receives the status
                // description from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                // One capture per run, and ValidateTest reads only the first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
                return bRetval;
            }
       
        public override bool ValidateTest()
            {
                bool bRetval = false;

                // With no capture stored, for example when the case was not selected, the case is
                // marked NotValidated rather than judged.
                if (qIvalidationhelpers.Count > 0)
                {
                    bRetval = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the result the object holds once ValidateSubTest has added its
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

                    QITestResult qiTR = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID/hi packet", 1);
                    QITestResult qiTR1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);

                    // A null phase sends the case to the termination check in the else branch
                    // instead of the packet search.
                    QIPhaseControl pxCpxPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 1);

                    if (pxCpxPhase != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(pxCpxPhase, MsgType.WPID_hi);

                        if (Illegal_pkt != null)
                        {
                            // Both decoded elements are looked up by their decoded-field key in
                            // the packet's element list before the comparison below uses them.
                            QIMsgElement ModelNumber = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.MODEL_NUMBER);

                            QIMsgElement lastelemt = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.CRCVALUE);

                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiTR, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                            // The single & evaluates both comparisons, and PASS needs both to
                            // match. For example, a matching model number with a different CRC
                            // gives NotValidated rather than FAIL, and both description lines
                            // still show the received values.
                            if (ModelNumber.ParamValue == 0x238EA1 & lastelemt.ParamValue == 0x53C6)
                            {
                                qiTR.UpdateTestResult(TestResult.PASS);
                                // ToString("X") prints uppercase hex with no prefix, so "0x" is
                                // prepended: a value of 0x238EA1 prints as 0x238EA1.
                                qiTR.UpdateTestDesc("Tester sent WPID data packet is 0x" + ModelNumber.ParamValue.ToString("X") + " at " + Illegal_pkt.dStartTime.FormatTime(Units.mSecs));
                                qiTR.UpdateTestDesc( "Tester sent WPID packet With CRC value 0x" + lastelemt.ParamValue.ToString("X"));
                            }
                            else
                            {                              
                                qiTR.UpdateTestResult(TestResult.NotValidated);
                                qiTR.UpdateTestDesc("Tester sent WPID data packet is 0x" + ModelNumber.ParamValue.ToString("X") + " at " + Illegal_pkt.dStartTime.FormatTime(Units.mSecs));
                                qiTR.UpdateTestDesc( "Tester sent WPID packet With CRC value 0x" + lastelemt.ParamValue.ToString("X"));
                            }

                            qITest.AddTest(qiTR, true);

                            // Takes the first FAShutdown_Msg assertion that starts strictly later
                            // than the packet. It is used before any PowerRemoved_Msg, so a
                            // present assertion decides how T_terminate is measured.
                            AssersionMsg assersionMsgFWT = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == ((int)MsgType.FAShutdown_Msg) && x.dStartTime > Illegal_pkt.dStartTime);

                            if (assersionMsgFWT != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTR1, assersionMsgFWT, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Fallback: the first PowerRemoved_Msg after the packet. Without
                                // either message, qiTR1 is marked FAIL with the text below.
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
                            qiTR.UpdateTestDesc("Tester unable to send WPID/hi packet,Verify the setup and rerun");
                            qITest.AddTest(qiTR, true);
                        }
                    }
                    else
                    {
                        // Only qiTR is recorded on this path. The helper fills it using a length
                        // looked up through EnumHelper for the message type passed.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(qiTR,
                        qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.WPID_lo));
                        qITest.AddTest(qiTR, true);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so any sub-results already added to qITest
                    // remain.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
                }
                return bRetval;
            }


        /// <summary>
        /// Builds the single status element that the wait in ExecuteTestcase uses, with its seen
        /// and not-yet-seen texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> eDecodeVariable = new List<StatusMessageElement>();

            StatusMessageElement stmsgs = new StatusMessageElement(MsgType.WPID_lo, false, 1, MsgDecodedEnum.VALIDATION_STATUS);
            stmsgs.strReceivedExpData = "Tester sent WPID/lo data packet.";
            stmsgs.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";

            eDecodeVariable.Add(stmsgs);

            return new StatusMessage(eDecodeVariable, 1);

        }
    }
}
