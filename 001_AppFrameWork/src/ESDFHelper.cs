/*
 * Copies ESDF element pairs from a client model into a dictionary keyed by ESDFElement, then
 * registers the model with the project configuration. MapEsdfElements converts first, so both the
 * default slot and SetEsdfConfig receive a filled AllESDFFields. TryGetEsdfField later reads typed
 * values back out of that dictionary: JArray values become string lists or membership tests, and
 * enum-backed keys become enum values. ExportESDFToFile serializes the dictionary of the
 * registered model as JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static AppFrameWork.FWAppObj;
using Newtonsoft.Json.Linq;

namespace AppFrameWork
{
    public class ESDFHelper
    {
        public void MapEsdfElements(MOIConfiguration.ESDFModel eSDFModel)
        {
            // Conversion must run before the model is stored, or the default and project
            // configuration would hold an unconverted dictionary.
            ConvertClientESDFToDictModel(eSDFModel);
     
            //To  have default value changed everytime.
            if (eSDFModel.isDefaultValue)
            {
                AppController.defaultESDFModel = eSDFModel;
            }

            AppController.projectConfiguration.SetEsdfConfig(eSDFModel);
        }

        public void ConvertClientESDFToDictModel(MOIConfiguration.ESDFModel eSDFModel)
        {
            // Each enum member is matched by exact name against the Field of the first pair that
            // Find returns. Pairs naming no enum member are ignored, and dictionary entries for
            // elements absent from the list keep their old values.
            foreach (ESDFElement element in Enum.GetValues(typeof(ESDFElement)))
            {
                MOIConfiguration.HelperMethods.ESDFElements espair = eSDFModel.Esdf_Elements.Find(x => x.Field == element.ToString());
                if (espair != null)
                {
                    dynamic value = espair.Value;
                    eSDFModel.AllESDFFields[element] = value;
                }
            }
            // Runs after every conversion, so the MagneticCoverType entry is always written, as
            // the description of None when neither source value is present.
            NormalizeMagneticCoverType(eSDFModel);
        }

        // Resolves MagneticCoverType from the stored MagneticCoverType value or,
        // when that is missing or empty, from the legacy PowerProfile value.
        // The dictionary value is then overwritten with the enum description so
        // downstream lookups always see the enum vocabulary.
        private void NormalizeMagneticCoverType(MOIConfiguration.ESDFModel eSDFModel)
        {
            MagneticCoverType resolved = MagneticCoverType.None;

            if (eSDFModel.AllESDFFields.TryGetValue(ESDFElement.MagneticCoverType, out var rawCover)
                && rawCover != null && !string.IsNullOrEmpty(rawCover.ToString()))
            {
                resolved = EnumHelper.GetEnumBasedOnAttribute<MagneticCoverType>(rawCover.ToString());
            }
            else if (eSDFModel.AllESDFFields.TryGetValue(ESDFElement.PowerProfile, out var rawProfile)
                     && rawProfile != null && !string.IsNullOrEmpty(rawProfile.ToString()))
            {
                DutProfile dut = EnumHelper.GetEnumBasedOnAttribute<DutProfile>(rawProfile.ToString());
                resolved = MagneticCoverHelper.ResolveLegacyCover(dut);
            }

            eSDFModel.AllESDFFields[ESDFElement.MagneticCoverType] = MagneticCoverHelper.Description(resolved);
        }

        /// <summary>
        /// Returns false when the key is missing, when the value is null or prints as empty, or
        /// when any exception is thrown; value then stays default. For JArray values, T must be
        /// bool when enumerableSearchParam is given and List&lt;string&gt; otherwise.
        /// </summary>
        public bool TryGetEsdfField<T>(MOIConfiguration.ESDFModel sDFModel, ESDFElement key, out T value, Enum enumerableSearchParam = null)
        {
            value = default;

            // Safely check if dictionary has key
            if (!sDFModel.AllESDFFields.TryGetValue(key, out var valueObj))
                return false;

            try
            {
                // Handle null or empty values
                if (valueObj == null || string.IsNullOrEmpty(valueObj.ToString()))
                    return false;

                // If list (enumerated field)
                if (valueObj is JArray jArray)
                {
                    var list = jArray.ToObject<List<string>>();
                    if(enumerableSearchParam!=null)
                    {
                        // Example: for an array of ["A","B"] and a search enum whose description
                        // is "B", value becomes true.
                        value = (T)(object)list.Contains(EnumHelper.GetEnumDescription(enumerableSearchParam, true));
                    }
                    else
                    {
                        value = (T)(object)list;
                    }
                    
                    return true;
                }

                // If single enum or string-based ESDF field
                switch (key)
                {
                    case ESDFElement.PowerProfile:
                        value = (T)(object)EnumHelper.GetEnumBasedOnAttribute<DutProfile>(valueObj);
                        return true;

                    case ESDFElement.MagneticCoverType:
                        value = (T)(object)EnumHelper.GetEnumBasedOnAttribute<MagneticCoverType>(valueObj);
                        return true;

                    case ESDFElement.SpecificationSupported:
                        // Because && binds tighter than ||, the prefix is always added in DLR2
                        // mode, and in MPP_TPT mode only when isQiSpecificationMode is set; "1"
                        // becomes "V_1" before the QIAppMode lookup.
                        if(FWHost.AppMode == AppModule.DLR2 || FWHost.AppMode == AppModule.MPP_TPT && FWHost.isQiSpecificationMode)
                            valueObj = $"V_{valueObj}";
                        value = (T)(object)EnumHelper.GetEnumBasedOnAttribute<QIAppMode>(valueObj);
                        return true;
                    
                    case ESDFElement.PTxDesign:
                        value = (T)(object)EnumHelper.GetEnumBasedOnAttribute<TransmitterType>(valueObj);
                        return true;
                
                    case ESDFElement.SupportedPTxPROPDataPackets:
                        value = (T)(object)EnumHelper.GetEnumBasedOnAttribute<SupportedPROPDataPackets>(valueObj);
                        return true;

                    default:
                       
                        // Try safe cast or convert
                        value = (T)Convert.ChangeType(valueObj, typeof(T));
                        return true;
                }
            }
            catch (Exception ex)
            {
                // Execution falls through to return false, and value is still default because the
                // failing assignment never completed.
                FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return false;
        }

        public void ExportESDFToFile(string folderLocation)
        {
            // Exports the model held by projectConfiguration, not one passed in.
            string lightweightObject = JSONMapperEngine.JSONSerializer.Serialize(typeof(Dictionary<ESDFElement, object>), AppController.projectConfiguration.EsdfConfigurationModel.AllESDFFields);
            
            // The name is FieldMode followed by _ESDF.json, joined to the folder with a backslash.
            // WriteAllText replaces any existing file with that name.
            string file = $@"{folderLocation}\{AppController.projectConfiguration.EsdfConfigurationModel.FieldMode}_ESDF.json" ;
            File.WriteAllText(file, lightweightObject);
        }
    }
}
