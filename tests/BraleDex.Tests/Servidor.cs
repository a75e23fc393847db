using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using StandInDevice;

namespace BraleDex.Tests
{
    /// <summary>
    /// The server stand-in on a free loopback port, hosted in the tests' process, one for the whole
    /// test run; the app finds it through BRALEDEX_SERVER.
    /// </summary>
    public sealed class Servidor
    {
        static readonly Lazy<Servidor> Instancia = new Lazy<Servidor>(() => new Servidor());
        public static Servidor Actual => Instancia.Value;

        public string Base { get; }
        readonly string _correo = Path.Combine(Path.GetTempPath(), "braledex-correo-" + Guid.NewGuid().ToString("N") + ".txt");

        Servidor()
        {
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            var puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Base = $"http://127.0.0.1:{puerto}/";

            Environment.SetEnvironmentVariable("MAIL_FILE", _correo);
            var punto = typeof(Server.Procesador).Assembly.EntryPoint;
            new Thread(() => punto.Invoke(null, new object[] { new[] { "--urls", Base.TrimEnd('/') } })) { IsBackground = true }.Start();
            for (var i = 0; ; i++)
            {
                try { using (new TcpClient("127.0.0.1", puerto)) break; }
                catch (SocketException) when (i < 300) { Thread.Sleep(100); }
            }
            Environment.SetEnvironmentVariable("BRALEDEX_SERVER", Base);
        }

        /// <summary>
        /// The last password the server mailed to this address.
        /// </summary>
        public string Password(string correo)
        {
            var cartas = File.ReadAllText(_correo).Split("--- ").Where(c => c.Contains("Para: " + correo + "\n"));
            return Regex.Match(cartas.Last(), @"\n {4}(\S+)\n").Groups[1].Value;
        }

        /// <summary>
        /// A fresh install (a new settings file) launched on a new phone.
        /// </summary>
        public static Phone Instalar(out string pantalla)
        {
            _ = Actual;
            Environment.SetEnvironmentVariable("SETTINGS_FILE", Path.Combine(Path.GetTempPath(), "braledex-" + Guid.NewGuid().ToString("N") + ".json"));
            var phone = new Phone();
            pantalla = phone.Launch();
            return phone;
        }
    }
}
