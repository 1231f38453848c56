using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using ScreenRecorder.Classes;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ScreenRecorder.Tests
{
    /// <summary>
    /// Runs before any test: HOME points at a temporary folder, so the settings file lands there,
    /// and the stand-in pay server starts on a free loopback port that the ServiceHost setting of a
    /// temporary App.config names.
    /// </summary>
    internal static class TestSetup
    {
        public static string Home { get; private set; }

        public static string ServerUrl { get; private set; }

        [ModuleInitializer]
        internal static void Init()
        {
            Home = Directory.CreateTempSubdirectory("recorder-home").FullName;
            Environment.SetEnvironmentVariable("HOME", Home);
            // The Documents folder, where the settings live, is only reported when it exists.
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));

            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ServerUrl = $"http://localhost:{port}";
            string config = Path.Combine(Home, "App.config");
            File.WriteAllText(config, $"<configuration><appSettings><add key=\"ServiceHost\" value=\"{ServerUrl}\" /></appSettings></configuration>");
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", config);
            new PayServer.Server(ServerUrl + "/", SettingService.Instance.KEY).Start();
        }
    }
}
