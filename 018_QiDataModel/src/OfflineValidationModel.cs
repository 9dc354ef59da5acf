/*
 * Holds what one offline validation run of a compliance test needs: the test enum, its ID, the
 * capture location, a corner-case tag and the app module, plus a result object that the run fills
 * in.
 */
namespace QiDataModel
{
    class OfflineValidationModel
    {
        public AppFrameWork.ComplianceTestEnum TestNameEnum;
        public string TestID;
        public string CaptureLocation;
        public QiDataResultsModel.TestCaseDetails TestRes = null;
        public string CornerCase = "";
        public bool OfflineExecutionStatus = false;
        public AppFrameWork.AppModule AppMode = AppFrameWork.AppModule.Api;
        public OfflineValidationModel(AppFrameWork.ComplianceTestEnum testName, string testID, string captureLocation, string cornerCase, bool OfflineExecutionStatus, AppFrameWork.AppModule appMode)
        {
            this.TestNameEnum = testName;
            this.TestID = testID;
            this.CaptureLocation = captureLocation;
            // Each instance gets its own empty result object here, so TestRes is never left at its
            // null initializer after construction.
            this.TestRes = new QiDataResultsModel.TestCaseDetails();
            this.CornerCase = cornerCase;
            this.OfflineExecutionStatus = false;
            this.AppMode = appMode;
        }
    }
}
