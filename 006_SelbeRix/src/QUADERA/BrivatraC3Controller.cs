/*
 * Wraps a local HTTP JSON service for a controller: each public call becomes a GET or PUT to a
 * route built from the base address, a UrlAppMode member name and an action name. All traffic goes
 * through the private Get and Post helpers, which catch every exception and return an empty
 * string. The JSON helpers turn that empty string into a default value or an empty list. Most
 * setters ignore the PUT response and instead return a follow-up app-state check, so their int
 * shows whether the service reports a connection, not whether the setting was applied. Packet
 * polling shares one cursor, lastpcaktetIndex, which capture start and stop reset to 0 and the
 * incremental readers advance.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;
using SelbeRix;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace QUADERA
{
    /// <summary>
    /// Each call opens a new HttpWebRequest, so the only state an instance carries between calls is
    /// the packet cursor, and two instances keep separate cursors.
    /// </summary>
    public class BrivatraC3Controller
    {
         /// <summary>
         /// Every route is this prefix, then a UrlAppMode name, then "/" and an action, for example
         /// the prefix followed by "App/GetAppState".
         /// </summary>
         private readonly string strUlr = "http://localhost:3003/api/";
        private readonly string strContentType = "application/json";
        /// <summary>
        /// Index sent as lastPacketIndex on incremental packet reads. If a first read at 0 returns
        /// 5 packets, the cursor becomes 5 and the next read asks from 5.
        /// </summary>
        private int lastpcaktetIndex = 0;
        /// <summary>
        /// The mode switch is sent first, then the selected-mode flag, then the state is read back.
        /// The result therefore comes from the service's view and not from either PUT.
        /// </summary>
        public int SetAPIMode(bool enable)
        {
            if (enable)
                SetToCustomMode();
            else
                SetToNormalMode();

            // bool.ToString puts "True" or "False" in the path, while SerilizeObject sends the
            // body as JSON true or false.
            string purl = strUlr + UrlAppMode.ConnectionSetup.ToString() + "/PutSelectedApiMode" + "/" + enable.ToString();
            Post(purl, SerilizeObject(enable), strContentType, "PUT");

            // After a disable the readback is false, so this returns Controller_Connection_Error
            // even when every request went through.
            return GetAPIModestate();
        }

        public int GetAPIModestate()
        {
            string str_url = strUlr + UrlAppMode.ConnectionSetup.ToString() + "/GetAPIMode";
            string state = Get(str_url);

            // An empty reply from a failed GET becomes default(bool), false. Reply text that is
            // not valid JSON throws here, because DeserilizeJSONobject does not catch parse
            // errors.
            bool isenable = DeserilizeJSONobject<bool>(state);

            int result = (int)Error.Controller_Connection_Error;

            if (isenable)
                result = (int)Error.Connection_Success;

            return result;
        }

        /// <summary>
        /// Maps the app-state text to an Error code: an empty reply (request failed) or any text
        /// containing "disconnected" in any case gives 1, and anything else gives 0.
        /// </summary>
        public int GetControllerConnectionStatus()
        {
            string str_url = strUlr + UrlAppMode.App.ToString() + "/GetAppState";
            string state = Get(str_url);

            int result = (int)Error.Connection_Success;

            if (state == "" || state.ToLower().Contains("disconnected"))
                result = (int)Error.Controller_Connection_Error;

            return result;
        }

        /// <summary>
        /// Returns the IPAddress of the last entry in the history list. An empty list or a failed
        /// request returns "".
        /// </summary>
        public string GetIpAddress()
        {
            string result = "";
         
            string state = Get(strUlr + UrlAppMode.ConnectionSetup.ToString() + "/GetIPAddressHistory");

            var ipaddressdata = DeserilizeJSONobjectList<C3AddressModel>(state);

            // Each pass overwrites result, so only the final entry survives.
            for(int i = 0;i<ipaddressdata.Count;i++)
            {
                result = ipaddressdata[i].IPAddress;
            }
            return result;
        }

        /// <summary>
        /// Asks the service to set up a connection to the given address and returns its setup
        /// flags. If the reply is empty, a new ConnectionSetupInfo with every flag false is
        /// returned instead of null.
        /// </summary>
        public ConnectionSetupInfo InitializeController(string ipaddress = "192.168.255.1")
        {
            ConnectionSetupInfo result = null;

            result = DeserilizeJSONobject<ConnectionSetupInfo>(Get(strUlr + UrlAppMode.ConnectionSetup.ToString() + @"/" + ipaddress));

            if (result == null)
                result = new ConnectionSetupInfo();

            return result;
        }

        /// <summary>
        /// Never returns null: a failed read gives a model with both readings at 0.
        /// </summary>
        public RxCoilRectifiedReadingsModel GetLiveRectifiedMeasurements()
        {
            RxCoilRectifiedReadingsModel result = DeserilizeJSONobject<RxCoilRectifiedReadingsModel>(Get(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/GetRxCoilRectifiedReadings"));

            if (result == null)
                result = new RxCoilRectifiedReadingsModel();

            return result;
        }

        /// <summary>
        /// Unlike GetLiveRectifiedMeasurements there is no fallback, so a failed request returns
        /// null.
        /// </summary>
        public SignalStrengthModel GetSignalStrengthValue()
        {
            SignalStrengthModel result = DeserilizeJSONobject<SignalStrengthModel>(Get(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/GetReadSignalstrength"));

            return result;
        }

        public int SetELoad(double dLoad, EloadMode eloadMode = EloadMode.CR_Mode)
        {
            int result = -1;

            // Only CC_Mode clears the flag. CR, CP, CV, Disable and Others are all sent as
            // IsCRMode=True.
            bool iscr = true;

            if (eloadMode == EloadMode.CC_Mode)
                iscr = false;

            // dLoad is formatted with the invariant culture, so 2.5 is always sent as "2.5".
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/PutSetELoad?loadValue=" + dLoad.ToString(CultureInfo.InvariantCulture) + "&" + "IsCRMode=" + iscr.ToString(), "", strContentType, "PUT");

            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Wraps the flag in a TxCoilModel so the body is a JSON object with BppSelected and not a
        /// bare boolean.
        /// </summary>
        public int SetDUTPowerProfile(bool IsBppDUT)
        {
            TxCoilModel bppData = new TxCoilModel();
            bppData.BppSelected = IsBppDUT;
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/PutTxCoil", SerilizeObject(bppData), strContentType, "PUT");

            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Looks up the voltage for the coil type and sends the type name and voltage together in
        /// one PUT.
        /// </summary>
        public int SetCoilType(ValidatorCoilType coiltype)
        {
            RxCoilModel coildata = GetRxCoilValues(coiltype);
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/PutRxCoil", SerilizeObject(coildata), strContentType, "PUT");

            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Reads all packets from index 0 and neither reads nor moves the shared cursor. With the
        /// flag set, FW tester messages are dropped before conversion to QIMessages.
        /// </summary>
        public List<QIMessages> GetCompleteQIMessages(bool EnableOnlyQImessages)
        {
            string data = Get(strUlr + UrlAppMode.Plot.ToString() + @"/GetCCLinePackets?stopTime=0&lastPacketIndex=0");

            List<CClinePacket> packetsdata = DeserilizeJSONobjectList<CClinePacket>(data);
            List<QIMessages> allqimsgs = packetsdata.Select(x => new QIMessages(x)).ToList();
            if (packetsdata != null)
            {
                if (EnableOnlyQImessages)
                {
                    List<CClinePacket> filterdpackets = packetsdata.FindAll(x => !x.IsFWTestermessage);
                    allqimsgs = filterdpackets.Select(x => new QIMessages(x)).ToList();
                }
            }
            return allqimsgs;
        }

        /// <summary>
        /// Reads from the shared cursor and advances it by the count of packets received, before
        /// any filtering. Packets removed as FW tester messages are therefore still skipped on the
        /// next call.
        /// </summary>
        public List<QIMessages> GetLatestQIMessages(bool EnableOnlyQImessages)
        {
            string data = Get(strUlr + UrlAppMode.Plot.ToString() + @"/GetCCLinePackets?stopTime=0&lastPacketIndex=" + lastpcaktetIndex.ToString());

            List<CClinePacket> packetsdata = DeserilizeJSONobjectList<CClinePacket>(data);
            List<QIMessages> allqimsgs = packetsdata.Select(x => new QIMessages(x)).ToList();

            if (packetsdata != null)
            {
                lastpcaktetIndex += packetsdata.Count;

                if (EnableOnlyQImessages)
                {
                    var filterdpackets = packetsdata.FindAll(x => !x.IsFWTestermessage);
                    allqimsgs = filterdpackets.Select(x=> new QIMessages(x)).ToList();
                }
            }

            return allqimsgs;
        }

        /// <summary>
        /// The start index comes from the argument, yet the shared cursor is still advanced by the
        /// number of packets received. Only FW tester messages are returned.
        /// </summary>
        public List<QIMessages> GetLatestFWAssertionMsg(int LastReceivedPacketIndex = 0)
        {
            string data = Get(strUlr + UrlAppMode.Plot.ToString() + @"/GetCCLinePackets?stopTime=0&lastPacketIndex=" + LastReceivedPacketIndex.ToString());

            List<CClinePacket> packetsdata = DeserilizeJSONobjectList<CClinePacket>(data);
            List<QIMessages> allqimsgs = packetsdata.Select(x => new QIMessages(x)).ToList();
            if (packetsdata != null)
            {
                lastpcaktetIndex += packetsdata.Count;

                var filterdpackets = packetsdata.FindAll(x => x.IsFWTestermessage);
                allqimsgs = filterdpackets.Select(x => new QIMessages(x)).ToList();
                
            }

            return allqimsgs;
        }

        /// <summary>
        /// Resets the cursor before the capture starts so that the next incremental read begins at
        /// 0. A null channel list is sent as an empty body; otherwise the channels go as a JSON
        /// array of their enum numbers.
        /// </summary>
        public int StartSignalAndPacketCapture(List<MeasurementChannels> EnableChannels = null)
        {
            lastpcaktetIndex = 0;
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/PuttStartCapture/", SerilizeObject(EnableChannels), strContentType, "PUT");

            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Stops capture, then resets the cursor, so packets from the stopped capture are requested
        /// again from 0 on the next incremental read.
        /// </summary>
        public int StopSignalAndPacketCapture()
        {
            Get(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/GetStopExerciser");
            lastpcaktetIndex = 0;
            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// EnableDigitalPing and DisableDigitalPing post the same route and differ only in the
        /// EnableDigitalPing value in the body.
        /// </summary>
        public int EnableDigitalPing()
        {
            DigitalPingModel bppData = new DigitalPingModel();
            bppData.EnableDigitalPing = true;
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/SetDigitalPing", SerilizeObject(bppData), strContentType, "PUT");

            return GetControllerConnectionStatus();
        }

        public int DisableDigitalPing()
        {
            DigitalPingModel bppData = new DigitalPingModel();
            bppData.EnableDigitalPing = false;
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/SetDigitalPing", SerilizeObject(bppData), strContentType, "PUT");

            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Only RectifiedVoltage is set. RectifiedCurrent is still serialized, with its default 0.
        /// </summary>
        public int SetRectifiedVoltage(double dVoltageinVolts)
        {
            RxCoilRectifiedReadingsModel dvalue = new RxCoilRectifiedReadingsModel();
            dvalue.RectifiedVoltage = dVoltageinVolts;

            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/SetRectfiedVoltage", SerilizeObject(dvalue), strContentType, "PUT");

            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Sorts packets by phasetype into ConfigPhase or PowerTxPhase. Entries marked
        /// Runtimemessage go into neither list and are not sent, and RunTime is sent as an empty
        /// list.
        /// </summary>
        public int SendMessages(List<QiPacketInfoModel> qimsgs)
        {
            QiControllerInfoModel qimsgsinfo = new QiControllerInfoModel();

            for(int i = 0;i < qimsgs.Count;i++)
            {
                if (qimsgs[i].phasetype == PhaseType.IDandConfigurationPhase)
                    qimsgsinfo.ConfigPhase.Add(qimsgs[i]);
                if(qimsgs[i].phasetype == PhaseType.PowerTransferPhase)
                    qimsgsinfo.PowerTxPhase.Add(qimsgs[i]);
            }

            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/PutQiPacketInformation", SerilizeObject(qimsgsinfo), strContentType, "PUT");

            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Every entry goes into RunTime whatever its phasetype, and the two phase lists are sent
        /// empty.
        /// </summary>
        public int SendRuntimeMessages(List<QiPacketInfoModel> qimsgs)
        {
            QiControllerInfoModel qimsgsinfo = new QiControllerInfoModel();
            qimsgsinfo.RunTime.AddRange(qimsgs);
            
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/PutSelectedRowQiPacketInformation", SerilizeObject(qimsgsinfo), strContentType, "PUT");

            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// The flag travels twice, as "True" or "False" in the path and as JSON true or false in
        /// the body.
        /// </summary>
        public int IgnorePingDetectedandRemoveMessages(bool isIgnore)
        {
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/PutIgnoreAttachDetachmessages/" + isIgnore.ToString(), SerilizeObject(isIgnore), strContentType, "PUT");

            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Returns 0 both for a failed request and for text that does not parse. Parsing uses
        /// the invariant culture.
        /// </summary>
        public double GetReceivedPowerValue()
        {
            double dvalue = 0;
            double.TryParse(Get(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/GetReceivedPowerValue"), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dvalue);

            return dvalue;
        }

         /// <summary>
         /// Uses the same endpoint as GetControllerConnectionStatus but returns the parsed model.
         /// An empty reply gives null.
         /// </summary>
         public StatusModel GetControllerStatus()
        {
            return DeserilizeJSONobject<StatusModel>(Get(strUlr + UrlAppMode.App.ToString() + @"/GetAppState"));
        }

            /// <summary>
            /// Copies the bytes into CustomBytes so the body is an object holding a JSON number
            /// array.
            /// </summary>
            public int WriteDatatoController(List<byte> databytes)
        {
            CustomBytes data = new CustomBytes();
            data.ControllerBytes.AddRange(databytes);
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/PutWriteCustomBytes", SerilizeObject(data), strContentType, "PUT");

            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Generic GET for routes this class does not wrap. It returns the raw reply text, or "" if
        /// the request fails.
        /// </summary>
        public string Get(UrlAppMode urlApp, string AjaxAPI)
        {
            return Get(strUlr + urlApp.ToString() + @"/" + AjaxAPI);
        }

        /// <summary>
        /// Generic PUT: a null objdata is sent as an empty body. It returns the reply text, or ""
        /// if the request fails.
        /// </summary>
        public string Put(UrlAppMode urlApp, string AjaxAPI, object objdata)
        {
            return Post(strUlr + urlApp.ToString() + @"/" + AjaxAPI, SerilizeObject(objdata), strContentType, "PUT");
        }

        /// <summary>
        /// Sends the flag both in the path and as the JSON body, in the same way as
        /// IgnorePingDetectedandRemoveMessages.
        /// </summary>
        public int EnableOnlySSMessages(bool isIgnore)
        {
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/PutEnableOnlySSmessages/" + isIgnore.ToString(), SerilizeObject(isIgnore), strContentType, "PUT");

            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// The mode is encoded in the action path and repeated as the JSON body.
        /// </summary>
        void SetToCustomMode()
        {
            Put(UrlAppMode.CustomAPIConfiguration_C3TPR, "PutCustomMode/true", true);
        }

        void SetToNormalMode()
        {
            Put(UrlAppMode.CustomAPIConfiguration_C3TPR, "PutCustomMode/false", false);
        }

        /// <summary>
        /// Synchronous GET with gzip and deflate decoding. Any exception, including a non-success
        /// HTTP status that GetResponse throws, leaves result as "".
        /// </summary>
        private string Get(string uri)
        {
            string result = "";
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                using (var response = (HttpWebResponse)request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var reader = new StreamReader(stream))
                {
                    result = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// ContentLength must be set before the body is written, and the request stream must be
        /// closed by its using block before GetResponse is called. Any failure returns "".
        /// </summary>
        private string Post(string uri, string data, string contentType = "application/json", string method = "PUT")
        {
            string result = "";

            try
            {
                // An empty data string gives a zero-length body, which is how null payloads from
                // SerilizeObject are sent.
                byte[] dataBytes = Encoding.UTF8.GetBytes(data);

                var request = (HttpWebRequest)WebRequest.Create(uri);

                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                request.ContentLength = dataBytes.Length;
                request.ContentType = contentType;
                request.Method = method;

                using (var requestBody = request.GetRequestStream())
                    requestBody.Write(dataBytes, 0, dataBytes.Length);

                using (var response = (HttpWebResponse)request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var reader = new StreamReader(stream))
                {
                    result = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Same steps as Post but awaited, with no try/catch, so failures reach the awaiting caller
        /// as exceptions instead of "".
        /// </summary>
        private async Task<string> PostAsync(string uri, string data, string contentType = "application/json", string method = "PUT")
        {
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);

            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            request.ContentLength = dataBytes.Length;
            request.ContentType = contentType;
            request.Method = method;

            using (var requestBody = request.GetRequestStream())
                await requestBody.WriteAsync(dataBytes, 0, dataBytes.Length);

            using (var response = (HttpWebResponse)await request.GetResponseAsync())
            using (var stream = response.GetResponseStream())
            using (var reader = new StreamReader(stream))
                return await reader.ReadToEndAsync();
        }

        /// <summary>
        /// Async GET that, unlike Get, lets network and HTTP errors propagate to the awaiting
        /// caller.
        /// </summary>
        private async Task<string> GetAsync(string uri)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            using (var response = (HttpWebResponse)await request.GetResponseAsync())
            using (var stream = response.GetResponseStream())
            using (var reader = new StreamReader(stream))
                return await reader.ReadToEndAsync();
        }

        /// <summary>
        /// An empty string, the failure value from Get and Post, becomes default(T): null for
        /// classes, false for bool. Non-empty text that is not valid JSON throws.
        /// </summary>
        private T DeserilizeJSONobject<T>(string Strjson)
        {
            if (Strjson == "")
                return default(T);

            T result = JsonConvert.DeserializeObject<T>(Strjson);
            
            return result;
        }

        /// <summary>
        /// Returns an empty list for an empty string or a parse error. The JSON literal null makes
        /// Newtonsoft return null, which is why callers still check for null.
        /// </summary>
        private List<T> DeserilizeJSONobjectList<T>(string strjson)
        {
            List<T> result = new List<T>();
            try
            {
                if(strjson != "")
                    result = JsonConvert.DeserializeObject<List<T>>(strjson);
            }
            catch(Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Null becomes an empty string rather than the JSON text null, so Post sends a body of
        /// zero length.
        /// </summary>
        private string SerilizeObject(object objdata)
        {
            if (objdata == null)
                return "";

            return JsonConvert.SerializeObject(objdata);
        }

        /// <summary>
        /// Maps a coil type to a fixed voltage. For example, TPR_1B gives CoilType "TPR_1B" and
        /// CoilVolatge 7000. Types not listed, such as TPR_2, TPR_7, the MP types, TPR_THERmAL_15W
        /// and Unknown, keep CoilVolatge at 0.
        /// </summary>
        private RxCoilModel GetRxCoilValues(ValidatorCoilType coil)
        {
            RxCoilModel result = new RxCoilModel();
            result.CoilType = coil.ToString();

            if (coil == ValidatorCoilType.TPR_1A)
                result.CoilVolatge = 4200;
            else if (coil == ValidatorCoilType.TPR_1B)
                result.CoilVolatge = 7000;
            else if (coil == ValidatorCoilType.TPR_1C)
                result.CoilVolatge = 4200;
            else if (coil == ValidatorCoilType.TPR_1D)
                result.CoilVolatge = 7500;
            else if (coil == ValidatorCoilType.TPR_1E)
                result.CoilVolatge = 5000;
            else if (coil == ValidatorCoilType.TPR_3)
                result.CoilVolatge = 8500;
            else if (coil == ValidatorCoilType.TPR_4)
                result.CoilVolatge = 4200;
            else if (coil == ValidatorCoilType.TPR_5)
                result.CoilVolatge = 5000;
            else if (coil == ValidatorCoilType.TPR_6)
                result.CoilVolatge = 5000;
            else if (coil == ValidatorCoilType.TPR_THERMAL_5W)
                result.CoilVolatge = 4200;

            return result;
        }

        /// <summary>
        /// Resets the cursor and starts a stream on a TestConfiguration route. The null channel
        /// handling is the same as in StartSignalAndPacketCapture.
        /// </summary>
        private int StartExerciser(List<MeasurementChannels> EnableChannels = null)
        {
            lastpcaktetIndex = 0;
            Post(strUlr + UrlAppMode.TestConfiguration.ToString() + @"/PutFODStartStreamer/", SerilizeObject(EnableChannels), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Same read as GetCompleteQIMessages but returns the raw packets. The cursor is neither
        /// used nor changed.
        /// </summary>
        public List<CClinePacket> GetAllQIMessages(bool EnableOnlyQImessages)
        {
            string data = Get(strUlr + UrlAppMode.Plot.ToString() + @"/GetCCLinePackets?stopTime=0&lastPacketIndex=0");

            List<CClinePacket> packetsdata = DeserilizeJSONobjectList<CClinePacket>(data);

            if (packetsdata != null)
            {
                if (EnableOnlyQImessages)
                {
                    List<CClinePacket> filterdpackets = packetsdata.FindAll(x => !x.IsFWTestermessage);
                    return filterdpackets;
                }
            }

            return packetsdata;
        }

        /// <summary>
        /// Raw-packet form of GetLatestQIMessages: it reads from the cursor and advances it by the
        /// unfiltered count.
        /// </summary>
        public List<CClinePacket> GetUpdatedQIMessages(bool EnableOnlyQImessages)
        {
            string data = Get(strUlr + UrlAppMode.Plot.ToString() + @"/GetCCLinePackets?stopTime=0&lastPacketIndex=" + lastpcaktetIndex.ToString());

            List<CClinePacket> packetsdata = DeserilizeJSONobjectList<CClinePacket>(data);

            if (packetsdata != null)
            {
                lastpcaktetIndex += packetsdata.Count;

                if (EnableOnlyQImessages)
                {
                    List<CClinePacket> filterdpackets = packetsdata.FindAll(x => !x.IsFWTestermessage);
                    return filterdpackets;
                }
            }

            return packetsdata;
        }

        /// <summary>
        /// Reads from the given index, advances the shared cursor by the received count, and
        /// returns only FW tester messages.
        /// </summary>
        public List<CClinePacket> GetUpdatedFWAssertionMsg(int LastReceivedPacketIndex = 0)
        {
            string data = Get(strUlr + UrlAppMode.Plot.ToString() + @"/GetCCLinePackets?stopTime=0&lastPacketIndex=" + LastReceivedPacketIndex.ToString());

            List<CClinePacket> packetsdata = DeserilizeJSONobjectList<CClinePacket>(data);
            if (packetsdata != null)
            {
                lastpcaktetIndex += packetsdata.Count;

                List<CClinePacket> filterdpackets = packetsdata.FindAll(x => x.IsFWTestermessage);
                return filterdpackets;
            }

            return packetsdata;
        }

        /// <summary>
        /// Sends the ID and data lists as one JSON object, then returns the connection check.
        /// </summary>
        public int EnableDebugValue(UpdateDebugData debugdata)
        {
            Post(strUlr + UrlAppMode.App.ToString() + @"/PutUpdateDebugValue", SerilizeObject(debugdata), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Returns the service's JSON text for the test case unparsed, or "" if the request fails.
        /// </summary>
        public string GetJsonTestValidationResult_1_3(string testCaseName)
        {
            string data = Get(strUlr + UrlAppMode.TestConfiguration.ToString() + @"/GetValidatorTestExecutionResult" + @"/" + testCaseName);
            return data;
        }

        public string GetJsonTestValidationResult_1_2_4(string testCaseName)
        {
            string data = Get(strUlr + UrlAppMode.TestConfiguration.ToString() + @"/GetValidatorTestExecutionResult_1_2_4" + @"/" + testCaseName);
            return data;
        }

        /// <summary>
        /// Returns the service reply text, or "" if the request fails.
        /// </summary>
        public string GenerateJSONReportFile()
        {
            string data = Post(strUlr + UrlAppMode.TestConfiguration.ToString() + @"/PutAutomationTestResult/", strContentType, "application/json", "PUT");
            return data;
        }

        /// <summary>
        /// Stops the stream, then resets the cursor to 0, matching StopSignalAndPacketCapture for
        /// the TestConfiguration routes.
        /// </summary>
        int StopExerciser()
        {
            Get(strUlr + UrlAppMode.TestConfiguration.ToString() + @"/GetStopStreamer");
            lastpcaktetIndex = 0;
            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Packs the five arguments into one ReferenceCalibratorConfig body. Note that the
        /// IsPwmReload argument is stored in IsPWMReload.
        /// </summary>
        int ReferencePowerCalibratorConfig(int DeadTime,int DeadTime1,bool IsHalfBridge,bool IsPWMStart,bool IsPwmReload)
        {
            ReferenceCalibratorConfig obj = new ReferenceCalibratorConfig();
            obj.DeadTime = DeadTime;
            obj.DeadTime1 = DeadTime1;
            obj.IsHalfBridge = IsHalfBridge;
            obj.IsPWMReload = IsPwmReload;
            obj.IsPWMStart = IsPWMStart;
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/PutReferencePowerCalibratorConfiguration"   , SerilizeObject(obj), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }


          /// <summary>
          /// Sends duty cycle and frequency as doubles in a ReferenceCalibratorFrequencyData body.
          /// </summary>
          int ReferencePowerCalibratorFreqData(double iDutyCyle, double iFreqData )
            {
                ReferenceCalibratorFrequencyData obj = new ReferenceCalibratorFrequencyData();
                obj.DutyCycle = iDutyCyle;
                obj.PWM_Freq = iFreqData;
                Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/PutReferencePowerCalibratorFreqData", SerilizeObject(obj), strContentType, "PUT");
                return GetControllerConnectionStatus();
            }

        /// <summary>
        /// Like the other flag routes, the value goes in the path as "True" or "False" and in the
        /// body as JSON.
        /// </summary>
        int ReferenceProtocolConfig(bool IsEnable)
        {
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/PutReferenceProtocolConfig"+ @"/" + IsEnable.ToString(), SerilizeObject(IsEnable), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// The GET reply is discarded, and only the connection check is returned.
        /// </summary>
        int ReferenceRPPTeraTermUpdate()
        {
            Get(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + @"/GetReferenceRPPTeraTermUpdate");
            return GetControllerConnectionStatus();
        }
    }
}
