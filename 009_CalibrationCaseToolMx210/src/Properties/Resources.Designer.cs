namespace CalibrationCaseToolMx210.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("CalibrationCaseToolMx210.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to MX210 calibration case.
        /// </summary>
        public static string CalibrationCaseToolName {
            get {
                return ResourceManager.GetString("CalibrationCaseToolName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Input.
        /// </summary>
        public static string InputTxt {
            get {
                return ResourceManager.GetString("InputTxt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Output.
        /// </summary>
        public static string OutputTxt {
            get {
                return ResourceManager.GetString("OutputTxt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to points.
        /// </summary>
        public static string Points {
            get {
                return ResourceManager.GetString("Points", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A value must be chosen.
        /// </summary>
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Direction.
        /// </summary>
        public static string CalibrationColumnDirectionTxt {
            get {
                return ResourceManager.GetString("CalibrationColumnDirectionTxt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Parameter.
        /// </summary>
        public static string CalibrationColumnParameterTxt {
            get {
                return ResourceManager.GetString("CalibrationColumnParameterTxt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sensor range.
        /// </summary>
        public static string CalibrationColumnRangeTxt {
            get {
                return ResourceManager.GetString("CalibrationColumnRangeTxt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Point {0}.
        /// </summary>
        public static string CalibrationColumnPointsTxt {
            get {
                return ResourceManager.GetString("CalibrationColumnPointsTxt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Measurement means.
        /// </summary>
        public static string MeasurementMeans {
            get {
                return ResourceManager.GetString("MeasurementMeans", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current.
        /// </summary>
        public static string I {
            get {
                return ResourceManager.GetString("I", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Voltage.
        /// </summary>
        public static string U {
            get {
                return ResourceManager.GetString("U", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Resistance.
        /// </summary>
        public static string R {
            get {
                return ResourceManager.GetString("R", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cold junction.
        /// </summary>
        public static string TCJ {
            get {
                return ResourceManager.GetString("TCJ", resourceCulture);
            }
        }
    }
}
