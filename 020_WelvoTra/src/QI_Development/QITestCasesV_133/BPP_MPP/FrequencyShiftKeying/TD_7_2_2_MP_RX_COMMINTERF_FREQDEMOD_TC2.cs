using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// Namepace: WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.FrequencyShiftKeying
/// <summary>
/// Class: TD_7_2_2_MP_RX_COMMINTERF_FREQDEMOD_TC2;
/// References: N/A
/// Project: Magnetic - Generic - PMA
/// Descrption: TPT logs a Power Transfer Phase packet with  Operating state(Byte 0: bit 4 Demodulation error) when PRx is unable to reach the start of the 
/// Fsk preamble(tI2C delay + tThreshold + tpreamble + tstart). 
/// 
/// Expected response:
/// TPT logs a Power Transfer Phase packet with  Operating state(Byte 0: bit 4 Demodulation error) is kept at zero during 
/// an errored transmission of a Power Transfer packet due to demodulation, frequency accuracy, or half-bit error.' s state does not Fsk preamble or
/// start bit reached within the prescribed time-out value.
/// </summary>
/// </summary>

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.FrequencyShiftKeying
{
   /// <summary>
   /// Frequency demodulation case. The leg and validation match the other FREQDEMOD cases, and only
   /// the sub test name differs.
   /// </summary>
   public class TD_7_2_2_MP_RX_COMMINTERF_FREQDEMOD_TC2 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        private bool isCsvReq = false;
        private String runReferencePath = "";
        private bool isNewApproach = false;

        /// <summary>
        /// Access Power Transfer Test case details stored while loading Test script 
        /// </summary>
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


        /// <summary>
        /// Provides accessibility to QI message protocol object and defines serial port connection between tester and PRx
        /// </summary>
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

        /// <summary>
        /// List contains information about set of messages received from each test run.
        /// </summary>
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
        /// Default constructor, initializes all objects and variables
        /// </summary>
        public TD_7_2_2_MP_RX_COMMINTERF_FREQDEMOD_TC2()
        {
            //Initialize the QI message protocol object with the com parameter defined in CTT_TESTER_CMNPWR.hags
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // This is set in the constructor on a shared static holder, so it affects every later
            // phase check and not only this instance.
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
            isCsvReq = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsCsvReq);
            // The reference folder sits under the temporary report directory and is created on
            // every construction if it is absent.
            runReferencePath = FWAppObj.FWHost.DirTempreport + "\\ReferenceData";           

            if (!Directory.Exists(runReferencePath))
            {
                Directory.CreateDirectory(runReferencePath);
            }
            isNewApproach = true;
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

            // When the case is not selected, no helper is added. ValidateTest then records a
            // failure for missing messages.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Starting the leg with section parameters
                ObjComm.startTestCase_V201(SectionID_V201.REQUIREMENTSECTION_8, 1, 1, CoilType.WSTC_27W_TX);

                //Waitfor the msg count to reach the threshold, update the status msgs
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
                // Only the first helper is validated, and any later entries are ignored.
                if (qIvalidationhelpers.Count > 0)
                {
                    //Validate the subtest - Sub test verifications are performed on the first valid QIvalidationhlper
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    //Updating the result based on the failure percentage
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception exp)
            {
                // Exceptions are only logged, so the result keeps whatever state it had when the
                // exception was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, string.Format(@"{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
            }
            return flag;
        }

        /// <summary>
        /// Provides functionality to validate the sub tests
        /// </summary>
        /// <param name="testobj">QiDataResultsMode.QITestResult <see cref="QiDataResultsModel.QITestResult"/> for storing the test result</param>
        /// <param name="QiPktData">Set of messages received from the test run</param>
        private void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            //Create a sub test for RP packet transfer
            QiDataResultsModel.QITestResult test1 = new QiDataResultsModel.QITestResult("TD_7_2_2 : Verify PowerTransfer Phase", 1);
            try
            {
                // test1 is not added to testobj in this method. Both are passed to VerifyPTphase,
                // which decides how the phase check is recorded.
                ObjComm.objhelper.VerifyPTphase(testobj, QiPktData, test1);
                
            }
            catch (Exception exp)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, string.Format(@"{0} {1}", MethodBase.GetCurrentMethod().Name, exp));
                testobj.UpdateTestResult(TestResult.FAIL);
            }

        }

        /// <summary>
        /// Add the instructions to be displayed needed for the leg run
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> temp = new List<StatusMessageElement>();

            // No elements are added, so no per-packet progress text is shown for this leg.
            return new StatusMessage(temp, 2);
        }
    }
}
