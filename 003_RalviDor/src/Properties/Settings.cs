// Application settings of RalviDor. The host's .exe.config may set them in section
// <applicationSettings><RalviDor.Properties.Settings>; the web service default points at this machine.
namespace RalviDor.Properties {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        /// <summary>
        /// Synchronized wraps the instance so that access from several threads is serialized.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Application-scoped, so it has no setter. A value in the .exe.config overrides the
        /// default.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1/abo_funcs.asmx")]
        public string RalviDor_raeWebService_abo_funcs {
            get {
                return ((string)(this["RalviDor_raeWebService_abo_funcs"]));
            }
        }
    }
}
