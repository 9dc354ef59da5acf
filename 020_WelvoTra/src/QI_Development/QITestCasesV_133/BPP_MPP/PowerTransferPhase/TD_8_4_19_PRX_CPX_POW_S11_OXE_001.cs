/*
 * Runs a Qi test that checks that a PRx supporting authentication sent 1000 data packets, and that
 * its ADT data packet headers alternate between even and odd parity between ADC/auth and ADC/end.
 * The constructor reads the authentication-support flag from the ESDF configuration.
 * ExecuteTestcase starts the tester, captures the message log into qIvalidationhelpers and stops
 * it, or records NA when authentication is unsupported. ValidateTest must run after it: it hands
 * the first captured helper to ValidateSubtest, which builds two sub-results, one for the packet
 * count and one for the auth sequence. The sequence check walks the auth packets once, carrying
 * window, parity and failure state between the static helpers through ref parameters and return
 * values.
 */
using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.PowerTransferPhase
{
    public class TD_8_4_19_PRX_CPX_POW_S11_OXE_001 : iTestCase
    {
        #region Fields
        private QI_TesterCommCfg m_ObjComm = null;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private QiDataResultsModel.TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Filled by ExecuteTestcase with one helper per selected run; ValidateTest reads only the
        /// first entry.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Set from the ESDF IsAuthSupport element; gates both execution and the INSUFFICIENT
        /// branch in ValidateTest.
        /// </summary>
        private bool isAuthSup;
        private bool isCsvReq = false;
        private string runReferencePath = "";
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        private bool isNewApproach = false;
        #endregion
       
        public TD_8_4_19_PRX_CPX_POW_S11_OXE_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Sets a static flag on the shared module helper, so it is already set when any later
            // test case runs.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true; //OXE - 01: Verify PRx sent  1000 data packets and alternates between EVEN and ODD only after the ADC/auth until the ADC/end
            isCsvReq = (bool)AppFrameWork.FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CSV);
            // The ReferenceData folder under the temp report directory is created here if absent,
            // so the folder exists before execution starts.
            runReferencePath = AppFrameWork.FWAppObj.FWHost.DirTempreport + @"\ReferenceData";
            if (!System.IO.Directory.Exists(runReferencePath))
            {
                System.IO.Directory.CreateDirectory(runReferencePath);
            }
            isNewApproach = true;
            // If the element cannot be extracted, isAuthSup keeps its default of false and the
            // case will be reported NA.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.IsAuthSupport, out isAuthSup);
        }

        /// <summary>
        /// Execute this TC
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool status = false;
            if (isAuthSup)
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 223);

                // When the case is not selected, the service is still started and stopped but
                // nothing is added to qIvalidationhelpers, so ValidateTest later reports
                // INSUFFICIENT.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.startTestCase_V201(SectionID_V201.MPPCalibrationData_SectionID_V201, 24, 1, CoilType.Transmitter);

                    // 2. Wait until the Ptx Tester check all the received Msgs
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Snapshots the messages the tester has logged so far, tagged with this
                    // subtest and the coil type, for ValidateTest to use.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_8_4_19_PRX_CPX_POW_S11_OXE_001, testCase.TestResultObject.TestCoilType));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                // No service is started in this branch; the NA sub-result is the only outcome.
                QITestResult QiTestResult = new QITestResult("Testcase is applicable to PRx's supporting Authentication", 1);
                QiTestResult.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.AddTest(QiTestResult, true);
            }
            return status;
        }

        /// <summary>
        /// Validate the Testcase
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                // The list is empty when authentication is unsupported or the test was not
                // selected. Only the latter is reported as INSUFFICIENT.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the overall result after ValidateSubtest has added its two
                    // sub-results.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else if (isAuthSup)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INSUFFICIENT);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return status;
        }

        /// <summary>
        /// Always adds both sub-results in the finally block, even when an exception stops the
        /// checks partway through.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            QITestResult itest1 = new QITestResult("TD_8_4_19 : Verify PRx sent 1000 data packets", 1);
            QITestResult itest2 = new QITestResult("TD_8_4_19 : Verify the Qi auth packets sequence", 2);
            try
            {
                //1. TD_8_4_19: OXE - 01: Verify PRx sent  1000 data packets and alternates between EVEN and ODD only after the ADC/auth until the ADC/end
                int reqPktCnt = 1000;
                // Takes every message in the PRU category, in logged order, as the data packets to
                // count.
                List<QIMsg> _1000dataPkts = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.PRU);
                // On success the list is cut to the first 1000 packets; with fewer it comes back
                // untouched, so the sequence check still runs on what was captured.
                _1000dataPkts = VerifyPrxDataPktCnt(itest1, reqPktCnt, _1000dataPkts);

                // An empty capture skips the sequence check, and itest2 gets no result from this
                // method.
                if (_1000dataPkts.Count > 0)
                {
                    // ADC messages are kept with the ADT packets because the ADCauth type carries
                    // both the start and the end command, which HandleADCMessage tells apart.
                    List<QIMsg> _RecievedAuth_Pkts = _1000dataPkts.FindAll(x => CommonHelper.allADTpackets.Contains(x.msgType) || x.msgType == MsgType.ADCauth);
                    if (_RecievedAuth_Pkts.Count == 0)
                    {
                        itest2.UpdateTestResult(TestResult.INSUFFICIENT);
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest2, _1000dataPkts.First().GlobalPktIndex, _1000dataPkts.First().dStartTime, _1000dataPkts.Last().dStartTime, "TPT failed to log Auth data packets");
                    }
                    else
                    {
                        bool isSDCAuthFound = false, isSequenceCompleted = false, isPrevEven = false, isCorroupted = false, isEven = false;
                        QIMsg _FirstADT = null, _PreviousADT = null, prevHelpmsg = null;

                        // Maps itest2 to the span from the first to the last auth packet before
                        // any per-packet result is written.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest2, _RecievedAuth_Pkts.First().GlobalPktIndex, _RecievedAuth_Pkts.First().dStartTime, _RecievedAuth_Pkts.Last().dStartTime, "");
                        foreach (QIMsg item in _RecievedAuth_Pkts)
                        {
                            if (item.msgType == MsgType.ADCauth)
                            {
                                isSDCAuthFound = HandleADCMessage(itest2, isSDCAuthFound, item, ref _FirstADT, isCorroupted, ref isSequenceCompleted);
                            }
                            else
                            {
                                // Locates the next PRU packet after this ADT, ignoring both
                                // received-power packet types, so that the help-message search
                                // below is bounded.
                                QIMsg _nestASK = QiPktData.qIMsgs.Find(x => x.dStartTime > item.dStopTime && x.msgCategory == MsgCategory.PRU && x.msgType != MsgType.ReceivedPowerAdvancePacket && x.msgType != MsgType.ReceivedPowerAdvancePacket_CEPT);
                                // Searches for a help message that starts after this ADT and stops
                                // before the next packet; if there is no next packet, the bound is
                                // the start of the last logged message.
                                QIMsg nextHelpmsg = QiPktData.qIMsgs.Find(x => x.msgCategory == MsgCategory.HelpMessages && x.dStartTime > item.dStopTime && x.dStopTime < (_nestASK == null ? QiPktData.qIMsgs.Last().dStartTime : _nestASK.dStartTime));
                                // Only ADT packets followed by a DataPacketRetransmitFailure help
                                // message enter the parity check, and each one resets the stored
                                // packet used for comparison.
                                if (nextHelpmsg != null && nextHelpmsg.msgType == MsgType.DataPacketRetransmitFailure)
                                {
                                    prevHelpmsg = null;
                                    HandleADTMessgae(itest2, isSDCAuthFound, ref isEven, ref isCorroupted, ref isPrevEven, ref _FirstADT, ref _PreviousADT, item);
                                }
                                else
                                {
                                    // The first unmatched ADT is stored, and later unmatched ADTs
                                    // are compared against that same packet until a matched one
                                    // clears it; a different type gives INSUFFICIENT.
                                    if (prevHelpmsg == null)
                                        prevHelpmsg = item;
                                    else
                                    {
                                        if (prevHelpmsg.msgType != item.msgType)
                                        {
                                            itest2.UpdateTestResult(TestResult.INSUFFICIENT);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(itest2, prevHelpmsg, "TPT logged " + EnumHelper.GetEnumDescription(item.msgType, true) + " instead of " + EnumHelper.GetEnumDescription(prevHelpmsg.msgType, true) + " without ACK response");
                                        }
                                    }
                                }
                            }
                        }
                        // Without an ADC/end (flag value 0) anywhere in the auth packets, the
                        // sequence check fails no matter which parities were seen.
                        if (!isSequenceCompleted)
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc("TPT failed to log the following sequence of ADC/auth, <...>, ADC/end", -1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            finally
            {
                testobj.AddTest(itest1, true);
                testobj.AddTest(itest2, true);
            }

            return result;
        }

        /// <summary>
        /// Outside an ADC/auth window every ADT is reported INSUFFICIENT and the parity state is
        /// left unchanged.
        /// </summary>
        private static void HandleADTMessgae(QITestResult itest2, bool isSDCAuthFound, ref bool isEven, ref bool isCorroupted, ref bool isPrevEven, ref QIMsg _FirstADT, ref QIMsg _PreviousADT, QIMsg item)
        {
            if (isSDCAuthFound)
            {
                isEven = UpdateOddOrEven(isEven, item);
                // The first ADT after each ADC/auth has nothing to compare against, because
                // HandleADCMessage clears _FirstADT; isPrevEven, by contrast, carries over from
                // the earlier window.
                if (_FirstADT == null)
                {
                    _FirstADT = item;
                }
                else
                {
                    // Example: ADC/auth, then EVEN, ODD, ODD; the third packet gives false ==
                    // false and fails, quoting the times of the second and third packets.
                    isCorroupted = CheckForConsecParityHeaders(itest2, isEven, isCorroupted, isPrevEven, _PreviousADT, item);
                }
                isPrevEven = isEven;
                _PreviousADT = item;
            }
            else
            {
                itest2.UpdateTestResult(TestResult.INSUFFICIENT);
                itest2.UpdateTestDesc("TPT logged " + EnumHelper.GetEnumDescription(item.msgType, true) + " before ADC/auth at " + StaticHelpers.FormatTime(item.dStartTime, Units.MILLI), -1);
            }
        }

        /// <summary>
        /// Returns true once any identical-parity pair is seen; otherwise it returns the incoming
        /// flag, so the caller's flag never goes back to false.
        /// </summary>
        private static bool CheckForConsecParityHeaders(QITestResult itest2, bool isEven, bool isCorroupted, bool isPrevEven, QIMsg _PreviousADT, QIMsg item)
        {
            if (isEven == isPrevEven)
            {
                isCorroupted = true;
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc("TPT logged consecutive " + EnumHelper.GetEnumDescription(item.msgType, true) + " data packets having identical-parity headers at " + StaticHelpers.FormatTime(_PreviousADT.dStartTime, Units.MILLI) + " and " + StaticHelpers.FormatTime(item.dStartTime, Units.MILLI), -1);
            }

            return isCorroupted;
        }

        /// <summary>
        /// Derives parity from the enum name, upper-cased: a name containing "EVEN" wins, and a
        /// name containing neither word keeps the previous value.
        /// </summary>
        private static bool UpdateOddOrEven(bool isEven, QIMsg item)
        {
            string isEvenParity = "EVEN", isOddParity = "ODD";
            string nameCheck = item.msgType.ToString().ToUpper();
            if (nameCheck.Contains(isEvenParity))
            {
                isEven = true;
            }
            else if (nameCheck.Contains(isOddParity))
            {
                isEven = false;
            }

            return isEven;
        }

        /// <summary>
        /// Returns the new in-window flag: true after an ADC/auth, false after an ADC/end or any
        /// other flag value, including a missing element, which gives null.
        /// </summary>
        private static bool HandleADCMessage(QITestResult itest2, bool isSDCAuthFound, QIMsg item, ref QIMsg _FirstADT, bool isCorroupted, ref bool isSequenceCompleted)
        {
            try
            {
                int? temp = item.iMsgElements.GetMsgElement(MsgDecodedEnum.EnableFlagADCCommandPkt)?.ParamValue;
                if (temp == 2)
                {
                    isSDCAuthFound = true;
                    _FirstADT = null;
                    itest2.UpdateTestDesc("ADC/auth found at " + StaticHelpers.FormatTime(item.dStartTime, Units.MILLI), -1);
                }
                else if (temp == 0)
                {
                    // ADC/end still completes the sequence here even when no ADC/auth came before
                    // it; the INSUFFICIENT result is recorded alongside.
                    if (!isSDCAuthFound)
                    {
                        itest2.UpdateTestResult(TestResult.INSUFFICIENT);
                        itest2.UpdateTestDesc("ADC/end is logged before ADC/auth", -1);
                    }
                    _FirstADT = null;
                    isSequenceCompleted = true;
                    isSDCAuthFound = false;
                    //Y. 1- the PRx followed headers of the ADT data packets alternate between even and odd parities between ADC/auth and ADC/end.
                    if (!isCorroupted && itest2.TestResult != TestResult.FAIL)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                        itest2.UpdateTestDesc("PRx followed headers of the ADT data packets alternate between even and odd", -1);
                    }
                    itest2.UpdateTestDesc("ADC/end found at " + StaticHelpers.FormatTime(item.dStartTime, Units.MILLI), -1);
                }
                else
                    isSDCAuthFound = false;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return isSDCAuthFound;
        }

        /// <summary>
        /// FindAll never returns null, so in this class the list always reaches one of the count
        /// branches.
        /// </summary>
        private List<QIMsg> VerifyPrxDataPktCnt(QITestResult itest1, int reqPktCnt, List<QIMsg> _1000dataPkts)
        {
            try
            {
                if (_1000dataPkts == null)
                {
                    itest1.UpdateTestResult(TestResult.INSUFFICIENT);
                    itest1.UpdateTestDesc(string.Format("{0} {1} data packets", "TPT failed to log", reqPktCnt), -1);
                }
                else if (_1000dataPkts.Count >= reqPktCnt)
                {
                    // Take keeps the first 1000 in logged order; the later PRU packets play no
                    // part in the sequence check.
                    _1000dataPkts = _1000dataPkts.Take(reqPktCnt).ToList();
                    itest1.UpdateTestResult(TestResult.PASS);
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, _1000dataPkts.First().GlobalPktIndex, _1000dataPkts.First().dStartTime, _1000dataPkts.Last().dStartTime, string.Format("TPT logged first {0} data packets", reqPktCnt));
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INSUFFICIENT);
                    // The mapping text reports the actual count, for example "TPT logged first 640
                    // data packets" when only 640 were captured.
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, _1000dataPkts.First().GlobalPktIndex, _1000dataPkts.First().dStartTime, _1000dataPkts.Last().dStartTime, string.Format("TPT logged first {0} data packets", _1000dataPkts.Count));
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Screen, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return _1000dataPkts;
        }

        /// <summary>
        /// Includes Status messages for timeout limit
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // An empty element list is passed, so the wait gets no status-message entries for the
            // timeout.
            List<StatusMessageElement> sml = new List<StatusMessageElement>();
            return new StatusMessage(sml, 2);
        }
    }
}
