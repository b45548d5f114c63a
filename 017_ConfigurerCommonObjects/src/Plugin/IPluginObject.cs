/*
 * A plugin instance bound to a project and host. It exposes its window, content control and user
 * control, and an action that opens it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Configurer.CommonObjects.Host;
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.Plugin
{
    public interface IPluginObject
    {
        Project Project { get; set; }

        IHost Host { get; }

        Window Window { get; }
        ContentControl ContentControl { get; }

        UserControl UserControl { get; }

        Action OpenPlugin { get; }
    }
}
