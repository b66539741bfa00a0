// Stand-in for the extension runtime's manager: the plug-ins found in the composer's catalog, their
// registry (kept in a file next to the program) and the folder names the console lays out.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using CommonLib;
using Stw.Ssm.Sdk.Extension;

namespace Stw.Ssm.Core.Runtime.ExtensionManager.Constants
{
    public static class PluginSDKConstants
    {
        public const string SDK_RUNTIME_FOLDER = "SdkRuntime";
        public const string SDK_FOLDER = "Sdk";
        public const string PLUGIN_FOLDER = "Plugins";
    }
}

namespace Stw.Ssm.Core.Runtime.ExtensionManager
{
    /// <summary>
    /// What the console keeps of a plug-in: its settings and where its tab was.
    /// </summary>
    public class PluginMetadata
    {
        public string Path { get; set; }
        public DateTime RegisteredDate { get; set; }
        public string ID { get; set; }
        public string Password { get; set; }
        public string IP { get; set; }
        public string Port { get; set; }
        public string CustomizingText { get; set; }

        /// <summary>
        /// The tab's position when the window was closed; -1 for no tab.
        /// </summary>
        public int TabOrder { get; set; } = -1;
        public bool Selected { get; set; }
    }

    public class PluginDescriptor
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// The registered plug-ins' metadata, one a path, saved to a file on every change.
    /// </summary>
    [Export]
    public class PluginRegistry
    {
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(List<PluginMetadata>));
        private List<PluginMetadata> m_lstMeta = new List<PluginMetadata>();

        public static string FilePath
        {
            get { return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PluginRegistry.xml"); }
        }

        public void LoadPluginMetadata()
        {
            m_lstMeta = new List<PluginMetadata>();
            if (File.Exists(FilePath))
            {
                using (FileStream stream = File.OpenRead(FilePath))
                {
                    m_lstMeta = (List<PluginMetadata>)s_serializer.Deserialize(stream);
                }
            }
        }

        /// <summary>
        /// A copy of the list, so the caller may update entries while it goes through them.
        /// </summary>
        public IEnumerable<PluginMetadata> GetRegisteredPluginMetas()
        {
            return m_lstMeta.ToList();
        }

        public PluginMetadata GetRegisteredPluginMeta(string path)
        {
            return m_lstMeta.Find(meta => meta.Path == path);
        }

        public void RegisterPluginMeta(PluginMetadata meta)
        {
            m_lstMeta.RemoveAll(old => old.Path == meta.Path);
            m_lstMeta.Add(meta);
            Save();
        }

        public void UpdatePluginMeta(PluginMetadata meta)
        {
            int index = m_lstMeta.FindIndex(old => old.Path == meta.Path);
            if (index >= 0)
            {
                m_lstMeta[index] = meta;
                Save();
            }
        }

        public void UnRegisterPluginMeta(string path)
        {
            m_lstMeta.RemoveAll(meta => meta.Path == path);
            Save();
        }

        private void Save()
        {
            using (FileStream stream = File.Create(FilePath))
            {
                s_serializer.Serialize(stream, m_lstMeta);
            }
        }
    }

    /// <summary>
    /// The plug-ins in the composer's catalog (one control a plug-in file, kept while the program runs),
    /// which of them run, and where their frames go.
    /// </summary>
    [Export]
    public class PluginManager
    {
        private readonly HashSet<string> m_setActive = new HashSet<string>();

        // Filled again whenever the catalog grows, as when the plug-in folder is added.
        [ImportMany(AllowRecomposition = true)]
        private IEnumerable<Plugin> m_plugins = null;

        private Plugin GetPlugin(string path)
        {
            return m_plugins.First(plugin => plugin.Path == path);
        }

        public List<string> GetPluginPaths()
        {
            return m_plugins.Select(plugin => plugin.Path).ToList();
        }

        public PluginDescriptor GetDescriptor(string path)
        {
            return new PluginDescriptor() { Name = System.IO.Path.GetFileNameWithoutExtension(path) };
        }

        public bool IsPluginActive(string path)
        {
            return m_setActive.Contains(path);
        }

        public void SetPluginData(PluginMetadata meta, string path)
        {
            Plugin plugin = GetPlugin(path);
            plugin.ID = meta.ID;
            plugin.Password = meta.Password;
            plugin.IP = meta.IP;
            plugin.Port = meta.Port;
            plugin.CustomizingText = meta.CustomizingText;
        }

        public void StartPlugin(string path)
        {
            if (m_setActive.Add(path))
            {
                GetPlugin(path).OnStart();
            }
        }

        public void StopPlugin(string path)
        {
            if (m_setActive.Remove(path))
            {
                GetPlugin(path).OnStop();
            }
        }

        public void StopPluginAll()
        {
            foreach (string path in m_setActive.ToList())
            {
                StopPlugin(path);
            }
        }

        /// <summary>
        /// Puts the plug-in at index 0 of the control, filling it.
        /// </summary>
        public void AddPluginToControl(Control control, string path)
        {
            Plugin plugin = GetPlugin(path);
            plugin.Dock = DockStyle.Fill;
            control.Controls.Add(plugin);
            control.Controls.SetChildIndex(plugin, 0);
        }

        public void OnMediaReceived(MediaObj medObj, string path)
        {
            GetPlugin(path).OnMediaReceived(medObj.m_nMediaID, medObj.m_btData);
        }
    }
}
