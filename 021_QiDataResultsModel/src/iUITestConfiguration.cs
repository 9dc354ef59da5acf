/*
 * Declares the contract for configuring and running tests from a UI. It covers choosing a power
 * profile and test list, setting coil, project and Qi configuration, running FOD, capability and
 * certificate flows, and exchanging ESDF, PRMC and nonce data. Several flows pair a start or read
 * member with a separate stop member, such as GetFodTestExecutionStop, Stopreadingcapabilities and
 * GetStopreadingCertificate.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel.Models;
using static AppFrameWork.MOIConfiguration.HelperMethods;

namespace QiDataResultsModel
{
    public interface iUITestConfiguration
    {
        void PutPowerProfile(string powerProfile);
        /// <summary>
        /// Takes a powerProfile string of the same form PutPowerProfile accepts and returns
        /// TestSelectionNode entries.
        /// </summary>
        List<TestSelectionNode> GetTestCaseList(string powerProfile);
        List<string> GetAppModeList();
        AppFrameWork.MOIConfiguration.OptimumCoilValuesModel GetOptimumCoilValues();
        AppFrameWork.MOIConfiguration.OptimumCoilValuesModel GetClearOptimumCoilValues();
        void PutOptimum(AppFrameWork.MOIConfiguration.CoilOptimumModel coilOptimum);
        void PutOptimumCoilValues(AppFrameWork.MOIConfiguration.OptimumCoilValuesModel coilValue);
        void StopOptimumCoilPositionExecution();
        void PutProjectFolder(AppFrameWork.MOIConfiguration.ProjectConfiguration projFolder);
        /// <summary>
        /// Passes the rerun count, a config-run flag and the ids of the selected tests together,
        /// and returns void.
        /// </summary>
        void PostTestListToExecute(int RerunCount, bool isTestConfigRun, List<string> selectedTestIds);

        void PutSkipTestCase();

        void PutCertificationFilter(string Certification);

        void PutQIConfiguration(AppFrameWork.QIConfiguration Qiconfig);

        void PutGetCapabilitiesData(GetCapabilitiesModel GetCaps);
        GetCapabilitiesModel GetCapabilitiesData();
        void StopTestExecution();

        AppFrameWork.QIConfiguration GetQIConfiguration();

        string GetCertificationFilter();

        string GetCertificationFilterToggle();
        void PutSelectcoil(string coil);
        void PutFodTestExecutionStart(FodStartExecutionModel fodTestExecution);
        void GetFodTestExecutionStop();


        void PutExecutionButtonStatus(ExecutionButtonStatus buttonStatus);

        ExecutionButtonStatus GetExecutionButtonStatus();

        /// <summary>
        /// Despite the Put prefix this returns float readings, keyed by ThermoMuxChannel just as
        /// the int-valued input is.
        /// </summary>
        Dictionary<ThermoMuxChannel, float> PutCurrentTemperatureReadings(Dictionary<ThermoMuxChannel, int> selChannel);

        FODTestExecustionModel GetAmbientandCoilTemperatures();

        double GetFODcurrentLoad();

        Dictionary<ProbingChannels, string> GetMultiplicationfactors();

        /// <summary>
        /// Values are typed object, so a caller must cast each entry according to its key.
        /// </summary>
        Dictionary<PolingBucketEnum, object> GetPolingBucketData();

        bool SaveFODTestData(FODScreenCapture saveFodDataImg);

        GetCapabilitiesModel GetCapabilities();

        /// <summary>
        /// Returns the same GetCapabilitiesModel type as GetCapabilities and GetCapabilitiesData.
        /// </summary>
        GetCapabilitiesModel GetCapabilitiesMPP();

        void Stopreadingcapabilities();

        void PutSelectedFODSpecMode(bool IsFOD_1_3Enabled);

        string GetSaveCertificate();
        CertificateModel GetReadCertificate(string Dutname);

        void GetStopreadingCertificate();

        string GetTBSCalculationBytes();

        string GetCertificateChainHashBytes();

        /// <summary>
        /// Both validator result getters take a test name and return a string.
        /// </summary>
        string GetValidatorTestExecutionResult(string testName);

        string GetValidatorTestExecutionResult_1_2_4(string testName);

        void PutAutomationTestResult();

        void PutClearBsutSdf();

        string PostPrmcPoolData(string PrmcPoolData);
        void CTSorSimpleMode(bool selectedMode);
        /// <summary>
        /// Returns an EsdfDataResponse, while PutEsdfData takes the same model type and returns
        /// nothing.
        /// </summary>
        AppFrameWork.MOIConfiguration.HelperMethods.EsdfDataResponse PutVerifyEsdfData(AppFrameWork.MOIConfiguration.ESDFModel eSDFdata);

        void PutEsdfData(AppFrameWork.MOIConfiguration.ESDFModel eSDFdata);

        void UpdateProjectConfigStaticFields();



        string GetDefaultPrmcPoolData();

        string GetRandomConfigurableData();

        /// <summary>
        /// Takes nonce data as a string and returns a string.
        /// </summary>
        string PutNonceData(string nonceData);

        void RuntimeConfiguraitons(AppFrameWork.MOIConfiguration.RuntimeConfiguration runtimeConfig);
    }

}
