/*
 * Holds the tuning configuration, tuning value and config flow as strings taken from enum
 * descriptions. The constructor defaults them to ReferenceCalibrator_Tuning_Manual, Freq_32kHz and
 * FreqFlow.
 */
using AppFrameWork;

namespace QiDataResultsModel.UIModels
{
    public class ConfigTuningClamp_DataModel
    {
        public string tuningConfig { get; set; }
        public string tuningValue { get; set; }
        public string configFlow { get; set; }
        public ConfigTuningClamp_DataModel()
        {

            tuningConfig = EnumHelper.GetEnumDescription(TuningSelectionMode.ReferenceCalibrator_Tuning_Manual, true);
            tuningValue = EnumHelper.GetEnumDescription(TuningValConfig.Freq_32kHz, true);
            configFlow = EnumHelper.GetEnumDescription(ConfigFlowChange.FreqFlow, true);
        }
       
    }


}
