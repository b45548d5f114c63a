namespace FenleLix.Brand.Properties {
    using System;
    
    
    /// <summary>
    ///   Strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenleLix.Brand.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AppName {
            get {
                return ResourceManager.GetString("AppName", resourceCulture);
            }
        }
        
        public static string AppTitleMessage {
            get {
                return ResourceManager.GetString("AppTitleMessage", resourceCulture);
            }
        }
        
        public static string AppTitleMessageLowecase {
            get {
                return ResourceManager.GetString("AppTitleMessageLowecase", resourceCulture);
            }
        }
        
        public static string CompanyShortName {
            get {
                return ResourceManager.GetString("CompanyShortName", resourceCulture);
            }
        }
        
        public static string ConfigureAppNameGenitive {
            get {
                return ResourceManager.GetString("ConfigureAppNameGenitive", resourceCulture);
            }
        }
        
        public static string DevelopersTeamAddress {
            get {
                return ResourceManager.GetString("DevelopersTeamAddress", resourceCulture);
            }
        }
        
        public static string DevelopersTeamEmailAddress {
            get {
                return ResourceManager.GetString("DevelopersTeamEmailAddress", resourceCulture);
            }
        }
        
        public static string FileConfigurationProtocolName {
            get {
                return ResourceManager.GetString("FileConfigurationProtocolName", resourceCulture);
            }
        }
        
        public static string MKON_MasterEthernet {
            get {
                return ResourceManager.GetString("MKON_MasterEthernet", resourceCulture);
            }
        }
        
        public static string MKON_MasterRS485 {
            get {
                return ResourceManager.GetString("MKON_MasterRS485", resourceCulture);
            }
        }
        
        public static string MxProtocolName {
            get {
                return ResourceManager.GetString("MxProtocolName", resourceCulture);
            }
        }
        
        public static string TechSupportAddress {
            get {
                return ResourceManager.GetString("TechSupportAddress", resourceCulture);
            }
        }
        
        public static string TechSupportEmailAddress {
            get {
                return ResourceManager.GetString("TechSupportEmailAddress", resourceCulture);
            }
        }
    }
}
