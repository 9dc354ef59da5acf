/*
 * Stores retained UI values keyed by RetainedProps and pushes this whole model to the framework
 * property bag whenever an entry is added or its value differs. The dictionary starts with
 * DownloadGProjIsChecked set to false.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataResultsModel.UIModels
{
    public class ExerciserRetainValueModel
    {
        public Dictionary<RetainedProps, object> ExerciserRetainValues;
        public ExerciserRetainValueModel()
        {
            ExerciserRetainValues = new Dictionary<RetainedProps, object>
            {
                { RetainedProps.DownloadGProjIsChecked, false }
            };
        }
        /// <summary>
        /// A new key is added and pushed. An existing key is overwritten and pushed only when the
        /// != check reports a change. Any exception, including one from the push, is logged and not
        /// rethrown.
        /// </summary>
        public void updateKey_Value(RetainedProps key, dynamic value)
        {
            try
            {
                if (ExerciserRetainValues.TryGetValue(key, out object GetvalueIfAval))
                {
                    if (GetvalueIfAval != value)
                    {
                        ExerciserRetainValues[key] = value;
                        FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.RetainValues, this);//push to frame work
                    }

                }
                else
                {
                    ExerciserRetainValues.Add(key, value);
                    FWAppObj.FWHost.PropertyBag.UpdateProperty(PropertyItem.RetainValues, this);//push to frame work
                }

            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "updateKey_Value => retain proprety method");
            }
        }
    }
}
