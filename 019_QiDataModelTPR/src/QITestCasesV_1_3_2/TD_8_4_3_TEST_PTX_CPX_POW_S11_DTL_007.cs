/*
 * Runs and checks a Qi compliance case in the power transfer phase. The tester sends an auxiliary
 * data control packet whose header is built from one random value given by getrandomADCReserved.
 * ExecuteTestcase builds that request, starts the tester, waits on the conditions from
 * AddStatusMsgs and stores the capture as a QIvalidationhelper. ValidateTest reads the first
 * stored helper and looks for the phase and the ADC packet. It then checks four occurrences of the
 * signal strength, control error and ADC sequence, along with the base station's reply to each ADC
 * packet.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using QiDataModelTPR;
    using TelroTraTPR;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.Concurrent;
    using LordeLix;
    using PelvoTec;
    using AppFrameWork;
    using System.IO.Compression;
    using WelriNo;
    using static QiDataModelTPR.ModuleHelperTPR;
    using Newtonsoft.Json;
    using System.Security.Cryptography;
    using Microsoft.AspNetCore.Http.Features;
    /// <summary>
    /// testCase starts as null and is read directly by both ExecuteTestcase and ValidateTest, so it
    /// must be assigned before either call.
    /// </summary>
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_007 : iTestCase
    {
        #region Properties and Variables and constructor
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
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }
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

        private QI_TesterCommCfg m_ObjComm = null;
        // Current testcase Details Object for GUI Implementation
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// One helper is appended for each selected run, and none are removed here. Validation
        /// reads only index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Only ExecuteTestcase reads this, to build the request header. Validation does not
        /// compare any packet value against it.
        /// </summary>
        List<byte> adcReservedHeader = new List<byte>();
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_007()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region ExecuteTestcase
        public bool ExecuteTestcase()
        {
            bool execute = false;
            ObjComm.Start_Service(testCase.TestId);
            //start test case if it is selected for testing
            if (testCase.TestResultObject.m_IsSelected)
            {
                // A single random value is drawn for each run, so the header differs between runs.
                adcReservedHeader = ObjComm.objhelper.getrandomADCReserved(1);
                //adc/prop request
                List<byte> paramsList = new List<byte>() { (byte)QiDataModelTPR.DOWN_MSG.Query_Value_Request };
                // The value is shifted three places, which leaves the low three bits zero for the
                // ADC data selection. For a value of 3 the shift gives 24 before the OR. The byte
                // cast drops bits past the eighth, so 33 << 3 = 264 becomes 8.
                byte firstByte = (byte)((adcReservedHeader.First() << 3) | (byte)ADC_PROP_PACKET_SELECTIONS.ADC_DATA_Selection);
                // The request is three bytes: the query request code, the header byte and one
                // random data byte.
                List<byte> rndmData = ObjComm.objhelper.getrandomData(1);
                paramsList.Add(firstByte); paramsList.AddRange(rndmData);
                CoilType coilType = CoilType.PTX_RX_R12_COIL;
                // Starts the tester for the power transmission phase section on the R12 coil, with
                // the request above as its parameter list.
                ObjComm.StartTestCase_V_1_3(3, coilType, SectionID.PowerTransmissionPhaseSection, true, true, paramsList);
                // Logging is enabled before the coil adjustment prompt, so it is already active
                // once the operator places the coil.
                ObjComm.Pol_UserInteractions(TestAction.EnableMsgLogging, CoilType.TESTER, true, true);
                ObjComm.Pol_UserInteractions(TestAction.AdjustPositionAndCoil, coilType, true, true);
                // Waits using the ten-second foreground timeout and the two-minute delay, with the
                // two conditions from AddStatusMsgs. Only after this is the capture read.
                ObjComm.waitforvalidMsgs((int)CmdTimeouts.ForegroundCmdTimeOut_10_Sec, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.DefaultComplianceSubtest, coilType));
            }
            // This call is reached even when the case is not selected, so it matches
            // Start_Service.
            ObjComm.Stop_Service(testCase.TestId);
            return execute;
        }
        #endregion

        #region ValidateTest
        public bool ValidateTest()
        {
            bool validate = false;

            // When no run was captured, the else branch fails the case with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                validate = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back through UpdateTestResult
                // after the sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return validate;
        }
        /// <summary>
        /// Sub-results are added to qITest as each is decided. A failure at the phase or packet
        /// step stops the sequence checks from being added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult testResult = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                QITestResult testResult1 = new QITestResult("TD_8_4_3 : Verify ADC/reserved Packet", 2);
                QITestResult testResult2 = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                QITestResult testResult3 = new QITestResult("TD_8_4_3 : Verify Response of ADC/reserved Packet", 4);
                // This first lookup only proves that a matching phase exists. The messages
                // inspected afterwards come from the phase GetMaxPhaseMsgs returns.
                QIPhaseControl pPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Control);
                if (pPhaseControl != null)
                {
                    pPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Control);
                    testResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(testResult);
                    QIMsg expTest = ObjComm.objhelper.GetExpectedPacketfromPhase(pPhaseControl, MsgType.Auxiliary_Data_Control);
                    if (expTest != null)
                    {
                        testResult1.UpdateTestResult(TestResult.PASS);
                        testResult1.UpdateTestDesc("Tester sent ADC/reserved packet at " + StaticHelpers.FormatTime(expTest.dStartTime, Units.mSec));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult1, expTest.GlobalPktIndex, expTest.dStartTime, expTest.dStopTime);
                        qITest.AddTest(testResult1);

                        List<MsgType> lstofMsgs = new List<MsgType>() { MsgType.Signal_Strength, MsgType.Control_Error, MsgType.Auxiliary_Data_Control };
                        List<MsgType> sequenceFound = null;
                        // Four passes check sequence occurrences 0 to 3. Each pass adds one
                        // sequence result and one response result.
                        for (int i = 0; i < 4; i++)
                        {
                            List<QIMsg> seqList = ObjComm.objhelper.GetQImsgSequencefromList(pPhaseControl.qIMsgs, lstofMsgs, out sequenceFound, i);
                            testResult2 = new QITestResult("TD_8_4_3 : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", 3);
                            testResult3 = new QITestResult("TD_8_4_3 : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADC Packet", 4);
                            // A null seqList fails this comparison, so a missing sequence is
                            // treated the same as an incomplete one.
                            if (seqList?.Count == lstofMsgs.Count)
                            {
                                // The RP element of the signal strength packet must be 0. Any
                                // other value is reported using its decoded text.
                                if (seqList[0].msgType == MsgType.Signal_Strength)
                                {
                                    QIMsgElement idmsgelement = ObjComm.objhelper.GetQIdecodedElement(seqList[0].iMsgElements, MsgDecodedEnum.RP);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(testResult2, seqList[0].GlobalPktIndex, seqList[0].dStartTime, seqList[0].dStopTime);
                                    if (idmsgelement.ParamValue == 0)
                                    {
                                        testResult2.UpdateTestResult(TestResult.PASS);
                                        testResult2.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(seqList.First().dStartTime, Units.mSec));
                                    }
                                    else
                                    {
                                        testResult2.UpdateTestResult(TestResult.FAIL);
                                        testResult2.UpdateTestDesc("Tester sent RP/" + idmsgelement.DecodedVal + " in the sequence, at " + StaticHelpers.FormatTime(seqList.First().dStartTime, Units.mSec));
                                    }
                                }
                                // This is the last update to testResult2, so its outcome replaces
                                // the one from the RP check. More than one entry in sequenceFound
                                // fails it.
                                if (sequenceFound.Count > 1)
                                {
                                    testResult2.UpdateTestResult(TestResult.FAIL);
                                    testResult2.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC");
                                }
                                else
                                {
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(testResult2, seqList.First().GlobalPktIndex, seqList.First().dStartTime, seqList.First().dStopTime);
                                    testResult2.UpdateTestResult(TestResult.PASS);
                                    testResult2.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADC at " + StaticHelpers.FormatTime(seqList.First().dStartTime, Units.mSec));
                                }
                                // to verify the response for ADC/prop packet
                                var adcpacket = seqList.Find(x => x.msgType == MsgType.Auxiliary_Data_Control);
                                if (adcpacket != null)
                                {
                                    // Looks for the BSUT message that answers this ADC packet
                                    // within the same phase messages.
                                    QIMsg msgresp = ObjComm.objhelper.GetQImessageResponse(pPhaseControl.qIMsgs, adcpacket, MsgDecodedEnum.BSUT_SremgDecId);
                                    if (msgresp != null)
                                    {
                                        // Both DownMessageAck and DownMessageNackInvalid count as
                                        // a pass. Any other reply type fails, but it is still
                                        // described with its type and time.
                                        if (msgresp.msgType == MsgType.DownMessageAck || msgresp.msgType == MsgType.DownMessageNackInvalid)
                                            testResult3.UpdateTestResult(TestResult.PASS);
                                        else
                                            testResult3.UpdateTestResult(TestResult.FAIL);
                                        testResult3.UpdateTestDesc("BSUT generated " + msgresp.msgType.ToString() + " response for ADC packet at " + StaticHelpers.FormatTime(msgresp.dStartTime, Units.mSec));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult3, msgresp.GlobalPktIndex, msgresp.dStartTime, msgresp.dStopTime);

                                    }
                                    else
                                    {
                                        testResult3.UpdateTestResult(TestResult.FAIL);
                                        testResult3.UpdateTestDesc("No Response is observed for ADC packet at " + StaticHelpers.FormatTime(adcpacket.dStartTime, Units.mSec));
                                    }
                                }
                            }
                            else
                            {
                                // An incomplete sequence also fails the response check, and that
                                // check gets no description.
                                testResult2.UpdateTestResult(TestResult.FAIL);
                                testResult2.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC for " + StaticHelpers.nthDescription(i + 1) + " time.");
                                testResult3.UpdateTestResult(TestResult.FAIL);
                            }
                            // Both results are added on every pass, including failed ones, unless
                            // an exception ends the loop.
                            qITest.AddTest(testResult2);
                            qITest.AddTest(testResult3);
                        }
                    }
                    else
                    {
                        testResult1.UpdateTestResult(TestResult.FAIL);
                        testResult1.UpdateTestDesc("Tester unable to send ADC/reserved data packet.");
                        qITest.AddTest(testResult1);
                    }
                }
                else
                {
                    testResult.UpdateTestResult(TestResult.FAIL);
                    testResult.UpdateTestDesc("Tester unable to send ADC/reserved data packet.");
                    qITest.AddTest(testResult);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id. Sub-results added before it remain in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(default(DebugModeType), testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }

        /// <summary>
        /// Builds two wait conditions in order: a control error message, then an auxiliary data
        /// control packet. Both use BSUT_SremgDecId as the decoded field. The 2 passed to
        /// StatusMessage equals the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>(); ;
            StatusMessageElement omsg = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.BSUT_SremgDecId);
            omsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            omsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(omsg);
            StatusMessageElement omsg1 = new StatusMessageElement(MsgType.Auxiliary_Data_Control, false, 2, MsgDecodedEnum.BSUT_SremgDecId);
            omsg1.strReceivedExpData = "Tester sent ADC data packet.";
            omsg1.strNotreceivedExpData = "Tester yet to send ADC, please adjust the coil!";
            statusMessageElements.Add(omsg1);
            return new StatusMessage(statusMessageElements, 2);
        }
        #endregion
    }
}
