/*
 * Turns a QITestResult tree into display nodes. Each node carries a display string, id, parent id,
 * result, capture file, and signal and protocol markers. The QITestResult constructor fills one
 * node, adds a description leaf when the step has a description, then recurses into each child
 * result. The other constructors make either an empty node or that description leaf.
 */
using AppFrameWork;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace QiDataResultsModel.Models
{
    public class TestResultsModel
    {
        public string CaptureFileName;
        public List<TestResultsModel> Children;
        public string DisplayString;
        public string Id;
        public string testParentId;
        public int ProtocolMarker;
        public TestResult Result;
        public double SignalStartMarker;
        public double SignalStopMarker;
        public TestNotification TestNotificationInfo;
        public List<string> AdditionalTags;
        public TestResultsModel()
        {
            DisplayString = "";
            Id = "";
            Result = TestResult.TestNotSupported;
            Children = new List<TestResultsModel>();
            CaptureFileName = "";
            testParentId = "";
            TestNotificationInfo = TestNotification.NotSpecified;
            AdditionalTags = new List<string>();
        }
        public TestResultsModel(string testStepId, string ParentId, QITestResult testStep, string captureFile = "")
        {
            try
            {
                // Counts only the recursive children, starting at 0, so the children of node "3"
                // get ids "3.0", "3.1" and so on; the description leaf takes no number.
                int childId = 0;
                Id = testStepId;
                // TestName is shown when it is non-empty; otherwise TestDesc is shown, or "" if
                // TestDesc is null.
                if (!string.IsNullOrEmpty(testStep.TestName))
                    DisplayString = testStep.TestName ?? "";
                else if (string.IsNullOrEmpty(testStep.TestName))
                    DisplayString = testStep.TestDesc ?? "";
                else if (string.IsNullOrEmpty(testStep.TestDesc))
                    DisplayString = testStep.TestName ?? "";
                else return;
                CaptureFileName = captureFile;
                Result = testStep.TestResult;
                SignalStartMarker = testStep.dStartCapTime;
                SignalStopMarker = testStep.dStopCapTime;
                ProtocolMarker = testStep.ProtCaptureIndex;
                Children = new List<TestResultsModel>();
                testParentId = ParentId;
                //spec info
                if (!string.IsNullOrEmpty(testStep.TestDesc))
                    Children.Add(new TestResultsModel(Id, testParentId, testStep.TestDesc, Result, SignalStartMarker, SignalStopMarker, ProtocolMarker, CaptureFileName));
                if (testStep.TestList?.Count > 0)
                {
                    foreach (var item in testStep.TestList)
                    {
                        string childTestID = string.Format("{0}.{1}", Id, childId++);
                        // Children receive testParentId, not this node's Id, so every node in the
                        // tree keeps the ParentId given at the top.
                        Children.Add(new TestResultsModel(childTestID, testParentId, item, captureFile));
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any failure, such as a null testStep, is logged and leaves a partly filled node.
                // This constructor never sets AdditionalTags, so it stays null.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Const => " + System.Reflection.MethodBase.GetCurrentMethod().Name + e);
            }
        }
        /// <summary>
        /// With a null or empty testname, DisplayString stays null and Id starts with "#id:";
        /// Children and AdditionalTags are not created.
        /// </summary>
        public TestResultsModel(string strForUiDuplication, string parentID, string testname, TestResult result, double signalStartMarker, double signalStopMarker, int protocolMarker, string CapFileName = "")
        {
            if (!string.IsNullOrEmpty(testname))
                DisplayString = testname ?? "";
            Id = testname + "#id:" + (strForUiDuplication);
            Result = result;
            SignalStartMarker = signalStartMarker;
            SignalStopMarker = signalStopMarker;
            ProtocolMarker = protocolMarker;
            CaptureFileName = CapFileName;
            testParentId = parentID;
        }
    }
}
