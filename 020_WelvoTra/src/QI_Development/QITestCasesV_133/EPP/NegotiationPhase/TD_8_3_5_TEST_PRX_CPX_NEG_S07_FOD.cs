using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.StaticHelpers;

namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    /// <summary>
    /// Test case that checks a FOD data packet of the expected type (0 for FOD/qf, 1 for FOD/rf)
    /// was logged before the transition SRQ in the negotiation phase.
    /// </summary>
    public class TD_8_3_5_TEST_PRX_CPX_NEG_S07_FOD : iTestCase
    {
        #region Information
        // HTML Report Ref  Doc : 63336_TPT_Test_Source_File_Parameters : Column α-1
        //TestCase Desc: Verify QF data packet
        //Pre Condition: a.      DUT is placed on the in TPT
        //                  b.      TPT Communication is established(A instance of BRIVATRA_QiCtrlLib has been created and is idle)
        //                  c.      Power transmitter is programmed with the test source files.
        //                  d.      PRx negotiation request is configured with TPT QI_V1.2.x CRC code(0x1B4C)
        //                  e.      All the setup connections are made according to TPT manual.
        //                  f.      The no. of PTx negotiation attempts is configured to 5(Default).The sole purpose of negotiation control coefficient is to control PTx. The def
        //                          efault value for this purpose is five. TPT supports as many as fifteen successive negotiation attempts.
        //                  g.      The default communication timeout is set to 5 minutes
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set{ _qivalidation = value; } }

        public TD_8_3_5_TEST_PRX_CPX_NEG_S07_FOD()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // These constructor flags are shared static state, so creating this test case changes
            // the phase check and the multiple-condition mode for later code that reads them.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
            MPP_Helper.isMultipleCondition = true;
        }
        #endregion

        #region ExecuteTestcase
        public bool ExecuteTestcase()
        {
            bool Result = false;
            // Stop_Service is always called after this, whether or not the test case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Step-1: Trigger the procedure
                ObjComm.startTestCase_V201(SectionID_V201.Compliance_Test_EPP_Sec3_8_3_X, 5, MPP_Helper.subTestId, CoilType.EPPCoil);
                // Step-2: Wait for the message object(or Valid QI messages)
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay * MPP_Helper.noOfTestCaseSel, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one validation helper is added per run; ValidateTest reads just the first
                // entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QF, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            // Always false; the outcome is recorded on the test result object, not returned.
            return Result;
        }
        #endregion

        #region Validate Test
        public bool ValidateTest()
        {
            bool Result = false;
            // An empty list means ExecuteTestcase captured nothing, or the test case was not
            // selected, so the result is Test_Error rather than a fail.
            if (qIvalidationhelpers.Count > 0)
            {
                Result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // This writes back the result the sub-checks already set, so it is committed
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return Result;
        }
        // Doc : 63336_TPT_Test_Source_File_Parameters : Column α-1
        // From: 63336_TestCaseArchitecture 1.3.1, 1.3.2, 1.3.3
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Result = false;
            QITestResult qi_test1 = new QITestResult("TD_8_3_5 : Verify FOD/qf data packet ", 1);
            try
            {

                (string FOD_status, int FOD_Value) = GetRespectiveRequestField(testCase.TestCaseEnum);

                qi_test1 = new QITestResult("TD_8_3_5 : Verify " + FOD_status + " is logged", 1);
                VerifyFOD(testobj, QiPktData, qi_test1, FOD_status, FOD_Value);

            }
            catch (Exception ex)
            {
                // Any exception is only logged; whatever result was set before the throw stays in
                // place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.None, String.Format("{0} {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex));
            }
            // Result is never set, so this method always returns false.
            return Result;
        }


        /// <summary>
        /// Passes if a FOD packet with the given type value appears among the data packets, and
        /// fails otherwise; a missing phase or no data packets gives Test_Error.
        /// </summary>
        private void VerifyFOD(QITestResult testobj, QIvalidationhelper QiPktData, QITestResult itest1, string FOD_status, int FOD_Value)
        {

            //Get the max negotiation phases from list of Transitionphases
            
            QIPhaseControl initiaBidPwrPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Ntg, MsgType.qF_Packet, false);
            if (initiaBidPwrPhase != null)
            {
                
                //Find the last default message packet
                QIMsg default_srq = initiaBidPwrPhase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ).DecodedVal == (double)QIdefaultMsgIDs.TransitiontoNeg);
                //Find the data packet messages
                List<QIMsg> fod_qf_lst = default_srq!=null?
                    initiaBidPwrPhase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.DataPacket && x.dStartTime < default_srq.dStartTime) :
                    initiaBidPwrPhase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.DataPacket);
                
                if (fod_qf_lst.Count > 0)
                {
                    
                    // QF Found
                    QIMsg QF_packet = fod_qf_lst.Find(x => x.msgType == MsgType.FOD_Status
                    && x.iMsgElements.GetMsgElement(MsgDecodedEnum.FODType).DecodedVal == FOD_Value);
                    if(QF_packet!=null)
                    {
                        itest1.UpdateTestResult(TestResult.PASS);
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, QF_packet, "TPT logged " + FOD_status + " packet at " + StaticHelpers.FormatTime(QF_packet.dStartTime));
                    }
                        else
                    {
                        itest1.UpdateTestResult(TestResult.FAIL);
                        // A failure is mapped across the span from the first to the last data
                        // packet because no single packet can be pointed to.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, fod_qf_lst.First().GlobalPktIndex, fod_qf_lst.First().dStartTime, fod_qf_lst.Last().dStopTime, "TPT failed to log the " + FOD_status + " packet");
                    }
                    testobj.AddTest(itest1);
                }
                else
                {
                    testobj.UpdateTestDesc("TPT failed to log data packets in Negotiation Phase");
                    testobj.UpdateTestResult(TestResult.Error);
                }
            }
            else
            {
                testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                testobj.UpdateTestResult(TestResult.Error);
            }

        }
        /// <summary>
        /// Maps the test enum to a report label and an FOD type value; the trailing space in
        /// "FOD/rf " appears in the report text.
        /// </summary>
        private (string, int) GetRespectiveRequestField(ComplianceTestEnum testEnum)
        {
            string phase = string.Empty;
            int SRQ_Value = -1;
            switch (testEnum)
            {
                case ComplianceTestEnum.TEST_8_3_5:
                    phase = "FOD/qf";
                    SRQ_Value = 0;
                    break;
                case ComplianceTestEnum.TEST_8_3_6:
                    phase = "FOD/rf ";
                    SRQ_Value = 1;
                    break;
            }

            return (phase, SRQ_Value);
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> infos = new List<StatusMessageElement>();

            return new StatusMessage(infos, 1);
        }
        #endregion ValidateTestCase
    }
}
