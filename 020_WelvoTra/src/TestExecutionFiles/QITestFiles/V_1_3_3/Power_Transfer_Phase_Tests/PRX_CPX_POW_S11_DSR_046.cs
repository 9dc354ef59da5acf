/*
 * Runs a compliance case with CoilType.Any and checks that the power receiver answers with a
 * DSR/nd data stream response. The constructor prepares shared settings. ExecuteTestcase captures
 * the messages into a single QIvalidationhelper, and ValidateTest sends it to ValidateSubtest,
 * which records one sub-result from ModuleHelperTPT.VerifyPowerReceiverResponse. ExecuteTestcase
 * must come before ValidateTest; with no stored helper the case is marked TestResult.FM.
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
    public class PRX_CPX_POW_S11_DSR_046 : TCExecutionAbstract
    {
       
      
        bool isCsvReq = false;
        string runReferencePath = "";
        
        bool isNewApproach = false;
        /// <summary>
        /// Besides setting the phase-check flag, reads the isCsvReq property and makes sure the
        /// ReferenceData folder exists under DirTempreport. CreateDirectory runs only when the
        /// folder is missing, so building the object again leaves an existing folder as it is.
        /// </summary>
        public PRX_CPX_POW_S11_DSR_046()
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
            // Stop_Service runs even for a deselected case. A deselected case adds no helper, so
            // ValidateTest later reports FM.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Section_7_2, 20, 1, CoilType.Any);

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
            // This ValidateTest has no try block, unlike DSR_045, so an exception raised outside
            // ValidateSubtest goes on to the caller. Only the helper at index 0 is checked.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's own current result back to UpdateTestResult once
                // ValidateSubtest has added its sub-result.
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
                QITestResult VerifyRndResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Receiver responds with a DSR/nd", 1);
                // Makes the same DSR/nd check as DSR_045 but with 250 and 50 as the numeric
                // arguments. Whatever the helper writes into VerifyRndResult is added as the only
                // sub-result.
                ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, VerifyRndResult, MsgType.Data_Stream_Response, MsgDecodedEnum.Response_Code_CHS, 0, false, 250, 50, 0, MsgType.Unknown, DSR_Response.ND);

                testCase.TestResultObject.AddTest(VerifyRndResult);
            }
            catch (Exception ex)
            {
                // If the call throws, VerifyRndResult is not added, and the error is only written
                // to the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }

       
        #region ``Status Message``

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();  
            // The status list stays empty; the StatusMessage carries only the value 2 into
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
