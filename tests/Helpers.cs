using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using daltaRio;

namespace Tests
{
    internal static class Helpers
    {
        // The control of the given name anywhere on the form (or control).
        internal static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        // Clicked once the form's message loop runs, so that a modal form's ShowDialog has begun.
        internal static void Click(Form form, string button)
        {
            form.BeginInvoke((Action)(() => Find<Button>(form, button).PerformClick()));
        }

        // Writes a config file whose licence server setting names a free port of this machine; returns the port.
        internal static int WriteLicenseServerConfig(string configFile)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            File.WriteAllText(configFile, "<configuration><appSettings><add key=\"LicenseServerURL\" value=\"http://127.0.0.1:" + port + "\" /></appSettings></configuration>");
            return port;
        }
    }

    // Test classes whose scene handlers each get exec, roaming and documents folders in one temporary folder.
    public abstract class SceneHandlerTests : IDisposable
    {
        protected readonly string _folder;
        private readonly List<SceneHandlerDotNET> _handlers = new List<SceneHandlerDotNET>();

        protected SceneHandlerTests(string prefix)
        {
            _folder = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
        }

        protected SceneHandlerDotNET NewSceneHandler()
        {
            foreach (string sub in new[] { "exec", "roaming", "documents" })
            {
                Directory.CreateDirectory(Path.Combine(_folder, sub));
            }
            var sceneHandler = new SceneHandlerDotNET(Path.Combine(_folder, "exec"), Path.Combine(_folder, "roaming"), Path.Combine(_folder, "documents"));
            _handlers.Add(sceneHandler);
            return sceneHandler;
        }

        public void Dispose()
        {
            _handlers.ForEach(h => h.Dispose());
            Directory.Delete(_folder, true);
        }
    }
}
