/*
 * Runs and judges a case on a PTx_Coil_V1 coil that checks the BSUT reaches the power transfer
 * phase with at least two Control Error (CE) packets. ExecuteTestcase opens the tester service.
 * For a selected case it starts the test, asks the user to align and power the coil, waits up to
 * two minutes for the CE packet named in AddStatusMsgs, and stores the captured messages.
 * ValidateTest reads the first capture, adds a phase child, and adds a CE-count child when the
 * phase exists. testCase must be set, and ExecuteTestcase must run, before ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
///<summary>
///TD_8_2_13_TEST_PTX_CPX_CFG_S05_BPX_001
///</summary>
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Holds the tester link, the case details and the captures that ExecuteTestcase fills and
    /// ValidateTest reads.
    /// </summary>
    class TD_8_2_13_TEST_PTX_CPX_CFG_S05_BPX_001 : iTestCase
    {
        /// <summary>
        /// Tester link from the constructor; all tester calls go through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Case details; TestId and TestResultObject are used by both methods, so they must be set
        /// first.
        /// </summary>
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }
        /// <summary>
        /// One capture per selected run; only the first is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }

        /// <summary>
        /// An empty capture list means ValidateTest reports Tester_NotTested until a selected run
        /// adds a capture.
        /// </summary>
        public TD_8_2_13_TEST_PTX_CPX_CFG_S05_BPX_001()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Waits two minutes, not the one minute used by the PCH cases; the service is stopped
        /// whether or not the case is selected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retvalue = false;
            this.ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(13, CoilType.PTx_Coil_V1, SectionID.Section_8, false, true, null, false, -1, true, 0, false, false, -1);
                // Perform Alignment , Provide Power
                ObjComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.PTx_Coil_V1, true, true);// Perform Alignment
                ObjComm.Pol_UserInteractions(TestAction.PowerCoil, CoilType.PTx_Coil_V1, true, true);// Provide Power
                // Wait for 10 messages 
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the messages held once the wait returns.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PTx_Coil_V1));
            }
            
            this.ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retvalue;
        }

        /// <summary>
        /// Validates the first capture into the case's own result and reapplies its TestResult;
        /// with none it asks for a re-run.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            if (this.qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Tester_NotTested);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);

            }
            return retValue;

        }

        /// <summary>
        /// Needs System.Linq for Count, First and Last over the phase's messages. Child 1 records
        /// whether a power transfer phase exists; child 2, added only when it does, records the CE
        /// count.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            try
            {
                QITestResult childtestResult_QIpkt = new QITestResult("TD_8_2_13 : Verify Power Transfer Phase", 1);
                QITestResult childtestResult_MinPackets = new QITestResult("TD_8_2_13 : Verify Second CE ", 2);

                // Uses the lookup overload that takes only the phase type; null means no power
                // transfer phase was captured.
                QIPhaseControl expqi_PT_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);

                if (expqi_PT_Phase != null)
                {
                    // Child 1 passes as soon as the phase exists, whatever it contains.
                    childtestResult_QIpkt.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(childtestResult_QIpkt, true);
                    // Two or more CE packets in the phase pass. A phase with fewer CE packets fails,
                    // whatever other packets it holds.
                    if (expqi_PT_Phase.qIMsgs.Count(x => x.msgType == MsgType.Control_Error) >= 2)
                    {
                        
                            childtestResult_MinPackets.UpdateTestResult(TestResult.PASS);
                            childtestResult_MinPackets.UpdateTestDesc("BSUT entered into Power Transfer phase with more than one CE packet", -1);
                            // The mapped span runs from the first to the last message in the
                            // phase, of any type, not just from CE packets.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(childtestResult_MinPackets, expqi_PT_Phase.qIMsgs.First().GlobalPktIndex,
                                                                          expqi_PT_Phase.qIMsgs.First().dStartTime,
                                                                           expqi_PT_Phase.qIMsgs.Last().dStopTime);

                        
                    }
                    else
                    {
                        childtestResult_MinPackets.UpdateTestResult(TestResult.FAIL);
                        childtestResult_MinPackets.UpdateTestDesc("BSUT unable to enter into Power Transfer phase with atleast two CE packet", -1);
                       
                    }
                    qITest.AddTest(childtestResult_MinPackets, true);
                }
                else
                {
                    // A missing phase is Tester_NotTested, not FAIL, and child 2 is not added.
                    childtestResult_QIpkt.UpdateTestResult(TestResult.Tester_NotTested);
                    childtestResult_QIpkt.UpdateTestDesc("BSUT unable to enter into power transfer phase,Verify the set up and rerun", -1);
                    qITest.AddTest(childtestResult_QIpkt, true);
                }

            }
            catch (Exception ex)
            {
                // Logs the exception with the test id; children added before it remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retValue;

        }
        /// <summary>
        /// A single CE element; the 1 passed to StatusMessage equals the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> m_Ste = new List<StatusMessageElement>();
            StatusMessageElement objsme_CEpkt = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum._CE, null);
            objsme_CEpkt.strReceivedExpData = "Tester established communication with BSUT, Monitor for second CE packet.";
            objsme_CEpkt.strNotreceivedExpData = "Tester yet to establish communication with BSUT, please adjust the coil!";
            m_Ste.Add(objsme_CEpkt);//1
            return new StatusMessage(m_Ste, 1);
        }

    }
}
