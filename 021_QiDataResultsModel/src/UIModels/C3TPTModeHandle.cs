/*
 * Holds two mode flags; a new instance starts outside Qi specification mode and with an ESDF reset
 * required.
 */
using AppFrameWork;
using Newtonsoft.Json;

namespace QiDataResultsModel.UIModels
{
    public class C3TPTModeHandle
    {
        public bool isQiSpecificationMode { get; set; }
        public bool isESDFResetRequired { get; set; }

        public C3TPTModeHandle()
        {
            this.isQiSpecificationMode = false;
            this.isESDFResetRequired = true;
        }
    }
}
