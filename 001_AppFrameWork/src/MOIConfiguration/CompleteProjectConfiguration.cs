using System.IO;
using Newtonsoft.Json;

namespace AppFrameWork.MOIConfiguration
{
    /// <summary>
    /// The project configuration the web UI reads and writes as JSON: the project, ESDF, tester and
    /// report sections under the keys ProjectConfigurationModel, EsdfConfigurationModel,
    /// TesterConfigurationModel and ReportConfigurationModel.
    /// </summary>
    public class CompleteProjectConfiguration
    {
        private static CompleteProjectConfiguration instance;

        [JsonProperty]
        public ProjectConfiguration ProjectConfigurationModel { get; private set; }
        [JsonProperty]
        public ESDFModel EsdfConfigurationModel { get; private set; }
        [JsonProperty]
        public TesterInputConfiguration TesterConfigurationModel { get; private set; }
        [JsonProperty]
        public ReportFieldConfiguration ReportConfigurationModel { get; private set; }
        [JsonProperty]
        public string SignedESDFFilePath { get; private set; }

        /// <summary>
        /// A new configuration starts from a copy of the default ESDF model.
        /// </summary>
        public CompleteProjectConfiguration()
        {
            ProjectConfigurationModel = new ProjectConfiguration();
            EsdfConfigurationModel = AppController.defaultESDFModel?.DeepClone() ?? new ESDFModel();
            TesterConfigurationModel = new TesterInputConfiguration();
            ReportConfigurationModel = new ReportFieldConfiguration();
            SignedESDFFilePath = string.Empty;
        }

        /// <summary>
        /// With fresh, a new configuration that is not kept; otherwise the one shared instance,
        /// created on first use.
        /// </summary>
        public static CompleteProjectConfiguration GetInstance(bool fresh)
        {
            if (fresh)
                return new CompleteProjectConfiguration();
            if (instance == null)
                instance = new CompleteProjectConfiguration();
            return instance;
        }

        public void SetProjectConfig(ProjectConfiguration projectConfiguration)
        {
            ProjectConfigurationModel = projectConfiguration;
        }

        public void SetEsdfConfig(ESDFModel esdfModel)
        {
            EsdfConfigurationModel = esdfModel;
        }

        public void SetTesterConfig(TesterInputConfiguration testerConfiguration)
        {
            TesterConfigurationModel = testerConfiguration;
        }

        public void SetReportConfig(ReportFieldConfiguration reportConfiguration)
        {
            ReportConfigurationModel = reportConfiguration;
        }

        public void SetSignedESDFFilePath(string filePath)
        {
            SignedESDFFilePath = filePath;
        }

        /// <summary>
        /// Writes the given configuration, or the current one when null, as JSON into a test's
        /// report folder (MOIConfiguration.json). The test case is taken as the caller passes it and
        /// is not written.
        /// </summary>
        public static void UpdateMOIConfigurationJson(CompleteProjectConfiguration configuration, object testCase, string folderLocation)
        {
            string json = JsonConvert.SerializeObject(configuration ?? AppController.projectConfiguration, Formatting.Indented);
            File.WriteAllText($@"{folderLocation}\MOIConfiguration.json", json);
        }
    }

    /// <summary>
    /// Project section: name, application mode (as its text) and testing mode.
    /// </summary>
    public class ProjectConfiguration
    {
        public string projectName = "";
        public string projectAppMode = "";
        public bool projectModePreCompliance = false;
        public bool isSubstantiallySimilar = false;
    }

    /// <summary>
    /// Report section: the lab and engineer details printed in reports.
    /// </summary>
    public class ReportFieldConfiguration
    {
        public string testLab = "";
        public string testEngineer = "";
        public string remarksComments = "";
        public string email = "";
        public string testlablocation = "";
        public string testlabmanager = "";
    }

    /// <summary>
    /// Settings the UI sends at run time; the seed arrives as text.
    /// </summary>
    public class RuntimeConfiguration
    {
        public string RandomSeed = "";
    }
}
