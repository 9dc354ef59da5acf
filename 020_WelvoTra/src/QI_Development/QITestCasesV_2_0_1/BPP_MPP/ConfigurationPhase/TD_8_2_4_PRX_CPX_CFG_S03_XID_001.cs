/*
 * Runs test case TD.8.2.4 directly against the tester after reading two project ESDF settings.
 * Only when both settings allow it does ExecuteTestcase drive a configuration-phase session, wait
 * for the status messages built by AddStatusMsgs and store the captured messages as one validation
 * helper. ValidateTest later takes that helper and, through ValidateSubtest, runs the XID
 * data-packet check on the PRX_CPX_CFG_S03_XID_001 helper and then the byte check in
 * XIDByte0Check. Each check adds its results to the test result object. When either setting rules
 * the test out, the result becomes NOTAPPLICABLE and no session is started.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using WelvoTra.HelperMthd_TestCase.QI_Development;
using QiDataResultsModel;

namespace WelvoTra.QI_Development.QITestCasesV_2_0_1.BPP_MPP.ConfigurationPhase
{
    /// <summary>
    /// Requirement #: n/a
    /// TestCase #: TD.8.2.4 (_PRX_CPX_CFG_S03_XID_001)
    /// </summary>
    public class TD_8_2_4_PRX_CPX_CFG_S03_XID_001 : iTestCase, iUpdateTestcaseReflection
    {
        #region  PROTECTED VARIABLES

        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion


        #region Constructor
        public TD_8_2_4_PRX_CPX_CFG_S03_XID_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            // Holds the XID data-packet check that ValidateSubtest calls.
            _helperClass = new PRX_CPX_CFG_S03_XID_001(this.testCase);
            
        }
        #endregion
        #region Testcase functions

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
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers 
        { 
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        PRX_CPX_CFG_S03_XID_001 _helperClass = null;

        QI_TesterCommCfg m_ObjComm = null;
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // The lookup's return value is ignored, so only the out value decides the next branch;
            // ESDFComboBoxEntries.No is passed as the last argument.
            AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.MultiPacketIndicator, out bool DoesntSupportMPP, ESDFComboBoxEntries.No);

            if (!DoesntSupportMPP)
            {
                // The single & evaluates both operands, so supportsPointerPkt is read only after
                // the call has assigned it; the branch runs only when the lookup returned true and
                // the value is true.
                if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.PointerPacketIndicator, out bool supportsPointerPkt, null) & supportsPointerPkt)
                {
                    this.ObjComm.Start_Service(testCase.TestId);

                    // Start_Service and Stop_Service still run when the test case is not selected;
                    // only the session and the capture are skipped.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        this.ObjComm.startTestCase_V201(SectionID_V201.ConfigPhase_Idx, 4, 1, CoilType.StdAmpImpCoil);
                        this.ObjComm.waitforvalidMsgs(10, 120, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // One helper is added per run, which is why ValidateTest reads only index
                        // 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.XIDPktResponse, this.testCase.TestResultObject.TestCoilType));
                    }

                    this.ObjComm.Stop_Service(testCase.TestId);
                    
                }
                else
                {
                    testCase.TestResultObject.TestResult = TestResult.NOTAPPLICABLE;
                    testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PRx, which supports ID/x packet",1);
                }
                
            }
            else
            {
                testCase.TestResultObject.TestResult = TestResult.NOTAPPLICABLE;
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PRx, which does not supports MPP",1);
            }

            return retVal;
        }

        
        public bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                // If no helper was captured, a result that ExecuteTestcase already set to
                // NOTAPPLICABLE is kept, and any other result becomes NOTAVAILABLE.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies, through UpdateTestResult, whatever result ValidateSubtest left
                    // on the result object.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.NOTAPPLICABLE)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOTAVAILABLE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and the method returns false on every
                // path.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }

        #endregion

        #region  prive methods

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            try
            {
                //Verify r.8.2-235 contents of XID Data Packet
                retVal = _helperClass.VerifyXIDDataPacket(testobj, QiPktData);

                // Runs whatever the data-packet check returned, so both sets of sub-results are
                // added.
                XIDByte0Check(testobj, QiPktData.qIMsgs);

            }
            catch (Exception ex)
            {
                // If either check throws, the exception is logged and retVal keeps its last value,
                // which is false when the first check threw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return retVal;
        }
        private void XIDByte0Check(QITestResult testobj,List<QIMsg> retMsgs)
        {
            QITestResult qiub = new QITestResult("Verify Byte B0 of XID doesn't contain 0xFE", 4);


            // Only the first inbound data message is examined; any later ones are ignored.
            QIMsg rcvdpkt = retMsgs.Find(x => x.msgType == MsgType.Data && x.msgCategory == MsgCategory.Inbound);
            if (rcvdpkt != null)
            {
                ModuleHelperTPT.Map_TestResult_Index_Timing(qiub, rcvdpkt.GlobalPktIndex, rcvdpkt.dStartTime, rcvdpkt.dStopTime);

                // Find returns null when no element has ByteIndex B1, and reading ParamValue then
                // throws; the catch in ValidateSubtest logs that exception.
                int byte0Value = rcvdpkt.iMsgElements.Find(x => x.ByteIndex == ByteInd.B1).ParamValue;
                

                // Example: a value of 0xFE gives PASS, and any other value, such as 0x00, gives
                // FAIL.
                if ( byte0Value == 0xFE)
                {
                    qiub.UpdateTestResult(TestResult.PASS);
                    qiub.UpdateTestDesc("Byte B0 of the received XID data packet contains the value 0xFE");
                }
                else
                {
                    qiub.UpdateTestResult(TestResult.FAIL);
                    qiub.UpdateTestDesc("Byte B0 of the received XID data packet does not contain the value 0xFE");
                }
            }
            else
            {
                // Without an inbound data message the sub-result is NOTAVAILABLE, and no index or
                // timing is mapped.
                qiub.UpdateTestDesc("TPT didn't logged XID packet after ID/x packet");
                qiub.UpdateTestResult(TestResult.NOTAVAILABLE);

            }
            // The sub-result is attached to the caller's result object in every branch.
            testobj.AddTest(qiub,true);
        }

        #endregion

        #region Status Message Update

        /// <summary>
        /// Create Status Messages to display during the execution
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msglist = new List<StatusMessageElement>();
           
            // The two elements describe the expected sequence: first a pointer message decoded as
            // MultiPacketPtr, then a data message decoded as XID_Res, each with texts for the
            // received and not-yet-received states.
            StatusMessageElement elem1 = new StatusMessageElement(MsgType.Pointer, false, 1, MsgDecodedEnum.MultiPacketPtr, 1);
            elem1.strReceivedExpData = "TPT logged ID/x packet.";
            elem1.strNotreceivedExpData = "TPT yet to log ID/x packet, please wait until PRx sends ID/x packet!";
            msglist.Add(elem1);

            StatusMessageElement elem3 = new StatusMessageElement(MsgType.Data, false, 2, MsgDecodedEnum.XID_Res);
            elem3.strReceivedExpData = "TPT logged XID packet.";
            elem3.strNotreceivedExpData = "TPT yet to log XID packet, please wait until PRx sends XID packet!";
            msglist.Add(elem3);
           
            return new StatusMessage(msglist, 2);
        }
        #endregion

        /// <summary>
        /// Leaves grpMsgs and the helper list unchanged; the list is filled only by
        /// ExecuteTestcase.
        /// </summary>
        public void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}
