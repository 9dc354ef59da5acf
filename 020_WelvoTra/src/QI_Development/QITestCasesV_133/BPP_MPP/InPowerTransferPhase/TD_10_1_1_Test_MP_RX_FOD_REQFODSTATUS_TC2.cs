using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.InPowerTransferPhase
{
    /// <summary>
    /// Namepace: WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.InPowerTransferPhase
    /// Class: TD_10_1_1_Test_MP_RX_FOD_REQFODSTATUS_TC2
    /// References: N/A
    /// Project: Magnetic - Generic - MPP TPT
    /// Descrption:PRx should respond to a Configuration packet, in the event that a parameter is not available, should respond with an Optional Configuration Request
    /// 
    /// Expected Response
    /// 1. Verify TPT unable to log Optional Configuration packet in PT phase, that resets the decodability flags(Not associated with R1.3 reset values)                          
    /// 2.TPT logs Control error packet, PRx enters PT phase
    /// </summary>
    public class TD_10_1_1_Test_MP_RX_FOD_REQFODSTATUS_TC2 : iTestCase
    {
        /// <summary>
        /// Runs a section 7 leg that differs from the other power transfer case only in its second
        /// section parameter.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;


        /// <summary>
        /// Access Power Transfer Test case details stored while loading Test script 
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Provides accessibility to QI message protocol object and defines serial port connection between tester and PRx
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// List contains information about set of messages received from each test run.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Default constructor, initializes all objects and variables
        /// </summary>
        public TD_10_1_1_Test_MP_RX_FOD_REQFODSTATUS_TC2()
        {
            //Initialize the QI message protocol object with the com parameter defined in the tester configuration file
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // This is set in the constructor on a shared static holder, so it affects every later
            // phase check and not only this instance.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        /// <summary>
        /// Execute each leg related to a test case
        /// </summary>
        /// <returns>Returns boolean value , true if executed succesfully</returns>
        public bool ExecuteTestcase()
        {
            bool flag = false;

            //Peparing the PRx
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the case is not selected, no helper is added to the list.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Starting the leg with section parameters
                ObjComm.startTestCase_V201(SectionID_V201.REQUIREMENTSECTION_7, 2, 1, CoilType.WSTC_27W_TX);

                //Waitfor the msg count to reach the threshold, update the status msg 
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Create a helper with the updated messages
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest_Unknown, testCase.TestResultObject.TestCoilType));
            }
            //Stop the PRx
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return flag;
        }
        /// <summary>
        /// Validate addition test parameters
        /// </summary>
        /// <returns>Returns boolean value , true if validated successfully</returns>
        public bool ValidateTest()
        {
            bool flag = false;
            try
            {
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, string.Format(@"{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
            }
            return flag;
        }
        /// <summary>
        /// Provides functionality to validate the sub tests
        /// </summary>
        /// <param name="testobj">QiDataResultsMode.QITestResult <see cref="QiDataResultsModel.QITestResult"/> for storing the test result</param>
        /// <param name="QiPktData">Set of messages received from the test run</param>
        /// <returns>Returns boolean value , true if sub test verfication completed successfully</returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool flag = false;
            return flag;
        }

        /// <summary>
        /// Add the instructions to be displayed needed for the leg run
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> temp = new List<StatusMessageElement>();

            //TPT logged Control error packet, PRx entered PT phase
            StatusMessageElement logoptcfgpkt = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.ControlError, null);
            logoptcfgpkt.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            logoptcfgpkt.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            temp.Add(logoptcfgpkt);

            // Built with one element. The second argument is 1 here, while the element-less status
            // messages in the other cases use 2.
            return new StatusMessage(temp, 1);
        }
    }
}
