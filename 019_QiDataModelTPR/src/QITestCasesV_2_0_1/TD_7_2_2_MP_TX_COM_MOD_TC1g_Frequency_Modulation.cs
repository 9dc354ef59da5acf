/*
 * Runs and judges a frequency modulation compliance test on coil A11. The test only runs when the
 * device under test uses the EPP profile with potential power of at least 15W. ExecuteTestcase
 * drives the tester through the shared comm config object: it starts the service, arms a packet
 * trigger, sends the test start with configuration bytes, guides the operator through coil
 * placement, waits for a status message, stores the captured message log and records where the
 * waveform or DMA3 log lives. ValidateTest then reads that stored log and path. It checks the
 * SRQ/fsk exchange in the Calibration phase and, once that is acknowledged, measures a cycle
 * length difference and two standard deviations against fixed limits. Results go into the test
 * case's result object rather than the boolean return values.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using PacketModuleLib;
using QiDataModelTPR.QITestCasesV_2_0_1;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// Implements iTestCase: the caller assigns testCase, calls ExecuteTestcase to capture data
    /// into the fields below, then calls ValidateTest, which reads what the execute step left
    /// behind.
    /// </summary>
    public class TD_7_2_2_MP_TX_COM_MOD_TC1g_Frequency_Modulation : iTestCase
    {
        /// <summary>
        /// To Declare selected testcase object
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

        /// <summary>
        /// Local Tester Communication Class Declaration 
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Set to the shared object from QI_TesterCommCfg.GetTesterCommCfgObject in the
        /// constructor; every tester, scope and message helper call in both methods goes through
        /// it.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }

        /// <summary>
        /// Local TestCaseClass declaration
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Local Qi validation messages for test case
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per capture; ValidateTest reads only element 0,
        /// so an empty list makes validation throw and land in its catch block.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }


        /// <summary>
        /// Waveform or log file path handed from ExecuteTestcase to ValidateTest; while it stays
        /// empty, File.Exists fails and validation reports missing log files.
        /// </summary>
        string outloaction = "";
        /// <summary>
        /// Short test name taken from the compliance enum; it is used as the base file name for
        /// scope waveforms saved or copied as .wfm files.
        /// </summary>
        string shortTestID = EnumHelper.GetTestCaseShortNameFromEnum(ComplianceTestEnum.TD_7_2_2_MP_TX_COM_MOD_TC1g_Frequency_Modulation);

        /// <summary>
        /// Constructor Intializes local objects
        /// </summary>
        public TD_7_2_2_MP_TX_COM_MOD_TC1g_Frequency_Modulation()
        {
            // Obtained through a static accessor, so this test case shares one tester connection
            // with any other user of GetTesterCommCfgObject.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            // Starts empty so that Add calls in ExecuteTestcase work without a null check.
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// Method to Execute the TestCases
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            // bRetVal is never set to true, so this method returns false on every path; callers
            // must read testObj.TestResultObject for the outcome.
            bool bRetVal = false;
            // Gate: only EPP profiles with potential power at or above P15W run. Any other device
            // skips the selection check entirely and falls through to the skip marking at the
            // bottom.
            if (QIHelper._dutProfile == DutProfile.EPP && ((CommonHelper.potentialPower >= PotentialPowerRange.P15W )))  // if UnderTest =true
            {
                // An unselected test does nothing and leaves its result as it was; it is not
                // marked as skipped.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // Simulator and TekScopePassiveProbe share one path that never controls a
                    // scope directly. Every other scope mode needs a live scope connection and
                    // arms it before the test starts.
                    if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Simulator || ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TekScopePassiveProbe)
                    {
                        // The coil is selected before Start_Service, and the same coil value is
                        // later passed to StartTestCase_V_1_3 and the SET_COIL prompt, so all
                        // three must stay in agreement.
                        CoilType coil = CoilType.CoilA11;
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true);

                        ObjComm.Start_Service(testObj.TestId);

                        // Arms the packet trigger on CONN_TEMPERATURE before the test starts. It
                        // is set back to NONE after capture, so every exit from this block after
                        // this point should restore it.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.CONN_TEMPERATURE, false); //SET SRQ/cfg

                        List<byte> Configuration_Param = new List<byte>();
                        // The request starts with the encoded DEVIATION_OF_F_OP identifier; the
                        // two fixed bytes appended after it complete the parameter list sent with
                        // the test start.
                        Configuration_Param = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.DEVIATION_OF_F_OP);
                        Configuration_Param.Add(0x3);
                        Configuration_Param.Add(0x18);
                        // Both save flags are true, so the bit stream and PicoScope data are kept
                        // for the validation step.
                        ObjComm.StartTestCase_V_1_3(1, coilType: coil, ID: SectionID.SecOne,
                           blnSaveBitStream: true, blnSavePicoScopeData: true, TestParameter: Configuration_Param);

                        // The operator is first asked to remove every coil and then to place the
                        // selected one; the placement is what lets the device start the exchange
                        // the trigger waits for.
                        ObjComm.Pol_UserInteractions(TestAction.REMOVE_ALL_COILS, CoilType.CoilCommon,
                        false, true);


                        ObjComm.Pol_UserInteractions(
                            TestAction.SET_COIL, coil, false, false);
                       // Blocks until the tester's configuration message described by
                       // AddStatusMsgs is seen or the five minute delay runs out; the other
                       // arguments come from the comm object's counters.
                       ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        // Snapshots the messages captured so far; this single entry is what
                        // ValidateTest searches for phases and packets.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));


                        // With a passive probe, nothing saves the waveform automatically. The
                        // operator copies it by hand, and the path is built from the signal
                        // directory plus shortTestID and ".wfm". In Simulator mode the DMA3 log
                        // file name is used instead, and only its existence is checked later.
                        if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.TekScopePassiveProbe)
                        {
                            FWAppObj.FWHost.ShowMessage("Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" +
                            FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok", "", "");
                            outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                        }
                        else
                        {

                            outloaction = FWAppObj.FWHost.DirSignalPath + AppController.DMA3Filename + "_DMA3.log";

                        }


                        // Returns the trigger to NONE before stopping the service so later tests
                        // do not inherit the CONN_TEMPERATURE trigger.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NONE, false); //TRIGGER NONE



                        ObjComm.Stop_Service(testObj.TestId);
                    }
                    else
                    {
                        // When the scope is not connected, no service starts and no result is
                        // written. Only the error dialog informs the operator.
                        if (ScopeControl.ScopeConnectionStatus)
                        {
                            CoilType coil = CoilType.CoilA11;
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coil, true);

                            ObjComm.Start_Service(testObj.TestId);

                            // RunSingle and Wait arm the scope for one acquisition before the
                            // packet trigger and test start, so the capture window covers the coil
                            // placement that follows.
                            ObjComm.ScopeObj.RunSingle();

                            ObjComm.ScopeObj.Wait();

                          
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.CONN_TEMPERATURE, false); //SET SRQ/cfg

                            List<byte> Configuration_Param = new List<byte>();
                            Configuration_Param = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.DEVIATION_OF_F_OP);
                            Configuration_Param.Add(0x3);
                            Configuration_Param.Add(0x18);

                            ObjComm.StartTestCase_V_1_3(1, coilType: coil, ID: SectionID.SecOne,
                                                blnSaveBitStream: true, blnSavePicoScopeData: true, TestParameter: Configuration_Param);



                            ObjComm.Pol_UserInteractions(TestAction.REMOVE_ALL_COILS, CoilType.CoilCommon,
                            false, true);

                            ObjComm.Pol_UserInteractions(
                            TestAction.SET_COIL, coil, false, false);

                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
                            // The operator confirms the acquisition here because the wait above
                            // ends on a tester message, not on the scope having captured a signal.
                            FWAppObj.FWHost.ShowMessage("Verify scope acquired signal or not, if not yet acquired, remove and place the coil again.\n once captured click OK");
                            
                            // SaveSignal writes channel "1" and returns the saved path through
                            // outloaction. On failure the operator copies the file by hand, and
                            // the path is rebuilt with the same name as in the passive probe
                            // branch.
                            if ((!ObjComm.ScopeObj.SaveSignal("1", shortTestID, out outloaction)))
                            {
                                FWAppObj.FWHost.ShowMessage("Unable to Copy scope waveform automatically,\n Save CV+ connected channel waveform and copy file manually from scope Location to PC location \n" +
                                    FWAppObj.FWHost.DirSignalPath + " as " + shortTestID + ".wfm \n once copied click Ok");
                                outloaction = FWAppObj.FWHost.DirSignalPath + shortTestID + ".wfm";
                            }
                            // Waits for the scope to finish the save before the trigger is reset
                            // and the service stopped.
                            ObjComm.ScopeObj.Wait();
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.PicoScopepacketTrigger(false, MsgType.NONE, false); //TRIGGER NONE


                            ObjComm.Stop_Service(testObj.TestId);


                        }
                        else
                        {
                            // Shown when ScopeConnectionStatus is false; the test result stays
                            // unchanged, so validation later runs against whatever state it
                            // already had.
                            FWAppObj.FWHost.ShowMessage("Unable to Connect Tek Scope, Please verify Setup and make sure to install tekvisa software in testing PC and in Scope turn ON TekVisa LAN Server control then Try again.");

                        }
                    }
                }
            }
            else
            {
                // Reached for any non-EPP profile or for power below P15W. This marks the test as
                // skipped, and ValidateTest turns that mark into NOT_EXECUTED.
                testObj.TestResultObject.UpdateTestResult(TestResult.MarkedAsSkipped);
                testObj.TestResultObject.UpdateTestDesc("Test case is applicable to EPP with PTx having potential load power ≥15W.");
            }
            return bRetVal;
        }

        /// <summary>
        /// Method To validate testcase results
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            // Like ExecuteTestcase, this returns false on every path, including after the catch
            // block; the verdict lives only in testObj.TestResultObject.
            bool bRetVal = false;
            try
            {
                //Check if testcase is marked as skipped
                if (testObj.TestResultObject.TestResult == TestResult.MarkedAsSkipped)
                {
                    //As cleanuptest marks test case as MarkedAsSkipped, remark testcase as notexecuted
                    testObj.TestResultObject.TestResult = TestResult.NOT_EXECUTED;
                    // The skip state is turned into NOT_EXECUTED and validation stops without
                    // adding any sub results.
                    return bRetVal;
                }

                // A result already at PASS is left untouched, so validating twice does not add a
                // second set of sub results.
                if (testObj.TestResultObject.TestResult == TestResult.PASS)
                {
                    // Nothing to do
                    return bRetVal;
                }


                //Create object for test result                   
                QITestResult voutput = new QITestResult("TD_7_2_2 : Difference of the average cycle lengths", 1);
                // The numbers 1 to 4 passed with each name order the sub results; the fsk check is
                // 4 even though it is evaluated first.
                QITestResult firstresult = new QITestResult("TD_7_2_2 : standard deviation of f_op", 2);
                QITestResult secondresult = new QITestResult("TD_7_2_2 : standard deviation of f_mod", 3);
                QITestResult fskresult = new QITestResult("TD_7_2_2 : Validate SRQ/fsk data packet fields and its response", 4);

                bool bfskstatus = false;
                // Locates the Negotiation phase that contains a CONN_TEMPERATURE message in the
                // first capture. An empty qIvalidationhelpers list throws here, and the catch
                // block reports invalid data.
                QIPhaseControl objqiphasectrl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.CONN_TEMPERATURE);
                if (objqiphasectrl != null)
                {
                    // Checked before any message analysis, so a missing waveform or DMA3 log stops
                    // validation even in Simulator mode, where the file itself is not read.
                    if (File.Exists(outloaction))
                    {
                        // This instance is only replaced in Simulator mode, through the out
                        // argument of FormatFSKEyeData; the CoilVoltage re-evaluation below reads
                        // that replaced object.
                        FSKEyeData objFskData = new FSKEyeData();
                        // Looks backwards from the Negotiation phase's index for the Calibration
                        // phase, because the SRQ/fsk and SRQ/rpr packets are expected there, not
                        // in Negotiation.
                        QIPhaseControl objQIPhaseControl = ObjComm.objhelper.GetPreviousQIPhase(this.qIvalidationhelpers[0].QIPhaseControl, Phase_Type.CALIBARTION, objqiphasectrl.index);
                        if (objQIPhaseControl != null)
                        {
                            // Find Srq/fsk data packet from Calibration phase
                            QIMsg msgSrqfsk = ObjComm.objhelper.GetExpectedQIMessage(objQIPhaseControl.qIMsgs, MsgType.COMPLIANCE_DATA_TEKSCOPE, MsgDecodedEnum.COMPLIANCE_TEST, Convert.ToInt32(ComplianceSubtestEnum.Fsk));
                            if (msgSrqfsk != null)
                            {
                                // The rpr packet is only tested for presence; its absence stops
                                // the fsk evaluation even though the fsk packet was found.
                                QIMsg msgSrqrpr = ObjComm.objhelper.GetExpectedQIMessage(objQIPhaseControl.qIMsgs, MsgType.COMPLIANCE_DATA_TEKSCOPE, MsgDecodedEnum.COMPLIANCE_TEST, Convert.ToInt32(ComplianceSubtestEnum.Rpr));
                                if (msgSrqrpr != null)
                                {
                                    // Checks the fields of the fsk request against fixed expected
                                    // values and writes the outcome into fskresult before the
                                    // response is looked at.
                                    ObjComm.objhelper.VerifySpecificRequest_V2_0(fskresult, msgSrqfsk, 3, -1, 3, 0, 0);


                                    // Find response of Srq/fsk data packet from Calibration phase
                                    QIMsg msgfskResponse = ObjComm.objhelper.GetQImessageResponse(objQIPhaseControl.qIMsgs, msgSrqfsk, MsgDecodedEnum.COMPLIANCE_DATA_RESPONSE);
                                    // Three outcomes are possible: an RP_ACK response passes, any
                                    // other response type fails with its type and time in the
                                    // text, and no response at all fails with a setup hint.
                                    if (msgfskResponse != null)
                                    {
                                        if (msgfskResponse.msgType == MsgType.RP_ACK)
                                        {
                                            bfskstatus = true;
                                            fskresult.UpdateTestResult(TestResult.PASS);
                                            fskresult.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", msgfskResponse.msgType, StaticHelpers.FormatTime(msgfskResponse.dStartTime)));
                                        }
                                        else
                                        {
                                            bfskstatus = false;
                                            fskresult.UpdateTestResult(TestResult.FAIL);
                                            fskresult.UpdateTestDesc(string.Format("Received {0} response for SRQ/fsk packet at {1}", msgfskResponse.msgType, StaticHelpers.FormatTime(msgfskResponse.dStartTime)));
                                        }
                                    }
                                    else
                                    {
                                        bfskstatus = false;
                                        fskresult.UpdateTestResult(TestResult.FAIL);
                                        fskresult.UpdateTestDesc("No response was generated for SRQ/fsk data packet, verify the setup and rerun");
                                    }

                                    // fskresult is added whether it passed or failed, but only
                                    // when both SRQ packets were found.
                                    testObj.TestResultObject.AddTest(fskresult);
                                    // Measurement runs only after the SRQ/fsk request was
                                    // acknowledged; a refusal sets the whole test to FAIL without
                                    // any timing sub results.
                                    if (bfskstatus == true)
                                    {


                                        // Find RP/1 packet from Negotiation phase
                                        QIMsg msgrp1 = ObjComm.objhelper.GetExpectedQIMessage(objqiphasectrl.qIMsgs, MsgType.CONN_TEMPERATURE, MsgDecodedEnum.CONN_TEMPERATURE, 1);

                                        // Find SafeMargin msg after RP/1 from Negotiation phase
                                        QIMsg msgstp = objqiphasectrl.qIMsgs.Find(x => x.msgCategory == MsgCategory.SafeMargin && x.dStartTime > (msgrp1?.dStartTime));

                                        // msgstp was searched before this null check. With msgrp1
                                        // null the lifted comparison against a null time is false
                                        // for every message, so msgstp would be null too.
                                        if (msgrp1 != null)
                                        {
                                            List<FSKEyeData> ListobjFskData = new List<FSKEyeData>();
                                            QISignalLane qISignalLaneobj = new QISignalLane();
                                            // These three are the outputs of
                                            // GetFrequencyModulationDepth: the cycle length
                                            // difference and the two standard deviations, all
                                            // reported in ns.
                                            double TimeDifference = 0;
                                            double TimeDifferenceSda = 0;
                                            double TimeDifferenceSdp = 0;
                                            // In Simulator mode the measurement comes from FSK eye
                                            // data streamed between the end of RP/1 and the start
                                            // of the following SafeMargin message. Any other mode
                                            // reads the waveform file instead.
                                            if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Simulator)
                                            {
                                                if (msgstp != null)
                                                {
                                                    DataStreamService objDatastreamService = DataStreamService.getDatastreamerServiceObj();
                                                    objDatastreamService.FormatFSKEyeData(msgrp1.dStopTime, msgstp.dStartTime, out objFskData);
                                                    // With no time periods or no SafeMargin message
                                                    // there is nothing to measure. A single "failed to
                                                    // calculate" sub result is added, and the method
                                                    // returns without the three timing results.
                                                    if (objFskData != null && objFskData.Timeperiods.Count > 0)
                                                    {
                                                        qISignalLaneobj.GetFrequencyModulationDepth(-15, out TimeDifference, out TimeDifferenceSda, out TimeDifferenceSdp, ModuleHelperTPR.scopeModeOfRun, objFskData);
                                                    }
                                                    else
                                                    {
                                                        QITestResult qITestResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                        qITestResult.UpdateTestResult(TestResult.FailedBecauseOfAnotherReason);
                                                        testObj.TestResultObject.AddTest(qITestResult);
                                                        return bRetVal;
                                                    }
                                                }
                                                else
                                                {
                                                    QITestResult qITestResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                    qITestResult.UpdateTestResult(TestResult.FailedBecauseOfAnotherReason);
                                                    testObj.TestResultObject.AddTest(qITestResult);
                                                    return bRetVal;

                                                }





                                            }
                                            else
                                            {

                                                // Loads the I_DCP channel from the saved waveform
                                                // and finds edge crossings between its high and low
                                                // levels over the whole buffer before measuring;
                                                // null is passed because no eye data applies here.
                                                qISignalLaneobj.ReadSignal(outloaction, (int)ChannelType.I_DCP);
                                                qISignalLaneobj.UpdateEdgeCrossings(qISignalLaneobj.m_Signal.HighValue, qISignalLaneobj.m_Signal.LowValue, 0, qISignalLaneobj.m_Signal.DataChunkBuffer.Length);
                                                qISignalLaneobj.GetFrequencyModulationDepth(-15, out TimeDifference, out TimeDifferenceSda, out TimeDifferenceSdp, ModuleHelperTPR.scopeModeOfRun, null);

                                            }

                                            // The measured difference is negated before the range
                                            // check. For example, a returned 45.0 becomes -45.0,
                                            // lies inside [-63.25, -30.25], and passes, printed as
                                            // "-45.0".
                                            TimeDifference = -TimeDifference;
                                            if (TimeDifference >= -63.25 && TimeDifference <= -30.25)
                                                voutput.UpdateTestResult(TestResult.PASS);
                                            else
                                                voutput.UpdateTestResult(TestResult.FAIL);
                                            // The "#0.0#" format keeps one to two decimals, so
                                            // 41.256 prints as "41.26" and 41.2 as "41.2".
                                            voutput.UpdateTestDesc("Difference of the average cycle lengths is :" + TimeDifference.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");




                                            // Both deviation limits include 8 itself: 8.0 passes,
                                            // 8.01 fails.
                                            if (TimeDifferenceSda <= 8)
                                                firstresult.UpdateTestResult(TestResult.PASS);
                                            else
                                                firstresult.UpdateTestResult(TestResult.FAIL);
                                            firstresult.UpdateTestDesc("standard deviation of f_op is :" + TimeDifferenceSda.ToString("#0.0#") + "ns Limit :[<=8ns]");



                                            if (TimeDifferenceSdp <= 8)
                                                secondresult.UpdateTestResult(TestResult.PASS);
                                            else
                                                secondresult.UpdateTestResult(TestResult.FAIL);
                                            secondresult.UpdateTestDesc("standard deviation of f_mod is :" + TimeDifferenceSdp.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                            // The three timing results are added only after all
                                            // are updated, so an exception in the checks above
                                            // leaves none of them in the result list.
                                            testObj.TestResultObject.AddTest(voutput);
                                            testObj.TestResultObject.AddTest(firstresult);
                                            testObj.TestResultObject.AddTest(secondresult);

                                            // Only in Simulator mode and only when the combined
                                            // verdict is not PASS, the results are rebuilt from
                                            // the coil voltage samples and checked again with the
                                            // same limits.
                                            if (ModuleHelperTPR.scopeModeOfRun == ModeOfRunningScope.Simulator)
                                                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                                {
                                                    //resetTestResults of exisiting coilfullsample and reevaluate coilfullsamplewidh CV parameters
                                                    testObj.TestResultObject.ResetTestResults();

                                                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, string.Format("{0} using CoilFullSample Data", testCase.TestCaseEnum));

                                                    if (qIvalidationhelpers.Count > 0)
                                                    {
                                                        // An empty coil voltage list, or an empty decoded
                                                        // list below, ends the re-evaluation with a single
                                                        // "failed to calculate" sub result.
                                                        if (objFskData.CoilVoltage.Count > 0)
                                                        {
                                                            // Each CoilVoltage value is cast to ushort and
                                                            // decoded as a 12 bit ADC reading; the decoded list
                                                            // becomes the signal buffer set below.
                                                            List<double> objList = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, objFskData.CoilVoltage.ConvertAll(x => (ushort)x));


                                                            // The parameterless ReadSignal runs before
                                                            // m_Signal's fields are overwritten, and every field
                                                            // this measurement needs is assigned afterwards.
                                                            qISignalLaneobj.ReadSignal();

                                                            if (objList.Count > 0)
                                                            {
                                                                qISignalLaneobj.m_Signal.DataChunkBuffer = objList.ToArray();
                                                                qISignalLaneobj.m_Signal.MaxValue = objList.Max();
                                                                qISignalLaneobj.m_Signal.MinValue = objList.Min();
                                                                // High and low levels are set to the buffer's
                                                                // extremes, so the edge crossing search uses the
                                                                // full range of the decoded samples.
                                                                qISignalLaneobj.m_Signal.HighValue = objList.Max();
                                                                qISignalLaneobj.m_Signal.LowValue = objList.Min();
                                                                qISignalLaneobj.m_Signal.RecordLength = objList.Count();
                                                                qISignalLaneobj.m_Signal.SampleRate = 2.4E-7;
                                                                // Edge crossings are computed over the whole decoded
                                                                // buffer before the chunk indices are set; the chunk
                                                                // then spans index 0 to the sample count.
                                                                qISignalLaneobj.UpdateEdgeCrossings(qISignalLaneobj.m_Signal.HighValue, qISignalLaneobj.m_Signal.LowValue, 0, qISignalLaneobj.m_Signal.DataChunkBuffer.Length);
                                                                qISignalLaneobj.m_Signal.ChunkStartIndex = 0;
                                                                qISignalLaneobj.m_Signal.ChunkEndIndex = objList.Count;
                                                            }
                                                            else
                                                            {
                                                                QITestResult objQITestResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                                objQITestResult.UpdateTestResult(TestResult.FailedBecauseOfAnotherReason);
                                                                testObj.TestResultObject.AddTest(objQITestResult);
                                                                return bRetVal;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            QITestResult objQITestResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                            objQITestResult.UpdateTestResult(TestResult.FailedBecauseOfAnotherReason);
                                                            testObj.TestResultObject.AddTest(objQITestResult);
                                                            return bRetVal;
                                                        }

                                                        // The call passes PassiveProbeTekScope instead of
                                                        // the current Simulator mode and omits the eye data
                                                        // argument given in the first Simulator measurement.
                                                        qISignalLaneobj.GetFrequencyModulationDepth(-15, out TimeDifference, out TimeDifferenceSda, out TimeDifferenceSdp, ModeOfRunningScope.PassiveProbeTekScope);

                                                        TimeDifference = -TimeDifference;
                                                        if (TimeDifference >= -63.25 && TimeDifference <= -30.25)
                                                            voutput.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            voutput.UpdateTestResult(TestResult.FAIL);
                                                        voutput.UpdateTestDesc("Difference of the average cycle lengths is :" + TimeDifference.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");




                                                        if (TimeDifferenceSda <= 8)
                                                            firstresult.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            firstresult.UpdateTestResult(TestResult.FAIL);
                                                        firstresult.UpdateTestDesc("standard deviation of f_op is :" + TimeDifferenceSda.ToString("#0.0#") + "ns Limit :[<=8ns]");



                                                        if (TimeDifferenceSdp <= 8)
                                                            secondresult.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            secondresult.UpdateTestResult(TestResult.FAIL);
                                                        secondresult.UpdateTestDesc("standard deviation of f_mod is :" + TimeDifferenceSdp.ToString("#0.0#") + "ns Limit :[<=8ns]");
                                                        // The same three QITestResult objects that were
                                                        // updated and added earlier are added again here
                                                        // after ResetTestResults.
                                                        testObj.TestResultObject.AddTest(voutput);
                                                        testObj.TestResultObject.AddTest(firstresult);
                                                        testObj.TestResultObject.AddTest(secondresult);
                                                    }
                                                    else
                                                    {
                                                        QITestResult objQITestResult = new QITestResult("Tester failed to calculate measurements", 0);
                                                        objQITestResult.UpdateTestResult(TestResult.FailedBecauseOfAnotherReason);
                                                        testObj.TestResultObject.AddTest(objQITestResult);
                                                        return bRetVal;
                                                    }

                                                }
                                        }
                                        else
                                        {
                                            // Reached when the acknowledged fsk exchange is
                                            // followed by no RP/1 packet in the Negotiation phase
                                            // found earlier.
                                            testObj.TestResultObject.UpdateTestResult(TestResult.FailedBecauseOfAnotherReason);
                                            testObj.TestResultObject.UpdateTestDesc("Unable to find RP/1 data packet");
                                        }
                                    }
                                    else
                                    {
                                        // A non-ACK or missing fsk response makes the overall test
                                        // FAIL, not FailedBecauseOfAnotherReason, since the device
                                        // answered or failed to answer the request.
                                        testObj.TestResultObject.UpdateTestResult(TestResult.FAIL);
                                        testObj.TestResultObject.UpdateTestDesc("BSUT does not support FSK parameter as requested in SRQ/fsk packet");
                                    }

                                }
                                else
                                {
                                    testObj.TestResultObject.UpdateTestResult(TestResult.FailedBecauseOfAnotherReason);
                                    testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/fsk data packet");
                                }
                                }
                                else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                                {
                                testObj.TestResultObject.UpdateTestResult(TestResult.FailedBecauseOfAnotherReason);
                                testObj.TestResultObject.UpdateTestDesc("Unable to find SRQ/rpr data packet.");
                            }
                        }
                        else
                        {
                            testObj.TestResultObject.UpdateTestResult(TestResult.FailedBecauseOfAnotherReason);
                            testObj.TestResultObject.UpdateTestDesc("Unable to enter Negotiation Phase");
                        }
                    }
                    else if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {
                        testObj.TestResultObject.UpdateTestResult(TestResult.FailedBecauseOfAnotherReason);
                        testObj.TestResultObject.UpdateTestDesc("Unable to find log files, please verify setup and check once.");
                    }
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.FailedBecauseOfAnotherReason);
                    testObj.TestResultObject.UpdateTestDesc("Unable to enter Calibration Phase");
                }


            }
            catch (Exception ex)
            {
                // Any exception here, including an empty capture list or a null phase message
                // list, is logged with the test id. The result becomes
                // FailedBecauseOfAnotherReason, while sub results added before the throw stay in
                // place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, testCase.TestId + " -> ValidateTest()" + ex);
                testObj.TestResultObject.UpdateTestResult(TestResult.FailedBecauseOfAnotherReason);
                testObj.TestResultObject.UpdateTestDesc("Invalid Data received, Unable to calculate required measurements");
            }
            return bRetVal;
        }
        /// <summary>
        /// Builds the status message ExecuteTestcase waits for: one expected
        /// COMPLIANCE_DATA_TVERTER element decoded as a compliance data response. The two strings
        /// are the texts shown while it is received or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            StatusMessageElement fwtestmsg = new StatusMessageElement(
               MsgType.COMPLIANCE_DATA_TVERTER, false, 1, MsgDecodedEnum.COMPLIANCE_DATA_RESPONSE);
            fwtestmsg.strReceivedExpData = "Tester Sent Configuration Message";
            fwtestmsg.strNotreceivedExpData = "Tester yet to Send Configuration Message, please adjust the coil !";
            statusMsgs.Add(fwtestmsg);
            return new StatusMessage(statusMsgs, 1);
        }
    }


}
