/*
 * Sets up the ASP.NET Core host. ConfigureServices registers the "MyPolicy" CORS policy (any
 * origin, method and header), a WebSocketHandler singleton, MVC with enums serialised as names,
 * and a Swagger document "v0.1" fed by XML comment files. Configure reads "seed" and "IsElectron"
 * from the arguments set in Program.Main, picks the current-report folder for the seed, and
 * empties or creates it. It then builds the pipeline: static files, the report folder under
 * /Report without caching, CORS, a WebSocket branch at /ws, launching the client, MVC and Swagger.
 * The hosting runtime calls ConfigureServices before Configure.
 */
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Mvc;
using C3WebApp.Helpers;
using System.IO;
using Microsoft.OpenApi.Models;
using Newtonsoft.Json.Converters;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Primitives;
using System.Threading.Tasks;
using System.Diagnostics;
using Microsoft.AspNetCore.Http;
using System.Net.WebSockets;
using C3BrowserApp.Helpers.WebSocketEngineControl;
using System.Threading;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace C3WebApp
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        /// <summary>
        /// Configures all the application properties
        /// </summary>
        public void Configure(IApplicationBuilder app, IHostingEnvironment env)
        {
            // Null when no seed argument was given, which leaves the default report path.
            string seed = Configuration.GetValue<string>("seed");
            string reportPath = @"BRIVATRA-WP-TPR-C3\Report\CurrentReport";

            // Only "MP:TPT", "MP:TPR" and "C3:TPT" change the path; "C3:TPR", null or any other
            // value uses the default set above.
            if (seed != null && seed == "MP:TPT") reportPath = @"BRIVATRA-C3-MP-TPT\Report\CurrentReport";
            else if (seed != null && seed == "MP:TPR") reportPath = @"BRIVATRA-C3-MP-TPR\Report\CurrentReport";
            else if (seed != null && seed == "C3:TPT") reportPath = @"BRIVATRA-WP-TPT-C3\Report\CurrentReport";

            // Parses the "true"/"false" text from the arguments; a missing key gives false.
            bool isElectron = Configuration.GetValue<bool>("IsElectron");
            // Gets control handle for the current Application process
            ControllerHelper ctrlHandle = ControllerHelper.GetControllerHelper(seed);
            // The report folder lies under the Host's root (%HOMEDRIVE%\BRIVATRA\), made absolute for the file provider
            reportPath = Path.GetFullPath(AppFrameWork.FWAppObj.FWHost.TempFilePath + reportPath);
            // Item1 is the seed and Item2 the IsElectron flag, in the order LaunchBrowser expects.
            var AppHostHelper = new Tuple<string, bool>(seed, isElectron);

            // Only top-level files are deleted and subfolders are kept, so each start begins with
            // no leftover current-report files.
            if (Directory.Exists(reportPath))
            {
                DirectoryInfo directory = new DirectoryInfo(reportPath);
                foreach (FileInfo file in directory.GetFiles()) file.Delete();
            }
            else
            {
                Directory.CreateDirectory(reportPath);
            }

            // Application environment configuration
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseHsts();
            }

            // Serve static files
            app.UseDefaultFiles();
            // UseDefaultFiles must come before this call, because it only rewrites a request for
            // "/" to the default document that this middleware then serves from wwwroot.
            app.UseStaticFiles();

            // A second static-file middleware maps URLs under /Report to the report folder, so
            // "/Report/x.html" serves CurrentReport\x.html.
            app.UseStaticFiles(new StaticFileOptions
            {
                FileProvider = new PhysicalFileProvider(reportPath),
                RequestPath = new PathString("/Report"),
                OnPrepareResponse = context =>
                {
                    // Disable caching for static files
                    context.Context.Response.Headers.Add("Cache-Control", "no-cache, no-store, must-revalidate");
                    context.Context.Response.Headers.Add("Pragma", "no-cache");
                    context.Context.Response.Headers.Add("Expires", "0");
                }
            });
            // Enable CORS
            app.UseCors("MyPolicy");
            // Must be registered before the /ws branch so the upgrade is recognised there.
            app.UseWebSockets();

            // Map branches every request whose path starts with /ws; that branch never calls the
            // next middleware, so those requests never reach MVC.
            app.Map(new PathString("/ws"), ConfigureWebSocket);

            // Runs while Configure runs, before UseMvc and Swagger are added to the pipeline.
            LaunchBrowser(env, AppHostHelper);

            // Adding routes in the controller
            app.UseMvc();

            // Enable middleware to serve generated Swagger as a JSON endpoint.
            app.UseSwagger();

            // Enable middleware to serve swagger-ui (HTML, JS, CSS, etc.), specifying the Swagger JSON endpoint.
            app.UseSwaggerUI(c =>
             {
                 // The path must contain the document name "v0.1" given to SwaggerDoc below, or
                 // the UI finds no document.
                 c.SwaggerEndpoint("/swagger/v0.1/swagger.json", "C3 Web API V0.1");
                 c.DocumentTitle = "C3WebAPI";
             });
        }

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddCors(o => o.AddPolicy("MyPolicy", builder =>
            {
                builder.AllowAnyOrigin()
                       .AllowAnyMethod()
                       .AllowAnyHeader();
            }));

            // One shared instance for the application's lifetime.
            services.AddSingleton<WebSocketHandler>();

            // Injects all controllers
            services.AddMvc().SetCompatibilityVersion(CompatibilityVersion.Version_2_1);

            // Enum conversions done by Swagger
            services.AddMvc().AddJsonOptions(options =>
            {
                // Enums are read and written as their names in JSON, for example "PDF" rather than
                // a number.
                options.SerializerSettings.Converters.Add(new StringEnumConverter { });
            });

            // Register the Swagger generator, defining 1 or more Swagger documents
            services.AddSwaggerGen(c =>
            {
                // "v0.1" becomes part of the swagger.json URL used in Configure.
                c.SwaggerDoc("v0.1", new OpenApiInfo
                {
                    Title = "C3 Web API",
                    Description = "BRIVATRA C3 QI Application Web API",
                    Version = "0.1",
                    Contact = new OpenApiContact
                    {
                        Email = "support@labs.example",
                        Name = "Example Labs",
                        Url = new Uri("https://labs.example/usb-QI-c3/")
                    }
                });
                // To use xml comments
                var XmlWeb = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "C3BrowserApp.xml");
                // Both XML documentation files are looked up beside the application binaries.
                var XmlAppFrmWork = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppFrmWrk.xml");
                c.IncludeXmlComments(XmlWeb);
                c.IncludeXmlComments(XmlAppFrmWork);
                // Now use all enums as string instead of enum values
                c.DescribeAllEnumsAsStrings();
            });
        }

        /// <summary>
        /// Requests on /ws that are not WebSocket upgrades get status 400, and the pipeline stops
        /// there.
        /// </summary>
        private void ConfigureWebSocket(IApplicationBuilder app)
        {
            app.Use(async (context, next) =>
            {
                if (context.WebSockets.IsWebSocketRequest)
                {
                    await WebSocketHandler.HandleWebSocketRequest(context);
                }
                else
                {
                    context.Response.StatusCode = 400;
                }
            });
        }

        /// <summary>
        /// Echoes each received frame back with the same message type and end-of-message flag until
        /// the peer sends a close frame. With the 4 KB buffer, a 10 KB message is received and
        /// echoed in three chunks.
        /// </summary>
        private async Task HandleWebSocketConnectionAsync(WebSocket webSocket)
        {
            var buffer = new byte[1024 * 4];
            try
            {
                var result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                while (!result.CloseStatus.HasValue)
                {
                    await webSocket.SendAsync(new ArraySegment<byte>(buffer, 0, result.Count), result.MessageType, result.EndOfMessage, CancellationToken.None);
                    result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                }
            }
            catch (WebSocketException)
            {
            }
            finally
            {
                // Closes with the peer's own status, or InternalServerError when none was
                // received, for example after a WebSocketException.
                await webSocket.CloseAsync(webSocket.CloseStatus.GetValueOrDefault(WebSocketCloseStatus.InternalServerError), webSocket.CloseStatusDescription, CancellationToken.None);
            }
        }


        /// <summary>
        /// Launchs Browser based on the application being Electron / Browser-Based
        /// </summary>
        /// <param name="env">Application Environment</param>
        /// <param name="AppHostHelper">Tuple with application identifier and IsEletron option</param>
        private static void LaunchBrowser(IHostingEnvironment env, Tuple<string, bool> AppHostHelper)
        {
            try
            {
                 // With IsElectron set, the desktop executable for the seed's installation is
                 // started; otherwise the default browser opens the matching localhost port.
                 if (AppHostHelper.Item2)
                 {
                    // The match uses substrings in a fixed order, so "C3:TPR" opens the C3 TPR
                    // client. A null seed throws in Contains, and the empty catch leaves nothing
                    // launched.
                    if (AppHostHelper.Item1.Contains("C3") && AppHostHelper.Item1.Contains("TPR"))
                    {
                        Process.Start(@"C:\BRIVATRA\BRIVATRA-WP-TPR-C3\ElectronAPP\BRIVATRA-C3-APP.exe");
                    }
                    else if (AppHostHelper.Item1.Contains("MP") && AppHostHelper.Item1.Contains("TPR"))
                    {
                        Process.Start(@"C:\BRIVATRA\BRIVATRA-C3-MP-TPR\ElectronAPP\BRIVATRA-C3-APP.exe");
                    }
                    else if (AppHostHelper.Item1.Contains("C3") && AppHostHelper.Item1.Contains("TPT"))
                    {
                        Process.Start(@"C:\BRIVATRA\BRIVATRA-WP-TPT-C3\ElectronAPP\BRIVATRA-C3-APP.exe");
                    }
                    else if (AppHostHelper.Item1.Contains("MP") && AppHostHelper.Item1.Contains("TPT"))
                    {
                        Process.Start(@"C:\BRIVATRA\BRIVATRA-C3-MP-TPT\ElectronAPP\BRIVATRA-C3-APP.exe");
                    }
                }
                 else 
                 {
                    if (AppHostHelper.Item1.Contains("C3") && AppHostHelper.Item1.Contains("TPR"))
                    {
                        // "cmd /C start <url>" hands the URL to the shell, which opens it in the
                        // default browser; the ports match the URLs chosen in Program.Main.
                        Process.Start("cmd", "/C start http://localhost:3003");
                    }
                    else if (AppHostHelper.Item1.Contains("MP") && AppHostHelper.Item1.Contains("TPR"))
                    {
                        Process.Start("cmd", "/C start http://localhost:2002");
                    }
                    else if (AppHostHelper.Item1.Contains("C3") && AppHostHelper.Item1.Contains("TPT"))
                    {
                        Process.Start("cmd", "/C start http://localhost:3004");
                    }
                    else if (AppHostHelper.Item1.Contains("MP") && AppHostHelper.Item1.Contains("TPT"))
                    {
                        Process.Start("cmd", "/C start http://localhost:2004");
                    }
                 }
            }
            catch (Exception)
            {
            }
        }
    }
}
