/*
 * Declares HistogramData, which stores old edge and new histogram limits per packet name. It also
 * declares TD_7_1_2_Load_modulation, a test case that captures load modulation traffic itself but
 * hands validation to a TD_7_1_1_Load_modulation instance. ExecuteTestcase starts the load
 * modulation section, waits, stores the capture and may show a processing notice before stopping
 * the service. ValidateTest passes this object's test case and captured list through
 * updateRefObjInMainCs, then runs the other object's ValidateTest, so ExecuteTestcase must run
 * first.
 */
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using static WelvoTra.ModuleHelperTPT;
using static WelvoTra.ModuleHelperTPT;

namespace WelvoTra.QI_Development.QITestCasesV_133.BPP_MPP.LoadModulation
{
    public class HistogramData
    {
        public string PacketName { get; set; }
        public double OldEdgeLowValue { get; set; }
        public double OldEdgeHighValue { get; set; }
        public double OldEdgeMinValue { get; set; }
        public double OldEdgeMaxValue { get; set; }
        public double NewHistLowValue { get; set; }
        public double NewHistHighValue { get; set; }
        public double NewHistMinValue { get; set; }
        public double NewHistMaxValue { get; set; }

        /// <summary>
        /// Every numeric limit defaults to -1, so a value the caller leaves out reads as -1 rather
        /// than 0.
        /// </summary>
        public HistogramData(string PacketName, double oldLowValue = -1, double oldHighValue = -1, double OldEdgeMinValue = -1, double OldEdgeMaxValue = -1, double NewHistLowValue = -1, double NewHistHighValue = -1, double NewHistMinValue = -1, double NewHistMaxValue = -1)
        {
            this.PacketName = PacketName;
            this.OldEdgeLowValue = oldLowValue;
            this.OldEdgeHighValue = oldHighValue;
            this.OldEdgeMinValue = OldEdgeMinValue;
            this.OldEdgeMaxValue = OldEdgeMaxValue;
            this.NewHistLowValue = NewHistLowValue;
            this.NewHistHighValue = NewHistHighValue;
            this.NewHistMinValue = NewHistMinValue;
            this.NewHistMaxValue = NewHistMaxValue;
        }

        /// <summary>
        /// Returns the first argument minus the second. For example, FindDelta(2.0, 5.0) gives
        /// -3.0.
        /// </summary>
        public double FindDelta(double min, double max)
        {
            return min - max;
        }
    }

    public class TD_7_1_2_Load_modulation : iTestCase
    {
        
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Does the actual validation. It is created in the constructor and receives this
        /// instance's data before each delegated ValidateTest.
        /// </summary>
        private TD_7_1_1_Load_modulation reflectionTestObj;


        private bool isCsvReq = false;
        private string runReferencePath = "";
        bool isNewApproach = false;
        #region Interface member
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        #endregion

        public TD_7_1_2_Load_modulation()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            testSpecificPhaseCheck.pTPhaseCheck = true;
            // Read once, when the object is constructed, from the host property bag.
            this.isCsvReq = FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsCsvRequired);
            // ReferenceData folder under the temporary report directory. It is created here if it
            // does not already exist.
            this.runReferencePath = FWAppObj.FWHost.DirTempreport + "\\ReferenceData";
            if (!System.IO.Directory.Exists(this.runReferencePath))
            {
                System.IO.Directory.CreateDirectory(this.runReferencePath);
            }
            isNewApproach = true;
            // A single TD_7_1_1 instance is reused for every ValidateTest call on this object.
            reflectionTestObj = new TD_7_1_1_Load_modulation();
            
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {

                ObjComm.startTestCase_V201(SectionID_V201.LoadModulation, 2, 1, CoilType.Untested);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Appends this run's capture. The list stays empty when the test is unselected.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));

            }

            // If the test is unselected and not force-stopped, the list is empty but the left
            // operand is already true, so index 0 is never read; when force-stopped with an empty
            // list, the count check skips reading qIvalidationhelpers[0].
            if (!CommonHelper.ForceStoptestCase || (qIvalidationhelpers.Count > 0 && qIvalidationhelpers[0].qIMsgs.Count > 0))
                ObjComm.UpdateStatus("Processing the measurement data.\\nPlease wait for few minutes ...");
            // The service is stopped whether or not the test was selected.
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return bReturn;
        }

        public bool ValidateTest()
        {
            bool bReturn = false;
            // Must come before the delegated call. It receives this instance's test case and
            // captured helper list together with the TD_7_1_1 object.
            updateRefObjInMainCs(testObj, reflectionTestObj, _qivalidation);

            // quickly validate by a direct call to TD_7_1_1_Load_modulation.ValidateTest(); with qivalidationhelpers set 

            this.reflectionTestObj.ValidateTest();

            // Returns false on every path; the outcome is recorded by the delegated validation.
            return bReturn;




        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msges = new List<StatusMessageElement>();

            // Lists no status elements, so waitforvalidMsgs gets an empty element list together
            // with the value 2.
            return new StatusMessage(msges, 2);
        }
        
    }
}
