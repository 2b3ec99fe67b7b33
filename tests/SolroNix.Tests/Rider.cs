using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.App;
using SolroNix.Services;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolroNix.Tests
{
    /// <summary>
    /// One rider's run: the services stand-in on a free loopback port with the settings pointed at
    /// it, a fresh data folder, and the app started through the device as the start program does.
    /// </summary>
    public sealed class Rider : IDisposable
    {
        readonly Microsoft.AspNetCore.Builder.WebApplication _services;

        public Rider()
        {
            _services = ServicesHost.Build(new[] { "--urls", "http://127.0.0.1:0" });
            _services.StartAsync().GetAwaiter().GetResult();
            Url = _services.Urls.First();
            Environment.SetEnvironmentVariable("SOLRONIX_TRANSIT_URL", Url);
            Environment.SetEnvironmentVariable("SOLRONIX_GOOGLE_URL", Url);
            Environment.SetEnvironmentVariable("SOLRONIX_BING_URL", Url);
            DataDir = Path.Combine(Path.GetTempPath(), "solronix-test-" + Guid.NewGuid().ToString("N"));
            Screen = Start();
        }

        public string DataDir { get; }

        /// <summary>The services stand-in's address, which the three settings point at.</summary>
        public string Url { get; }

        public Store Store => ServicesHost.Store;

        public Device Device { get; private set; }

        /// <summary>The screen printed after the last command.</summary>
        public string Screen { get; private set; }

        /// <summary>Runs device commands in turn; returns the last screen.</summary>
        public string Run(params string[] commands)
        {
            foreach (var command in commands)
            {
                Screen = Device.Run(command);
            }

            return Screen;
        }

        /// <summary>Runs device commands with standard output and error caught, where the services
        /// stand-in logs each request and the app its errors; returns what was written.</summary>
        public string Logged(params string[] commands)
        {
            var (output, error, log) = (Console.Out, Console.Error, new StringWriter());
            Console.SetOut(TextWriter.Synchronized(log));
            Console.SetError(Console.Out);
            try
            {
                Run(commands);
            }
            finally
            {
                Console.SetOut(output);
                Console.SetError(error);
            }

            return log.ToString();
        }

        /// <summary>Points a web-service setting (SOLRONIX_*_URL) at a closed loopback port, as when
        /// the phone is offline.</summary>
        public void Offline(string setting)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable(setting, "http://127.0.0.1:" + port);
        }

        /// <summary>Logs in with the seeded email account from the sign-in screen.</summary>
        public string SignIn()
        {
            return Run("tap emailLogin", "type email aisyah@example.com", "type password ride1234", "tap login");
        }

        /// <summary>Closes the app and opens it again on the same data folder.</summary>
        public string Restart()
        {
            Device.Stop();
            return Screen = Start();
        }

        string Start()
        {
            Device = Device.Start(DataDir, typeof(SolroNix.Droid.SplashScreen).Assembly);
            return Device.Screen();
        }

        public void Dispose()
        {
            Device?.Stop();
            _services.StopAsync().GetAwaiter().GetResult();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
