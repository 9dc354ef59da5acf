/*
 * Checks two things in the receiver's data packets: that 1000 were logged, and that each ADT run
 * following an ADC/auth packet starts with an even header byte. ExecuteTestcase captures the
 * messages into one QIvalidationhelper. ValidateTest sends it to ValidateSubtest, which adds two
 * sub-results to testobj. The first covers the logged count. The second walks the time windows
 * between consecutive ADC/auth packets and stops at the first odd header or the first window with
 * no ADT packet. ValidateTest reports FM when nothing was captured.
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
    public class PRX_CPX_POW_S11_EVN_001 : TCExecutionAbstract
    {
      
        bool isCsvReq = false;
        string runReferencePath = "";
      
        bool isNewApproach = false;
        /// <summary>
        /// Sets the phase-check flag, reads isCsvReq and creates the ReferenceData folder under
        /// DirTempreport if it does not exist yet.
        /// </summary>
        public PRX_CPX_POW_S11_EVN_001()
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
            // Stop_Service runs even for a deselected case; no helper is stored then, and
            // validation reports FM.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                //waiting for ADC and ADT during execution phase
                ObjComm.startTestCase_V201(SectionID_V201.Section_7_2,  21, 1, CoilType.Any);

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
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the helper at index 0 is checked. The object's own result is passed
                    // back to UpdateTestResult once both sub-results have been added.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FM);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }

        //Validation Code
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            try
            {
                QITestResult multiADCResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Log first 1000 received data packet", 1);
                QITestResult odd = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT data packet following ADC/auth data packet", 1);
                // Take caps the list at 1000, so the PASS check below holds only when exactly 1000
                // data packets were available. Example: 640 logged gives FM and the description
                // "TPT logged first 640 received data packets".
                var iMsgElements = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.DataPkt).Take(1000).ToList();
                multiADCResult.UpdateTestResult(iMsgElements?.Count>=1000?TestResult.PASS:TestResult.FM);
                // First and Last need at least one element, so mapping is done only when some data
                // packet was logged.
                if (iMsgElements.Count > 0)
                    ObjComm.objhelper.UpdateTestResultswithMapping(multiADCResult, iMsgElements.First().GlobalPktIndex, iMsgElements.First().dStartTime, iMsgElements.Last().dStopTime); //upatating test result table with indexes.
                else
                {
                    multiADCResult.UpdateTestResult(TestResult.FM);
                }
                multiADCResult.UpdateTestDesc($"TPT logged first {iMsgElements?.Count} received data packets");
                            // multiADCResult is added before the ADC/auth loop, so an exception
                            // thrown later still leaves this sub-result in place.
                            testobj.AddTest(multiADCResult);

                // Picks ADC packets from the logged 1000 whose Authentication_Polarity decodes to
                // 2. These are the ADC/auth packets that open each ADT window.
                List<QIMsg> AllADCauth = iMsgElements.FindAll(s => s.msgType == MsgType.Auxiliary_Data_Control && s.iMsgElements.GetMsgElement(MsgDecodedEnum.Authentication_Polarity).DecodedVal == 2);//adc,auth=2
                if (AllADCauth?.Count>0)
                {
                    int iIndex = 0;
                    for (;iIndex < AllADCauth.Count ;iIndex++)
                    {
                        if (AllADCauth.Count >= iIndex+1)
                        {
                            // Each window ends at the start time of the next ADC/auth packet. For
                            // the last ADC/auth, it ends at the start time of the last logged
                            // packet. Both bounds are exclusive. Example: ADC/auth at 1, 5 and 9,
                            // last packet at 12 gives windows (1,5), (5,9) and (9,12).
                            var nextPkt = iMsgElements.Last();
                            if (AllADCauth.Count > iIndex + 1)
                                nextPkt = AllADCauth[iIndex + 1];
                            var ADTpacket = iMsgElements.FindAll(x => x.dStartTime > AllADCauth[iIndex].dStartTime && x.dStartTime < nextPkt.dStartTime);

                            // Keeps only ADT types in the window. Only the first of them is
                            // checked below.
                            var ADTdata = ADTpacket?.Where(v=>CommonHelper.allADTpackets.Contains(v.msgType)).ToList();
                            if (ADTdata?.Count>0)//check if ADT packets are received
                            {
                                // The parity of the first byte decides the result. For example, a
                                // first byte of 4 passes and 5 fails.
                                if (ADTdata.First().PktByteList[0] % 2 == 0)
                                {
                                    // PASS is set again in every window that passes, so it
                                    // survives only if every window passed. A FAIL or FM stops the
                                    // loop and keeps that result.
                                    odd.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    odd.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(odd, ADTdata.First(), "logged ADT data packets have an odd header"); //upatating test result table with indexes.
                                    break;
                                }
                            }
                            else
                            {
                                odd.UpdateTestResult(TestResult.FM);
                                // Maps the empty window by time, from this ADC/auth start to the
                                // window's end.
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(odd, AllADCauth[iIndex].dStartTime, nextPkt.dStartTime, "TPT failed to log ADT data packet after ADC/auth"); //upatating test result table with indexes.
                                break;
                            }
                        }
                    }
                    if(odd.TestResult== TestResult.PASS)
                    {
                        odd.UpdateTestDesc("All logged ADT data packet have an even header");
                        // On PASS, maps from the first ADC/auth packet's index and header start
                        // time to the last ADC/auth packet's stop time.
                        ModuleHelperTPT.Map_TestResult_Index_Timing(odd, AllADCauth.First().GlobalPktIndex, AllADCauth.First().dStartheaderTime, AllADCauth.Last().dStopTime);
                    }
                    testobj.AddTest(odd);
                }
                else
                {
                    // With no ADC/auth packet there is no window to check, so the ADT sub-result
                    // is FM.
                    odd.UpdateTestResult(TestResult.FM);
                    odd.UpdateTestDesc($"TPT failed to log ADC/auth packets");
                    testobj.AddTest(odd);
                }
                
            }
            catch (Exception ex)
            {
                // An exception is only logged, and the odd sub-result is not added if it had not
                // been added yet.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }

       
        #region ``Status Message``

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();  
            // The status list is empty; the StatusMessage carries only the value 2 into
            // waitforvalidMsgs.
            return new StatusMessage(StatusMsgs, 2);

        }
        #endregion

        #region``helpermethod``
        /// <summary>
        /// These overrides do no checking. PreValidationCheck and the ValidateSubTest override
        /// return true; the verdict comes from ValidateSubtest above.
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
