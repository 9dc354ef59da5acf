using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using ElteNor;
using QiDataModel;
using QiDataResultsModel;
using SQLiteORM;
using SQLiteORM.C3Models;
using TesterStandIn;
using WelriNo;
using WelvoTra;
using Xunit;

namespace Tests.TPT
{
    /// <summary>
    /// Runs one TPT compliance test through QI_EngineTPT against the tester stand-in, in the MP:TPT mode. The
    /// framework's Host reads its mode from the appconfiguration.bin next to the program, once per AppDomain, and
    /// the engine is a singleton: each run gets its own AppDomain based on a copy of the test binaries with the
    /// MPP_TPT appconfiguration.bin. The stand-in grants no licence, so the run stops where the engine checks it.
    /// </summary>
    public class TptEngineTests
    {
        [Fact]
        public void BppEppTestStopsAtTheLicenceCheck()
        {
            string[] outcome = RunInTptDomain(true, QIAppMode.V_1_3_3, QIAppMode.V_1_3_3, "PRX_CPX_POW_S14_RNG_002", out List<TesterCommand> sent);

            // The BPP/EPP branch set the overhead offsets and its runner reset the PRx parameters before the test.
            Assert.Contains(TesterCommand.PrxOffsetConfig, sent);
            Assert.Contains(TesterCommand.PrxParametersConfig, sent);
            Assert.Equal(TestResult.Error.ToString(), outcome[0]);
            Assert.Contains("Encountered an error while executing optimum coil positioning", outcome[1]);
            Assert.Equal("PRX_CPX_POW_S14_RNG_002", outcome[2]);
            Assert.Equal(TestRunningStatus.COMPLETED.ToString(), outcome[3]);
        }

        [Fact]
        public void MppTestStopsAtTheLicenceCheck()
        {
            string[] outcome = RunInTptDomain(false, QIAppMode.MPP, QIAppMode.MPP, "MPP_PRX_FOD_LOAD_REG_NAK", out List<TesterCommand> sent);

            // The MPP branch configured the cloak ping retries, not the BPP/EPP offsets.
            Assert.Contains(TesterCommand.ConfigCloakDetPingRetryCnt, sent);
            Assert.DoesNotContain(TesterCommand.PrxOffsetConfig, sent);
            Assert.Equal(TestResult.Error.ToString(), outcome[0]);
            Assert.StartsWith("Test case is not supported for :", outcome[1]);
            Assert.Equal("MPP_PRX_FOD_LOAD_REG_NAK", outcome[2]);
            Assert.Equal(TestRunningStatus.COMPLETED.ToString(), outcome[3]);
        }

