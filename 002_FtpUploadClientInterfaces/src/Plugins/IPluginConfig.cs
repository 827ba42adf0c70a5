/*
 * Describes a plugin by name, version and GUID, with a changeable enabled flag, a loosely typed
 * settings table, and display text and a hint.
 */
using System;
using System.Collections;

namespace FtpUploadClient.Interfaces.Plugins
{
    public interface IPluginConfig
    {
        string PluginName { get; }

        string Version { get; }

        Guid Guid { get; }

        bool PluginEnabled { get; set; }

        Hashtable Settings { get; }

        string DisplayText { get; }

        string Hint { get; }
    }
}
