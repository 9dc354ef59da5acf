/*
 * Checks that, once calibration starts, the power receiver sends data packets only from an allowed
 * set. ExecuteTestcase captures messages into one QIvalidationhelper. ValidateSubtest takes the
 * first 500 data packets, keeps the ones after the Calibration_Start marker and cuts out a
 * renegotiation stretch. It then marks the sub-result FAIL if any packet is outside the allowed
 * types. It marks it PASS only if 500 data packets were logged and some remain after calibration;
 * otherwise it marks FM. ValidateTest reports FM when nothing was captured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System.IO;
using Newtonsoft.Json;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_EPX_001 : TCExecutionAbstract
    {
       
      
        bool isCsvReq = false;
        string runReferencePath = "";
      
      
        bool isNewApproach = false;
        /// <summary>
        /// Sets the phase-check flag, reads isCsvReq and creates the ReferenceData folder under
        /// DirTempreport only if it is missing.
        /// </summary>
        public PRX_CPX_POW_S11_EPX_001()
        {
           
       
         
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            isCsvReq = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.isCsvReq);
            runReferencePath = FWAppObj.FWHost.DirTempreport + @"\ReferenceData";
            if (!Directory.Exists(runReferencePath))
            {
                Directory.CreateDirectory(runReferencePath);
            }

          
            isNewApproach = true;
        }

        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Stop_Service runs whether or not the case is selected. Without a stored helper,
            // ValidateTest reports FM.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Section_7_2, 22, 1, CoilType.Any);

                //status messages captured during execution phase
                ObjComm.waitforvalidMsgs(QITimingParameters._10_MinutesDelay, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //collecting validation helper
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotAvailable, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return retVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            // Only the first helper is validated. ValidateTest has no try block, so an exception
            // here outside ValidateSubtest reaches the caller.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FM);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return retVal;
        }

        //Validation Code
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            try
            {

                QITestResult testResulte = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Receiver sends ADC, ADT, CE, CHS, DSR, EPT, NEGO, PROP, and RP", 1);
                // Take caps the list at 500, so the later Count >= 500 check holds only when
                // exactly 500 data packets were available. Those 500 include packets from before
                // calibration.
                var iMsgElements = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.DataPkt).Take(500).ToList();

                var CalbrationPhase_1 = QiPktData.qIMsgs.Find(x => x.phaseType == Phase_Type.Calibration_Start);//getting calibration index
                // Packets after Calibration_Start only; with no calibration marker the null
                // comparison is false for every packet and Allmsg is empty, which is not passed.
                var Allmsg = iMsgElements.FindAll(x => x.iMsgInd > CalbrationPhase_1?.iMsgInd);//assuming calibration index exists till the end

                // FindIndex gives a position in Allmsg; the RemoveAll below compares the iMsgInd
                // values of the packets at those positions.
                var IndexOfReNego = Allmsg.FindIndex(x => (x.msgType == MsgType.Renegotiate));//getting index of renego

                if (IndexOfReNego != -1)//if renego present,delete renego packets
                {
                    // FindLastIndex searches all of Allmsg, not just the part after the
                    // Renegotiate. If the last PROP, 24-bit RP or EPR comes before the Renegotiate
                    // packet, the end value is below the start value and nothing is removed.
                    var lastIndex = Allmsg.FindLastIndex(x => x.msgType == MsgType.PROP || x.msgType == MsgType._24_bit_Received_Power || x.msgType == MsgType.EPR);//finding the last response packet index
                    if(lastIndex!=-1)
                    {
                       var reNegoStartInd = Allmsg[IndexOfReNego].iMsgInd;
                       var reNegoEndInd = Allmsg[lastIndex].iMsgInd;
                       // Removes by iMsgInd value, both ends included. Example: Renegotiate at
                       // iMsgInd 14 and last PROP at 18 removes packets 14, 15, 16, 17 and 18.
                       Allmsg.RemoveAll(x => x.iMsgInd >= reNegoStartInd && x.iMsgInd <= reNegoEndInd);//deleting all other packets beclong to renego
                    }
                }
                
                // The allowed set is ADC, CE, CHS, DSR, EPT, PROP, 24-bit RP, EPR and the packet
                // from GetNullPkt, plus every ADT type and every proprietary type added below.
                List<MsgType> lsExpectedMsg = new List<MsgType> { MsgType.Auxiliary_Data_Control, MsgType.Control_Error, MsgType.Charge_Status, MsgType.Data_Stream_Response, MsgType.End_Power_Transfer, MsgType.PROP, MsgType._24_bit_Received_Power, MsgType.EPR, ObjComm.objhelper.GetNullPkt() };
                lsExpectedMsg.AddRange(CommonHelper.allADTpackets);
                lsExpectedMsg.AddRange(CommonHelper.allPropMsgTypes);

                var invalidDataPackeys = Allmsg.FindAll(x => !lsExpectedMsg.Contains(x.msgType));//if any invalid packtet is taking place
                // FAIL is checked first, so one packet outside the set fails the case however few
                // were logged. Example: 320 packets with one outside the set give FAIL; 320 all in
                // the set give FM.
                if(invalidDataPackeys.Count>0)
                {
                    testResulte.UpdateTestResult(TestResult.FAIL);
                    // Maps the result from the first invalid packet's index and start time to the
                    // last invalid packet's stop time.
                    ObjComm.objhelper.UpdateTestResultswithMapping(testResulte, invalidDataPackeys.First().GlobalPktIndex, invalidDataPackeys.First().dStartTime, invalidDataPackeys.Last().dStopTime, "The tests fails as the logged data packets are outside the set { ADC, ADT, CE, CHS, DSR, EPT, PROP, RP }"); //upatating test result table with indexes.

                }
                else if (iMsgElements.Count >= 500 && Allmsg.Count > 0)//if at least 500 packets are logged, pass it
                {
                    testResulte.UpdateTestResult(TestResult.PASS);
                    
                    // The PASS mapping covers all 500 logged packets, including those before
                    // calibration, not only the filtered Allmsg.
                    ObjComm.objhelper.UpdateTestResultswithMapping(testResulte, iMsgElements.First().GlobalPktIndex, iMsgElements.First().dStartTime, iMsgElements.Last().dStopTime, "The tests passes as the logged data packets are in the set { ADC, ADT, CE, CHS, DSR, EPT, PROP, RP }"); //upatating test result table with indexes.
                }
                else
                {
                    // Reached when fewer than 500 data packets were logged, or when no packet is
                    // left after the calibration filter.
                    testResulte.UpdateTestResult(TestResult.FM);
                    testResulte.UpdateTestDesc("TPR fails to log first 500 received data packets");
                }
               
                // If an exception is thrown earlier in the try block, testResulte is never added
                // and the error only goes to the debug log.
                testCase.TestResultObject.AddTest(testResulte);
               
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }

       
        #region ``Status Message``

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
            
            
            // The status list stays empty; the StatusMessage carries only the value 2.
            return new StatusMessage(StatusMsgs, 2);

        }

        #endregion
        #region``helpermethod``
        /// <summary>
        /// These overrides do no checking. The verdict comes from ValidateSubtest above, not from
        /// the ValidateSubTest override, which returns true.
        /// </summary>
        public override void PreExecutionCheck()
        {
            
        }
        public override bool PreValidationCheck()
        {
            return true;

        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        // For assigning explicit ValidationHelper(QIvalidnHelper) params in Child TC
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
            
        }
        #endregion
      
    }
}
