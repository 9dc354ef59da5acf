/*
 * Runs one compliance case and then checks its capture: it brings the BSUT into power transfer,
 * steps the load through 16, 8 and 3.5 ohms, and checks that the rectified voltage stays within
 * 4.12–4.28 V about two minutes into the phase. ExecuteTestcase drives the tester through the
 * QI_TesterCommCfg object and stores the captured messages in one QIvalidationhelper. ValidateTest
 * later reads that helper, so both calls must be made on the same instance, in that order.
 * ValidateSubtest1 narrows the capture to steady power-transfer packets by chaining
 * GetAppropiatePhasepackets, Getindexofmsgaftertime and GetGarenteedpowerCEpakets, and only then
 * samples the voltage channel. Each check is recorded as a numbered QITestResult on the case
 * result, and passing values also go into the case's measurement list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;


using LordeLix;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// The three properties read and write the fields below directly, so assigning a new comm
    /// object or helper list through them changes what ExecuteTestcase and ValidateTest use.
    /// </summary>
    public class TD_5_4_1_Test_23a : iTestCase
    {

        #region Properties
        public QiDataResultsModel.TestCaseDetails testCase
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

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set
            {
                _qivalidation = value;
            }
        }

        #endregion Properties

        #region private members
        private QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Starts as an empty list from the constructor and is never cleared, and ValidateTest
        /// reads only index 0, so repeated runs on one instance keep validating the first capture.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion private members

        public TD_5_4_1_Test_23a()
        {
            // The comm object comes from QI_TesterCommCfg's static accessor rather than from a
            // constructor, and every tester call in this class goes through it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();

        }

        #region public members
        public bool ExecuteTestcase()
        {
            bool retValue = false;
          
            CoilType coilType = CoilType.PrimaryCoil_42mm_Resonant;
       


            // The service starts before the selection check and stops unconditionally at the end,
            // so an unselected case still opens and closes it but sends no test steps and adds no
            // helper.
            ObjComm.Start_Service(testObj.TestId, null, false, 223);
            
            if (testCase.TestResultObject.m_IsSelected)
            {

                string strAdditionalComment = "Monitor Picoscope application and verify BSUT entered into Power Transfer Phase," + System.Environment.NewLine;
                                                              
                ObjComm.StartTestCase((int)ComplianceMessageEnum.Monitor_TestCondOutOfLimits1_2, 1, coilType, false, true, true);

                //bring BSUT out of digital ping build rx power
                ObjComm.Pol_UserInteractions(TestAction.DigitalPingComplete, CoilType.PrimaryCoil_42mm_Resonant, true, true, false);

                // Pauses between completing digital ping and the SetMaxRx interaction, so the two
                // user interactions are not issued back to back.
                ObjComm.WaitFor(500, null, false);
                //After entering into Power transfer phase run the part fixture for Profile 4 sequence
                ObjComm.Pol_UserInteractions(TestAction.SetMaxRx, CoilType.PrimaryCoil_42mm_Resonant, true, true, false);

                // Hands the tester wait the four-step status sequence from AddStatusMsgs_A,
                // bounded by the five-minute timing parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_A());

                if (CommonHelper.IsSkip_testCase)//check termination request & skip condition
                {
                    // A skip still falls through to the helper add below, so ValidateTest finds a
                    // non-empty list and turns SKIPPED into NA instead of reporting INCOMPLETE.
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);

                }

                // Wraps every message gathered so far into a single helper, and this is the only
                // place the helper list grows.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Any, coilType));

            }

                    
                

            ObjComm.Stop_Service(testObj.TestId, null, false);


            return retValue;
        }

        //5.4.1 TABLE 2 : 23(A)
        public bool ValidateTest()
        {
            // Chooses between three outcomes: a skipped run becomes NA, a run with a capture goes
            // through ValidateSubtest1 using the first helper, and a run with no capture is marked
            // INCOMPLETE.
            bool retValue = false;
            try
            {
                // An empty list means ExecuteTestcase never reached the capture step, for example
                // because the case was not selected.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testResult = testCase.TestResultObject;
                    if (testResult.TestResult == TestResult.SKIPPED)
                        testResult.TestResult = TestResult.NA;
                    else
                        ValidateSubtest1(testResult, qIvalidationhelpers[0]);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", - 1);
                }
            }
            catch(Exception ex)
            {

            }

            return retValue;
        }

        /// <summary>
        /// Builds five numbered sub-results: communication at 4.2 V, the three load steps, and the
        /// rectified-voltage check. Later ones are reached only when earlier gates pass. A failed
        /// communication check adds only sub-result 1, as INCOMPLETE. An empty packet window adds 1
        /// plus an INCOMPLETE 5. When no 3.5 ohm load message is found, the three load results are
        /// added but sub-result 5 is left out.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;

            QITestResult strResult_ET = new QITestResult("TD 5_4_1_#23(a) : Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V) ", 1);
            QITestResult strResult_100Load = new QITestResult("TD 5_4_1_#23(a) : Set_TPR_to_16ohms_Load ", 2);
            QITestResult strResult_55Load = new QITestResult("TD 5_4_1_#23(a) : Set_TPR_to 8ohms_Load", 3);
            QITestResult strResult_30Load = new QITestResult("TD 5_4_1_#23(a) : Set_TPR_to 3.5ohms_Load", 4);
            QITestResult strResult_Vr = new QITestResult("TD 5_4_1_#23(a) : Measure rectified voltage Vr after 2 minutes of placing the coil ", 5);



           if (m_ObjComm.objhelper.ValidateBSUT_PTC(strResult_ET, QiPktData.QIPhaseControl, 4.2, 2, false))
            {
                testobj.AddTest(strResult_ET,true);

                //monitor 3.5 ohms for 120 seconds
                List<iMsg> appropiatePkts = GetAppropiatePhasepackets(QiPktData, 3.5, 120.0);
                
                // appropiatePkts starts at the first packet of a power transfer phase that
                // continues past the 3.5 ohm load assertion and spans at least 90% of 120 s. It
                // runs to the end of the capture.
                if (appropiatePkts.Count >0)
                {
                    // Each ValidateLoad call is passed the step's load and the following step's
                    // load (16 and 8, 8 and 3.5, 3.5 and -1.0 for the last step). A measurement is
                    // stored only on PASS with a non-null assertion, and it records the nominal
                    // value string rather than a measured resistance.
                    AssersionMsg assertmsg = m_ObjComm.objhelper.ValidateLoad(strResult_100Load, appropiatePkts, 16.0, 8.0, CoilType.PrimaryCoil_42mm_Resonant);
                    string strDesc = "Load Resistance";
                    if (strResult_100Load.TestResult == TestResult.PASS &&  assertmsg!=null)
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(strDesc, assertmsg.dStartTime.ToString(), "16", Measurement_Unit.Ohm, "None"));
                   
                    testobj.AddTest(strResult_100Load, true);

                    // The assertmsg variable is reused for each step, so the PASS check always
                    // looks at the latest ValidateLoad result.
                    assertmsg = m_ObjComm.objhelper.ValidateLoad(strResult_55Load, appropiatePkts, 8.0, 3.5, CoilType.PrimaryCoil_42mm_Resonant);
                    if (strResult_55Load.TestResult == TestResult.PASS && assertmsg != null)
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(strDesc, assertmsg.dStartTime.ToString(), "8", Measurement_Unit.Ohm, "None"));

                    testobj.AddTest(strResult_55Load, true);

                    assertmsg = m_ObjComm.objhelper.ValidateLoad(strResult_30Load, appropiatePkts, 3.5, -1.0, CoilType.PrimaryCoil_42mm_Resonant);
                    if (strResult_30Load.TestResult == TestResult.PASS && assertmsg != null)
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(strDesc, assertmsg.dStartTime.ToString(), "3.5", Measurement_Unit.Ohm, "None"));

                    // All three load sub-results are added whatever their outcome; only the
                    // measurement entries depend on PASS.
                    testobj.AddTest(strResult_30Load, true);


                    //get load resistance message to validate test case spec
                    AssersionMsg strtmsgVr = m_ObjComm.objhelper.GetloadMessage(appropiatePkts, 3.5, EloadMode.Greater, -1.0);

                    // validate rectified voltage 
                    double samples = 0.0;                   
                    // Without a 3.5 ohm load message, the voltage sub-result is never created or
                    // added, rather than being marked failed.
                    if (strtmsgVr != null)
                    {
                        //get only pt messages ignore comm comm messages  after "LoadStartTime" 
                        List<QIMsg> GaranteedpowerCEpakets = GetGarenteedpowerCEpakets(appropiatePkts, Getindexofmsgaftertime(appropiatePkts, strtmsgVr.dStartTime));
                        // Holds the packet that proves regulation; it stays null when no sampled
                        // packet falls inside the limits.
                        QIMsg requiredpktind = null;
                        // Only packets starting more than 119.5 s after the window's first packet
                        // are sampled, and that reference is the phase start rather than the load
                        // start. Example: with the window starting at 10.0 s, a packet at 125.0 s
                        // (115.0 s later) is skipped and one at 130.0 s (120.0 s later) is
                        // sampled.
                        for (int i = 0; i < GaranteedpowerCEpakets.Count; i++)
                        {
                            //wait until next two minutes
                            if (GaranteedpowerCEpakets[i].dStartTime - appropiatePkts.First().dStartTime > 119.5)//120
                            {
                                // Reads the rectified-voltage channel 0.1 past the packet's stop
                                // time, with 0.02 as the averaging argument. The value outlives
                                // the loop, so a later FAIL message reports the last sample taken.
                                samples =  FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, GaranteedpowerCEpakets[i].dStopTime + 0.1, 0.02);

                                // Accepts 4.2 V ± 0.08 V, inclusive at both ends, and the first
                                // packet in range ends the search: samples of 4.30 then 4.25 stop
                                // on the second.
                                if (samples >= 4.12 && samples <= 4.28)
                                {
                                    requiredpktind = GaranteedpowerCEpakets[i];
                                    break;
                                   
                                }
                            }
                        }

                        if (GaranteedpowerCEpakets?.Count >0)
                        {
                            if (requiredpktind == null)
                            {
                                // samples is still 0.0 only when no packet passed the 119.5 s mark
                                // or the read returned exactly 0. That case is reported as a
                                // measurement gap (INCOMPLETE), not as a regulation FAIL.
                                if (samples != 0)
                                {
                                    strResult_Vr.UpdateTestResult(TestResult.FAIL);
                                    strResult_Vr.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 4.2V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(samples, Units.MILLI) + " Limits [4.12V ~ 4.28V]",  - 1);
                                }
                                else
                                {
                                    strResult_Vr.UpdateTestResult(TestResult.INCOMPLETE);
                                    strResult_Vr.UpdateTestDesc("Tester unable to measure rectified voltage after 2 minutes",  - 1);
                                }
                            }
                            else
                            {
                                // Ties the result to the accepted packet, using 0.01 past its stop
                                // time as both the start and the end.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(strResult_Vr, requiredpktind.GlobalPktIndex, requiredpktind.dStopTime + 0.01, requiredpktind.dStopTime + 0.01);
                                strResult_Vr.UpdateTestResult(TestResult.PASS);

                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (requiredpktind.dStopTime + 0.01).ToString(),  samples.ToString(), Measurement_Unit.Volt, "None"));

                                strResult_Vr.UpdateTestDesc("TPR regulated Rectified voltage Vr to 4.2V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(samples, Units.MILLI) + " Limits [4.12V ~ 4.28V], Measured time is: " + StaticHelpers.FormatTime(requiredpktind.dStopTime + 0.01, Units.MILLI), - 1);
                            }
                        }
                        else
                        {
                            // Reached when no power-transfer basic-control packet at or after the
                            // load start time had a control error of -1, 0 or 1.
                            strResult_Vr.UpdateTestDesc("BSUT could not regulate voltage and control error value were not in limits",  - 1);
                            strResult_Vr.UpdateTestResult(TestResult.FAIL);
                        }

                        testobj.AddTest(strResult_Vr, true);
                    }

                }
                else
                {
                    // An empty window means no power transfer phase both continued past the 3.5
                    // ohm load assertion and spanned the required time.
                    strResult_Vr.UpdateTestDesc("BSUT detacahed abruptly and tester unable to monitor for 2 minutes", - 1);
                    strResult_Vr.UpdateTestResult(TestResult.INCOMPLETE);
                    testobj.AddTest(strResult_Vr, true);
                }

            }
            else
            {
                // Only sub-result 1 is added on this path; the load and voltage checks are not
                // attempted.
                strResult_ET.UpdateTestResult(TestResult.INCOMPLETE);
                strResult_ET.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 4.2V ",  - 1);
                testobj.AddTest(strResult_ET, true);
            }



            return retValue;
        }

        /// <summary>
        /// Scans from istartind to the end and keeps power-transfer basic-control packets whose
        /// control-error byte, read as two's complement, is -1, 0 or 1. Example: 0xFF decodes to -1
        /// and is kept, while 0x02 decodes to 2 and is dropped. A start index equal to the count,
        /// which Getindexofmsgaftertime returns when nothing is late enough, yields an empty list.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            List<QIMsg> requiredmsgs = new List<QIMsg>();
            try
            {
                for (int i = istartind; i < msgs.Count; i++)
                {
                    QIMsg iMsg1 = null;
                    if (msgs[i].msgCategory == MsgCategory.PowerTransfer)
                    {
                        // The cast is applied only to power-transfer category entries; packets
                        // lacking a ControlError element are skipped.
                        iMsg1 = (QIMsg)msgs[i];
                        if (iMsg1.msgType == MsgType.BasicControl)
                        {
                            QIMsgElement element = m_ObjComm.objhelper.GetQIdecodedElement(iMsg1.iMsgElements, MsgDecodedEnum.ControlError);
                            if (element != null)
                            {
                                // The parameter is narrowed to a byte before sign decoding, so
                                // only its low 8 bits decide the value.
                                int ctrlvalue = StaticHelpers.ConvertTwosComplementByteToInteger((byte)element.ParamValue);

                                if (ctrlvalue == 0 || ctrlvalue == 1 || ctrlvalue == -1)
                                {
                                    requiredmsgs.Add(iMsg1);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return requiredmsgs;
        }

        /// <summary>
        /// Returns the index of the first message starting at or after dtime, msgs.Count when none
        /// does, and 0 for an empty list. Example: start times 1.0, 2.5 and 4.0 give 1 for dtime
        /// 2.0 and 3 for dtime 5.0.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            int sind = 0;
            if (msgs.Count > 0)
            {
               
                bool bFound = false;
                            
                for (int i = 0; i < msgs.Count; i++)
                {
                    if (msgs[i].dStartTime >= dtime)
                    {
                        sind = i;
                        bFound = true;
                        break;
                    }
                }
                // Returning Count instead of 0 keeps a late dtime from restarting the caller's
                // scan at the beginning.
                if(!bFound)
                    sind = msgs.Count;


            }

            return sind;
        }

        /// <summary>
        /// Finds the assertion that GetloadMessage returns for Endload in Greater mode. It then
        /// picks the first power transfer phase that has a packet after that assertion and spans at
        /// least 90% of dmonitortime. Every message in allmgs at or past that phase's first global
        /// index is returned, so later phases are included too.
        /// </summary>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            List<iMsg> MsgsToRturn = new List<iMsg>();
            // Stays 0 when no assertion or phase qualifies, and the collection step runs only for
            // a positive index.
            int sPkrs = 0;

            AssersionMsg assStartmsg = m_ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.Greater);
            if (assStartmsg != null)
            {
                for (int i = 0; i < QiPktData.QIPhaseControl.Count; i++)
                {
                    if (QiPktData.QIPhaseControl[i].PhaseType == Phase_Type.Power_transfer_Phase)
                    {
                        // Find returns the phase's first packet whose global index is past the
                        // assertion, which shows that the phase continued after the load was set.
                        QIMsg msgstartload = QiPktData.QIPhaseControl[i].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);
                        if (msgstartload != null)
                        {
                            //means this start load is in power transfer phase
                            // get load start time to 120 seconds
                            // find only pwr_transfer phase packets
                            double dmttime =QiPktData.QIPhaseControl[i].qIMsgs.Last().dStopTime - QiPktData.QIPhaseControl[i].qIMsgs.First().dStartTime;
                            // With dmonitortime 120 the threshold is 120 − 12: a phase spanning
                            // 110 s qualifies, while one spanning 100 s is skipped and the next
                            // phase is tried.
                            if (dmttime >= dmonitortime - (dmonitortime * 0.1))//.9s or 108seconds
                                {
                                    sPkrs = QiPktData.QIPhaseControl[i].qIMsgs.First().GlobalPktIndex;

                                    break;
                                }
                         }
                    }
                }
                if (sPkrs > 0)
                {
                    for (int i = 0; i < QiPktData.allmgs.Count; i++)
                    {
                        if (QiPktData.allmgs[i].GlobalPktIndex >= sPkrs)
                        {
                            MsgsToRturn.Add(QiPktData.allmgs[i]);
                        }
                    }
                }
            }

            return MsgsToRturn;
        }
        #endregion public members

        #region Supporting methods

     
        /// <summary>
        /// Builds the sequence handed to waitforvalidMsgs: a basic-control step numbered 1, then
        /// extended steps 2 to 4 for 16, 8 and 3.5 ohms, in the same order ValidateSubtest1 checks
        /// them. The 4 passed to StatusMessage equals the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {

            List<StatusMessageElement> _statusMessageElement = new List<StatusMessageElement>();
            StatusMessageElement Step0_2 = new StatusMessageElement(MsgType.BasicControl, false, 1, MsgDecodedEnum.AlignmentComplete);
            Step0_2.strReceivedExpData = "Tester established Communication with BSUT.";
            Step0_2.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            _statusMessageElement.Add(Step0_2);
            StatusMessageElement Step0_4 = new StatusMessageElement(MsgType.Extended, true, 2, MsgDecodedEnum.AlignmentComplete);

            Step0_4.EloadinOhms = 16.0;
            Step0_4.strReceivedExpData = "Tester draws Load of 16 ohms.";
            _statusMessageElement.Add(Step0_4);
            StatusMessageElement Step1_0 = new StatusMessageElement(MsgType.Extended, true, 3, MsgDecodedEnum.AlignmentComplete);

            Step1_0.EloadinOhms = 8.0;
            Step1_0.strReceivedExpData = "Tester draws Load of 8 ohms.";
            _statusMessageElement.Add(Step1_0);
            StatusMessageElement Step1_1 = new StatusMessageElement(MsgType.Extended, true, 4, MsgDecodedEnum.AlignmentComplete);

            Step1_1.EloadinOhms = 3.5;
            Step1_1.strReceivedExpData = "Tester draws Load of 3.5 ohms, Monitor power signal for 120S.";
            _statusMessageElement.Add(Step1_1);
            
            return new StatusMessage(_statusMessageElement, 4); ;
        }
        #endregion Supporting methods
    }
}
