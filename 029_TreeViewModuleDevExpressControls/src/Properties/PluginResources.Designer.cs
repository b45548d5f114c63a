namespace TreeViewModule.DevExpressControls.Properties
{
    /// <summary>
    /// Strings of the parameter-tree plug-in: the grid's column captions.
    /// </summary>
    public class PluginResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new global::System.Resources.ResourceManager(
                "TreeViewModule.DevExpressControls.Properties.PluginResources", typeof(PluginResources).Assembly));

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string NameTxt => ResourceManager.GetString("NameTxt", Culture);

        public static string ValueTxt => ResourceManager.GetString("ValueTxt", Culture);
    }
}
