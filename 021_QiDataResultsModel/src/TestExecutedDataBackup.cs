/*
 * Snapshot of a test session: module and app mode, Qi and project configuration, file path,
 * per-test results with trace paths, DUT capabilities, coils, run and repeat counters, version
 * numbers and coil optimum data. The constructor replaces the null initializers with new objects
 * and empty lists, so a fresh backup starts with empty collections rather than null ones.
 */
using AppFrameWork;
using AppFrameWork.MOIConfiguration;
using System.Collections.Generic;

namespace QiDataResultsModel
{
    public class TestExecutedDataBackup
    {
        public AppModule appModule;
        public QIAppMode testBkpAppMode = QIAppMode.NONE;
        public string testBkpAppModeString;
        public QIConfiguration testBkpQiconfig = null;
        public CompleteProjectConfiguration testBkpProjectConfiguration = null;
        public string testBkpfilePath = null;


        public List<TestcaseResultandPath> testBkpTestResultsandPath = null;//Stores results of testcases executed. 

        public GetDutCap testBkpDutCap = null;
        public List<string> Coils = null;
        public int runCount;
        public int repCount;

        /// <summary>
        /// Starts at 2, while both per-profile version fields start at 0.
        /// </summary>
        public double gproj_version = 2;
        public double gproj_version_MPPTPT = 0;

        public double gproj_version_BPPEPPTPT = 0;

        public List<CoilOptimumModel> CoilOptData = null;

        public TestExecutedDataBackup()
        {
            appModule = AppModule.SETTINGS;
            testBkpAppMode = QIAppMode.NONE;
            testBkpAppModeString = "";
            testBkpTestResultsandPath = new List<TestcaseResultandPath>();
            testBkpQiconfig = new QIConfiguration();
            // Obtained from CompleteProjectConfiguration.GetInstance(true) instead of being
            // created with new.
            testBkpProjectConfiguration = CompleteProjectConfiguration.GetInstance(true);
            testBkpfilePath = "";
            testBkpDutCap = new GetDutCap();
            Coils = new List<string>();
            runCount = 0;
            repCount = 0;
            CoilOptData = new List<CoilOptimumModel>();
        }
    }
}
