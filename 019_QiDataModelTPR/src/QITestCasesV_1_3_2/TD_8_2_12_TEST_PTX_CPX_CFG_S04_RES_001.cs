/*
 * Runs and judges the TD_8_2_12 case on the HPP coil. ExecuteTestcase starts case 12 of section
 * 8.2 with no custom payload, prompts the operator to position the receiver and alert the system,
 * waits for the status element built by AddStatusMsgs, and stores the captured messages as a
 * QIvalidationhelper. ValidateTest reads the first stored helper and looks for a power transfer
 * phase holding control error packets. It then checks the configuration packet in the
 * identification and configuration phase before that phase, writing up to three numbered
 * sub-results. ExecuteTestcase must run first, or validation finds no helper and records
 * NO_RESULTCODE.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using QiDataResultsModel;
using AppFrameWork;
using TelroTraTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_12_TEST_PTX_CPX_CFG_S04_RES_001 : iTestCase
    {
        #region"Local variables"
        /// <summary>
        /// Tester connection taken from GetTesterCommCfgObject(false) in the constructor; every
        /// method below goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Filled by ExecuteTestcase with one entry per selected run; ValidateTest reads only
        /// element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region "Constructor"

        public TD_8_2_12_TEST_PTX_CPX_CFG_S04_RES_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region "ExecuteTestcase"
        /// <summary>
        /// This function executes the test step defined
        /// for the particular test case loaded in test
        /// engine.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blnSucess = false;
            // The service is started whether or not the case is selected, so the Stop_Service call
            // below runs on both paths and keeps start and stop paired.
            m_ObjComm.Start_Service(testCase.TestId,null, false, 223);
            // When the case is not selected nothing is captured, the helper list stays empty, and
            // ValidateTest later records NO_RESULTCODE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // 12 is the case number within section 8.2. The null argument means no custom
                // payload, unlike the sibling cases that pass injected bytes.
                m_ObjComm.StartTestCase_V_1_3(12
                    , CoilType.HPP, SectionID._8_2, false, true, null, false, -1, true, 0, false, false, -1);
                m_ObjComm.Pol_UserInteractions(TestAction.MovetoValidPosition, CoilType.HPP, true, true, false);
                m_ObjComm.Pol_UserInteractions(TestAction.AlertSystem, CoilType.HPP, true, true, false);
                // Blocks until the PCH_TYPE_C element from AddStatusMsgs is seen or the two-minute
                // delay runs out, then the current message snapshot is taken.
                m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._2_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The snapshot is tagged EXEC and HPP so validation works on this run's messages.
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.EXEC, CoilType.HPP));
            }
            m_ObjComm.Stop_Service(testCase.TestId, null, false);
            return blnSucess;
        }
        #endregion

        #region "Validate Test"
        public bool ValidateTest()
        {
            bool blnSucess = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The overall result is the one the overload leaves on TestResultObject after
                // adding its sub-results; UpdateTestResult re-applies it.
                blnSucess = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NO_RESULTCODE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return blnSucess;
        }

        public bool ValidateTest(QITestResult qITest,QIvalidationhelper qIvalidationhelper)
        {
            bool blnSucess = false;
            try{

                // The three sub-results are numbered 1 to 3; qishow carries the phase verdict and
                // the two Config results carry the packet checks.
                QITestResult qishow = new QITestResult("TD_8_2_12 : Verify Power transfer Phase", 1);            
                QITestResult Config = new QITestResult("TD_8_2_12 : Verify reserved bit fields in configuration packet",2);
                QITestResult Config_1 = new QITestResult("TD_8_2_12 : Zero bit fields in CFG to one",3);

                // First lookup: a power transfer phase that holds PCH_CE messages. A null here
                // means no CE packets were seen and is recorded as FAIL.
                QIPhaseControl qicontrol = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.PCH_CE);
                
                 if(qicontrol!=null)
                 {
                     // Second lookup over the same phase list with different arguments and
                     // PCH_TYPE_C. Its index anchors the backward search for the configuration
                     // phase.
                     QIPhaseControl pt_qimsgphase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 2, MsgType.PCH_TYPE_C);

                    if (pt_qimsgphase!=null)
                    {
                        qishow.UpdateTestResult(TestResult.PASS);
                        qishow.UpdateTestDesc("BSUT entered Power Transfer Phase with two control error packet", -1);
                        qITest.AddTest(qishow, true);

                        //3.for the intial cfg check
                        QIPhaseControl prevphase = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, pt_qimsgphase.index);
                        
                        // prevphase is the identification and configuration phase found before
                        // pt_qimsgphase.index. Without it the packet checks cannot run and the
                        // result is NO_RESULTCODE.
                        if(prevphase!=null)
                        {
                         // Takes the first PRU_CFG packet of that earlier phase.
                         QIMsg cfg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(prevphase, MsgType.PRU_CFG,1);
                        
                          if(cfg!=null)
                         {
                             // The same configuration packet is checked twice with different
                             // argument sets. Each check writes its verdict into its own
                             // sub-result, and both are added afterwards.
                             m_ObjComm.objhelper.VerifyConfigurationPacket(Config, cfg, -1, -1, -1, -1, -1, 255);
                             m_ObjComm.objhelper.VerifyConfigurationPacket(Config_1, cfg, 1);
                             qITest.AddTest(Config, true);
                             qITest.AddTest(Config_1, true);
                          }
                         else
                         {
                            // qishow was already added as PASS above. Here its description and
                            // result are overwritten to NO_RESULTCODE and it is added again.
                            qishow.UpdateTestDesc("Tester unable to send Configuration packet", -1);
                            qishow.UpdateTestResult(TestResult.NO_RESULTCODE);
                            qITest.AddTest(qishow, true);
                         }

                        }
                    else
                        {
                            qishow.UpdateTestDesc("BSUT unable to enter into Configuration Phase,verify the setup and rerun", -1);
                            qishow.UpdateTestResult(TestResult.NO_RESULTCODE);
                            qITest.AddTest(qishow, true);

                        }




                    }

                    else
                    {
                    // A missing second phase lookup counts as FAIL, while missing configuration
                    // data counts as NO_RESULTCODE.
                    qishow.UpdateTestDesc("Tester unable to send second control error packet", -1);
                    qishow.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qishow, true);

                     }


                 }
                 else
                 {
                     qishow.UpdateTestDesc("Tester unable to send CE packets, Verify the setup and rerun.", -1);
                     qishow.UpdateTestResult(TestResult.FAIL);
                     qITest.AddTest(qishow, true);

                 }
              

            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + ex);
                blnSucess = false;
            }
            return blnSucess;
        }
        /// <summary>
        /// Builds one status element that watches for PCH_TYPE_C decoded as PCH_CE, with the
        /// operator texts shown while waiting and once it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smerecord = new List<StatusMessageElement>();

            StatusMessageElement smr = new StatusMessageElement(MsgType.PCH_TYPE_C, false, 1, MsgDecodedEnum.PCH_CE, null);
            smr.strReceivedExpData = "Tester established communication with BSUT, Monitor for second CE packet.";
            smr.strNotreceivedExpData = "Tester yet to establish communication with BSUT, please adjust the coil!";
            smerecord.Add(smr);

            StatusMessage sm = new StatusMessage(smerecord, 1);
            return sm;

        }

        #endregion
    }
}
