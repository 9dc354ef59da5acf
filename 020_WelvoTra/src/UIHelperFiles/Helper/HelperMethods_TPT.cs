/*
 * Tracks, for each polling bucket, the JSON last sent, so callers send data only when it has
 * changed. HelperMethods_TPT holds no members.
 */
using AppFrameWork;
using ElteNor;
using Newtonsoft.Json;
using QiDataResultsModel;
using System.Collections.Generic;
using static AppFrameWork.EnumHelper;

namespace WelvoTra.UIHelperFiles.Helper
{
    public class HelperMethods_TPT
    {
        public HelperMethods_TPT() { }
    }

    public class PolingDataModel
    {
        readonly IDictionary<PolingBucketEnum, string> _lastSentData = new Dictionary<PolingBucketEnum, string>();
        public PolingDataModel() { }

        /// <summary>
        /// The data is compared as serialized JSON. For example, sending the same object twice for
        /// one bucket returns true then false, and a changed field makes it return true again.
        /// </summary>
        public bool HasDataChanged(PolingBucketEnum id, object currentDataJson)
        {
            string currentSerializedData = JsonConvert.SerializeObject(currentDataJson);

            // After a browser refresh every bucket reports a change, so the full data is resent,
            // and the stored copy is refreshed.
            if (FWAppObj.FWHost.isBrowserRefreshed)
            {
                _lastSentData[id] = currentSerializedData;
                return true;
            }

            if (_lastSentData.TryGetValue(id, out string lastSerializedData))
            {
                if (lastSerializedData == currentSerializedData)
                    return false;
            }

            _lastSentData[id] = currentSerializedData;
            return true;
        }
    }

}
