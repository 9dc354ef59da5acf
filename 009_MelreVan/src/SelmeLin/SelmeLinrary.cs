/*
 * Wraps a local HTTP JSON service as synchronous calls. Each public method builds a URL from the
 * base address, a UrlAppMode name as the controller segment and an action path, then sends a GET
 * or a JSON-bodied PUT through the private Get and Post helpers. Responses become model types
 * through Newtonsoft.Json, and a network failure becomes an empty string, which the deserializers
 * map to default values or empty lists. Most commands end by calling
 * GetControllerConnectionStatus, so their int result is 0 when the service reports a connected
 * state and 1 otherwise. The lastpcaktetIndex field is a shared read cursor: capture start and
 * stop reset it to 0, and the incremental packet readers advance it by the number of packets
 * fetched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.IO;
using MelreVan;

namespace SelmeLin
{
    /// <summary>
    /// Holds no open connection; Get and Post create a new HttpWebRequest per call, so the only
    /// state kept between calls is the packet cursor.
    /// </summary>
    public class SelmeLinrary
    {
        /// <summary>
        /// Base address that every endpoint URL starts with; the controller segment is a UrlAppMode
        /// name, e.g. base + "App" + "/GetAppState".
        /// </summary>
        readonly string strUlr = "http://localhost:2002/api/";
        readonly string strContentType = "application/json";
        /// <summary>
        /// Number of packets already read in the current capture, sent as lastPacketIndex so the
        /// service returns only newer packets. Reset to 0 by StartSignalAndPacketCapture,
        /// StopSignalAndPacketCapture, StartExerciser and StopExerciser.
        /// </summary>
        private int lastpcaktetIndex = 0;

        /// <summary>
        /// Switches custom mode first, then records the selected API mode, then reads the mode
        /// back. The result therefore reflects what the service reports rather than the argument: 0
        /// when API mode is on, 1 when it is off or the read fails.
        /// </summary>
        public int SetAPIMode(bool enable)
        {
            if (enable)
                SetToCustomMode();
            else
                SetToNormalMode();
            // The flag travels twice: in the path as bool.ToString text such as True, and in the
            // body as the JSON literal true or false.
            Post(strUlr + UrlAppMode.ConnectionSetup.ToString() + "/PutSelectedApiMode/" + enable.ToString(), SerilizeObject(enable), strContentType, "PUT");
            return GetAPIModestate();
        }
        public int GetAPIModestate()
        {
            // An empty response deserializes to false, so an unreachable service counts as API
            // mode off.
            bool APImode = DeserilizeJSONobject<bool>(Get(strUlr + UrlAppMode.ConnectionSetup.ToString() + "/GetAPIMode"));
            int modestatus = 1;
            if (APImode)
                modestatus = 0;
            return modestatus;
        }

        /// <summary>
        /// Returns 1 when the GET fails and yields an empty string, or when the state text contains
        /// "disconnected" in any letter case; otherwise 0. A body reading "Connected" gives 0.
        /// </summary>
        public int GetControllerConnectionStatus()
        {
            string status = Get(strUlr + UrlAppMode.App.ToString() + "/GetAppState");
            int isconnected = 0;
            if (status == "" || status.ToLower().Contains("disconnected"))
                isconnected = 1;
            return isconnected;
        }

        /// <summary>
        /// Each pass overwrites the result, so the method returns the IPAddress of the last history
        /// entry; an empty history or a failed request gives an empty string.
        /// </summary>
        public string GetIpAddress()
        {
            string strIpAddress = "";
            string strIpList = Get(strUlr + UrlAppMode.ConnectionSetup.ToString() + "/GetIPAddressHistory");
            var ipaddresslist = DeserilizeJSONobjectList<C3AddressModel>(strIpList);
            for (int i = 0; i < ipaddresslist.Count; i++)
            {
                strIpAddress = ipaddresslist[i].IPAddress;
            }

            return strIpAddress;
        }

        /// <summary>
        /// The address is sent as the last path segment of a ConnectionSetup GET. An empty response
        /// yields a fresh ConnectionSetupInfo, so the return value is not null.
        /// </summary>
        public ConnectionSetupInfo InitializeController(string ipaddress = "192.168.255.1")
        {
            ConnectionSetupInfo sethubipinfo = null;

            sethubipinfo = DeserilizeJSONobject<ConnectionSetupInfo>(Get(strUlr + UrlAppMode.ConnectionSetup.ToString() + "/" + ipaddress));
            if (sethubipinfo == null)
                sethubipinfo = new ConnectionSetupInfo();

            return sethubipinfo;
        }

        /// <summary>
        /// Returns null when the request fails, since an empty body maps to default.
        /// </summary>
        public SignalStrengthModel GetSignalStrengthValue()
        {
            SignalStrengthModel signalstrength = DeserilizeJSONobject<SignalStrengthModel>(Get(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/GetReadSignalstrength"));
            return signalstrength;

        }
        /// <summary>
        /// SendMessages reads this same endpoint and indexes the map by the keys "128" and "360".
        /// </summary>
        public Dictionary<string, List<QiPacketInfoModel>> GetDefaultQiPckts()
        {
            var qipckts = DeserilizeJSONobject<Dictionary<string, List<QiPacketInfoModel>>>(Get(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/GetDefaultQiPackets"));
            return qipckts;
        }

        /// <summary>
        /// As with the other setters, the int comes from a separate connection check after the PUT.
        /// It reports link state, not whether the service accepted the values, and the PUT response
        /// is discarded.
        /// </summary>
        public int SetELoad(SetLoadValues setLoad)
        {
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/PutSetLoadValues", SerilizeObject(setLoad), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }
        /// <summary>
        /// Only BppSelected is set; the other TxCoilModel members keep whatever its constructor
        /// gives them.
        /// </summary>
        public int SetDUTPowerProfile(bool IsBppDUT)
        {
            TxCoilModel txCoilModel = new TxCoilModel();
            txCoilModel.BppSelected = IsBppDUT;
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/PutTxCoil", SerilizeObject(txCoilModel), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }
        /// <summary>
        /// The coil body comes from GetRxCoilValues, which adds a voltage only for MPP_TPR1.
        /// </summary>
        public int SetCoilType(ValidatorCoilType coiltype)
        {
            RxCoilModel coilvalues = GetRxCoilValues(coiltype);
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/PutRxCoil", SerilizeObject(coilvalues), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }
        /// <summary>
        /// Always asks from index 0 and leaves the shared cursor untouched, so repeated calls
        /// return the whole capture each time. With the filter on, only packets whose
        /// IsFWTestermessage is false are kept.
        /// </summary>
        public List<QIMessages> GetCompleteQIMessages(bool EnableOnlyQImessages)
        {
            string strgetPckts = Get(strUlr + UrlAppMode.Plot.ToString() + "/GetCCLinePackets?stopTime=0&lastPacketIndex=0");
            List<CClinePacket> CClinePacketdat = DeserilizeJSONobjectList<CClinePacket>(strgetPckts);
            List<QIMessages> qimsgs = CClinePacketdat.Select(x => new QIMessages(x)).ToList();
            if (CClinePacketdat != null)
            {
                if (EnableOnlyQImessages)
                {
                    var qipckts = CClinePacketdat.FindAll(x => x.IsFWTestermessage == false);
                    qimsgs = qipckts.Select(x => new QIMessages(x)).ToList();
                }
            }
            return qimsgs;
        }

        /// <summary>
        /// Reads from the shared cursor and advances it by every packet returned, including tester
        /// packets the filter removes, so the next call starts after them. Example: cursor 10, five
        /// packets returned, two of them tester messages: three are returned and the cursor becomes
        /// 15.
        /// </summary>
        public List<QIMessages> GetLatestQIMessages(bool EnableOnlyQImessages)
        {

            string strgetPckts = Get(strUlr + UrlAppMode.Plot.ToString() + "/GetCCLinePackets?stopTime=" + 0.ToString() + "&lastPacketIndex=" + lastpcaktetIndex.ToString());
            List<CClinePacket> CClinePacketdat = DeserilizeJSONobjectList<CClinePacket>(strgetPckts);
            List<QIMessages> qimsgs = CClinePacketdat.Select(x => new QIMessages(x)).ToList();
            if (CClinePacketdat != null)
            {
                lastpcaktetIndex = lastpcaktetIndex + CClinePacketdat.Count;
                if (EnableOnlyQImessages)
                {
                    var qipckts = CClinePacketdat.FindAll(x => x.IsFWTestermessage == false);
                    qimsgs = qipckts.Select(x => new QIMessages(x)).ToList();
                }
            }
            return qimsgs;
        }
        /// <summary>
        /// The request starts at the caller's index, but the shared cursor is still advanced by the
        /// packet count. This call therefore also moves the position used by GetLatestQIMessages
        /// and GetUpdatedQIMessages. Only packets flagged IsFWTestermessage are returned.
        /// </summary>
        public List<QIMessages> GetLatestFWAssertionMsg(int LastReceivedPacketIndex = 0)
        {

            string strgetPckts = Get(strUlr + UrlAppMode.Plot.ToString() + "/GetCCLinePackets?stopTime=" + 0.ToString() + "&lastPacketIndex=" + LastReceivedPacketIndex.ToString());
            List<CClinePacket> CClinePacketdat = DeserilizeJSONobjectList<CClinePacket>(strgetPckts);
            List<QIMessages> qimsgs = CClinePacketdat.Select(x => new QIMessages(x)).ToList();
            if (CClinePacketdat != null)
            {
                lastpcaktetIndex = lastpcaktetIndex + CClinePacketdat.Count;
                var qipckts = CClinePacketdat.FindAll(x => x.IsFWTestermessage == true);
                qimsgs = qipckts.Select(x => new QIMessages(x)).ToList();
            }
            return qimsgs;
        }
        /// <summary>
        /// Resets the cursor before starting, so later incremental reads begin at the new capture's
        /// first packet. A null channel list is serialized as an empty body.
        /// </summary>
        public int StartSignalAndPacketCapture(List<MeasurementChannels> EnableChannels = null)
        {
            lastpcaktetIndex = 0;
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/PuttStartCapture/", SerilizeObject(EnableChannels), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }
        /// <summary>
        /// The stop response is read but not used; the cursor is reset after the stop request.
        /// </summary>
        public int StopSignalAndPacketCapture()
        {
            string status = Get(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/GetStopExerciser");
            lastpcaktetIndex = 0;
            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Both ping methods PUT the same endpoint and differ only in the EnableDigitalPing flag.
        /// </summary>
        public int EnableDigitalPing()
        {
            DigitalPingModel digitalping = new DigitalPingModel();
            digitalping.EnableDigitalPing = true;
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/SetDigitalPing", SerilizeObject(digitalping), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }
        public int DisableDigitalPing()
        {
            DigitalPingModel digitalping = new DigitalPingModel();
            digitalping.EnableDigitalPing = false;
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/SetDigitalPing", SerilizeObject(digitalping), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }
        /// <summary>
        /// The voltage goes in the RectifiedVoltage member of the rectified-readings model; its
        /// other members keep their defaults.
        /// </summary>
        public int SetRectifiedVoltage(double dVoltageinVolts)
        {
            RxCoilRectifiedReadingsModel digitalping = new RxCoilRectifiedReadingsModel();
            digitalping.RectifiedVoltage = dVoltageinVolts;
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/SetRectfiedVoltage", SerilizeObject(digitalping), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Fetches the default packet table and splits the "128" and "360" lists into config, power
        /// transfer and negotiation phases by PacketPhase text. It then PUTs both groups in one
        /// MPPPacketInfoModel, 128 first, and drops packets with any other phase text. An empty
        /// response leaves qipckts null and a missing key throws KeyNotFoundException, so the
        /// method needs a reachable service that returns both keys.
        /// </summary>
        public int SendMessages()
        {
            var qipckts = DeserilizeJSONobject<Dictionary<string, List<QiPacketInfoModel>>>(Get(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/GetDefaultQiPackets"));
            var qiphase128 = qipckts["128"];
            var qiphase360 = qipckts["360"];
            QiControllerInfoModel info128 = new QiControllerInfoModel();
            QiControllerInfoModel info360 = new QiControllerInfoModel();
            MPPPacketInfoModel mPPPacket128 = new MPPPacketInfoModel();
            MPPPacketInfoModel mPPPacket360 = new MPPPacketInfoModel();
            // Equals is exact and case-sensitive, so phase names must match these strings
            // character for character.
            info128.ConfigPhase.AddRange(qiphase128.Where(x => x.PacketPhase.Equals("ID/Config Phase")));
            info128.PowerTxPhase.AddRange(qiphase128.Where(x => x.PacketPhase.Equals("Power Tx Phase")));
            info128.negotiationPhase.AddRange(qiphase128.Where(x => x.PacketPhase.Equals("Negotiation Phase")));
            mPPPacket128.data.Add(info128);
            info360.ConfigPhase.AddRange(qiphase360.Where(x => x.PacketPhase.Equals("ID/Config Phase")));
            info360.PowerTxPhase.AddRange(qiphase360.Where(x => x.PacketPhase.Equals("Power Tx Phase")));
            info360.negotiationPhase.AddRange(qiphase360.Where(x => x.PacketPhase.Equals("Negotiation Phase")));
            // The 360 group goes into the same data list as the 128 group, so the body carries two
            // entries in that order.
            mPPPacket128.data.Add(info360);
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/PutQiPacketInformation", SerilizeObject(mPPPacket128), strContentType, "PUT");

            return GetControllerConnectionStatus();
        }
        /// <summary>
        /// A failed read returns a new, default-valued model instead of null.
        /// </summary>
        public RxCoilRectifiedReadingsModel GetLiveRectifiedMeasurements()
        {
            /*Dut Measurements*/
            RxCoilRectifiedReadingsModel coilmeasurements = DeserilizeJSONobject<RxCoilRectifiedReadingsModel>(Get(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/GetRxCoilRectifiedReadings"));
            if (coilmeasurements == null)
                coilmeasurements = new RxCoilRectifiedReadingsModel();
            return coilmeasurements;
        }
        /// <summary>
        /// Fills only the RunTime list with the given packets; the other phase lists are sent as
        /// the model's defaults.
        /// </summary>
        public int SendRuntimeMessages(List<QiPacketInfoModel> qimsgs)
        {
            QiControllerInfoModel info128 = new QiControllerInfoModel();
            info128.RunTime.AddRange(qimsgs);
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/PutSelectedRowQiPacketInformation", SerilizeObject(info128), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }
        /// <summary>
        /// The flag goes in both path and body, as in SetAPIMode.
        /// </summary>
        public int IgnorePingDetectedandRemoveMessages(bool isIgnore)
        {
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/PutIgnoreAttachDetachmessages/" + isIgnore.ToString(), SerilizeObject(isIgnore), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }
        /// <summary>
        /// When the body is empty or not a number, TryParse leaves receivedpower at 0, so 0 also
        /// stands for a failed read. "12.5" gives 12.5, and "1,234.5" gives 1234.5 because of
        /// AllowThousands.
        /// </summary>
        public double GetReceivedPowerValue()
        {
            // Parsing uses the invariant culture, as the back end writes the value.
            double receivedpower;
            double.TryParse(Get(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/GetReceivedPowerValue"), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out receivedpower);
            return receivedpower;
        }
        /// <summary>
        /// Reads the same GetAppState endpoint as GetControllerConnectionStatus but deserializes
        /// it; returns null when the request fails.
        /// </summary>
        public StatusModel GetControllerStatus()
        {
            var controllerStatus = DeserilizeJSONobject<StatusModel>(Get(strUlr + UrlAppMode.App.ToString() + "/GetAppState"));
            return controllerStatus;
        }

        /// <summary>
        /// Wraps the raw bytes, in order, in CustomBytes.ControllerBytes and PUTs them as JSON.
        /// </summary>
        int WriteDatatoController(List<byte> databytes)
        {
            CustomBytes customBytes = new CustomBytes();
            customBytes.ControllerBytes.AddRange(databytes);
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/PutWriteCustomBytes", SerilizeObject(customBytes), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }
        public int EnableOnlySSMessages(bool isIgnore)
        {
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_MPPTPR.ToString() + "/PutEnableOnlySSmessages/" + isIgnore.ToString(), SerilizeObject(isIgnore), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }

        #region Extra Methods
        /// <summary>
        /// Generic PUT for endpoints without a dedicated method. AjaxAPI follows the controller
        /// segment and may carry path parameters, as SetToCustomMode shows. Returns the response
        /// body, or an empty string on any failure.
        /// </summary>
        public string Put(UrlAppMode urlApp, string AjaxAPI, object objdata)
        {
            return Post(strUlr + urlApp.ToString() + "/" + AjaxAPI, SerilizeObject(objdata), strContentType, "PUT");
        }
        #endregion

        #region private methods
        /// <summary>
        /// Both mode helpers ignore the response body.
        /// </summary>
        void SetToCustomMode()
        {
            Put(UrlAppMode.CustomAPIConfiguration_MPPTPR, "PutCustomMode/true", true);
        }
        void SetToNormalMode()
        {
            Put(UrlAppMode.CustomAPIConfiguration_MPPTPR, "PutCustomMode/false", false);
        }
        /// <summary>
        /// Any exception is swallowed and yields an empty string, which callers treat as no data.
        /// This covers a bad URI, a refused connection, a read error, or a non-success status,
        /// which GetResponse raises as a WebException.
        /// </summary>
        string Get(string uri)
        {
            string htmlcode = "";
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    htmlcode = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {

            }
            return htmlcode;
        }

        /// <summary>
        /// The body is UTF-8 encoded, and length, type and method are set before GetRequestStream,
        /// because HttpWebRequest rejects such changes once the request stream is opened. Errors
        /// are swallowed as in Get, so an empty return can mean failure or an empty reply.
        /// </summary>
        string Post(string uri, string data, string contentType = "application/json", string method = "PUT")
        {
            string htmlcode = "";
            try
            {
                byte[] dataBytes = Encoding.UTF8.GetBytes(data);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                request.ContentLength = dataBytes.Length;
                request.ContentType = contentType;
                request.Method = method;

                using (Stream requestBody = request.GetRequestStream())
                {
                    requestBody.Write(dataBytes, 0, dataBytes.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    htmlcode = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {

            }
            return htmlcode;
        }

        /// <summary>
        /// Sends the same request as Post but awaits it and has no catch, so network and HTTP
        /// errors reach the awaiting caller as exceptions.
        /// </summary>
        async Task<string> PostAsync(string uri, string data, string contentType = "application/json", string method = "PUT")
        {
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            request.ContentLength = dataBytes.Length;
            request.ContentType = contentType;
            request.Method = method;

            using (Stream requestBody = request.GetRequestStream())
            {
                await requestBody.WriteAsync(dataBytes, 0, dataBytes.Length);
            }

            using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync())
            using (Stream stream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync();
            }
        }
        /// <summary>
        /// Async counterpart of Get; exceptions propagate instead of becoming an empty string.
        /// </summary>
        async Task<string> GetAsync(string uri)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            using (HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync())
            using (Stream stream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync();
            }
        }

        /// <summary>
        /// Only the exact empty string maps to default(T), which is null for classes and false for
        /// bool. Any other text goes to JsonConvert without a catch, so a body that is not valid
        /// JSON for T throws here.
        /// </summary>
        T DeserilizeJSONobject<T>(string Strjson)
        {
            if (Strjson == "")
                return default(T);
            else
            {
                T chartpackets = JsonConvert.DeserializeObject<T>(Strjson);
                return chartpackets;
            }
        }
        /// <summary>
        /// Starts from an empty list and keeps it when the text is empty or parsing throws, so
        /// empty text and parse errors both return an empty list.
        /// </summary>
        List<T> DeserilizeJSONobjectList<T>(string strjson)
        {
            List<T> chartpackets = new List<T>();
            try
            {
                if (strjson != "")
                    chartpackets = JsonConvert.DeserializeObject<List<T>>(strjson);
            }
            catch (Exception)
            {
            }
            return chartpackets;
        }
        /// <summary>
        /// Null becomes an empty string rather than the JSON literal null, so Post then sends a
        /// zero-length body.
        /// </summary>
        string SerilizeObject(object objdata)
        {
            if (objdata == null)
                return "";
            else
                return JsonConvert.SerializeObject(objdata);
        }
        /// <summary>
        /// CoilType holds the enum member name. CoilVolatge is set to 4200 only for MPP_TPR1; other
        /// coils keep the model's default.
        /// </summary>
        RxCoilModel GetRxCoilValues(ValidatorCoilType coil)
        {
            RxCoilModel coilValues = new RxCoilModel();
            coilValues.CoilType = coil.ToString();
            if (coil == ValidatorCoilType.MPP_TPR1)
                coilValues.CoilVolatge = 4200;
            return coilValues;
        }
        /// <summary>
        /// Same as StartSignalAndPacketCapture but against the TestConfiguration streamer endpoint,
        /// resetting the shared cursor first.
        /// </summary>
        int StartExerciser(List<MeasurementChannels> EnableChannels = null)
        {
            lastpcaktetIndex = 0;
            Post(strUlr + UrlAppMode.TestConfiguration.ToString() + "/PutFODStartStreamer/", SerilizeObject(EnableChannels), strContentType, "PUT");
            return GetControllerConnectionStatus();

        }

        #region Messages methods 

        /// <summary>
        /// Variant of GetCompleteQIMessages that returns CClinePacket objects without wrapping:
        /// always from index 0, cursor unchanged.
        /// </summary>
        public List<CClinePacket> GetAllQIMessages(bool EnableOnlyQImessages)
        {
            string strgetPckts = Get(strUlr + UrlAppMode.Plot.ToString() + "/GetCCLinePackets?stopTime=0&lastPacketIndex=0");
            List<CClinePacket> CClinePacketdat = DeserilizeJSONobjectList<CClinePacket>(strgetPckts);
            if (CClinePacketdat != null)
            {
                if (EnableOnlyQImessages)
                {
                    var qipckts = CClinePacketdat.FindAll(x => x.IsFWTestermessage == false);
                    return qipckts;
                }
            }
            return CClinePacketdat;
        }

        /// <summary>
        /// Variant of GetLatestQIMessages that returns raw packets, advancing the cursor by the
        /// same unfiltered count.
        /// </summary>
        public List<CClinePacket> GetUpdatedQIMessages(bool EnableOnlyQImessages)
        {

            string strgetPckts = Get(strUlr + UrlAppMode.Plot.ToString() + "/GetCCLinePackets?stopTime=" + 0.ToString() + "&lastPacketIndex=" + lastpcaktetIndex.ToString());
            List<CClinePacket> CClinePacketdat = DeserilizeJSONobjectList<CClinePacket>(strgetPckts);
            if (CClinePacketdat != null)
            {
                lastpcaktetIndex = lastpcaktetIndex + CClinePacketdat.Count;
                if (EnableOnlyQImessages)
                {
                    var qipckts = CClinePacketdat.FindAll(x => x.IsFWTestermessage == false);
                    return qipckts;
                }
            }
            return CClinePacketdat;
        }
        /// <summary>
        /// Same cursor handling as GetLatestFWAssertionMsg; returns only packets flagged as
        /// firmware tester messages.
        /// </summary>
        public List<CClinePacket> GetUpdatedFWAssertionMsg(int LastReceivedPacketIndex = 0)
        {

            string strgetPckts = Get(strUlr + UrlAppMode.Plot.ToString() + "/GetCCLinePackets?stopTime=" + 0.ToString() + "&lastPacketIndex=" + LastReceivedPacketIndex.ToString());
            List<CClinePacket> cClinePacketdat = DeserilizeJSONobjectList<CClinePacket>(strgetPckts);
            if (cClinePacketdat != null)
            {
                lastpcaktetIndex = lastpcaktetIndex + cClinePacketdat.Count;
                var qipckts = cClinePacketdat.FindAll(x => x.IsFWTestermessage == true);
                return qipckts;
            }
            else
                return cClinePacketdat;
        }


        #endregion

        #region FW Assertion processing methods
        /// <summary>
        /// Sends the debug settings as JSON to the App controller; the result is the connection
        /// check.
        /// </summary>
        public int EnableDebugValue(UpdateDebugData debugdata)
        {
            Post(strUlr + UrlAppMode.App.ToString() + "/PutUpdateDebugValue", SerilizeObject(debugdata), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }
        /// <summary>
        /// Returns the service's response body as the report text, or an empty string when the PUT
        /// fails.
        /// </summary>
        public string GenerateJSONReportFile()
        {
            string jsonreport = Post(strUlr + UrlAppMode.TestConfiguration.ToString() + "/PutAutomationTestResult/", strContentType, "application/json", "PUT");
            return jsonreport;
        }
        #endregion
        /// <summary>
        /// Stops the TestConfiguration streamer and resets the cursor; the stop response is not
        /// used.
        /// </summary>
        int StopExerciser()
        {
            string status = Get(strUlr + UrlAppMode.TestConfiguration.ToString() + "/GetStopStreamer");
            lastpcaktetIndex = 0;
            return GetControllerConnectionStatus();
        }

        /// <summary>
        /// Copies the five arguments one to one into ReferenceCalibratorConfig and PUTs it to the
        /// C3TPR controller.
        /// </summary>
        int ReferencePowerCalibratorConfig(int DeadTime, int DeadTime1, bool IsHalfBridge, bool IsPWMStart, bool IsPwmReload)
        {
            ReferenceCalibratorConfig calibratorConfigInfo = new ReferenceCalibratorConfig();
            calibratorConfigInfo.DeadTime = DeadTime;
            calibratorConfigInfo.DeadTime1 = DeadTime1;
            calibratorConfigInfo.IsHalfBridge = IsHalfBridge;
            calibratorConfigInfo.IsPWMReload = IsPwmReload;
            calibratorConfigInfo.IsPWMStart = IsPWMStart;
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + "/PutReferencePowerCalibratorConfiguration", SerilizeObject(calibratorConfigInfo), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }
        /// <summary>
        /// Duty cycle and PWM frequency are sent as given, as doubles; no range is checked here.
        /// </summary>
        int ReferencePowerCalibratorFreqData(double iDutyCyle, double iFreqData)
        {
            ReferenceCalibratorFrequencyData referenceCalibratorFrequencyData = new ReferenceCalibratorFrequencyData();
            referenceCalibratorFrequencyData.DutyCycle = iDutyCyle;
            referenceCalibratorFrequencyData.PWM_Freq = iFreqData;
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + "/PutReferencePowerCalibratorFreqData", SerilizeObject(referenceCalibratorFrequencyData), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }
        /// <summary>
        /// The flag goes in both path and body.
        /// </summary>
        int ReferenceProtocolConfig(bool IsEnable)
        {
            Post(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + "/PutReferenceProtocolConfig/" + IsEnable.ToString(), SerilizeObject(IsEnable), strContentType, "PUT");
            return GetControllerConnectionStatus();
        }
        /// <summary>
        /// The GET response is discarded; the result comes only from the connection check that
        /// follows.
        /// </summary>
        int ReferenceRPPTeraTermUpdate()
        {
            string status = Get(strUlr + UrlAppMode.CustomAPIConfiguration_C3TPR.ToString() + "/GetReferenceRPPTeraTermUpdate");
            return GetControllerConnectionStatus();
        }
        #endregion
    }
}
