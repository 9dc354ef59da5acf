/*
 * Runs subtest 24 of the PTx-to-PRx negotiation section on the HE2 coil, then checks the first
 * 1000 logged data packets and the authentication packet sequence inside them. ExecuteTestcase
 * must fill qIvalidationhelpers before ValidateTest reads its first entry. ValidateSubtest walks
 * the ADC and ADT packets in logged order and carries local state between iterations. That state
 * records whether an ADC/auth block is open, the parity of the previous ADT header, whether a
 * parity clash was seen, and the last ADT left without an ACK. The static helpers receive this
 * state by value or by ref, return updates, and write their findings into the second sub-result.
 */
using AppFrameWork;
using WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_OXE_001 : TCExecutionAbstract
    {
        bool isCsvReq = false;
        string runReferencePath = "";
        bool isNewApproach = false;

        public PRX_CPX_POW_S11_OXE_001()
        {  
            // Constructing this case sets a flag on the shared static
            // ModuleHelperTPT.testSpecificPhaseCheck, so any other code that reads that flag sees
            // the change.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;

            // Reads the CSV log folder property into isCsvReq. It then makes sure a ReferenceData
            // folder exists under the temporary report directory, creating it only when it is
            // missing.
            isCsvReq = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.CSVLogFolderPath);
            runReferencePath = FWAppObj.FWHost.DirTempreport + @"\ReferenceData";
            if (!Directory.Exists(runReferencePath))
            {
                Directory.CreateDirectory(runReferencePath);
            }
            isNewApproach = true;
        }
        public override bool ExecuteTestcase()
        {
            bool flag = false;
            //Start Test Service
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // Only a selected case runs the subtest and collects messages; Stop_Service below runs
            // either way.
            if (this.testCase.TestResultObject.m_IsSelected == true)
            {
                //Test Controller/Subtest
                ObjComm.startTestCase_V201(SectionID_V201.SectionID_11_5_1_4_PTx_to_PRx_Pow_Negotiation_Tests, 24, 1, CoilType.HE2);

                // Waits using the 10-minute timing parameter and the current update count with the
                // status message from AddStatusMsgs. It then stores the collected messages with
                // the case's coil type.
                ObjComm.waitforvalidMsgs(10, QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, testCase.TestResultObject.TestCoilType));
            }
            //Stop Test Service
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return flag;
        }

        public override bool ValidateTest()
        {
            bool flag = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first helper is validated, and its outcome is re-applied to the
                    // case object.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch(Exception ex)
            {
                // Exceptions are logged and not rethrown, so the case keeps whatever result was
                // set before.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return flag;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;
            // Both sub-results are added in the finally block, so they reach testobj even if
            // validation throws part-way.
            QITestResult itest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify PRx sent 1000 data packets", 1);
            QITestResult itest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify the Qi auth packets sequence", 2);
            // Required packet count; VerifyPrxDataPktCnt cuts the list down to this many.
            int pktRcvCount = 1000;
            try
            {
                // Data packets are taken from all of qIMsgs, in logged order.
                List<QIMsg> _1000dataPkts = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.DATAPKT);
                _1000dataPkts = VerifyPrxDataPktCnt(itest1, pktRcvCount, _1000dataPkts);
                // With fewer than 1000 packets, the shorter list is checked. An empty list skips
                // the auth check and leaves itest2 as constructed.
                if (_1000dataPkts.Count > 0)
                {
                    // ADT packets (types in CommonHelper.allADTpackets) and ADC packets go into
                    // one ordered list. This lets each ADT be judged against the ADC markers
                    // around it.
                    List<QIMsg> all_ADC_ADT_Msg = _1000dataPkts.FindAll(x => (CommonHelper.allADTpackets.Contains(x.msgType) || (x.msgType == MsgType.Auxiliary_Data_Control)));
                    if (all_ADC_ADT_Msg.Count == 0)
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                        // The failure is mapped across the checked data packets, from the first
                        // packet's start to the last packet's start.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest2, _1000dataPkts.First().GlobalPktIndex, _1000dataPkts.First().dStartTime, _1000dataPkts.Last().dStartTime, $"TPT failed to log Auth data packets");
                    }
                    else
                    {

                        bool isSDCAuthFound = false;
                        bool isSequenceCompleted = false;
                        bool isEven = false;
                        bool isPrevEven = false;
                        bool isCorroupted = false;

                        QIMsg _FirstADT = null;
                        QIMsg _PreviousADT = null;
                        QIMsg _unackedADT = null;
                        QIMsg _nestADT = null;
                        // Maps itest2 over the whole ADC/ADT range before the walk. An
                        // unacknowledged packet later in the walk can remap it.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest2, all_ADC_ADT_Msg.First().GlobalPktIndex, all_ADC_ADT_Msg.First().dStartTime, all_ADC_ADT_Msg.Last().dStartTime, "");

                        foreach (QIMsg item in all_ADC_ADT_Msg)
                        {
                            if (item.msgType == MsgType.Auxiliary_Data_Control)
                            {
                                // isSDCAuthFound is replaced by the return value. isCorroupted is
                                // passed by value, so an ADC never clears a parity clash seen
                                // earlier.
                                isSDCAuthFound = HandleADCMessage(itest2, isSDCAuthFound, item, ref _FirstADT, isCorroupted, ref isSequenceCompleted);
                            }
                            else
                            {
                                // An ADT's reply window runs from the end of that ADT to the start
                                // of the next data packet other than AC or ATN. If there is no
                                // such packet, it runs to the start of the last logged message.
                                // For example, if the ADT stops at 100 and the next such packet
                                // starts at 180, an ADT-category message that starts after 100 and
                                // stops before 180 is taken as the reply.
                                QIMsg _nestASK = QiPktData.qIMsgs.Find(x => (x.dStartTime > item.dStopTime) && (x.msgCategory == MsgCategory.DATAPKT) && (x.msgType != MsgType.AC && (x.msgType != MsgType.ATN)));
                                _nestADT = QiPktData.qIMsgs.Find(x => (x.msgCategory == MsgCategory.ADT) && (x.dStartTime > item.dStopTime) && (x.dStopTime < (_nestASK == null ? QiPktData.qIMsgs.Last().dStartTime : _nestASK.dStartTime)));
                                
                                // Only an ACK reply clears the pending unacknowledged packet and
                                // feeds this ADT into the parity chain. A missing or different
                                // reply leaves the ADT out of the chain.
                                if (_nestADT?.msgType == MsgType.ACK)
                                {
                                    _unackedADT = null;
                                    HandleADTMessgae(itest2, isSDCAuthFound, ref isEven, ref isCorroupted, ref isPrevEven, ref _FirstADT, ref _PreviousADT, item);
                                }
                                else
                                {
                                    // The first unacknowledged ADT is remembered until an ACK
                                    // arrives. A later unacknowledged ADT of a different type
                                    // fails itest2, mapped to the remembered packet; one of the
                                    // same type is accepted.
                                    if (_unackedADT == null)
                                        _unackedADT = item;
                                    else
                                    {
                                        if (_unackedADT.msgType != item.msgType)
                                        {
                                            itest2.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(itest2, _unackedADT, $"TPT logged {EnumHelper.GetEnumDescription(item.msgType, true) } instead of {EnumHelper.GetEnumDescription(_unackedADT.msgType, true)} without ACK response");
                                        }
                                    }
                                }
                            }
                        }
                        // If the walk met no ADC/end, itest2 is set to Warning with a sequence
                        // description.
                        if (!isSequenceCompleted)
                        {
                            itest2.UpdateTestResult(TestResult.Warning);
                            itest2.UpdateTestDesc($"TPT failed to log the following sequence of ADC/auth, <...>, ADC/end");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex)); 
            }
            finally
            {
                testobj.AddTest(itest1);
                testobj.AddTest(itest2);
            }
            return flag;
        }
        /// <summary>
        /// Applies the parity rule only inside an open ADC/auth block. The first ADT after auth
        /// only starts the chain, and each later ADT must differ in parity from the one before it.
        /// An ADT outside an auth block fails itest2. All state lives in the caller's locals,
        /// passed by ref.
        /// </summary>
        private static void HandleADTMessgae(QITestResult itest2, bool isSDCAuthFound, ref bool isEven, ref bool isCorroupted, ref bool isPrevEven, ref QIMsg _FirstADT, ref QIMsg _PreviousADT, QIMsg item)
        {
            if (isSDCAuthFound)
            {
                isEven = UpdateOddOrEven(isEven, item);

                if (_FirstADT == null)
                {
                    _FirstADT = item;
                }
                else
                {
                    // For example, EVEN, ODD, ODD after ADC/auth gives a Warning at the third
                    // packet, naming the start times of the second and third.
                    isCorroupted = CheckForConsecParityHeaders(itest2, isEven, isCorroupted, isPrevEven, _PreviousADT, item);
                }
                isPrevEven = isEven;
                _PreviousADT = item;
            }
            else
            {
                itest2.UpdateTestResult(TestResult.FAIL);
                itest2.UpdateTestDesc($"TPT logged {EnumHelper.GetEnumDescription(item.msgType, true)} before ADC/auth at {item.dStartTime.FormatTime(Units.MicroSecond)}");
            }
        }
        /// <summary>
        /// Returns the updated clash flag. It turns true on equal parity and is never set back to
        /// false here.
        /// </summary>
        private static bool CheckForConsecParityHeaders(QITestResult itest2, bool isEven, bool isCorroupted, bool isPrevEven, QIMsg _PreviousADT, QIMsg item)
        {
            if (isEven == isPrevEven)
            {
                isCorroupted = true;
                itest2.UpdateTestResult(TestResult.Warning);
                itest2.UpdateTestDesc($"TPT logged consecutive {EnumHelper.GetEnumDescription(item.msgType, true)} " +
                    $"data packets having identical-parity headers at {_PreviousADT.dStartTime.FormatTime(Units.MicroSecond)} and {item.dStartTime.FormatTime(Units.MicroSecond)}");
            }
            return isCorroupted;
        }
        /// <summary>
        /// Decides parity from the message type name, ignoring case. A name containing EVEN is even
        /// and one containing ODD is odd, with EVEN tested first. Any other name keeps the previous
        /// parity.
        /// </summary>
        private static bool UpdateOddOrEven(bool isEven, QIMsg item)
        {
            string evenAuthPkt = "EVEN";
            string evenOddAuthPkt = "ODD";
            string msgString = item.msgType.ToString().ToUpper();

            if (msgString.Contains(evenAuthPkt))
            {
                isEven = true;
            }
            else if (msgString.Contains(evenOddAuthPkt))
            {
                isEven = false;
            }

            return isEven;
        }
        /// <summary>
        /// Reads the ADC's ReservedBit parameter. A value of 2 opens an auth block and restarts the
        /// parity chain, and 0 closes the block and marks the sequence complete. Any other value,
        /// including a missing element, closes the block without completing it. The return value is
        /// the new open or closed state.
        /// </summary>
        private static bool HandleADCMessage(QITestResult itest2, bool isSDCAuthFound, QIMsg item, ref QIMsg _FirstADT, bool isCorroupted, ref bool isSequenceCompleted)
        {
            try
            {
                int? pVal = item.iMsgElements.GetMsgElement(MsgDecodedEnum.ReservedBit)?.ParamValue;
                if (pVal == 2)
                {
                    isSDCAuthFound = true;
                    _FirstADT = null;
                    itest2.UpdateTestDesc($"ADC/auth found at {item.dStartTime.FormatTime(Units.MicroSecond)}");
                }
                else
                {
                    pVal = item.iMsgElements.GetMsgElement(MsgDecodedEnum.ReservedBit)?.ParamValue;
                    if (pVal == 0)
                    {
                        if (!isSDCAuthFound)
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc($"ADC/end is logged before ADC/auth");
                        }

                        _FirstADT = null;
                        isSequenceCompleted = true;
                        isSDCAuthFound = false;

                        // PASS is set at ADC/end only when no parity clash was flagged and the
                        // current result is not already Warning. The end time is added to the
                        // description either way.
                        if (!isCorroupted && itest2.TestResult != TestResult.Warning)
                        {
                            itest2.UpdateTestResult(TestResult.PASS);
                            itest2.UpdateTestDesc($"PRx followed headers of the ADT data packets alternate between even and odd");
                        }
                        itest2.UpdateTestDesc($"ADC/end found at {item.dStartTime.FormatTime(Units.MicroSecond)}");
                    }
                    else
                    {
                        isSDCAuthFound = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and the auth state is returned as it stood when the
                // exception occurred.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return isSDCAuthFound;
        }

        /// <summary>
        /// Cuts the data packets to the required count and sets itest1. With 1000 required, 1250
        /// packets are cut to the first 1000 and pass, while 730 stay as they are and fail. With
        /// zero packets, First() throws after FAIL is set; the catch logs it and the empty list is
        /// returned.
        /// </summary>
        private List<QIMsg> VerifyPrxDataPktCnt(QITestResult itest1, int reqPktCnt, List<QIMsg> _1000dataPkts)
        {
            try
            {
                if (_1000dataPkts == null)
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc($"{"TPT failed to log"} {reqPktCnt} data packets");
                }
                else if (_1000dataPkts.Count >= reqPktCnt)
                {
                    _1000dataPkts = _1000dataPkts.Take(reqPktCnt).ToList();
                    itest1.UpdateTestResult(TestResult.PASS);
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, _1000dataPkts.First().GlobalPktIndex, _1000dataPkts.First().dStartTime,
                        _1000dataPkts.Last().dStartTime, $"TPT logged first {reqPktCnt} data packets");
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    ObjComm.objhelper.UpdateTestResultswithMapping(itest1, _1000dataPkts.First().GlobalPktIndex, _1000dataPkts.First().dStartTime,
                        _1000dataPkts.Last().dStartTime, $"TPT logged first {_1000dataPkts.Count} data packets");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return _1000dataPkts;
        }
        /// <summary>
        /// Builds the status message passed to waitforvalidMsgs: an empty element list with the
        /// value 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            StatusMessage sMsgs = new StatusMessage(statusMsgs, 2);
            return sMsgs;
        }

        /// <summary>
        /// The remaining overrides do nothing or return true; validation goes through ValidateTest.
        /// </summary>
        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData){ return true; }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs){ }
    }
}
