/*
 * Three test cases for section 8.3.9 drive the tester to send one packet to the device right after
 * an AdditionalControlRequestinBPP message, then grade the device's reply. Each ExecuteTestcase
 * opens the service and, if the case is selected, builds a payload: a FOD packet carrying 2 or 3,
 * or a packet built around 0x18. It then starts the test on coil mC1, prompts the operator to
 * place the assemblies, waits using the criteria from AddStatusMsgs, and stores the captured
 * messages in qIvalidationhelpers. ValidateTest then takes the first stored capture, finds the
 * first qualifying packet, and writes sub-results for the packet and its reply into the case's
 * QITestResult. ExecuteTestcase must run before ValidateTest on the same instance, and every
 * method returns false on all paths, so outcomes are read only from the result objects.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    #region TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_026

    /// <summary>
    /// FOD variant. The payload carries 2 after the UnknownForeignObjectRejectionData bytes, and
    /// validation accepts only a POLFODDetectionStatus packet whose Poll_application_profile_ID
    /// decodes to 2.
    /// </summary>
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_026 : iTestCase
    {
        /// <summary>
        /// Communication object used for every service, prompt and message call. The constructor
        /// fills it, and the ObjComm setter can replace it before ExecuteTestcase runs.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set by the caller before ExecuteTestcase or ValidateTest. Both read TestId and
        /// TestResultObject through it, and the backing field starts out null.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one capture per selected run. ValidateTest reads only index 0,
        /// so after repeated runs on one instance it still grades the first capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }


        /// <summary>
        /// The capture list starts empty, so ValidateTest sees Count 0 until a selected
        /// ExecuteTestcase has stored messages.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_026()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            this._qivalidation = new List<QIvalidationhelper>();
        }

        #region Test Case Methods
        /// <summary>
        /// Runs the live part of the test; its result is the capture left in qIvalidationhelpers.
        /// Start_Service and Stop_Service sit outside the selection check, so an unselected case
        /// still opens and closes the service but sends nothing.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool exReturn = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null,false,223);
            //TX TEST PTx CPx NEG S07 SQx 026
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Step 6
                List<byte> payload = new List<byte>();
                // The payload begins with the bytes EnumDecodeV_1_3 returns for
                // UnknownForeignObjectRejectionData. The value 2 and one random byte are then
                // appended; with a random byte of 0x5A, the tail is 0x02, 0x5A. ValidateTest looks
                // for this same 2 in the decoded Poll_application_profile_ID, so the two values
                // must change together.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.UnknownForeignObjectRejectionData, -1);
                payload.Add(2);
                payload.Add(ObjComm.objhelper.getrandomData(1)[0]);
                // The payload is handed over only here, so any change to its bytes must be made
                // before this call.
                ObjComm.StartTestCase_V_1_3(9, CoilType.mC1, SectionID._8_3_9, false, true, payload);
                //Step 8
                ObjComm.Pol_UserInteractions(TestAction.PlaceAssemblyonFreee, CoilType.TPR_1A);
                //Step 9
                ObjComm.Pol_UserInteractions(TestAction.PlaceAssemblyDevice, CoilType.mC1);
                //Step 10
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Validation
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_c, CoilType.mC1));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null,false);
            return exReturn;
        }
        /// <summary>
        /// With at least one capture, delegates to the overload using the first capture, then
        /// passes the result object's current TestResult back through UpdateTestResult. With none,
        /// as after an unselected run, it marks the whole case TEST_Invalid_3 with a re-run hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool exReturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                exReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_Invalid_3);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return exReturn;
        }
        /// <summary>
        /// Finds the FOD packet in the capture and adds up to two sub-results to qITest: one for
        /// the packet and one for the device's reply. Any exception is logged with the test ID and
        /// then swallowed. Sub-results added before the throw stay in qITest, and later ones are
        /// absent.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool exReturn = false;
            QITestResult foddata = null, FODResponsedata = null, ResponseValidate = null;
            try
            {
                foddata = new QITestResult("TD_8_3_9 : Verify Negotiation Phase", 1);
                FODResponsedata = new QITestResult("TD_8_3_9 : Verify FOD packet", 2);
                ResponseValidate = new QITestResult("TD_8_3_9 : Verify the Response of FOD packet", 3);

                // Candidates keep their capture order, so the first one that qualifies is chosen.
                var listfod = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.POLFODDetectionStatus);

                QIMsg fodmessage = null;
                
                // A candidate qualifies when its profile ID decodes to 2 and the lookup for an
                // AdditionalControlRequestinBPP from tester to device returns that type. Example:
                // for captures FOD(profile 3, preceded), FOD(profile 2, not preceded), FOD(profile
                // 2, preceded), the third is chosen.
                foreach (var msg in listfod)
                {
                    var byt = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Poll_application_profile_ID);
                    var bytA = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Inductance);
                    if (byt.DecodedVal == 2)
                    {
                        var previousmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AdditionalControlRequestinBPP, MsgCategory.TesterToPRU,0, msg.iMsgInd);
                        if (previousmsg != null && previousmsg.msgType == MsgType.AdditionalControlRequestinBPP)
                        {
                            fodmessage = msg;
                            break;
                        }
                    }
                }

                // A found packet yields both sub-results. Otherwise, the else branch adds only
                // foddata as TEST_Invalid_3 and no reply is examined.
                if (fodmessage != null)
                {
                    foddata.UpdateTestDesc($"Tester sent FOD data packet at " + StaticHelpers.FormatTime(fodmessage.dStartTime, Units.MILLI));
                    // Repeats the lookup made during selection, to state in the description
                    // whether the packet followed the CFG/ep packet.
                    var prev = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AdditionalControlRequestinBPP, MsgCategory.TesterToPRU,0, fodmessage.iMsgInd);
                    if (prev.msgType == MsgType.AdditionalControlRequestinBPP)
                        foddata.UpdateTestDesc($"FOD is sent next immediate to CFG/ep packet");
                    else
                        foddata.UpdateTestDesc($"FOD is not sent next immediate to CFG/ep packet");
                    // Attaches the packet's global index and start and stop times to foddata,
                    // tying the sub-result to that captured packet.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(foddata, fodmessage.GlobalPktIndex, fodmessage.dStartTime, fodmessage.dStopTime);
                    // Re-reads the chosen packet's profile ID. A value of 2 sets foddata to
                    // TEST_FAIL_5 with the send time; any other value sets TEST_Invalid_3.
                    if (fodmessage != null && fodmessage.msgType == MsgType.POLFODDetectionStatus)
                    {
                        //Get Proprietary Data byte
                        QIMsgElement prop = ObjComm.objhelper.GetQIdecodedElement(fodmessage.iMsgElements, MsgDecodedEnum.Poll_application_profile_ID); 
                        
                        //Get data byte
                        QIMsgElement data = ObjComm.objhelper.GetQIdecodedElement(fodmessage.iMsgElements, MsgDecodedEnum.Inductance);
                        
                        //if data is equal is 2
                        if (prop.DecodedVal == 2)
                        {
                            foddata.UpdateTestResult(TestResult.TEST_FAIL_5);
                            foddata.UpdateTestDesc($"Tester sent FOD/2 data packet at " + StaticHelpers.FormatTime(fodmessage.dStartTime, Units.MILLI));
                        }
                        else
                        {
                            foddata.UpdateTestResult(TestResult.TEST_Invalid_3);
                            foddata.UpdateTestDesc($"Tester unable to send FOD/2 data packet" );
                        }
                    }
                    // foddata is added before the reply is looked up, so it survives even if the
                    // reply lookup throws.
                    qITest.AddTest(foddata, true);

                    //Validate the response of the FOD Packet
                    QIMsg fodresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, fodmessage, MsgDecodedEnum.Quality_factor);
                    // The reply returned by GetQImessageResponse decides FODResponsedata.
                    // ACK_42_201 gives TEST_FAIL_5, NAK_00, NAK_01 or NAK_02 give Pass_2, and any
                    // other type gives TEST_Invalid_3. In every case the description names the
                    // reply type.
                    if(fodresponse != null)
                    {
                        if (fodresponse.msgType == MsgType.ACK_42_201)
                            FODResponsedata.UpdateTestResult(TestResult.TEST_FAIL_5);
                        else if (fodresponse.msgType == MsgType.NAK_02 || fodresponse.msgType == MsgType.NAK_00 || fodresponse.msgType == MsgType.NAK_01)
                            FODResponsedata.UpdateTestResult(TestResult.Pass_2);
                        else
                            FODResponsedata.UpdateTestResult(TestResult.TEST_Invalid_3);
                        FODResponsedata.UpdateTestDesc("Response for FOD/2 packet is " + fodresponse.msgType.ToString());
                        // Ties FODResponsedata to the reply packet rather than to the FOD packet,
                        // so the two sub-results point at different captured packets.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(FODResponsedata, fodresponse.GlobalPktIndex, fodresponse.dStartTime, fodresponse.dStopTime);
                    }
                    else
                    {
                        // A missing reply makes the response sub-result TEST_Invalid_3, not a
                        // failure, and asks for a setup check.
                        FODResponsedata.UpdateTestResult(TestResult.TEST_Invalid_3);
                        FODResponsedata.UpdateTestDesc("No response was generated for FOD/2 packet, verify the setup and rerun");
                    }
                    qITest.AddTest(FODResponsedata, true);
                }
                else
                {
                    foddata.UpdateTestDesc($"Tester unable to send FOD/2 data packet, Verfy the setup and rerun.");
                    foddata.UpdateTestResult(TestResult.TEST_Invalid_3);
                    qITest.AddTest(foddata, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.writetodisc, this.testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }

            return exReturn;
        }
        /// <summary>
        /// Builds the wait criteria passed to waitforvalidMsgs: one element watching
        /// POLFODDetectionStatus with its Quality_factor element. It also sets the operator texts
        /// shown once that packet is seen and while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement validation1 = new StatusMessageElement(MsgType.POLFODDetectionStatus, false, 1, MsgDecodedEnum.Quality_factor);
            validation1.strReceivedExpData = "Tester sent FOD data packet.";
            validation1.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil!";
            statusMessageElements.Add(validation1);
            return new StatusMessage(statusMessageElements, 1);

        }
        #endregion
    }

    #endregion

    #region TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_027
    /// <summary>
    /// Same flow as the SQX_026 case, except that the FOD payload carries 3 and validation accepts
    /// only a profile ID of 3.
    /// </summary>
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_027 : iTestCase
    {
        /// <summary>
        /// Communication object for this case. It is filled in the constructor and can be replaced
        /// through ObjComm before a run.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be assigned before either test method runs, because both read TestId and
        /// TestResultObject through it.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        TestCaseDetails testObj = null;
        /// <summary>
        /// One capture per selected run. Only index 0 is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }


        /// <summary>
        /// Starts with no captures, so ValidateTest reports TEST_Invalid_3 unless a selected run
        /// stored messages first.
        /// </summary>
        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_027()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            this._qivalidation = new List<QIvalidationhelper>();
        }

        #region Test Case Methods
        /// <summary>
        /// Same sequence as SQX_026. Only the value appended after the
        /// UnknownForeignObjectRejectionData bytes differs.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool exReturn = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null,false,223);
            //TX TEST PTx CPx NEG S07 SQx 027
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Step 6
                List<byte> payload = new List<byte>();
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.UnknownForeignObjectRejectionData, -1);
                // The validation later expects this 3 in Poll_application_profile_ID, so change
                // both together.
                payload.Add(3);
                // One random byte follows, so the packet's last byte varies from run to run.
                payload.Add(ObjComm.objhelper.getrandomData(1)[0]);
                ObjComm.StartTestCase_V_1_3(9, CoilType.mC1, SectionID._8_3_9, false, true, payload);
                //Step 8
                ObjComm.Pol_UserInteractions(TestAction.PlaceAssemblyonFreee, CoilType.TPR_1A);
                //Step 9
                ObjComm.Pol_UserInteractions(TestAction.PlaceAssemblyDevice, CoilType.mC1);
                //Step 10
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Validation
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_c, CoilType.mC1));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null,false);
            return exReturn;
        }
        /// <summary>
        /// Grades the first capture through the overload, or marks the case TEST_Invalid_3 when
        /// nothing was captured.
        /// </summary>
        public bool ValidateTest()
        {
            bool exReturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                exReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_Invalid_3);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return exReturn;
        }
        /// <summary>
        /// Same search and grading as SQX_026, keyed on profile ID 3. Its two sub-results are
        /// numbered 1 and 2.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool exReturn = false;
            QITestResult foddata = null, FODResponsedata = null;
            try
            {
                foddata = new QITestResult("TD_8_3_9 : Verify FOD packet", 1);
                FODResponsedata = new QITestResult("TD_8_3_9 : Verify the Response of FOD packet", 2);

                var listfod = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.POLFODDetectionStatus);

                QIMsg fodmessage = null;
                
                foreach (var msg in listfod)
                {
                    var byt = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Poll_application_profile_ID);
                    var bytA = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Inductance);
                    // Only a profile ID of 3 makes a candidate eligible. The first eligible one
                    // preceded by AdditionalControlRequestinBPP is chosen.
                    if (byt.DecodedVal == 3)
                    {
                        var previousmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AdditionalControlRequestinBPP, MsgCategory.TesterToPRU,0, msg.iMsgInd);
                        if (previousmsg != null && previousmsg.msgType == MsgType.AdditionalControlRequestinBPP)
                        {
                            fodmessage = msg;
                            break;
                        }
                    }
                }

                if (fodmessage != null)
                {
                    foddata.UpdateTestDesc($"Tester sent FOD/3 data packet at " + StaticHelpers.FormatTime(fodmessage.dStartTime, Units.MILLI) );
                    var prev = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AdditionalControlRequestinBPP, MsgCategory.TesterToPRU,0, fodmessage.iMsgInd);
                    if (prev.msgType == MsgType.AdditionalControlRequestinBPP)
                        foddata.UpdateTestDesc($"FOD/3 is sent next immediate to CFG/ep packet");
                    else
                        foddata.UpdateTestDesc($"FOD/3 is not sent next immediate to CFG/ep packet");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(foddata, fodmessage.GlobalPktIndex, fodmessage.dStartTime, fodmessage.dStopTime);
                    // A chosen packet with profile 3 sets the FOD sub-result to TEST_FAIL_5; any
                    // other decoded value sets TEST_Invalid_3.
                    if (fodmessage != null && fodmessage.msgType == MsgType.POLFODDetectionStatus)
                    {
                        //Get Proprietary Data byte
                        QIMsgElement prop = ObjComm.objhelper.GetQIdecodedElement(fodmessage.iMsgElements, MsgDecodedEnum.Poll_application_profile_ID); 
                        
                        //Get data byte
                        QIMsgElement data = ObjComm.objhelper.GetQIdecodedElement(fodmessage.iMsgElements, MsgDecodedEnum.Inductance);
                        
                        //if data is equal is 3
                        if (prop.DecodedVal == 3)
                        {
                            foddata.UpdateTestResult(TestResult.TEST_FAIL_5);
                            foddata.UpdateTestDesc($"Tester sent FOD/3 data packet at " + StaticHelpers.FormatTime(fodmessage.dStartTime, Units.MILLI));
                        }
                        else
                        {
                            foddata.UpdateTestResult(TestResult.TEST_Invalid_3);
                            foddata.UpdateTestDesc($"Tester unable to send FOD/3 data packet" );
                        }
                    }
                    qITest.AddTest(foddata, true);

                    //Validate the response of the FOD Packet
                    QIMsg fodresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, fodmessage, MsgDecodedEnum.Quality_factor);
                    if(fodresponse != null)
                    {
                        if (fodresponse.msgType == MsgType.ACK_42_201)
                            FODResponsedata.UpdateTestResult(TestResult.TEST_FAIL_5);
                        else if (fodresponse.msgType == MsgType.NAK_02 || fodresponse.msgType == MsgType.NAK_00 || fodresponse.msgType == MsgType.NAK_01)
                            FODResponsedata.UpdateTestResult(TestResult.Pass_2);
                        else
                            FODResponsedata.UpdateTestResult(TestResult.TEST_Invalid_3);
                        FODResponsedata.UpdateTestDesc("Response for FOD/3 packet is " + fodresponse.msgType.ToString());
                        ModuleHelperTPR.Map_TestResult_Index_Timing(FODResponsedata, fodresponse.GlobalPktIndex, fodresponse.dStartTime, fodresponse.dStopTime);
                    }
                    else
                    {
                        FODResponsedata.UpdateTestResult(TestResult.TEST_Invalid_3);
                        FODResponsedata.UpdateTestDesc("No response was generated for FOD/3 packet, verify the setup and rerun");
                    }
                    qITest.AddTest(FODResponsedata, true);
                }
                else
                {
                    foddata.UpdateTestDesc($"Tester unable to send FOD/3 data packet, Verfy the setup and rerun.");
                    foddata.UpdateTestResult(TestResult.TEST_Invalid_3);
                    // Only the FOD sub-result is recorded when no qualifying packet exists.
                    qITest.AddTest(foddata, true);
                }
            }
            catch (Exception ex)
            {
                // Logs and swallows the exception, leaving whatever sub-results were already
                // added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.writetodisc, this.testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }

            return exReturn;
        }
        /// <summary>
        /// Wait criteria identical to SQX_026: a single POLFODDetectionStatus element with its
        /// Quality_factor element and operator texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement validation1 = new StatusMessageElement(MsgType.POLFODDetectionStatus, false, 1, MsgDecodedEnum.Quality_factor);
            validation1.strReceivedExpData = "Tester sent FOD data packet.";
            validation1.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil!";
            statusMessageElements.Add(validation1);
            return new StatusMessage(statusMessageElements, 1);

        }
        #endregion
    }

    #endregion

    #region TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_028
    /// <summary>
    /// Proprietary variant. It sends a packet built around 0x18 and validates the first
    /// PTxCPxPowerControlData message preceded by AdditionalControlRequestinBPP.
    /// </summary>
    class TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_028 : iTestCase
    {
        /// <summary>
        /// Communication object shared by all steps of this case. The constructor fills it, and the
        /// setter can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest; the backing field starts null.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        TestCaseDetails testObj = null;
        /// <summary>
        /// Captures from selected runs. ValidateTest grades index 0 only.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }


        public TD_8_3_9_TEST_PTX_CPX_NEG_S07_SQX_028()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            this._qivalidation = new List<QIvalidationhelper>();
        }

        #region Test Case Methods
        /// <summary>
        /// Holds the bytes UpdatePayload returns for 0x18, refreshed on each selected run. Inside
        /// ExecuteTestcase, a local also named payload hides this field, which is why the field is
        /// reached through this.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public bool ExecuteTestcase()
        {
            bool exReturn = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null,false,223);
            //TX TEST PTx CPx NEG S07 SQx 028
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Step 6
                var payload = new List<byte>() { 0x18}; //0x18 Proprietary Power Control Data Packet
                // Fills the field from UpdatePayload(0x18). The next line appends those bytes
                // after the local list's leading 0x18, so the packet is 0x18 followed by whatever
                // UpdatePayload returned.
                this.payload = ObjComm.objhelper.UpdatePayload(0x18);
                payload.AddRange(this.payload);
                // The combined list, not the field, is what gets sent.
                ObjComm.StartTestCase_V_1_3(9, CoilType.mC1, SectionID._8_3_9, false, true, payload);
                //Step 8
                ObjComm.Pol_UserInteractions(TestAction.PlaceAssemblyonFreee, CoilType.TPR_1A);
                //Step 9
                ObjComm.Pol_UserInteractions(TestAction.PlaceAssemblyDevice, CoilType.mC1);
                //Step 10
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //Validation
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_c, CoilType.mC1));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null,false);
            return exReturn;
        }
        /// <summary>
        /// Delegates to the overload with the first capture, or marks the case TEST_Invalid_3 when
        /// none exists.
        /// </summary>
        public bool ValidateTest()
        {
            bool exReturn = false;
            if (qIvalidationhelpers.Count > 0)
            {
                exReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_Invalid_3);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return exReturn;
        }
        /// <summary>
        /// Unlike the FOD cases, the packet's content is not decoded. Any PTxCPxPowerControlData
        /// packet qualifies once the lookup finds a preceding AdditionalControlRequestinBPP.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool exReturn = false;
            QITestResult proprietarydata = null, ProprietaryResponsedata = null;
            try
            {
                proprietarydata = new QITestResult("TD_8_3_9 : Verify Proprietary/1e packet", 1);
                ProprietaryResponsedata = new QITestResult("TD_8_3_9 : Verify the Response of Proprietary/1e packet", 2);

                var listproprietary = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.PTxCPxPowerControlData);

                QIMsg propmessage = null;
                
                // The first qualifying packet in capture order wins. Example: if the first 0x18
                // packet lacks the preceding request and the second has it, the second is chosen.
                foreach (var msg in listproprietary)
                {
                    var previousqimsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AdditionalControlRequestinBPP, MsgCategory.TesterToPRU, 0, msg.iMsgInd);
                    if (previousqimsg != null && previousqimsg.msgType == MsgType.AdditionalControlRequestinBPP)
                    {
                        propmessage = msg;
                        break;
                    }
                }

                if (propmessage != null)
                {
                    // Finding the packet sets its sub-result to TEST_FAIL_5 at once, before the
                    // description and timing are added.
                    proprietarydata.UpdateTestResult(TestResult.TEST_FAIL_5);
                    proprietarydata.UpdateTestDesc($"Tester sent Proprietary/1e data packet at " + StaticHelpers.FormatTime(propmessage.dStartTime, Units.MILLI) );
                    var previousqimsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.AdditionalControlRequestinBPP, MsgCategory.TesterToPRU, 0, propmessage.iMsgInd);
                    if (previousqimsg.msgType == MsgType.AdditionalControlRequestinBPP)
                        proprietarydata.UpdateTestDesc($"Proprietary/1e data packet is sent next immediate to CFG/ep packet");
                    else
                        proprietarydata.UpdateTestDesc($"Proprietary/1e data packet is not sent next immediate to CFG/ep packet");
                    // Links the sub-result to the packet's global index and timing, then adds it
                    // before the reply is examined.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(proprietarydata, propmessage.GlobalPktIndex, propmessage.dStartTime, propmessage.dStopTime);
                    qITest.AddTest(proprietarydata, true);

                    if (propmessage != null)
                    {
                        //Validate the response of the Proprietary Packet
                        QIMsg propresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, propmessage, MsgDecodedEnum.Quality_factor);
                        // ACK_42_201 gives TEST_FAIL_5, NAK_00, NAK_01 or NAK_02 give Pass_2, and
                        // any other reply type gives TEST_Invalid_3. No reply at all also gives
                        // TEST_Invalid_3.
                        if(propresponse != null)
                        {
                            if (propresponse.msgType == MsgType.ACK_42_201)
                                ProprietaryResponsedata.UpdateTestResult(TestResult.TEST_FAIL_5);
                            else if (propresponse.msgType == MsgType.NAK_02 || propresponse.msgType == MsgType.NAK_00 || propresponse.msgType == MsgType.NAK_01)
                                ProprietaryResponsedata.UpdateTestResult(TestResult.Pass_2);
                            else
                                ProprietaryResponsedata.UpdateTestResult(TestResult.TEST_Invalid_3);
                            ProprietaryResponsedata.UpdateTestDesc("Response for Proprietary/1e packet is " + propresponse.msgType.ToString());

                            // Times the response sub-result by the reply packet, not by the
                            // proprietary packet.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ProprietaryResponsedata, propresponse.GlobalPktIndex, propresponse.dStartTime, propresponse.dStopTime);
                        }
                        else
                        {
                            ProprietaryResponsedata.UpdateTestResult(TestResult.TEST_Invalid_3);
                            ProprietaryResponsedata.UpdateTestDesc("No response was generated for Proprietary/1e packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        ProprietaryResponsedata.UpdateTestDesc($"Tester unable to send Proprietary/1e packet ,Verify the setup and rerun" );
                        ProprietaryResponsedata.UpdateTestResult(TestResult.TEST_Invalid_3);
                    }
                    // The response sub-result is added whatever the reply outcome, so a found
                    // packet always yields two sub-results.
                    qITest.AddTest(ProprietaryResponsedata, true);
                }
                else
                {
                    // Reached when no PTxCPxPowerControlData packet had the preceding request.
                    // Only the packet sub-result is recorded, as TEST_Invalid_3.
                    proprietarydata.UpdateTestDesc($"Tester unable to send Proprietary/1e data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    proprietarydata.UpdateTestResult(TestResult.TEST_Invalid_3);
                    qITest.AddTest(proprietarydata, true);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test ID and returns false, keeping any sub-results
                // already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.writetodisc, this.testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }

            return exReturn;
        }
        /// <summary>
        /// Wait criteria for this case: one element watching PTxCPxPowerControlData with its
        /// Quality_factor element, plus operator texts for the received and still-missing states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement validation1 = new StatusMessageElement(MsgType.PTxCPxPowerControlData, false, 1, MsgDecodedEnum.Quality_factor);
            validation1.strReceivedExpData = $"Tester sent Proprietary 0x18 data packet.";
            validation1.strNotreceivedExpData = $"Tester yet to send Proprietary 0x18 data packet, please adjust the coil!";
            statusMessageElements.Add(validation1);
            return new StatusMessage(statusMessageElements, 1);

        }
        #endregion
    }
    #endregion
}
