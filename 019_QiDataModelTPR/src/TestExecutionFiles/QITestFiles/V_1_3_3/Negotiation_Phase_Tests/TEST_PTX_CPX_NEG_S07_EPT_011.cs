/*
 * Defines three Qi negotiation-phase test cases, each asking the tester for one kind of EPT data
 * packet and then grading the captured traffic. ExecuteTestcase configures the tester, prompts the
 * operator, waits for messages using the prompt from AddStatusMsgs, and stores the capture as a
 * QIvalidationhelper. ValidateTest passes the first stored helper to ValidateSubTest, which finds
 * the relevant phase, checks the first BSUT packet's header, checks the spacing of the phase's
 * BSUT packets, and measures T-terminate. The classes differ only in the requested packet and the
 * expected header value, which in the last class is a random payload kept in a field between the
 * two calls.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;



namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests

{
    /// <summary>
    /// Test case that requests the EPT_REP_PCKT packet and passes the header check only when the
    /// first BSUT packet in the selected phase decodes to 0x0C; the rest of its flow is shared with
    /// the two classes below.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_EPT_011 : TCExecutionAbstract
    {


        // Run the test script
        public override bool ExecuteTestcase()
        {
            // Not assigned again in this method; the outcome of the run is handed to validation
            // through qIvalidationhelpers.
            bool result = false;



            //initialize the service
            ObjComm.Start_Service(testCase.TestId.ToString(), null);



            //Run the Test case if seleceted()
            if (testCase.TestResultObject.m_IsSelected)
            {

                //Enum decoding 
                List<Byte> byaDepPar = new List<Byte>();

                // EnumDecodeV_1_3 turns the requested packet enum into the dependent-parameter
                // bytes, replacing the empty list created just above; these bytes are what
                // StartTestCase_V_1_3 receives as its packet selection.
                byaDepPar = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3.EPT_REP_PCKT), -1);



                // Starts the negotiation-phase test on the HFO coil in the EPT_Plan_B_reports
                // section, passing byaDepPar; the operator prompts that follow come after the
                // tester is configured, so the charge is restarted against this configuration.
                ObjComm.StartTestCase_V_1_3((int)QITestToolApplicationHelpers.QITestSelection.Negotiation_Phase_Test,
                    CoilType.HFO_coil,
                    SectionID.EPT_Plan_B_reports,

                    false,
                    true,
                    byaDepPar,
                    false,
                    -1,
                    true,
                    0);

                //Ask user to restart the charge
                ObjComm.Pol_UserInteractions(TestAction.RESTART_CHARGE,
                    CoilType.LFO_coil,
                    true,
                    true,
                    false);


                //Wait to bring the coil on TX
                ObjComm.Pol_UserInteractions(TestAction.COIL_ON_CENTER,
                                            CoilType.HFO_coil,
                                            true,
                                            true,
                                            false);
                //wait for the updated messages
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //add qi validation helper for the current testcase
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.HFO_coil));


            }
            //End of the service
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            // The stop call runs whether or not the case was selected, so a Start_Service is
            // always paired with a Stop_Service; when the case is not selected no helper is added
            // and ValidateTest falls into its NotAvailable branch.
            return result;

        }



        /// <summary>
        /// Must run after ExecuteTestcase, because it reads the helper that ExecuteTestcase
        /// appends; the top-level verdict comes from the sub-results that ValidateSubTest adds to
        /// TestResultObject.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;


            // An empty list means nothing was captured (case not selected, or execution did not
            // reach the capture), which is reported as NotAvailable rather than FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated, even if more than one has been added; the
                // overall result is then re-applied from the value TestResultObject already holds
                // after its sub-tests were added.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                //Get the final test results , calculated based on sub tests.

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);





            }
            else
            {

                // NotAvailable plus an explanatory description tells the operator the setup, not
                // the device, needs attention.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");


            }

            // The returned flag is never set in this method, so the verdict must be read from
            // TestResultObject.
            return result;

        }

        /// <summary>
        ///  validation for individual test case
        /// </summary>
        /// <param name="qITest"> Top level folder to add the results</param>
        /// <param name="qIvalidationhelper">Actual Captured data</param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // The verdict is carried by the QITestResult entries added to qITest; this flag is
            // returned unchanged.
            bool result = false;


            // Any exception below is caught and logged, and whatever sections were already added
            // to qITest before it stay in place.
            try
            {
                //add all the results under the section
                QITestResult All_Results_Section = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep packet",1);
                // The second numeric argument orders the three sections: packet check 1,
                // T-terminate 2, consecutive packets 3.
                QITestResult t_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);
                QITestResult Consecutive_packets = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify consecutive EPT packets", 3);

                // Phase selection: when a power transfer phase exists, the powerOffset phase just
                // before its index is used; otherwise the powerOffset phase is looked up directly
                // with argument 1. Either lookup can return null, which is handled below.
                QIPhaseControl qIp_Open_Loop = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                //get power transfer phase stamps after this phase, if the phase not found then check in the negotiation phase with power offset 0
                if (qIp_Open_Loop == null)
                    qIp_Open_Loop = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.powerOffset_phase, 1);
                else
                    qIp_Open_Loop = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.powerOffset_phase, qIp_Open_Loop.index);
                // With no usable phase nothing else can be measured, so only the packet section is
                // reported as NotAvailable.
                if (qIp_Open_Loop != null)
                {
                    // This picks a single BSUT packet from the phase through the helper; its
                    // header is what the pass condition tests.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIp_Open_Loop, MsgType.BSUT);

                    // A phase without a BSUT packet means the tester sent nothing to check, so the
                    // else branch reports NotAvailable and skips the timing sections.
                    if (Illegal_pkt != null)
                    {
                        // A mismatched header yields NotAvailable instead of FAIL, since the
                        // packet under test comes from the tester rather than the device.
                        QIMsgElement Packet_element = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Header);
                        // Get detection state of the decoded data packet
                        if (Packet_element.ParamValue == 0x0C)
                        {
                            All_Results_Section.UpdateTestResult(TestResult.PASS);
                            All_Results_Section.UpdateTestDesc("Tester sent EPT/rep data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        }
                        else
                        {
                            All_Results_Section.UpdateTestResult(TestResult.NotAvailable);
                            All_Results_Section.UpdateTestDesc("Tester unable to send EPT/rep data packet.");
                        }

                        // Links the packet section to the packet's global index and start/stop
                        // times so the report can point at the exact packet in the trace.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(All_Results_Section, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // The packet section is added before the timing checks, so it is kept even
                        // if a later step throws.
                        qITest.AddTest(All_Results_Section);
                        //Get the last packet sent by BSUT
                        //Get the BSUT packets from the phase
                        List<QIMsg> lstBSUTmsgs = qIp_Open_Loop.qIMsgs.FindAll(x => x.msgType == MsgType.BSUT);

                        // The last BSUT packet in the phase becomes the reference for T-terminate.
                        // For BSUT packets starting at 100, 160 and 220 ms, the reference is 220
                        // ms; a coil-voltage assertion at 240 ms qualifies below, while one at 150
                        // ms does not.
                        if (lstBSUTmsgs.Count > 0)
                            Illegal_pkt = lstBSUTmsgs.Last();
                        else Illegal_pkt = null;



                        // The description and the timing check both use the full BSUT list from
                        // this phase, not only the packet examined above.
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(Consecutive_packets, lstBSUTmsgs);

                        // Packet outintervals

                        ObjComm.objhelper.ValidateConsecutivePacketTiming(Consecutive_packets, lstBSUTmsgs, 60.0, 20.0);


                        // The consecutive-packets section is recorded after both its description
                        // and its timing have been filled in by the helpers.
                        qITest.AddTest(Consecutive_packets);

                        // Find returns the first coil-voltage assertion in list order whose start
                        // is later than the reference packet's start; a coil-voltage assertion,
                        // when present, takes precedence over the T_SIGNAL_0884E message searched
                        // in the else branch.
                        AssersionMsg A_msg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.AMSG_COIL_VTG && x.dStartTime > Illegal_pkt.dStartTime);
                        if (A_msg != null)
                        {
                            //capture the time at which the BSUT tries to communicate back.
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(t_terminate, A_msg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback source for T-terminate: the first T_SIGNAL_0884E message in
                            // the full capture that starts after the reference packet.
                            QIMsg q_msg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.T_SIGNAL_0884E && x.dStartTime > Illegal_pkt.dStartTime);
                            if (q_msg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(t_terminate, q_msg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither later event was captured, so the detach is treated as
                                // not having happened and T-terminate fails outright.
                                t_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                t_terminate.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        // T-terminate is added in every branch that reached the packet checks, so
                        // a run with a BSUT packet always reports all three sections.
                        qITest.AddTest(t_terminate);

                    }
                    else
                    {
                        // Phase found but it contains no BSUT packet; only the packet section is
                        // reported.
                        All_Results_Section.UpdateTestResult(TestResult.NotAvailable);
                        All_Results_Section.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");


                        //add the result to the test case obj
                        qITest.AddTest(All_Results_Section);

                    }
                }
                else
                {
                    // Same NotAvailable outcome as a missing packet, but reached when neither
                    // phase lookup returned a phase.
                    All_Results_Section.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                    All_Results_Section.UpdateTestResult(TestResult.NotAvailable);
                    qITest.AddTest(All_Results_Section);
                }
            }

            catch (Exception ex)
            {
                // The log entry is labelled ValidateTest() and carries the test id with the
                // exception text, which is the only trace of a failure inside the sub-test.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE,
              testCase.TestId.ToString() + " --> ValidateTest()" + ex);
            }


            // Returned unchanged from its initial value; callers rely on qITest for the outcome.
            return result;
        }

        //Step 3 - Add the Msgs to show on the QI Controller
        public StatusMessage AddStatusMsgs()
        {
            // Builds the prompt that waitforvalidMsgs shows on the QI Controller while waiting for
            // messages.
            List<StatusMessageElement> lstElements = new List<StatusMessageElement>();
            // A single element watches BSUT messages decoded by EPT_Reason_Code; the first text
            // below is shown once such a packet arrives, the second while it has not.
            StatusMessageElement eptElement = new StatusMessageElement(MsgType.BSUT, false, 1, MsgDecodedEnum.EPT_Reason_Code);
            eptElement.strReceivedExpData = "Tester sent EPT data packet.";
            eptElement.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
            lstElements.Add(eptElement);
            // The list holds exactly one element, and the StatusMessage is built fresh on each
            // call.
            return new StatusMessage(lstElements, 1);
        }

    }


/// <summary>
/// Same flow as the class above, but requests EPT_NFC_PCKT and expects the first BSUT packet's
/// header to decode to 0x0D.
/// </summary>
class TEST_PTX_CPX_NEG_S07_EPT_012 : TCExecutionAbstract
{


    // Run the test script
    public override bool ExecuteTestcase()
    {
        // Left false; the capture stored in qIvalidationhelpers is what carries the run forward to
        // validation.
        bool result = false;



        //initialize the service
        ObjComm.Start_Service(testCase.TestId.ToString(), null);



        //Run the Test case if seleceted()
        if (testCase.TestResultObject.m_IsSelected)
        {

            //Enum decoding 
            List<Byte> byaDepPar = new List<Byte>();

            // The requested enum is the only input that differs from the previous class's
            // execution; the decoded bytes replace the empty list.
            byaDepPar = ObjComm.EnumDecodeV_1_3((AdditionalTestcasesEnum_V_1_3.EPT_NFC_PCKT), -1);



            // Arguments match the previous class, so only byaDepPar changes what the tester is
            // asked to send.
            ObjComm.StartTestCase_V_1_3((int)QITestToolApplicationHelpers.QITestSelection.Negotiation_Phase_Test,
                CoilType.HFO_coil,
                SectionID.EPT_Plan_B_reports,

                false,
                true,
                byaDepPar,
                false,
                -1,
                true,
                0);

            //Ask user to restart the charge
            ObjComm.Pol_UserInteractions(TestAction.RESTART_CHARGE,
                CoilType.LFO_coil,
                true,
                true,
                false);


            //Wait to bring the coil on TX
            ObjComm.Pol_UserInteractions(TestAction.COIL_ON_CENTER,
                                        CoilType.HFO_coil,
                                        true,
                                        true,
                                        false);
            //wait for the updated messages
            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

            //add qi validation helper for the current testcase
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.HFO_coil));


        }
        //End of the service
        ObjComm.Stop_Service(testCase.TestId.ToString(), null);
        // Stop_Service follows Start_Service whether or not the case ran.
        return result;

    }



    /// <summary>
    /// Depends on ExecuteTestcase having appended the captured-message helper beforehand.
    /// </summary>
    public override bool ValidateTest()
    {
        bool result = false;


        // No captured helper leads to NotAvailable with a setup hint.
        if (qIvalidationhelpers.Count > 0)
        {
            // Only the first helper is graded, and the overall result is re-applied from
            // TestResultObject's current value.
            result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

            //Get the final test results , calculated based on sub tests.

            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);





        }
        else
        {

            // Reported as unavailable rather than failed, because no data was captured.
            testCase.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
            testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");


        }

        // Not set on either branch; read the verdict from TestResultObject.
        return result;

    }

    /// <summary>
    ///  validation for individual test case
    /// </summary>
    /// <param name="qITest"> Top level folder to add the results</param>
    /// <param name="qIvalidationhelper">Actual Captured data</param>
    /// <returns></returns>
    public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
    {
        // The outcome is recorded in qITest, not in this flag.
        bool result = false;


        // Exceptions are logged below; sections added before the throw remain in qITest.
        try
        {
            //add all the results under the section
            QITestResult All_Results_Section = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/nfc packet",1);
            // Index 2 places T-terminate between the packet check and the consecutive-packets
            // section.
            QITestResult t_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);
            QITestResult Consecutive_packets = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify consecutive EPT packets", 3);

            // Same selection as the first class: the powerOffset phase before the power transfer
            // phase if one exists, else a direct lookup with argument 1.
            QIPhaseControl qIp_Open_Loop = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            //get power transfer phase stamps after this phase, if the phase not found then check in the negotiation phase with power offset 0
            if (qIp_Open_Loop == null)
                qIp_Open_Loop = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.powerOffset_phase, 1);
            else
                qIp_Open_Loop = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.powerOffset_phase, qIp_Open_Loop.index);
            // A null phase ends validation with only the NotAvailable packet section.
            if (qIp_Open_Loop != null)
            {
                // The examined packet is the one the helper selects from this phase; the timing
                // checks later use every BSUT packet.
                QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIp_Open_Loop, MsgType.BSUT);

                if (Illegal_pkt != null)
                {
                    // Here a header value of 0x0D is required for PASS; any other value gives
                    // NotAvailable with the NFC description.
                    QIMsgElement Packet_element = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Header);
                    // Get detection state of the decoded data packet
                    if (Packet_element.ParamValue == 0x0D)
                    {
                        All_Results_Section.UpdateTestResult(TestResult.PASS);
                        All_Results_Section.UpdateTestDesc("Tester sent EPT/nfc data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                    }
                    else
                    {
                        All_Results_Section.UpdateTestResult(TestResult.NotAvailable);
                        All_Results_Section.UpdateTestDesc("Tester unable to send EPT/nfc data packet.");
                    }

                    // Attaches packet index and timing so the reported row maps back to the trace.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(All_Results_Section, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                    // Added first, so the packet result survives even if a later step throws.
                    qITest.AddTest(All_Results_Section);
                    //Get the last packet sent by BSUT
                    //Get the BSUT packets from the phase
                    List<QIMsg> lstBSUTmsgs = qIp_Open_Loop.qIMsgs.FindAll(x => x.msgType == MsgType.BSUT);

                    // The reference moves to the last BSUT packet in the phase; T-terminate is
                    // measured from there, not from the packet examined above.
                    if (lstBSUTmsgs.Count > 0)
                        Illegal_pkt = lstBSUTmsgs.Last();
                    else Illegal_pkt = null;



                    // The description and the timing check use the whole BSUT list of the phase.
                    ObjComm.objhelper.UpdateConsecutivePacketsDescription(Consecutive_packets, lstBSUTmsgs);

                    // Packet outintervals

                    ObjComm.objhelper.ValidateConsecutivePacketTiming(Consecutive_packets, lstBSUTmsgs, 60.0, 20.0);


                    // Added only after both helper calls have filled it in.
                    qITest.AddTest(Consecutive_packets);

                    // The first coil-voltage assertion later than the reference packet is
                    // preferred over the T_SIGNAL_0884E fallback below.
                    AssersionMsg A_msg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.AMSG_COIL_VTG && x.dStartTime > Illegal_pkt.dStartTime);
                    if (A_msg != null)
                    {
                        //capture the time at which the BSUT tries to communicate back.
                        ObjComm.objhelper.GetT_terminatefromCoilVtg(t_terminate, A_msg, Illegal_pkt, testCase.m_MeasurementObj);
                    }
                    else
                    {
                        // Searched in the full capture only when no later coil-voltage assertion
                        // exists.
                        QIMsg q_msg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.T_SIGNAL_0884E && x.dStartTime > Illegal_pkt.dStartTime);
                        if (q_msg != null)
                        {
                            // The helper fills t_terminate from the signal message, the reference
                            // packet and the test's measurement object.
                            ObjComm.objhelper.GetT_terminate(t_terminate, q_msg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // No later event in either source counts as a failed detach.
                            t_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                            t_terminate.UpdateTestResult(TestResult.FAIL);
                        }
                    }

                    // Always added in this branch, alongside the packet and consecutive-packet
                    // sections.
                    qITest.AddTest(t_terminate);

                }
                else
                {
                    // The phase was found but holds no BSUT packet, so the timing sections are
                    // skipped.
                    All_Results_Section.UpdateTestResult(TestResult.NotAvailable);
                    All_Results_Section.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");


                    //add the result to the test case obj
                    qITest.AddTest(All_Results_Section);

                }
            }
            else
            {
                // Neither phase lookup returned a result.
                All_Results_Section.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                All_Results_Section.UpdateTestResult(TestResult.NotAvailable);
                qITest.AddTest(All_Results_Section);
            }
        }

        catch (Exception ex)
        {
            // Logged to the debug logger with the test id; the caller receives false with whatever
            // sections were already added.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE,
          testCase.TestId.ToString() + " --> ValidateTest()" + ex);
        }


        // Unchanged initial value.
        return result;
    }

    //Step 3 - Add the Msgs to show on the QI Controller
    public StatusMessage AddStatusMsgs()
    {
        // Prompt for waitforvalidMsgs, identical to the first class.
        List<StatusMessageElement> lstElements = new List<StatusMessageElement>();
        // One element tracking BSUT messages through the EPT_Reason_Code decoding.
        StatusMessageElement eptElement = new StatusMessageElement(MsgType.BSUT, false, 1, MsgDecodedEnum.EPT_Reason_Code);
        eptElement.strReceivedExpData = "Tester sent EPT data packet.";
        eptElement.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
        lstElements.Add(eptElement);
        // A new StatusMessage wrapping the single element is returned on each call.
        return new StatusMessage(lstElements, 1);
    }

}

/// <summary>
/// Variant that asks the tester to send a random payload byte and passes the header check only when
/// the first BSUT packet's header equals that same byte.
/// </summary>
class TEST_PTX_CPX_NEG_S07_EPT_014 : TCExecutionAbstract
{

     /// <summary>
     /// Shared between ExecuteTestcase, which sets it, and ValidateSubTest, which compares against
     /// it; if validation runs on an instance whose ExecuteTestcase never took the selected branch,
     /// the comparison is made against 0.
     /// </summary>
     private byte payload = 0;
    // Run the test script
    public override bool ExecuteTestcase()
    {
        // Not changed below; the capture goes to qIvalidationhelpers.
        bool result = false;



        //initialize the service
        ObjComm.Start_Service(testCase.TestId.ToString(), null);



        //Run the Test case if seleceted()
        if (testCase.TestResultObject.m_IsSelected)
        {

            // A new random value is drawn on each selected run, so the expected header changes
            // from run to run and only the same instance can validate it.
            payload = ObjComm.objhelper.getEPTRandomPayload();

            // Dependent parameters are built directly instead of through EnumDecodeV_1_3: the
            // leading 0x02 followed by the random payload. For a drawn payload of 0x1F the list is
            // { 0x02, 0x1F }.
            List<Byte> byaDepPar = new List<Byte>() { 0x02, payload };

            



            // The call is the same as in the other classes; only the dependent-parameter bytes
            // differ.
            ObjComm.StartTestCase_V_1_3((int)QITestToolApplicationHelpers.QITestSelection.Negotiation_Phase_Test,
                CoilType.HFO_coil,
                SectionID.EPT_Plan_B_reports,

                false,
                true,
                byaDepPar,
                false,
                -1,
                true,
                0);

            //Ask user to restart the charge
            ObjComm.Pol_UserInteractions(TestAction.RESTART_CHARGE,
                CoilType.LFO_coil,
                true,
                true,
                false);


            //Wait to bring the coil on TX
            ObjComm.Pol_UserInteractions(TestAction.COIL_ON_CENTER,
                                        CoilType.HFO_coil,
                                        true,
                                        true,
                                        false);
            //wait for the updated messages
            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

            //add qi validation helper for the current testcase
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.HFO_coil));


        }
        //End of the service
        ObjComm.Stop_Service(testCase.TestId.ToString(), null);
        // Stop_Service runs whether or not the case was selected.
        return result;

    }



    /// <summary>
    /// Must follow ExecuteTestcase on the same instance so that both the helper and payload are
    /// set.
    /// </summary>
    public override bool ValidateTest()
    {
        bool result = false;


        // Without a captured helper the case is NotAvailable.
        if (qIvalidationhelpers.Count > 0)
        {
            // Grades only the first helper, then re-applies TestResultObject's current result.
            result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

            //Get the final test results , calculated based on sub tests.

            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);





        }
        else
        {

            // Unavailable rather than failed, since nothing was captured to judge.
            testCase.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
            testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");


        }

        // Left false on both paths.
        return result;

    }

    /// <summary>
    ///  validation for individual test case
    /// </summary>
    /// <param name="qITest"> Top level folder to add the results</param>
    /// <param name="qIvalidationhelper">Actual Captured data</param>
    /// <returns></returns>
    public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
    {
        // Outcome lives in the result sections added to qITest.
        bool result = false;


        // Exceptions are caught and logged below.
        try
        {
            //add all the results under the section
            QITestResult All_Results_Section = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/reserved packet",1);
            // Index 2 orders T-terminate between the other two sections.
            QITestResult t_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);
            QITestResult Consecutive_packets = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify consecutive EPT packets", 3);

            // Same phase selection as the other classes, with the same null fallback.
            QIPhaseControl qIp_Open_Loop = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            //get power transfer phase stamps after this phase, if the phase not found then check in the negotiation phase with power offset 0
            if (qIp_Open_Loop == null)
                qIp_Open_Loop = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.powerOffset_phase, 1);
            else
                qIp_Open_Loop = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.powerOffset_phase, qIp_Open_Loop.index);
            // Null here ends validation with only the NotAvailable packet section.
            if (qIp_Open_Loop != null)
            {
                // The header check below is applied to this packet.
                QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIp_Open_Loop, MsgType.BSUT);

                if (Illegal_pkt != null)
                {
                    // The header must equal the payload field drawn in ExecuteTestcase; with
                    // payload 0x1F, a header of 0x1F passes and anything else gives NotAvailable.
                    QIMsgElement Packet_element = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Header);
                    // Get detection state of the decoded data packet
                    if (Packet_element.ParamValue == payload)
                    {
                        All_Results_Section.UpdateTestResult(TestResult.PASS);
                        All_Results_Section.UpdateTestDesc("Tester sent EPT/reserved data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                    }
                    else
                    {
                        All_Results_Section.UpdateTestResult(TestResult.NotAvailable);
                        All_Results_Section.UpdateTestDesc("Tester unable to send EPT/reserved data packet.");
                    }

                    // Records index and timing for the packet row in the report.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(All_Results_Section, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                    // Added before the timing checks so it is kept if they throw.
                    qITest.AddTest(All_Results_Section);
                    //Get the last packet sent by BSUT
                    //Get the BSUT packets from the phase
                    List<QIMsg> lstBSUTmsgs = qIp_Open_Loop.qIMsgs.FindAll(x => x.msgType == MsgType.BSUT);

                    // T-terminate is measured from the last BSUT packet of the phase.
                    if (lstBSUTmsgs.Count > 0)
                        Illegal_pkt = lstBSUTmsgs.Last();
                    else Illegal_pkt = null;



                    // Description and timing both cover all BSUT packets of the phase.
                    ObjComm.objhelper.UpdateConsecutivePacketsDescription(Consecutive_packets, lstBSUTmsgs);

                    // Packet outintervals

                    ObjComm.objhelper.ValidateConsecutivePacketTiming(Consecutive_packets, lstBSUTmsgs, 60.0, 20.0);


                    // Added after both helper calls have filled it in.
                    qITest.AddTest(Consecutive_packets);

                    // The first coil-voltage assertion after the reference packet is used in
                    // preference to a T_SIGNAL_0884E message.
                    AssersionMsg A_msg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.AMSG_COIL_VTG && x.dStartTime > Illegal_pkt.dStartTime);
                    if (A_msg != null)
                    {
                        //capture the time at which the BSUT tries to communicate back.
                        ObjComm.objhelper.GetT_terminatefromCoilVtg(t_terminate, A_msg, Illegal_pkt, testCase.m_MeasurementObj);
                    }
                    else
                    {
                        // Fallback used only when no later coil-voltage assertion was captured.
                        QIMsg q_msg = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.T_SIGNAL_0884E && x.dStartTime > Illegal_pkt.dStartTime);
                        if (q_msg != null)
                        {
                            ObjComm.objhelper.GetT_terminate(t_terminate, q_msg, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // No later event in either source means T-terminate fails.
                            t_terminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                            t_terminate.UpdateTestResult(TestResult.FAIL);
                        }
                    }

                    // Added on every path that found a BSUT packet.
                    qITest.AddTest(t_terminate);

                }
                else
                {
                    // Phase present but without a BSUT packet.
                    All_Results_Section.UpdateTestResult(TestResult.NotAvailable);
                    All_Results_Section.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");


                    //add the result to the test case obj
                    qITest.AddTest(All_Results_Section);

                }
            }
            else
            {
                // No phase returned by either lookup.
                All_Results_Section.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
                All_Results_Section.UpdateTestResult(TestResult.NotAvailable);
                qITest.AddTest(All_Results_Section);
            }
        }

        catch (Exception ex)
        {
            // Logged with the test id; previously added sections remain.
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG_MODE,
          testCase.TestId.ToString() + " --> ValidateTest()" + ex);
        }


        // Returned at its initial value.
        return result;
    }

    //Step 3 - Add the Msgs to show on the QI Controller
    public StatusMessage AddStatusMsgs()
    {
        // Prompt shown while waitforvalidMsgs waits, the same for all three classes.
        List<StatusMessageElement> lstElements = new List<StatusMessageElement>();
        // Tracks BSUT messages decoded as EPT_Reason_Code, independent of the random payload.
        StatusMessageElement eptElement = new StatusMessageElement(MsgType.BSUT, false, 1, MsgDecodedEnum.EPT_Reason_Code);
        eptElement.strReceivedExpData = "Tester sent EPT data packet.";
        eptElement.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
        lstElements.Add(eptElement);
        // Returns a fresh single-element StatusMessage.
        return new StatusMessage(lstElements, 1);
    }



}
}
