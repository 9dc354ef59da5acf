/*
 * DeepCopy clones an object by serializing it to JSON and reading it back as T, so only state that
 * survives the JSON round trip is copied.
 */
using JSONMapperEngine;

namespace QiDataResultsModel.UIModels
{
    public static class ExtensionMethods
    {
        public static T DeepCopy<T>(this T self)
        {
            var serialize = JSONSerializer.Serialize(self.GetType(), self);
            var deSeralizeResult = JSONSerializer.DeserializeUsingJSONConvert(serialize, typeof(T));
            return (T)deSeralizeResult;
        }
    }
}
