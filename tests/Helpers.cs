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
        // The folder of the built tests, beside the parts and stand-ins they run.
        internal static readonly string Bin = Path.GetDirectoryName(typeof(Helpers).Assembly.Location);

        // The control of the given name anywhere on the form (or control).
        internal static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        internal static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        // Clicked once the form's message loop runs, so that a modal form's ShowDialog has begun.
        internal static void Click(Form form, string button)
        {
            form.BeginInvoke((Action)(() => Find<Button>(form, button).PerformClick()));
        }

        // The instances that are no model, depth first, through the models' groups.
        internal static IEnumerable<InstanceDotNET> Objects(GroupDotNET group)
        {
            for (int i = 0; i < group.getNumberOfChildren(); i++)
            {
                if (group.isChildGroupAt(i))
                {
                    foreach (InstanceDotNET instance in Objects(group.getChildAsGroupAt(i)))
                        yield return instance;
                }
                else if (group.isChildInstanceAt(i))
                {
                    InstanceDotNET instance = group.getChildAsInstanceAt(i);
                    if (!instance.isInstanceGroup())
                        yield return instance;
                    else
                        foreach (InstanceDotNET inner in Objects(instance.getInstanceAsGroup()))
                            yield return inner;
                }
            }
        }

        internal static InstanceDotNET Object(SceneHandlerDotNET engine, string name)
        {
            return Objects(engine.getDatabase().getOrCreateRootGroup()).First(o => o.getName() == name);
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
