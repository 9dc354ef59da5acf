/*
 * Checks that SelmeLinrary decodes what the port-2002 back end sends and sends what it binds. Each
 * test builds one of the back end's own model types, serializes it as AsBackEnd does, and serves
 * it from BackEndAnswers for one exact path. The client's own model types are then compared field
 * by field. Covered are signal strength numbers, app states, licence status text from the connect
 * call, and the PUT body for load values.
 */
using System.Collections.Generic;
using MelreVan;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SelmeLin;
using Xunit;

namespace Tests.Clients
{
    /// <summary>
    /// SelmeLin reads what the back end (MP TPR mode, local port 2002) sends: the back end's own models,
    /// written as its MVC setup writes them (enums as text).
    /// </summary>
    [Collection("Client ports")]
    public class SelmeLinTests
    {
        /// <summary>
        /// StringEnumConverter writes enum values by name, so the client has to read states such as
        /// BUSY from text rather than numbers.
        /// </summary>
        static string AsBackEnd(object model) => JsonConvert.SerializeObject(model, new StringEnumConverter());

        [Fact]
        public void SignalStrengthIsReadAsTheBackEndsRealNumber()
        {
            var sent = new QiDataResultsModel.Models.SignalStrengthModel { SignalStrengthValue = 12.0, SignalStrengthVoltage = 0.75 };
            using (new BackEndAnswers(2002, path => path == "/api/CustomAPIConfiguration_MPPTPR/GetReadSignalstrength" ? AsBackEnd(sent) : ""))
            {
                SignalStrengthModel read = new SelmeLinrary().GetSignalStrengthValue();
                Assert.Equal(12.0, read.SignalStrengthValue);
                Assert.Equal(0.75, read.SignalStrengthVoltage);
            }
        }

        [Fact]
        public void ControllerStatusReadsTheStatesTheBackEndSends()
        {
            // Both states are tried, each with its own listener on the same port, disposed before
            // the next is opened.
            foreach (var state in new[] { global::AppFrameWork.HostState.READY, global::AppFrameWork.HostState.BUSY })
            {
                var sent = new QiDataResultsModel.Models.StatusModel(state, global::AppFrameWork.EthernetConnectionState.CONNECTED);
                using (new BackEndAnswers(2002, path => path == "/api/App/GetAppState" ? AsBackEnd(sent) : ""))
                    Assert.Equal(state == global::AppFrameWork.HostState.BUSY ? HostState.BUSY : HostState.READY, new SelmeLinrary().GetControllerStatus().AppState);
            }
        }

        [Fact]
        public void ConnectKeepsTheLicenceStatusTextTheBackEndSends()
        {
            // The reply is built from a dictionary holding only the fields this test checks.
            var sent = new Dictionary<string, object>
            {
                ["TesterStatus"] = "Connected",
                ["SerialNumber"] = "C3-0001",
                ["LicenseInfo"] = new[] { new QiDataResultsModel.Models.LicenseInfo("Qi TPR", "Permanent License Activated", "#2E7D32") },
            };
            using (new BackEndAnswers(2002, path => path == "/api/ConnectionSetup/127.0.0.1" ? AsBackEnd(sent) : ""))
            {
                ConnectionSetupInfo info = new SelmeLinrary().InitializeController("127.0.0.1");
                Assert.Equal("Connected", info.TesterStatus);
                Assert.Equal("C3-0001", info.SerialNumber);
                Assert.Equal("Permanent License Activated", Assert.Single(info.LicenseInfo).ModuleStatus);
            }
        }

        [Fact]
        public void SetELoadPutsTheLoadValuesAsTheJsonBodyTheBackEndBinds()
        {
            // Every path answers empty, since only the recorded request is checked.
            using (var backEnd = new BackEndAnswers(2002, path => ""))
            {
                new SelmeLinrary().SetELoad(new SetLoadValues { InitialLoad = 5, Load = 32 });
                BackEndAnswers.Request put = backEnd.Requests[0];
                Assert.Equal("PUT", put.Method);
                Assert.Equal("/api/CustomAPIConfiguration_MPPTPR/PutSetLoadValues", put.PathAndQuery);
                Assert.Equal("application/json", put.ContentType);
                // The body is read back with the back end's own SetLoadValues type, as the back
                // end's binding would read it.
                var bound = JsonConvert.DeserializeObject<QiDataResultsModel.Models.SetLoadValues>(put.Body);
                Assert.Equal(5, bound.InitialLoad);
                Assert.Equal(32, bound.Load);
            }
        }
    }
}
