/*
 * Holds unsigned base and depth mode values for a DC load, both zero at first.
 */
namespace QiDataResultsModel.UIModels
{
    public class DCLoad_ConfigData
    {
        public uint baseMode { get; set; }
        public uint depthMode { get; set; }


        public DCLoad_ConfigData()
        {
            baseMode = 0U;
            depthMode = 0U;
        }
    }
}
