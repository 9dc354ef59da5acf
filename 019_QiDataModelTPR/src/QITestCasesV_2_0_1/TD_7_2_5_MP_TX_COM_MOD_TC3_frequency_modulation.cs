/*
 * Runs one frequency-modulation compliance test in two calls that share state. ExecuteTestcase
 * drives the tester: it selects the coil, starts the service, arms the packet trigger, starts the
 * calibration section and waits for the DUT messages. It stores the captured message log in
 * qIvalidationhelpers and a waveform or log file path in outloaction. ValidateTest must run
 * afterwards, because it reads qIvalidationhelpers[0] and the file at outloaction to find the
 * calibration and negotiation phases, check the SRQ/fsk response and measure cycle-length
 * difference and two standard deviations against fixed limits. Both methods write outcomes onto
 * testObj's result object and return Decreed, which stays false on every path.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using Newtonsoft.Json.Serialization;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Instrumentation;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Windows.Forms;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Test case object created once per run; the same instance carries the captured messages and
    /// file path from ExecuteTestcase into ValidateTest, so the two calls must use one instance.
    /// </summary>
    public class TD_7_2_5_MP_TX_COM_MOD_TC3_frequency_modulation : iTestCase
    {
        /// <summary>
        /// Exposes the same field as testObj, so code below uses testCase and testObj
        /// interchangeably for the same TestCaseDetails.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Property for communication object
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// qIvalidationhelpers is used to store and retrieve all QI validation helper details.
        /// it is used in validate test method to retrieve the power transfer details
        /// from QIvalidationhelpers based on phase type
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Replaced in the constructor with the shared tester communication object, so the null
        /// initializer never survives construction.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Path to the waveform or log file that ValidateTest checks with File.Exists; it stays ""
        /// when ExecuteTestcase never reaches a capture branch, and File.Exists("") is false, which
        /// leads to the "Unable to find log files" result.
        /// </summary>
        private string outloaction = "";
        /// <summary>
        /// Base file name for saved waveforms, taken from the compliance enum at field
        /// initialization; it becomes "&lt;shortTestID&gt;.wfm" under DirSignalPath.
        /// </summary>
        private string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_5_TX_FREQ_MOD_TC3I);
        /// <summary>
        /// Gets the shared tester communication object and starts with an empty helper list so
        /// ExecuteTestcase can Add to it; ValidateTest reads index 0, so with the list still empty
        /// that read throws and the catch block reports NotTested.
        /// </summary>
        public TD_7_2_5_MP_TX_COM_MOD_TC3_frequency_modulation()
         {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
              
        /// <summary>
        /// Applicability comes first: only EPP with potential power below 15 or MP_NonEPP runs;
        /// everything else is marked SKIPPED. A selected, applicable case then takes one of two
        /// capture paths, one for Record/Certification and one that drives the scope live. An
        /// unselected case leaves the result untouched.
        /// </summary>
        public bool ExecuteTestcase()
        {
            
            bool Decreed = false;

            // Strict comparison: EPP with PotentialPowerValue 14.9 runs, EPP with exactly 15 is
            // skipped, and MP_NonEPP runs whatever the power value.
            if (((QIHelper._dutProfile == DutProfile.EPP) && (CommonHelper.PotentialPowerValue < 15)) || QIHelper._dutProfile == DutProfile.MP_NonEPP)
            {
                // Skips all tester activity when the test is not selected, so no helper entry is
                // added and outloaction stays as it was.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Record and Certification share one capture path without live scope control;
                    // they differ only in where the analysed file is expected afterwards.
                    if (((ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Record) || (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Certification)))
                    {
                       
                        // The test coil is selected before the service starts, and the same coil
                        // value goes into StartTestCase_V_1_3 and the helper entry.
                        CoilType selectedcoil = CoilType.CoilTest;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(selectedcoil, true);
                        //Start the service
                        ObjComm.Start_Service(this.testObj.TestId, null, false, 223);
                         
                        // Arms the packet trigger on Rpr messages for the SRQ TX-modulation
                        // request before the test case starts, so the capture window begins with
                        // the relevant traffic; the matching call with MsgType.NONE after capture
                        // disarms it.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Rpr, false, GeneralRequest.Srq_X, SpecificRequest.SRQTXmodulation, 0, 0x00);
                        List<byte> commandvalues = new List<byte>();
                        // The decoded command bytes come first, and 3 and 7 are appended after
                        // them, so the list always ends with the RP/3 and RP/7 enable values.
                        commandvalues = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TX_COMM_MOD_Tc3_rpr_SRQ, -1);
                        commandvalues.Add(3);//enabling RP/3
                        commandvalues.Add(7);//enabling RP/7
                        // Starts the test in the calibration section with the extended command
                        // list; the DUT traffic it triggers is what ValidateTest later searches
                        // for RP/1 and RP/8.
                        ObjComm.StartTestCase_V_1_3(1, selectedcoil, SectionID.calibration_qi11, true, true, commandvalues, false, -1, true, 0, false, false, -1);


                        //Pol for CA and start timer to capture log file 
                        ObjComm.Pol_UserInteractions(TestAction.connect, CoilType.CoilFullSample, true, true, false);                                            
                        // The operator is first asked to connect and then to place the test coil;
                        // the messages collected next are only valid after both prompts complete.
                        ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, selectedcoil, true, false, false);

                        //To verify all mandatory messages are received from the DUT.Minimum 10 messages and 5 minutes timer.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Snapshots the received messages into a new helper entry; ValidateTest
                        // reads only entry 0, so on a repeated execution the later snapshots are
                        // appended but not analysed.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, selectedcoil));
                        //end timer & pol to remove coil   
                        
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Certification)
                        {
                           // In Certification the analysed file is the log in DirSignalPath named
                           // from AppController.DMA3Filename plus "_DMA3.log"; no operator copy
                           // step is needed.
                           outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3" + ".log";
                        }
                        else
                        {
                            // In Record mode the operator must copy the waveform by hand; the path
                            // is set to where the file is expected, and ValidateTest only checks
                            // that it exists.
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm" +" \n once copied click Ok");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                       
                        // Disarms the packet trigger with MsgType.NONE before the service is
                        // stopped, mirroring the arming call.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NONE, false, GeneralRequest.Srq_X, SpecificRequest.SRQTXmodulation, 0, 0x00);

                        //stop the service
                        ObjComm.Stop_Service(this.testObj.TestId, null, false);
                    }                   
                    else
                    {
                        //Verify if scope is connected

                        if ((ScopeControl.ScopeConnectionStatus))
                        {
                            // Live-scope path: same coil, service and trigger sequence as above,
                            // but the scope acquires the signal directly.
                            CoilType selectedcoil = CoilType.CoilTest;
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(selectedcoil, true);
                            //Start the service
                            ObjComm.Start_Service(this.testObj.TestId, null, false, 223);
                            // The scope is put into a single acquisition and waited on before the
                            // packet trigger is armed and the test case starts, so the capture can
                            // catch the modulation traffic.
                            ObjComm.ScopeObj.RunSingle();
                            ObjComm.ScopeObj.Wait();

                            // Same trigger arming and command list as the Record/Certification
                            // path; the two branches send identical tester commands.
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.Rpr, false, GeneralRequest.Srq_X, SpecificRequest.SRQTXmodulation, 0, 0x00);
                            List<byte> commandvalues = new List<byte>();
                            commandvalues = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TX_COMM_MOD_Tc3_rpr_SRQ, -1);
                            commandvalues.Add(3);//enabling RP/3
                            commandvalues.Add(7);//enabling RP/7

                            //Send the select command for Calibration section
                            ObjComm.StartTestCase_V_1_3(1, selectedcoil, SectionID.calibration_qi11, true, true, commandvalues, false, -1, true, 0, false, false, -1);

                            //Pol for CA and start timer to capture log file
                            ObjComm.Pol_UserInteractions(TestAction.connect, CoilType.CoilFullSample, true, true, false);
                            // Coil placement comes after connect, matching the order in the other
                            // branch.
                            ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, selectedcoil, true, false, false);

                            //To verify all mandatory messages are received from the DUT.Minimum 10 messages and 5 minutes timer.
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            // Adds the message snapshot that ValidateTest uses as entry 0.
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, selectedcoil));
                            //end timer & pol to remove coil                        
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again." +" \n once captured click OK");
                            //To acquire channel 1 new data.

                            if (!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction))
                            {
                                 FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically," +
                                 "\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" + FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm" +
                                 " \n once copied click Ok");
                                 outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";

                            }
                           
                            //Stop Singal
                            ObjComm.ScopeObj.Wait();
                            // Disarms the packet trigger after the scope wait and before stopping
                            // the service.
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NONE, false, GeneralRequest.Srq_X, SpecificRequest.SRQTXmodulation, 0, 0x00);
                            
                            //stop the service
                            ObjComm.Stop_Service(this.testObj.TestId, null, false);
                        }
                        else
                        {
                            // Without a scope connection only a message is shown: no service
                            // starts, no helper entry is added and the result stays unchanged.
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and" +
                            " in Scope turn ON TekVisa LAN Server control then Try again.");
                        }
                    }
                }
            }
            else
            {
                // Outside the applicable profile the case is marked SKIPPED with an explanation;
                // ValidateTest later turns SKIPPED into NoConfig.
                testObj.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power <15W.");
            }

            // Decreed is never set to true, so this method returns false on every path.
            return Decreed;



        }

        /// <summary>
        /// Grades the data captured by ExecuteTestcase. It finds the calibration phase holding RP/1
        /// and the negotiation phase before it, checks the SRQ/fsk request and its response, then
        /// measures cycle lengths between RP/1 and the next control message. In Certification mode
        /// a non-PASS result is recomputed from the decoded coil voltage samples. Any exception
        /// ends as NotTested.
        /// </summary>
        public bool ValidateTest()
        {
            //Local variable declaration
            bool Decreed = false;


            // Any exception inside, including reading qIvalidationhelpers[0] on an empty list, is
            // caught below and reported as NotTested.
            try
            {
                //check result from executetestcase if executed, return test result to skipped 
                if (testObj.TestResultObject.TestResult == TestResult.SKIPPED)
                {
                    // A skipped case is converted to NoConfig and validation stops, so no
                    // sub-results are added for it.
                    testObj.TestResultObject.TestResult = TestResult.NoConfig;
                    return false;
                }


               

                //Nothing to validate when the test case already passed
                if (testObj.TestResultObject.TestResult == TestResult.PASS)
                {
                    // An already passing case is not re-validated; returning here keeps its
                    // existing sub-results.
                    return Decreed;
                }


                //Create QI test results for sub tests under TD_7_2_5_TX_FREQ_MOD_TC3
                QITestResult mediateds3Result = new QITestResult("TD_7_2_5 : Difference of the average cycle lengths", (int)ComplianceSubtestEnum.TD_7_2_5_qi_freq_debug_seq1_diff_ofavgcyclelen);
                // All four sub-results are created up front but only added to the result tree in
                // the branches that grade them.
                QITestResult mediateds3Result1 = new QITestResult("TD_7_2_5 : standard deviation of f_op", (int)ComplianceSubtestEnum.TD_7_2_5_qi_freq_debug_seq2_stddev_f_op);
                QITestResult mediateds3Result2 = new QITestResult("TD_7_2_5 : standard deviation of f_mod", (int)ComplianceSubtestEnum.TD_7_2_5_qi_freq_debug_seq2_stddev_f_mod);
                QITestResult mediateds3Result3 = new QITestResult("TD_7_2_5 : Validate SRQ/fsk data packet fields", (int)ComplianceSubtestEnum.TD_7_2_5_qi_freq_debug_seq_fsk_val);


                // Becomes true only when the SRQ/fsk packet gets an Rpa response; the measurement
                // step is gated on it.
                bool SRQfsktest = false;
                ////Get the Qi message details for Calibration phase from QIvalidationhelpers
                QIPhaseControl mediateds1Phasedetails = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Calibration_Phase, MsgType.Rpr, -1, MsgDecodedEnum.RP_1, false);
                
                if ((mediateds1Phasedetails != null))
                {

                    // Without the file at outloaction nothing is graded; the failure is reported
                    // only when the overall result is not already PASS.
                    if (File.Exists(outloaction))
                    {
                        // Starts empty and is replaced by FormatFSKEyeData in Certification mode;
                        // the Certification retry reads its CoilVoltage samples.
                        FSKEyeData formatedpackets = new FSKEyeData();
                        // Takes the negotiation phase that precedes the calibration phase's index,
                        // where the specific requests were sent.
                        QIPhaseControl med3Phasedetails = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, mediateds1Phasedetails.index);
                        if ((med3Phasedetails != null))
                        {
                            // The lookup with argument 2 must succeed, otherwise the case reports
                            // that the SRQ/rpr packet is missing.
                            QIMsg mediatedsOra2Message = ObjComm.objhelper.GetExpectedQIMessage(med3Phasedetails.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_2, 2);

                            if (mediatedsOra2Message != null)
                            {
                                // The lookup with argument 3 is the SRQ/fsk packet, which is then
                                // checked and whose response decides the rest.
                                QIMsg mediatedsOra3Message = ObjComm.objhelper.GetExpectedQIMessage(med3Phasedetails.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_2, 3);
                                if (mediatedsOra3Message != null)
                                {
                                    //Verify the expected values for Request Section and page info in negotiation phase 
                                    ObjComm.objhelper.VerifySpecificRequest_V2_0(mediateds3Result3, mediatedsOra3Message, 3, -1, 0, 1, 3);
                                   
                                    // Finds the DUT's reply to the SRQ/fsk packet among the
                                    // negotiation messages.
                                    QIMsg mediatedsResponseMessage = ObjComm.objhelper.GetQImessageResponse(med3Phasedetails.qIMsgs, mediatedsOra3Message, MsgDecodedEnum.RP_8);
                                    if (mediatedsResponseMessage != null)
                                    {
                                       
                                        // Only an Rpa reply passes; any other reply type fails and
                                        // blocks the measurement step, with the reply type and
                                        // time put in the description.
                                        if ((mediatedsResponseMessage.msgType == MsgType.Rpa))
                                        {
                                            SRQfsktest = true;
                                           
                                            mediateds3Result3.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            SRQfsktest = false;
                                            mediateds3Result3.UpdateTestResult(TestResult.FAIL);
                                        }
                                        mediateds3Result3.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", mediatedsResponseMessage.msgType, (StaticHelpers.FormatTime(mediatedsResponseMessage.dStartTime))));
                                    }
                                    else
                                    {
                                        SRQfsktest = false;
                                        mediateds3Result3.UpdateTestResult(TestResult.FAIL);
                                        mediateds3Result3.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                    }
                                    
                                    // The fsk sub-result is added whatever its outcome, before
                                    // deciding whether measurement runs.
                                    testObj.TestResultObject.AddTest(mediateds3Result3, true);

                                    // Measurement runs only after the DUT accepted the FSK
                                    // request; otherwise the whole case fails with the BSUT
                                    // message.
                                    if(SRQfsktest)
                                    {
                                        //To Check the RPR/1 message and find the nearest RPR/8 message which tells rpr/1 parameters are successfully set based on response by DUT
                                        QIMsg selectedMsg_RP_1_alt = ObjComm.objhelper.GetExpectedQIMessage(mediateds1Phasedetails.qIMsgs, MsgType.Rpr, MsgDecodedEnum.RP_1, 1);
                                        //To find expected RPR/8 message related to latest RPR/1 message based on start time                        
                                        QIMsg selectedMsg_RP_8 = mediateds1Phasedetails.qIMsgs.Find(x => x.msgCategory == MsgCategory.Control && (x.dStartTime > selectedMsg_RP_1_alt?.dStartTime));

                                        if (selectedMsg_RP_1_alt != null)
                                        {
                                            // The three measured values start at 0 and are filled
                                            // by GetFrequencyModulationDepth; every path that
                                            // skips that call returns before grading.
                                            List<FSKEyeData> formatedpackets_list = new List<FSKEyeData>();
                                            //Instance of qisignallane class
                                            QISignalLane mediatedsODYTDLane = new QISignalLane();
                                            double cycletoCycleavgtime = 0;
                                            double od_OP = 0;
                                            double od_Mod = 0;
                                            // Certification analyses logged packet data instead of
                                            // a waveform file; both RP_1 and the following control
                                            // message are required to bound the data.
                                            if ((ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Certification))
                                            {
                                                if ((selectedMsg_RP_8 != null))
                                                {

                                                    DataStreamService dsr = DataStreamService.getDatastreamerServiceObj();
                                                    //For DMAS Formatting log file datapackets
                                                    dsr.FormatFSKEyeData((double)selectedMsg_RP_1_alt.dStopTime, (double)selectedMsg_RP_8.dStartTime, out formatedpackets);

                                                    if (formatedpackets != null && formatedpackets.Timeperiods.Count > 0)
                                                    {
                                                        //Edge crossing method for computation of measurements
                                                        mediatedsODYTDLane.GetFrequencyModulationDepth(125, out cycletoCycleavgtime, out od_OP, out od_Mod, ModuleHelperTPR.scopeModeOfRun, formatedpackets);
                                                    }
                                                    else
                                                    {
                                                        // Missing packet data ends validation with a
                                                        // NotTested alert instead of grading the limits on
                                                        // zero values.
                                                        QITestResult MessageAlert = new QITestResult("Tester failed to calculate measurements", 0);
                                                        MessageAlert.UpdateTestResult(TestResult.NotTested);
                                                        testObj.TestResultObject.AddTest(MessageAlert, true);                                                       
                                                        return Decreed;
                                                    }
                                                    
                                                }
                                                else
                                                {
                                                    // Without a control message after RP_1 the window
                                                    // has no end, so validation stops with a NotTested
                                                    // alert.
                                                    QITestResult MessageAlert = new QITestResult("Tester failed to calculate measurements", 0);
                                                    MessageAlert.UpdateTestResult(TestResult.NotTested);
                                                    testObj.TestResultObject.AddTest(MessageAlert,true);                                                   
                                                    return Decreed;
                                                }
                                            }
                                            else
                                            {
                                                // Non-certification modes read the saved waveform
                                                // file, find edge crossings over the whole buffer
                                                // between the signal's high and low values, then
                                                // compute the same three measurements.
                                                mediatedsODYTDLane.ReadSignal(outloaction, 45);
                                                mediatedsODYTDLane.UpdateEdgeCrossings(mediatedsODYTDLane.m_Signal.HighValue, mediatedsODYTDLane.m_Signal.LowValue, 0,mediatedsODYTDLane.m_Signal.DataChunkBuffer.Length);
                                              
                                                mediatedsODYTDLane.GetFrequencyModulationDepth(125, out cycletoCycleavgtime, out od_OP, out od_Mod, ModuleHelperTPR.scopeModeOfRun);
                                            }
                                            //reflect test results on diff of the average cycle lengths
                                            if (cycletoCycleavgtime >= 249 && cycletoCycleavgtime <= 282)
                                                mediateds3Result.UpdateTestResult(TestResult.PASS);
                                            else
                                                mediateds3Result.UpdateTestResult(TestResult.FAIL);
                                            mediateds3Result.UpdateTestDesc("Difference of the average cycle lengths is :" + cycletoCycleavgtime.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                            //reflect test results on standard deviation of f_op
                                            if (od_OP <= 20)
                                                mediateds3Result1.UpdateTestResult(TestResult.PASS);
                                            else
                                                mediateds3Result1.UpdateTestResult(TestResult.FAIL);
                                            mediateds3Result1.UpdateTestDesc("standard deviation of f_op is :" + od_OP.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                            //reflect test results on standard deviation of f_mod
                                            if (od_Mod <= 20)
                                                mediateds3Result2.UpdateTestResult(TestResult.PASS);
                                            else
                                                mediateds3Result2.UpdateTestResult(TestResult.FAIL);
                                            mediateds3Result2.UpdateTestDesc("standard deviation of f_mod is :" + od_Mod.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                           


                                            //Add results to result tree
                                            testObj.TestResultObject.AddTest(mediateds3Result, true);
                                            testObj.TestResultObject.AddTest(mediateds3Result1, true);
                                            testObj.TestResultObject.AddTest(mediateds3Result2, true);

                                            // In Certification, a case that is not PASS after the
                                            // first grading gets a second attempt on the raw coil
                                            // voltage samples carried in formatedpackets.
                                            if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Certification)
                                            {
                                                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                                {
                                                    // ResetTestResults is called before recomputation;
                                                    // afterwards only the three measurement results are
                                                    // added again, and the SRQ/fsk result is not
                                                    // re-added.
                                                    testObj.TestResultObject.ResetTestResults();
                                                    //To Redo the testing using coilfullsample data

                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Compliance, string.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));

                                                    if (qIvalidationhelpers.Count > 0)
                                                    {
                                                        // Needs coil voltage samples from the formatted
                                                        // packets; with none, the retry ends as NotTested.
                                                        if ((formatedpackets.CoilVoltage).Count > 0)
                                                        {
                                                            // Casts each sample to ushort and decodes it as a
                                                            // 12-bit ADC value into a waveform list.
                                                            List<double> WaveformDataCoil = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, (formatedpackets.CoilVoltage).ConvertAll(x => (ushort)x));
                                                            // The lane signal is prepared by ReadSignal() and
                                                            // then its buffer, extremes, record length and
                                                            // sample rate are overwritten with the decoded coil
                                                            // data.
                                                            mediatedsODYTDLane.ReadSignal();
                                                            if ((WaveformDataCoil.Count > 0))
                                                            {
                                                                mediatedsODYTDLane.m_Signal.DataChunkBuffer = WaveformDataCoil.ToArray();
                                                                mediatedsODYTDLane.m_Signal.MaxValue = WaveformDataCoil.Max();
                                                                mediatedsODYTDLane.m_Signal.MinValue = WaveformDataCoil.Min();
                                                                // High and low thresholds are set to the data's max
                                                                // and min, and edge crossings are then found across
                                                                // the full buffer from index 0 to its length.
                                                                mediatedsODYTDLane.m_Signal.HighValue = WaveformDataCoil.Max();
                                                                mediatedsODYTDLane.m_Signal.LowValue = WaveformDataCoil.Min();
                                                                mediatedsODYTDLane.m_Signal.RecordLength = WaveformDataCoil.Count();
                                                                mediatedsODYTDLane.m_Signal.SampleRate = 240e-9;
                                                                mediatedsODYTDLane.UpdateEdgeCrossings(mediatedsODYTDLane.m_Signal.HighValue, mediatedsODYTDLane.m_Signal.LowValue,0,mediatedsODYTDLane.m_Signal.DataChunkBuffer.Length);
                                                                // Chunk bounds are set to cover the full decoded
                                                                // record.
                                                                mediatedsODYTDLane.m_Signal.ChunkStartIndex = 0;
                                                                mediatedsODYTDLane.m_Signal.ChunkEndIndex = WaveformDataCoil.Count();
                                                            }
                                                            else
                                                            {
                                                                QITestResult MessageAlert = new QITestResult("Tester failed to calculate measurements", 0);
                                                                MessageAlert.UpdateTestResult(TestResult.NotTested);
                                                                testObj.TestResultObject.AddTest(MessageAlert, true);
                                                                return Decreed;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            QITestResult MessageAlert = new QITestResult("Tester failed to calculate measurements", 0);
                                                            MessageAlert.UpdateTestResult(TestResult.NotTested);
                                                            testObj.TestResultObject.AddTest(MessageAlert,true);
                                                            return Decreed;
                                                        }

                                                        // Recomputes on the lane's decoded data using
                                                        // ModeOfRunningScope.Scope and no packet list, the
                                                        // same call form as the waveform-file path.
                                                        mediatedsODYTDLane.GetFrequencyModulationDepth(125, out cycletoCycleavgtime, out od_OP, out od_Mod,ModeOfRunningScope.Scope);
                                                        //reflect test results on diff of the average cycle lengths
                                                        if (cycletoCycleavgtime >= 249 && cycletoCycleavgtime <= 282)
                                                            mediateds3Result.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            mediateds3Result.UpdateTestResult(TestResult.FAIL);
                                                        mediateds3Result.UpdateTestDesc("Difference of the average cycle lengths is :" + cycletoCycleavgtime.ToString("#0.0#") + "ns, Limit: [249 ns ≤ 𝑇1 − 𝑇2 ≤ 282 ns]");
                                                        //reflect test results on standard deviation of f_op
                                                        if (od_OP <= 20)
                                                            mediateds3Result1.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            mediateds3Result1.UpdateTestResult(TestResult.FAIL);
                                                        mediateds3Result1.UpdateTestDesc("standard deviation of f_op is :" + od_OP.ToString("#0.0#") + "ns Limit :[<=20ns]");
                                                        //reflect test results on standard deviation of f_mod
                                                        if (od_Mod <= 20)
                                                            mediateds3Result2.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            mediateds3Result2.UpdateTestResult(TestResult.FAIL);
                                                        mediateds3Result2.UpdateTestDesc("standard deviation of f_mod is :" + od_Mod.ToString("#0.0#") + "ns Limit :[<=20ns]");

                                                        //Add results to result tree
                                                        testObj.TestResultObject.AddTest(mediateds3Result, true);
                                                        testObj.TestResultObject.AddTest(mediateds3Result1, true);
                                                        testObj.TestResultObject.AddTest(mediateds3Result2, true);
                                                    }
                                                    else
                                                    {
                                                        // Reported as NotTested when the helper list is
                                                        // empty at retry time.
                                                        QITestResult MessageAlert = new QITestResult("Tester failed to calculate measurements", 0);
                                                        MessageAlert.UpdateTestResult(TestResult.NotTested);
                                                        testObj.TestResultObject.AddTest(MessageAlert, true);
                                                        return Decreed;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Without an RP/1 message there is no analysis window,
                                            // so the overall result is NotTested, not FAIL.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                            testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet.");
                                        }
                                    }
                                    else
                                    {
                                        // A non-Rpa reply or no reply to SRQ/fsk makes the whole
                                        // case FAIL.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testObj.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                    }
                                }
                                else
                                {
                                    // Missing SRQ/fsk packet is reported as NotTested because the
                                    // DUT behaviour could not be observed.
                                    testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                }

                            }
                            else
                            {
                                // Missing SRQ/rpr packet also stops validation as NotTested.
                                testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                                testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet");
                            }
                        }
                        else
                        {
                            // No negotiation phase before calibration means no request packets can
                            // be checked.
                            testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                            testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation phase.");

                        }
                    }
                    else if (!(testCase.TestResultObject.TestResult == TestResult.PASS))
                    {
                        // The file check failed; NotTested is set unless the case already passed.
                        testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                        testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");

                    }                        
                }
                else
                {
                    // No calibration phase with RP_1 in the captured log stops everything as
                    // NotTested.
                    testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                    testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration phase.");
                }
            }
            catch (Exception ex)
            {
                //Returns Not tested as there is some issue with test results
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Compliance, testCase.TestId + " -> ValidateTest()" + ex?.ToString());
                // Any exception is logged with the test id and turned into NotTested with a
                // generic message, so partial sub-results may remain in the tree.
                testObj.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }

            // Decreed is still false here; the outcome lives only in testObj's result object.
            return Decreed;
        }

        /// <summary>
        /// Builds the status list passed to waitforvalidMsgs in ExecuteTestcase: a single expected
        /// Configuration element with the texts shown while it is received or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            //Prepare message
            List<StatusMessageElement> statusMessageElement = new List<StatusMessageElement>();

            //Expect the configuration packet
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.RP_8);
            // Shown when the expected Configuration message arrives; the other string prompts the
            // operator to adjust the coil while it is still missing.
            statusMessageElement1.strReceivedExpData = "Tester Sent Configuration Message";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            statusMessageElement.Add(statusMessageElement1);

            //Prepare return value
            StatusMessage statusMessage = new StatusMessage(statusMessageElement, 1);
            // Wraps the single-element list with count argument 1; a new object is built on every
            // call.
            return statusMessage;

        }
    }
}
