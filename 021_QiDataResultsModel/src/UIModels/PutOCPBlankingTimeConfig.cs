/*
 * Carries an enable flag and a blanking count for an OCP blanking-time setting.
 */
namespace QiDataResultsModel.UIModels
{
    public class PutOCPBlankingTimeConfig
    {
        public bool enableConfig;
        public int blankingCount;
        /// <summary>
        /// Private, so code outside this class cannot construct it with new.
        /// </summary>
        private PutOCPBlankingTimeConfig()
        {
            this.enableConfig = false;
            this.blankingCount = 40000;
        }
    }
}
