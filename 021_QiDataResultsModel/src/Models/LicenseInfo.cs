/*
 * Describes one licensed module by name, status and background colour code; there is no
 * parameterless constructor, so all three must be given.
 */
namespace QiDataResultsModel.Models
{
    public class LicenseInfo
    {
        public LicenseInfo(string moduleName, string moduleStatus, string colorCode)
        {
            ModuleName = moduleName;
            ModuleStatus = moduleStatus;
            LicenseBackgroundColor = colorCode;
        }

        public string ModuleName;
        public string ModuleStatus;
        public string LicenseBackgroundColor;
    }
}
