/*
 * Holds the application's stored settings and saves them at exit only when a value has really
 * changed. The indexer setter skips writes of an equal value, so only real changes reach
 * OnPropertyChanged, which sets m_Modified; OnSettingsSaving clears the flag unless a handler
 * cancels the save, and Current_Exit calls Save only while it is set. The typed properties read
 * and write through the indexer by name, with defaults given in their attributes.
 */
namespace Wellevia.NdtView.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0" +
        ".0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// A single synchronized instance, created on first use; Application.Current must exist by
        /// then, since the constructor subscribes to its Exit event.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        /// <summary>
        /// True once any setting has changed since the last save that was not canceled.
        /// </summary>
        private bool m_Modified;
        
        private Settings() {
            System.Windows.Application.Current.Exit += new System.Windows.ExitEventHandler(Current_Exit);
        }
        
        private void Current_Exit(object sender, System.Windows.ExitEventArgs e) {
            if (m_Modified) {
                Save();
            }
        }

        /// <summary>
        /// プロパティの値を取得または設定します
        /// </summary>
        public override object this[string propertyName] {
            get {
                return base[propertyName];
            }
            set {
                // An equal value is not written, so assigning the same window size again neither
                // raises PropertyChanged nor marks the settings modified.
                if (!object.Equals(base[propertyName], value)) {
                    base[propertyName] = value;
                }
            }
        }
        
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Any real change marks the settings as needing a save at exit.
            m_Modified = true;
        	base.OnPropertyChanged(sender, e);
        }

        protected override void OnSettingsSaving(object sender, System.ComponentModel.CancelEventArgs e) {
            // The base call lets SettingsSaving handlers cancel; the flag is cleared only when
            // none did, so a canceled save is attempted again at exit.
            base.OnSettingsSaving(sender, e);
            if (!e.Cancel) {
                m_Modified = false;
            }
        }

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Application-scoped, so it has no setter and keeps its value of 5 unless the
        /// configuration file gives another.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int MaxIntroCount {
            get {
                return ((int)(this["MaxIntroCount"]));
            }
        }
        
         /// <summary>
         /// User-scoped counter starting at 0; a change to it sets m_Modified like any other
         /// setting.
         /// </summary>
         [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int IntroCount {
            get {
                return ((int)(this["IntroCount"]));
            }
            set {
                this["IntroCount"] = value;
            }
        }
        
        /// <summary>
        /// Read by the MainWindow constructor and written in its Window_Closed handler, default 600
        /// like the height below.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600")]
        public double MainWindowWidth {
            get {
                return ((double)(this["MainWindowWidth"]));
            }
            set {
                this["MainWindowWidth"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600")]
        public double MainWindowHeight {
            get {
                return ((double)(this["MainWindowHeight"]));
            }
            set {
                this["MainWindowHeight"] = value;
            }
        }

        /// <summary>
        /// User-scoped like the main window size, with the same 600 default, but kept separately
        /// for the tag window.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600")]
        public double DicomTagsWindowWidth {
            get {
                return ((double)(this["DicomTagsWindowWidth"]));
            }
            set {
                this["DicomTagsWindowWidth"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600")]
        public double DicomTagsWindowHeight {
            get {
                return ((double)(this["DicomTagsWindowHeight"]));
            }
            set {
                this["DicomTagsWindowHeight"] = value;
            }
        }

        /// <summary>
        /// User-scoped column width with a default of 100, a double like
        /// DicomTagsControl.NumberColumnWidth.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double DicomTagNumberColumnWidth {
            get {
                return ((double)(this["DicomTagNumberColumnWidth"]));
            }
            set {
                this["DicomTagNumberColumnWidth"] = value;
            }
        }
    }
}
