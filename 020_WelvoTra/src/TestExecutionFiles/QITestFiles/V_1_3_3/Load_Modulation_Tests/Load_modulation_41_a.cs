/*
 * Defines a histogram record type and a load modulation test case that captures messages itself
 * but delegates validation. ExecuteTestcase opens a capture session, waits with an empty status
 * description and stores the captured messages in qIvalidationhelpers. ValidateTest then passes
 * the test case and that list to a Load_modulation_41 instance built in the constructor, and runs
 * that instance's ValidateTest. The constructor also reads a property flag and makes sure a
 * ReferenceData folder exists under the temp report directory.
 */
using System.Collections.Generic;
using System.IO;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;


namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Load_Modulation_Tests
{
    #region "histogram data"

    /// <summary>
    /// Used to store histogram and ask man/min details
    /// </summary>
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
        /// Any value the caller leaves out stays at -1. oldLowValue and oldHighValue are stored in
        /// OldEdgeLowValue and OldEdgeHighValue.
        /// </summary>
        public HistogramData(string PacketName, double oldLowValue = -1, double oldHighValue = -1,
            double OldEdgeMinValue = -1, double OldEdgeMaxValue = -1,
            double NewHistLowValue = -1, double NewHistHighValue = -1,
            double NewHistMinValue = -1, double NewHistMaxValue = -1)
        {
            this.PacketName = PacketName;
            OldEdgeLowValue = oldLowValue;
            OldEdgeHighValue = oldHighValue;
            this.OldEdgeMinValue = OldEdgeMinValue;
            this.OldEdgeMaxValue = OldEdgeMaxValue;

            this.NewHistLowValue = NewHistLowValue;
            this.NewHistHighValue = NewHistHighValue;
            this.NewHistMinValue = NewHistMinValue;
            this.NewHistMaxValue = NewHistMaxValue;
        }

        /// <summary>
        /// Subtracts the second argument from the first: FindDelta(2.0, 5.0) gives -3.0.
        /// </summary>
        public double FindDelta(double min, double max)
        {
            return min - max;
        }
    }
    #endregion

    public class Load_modulation_41a : TCExecutionAbstract
    {
        /// <summary>
        /// Created once in the constructor and reused by ValidateTest, which leaves the actual
        /// checking to this object.
        /// </summary>
        Load_modulation_41 reflectionTestObj;

        bool isCsvReq = false;
        string runReferencePath = "";
        bool isNewApproach = false;

        #region "Constructor"

        public Load_modulation_41a()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;

            // The property value is unboxed straight to bool, so a null or non-bool value throws
            // here and the test object is not built.
            isCsvReq = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.load_modlock);

            runReferencePath = FWAppObj.FWHost.DirTempreport + "\\ReferenceData";
            // The folder is created only when it is missing, so building the test again reuses an
            // existing folder.
            if (!Directory.Exists(runReferencePath))
            {
                Directory.CreateDirectory(runReferencePath);
            }

            isNewApproach = true;

            reflectionTestObj = new Load_modulation_41();
        }

        #endregion


        #region "Abstract Methods Implementation"

        public override bool ExecuteTestcase()
        {
            bool tcSuccess = false;

            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.LoadModulation,
                                           2,
                                           1, CoilType.Rx_Coil);

                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay,
                                            ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                                    ComplianceSubtestEnum.Number1, testCase.TestResultObject.TestCoilType));
            }

            // Shows the processing notice unless a forced stop happened and nothing was captured.
            // With ForceStoptestCase true and an empty helper list, the notice is skipped.
            if (!CommonHelper.ForceStoptestCase || (qIvalidationhelpers.Count > 0 && qIvalidationhelpers[0].qIMsgs.Count > 0))
                ObjComm.UpdateStatus("Processing the measurement data.\\nPlease wait for few minutes ...");

            ObjComm.Stop_Service(testCase.TestId, null);
            return tcSuccess;
        }

        public override bool ValidateTest()
        {
            bool retstatus = false;

            // The test case and helper list must be passed to the inner object before its
            // ValidateTest runs. That call's return value is ignored, and this method returns
            // false.
            ModuleHelperTPT.updateRefObjInMainCs(testCase, reflectionTestObj, qIvalidationhelpers);
            reflectionTestObj.ValidateTest();

            return retstatus;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgAttributeList = new List<StatusMessageElement>();

            // Passes an empty element list, so the wait in ExecuteTestcase is given no specific
            // message to report on.
            return new StatusMessage(msgAttributeList, 2);
        }

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }

        #endregion

    }

}
