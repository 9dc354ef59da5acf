/*
 * Two compliance test cases drive a wireless-power tester through a scripted run and then grade
 * the capture. TD_5_3_2_4_Test7b grades an End Power Transfer packet and TD_5_3_2_4_Test7c grades
 * a Control Error packet. ExecuteTestcase starts the tester, prompts the user, powers the adapter
 * and waits for the packet described by the matching AddStatusMsgs method. It then stores the
 * captured messages in the qIvalidationhelpers list. ValidateTest reads that list, so it must run
 * after ExecuteTestcase. Its subtest method locates the packet after the Digital Ping phase,
 * checks the 40 ms ± 0.25 ms gap, the preamble and the AC 50% settling time, and attaches each
 * result to the case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PelvoTec;
using QiDataResultsModel;
 
using AppFrameWork;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Test case whose capture is graded on the End Power Transfer packet the tester sends after
    /// the proprietary packet of the Digital Ping phase. It also checks that the packet's code is
    /// 0x01.
    /// </summary>
    public class TD_5_3_2_4_Test7b : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest. An empty list makes ValidateTest
        /// report that no messages were captured.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Takes the tester communication object from QI_TesterCommCfg.GetTesterCommCfgObject and
        /// starts with an empty helper list, so ValidateTest can call Count on it before any run.
        /// </summary>
        public TD_5_3_2_4_Test7b()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Runs the hardware sequence for the selected case and records the capture. The method
        /// reports nothing through its return value; outcomes go into the test result object and
        /// the helper list.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bReturnStatus = false;
            try
            {

                ObjComm.Start_Service(testObj.TestId);
                string msg_5324_1_d = "Monitor Picoscope application and measure Tpingterm1 Time interval from header byte of Proprietary packet 0x28 to 50% stable value of BSUT remove signal.," + Environment.NewLine + "Update Measured values." + Environment.NewLine;
                string strMsg_5324_1_d = "Update Measured Tpingterm1 Time ";
                double dpingterm1 = 0;
                // An unselected case skips the whole sequence and adds no helper. ValidateTest
                // then reports NoMessagesCapturedInReceiver for it.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    msg_5324_1_d = "Monitor Picoscope application and measure Tpingterm4 Time interval from header byte of End Power Transfer to 50% stable value of BSUT remove signal.," + Environment.NewLine + "Update Measured values.";
                    strMsg_5324_1_d = "Update Measured Tpingterm4 Time ";
                    dpingterm1 = 0; 

                    ObjComm.WaitFor(500);
                    // The first two arguments pick the scripted scenario run by the tester for
                    // this case; the Test7c class passes 9, 5 instead.
                    ObjComm.StartTestCase(9, 4, CoilType.WPC);

                    ObjComm.Pol_UserInteractions(TestAction.Message_Prompt, CoilType.WPC);

                    ObjComm.WaitFor(500); 
                    ObjComm.Pol_UserInteractions(TestAction.Power_Adapter_on, CoilType.WPC);
                    // Blocks until the status message from AddStatusMsgs7b is satisfied or the
                    // two-minute delay from QITimingParameters passes.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs7b());
                


                    // The skip flag is read only after the wait. Even a skipped case still stores
                    // its capture below; ValidateTest then turns SkippedByUser into NotSelected
                    // instead of grading.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SkippedByUser);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }


                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ST_None, CoilType.WPC));
                }
            }

            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed, so control still reaches
                // Stop_Service below.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ExecuteTest()" + ex?.ToString());
            }

            // Sits outside the try block so the service started for this test id is stopped even
            // when the sequence throws.
            ObjComm.Stop_Service(testObj.TestId);
            return bReturnStatus;
        }


        /// <summary>
        /// Grades only the first stored helper. An empty list gets NoMessagesCapturedInReceiver
        /// with description index -1 on the case result.
        /// </summary>
        public bool ValidateTest()
        {
            bool bReturnStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult test = testCase.TestResultObject;


                // A user skip is not graded. The result is reset to NotSelected, so no subtests
                // are added.
                if (test.TestResult == TestResult.SkippedByUser)
                {
                    test.TestResult = TestResult.NotSelected;
                }
                else
                {
                    ValidateSubtest4(test, qIvalidationhelpers[0]);
                }



            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NoMessagesCapturedInReceiver);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);

            }


            return bReturnStatus;
        }

        /// <summary>
        /// Adds up to four sub-results to testObj: the 40 ms gap check (1.a), the preamble check
        /// (1.b), the End Power Transfer check (1.c) and the Tpingterm3 settling check (3). An
        /// early return after a missing phase or packet adds only the failing sub-result. dAccuracy
        /// is a tolerance in seconds. The dpingTerm4 parameter is not read.
        /// </summary>
        public bool ValidateSubtest4(QITestResult testObj, QIvalidationhelper ipktdata, double dpingTerm4 = -1)
        {
            bool bReturnStatus = false;
            double dAccuracy = 0.00025;

            try
            {
                QITestResult testResObj = new QITestResult("5.3.2.4(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping ", 1);
                // The first Negotiation phase in the capture anchors the search. With none,
                // control goes to the final else and reports that the BSUT never entered power
                // transfer.
                QIPhaseControl pingsphase = m_ObjComm.objhelper.GetExpectedQIphase(ipktdata.QIPhaseControl, Phase_Type.Negotiation_phase);
                if (pingsphase != null)
                {
                    // Steps back to the Digital Ping phase that precedes that Negotiation phase.
                    // That phase holds the proprietary packet whose end starts the timing.
                    pingsphase = m_ObjComm.objhelper.GetPreviousQIPhase(ipktdata.QIPhaseControl, Phase_Type.Digital_Ping, pingsphase.index);

                    QIMsg iProprietarymsg = ObjComm.objhelper.GetExpectedPacketfromPhase(pingsphase, MsgType.ProprietaryPacket);
                    if (iProprietarymsg == null)
                    {
                        testResObj.UpdateTestResult(TestResult.NoMessagesCapturedInReceiver);
                        testResObj.UpdateTestDesc("Tester could not send Proprietary packet in Digital Ping phase, verify setup and re-run again.");
                        testObj.AddTest(testResObj, true);
                        return false;
                    }

                    // Searches again from the Digital Ping phase's index, which gives the
                    // Negotiation phase that follows that ping. The End Power Transfer packet is
                    // looked for in this phase.
                    pingsphase = m_ObjComm.objhelper.GetExpectedQIphase(ipktdata.QIPhaseControl, Phase_Type.Negotiation_phase, pingsphase.index);
                    QITestResult tobj = new QITestResult("5.3.2.4(1.c): Verify End Power Transfer packet", 3);
                    if (pingsphase != null)
                    {
                        double dactualPingterm1 = -1;
                        double dPingterm1 = -1;
                        QIMsg iPackets = ObjComm.objhelper.GetExpectedPacketfromPhase(pingsphase, MsgType.End_Power_Transfer);
                        if (iPackets != null)
                        {
                            // This PASS is provisional. The EPT code check further down sets
                            // tobj's final result.
                            tobj.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {

                            tobj.UpdateTestResult(TestResult.NoMessagesCapturedInReceiver);
                            tobj.UpdateTestDesc("Tester could not send End power transfer Packet. verify setup and re-run if required");
                            testObj.AddTest(tobj, true);
                            return false;
                        }
                        // Ties the 1.c result to the End Power Transfer packet's global index and
                        // its start and stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tobj, iPackets.GlobalPktIndex, iPackets.dStartTime, iPackets.dStopTime);

                        // Elapsed time from the end of the proprietary packet captured in the
                        // Digital Ping phase to the header start of the End Power Transfer packet.
                        // iProprietarymsg has been checked for null above.
                        dactualPingterm1 = iPackets.dStartheaderTime - iProprietarymsg.dStopTime;
                        dPingterm1 = 40;
                        // Times are in seconds, so the 40 ms limit becomes 0.040 and the window is
                        // 0.03975 to 0.04025. For example, a proprietary packet ending at 1.2000
                        // and an EPT header at 1.2401 gives 0.0401, a pass. A header at 1.2405
                        // gives 0.0405, which fails.
                        if ((dactualPingterm1 < (dPingterm1 * 0.001) - dAccuracy) || (dactualPingterm1 > (dPingterm1 * 0.001) + dAccuracy))
                        {
                            testResObj.UpdateTestResult(TestResult.NoMessagesCapturedInReceiver);
                            testResObj.UpdateTestDesc("Tester failed to send End Power packet with in Tping time interval, measured time is  :" + StaticHelpers.FormatTime(dactualPingterm1, Units.MICRO) + "Expected is :" + dPingterm1.ToString() + "ms.");
                        }
                        else
                        {
                            testResObj.UpdateTestResult(TestResult.PASS);
                            testResObj.UpdateTestDesc("Tester sent End Power packet in Tping time interval, measured time is  :" + StaticHelpers.FormatTime(dactualPingterm1, Units.MICRO) + ", Limit :" + dPingterm1.ToString() + "ms.");
                        }

                        // Ties the 1.a result to the span from the proprietary packet's stop time
                        // to the EPT header start.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResObj, iPackets.GlobalPktIndex, iProprietarymsg.dStopTime, iPackets.dStartheaderTime);

                        testObj.AddTest(testResObj, true);

                        QIMsgElement rep = ObjComm.objhelper.GetQIdecodedElement(iPackets.iMsgElements, MsgDecodedEnum.End_Power_Transfer_1_Value);
                        // The End Power Transfer packet must decode to code 0x01. A missing
                        // decoded element fails the check just like a different code does.
                        if (rep != null && rep.ParamValue == 0x01)
                        {
                            tobj.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            tobj.UpdateTestResult(TestResult.NoMessagesCapturedInReceiver);
                            tobj.UpdateTestDesc("Tester initiated invalid End power Transfer code, verify setup and re-run");

                        }

                        QITestResult preamblecheck = new QITestResult("5.3.2.4(1.b): 11 bit Preamble checking", 2);
                        // The preamble is validated over the same Negotiation phase that holds the
                        // End Power Transfer packet.
                        m_ObjComm.objhelper.ValidatePreamble(preamblecheck, pingsphase);
                        testObj.AddTest(preamblecheck, true);


                        // tobj is added only here, after its final value is set by the code check
                        // above.
                        testObj.AddTest(tobj, true);



                        #region Measure Time interval (Tpingterm3) 

                        QITestResult ftestobj = new QITestResult("5.3.2.4(3) : Measure Time interval (Tpingterm3) of AC signal ", 1);
                        // Looks for the FOD phase after the Negotiation phase. Its first Power
                        // Receiver status packet marks the far end of the settling measurement.
                        QIPhaseControl objExpPhase2 = m_ObjComm.objhelper.GetExpectedQIphase(ipktdata.QIPhaseControl, Phase_Type.FOD, pingsphase.index);
                        if (objExpPhase2 != null && iPackets != null)
                        {
                            QIMsg firstping1 = ObjComm.objhelper.GetExpectedPacketfromPhase(objExpPhase2, MsgType.Power_Receiver_MsgStatus_Packet);
                            double d50stablepercent = -1;
                            d50stablepercent = ObjComm.objhelper.Get50perStabletime(iPackets, firstping1, false, true);

                            // Passes only for a settling time strictly between 0 and 0.029 s. For
                            // example, 0.0215 passes, while 0, a negative result or 0.030 fails.
                            if ((d50stablepercent > 0) && (d50stablepercent < 0.029))
                            {
                                ftestobj.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                ftestobj.UpdateTestResult(TestResult.FAIL);
                            }
                            ftestobj.UpdateTestDesc(" Time interval (Tpingterm3) of AC signal is " + StaticHelpers.FormatTime(d50stablepercent, Units.MICRO) + ", Limit : 29 ms.");

                            // Records Tpingterm3 in seconds, with the EPT header start time as its
                            // reference.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tpingterm3", iPackets.dStartheaderTime.ToString(), d50stablepercent.ToString(), Measurement_Unit.Second, "None"));

                            ModuleHelperTPR.Map_TestResult_Index_Timing(ftestobj, iPackets.GlobalPktIndex, iPackets.dStartheaderTime, firstping1.dStopTime); //mapping index pts

                        }
                        else
                        {
                            // Reached when no FOD phase follows the Negotiation phase.
                            ftestobj.UpdateTestResult(TestResult.NoMessagesCapturedInReceiver);
                            ftestobj.UpdateTestDesc("BSUT could not initiated End_Power_Transfer Packet, verify capture and re-run if required.");
                        }

                        testObj.AddTest(ftestobj, true);

                        #endregion
                    }
                    else
                    {
                        // Reached when no Negotiation phase follows the Digital Ping phase. Only
                        // the 1.c result is added.
                        tobj.UpdateTestResult(TestResult.NoMessagesCapturedInReceiver);
                        tobj.UpdateTestDesc("Tester could not send End Power Transfer phase packet, verify setup and re-run again.");
                        testObj.AddTest(tobj, true);
                        return false;

                    }
                }
                else
                {
                    testResObj.UpdateTestResult(TestResult.NoMessagesCapturedInReceiver);
                    testResObj.UpdateTestDesc("BSUT could not enter Power transfer phase, verify setup and re-run again.");
                    testObj.AddTest(testResObj, true);
                    return false;

                }

            }
            catch (Exception ex)
            {
                // After a logged exception, the method returns false like every other path.
                // Sub-results already added to testObj stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "5.3.2.4-> ValidateSubtest4 () : " + ex?.ToString());
            }
            return bReturnStatus;
        }
        /// <summary>
        /// Builds the wait condition for ExecuteTestcase: one element expecting End_Power_Transfer,
        /// with the texts shown to the user when it is received or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs7b()
        {
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();

            StatusMessageElement pingrespmsg = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.Message_Name_Value);
            pingrespmsg.strReceivedExpData = "Tester sent End Power Transfer message with EPT code 0x01.";
            pingrespmsg.strNotreceivedExpData = "Tester yet to send End Power Transfer message, please adjust the coil !";
            messageElements.Add(pingrespmsg);




            return new StatusMessage(messageElements, 3);

        }
    }


    /// <summary>
    /// Same flow as TD_5_3_2_4_Test7b, but it runs scenario 9, 5 and grades the Control Error
    /// packet sent after the Digital Ping phase. The 1.c check passes on the packet's presence
    /// alone, with no code check.
    /// </summary>
    public class TD_5_3_2_4_Test7c : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Takes the shared tester communication object and starts an empty helper list that
        /// ValidateTest can count before any run.
        /// </summary>
        public TD_5_3_2_4_Test7c()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bReturnStatus = false;
            try
            {

                ObjComm.Start_Service(testObj.TestId);
                string msg_5324_1_d = "Monitor Picoscope application and measure Tpingterm1 Time interval from header byte of Proprietary packet 0x28 to 50% stable value of BSUT remove signal.," + Environment.NewLine + "Update Measured values." + Environment.NewLine;
                string strMsg_5324_1_d = "Update Measured Tpingterm1 Time ";
                double dpingterm1 = 0;
                // An unselected case runs nothing and stores no capture, so ValidateTest later
                // reports that no messages were captured.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    msg_5324_1_d = "Monitor Picoscope application and measure Tpingterm4 Time interval from header byte of Control Error Packet to 50% stable value of BSUT remove signal.," + Environment.NewLine + "Update Measured values.";
                    strMsg_5324_1_d = "Update Measured Tpingterm4 Time ";
                    dpingterm1 = 0;

                    ObjComm.WaitFor(500);
                    ObjComm.StartTestCase(9, 5, CoilType.WPC);

                    ObjComm.Pol_UserInteractions(TestAction.Message_Prompt, CoilType.WPC);

                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.Power_Adapter_on, CoilType.WPC);
                    // Waits, for up to the two-minute delay, for the Control Error condition built
                    // by AddStatusMsgs7c.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs7c());

                    



                    // A skipped case still stores its capture below. ValidateTest then resets the
                    // result to NotSelected instead of grading.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SkippedByUser);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }


                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ST_None, CoilType.WPC));
                }
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ExecuteTest()" + ex?.ToString());
            }

            // Outside the try block, so the service is stopped even after a logged exception.
            ObjComm.Stop_Service(testObj.TestId);
            return bReturnStatus;
        }


        /// <summary>
        /// Only the first stored helper is graded. An empty list sets NoMessagesCapturedInReceiver
        /// with description index -1.
        /// </summary>
        public bool ValidateTest()
        {
            bool bReturnStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult test = testCase.TestResultObject;


                if (test.TestResult == TestResult.SkippedByUser)
                {
                    test.TestResult = TestResult.NotSelected;
                }
                else
                {
                    ValidateSubtest5(test, qIvalidationhelpers[0]);
                }



            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NoMessagesCapturedInReceiver);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);

            }


            return bReturnStatus;
        }

        /// <summary>
        /// Adds the 1.a gap check, the preamble check, the Control Error presence check and the
        /// Tpingterm4 settling check to testObj. An early return adds only the failing sub-result.
        /// The dpingTerm5 parameter is not read.
        /// </summary>
        public bool ValidateSubtest5(QITestResult testObj, QIvalidationhelper ipktdata, double dpingTerm5 = -1)
        {
            bool bReturnStatus = false;
            double dAccuracy = 0.00025;

            try
            {
                QITestResult testResObj = new QITestResult("5.3.2.4(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping ", 1);
                QIPhaseControl pingsphase = m_ObjComm.objhelper.GetExpectedQIphase(ipktdata.QIPhaseControl, Phase_Type.Negotiation_phase);
                if (pingsphase != null)
                {
                    // Moves from the first Negotiation phase back to the Digital Ping phase before
                    // it, where the proprietary packet is taken.
                    pingsphase = m_ObjComm.objhelper.GetPreviousQIPhase(ipktdata.QIPhaseControl, Phase_Type.Digital_Ping, pingsphase.index);

                    QIMsg iProprietarymsg = ObjComm.objhelper.GetExpectedPacketfromPhase(pingsphase, MsgType.ProprietaryPacket);

                    // Searches from the Digital Ping phase's index for the Negotiation phase that
                    // follows it. The Control Error packet must be in that phase.
                    pingsphase = m_ObjComm.objhelper.GetExpectedQIphase(ipktdata.QIPhaseControl, Phase_Type.Negotiation_phase, pingsphase.index);
                    QITestResult tobj = new QITestResult("5.3.2.4(1.c): Verify Control Error Packet ", 3);
                    if (pingsphase != null)
                    {
                        double dactualPingterm1 = -1;
                        double dPingterm1 = -1;
                        QIMsg iPackets = ObjComm.objhelper.GetExpectedPacketfromPhase(pingsphase, MsgType.Control_Error);
                        if (iPackets != null)
                        {
                            tobj.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {

                            tobj.UpdateTestResult(TestResult.NoMessagesCapturedInReceiver);
                            tobj.UpdateTestDesc("Tester could not send Control Error Packet. verify setup and re-run if required");
                            testObj.AddTest(tobj, true);
                            return false;
                        }

                        dactualPingterm1 = iPackets.dStartheaderTime - iProprietarymsg.dStopTime;
                        dPingterm1 = 40;
                        // Uses the same 0.03975 to 0.04025 s window as Test7b. For example, a gap
                        // of 0.0398 passes and one of 0.0397 fails.
                        if ((dactualPingterm1 < (dPingterm1 * 0.001) - dAccuracy) || (dactualPingterm1 > (dPingterm1 * 0.001) + dAccuracy))
                        {
                            testResObj.UpdateTestResult(TestResult.NoMessagesCapturedInReceiver);
                            testResObj.UpdateTestDesc("Tester failed to send Control error packet with in Tping time interval, measured time is  :" + StaticHelpers.FormatTime(dactualPingterm1, Units.MICRO) + ", Expected is :" + dPingterm1.ToString() + "ms.");
                        }
                        else
                        {
                            testResObj.UpdateTestResult(TestResult.PASS);
                            testResObj.UpdateTestDesc("Tester sent Control error packet in Tping time interval, measured time is  :" + StaticHelpers.FormatTime(dactualPingterm1, Units.MICRO) + ", Limit :" + dPingterm1.ToString() + "ms.");
                        }

                        // Ties the 1.a result to the Control Error packet's global index, its
                        // header start time and the proprietary packet's stop time.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResObj, iPackets.GlobalPktIndex, iPackets.dStartheaderTime, iProprietarymsg.dStopTime);

                        testObj.AddTest(testResObj, true);

                        QITestResult preamblecheck = new QITestResult("5.3.2.4(1.b): 11 bit Preamble checking", 2);
                        m_ObjComm.objhelper.ValidatePreamble(preamblecheck, pingsphase);
                        testObj.AddTest(preamblecheck, true);


                        // The Control Error result is set to PASS as soon as the packet is found,
                        // and is added after the preamble result.
                        testObj.AddTest(tobj, true);



                        QITestResult ftestobj = new QITestResult("5.3.2.4(3) : Measure Time interval (Tpingterm4) of AC signal ", 1);
                        // The first Power Receiver status packet in the FOD phase after the
                        // Negotiation phase ends the settling measurement.
                        QIPhaseControl objExpPhase2 = m_ObjComm.objhelper.GetExpectedQIphase(ipktdata.QIPhaseControl, Phase_Type.FOD, pingsphase.index);
                        if (iPackets != null && objExpPhase2 != null)
                        {
                            QIMsg firstping1 = ObjComm.objhelper.GetExpectedPacketfromPhase(objExpPhase2, MsgType.Power_Receiver_MsgStatus_Packet);
                            double dpingTerm4 = -1;
                            dpingTerm4 = ObjComm.objhelper.Get50perStabletime(iPackets, firstping1, false, true);

                            // Passes only between 0 and 0.029 s exclusive. A result of -1 or 0
                            // counts as FAIL.
                            if ((dpingTerm4 > 0) && (dpingTerm4 < 0.029))
                            {
                                ftestobj.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                ftestobj.UpdateTestResult(TestResult.FAIL);
                            }
                            ftestobj.UpdateTestDesc(" Time interval (Tpingterm4) of AC signal is " + StaticHelpers.FormatTime(dpingTerm4, Units.MICRO) + ", Limit : 29 ms.");

                            // Stores Tpingterm4 in seconds, with the Control Error packet's start
                            // time as its reference.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Tpingterm4", iPackets.dStartTime.ToString(), dpingTerm4.ToString(), Measurement_Unit.Second, "None"));

                            ModuleHelperTPR.Map_TestResult_Index_Timing(ftestobj, iPackets.GlobalPktIndex, iPackets.dStartheaderTime, iPackets.dStopTime); //mapping index pts

                            testObj.AddTest(ftestobj, true);
                        }
                        else
                        {
                            // A missing FOD phase is reported as FAIL here, while Test7b reports
                            // NoMessagesCapturedInReceiver in the same case.
                            ftestobj.UpdateTestResult(TestResult.FAIL);
                            ftestobj.UpdateTestDesc("BSUT could not terminated, verify capture and re-run if required.");
                            testObj.AddTest(ftestobj, true);
                        }

                    }
                    else
                    {

                        tobj.UpdateTestResult(TestResult.NoMessagesCapturedInReceiver);
                        tobj.UpdateTestDesc("Tester could not initiated Power Transfer phase packet, verify setup and re-run again.");
                        testObj.AddTest(tobj, true);
                        return false;
                    }

                }

                else
                {
                    // Reached when the capture has no Negotiation phase at all.
                    testResObj.UpdateTestResult(TestResult.NoMessagesCapturedInReceiver);
                    testResObj.UpdateTestDesc("Tester could not Sent Control Error Packet, verify setup and re-run again.");
                    testObj.AddTest(testResObj, true);
                    return false;

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the method falls through to return false. Sub-results
                // added before the throw remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "5.3.2.4-> ValidateSubtest5 () : " + ex?.ToString());
            }
            return bReturnStatus;
        }

        
        /// <summary>
        /// Builds the wait condition for ExecuteTestcase: one element expecting a Control_Error
        /// message, with its received and not-yet-received prompts.
        /// </summary>
        public StatusMessage AddStatusMsgs7c()
        {
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();

            StatusMessageElement pingrespmsg = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Message_Name_Value);
            pingrespmsg.strReceivedExpData = "Tester sent Control Error message with CE 0x00.";
            pingrespmsg.strNotreceivedExpData = "Tester yet to send Control Error message, please adjust the coil !";
            messageElements.Add(pingrespmsg);
           

            return new StatusMessage(messageElements, 3);
        }

    }
}
