/*
 * Checks a captured power-transfer session for how the receiver handles an authenticated extended
 * data stream in which the transmitter repeats S-ADT packets. ExecuteTestcase captures one message
 * set only when SADT support is declared. ValidateSubTest then walks a single start index forward
 * through the 128kHz and 360kHz assertions, the negotiation contract, EDS validation, the XCE
 * packet, ATN, DSR/Poll, S-ADC open and its S-DSR ACK, the S-ADT run, and the S-ADC close with its
 * ACK. Each step helper takes the current index, returns the index it reached and writes its
 * outcome into the three subresults, which a finally block merges into the test result.
 */
using AppFrameWork;
using QiDataResultsModel;
using WelvoTra.MPP_Development;
using System;
using System.Collections.Generic;
using ElteNor;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Extended_Data_Stream
{
    public class MPP_PRX_CPX_XDATAS_REPEATED_SADT : TCExecutionAbstract
    {
        /// <summary>
        /// These are set from the test parameters at the start of each ValidateSubTest call.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        public bool IS_AUTH_SUPPORTED = false;

        public MPP_PRX_CPX_XDATAS_REPEATED_SADT()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // This flag gates both capture and validation; when it is false, neither method
            // touches the test result.
            IS_AUTH_SUPPORTED = ObjComm.obj_MPPhelper.SDF_PRXSupportCLOAK_EDS(SDFSupportType.SADT);

        }


        #region Execution Functions
        public override void PreExecutionCheck()
        {
        }
        public override bool ExecuteTestcase()
        {
            bool result = false; 

            if (IS_AUTH_SUPPORTED)
            {
                ObjComm.Start_Service(testCase.TestId);

                // The wait time scales with the number of selected test cases.
                int TIME_TO_WAIT_IN_SEC = (Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel);
                // Runs sub test 9 starting in the power transfer phase.
                ObjComm.startTestCase_MPP(subTestNumber: 9, subTestNumberExt: MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.power_transfer_phase, true);
                ObjComm.waitforvalidMsgs(10, TIME_TO_WAIT_IN_SEC, ObjComm.iFWmsupdateCount, new StatusMessage());
                // The coil type comes from the test result object.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
                ObjComm.Stop_Service(testCase.TestId);
            }    
            return result;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            bool result = false;
            if (IS_AUTH_SUPPORTED)
            {
                // No capture is reported as inconclusive.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                    
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return result;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            
            // The subresults are local, so each call starts fresh, and the step helpers fill
            // itest2 and itest3.
            QITestResult itest1 = new QITestResult("Verify system proceeded to negotiation phase", 1);
            QITestResult itest2 = new QITestResult("Verify PTx sends ATN and PRx responds DSR/POLL", 2);
            QITestResult itest3 = new QITestResult("Verify PRx responds S-DSR[ACK] to PTx S-ADC with CRC16", 2);
            try
            {
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                int StIndex = 0;
                int StopIndex = QiPktData.tcParams.TestStopInd;
                
                bool status = false;

                //Check and Validate 128kHz/360kHz start Assertion 
                status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StIndex, "128kHz");
                if (!status)
                {
                    return result;
                }
                status = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StIndex, "360kHz");
                if (!status)
                {
                    return result;
                }

                bool isSDSRRecvd;
                // Looks for the power transfer contract packet with end type 0 in the negotiation
                // phase between the indices. qIMsg is used only when isSDSRRecvd comes back true.
                QIMsg qIMsg = ObjComm.obj_MPPhelper.ValidatePacket(QiPktData.allmgs, MsgType.PowerTransferContract_xFF09, MsgDecodedEnum.EndPowerTransferType_2298, 0, itest1, StIndex, StopIndex,
                                out isSDSRRecvd, "", false, MsgCategory.NegotiationPhase);
                if (isSDSRRecvd)
                {
                    StIndex = qIMsg.iMsgInd;
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc("System entered negotiation phase");
                    // EDS validation advances StIndex by ref, so the XCE search starts after it.
                    ObjComm.obj_MPPhelper.ValidateEDS(itest1, QiPktData, ref StIndex, StopIndex);
                    QIMsg qIMsg_SADCOpen =  ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.XCE_67554, StIndex, StopIndex, false, MsgCategory.NegotiationPhase);
                    if (qIMsg_SADCOpen != null)
                    {
                        itest2.UpdateTestDesc("System entered power transfer phase");
                        StIndex = qIMsg_SADCOpen.iMsgInd;
                        // The returned value is the index where the last completed step stopped.
                        StIndex = ValidateStep6_ATNRec(QiPktData, itest2,itest3, StIndex, StopIndex);
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest2.UpdateTestDesc("[INC]:System failed to enter power transfer phase. Couldn't capture XCE packet");
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc("[INC]:System failed to enter negitiation phase");
                }
                

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { itest1, itest2, itest3});
            }

            return result;
        }
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }


        #endregion


        #region Validation
        /// <summary>
        /// Step 6 finds the ATN from the transmitter, then a DSR/Poll in the Ping category whose
        /// ReasonCode element decodes to 51, each searched after the previous one. itest2 is
        /// updated to PASS after each packet is found, and a missing packet is inconclusive and
        /// stops the chain.
        /// </summary>
        int ValidateStep6_ATNRec(QIvalidationhelper QiPktData,QITestResult itest2, QITestResult itest3, int StInd, int SpInd)
        {
            QIMsg qIMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.ATN_PRx2PTx_65361, StInd, SpInd, false, MsgCategory.PRx2PTxControlPackets);
            if (qIMsg != null)
            {
                itest2.UpdateTestResult(TestResult.PASS);
                StInd = qIMsg.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, qIMsg, "PTx sent ATN at " + qIMsg.dStartTime.FormatTime(Units.MILLI));
                QIMsgElement qIMsgElement;
                qIMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.DSR_Poll_S2P_21, MsgDecodedEnum.ReasonCode_38, 51, out qIMsgElement,StInd, SpInd, false, MsgCategory.Ping);

                if (qIMsg != null)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    StInd = qIMsg.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, qIMsg, "PRx sends DSR/Poll at " + qIMsg.dStartTime.FormatTime(Units.MILLI));
                    // Passes the DSR/Poll index on, so the S-ADC open search starts after it.
                    StInd = ValStep7To9_PtxOpen(QiPktData, itest3, StInd, SpInd);
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest2.UpdateTestDesc("[INC]:PRx failed to send DSR/Poll");
                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest2.UpdateTestDesc("[INC]:PTx failed to send ATN");
            }
            return StInd;
        }
        /// <summary>
        /// Finds the S-ADC open, then locates the S-ADC close and the first encrypted S-ADT packet
        /// to bound the later searches. It requires an S-DSR ACK to the open before that first
        /// S-ADT, then hands off to the S-ADT run check.
        /// </summary>
        int ValStep7To9_PtxOpen(QIvalidationhelper QiPktData,QITestResult itest3, int StInd, int SpInd)
        {
            try
            {
               QIMsg SADCOpen = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SAP_XmtrDataPhase_FF7F,
                    Constants_MPP_TPT.SADCAuthOpenExpMsgEle, StInd, SpInd, false, MsgCategory.PRx2PTxControlPackets);
                if (SADCOpen != null)
                {
                    StInd = SADCOpen.iMsgInd;
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SADCOpen, "PTx sends S-ADC open [Request=4] at " + SADCOpen.dStartTime.FormatTime(Units.MILLI));

                    // Defaults to the stop index, so that when no close is captured the S-ADT
                    // searches run to the end of the test window.
                    int SDACCloseInd = SpInd;

                    //SADC close with CRC16  
                    QIMsg SADCClose = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SAP_XmtrDataPhase_FF7F,
                        Constants_MPP_TPT.SADCAuthCloseCompDataExpMsgEle, StInd, SpInd, false, MsgCategory.PRx2PTxControlPackets);
                    if (SADCClose != null)
                        SDACCloseInd = SADCClose.iMsgInd;

                    // S-ADT/even Packet
                    QIMsg SADTPkt = QiPktData.qIMsgs.Find(x =>
                    {
                        if (x.iMsgInd > StInd && x.iMsgInd < SDACCloseInd && x.msgCategory == MsgCategory.PRx2PTxControlPackets
                        && Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType)
                       )
                        {
                            QIMsgElement iMsgElement = ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.EncryptionBit_2014);
                            return iMsgElement?.DecodedVal == 1;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    );
                    // The ACK to the open must come before the first S-ADT; with no S-ADT found,
                    // the search runs to the stop index.
                    int StopIndexForADCOpenRes = SpInd;
                    if (SADTPkt != null)
                        StopIndexForADCOpenRes = SADTPkt.iMsgInd;

                    // S-ADT/odd or S-ADT/even packet followed
                    QIMsg SDSRAckForSADCOpen = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SS_DSR_PRx2PTx_FF81,
                        Constants_MPP_TPT.SDSRAuthACKExpMsgEle, StInd, StopIndexForADCOpenRes, false, MsgCategory.Ping);

                    if (SDSRAckForSADCOpen != null)
                    {
                        StInd = SDSRAckForSADCOpen.iMsgInd;
                        itest3.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SDSRAckForSADCOpen, "PRx sends S-DSR Ack [Type=0] at " + SDSRAckForSADCOpen.dStartTime.FormatTime(Units.MILLI));
                        // The S-ADT run is checked between the ACK and the close index, not SpInd.
                        StInd = ValStep7To9_ADTEvenPkt(SADCClose, QiPktData, itest3, StInd, SpInd, SDACCloseInd);
                        // Records the ACK start time as a marker with value 0, after the later
                        // steps have already updated itest3.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.TotalXDataSADTTime, SDSRAckForSADCOpen.dStartTime, 0, Measurement_Unit.ms, Measurement_Unit_Prefix.None));
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest3.UpdateTestDesc("[INC]:PRx failed to send S-DSR ACK [Type=0]");
                    }
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest3.UpdateTestDesc("[INC]:PTx failed to send S-ADC open [Request=4]");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValStep7To9()" + ex);
            }

            return StInd;
        }
        /// <summary>
        /// Collects every encrypted S-ADT packet after the ACK and before the close index, in
        /// capture order. It requires three identical even packets in a row before the close is
        /// checked.
        /// </summary>
        int ValStep7To9_ADTEvenPkt(QIMsg SADCClose, QIvalidationhelper QiPktData, QITestResult itest3, int StInd, int SpInd, int StopIndexForADCOpenRes)
        {
            //S-ADT/even Packet
            List<QIMsg> ADTPkts = QiPktData.qIMsgs.FindAll(x =>
            {
                if (x.iMsgInd > StInd && x.iMsgInd < StopIndexForADCOpenRes && x.msgCategory == MsgCategory.PRx2PTxControlPackets)
                {
                    QIMsgElement iMsgElement = ObjComm.obj_MPPhelper.GetQIdecodedElement(x.iMsgElements, MsgDecodedEnum.EncryptionBit_2014);
                    if (iMsgElement?.DecodedVal == 1)
                    {
                        return Constants_MPP_TPT.SADTMessagesList.Contains(x.msgType);
                    }
                }
                return false;

            }
            );

            // List.FindAll returns an empty list when nothing matches, so the branch turns on
            // Count.
            if (ADTPkts != null && ADTPkts.Count > 0)
            {
                bool status = CheckIfSADTEven3xPktRec(ADTPkts);
                // The start moves to the first S-ADT packet whether or not the repetition check
                // passes.
                StInd = ADTPkts[0].iMsgInd;
                if (status)
                {
                    StInd = ValStep8To9_PRxResAck(SADCClose, QiPktData, itest3, StInd, SpInd);
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest3.UpdateTestDesc("[INC]:PTx failed to send 3x S-ADT/even packet on the same stream");
                }
            }
            else
            {
                itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest3.UpdateTestDesc("[INC]:PTx failed to send S-ADT packet");
            }
            return StInd;
        }
        /// <summary>
        /// Returns true once three consecutive packets share the same message type and that type is
        /// not in the odd list; an odd type resets the count. Trace: [even A, even A, even A] gives
        /// count 2 at i=0 and 3 at i=1, so true. [even A, odd, even A, even A] reaches only 2, and
        /// [A, A, B] resets at i=1, so both are false. Lists shorter than three always return
        /// false.
        /// </summary>
        static bool CheckIfSADTEven3xPktRec(List<QIMsg> LstSADTPkt)
        {
            bool status = false;
            MsgType msgType = MsgType.Power_Transmitter_Data_Not_Available;
            // count is the length of the current run of equal types, including packet i.
            int count = 1;
            for (int i = 0; i < LstSADTPkt.Count - 1; i++)
            {
                msgType = LstSADTPkt[i].msgType;
                if (Constants_MPP_TPT.SADTOddMessagesList.Contains(msgType))
                {
                    count = 1;
                }
                else if (msgType != LstSADTPkt[i + 1].msgType)
                {
                    if (count >= 3)
                    {
                        status = true;
                        break;
                    }
                    count = 1;
                }
                else
                {
                    count++;
                    if (count >= 3)
                    {
                        status = true;
                        break;
                    }
                }
            }
            return status;
        }
        /// <summary>
        /// Reports the S-ADC close, then requires an S-DSR ACK after it. A missing ACK is a
        /// failure, while a missing close is only inconclusive. Returns the close's index, not the
        /// ACK's.
        /// </summary>
        int ValStep8To9_PRxResAck(QIMsg SADCClose,QIvalidationhelper QiPktData, QITestResult itest3, int StInd, int SpInd)
        {
            try
            {
                //PRx response ACK for SADC res missed
                if (SADCClose != null)
                {
                    StInd = SADCClose.iMsgInd;
                    itest3.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SADCClose, "PTx sends S-ADC close with CRC16 [Request=3] at " + SADCClose.dStartTime.FormatTime(Units.MILLI));
                    // Searched from the close's index to the stop index, so an ACK sent before the
                    // close does not count.
                    QIMsg SDSRAckForSADCClose = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.SS_DSR_PRx2PTx_FF81,
                    Constants_MPP_TPT.SDSRAuthACKExpMsgEle, StInd, SpInd, false, MsgCategory.Ping);

                    if (SDSRAckForSADCClose != null)
                    {
                        itest3.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, SDSRAckForSADCClose, "PRx sends S-DSR ACK [Type=0] to acknowledge SADC[Request=3] CRC16 is correct at "
                            + SDSRAckForSADCClose.dStartTime.FormatTime(Units.MILLI));
                    }
                    else
                    {
                        itest3.UpdateTestResult(TestResult.FAIL);
                        itest3.UpdateTestDesc("[FAIL]:PRx failed to send S-DSR ACK [Type=0]");
                    }
                }    
                else
                {
                    itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest3.UpdateTestDesc("[INC]:PTx failed to S-ADC close with CRC16 [Request=3]");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValStep8To9()" + ex);
            }
            return StInd;
        }
        #endregion
    }
}
