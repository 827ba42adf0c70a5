/*
 * Sets out a plugin's lifecycle: initialize it with a host, with or without a plugin
 * configuration, list its configurations, then enable or disable it.
 */
using System.Collections.Generic;

namespace FtpUploadClient.Interfaces.Plugins
{
    public interface IPlugin
    {
        void Init(IHost host);

        void Init(IHost host, IPluginConfig settings);

        IEnumerable<IPluginConfig> GetConfiguration();

        void EnablePlugin();

        void DisablePlugin();
    }
}
