/*
 * Holds seven flags, one per long-running action, which start all cleared or are copied from an
 * EnableButtonModel.
 */
namespace QiDataResultsModel.Models
{
    /// <summary>
    /// This is to to make sure that the user is not shooting multiple requests 
    /// which may ultitmately create threads and execute infinetly
    /// </summary>
    public class ExecutionButtonStatus
    {
        public ExecutionButtonStatus()
        {
            FodStartTestCaseInProgress = false;
            FodStartCaptureInProgress = false;
            OptimumCoilInProgress = false;
            LoadRampInProgress = false;
            testStatusInProgress = false;
            readCapsInProgress = false;
            readCertificate = false;
        }
        /// <summary>
        /// Copies the flags one to one, without inverting any. FODStartTestCase, StartCapture,
        /// GetCoilOptimumPosition, LoadRamp, enableGetTestStatus, readcaps and readCertificate fill
        /// the fields in declaration order, so a true in the model stays true here.
        /// </summary>
        public ExecutionButtonStatus(EnableButtonModel mmodel)
        {
            FodStartTestCaseInProgress = mmodel.FODStartTestCase;
            FodStartCaptureInProgress = mmodel.StartCapture;
            OptimumCoilInProgress = mmodel.GetCoilOptimumPosition;
            LoadRampInProgress = mmodel.LoadRamp;
            testStatusInProgress = mmodel.enableGetTestStatus;
            readCapsInProgress = mmodel.readcaps;
            readCertificate = mmodel.readCertificate;
        }
        public bool FodStartTestCaseInProgress;
        public bool FodStartCaptureInProgress;
        public bool OptimumCoilInProgress;
        public bool LoadRampInProgress;
        public bool testStatusInProgress;
        public bool readCapsInProgress;
        public bool readCertificate;

    }
}
