/*
 * Runs and checks one Qi compliance case in the power transfer phase. The tester sends an
 * auxiliary data control packet whose header carries the first value returned by
 * getUnsupportedADCPropPacketLists for QIHelper.supportedADCProps, and the capture is then judged.
 * ExecuteTestcase builds the request from that value, starts the tester, waits on the conditions
 * from AddStatusMsgs and stores the capture as a QIvalidationhelper. ValidateTest reads the first
 * stored helper and the same chosen value, so it must run after ExecuteTestcase on the same
 * instance. Sub-results are added in a fixed order: phase, packet, then four pairs of sequence and
 * response checks.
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
    /// testCase is null until it is assigned from outside, and both ExecuteTestcase and
    /// ValidateTest read it directly, so it must be set before either is called.
    /// </summary>
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_006 : iTestCase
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

        /// <summary>
        /// The constructor fills this from GetTesterCommCfgObject, so ObjComm can be used without
        /// being set from outside.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        // Current testcase Details Object for GUI Implementation
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Each selected run that reaches the capture step appends one entry. Nothing here removes
        /// entries, and validation only reads index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// This is the state shared between execution and validation. ExecuteTestcase fills it, and
        /// ValidateTest compares the captured packet's value with its first entry.
        /// </summary>
        List<byte> unSupportedADCProp = new List<byte>();
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_006()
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
                // An empty list means there is no value to send. The else branch then records a
                // pass without starting a capture, and no helper is added.
                unSupportedADCProp = ObjComm.objhelper.getUnsupportedADCPropPacketLists(QIHelper.supportedADCProps);
                if (unSupportedADCProp.Count > 0)
                {
                    //adc/prop request
                    List<byte> paramsList = new List<byte>() { (byte)QiDataModelTPR.DOWN_MSG.Query_Value_Request };

                    // The value is shifted three places, which leaves the low three bits zero for
                    // the ADC data selection to be ORed in. For a value of 5 the shift gives 40
                    // before the OR. The byte cast keeps only eight bits, so a value of 32 or more
                    // loses its high bits: 33 << 3 = 264 becomes 8.
                    byte firstByte = (byte)((unSupportedADCProp.First() << 3) | (byte)ADC_PROP_PACKET_SELECTIONS.ADC_DATA_Selection);
                    // One random byte follows the header, so the request is three bytes: the query
                    // request code, the header byte and the random data.
                    List<byte> rndmData = ObjComm.objhelper.getrandomData(1);
                    paramsList.Add(firstByte); paramsList.AddRange(rndmData);
                    CoilType coilType = CoilType.PTX_RX_R12_COIL;
                    // Starts the tester for the power transmission phase section on the R12 coil,
                    // with the three-byte request as its parameter list.
                    ObjComm.StartTestCase_V_1_3(3, coilType, SectionID.PowerTransmissionPhaseSection, true, true, paramsList);
                    // Message logging is turned on before the coil adjustment prompt, so it is
                    // already active when the operator places the coil.
                    ObjComm.Pol_UserInteractions(TestAction.EnableMsgLogging, CoilType.TESTER, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.AdjustPositionAndCoil, coilType, true, true);
                    // Waits using the ten-second foreground timeout and the two-minute delay, with
                    // the two conditions from AddStatusMsgs. Only after this wait is the capture
                    // read by Getupdatedmsgs.
                    ObjComm.waitforvalidMsgs((int)CmdTimeouts.ForegroundCmdTimeOut_10_Sec, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.DefaultComplianceSubtest, coilType));
                }
                else
                {
                    testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                    testObj.TestResultObject.UpdateTestDesc("BSUT supports all ADC/Prop packets", -1);
                }
            }
            // This call is reached whether or not the case was selected, so it matches the
            // Start_Service call above.
            ObjComm.Stop_Service(testCase.TestId);
            return execute;
        }
        #endregion

        #region ValidateTest
        public bool ValidateTest()
        {
            bool validate = false;

            // Only the first helper is validated, even if repeated runs appended more.
            if (qIvalidationhelpers.Count > 0)
            {
                validate = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no helper stored, the case fails with a setup hint and none of the
                // sub-checks run.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return validate;
        }
        /// <summary>
        /// Each sub-result is added to qITest as soon as it is decided. A failure at an outer step
        /// therefore means the deeper sub-results are never added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult testResult = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                QITestResult testResult1 = new QITestResult("TD_8_4_3 : Verify ADC/prop Packet", 2);
                QITestResult testResult2 = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                QITestResult testResult3 = new QITestResult("TD_8_4_3 : Verify Response of ADC/prop Packet", 4);
                // This first lookup only confirms that a power transfer phase containing an
                // auxiliary data control message exists. The phase actually inspected afterwards
                // is the one GetMaxPhaseMsgs returns.
                QIPhaseControl pPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Control);
                if (pPhaseControl != null)
                {
                    pPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Control);
                    testResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(testResult);
                    // expTest is the ADC packet whose time and global index are attached to the
                    // second sub-result.
                    QIMsg expTest = ObjComm.objhelper.GetExpectedPacketfromPhase(pPhaseControl, MsgType.Auxiliary_Data_Control);
                    if (expTest != null)
                    {
                        testResult1.UpdateTestResult(TestResult.PASS);
                        testResult1.UpdateTestDesc("Tester sent ADC/prop packet at " + StaticHelpers.FormatTime(expTest.dStartTime, Units.mSec));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult1, expTest.GlobalPktIndex, expTest.dStartTime, expTest.dStopTime);
                        qITest.AddTest(testResult1);

                        // The expected order is signal strength, then control error, then
                        // auxiliary data control. Each pass asks for occurrence number i, so four
                        // sequences are checked and eight more sub-results are produced.
                        List<MsgType> lstofMsgs = new List<MsgType>() { MsgType.Signal_Strength, MsgType.Control_Error, MsgType.Auxiliary_Data_Control };
                        List<MsgType> sequenceFound = null;
                        for (int i = 0; i < 4; i++)
                        {
                            List<QIMsg> seqList = ObjComm.objhelper.GetQImsgSequencefromList(pPhaseControl.qIMsgs, lstofMsgs, out sequenceFound, i);
                            testResult2 = new QITestResult("TD_8_4_3 : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", 3);
                            testResult3 = new QITestResult("TD_8_4_3 : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADC/prop Packet", 4);
                            // A null seqList compares as not equal to 3, so a missing sequence
                            // takes the else branch just like a short one.
                            if (seqList?.Count == lstofMsgs.Count)
                            {
                                // In the signal strength packet, the RP element must read 0. Any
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
                                // The third message must carry the value chosen at execution. A
                                // missing element makes the null-conditional comparison false,
                                // which records a fail. If unSupportedADCProp is empty, First
                                // throws and the catch block ends validation.
                                if (seqList[2].msgType == MsgType.Auxiliary_Data_Control)
                                {
                                    //verify the ADC/prop
                                    QIMsgElement idmsgelement = ObjComm.objhelper.GetQIdecodedElement(seqList[2].iMsgElements, MsgDecodedEnum.Estimated_Received_Power_Value);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(testResult2, seqList[2].GlobalPktIndex, seqList[2].dStartTime, seqList[2].dStopTime);
                                    if (idmsgelement?.ParamValue == unSupportedADCProp.First())
                                    {
                                        testResult2.UpdateTestResult(TestResult.PASS);
                                        testResult2.UpdateTestDesc("Tester sent ADC/prop in the sequence, at " + StaticHelpers.FormatTime(seqList[2].dStartTime, Units.mSec));
                                    }
                                    else
                                    {
                                        testResult2.UpdateTestResult(TestResult.FAIL);
                                        testResult2.UpdateTestDesc("Tester unable to send ADC/prop in the sequence, at " + StaticHelpers.FormatTime(seqList[2].dStartTime, Units.mSec));
                                    }
                                }
                                // This is the last update to testResult2, so its pass or fail is
                                // the outcome that stands. It fails whenever sequenceFound holds
                                // more than one entry.
                                if (sequenceFound.Count > 1)
                                {
                                    testResult2.UpdateTestResult(TestResult.FAIL);
                                    testResult2.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/prop");
                                }
                                else
                                {
                                    testResult2.UpdateTestResult(TestResult.PASS);
                                    testResult2.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADC/prop at " + StaticHelpers.FormatTime(seqList.First().dStartTime, Units.mSec));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(testResult2, seqList.First().GlobalPktIndex, seqList.First().dStartTime, seqList.First().dStopTime);
                                }
                                // to verify the response for ADC/prop packet
                                var adcpacket = seqList.Find(x => x.msgType == MsgType.Auxiliary_Data_Control);
                                if (adcpacket != null)
                                {
                                    // Looks for the BSUT message that answers this ADC packet
                                    // among the same phase messages.
                                    QIMsg msgresp =ObjComm.objhelper.GetQImessageResponse(pPhaseControl.qIMsgs, adcpacket, MsgDecodedEnum.BSUT_SremgDecId);
                                    if (msgresp != null)
                                    {
                                        // Both DownMessageAck and DownMessageNackInvalid count as
                                        // a pass. Any other reply type fails, but it is still
                                        // described with its type and time.
                                        if (msgresp.msgType == MsgType.DownMessageAck || msgresp.msgType == MsgType.DownMessageNackInvalid)
                                            testResult3.UpdateTestResult(TestResult.PASS);
                                        else
                                            testResult3.UpdateTestResult(TestResult.FAIL);
                                        testResult3.UpdateTestDesc("BSUT generated " + msgresp.msgType.ToString() + " response for ADC/prop packet at " + StaticHelpers.FormatTime(msgresp.dStartTime, Units.mSec));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult3, msgresp.GlobalPktIndex, msgresp.dStartTime, msgresp.dStopTime);

                                    }
                                    else
                                    {
                                        testResult3.UpdateTestResult(TestResult.FAIL);
                                        testResult3.UpdateTestDesc("No Response is observed for ADC/prop packet at " + StaticHelpers.FormatTime(adcpacket.dStartTime, Units.mSec));
                                    }
                                }
                            }
                            else
                            {
                                // When the sequence is incomplete, the response check is also
                                // failed, and it gets no description.
                                testResult2.UpdateTestResult(TestResult.FAIL);
                                testResult2.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/prop for " + StaticHelpers.nthDescription(i + 1) + " time.");
                                testResult3.UpdateTestResult(TestResult.FAIL);
                            }
                            // Both results of every pass are added even when they fail, unless an
                            // exception stops the loop.
                            qITest.AddTest(testResult2);
                            qITest.AddTest(testResult3);
                        }
                    }
                    else
                    {
                        testResult1.UpdateTestResult(TestResult.FAIL);
                        testResult1.UpdateTestDesc("Tester unable to send ADC/prop data packet.");
                        qITest.AddTest(testResult1);
                    }
                }
                else
                {
                    testResult.UpdateTestResult(TestResult.FAIL);
                    testResult.UpdateTestDesc("Tester unable to send ADC/prop data packet.");
                    qITest.AddTest(testResult);
                }


            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and ends validation. Sub-results added
                // to qITest before it remain in place.
                FWAppObj.FWHost.WriteToDebugLogger(default(DebugModeType), testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }

        /// <summary>
        /// Builds two wait conditions in order: first a control error message, then an auxiliary
        /// data control packet. Each carries the text shown while the message has been received or
        /// is still missing. The 2 passed to StatusMessage equals the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>(); ;
            StatusMessageElement omsg = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.BSUT_SremgDecId);
            omsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            omsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(omsg);
            StatusMessageElement omsg1 = new StatusMessageElement(MsgType.Auxiliary_Data_Control, false, 2, MsgDecodedEnum.Estimated_Received_Power_Value, 16);
            omsg1.strReceivedExpData = "Tester sent ADC/prop data packet.";
            omsg1.strNotreceivedExpData = "Tester yet to send ADC/prop, please adjust the coil!";
            statusMessageElements.Add(omsg1);
            return new StatusMessage(statusMessageElements, 2);
        }
        #endregion
    }
}
