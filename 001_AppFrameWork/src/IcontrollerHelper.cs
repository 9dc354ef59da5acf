/*
 * Contract exposing an Iengine plus calls that return test status, polling-bucket contents, a UI
 * message and a merged MOI result.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace AppFrameWork
{
    public interface IcontrollerHelper
    {
        Iengine _engine { get;}
        Dictionary<string, string> GetTestStatus();

        Dictionary<PolingBucketEnum, object> UpdateBucket();
        WebUIMessage GetMessageBox();
        TestResult UpdateMoiTestResult(TestResult moiNode, TestResult childResult);
    }
}
