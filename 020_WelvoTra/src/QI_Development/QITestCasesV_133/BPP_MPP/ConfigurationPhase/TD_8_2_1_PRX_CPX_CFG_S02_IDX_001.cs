/*
 * Captures subtest 1 of the packet controller section and checks that the second logged data
 * packet is an identification packet. ExecuteTestcase waits until an identification packet is
 * logged and stores the captured messages. ValidateTest then hands the first stored capture to
 * ValidateSubtest. ValidateSubtest looks for a signal strength packet followed by an
 * identification packet and records a single pass, fail or failed-to-run sub-result.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using static ElteNor.QIHelper;
using static WelvoTra.ModuleHelperTPT;
using QiDataResultsModel;
using ElteNor;
using System.Reflection;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase
{
    public class TD_8_2_1_PRX_CPX_CFG_S02_IDX_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        /// <summary>
        /// Public field that backs the qIvalidationhelpers property, so both expose the same list.
        /// </summary>
        public List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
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
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }

            set
            {
                _qivalidation = value;
            }
        }

        /// <summary>
        /// Like the other test cases in this section, enables the static config-phase flag on
        /// ModuleHelperTPT.
        /// </summary>
        public TD_8_2_1_PRX_CPX_CFG_S02_IDX_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool retstatus = false;
            ObjComm.Start_Service(testCase.TestId, null, false);
            // Without selection no capture is stored, and ValidateTest reports FAILED_TO_RUN.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.POWER_TRANSFER_PACKET_CONTROLLER, 1, 1);
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retstatus;
        }

        public bool ValidateTest()
        {
            bool retstatus = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAILED_TO_RUN);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retstatus;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retstatus = false;
            QITestResult IDResults = new QITestResult("TD_8_2_1 : Verify 2nd packet is ID", 1);
            try
            {
                List<MsgType> AllRequiredMsgs = new List<MsgType>();
                List<MsgType> reqlist = new List<MsgType> { MsgType.sigstrength, MsgType.Identification };
                // Matches the captured packets against the sequence signal strength, then
                // identification. When more than one entry is returned, the entry at index 1 is
                // taken as the identification packet and supplies the reported time and packet
                // index.
                List<QIMsg> IDrequiredMsgs = ObjComm.objhelper.GetQImsgSequencefromList(QiPktData.qIMsgs, reqlist, out AllRequiredMsgs);
                if (IDrequiredMsgs.Count > 1)
                {
                    IDResults.UpdateTestDesc("The second logged data packet as an ID data packet at " + IDrequiredMsgs[1].dStartTime.FormatTime(Units.MilliSec));
                    IDResults.UpdateTestResult(TestResult.PASS);
                    ModuleHelperTPT.Map_TestResult_Index_Timing(IDResults, IDrequiredMsgs[1].GlobalPktIndex, IDrequiredMsgs[1].dStartTime, IDrequiredMsgs[1].dStopTime);
                }
                else if (QiPktData.qIMsgs.Count > 1)
                {
                    IDResults.UpdateTestDesc("The second logged data packet not as an ID data packet");
                    IDResults.UpdateTestResult(TestResult.FAIL);
                }
                else
                {
                    IDResults.UpdateTestDesc("TPT failed to log second data packet");
                    IDResults.UpdateTestResult(TestResult.FAILED_TO_RUN);
                }
                // Added in all three branches, so testobj always receives exactly one sub-result
                // unless an exception is thrown first.
                testobj.AddTest(IDResults);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Print, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retstatus;
        }

        /// <summary>
        /// Waits only for the identification packet, so capture can end before any later packets
        /// are logged.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> objstatus = new List<StatusMessageElement>();
            StatusMessageElement objIDhex = new StatusMessageElement(MsgType.Identification, false, 1, MsgDecodedEnum.Defaultvalue);
            objIDhex.strReceivedExpData = "TPT logged Identification packet.";
            objIDhex.strNotreceivedExpData = "TPT yet to log Identification packet, please wait until PRx sends Identification packet!";
            objstatus.Add(objIDhex);
            return new StatusMessage(objstatus, 1);
        }
    }
}
