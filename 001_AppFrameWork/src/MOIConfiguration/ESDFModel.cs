using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AppFrameWork.MOIConfiguration
{
    /// <summary>
    /// The ESDF form: the raw field/value list as the UI sends it (Esdf_Elements) and the same
    /// values keyed by element (AllESDFFields), which MapEsdfElements fills.
    /// </summary>
    public class ESDFModel
    {
        public List<HelperMethods.ESDFElements> Esdf_Elements = new List<HelperMethods.ESDFElements>();
        public Dictionary<ESDFElement, dynamic> AllESDFFields = new Dictionary<ESDFElement, dynamic>();
        public bool isDefaultValue = false;
        public bool isFromEdit = false;
        public string FieldMode = "";
        public bool isValidEsdf = false;

        [JsonIgnore]
        public ESDFHelper eSDFHelper = new ESDFHelper();

        public void MapEsdfElements()
        {
            eSDFHelper.MapEsdfElements(this);
        }

        /// <summary>
        /// Returns the field as T, or default(T) when it is missing or does not convert.
        /// </summary>
        public T TryExtractEsdfValue<T>(ESDFElement key, Enum enumerableSearchParam = null)
        {
            T value;
            eSDFHelper.TryGetEsdfField(this, key, out value, enumerableSearchParam);
            return value;
        }

        /// <summary>
        /// Gives the field as T and tells whether it was present and converted.
        /// </summary>
        public bool TryExtractEsdfValue<T>(ESDFElement key, out T value, Enum enumerableSearchParam = null)
        {
            return eSDFHelper.TryGetEsdfField(this, key, out value, enumerableSearchParam);
        }

        /// <summary>
        /// A copy through JSON, sharing nothing with this model.
        /// </summary>
        public ESDFModel DeepClone()
        {
            return JsonConvert.DeserializeObject<ESDFModel>(JsonConvert.SerializeObject(this));
        }
    }

    /// <summary>
    /// Types the ESDF exchange with the UI uses.
    /// </summary>
    public class HelperMethods
    {
        /// <summary>
        /// One ESDF field as the UI sends it: the element name and its value.
        /// </summary>
        public class ESDFElements
        {
            public string Field = "";
            public object Value;
        }

        /// <summary>
        /// Answer to an ESDF check.
        /// </summary>
        public class EsdfDataResponse
        {
            public bool status = false;
            public string statusMessage = "";
        }
    }
}
