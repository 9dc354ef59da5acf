/*
 * Runs an authentication capture with two authentication fields preset on the tester, then checks
 * the size of the certificate chain segment in the first CERTIFICATE message. ExecuteTestcase
 * writes the configuration, drives the sequence and stores a message snapshot. ValidateTest must
 * follow; the snapshot only decides whether grading happens, and the certificate itself is read
 * from ObjComm.m_StrmSrv.AuthMsgList. One child result, PASS, FAIL or Tool_Error, is added unless
 * an exception occurs first.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using AppFrameWork;

namespace QiDataModelTPR.SyreZo
{
    public class TD_1_1_2_PTX_XXX_YYY_ZZZ_002 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase; its count is all that ValidateTest checks before grading.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_1_2_PTX_XXX_YYY_ZZZ_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// Execuetes the Testcase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRes = false;
            // The service is opened and later closed whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.BSenseCoil);

                ObjComm.StartTestCase_V_1_3(11, CoilType.BSenseCoil, SectionID.Authentication, false, true, null, false, -1, true, 0, false, false, 2);
                // Both fields are written after StartTestCase_V_1_3 and before the PTx is placed,
                // so the configuration is issued before placement, the margin rise and the message
                // wait.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.LengthOfCertificate_Chain_segment, 0x0000);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.MagnitudeOfPatternChunk, 0x0010);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.PlacePTx, CoilType.Float, true);

                ObjComm.WaitFor(500);

                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.RiseMargin2AllVoltage, CoilType.BSenseCoil, true);

                // The capture ends when this wait returns, and the snapshot below is taken only
                // then.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(AppFrameWork.ComplianceSubtestEnum), CoilType.BSenseCoil));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return bRes;
        }

        /// <summary>
        /// Validates the Test
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRes = false;
            // With a snapshot, the segment is graded. Without one, a result already at PASS is
            // kept and any other result becomes Tool_Error.
            if (qIvalidationhelpers.Count > 0)
            {
                bRes = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != AppFrameWork.TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Tool_Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return bRes;
        }

        /// <summary>
        /// Validates the test
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRes = false;
            QiDataResultsModel.QITestResult LengthofCertificate_Chain_segment = new QiDataResultsModel.QITestResult("Verify the Length of Certificate Chain Segment", 1);

            try
            {
                var AuthMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                // Only the first captured CERTIFICATE is inspected; later ones are ignored.
                var Certificate = AuthMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);
                if (Certificate != null)
                {
                    // If this element is missing, the result goes to the FAIL branch rather than
                    // Tool_Error, because the null test is part of the length condition.
                    var LengthofChain_msg = ObjComm.objhelper.GetQIdecodedElement(Certificate.msgElements, MsgDecodedEnum.Certificate_Chain_Segment);
                    // The bounds are inclusive and count the decoded element's payload bytes: 1
                    // and 16 pass, while 0 and 17 fail.
                    if (LengthofChain_msg != null && LengthofChain_msg.PayloadBytes.Count >= 1 && LengthofChain_msg.PayloadBytes.Count <= 16)
                    {
                        LengthofCertificate_Chain_segment.UpdateTestResult(TestResult.PASS);
                        LengthofCertificate_Chain_segment.UpdateTestDesc(string.Format("Length of Certificate Chain Segment is {0}", LengthofChain_msg?.PayloadBytes.Count));
                    }
                    else
                    {
                        LengthofCertificate_Chain_segment.UpdateTestResult(TestResult.FAIL);
                        LengthofCertificate_Chain_segment.UpdateTestDesc("Length of Certificate Chain Segment is not in between 1 and 16");
                    }
                }
                else
                {
                    LengthofCertificate_Chain_segment.UpdateTestResult(TestResult.Tool_Error);
                    LengthofCertificate_Chain_segment.UpdateTestDesc("BSUT failed to send Certificate");
                }
                // This line is reached on all three branches, so exactly one result is added
                // unless an exception is thrown first.
                qITest.AddTest(LengthofCertificate_Chain_segment, true);
               
            }
            catch (Exception Ex)
            {
                // On an exception the result is not added; the error is logged and false is
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + Ex);
            }
            return bRes;
        }
        /// <summary>
        /// Adds Status Message
        /// </summary>
        /// <returns></returns>
        public QiDataModelTPR.StatusMessage AddStatusMsgs()
        {
            // The list is left empty, so the message wait receives a QIReceived-mode status
            // message with no elements.
            List<StatusMessageElement> StatusMsg = new List<StatusMessageElement>();
            return new QiDataModelTPR.StatusMessage(StatusMsg, TesterMode.QIReceived);
        }


    }


}
