using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.StaticHelpers;

namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    /// <summary>
    /// Test case that checks the reserved bits of every FOD packet before the transition SRQ are
    /// zero, and that both the qf and rf types were seen.
    /// </summary>
    public class TD_8_3_6_TEST_PRX_CPX_NEG_S07_FOD_003 : iTestCase
    {
        #region Information
        // HTML Report Ref  Doc : 63336_TPT_Test_Source_File_Parameters : Column α-1
        //TestCase Desc: Verify the reserved bits in FOD data packet
        //Pre Condition: a.      DUT is placed on the in TPT
        //                  b.      TPT Communication is established(A instance of BRIVATRA_QiCtrlLib has been created and is idle)
        //                  c.      Power transmitter is programmed with the test source files.
        //                  d.      PRx negotiation request is configured with TPT QI_V1.2.x CRC code(0x1B4C)
        //                  e.      All the setup connections are made according to TPT manual.
        //                  f.      The no. of PTx negotiation attempts is configured to 5(Default).The sole purpose of negotiation control coefficient is to control PTx. The def
        //                          efault value for this purpose is five. TPT supports as many as fifteen successive negotiation attempts.
        //                  g.      The default communication timeout is set to 5 minutes
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set{ _qivalidation = value; } }

        public TD_8_3_6_TEST_PRX_CPX_NEG_S07_FOD_003()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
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
                ObjComm.startTestCase_V201(SectionID_V201.Compliance_Test_EPP_Sec3_8_3_X, 3, 1, CoilType.EPPCoil);
                // Step-2: Wait for the message object(or Valid QI messages)
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay,ObjComm.iFWmsupdateCount,AddStatusMsgs());
                // Only one validation helper is added per run; ValidateTest reads just the first
                // entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QF, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return Result;
        }
        #endregion

        #region Validate Test
        public bool ValidateTest()
        {
            bool Result = false;
            // An empty list means nothing was captured, so the result is Test_Error.
            if (qIvalidationhelpers.Count > 0)
            {
                Result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
        public bool ValidateTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Result = false;

            // The qf and rf packets are tracked below, so a missing type downgrades the result
            // even when every reserved field is zero.
            QiDataResultsModel.QITestResult qi_test1_1 = new QiDataResultsModel.QITestResult("TD_8_3_6 : Verify the reserved bits in FOD data packet", 2);

            try
            {
                //Get the max negotiation phases from list of Transitionphases
                QIPhaseControl initiaBidPwrPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Ntg, MsgType.FOD_Status, false);
                if (initiaBidPwrPhase != null)
                {
                    //Find the last default message packet
                    QIMsg default_srq = initiaBidPwrPhase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ).DecodedVal == (double)QIdefaultMsgIDs.TransitiontoNeg);
                    //Find the number of fod  packet messages
                    List<QIMsg> tempMsgs = default_srq != null ? initiaBidPwrPhase.qIMsgs.FindAll(x => x.msgType == MsgType.FOD_Status && x.dStartTime < default_srq.dStartTime) : initiaBidPwrPhase.qIMsgs.FindAll(x => x.msgType == MsgType.FOD_Status);
                    
                    if (tempMsgs.Count > 0)
                    {
                        // The result is first mapped to the whole phase span, so a pass with no
                        // failing packet still points to a range.
                        ObjComm.objhelper.UpdateTestResultswithTimeMapping(qi_test1_1, initiaBidPwrPhase.qIMsgs.First().dStartTime, initiaBidPwrPhase.qIMsgs.Last().dStopTime, "");

                        QIMsg qf_FODpkt=null;
                        QIMsg rf_FODpkt=null;
                        QIMsg wrng_qiFod=null;
                        foreach( var qi in tempMsgs)
                        {
                        var FODtypeElement = ObjComm.objhelper.GetQIdecodedElement(qi.iMsgElements, MsgDecodedEnum.FODType);
                        if (FODtypeElement.DecodedVal == 0)
                                qf_FODpkt = qi; 
                            else if (FODtypeElement.DecodedVal== 1)
                                rf_FODpkt = qi;
                            
                            if (wrng_qiFod != null)
                                continue;
                            var ele = ObjComm.objhelper.GetQIdecodedElement(qi.iMsgElements,  MsgDecodedEnum.FODReserved);
                            // A pass here can be overwritten by a later packet, but reserved bits
                            // are not checked after the first packet with non-zero reserved bits,
                            // so that failure stands.
                            if (ele.DecodedVal == 0)
                                qi_test1_1.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                wrng_qiFod = qi;
                                qi_test1_1.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(qi_test1_1, wrng_qiFod, $"Reserved bits set to {ele.DecodedVal} in FOD packet at {StaticHelpers.FormatTime(wrng_qiFod.dStartTime)}");
                                // Packets after the first failure are only examined for their
                                // FOD type, so a later qf or rf packet is still recorded.
                                continue;                                
                            }
                            
                        }
                        
                        // This runs after the loop. A missing type adds its not-logged line;
                        // Passed or Failed is kept, not replaced with Error.
                        VerifyFODqf(qi_test1_1, qf_FODpkt, rf_FODpkt);
                        if (qi_test1_1.TestResult == TestResult.PASS)
                            qi_test1_1.UpdateTestDesc($"Reserved bits in all logged FOD data packet are set to zero");
                        testobj.AddTest(qi_test1_1);
                    }
                    else
                    {
                        testobj.UpdateTestDesc("TPT failed to log FOD data packets");
                        testobj.UpdateTestResult(TestResult.Error);
                    }
                }
                else
                {
                    // A missing negotiation phase is reported with the same text as having no FOD
                    // packets.
                    testobj.UpdateTestDesc("TPT failed to log FOD data packets");
                    testobj.UpdateTestResult(TestResult.Error);
                }
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.None, String.Format("{0} {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex));
            }
            // Result is never set, so this method always returns false.
            return Result;

        }
        /// <summary>
        /// Both null checks run on their own, so when neither type was logged the rf message is the
        /// last one written.
        /// </summary>
        private static void VerifyFODqf(QITestResult itest1, QIMsg FOD_qf, QIMsg FOD_rf)
        {
            if (FOD_qf == null)
            {
                itest1.UpdateTestResult(TestResult.Error);
                itest1.UpdateTestDesc("FOD/qf is not logged",-1);
            }
            if (FOD_rf == null)
            {
                itest1.UpdateTestResult(TestResult.Error);
                itest1.UpdateTestDesc("FOD/rf is not logged",-1);
            }

        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> infos = new List<StatusMessageElement>();            

            return new StatusMessage(infos, 1);
        }

        #endregion ValidateTestCase
    }
}
