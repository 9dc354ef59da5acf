/*
 * Runs the ID/x test only when the project ESDF data confirms the receiver supports the ID/x
 * packet; otherwise it marks the result NA without starting the tester. When the packet is
 * supported, ExecuteTestcase starts the service, triggers the sequence, waits for an
 * Identification and an Extended Identification packet, and stores one captured batch.
 * ValidateTest passes the first batch to ValidateSubtest, which leaves all grading to
 * VerifyXIDDataPacket on _helperClass. An NA result survives validation, because ValidateTest
 * reports INCONCLUSIVE for an empty batch list only when the result is not already NA.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;


namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.ConfigurationPhase
{
    public class TD_8_2_4_PRX_CPX_CFG_S03_XID_001 : iTestCase
    {
        #region PROPERTIES    
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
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

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }



        #endregion
        #region VARIABLES
        QI_TesterCommCfg m_ObjComm = default(QI_TesterCommCfg);
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Does all the grading for this test; it is built once, in the constructor.
        /// </summary>
        HelperMthd_TestCase.QI_Development.PRX_CPX_CFG_S03_XID_001 _helperClass = null;
        #endregion
        #region CTOR
        public TD_8_2_4_PRX_CPX_CFG_S03_XID_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // Static flag set by every instance; nothing in this class clears it.
            ModuleHelperTPT.testSpecificPhaseCheck.configPhaseCheck = true;
            _helperClass = new HelperMthd_TestCase.QI_Development.PRX_CPX_CFG_S03_XID_001(testCase);
        }
        #endregion
        #region PUBLIC METHODS

        public bool ExecuteTestcase()
        {
            bool result = false;
            bool bIsIdSupported;
            // Both conditions must hold: if the value cannot be extracted, or is false, the test
            // is skipped as NA.
            if ((AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue(ESDFElement.ID_x_PktSupportIndicator, out bIsIdSupported) && bIsIdSupported))
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 0x000000DF);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Same call shape as the identification-timing test, but with SubState4.
                    ObjComm.startTestCase_V201(SectionID_V201.FullPowerTransferPhase,
                        Convert.ToByte(SubStateNumber.SubState4), Convert.ToByte(SubSectionIndex.Index1), CoilType.Primary_Coil);

                    ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));
                }

                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                // The result is assigned directly and qIvalidationhelpers stays empty, which is
                // what lets ValidateTest keep NA.
                testCase.TestResultObject.TestResult = TestResult.NA;
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PRx, which supports ID/x packet", 1);
            }
            // result is never assigned, so the method returns false; the outcome lives on
            // TestResultObject.
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult, -1, -1);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    // Reached only when nothing was captured and the test was not skipped as NA.
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE, -1, -1);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return result;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            try
            {
                // Passes back the helper's return value; if it throws, the error is logged with
                // the class and method name and false is returned.
                result = _helperClass.VerifyXIDDataPacket(testobj, QiPktData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }
            return result;
        }

        /// <summary>
        /// Builds two status elements: one for an Identification packet, which also names the
        /// decoded protocol version, and one for an Extended Identification packet. StatusMessage
        /// is built with 2 here, where the single-element list in the identification-timing test
        /// uses 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> AllMsgsforStatus = new List<StatusMessageElement>();
            //IDENTIFICATION RECEIVED: Determine whether PRx has sent Identification/x packet 

            StatusMessageElement identification = new StatusMessageElement(MsgType.Standard_Identification, false, 1, MsgDecodedEnum.PRx_Protocol_Version_Value, 1);
            identification.strReceivedExpData = "TPT logged ID/x packet.";
            identification.strNotreceivedExpData = "TPT yet to log ID/x packet, please wait until PRx sends ID/x packet!";
            AllMsgsforStatus.Add(identification);

            //IDENTIFICATION RECEIVED: Determine whether PRx has sent XID packet 

            StatusMessageElement msgoperatingFrq = new StatusMessageElement(MsgType.Extended_Identification, false, 2, MsgDecodedEnum.NONE);
            msgoperatingFrq.strReceivedExpData = "TPT logged XID packet.";
            msgoperatingFrq.strNotreceivedExpData = "TPT yet to log XID packet, please wait until PRx sends XID packet!";
            AllMsgsforStatus.Add(msgoperatingFrq);


            StatusMessage stmsg = new StatusMessage(AllMsgsforStatus, 2);
            return stmsg;
        }
        #endregion
    }
}
