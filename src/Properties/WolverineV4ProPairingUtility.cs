/*
 * Holds three pieces of shared support code for a pairing utility: an application settings object
 * for the whole process, static accessors that look up localized user-interface strings by key,
 * and a two-value type that says whether a device is unplugged or plugged. The settings object is
 * built once, when its type is first used, and is handed out through one static property. The
 * string accessors share one lazily created resource manager and one optional culture. Setting
 * that culture before reading strings changes the language of every later lookup.
 */
namespace WolverineV4ProPairingUtility.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// The static initializer builds this before first access. The Synchronized wrapper makes
        /// the instance serialize access to its settings values, so every caller shares one
        /// thread-safe object.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public Settings()
        {
        }

        /// <summary>
        /// Returns the single instance created in the field initializer, so a change made through
        /// it is seen by every caller in the process.
        /// </summary>
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}
namespace WolverineV4ProPairingUtility.Res
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class StrResource
    {
        /// <summary>
        /// Stays null until ResourceManager is first read, then is reused for every later lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// Null by default, and in that case ResourceManager.GetString uses the current thread's UI
        /// culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StrResource() { }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // The manager is built only the first time a string or the manager itself is
                // requested.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The base name must match the full name of the embedded resource in this
                    // assembly. If it does not, string lookups throw
                    // MissingManifestResourceException the first time they run.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WolverineV4ProPairingUtility.Res.StrResource", typeof(StrResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            // A culture assigned here affects every string property from then on, because each
            // lookup passes this field. Assigning null brings back the UI-culture behaviour.
            set { resourceCulture = value; }
        }
        /// <summary>
        /// Each property does a fresh lookup by its key on every read and passes the shared
        /// culture. A key missing from the resources gives null rather than an exception.
        /// </summary>
        public static string back { get { return ResourceManager.GetString("back", resourceCulture); } }
        public static string close { get { return ResourceManager.GetString("close", resourceCulture); } }
        public static string closerazerapp { get { return ResourceManager.GetString("closerazerapp", resourceCulture); } }
        public static string conncontroller { get { return ResourceManager.GetString("conncontroller", resourceCulture); } }
        public static string conndongle { get { return ResourceManager.GetString("conndongle", resourceCulture); } }
        public static string connhyperspeeddongle { get { return ResourceManager.GetString("connhyperspeeddongle", resourceCulture); } }
        public static string entergipmode { get { return ResourceManager.GetString("entergipmode", resourceCulture); } }
        public static string followsteppair { get { return ResourceManager.GetString("followsteppair", resourceCulture); } }
        public static string guidemessage { get { return ResourceManager.GetString("guidemessage", resourceCulture); } }
        public static string laptopNeedPower { get { return ResourceManager.GetString("laptopNeedPower", resourceCulture); } }
        public static string messageafterupdate { get { return ResourceManager.GetString("messageafterupdate", resourceCulture); } }
        public static string next { get { return ResourceManager.GetString("next", resourceCulture); } }
        public static string pair { get { return ResourceManager.GetString("pair", resourceCulture); } }
        public static string pairfail { get { return ResourceManager.GetString("pairfail", resourceCulture); } }
        public static string pairsuccess { get { return ResourceManager.GetString("pairsuccess", resourceCulture); } }
        public static string pleaseNote { get { return ResourceManager.GetString("pleaseNote", resourceCulture); } }
        public static string poweroncontroller { get { return ResourceManager.GetString("poweroncontroller", resourceCulture); } }
        public static string raijuv3pro { get { return ResourceManager.GetString("raijuv3pro", resourceCulture); } }
        public static string Retry { get { return ResourceManager.GetString("Retry", resourceCulture); } }
        public static string saget1xdongleenterpairmode { get { return ResourceManager.GetString("saget1xdongleenterpairmode", resourceCulture); } }
        public static string selectdev { get { return ResourceManager.GetString("selectdev", resourceCulture); } }
        public static string shutdowmIxtelinApp { get { return ResourceManager.GetString("shutdowmIxtelinApp", resourceCulture); } }
        public static string step1 { get { return ResourceManager.GetString("step1", resourceCulture); } }
        public static string step2 { get { return ResourceManager.GetString("step2", resourceCulture); } }
        public static string step3 { get { return ResourceManager.GetString("step3", resourceCulture); } }
        public static string step4 { get { return ResourceManager.GetString("step4", resourceCulture); } }
        public static string step5 { get { return ResourceManager.GetString("step5", resourceCulture); } }
        public static string strretry { get { return ResourceManager.GetString("strretry", resourceCulture); } }
        public static string SwitchHsMode { get { return ResourceManager.GetString("SwitchHsMode", resourceCulture); } }
        public static string switchwiredmode { get { return ResourceManager.GetString("switchwiredmode", resourceCulture); } }
        public static string switchwirelessmode { get { return ResourceManager.GetString("switchwirelessmode", resourceCulture); } }
        public static string title { get { return ResourceManager.GetString("title", resourceCulture); } }
        public static string unplugdongeandcontroller { get { return ResourceManager.GetString("unplugdongeandcontroller", resourceCulture); } }
        public static string wolverinev3pro { get { return ResourceManager.GetString("wolverinev3pro", resourceCulture); } }
        public static string wolverinev4pro { get { return ResourceManager.GetString("wolverinev4pro", resourceCulture); } }
    }
}
namespace WolverineV4ProPairingUtility
{
    /// <summary>
    /// Numbered from 1, so a default or uninitialized value of this type is 0 and matches neither
    /// named state.
    /// </summary>
    public enum RebootDeviceState
    {
        Unplugged = 1,
        Plugged = 2,
    }
}
