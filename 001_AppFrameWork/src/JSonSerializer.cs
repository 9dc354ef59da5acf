/*
 * Converts objects to and from UTF-8 JSON strings with DataContractJsonSerializer, and saves
 * objects to disk with BinaryFormatter. The file save writes to a temporary file first and then
 * swaps it in. Failures in the file save and in JSON reading are logged and swallowed, while
 * Serialize lets exceptions propagate.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Text;

namespace AppFrameWork
{
    public static class JSONSerializer
    {
        /// <summary>
        /// Uses the runtime type, so a derived object is written with its own contract. A null
        /// argument throws at GetType.
        /// </summary>
        public static string Serialize(Object oObject)
        {
            DataContractJsonSerializer js = new DataContractJsonSerializer(oObject.GetType());
            using (MemoryStream stream = new MemoryStream())
            {
                js.WriteObject(stream, oObject);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// With an empty path it does nothing. For "cfg.bin" it writes "cfg.bin.tmp", then replaces
        /// the old file without keeping a backup, or moves the temp file into place when there is
        /// no old file. A failed write leaves the existing file unchanged.
        /// </summary>
        public static void SerializeInBin(Object oObject, string Filepath = "")
        {
            try
            {
                if (!string.IsNullOrEmpty(Filepath))
                {
                    string tempPath = Filepath + ".tmp";
                    BinaryFormatter formatter = new BinaryFormatter();
                    using (System.IO.Stream stream = new System.IO.FileStream(tempPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                    {
                        formatter.Serialize(stream, oObject);
                        stream.Flush();
                    }
                    if (File.Exists(Filepath))
                        File.Replace(tempPath, Filepath, null);
                    else
                        File.Move(tempPath, Filepath);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
            }
        }

        /// <summary>
        /// Writes the string's UTF-8 bytes into a stream and rewinds it before reading. Any error
        /// returns null, the same result as JSON null.
        /// </summary>
        public static Object Deserialize(Type oType, string strRecieve)
        {
            try
            {
                DataContractJsonSerializer js = new DataContractJsonSerializer(oType);
                using (MemoryStream ms = new MemoryStream())
                {
                    byte[] sERecieve = System.Text.UTF8Encoding.UTF8.GetBytes(strRecieve);

                    ms.Write(sERecieve, 0, sERecieve.Length);
                    ms.Position = 0;
                    var o = js.ReadObject(ms);
                    return o;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return null;
        }
    }
}