        static string[] RunInTptDomain(bool qiSpecificationMode, QIAppMode moi, QIAppMode certification, string testName, out List<TesterCommand> sent)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string root = bin;
            while (!Directory.Exists(Path.Combine(root, "003_C3BrowserApp"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            string dir = Path.Combine(Path.GetTempPath(), "tpt-engine-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string file in Directory.GetFiles(bin))
            {
                string ext = Path.GetExtension(file);
                if (ext == ".dll" || ext == ".exe" || ext == ".config" || ext == ".pem")
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            File.Copy(Path.Combine(root, "003_C3BrowserApp", "appconfiguration", "MPP_TPT", "appconfiguration.bin"), Path.Combine(dir, "appconfiguration.bin"), true);

            using (TesterStandInServer server = new TesterStandInServer("127.0.0.1", 0, "MPP_TPT"))
            {
                server.Start();
                AppDomain domain = AppDomain.CreateDomain("tpt-" + testName, null, new AppDomainSetup
                {
                    ApplicationBase = dir,
                    ConfigurationFile = Path.Combine(dir, "Tests.dll.config"),
                });
                try
                {
                    TptEngineRun run = (TptEngineRun)domain.CreateInstanceAndUnwrap(typeof(TptEngineRun).Assembly.FullName, typeof(TptEngineRun).FullName);
                    string[] outcome = run.Run("127.0.0.1:" + server.Port, qiSpecificationMode, moi, certification, testName);
                    sent = server.Registers.Keys.ToList();
                    return outcome;
                }
                finally
                {
                    // The domain stays loaded: Mono's unload waits for the engine's threads, which never end.
                    try { Directory.Delete(dir, true); } catch (IOException) { }
                }
            }
        }
    }

    /// <summary>Runs inside the MP:TPT AppDomain: the engine as the web back end builds it, connected to the stand-in.</summary>
    public class TptEngineRun : MarshalByRefObject
    {
        public string[] Run(string testerAddress, bool qiSpecificationMode, QIAppMode moi, QIAppMode certification, string testName)
        {
            // Environment variables are the process's: the tester address is put back for the other tests.
            string previousAddress = Environment.GetEnvironmentVariable(BrivatraEthernetLink.AddressSetting);
            Environment.SetEnvironmentVariable("HOMEDRIVE", "./");
            Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, testerAddress);
            try
            {
                // As the web back end: its engine for the seed, then the connection setup route's connect.
                QI_Engine engine = new QI_Engine("MP:TPT");
                Assert.Equal(AppModule.MPP_TPT, FWAppObj.FWHost.AppMode);
                BrivatraEthernetLink.m_ipAddress = "127.0.0.1";
                engine.InitializeC3HWComm("127.0.0.1", true);
                // The certification toggle route: Qi specification (BPP/EPP) or MPP.
                FWAppObj.FWHost.isQiSpecificationMode = qiSpecificationMode;
                return RunTest(moi, certification, testName);
            }
            finally
            {
                EthernetEngine.EthernetCommunication.Dispose();
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, previousAddress);
            }
        }

        // Apart from Run: Mono runs the type initialisers a method uses when it compiles it, and the ones used here
        // need the Host that Run creates first.
        static string[] RunTest(QIAppMode moi, QIAppMode certification, string testName)
        {
            // RunSelectedTestCases runs a mode's list with the MPP engine when its key is an MPP certification and
            // with the BPP/EPP engine when it is a Qi specification one; the list is handed to the engine here.
            // The power profile route (TestConfigurationTPT.PutPowerProfile): an MPP or a BPP receiver.
            QIHelper._dutProfileTPT = moi == QIAppMode.MPP ? DutProfile.MPP : DutProfile.BPP;
            // The certification filter route (TestConfigurationTPT.PutCertificationFilter).
            DecodeHelper.DecodedAppmode = certification;
            FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.TC_MOI_Certification, certification);
            // The DUT's ESDF names the same certification (as its file does: 1.3.3 for V_1.3.3); the run reads its app mode from there.
            AppController.projectConfiguration.EsdfConfigurationModel.AllESDFFields[ESDFElement.SpecificationSupported] = certification.GetEnumDescription().Replace("V_", "");
            CTS_Version ctsVersion = AppController.DatabaseQueriedData.GetCTS_Version(certification);

            // The catalogue row, read into a test as ModuleHelperTPT.GetAllTestList does (which lists nothing
            // without a licence).
            QiTestCaseModel row = AppController.DatabaseQueriedData.GetTestCaseCompleteDetailsDB().Values.First(x => x.TEST_NAME == testName && x.CTS_VERSION == ctsVersion);
            CTS_ChapterGroup chapter = row.CHAPTER_NAME.ParseEnumFromDB<CTS_ChapterGroup>();
            SupportedPowerProfile profile = row.POWER_PROFILE.ParseEnumFromDB<SupportedPowerProfile>();
            TestCaseDetails test = new TestCaseDetails(row.TEST_NAME.ParseEnumFromDB<ComplianceTestEnum>(), row.TEST_DESCRIPTION, TestGroup.BPP_Category, row.TEST_NAME, false, moi)
            {
                m_TestDetailsfromSpecVersion = new TestChangeData(row.TESTCASE_ID, row.TC_SHORT_NAME, chapter.ToString(), profile.ToString()),
                m_ChapterGroup = chapter,
                IsSelected = true,
            };
            test.m_TestDetailsfromSpecVersion.SelectedSpecVersion = AppController.DatabaseQueriedData.GetCTS_QiAPPMode(row.CTS_VERSION);
            test.TestResultObject.TestCoilType = row.COIL_TYPE.ParseEnumFromDB<CoilType>();
            test.TestResultObject.m_IsSelected = true;

            CommonHelper.isTestConfigExecution = true;
            // The positions the operator selected (MPP tests run per coil position).
            CommonHelper.PositionFilter = new List<string> { CommonHelper.GetPositionInfo_MPP(test.TestCaseEnum) };
            CommonHelper.AllMoiTestList = new Dictionary<QIAppMode, List<TestCaseDetails>> { { moi, new List<TestCaseDetails> { test } } };
            ModuleHelperTPT.m_controllerHelper.m_c3EngineTPT.ExecuteTestCases(0);
            for (int i = 0; i < 600 && FWAppObj.FWHost.HostState != HostState.READY; i++)
                Thread.Sleep(100);

            ResultsKeeperInfo kept = CommonHelper.resultsKeeper.SingleOrDefault();
            return new[]
            {
                test.TestResultObject.TestResult.ToString(),
                test.TestResultObject.TestDesc,
                kept?.updatedTestCaseDetails.TestId,
                test.TestExecutionStatus.ToString(),
            };
        }
    }
}
