namespace Melratro.Dordanor.Tm.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("https://transfer-host.example/InfoExchangeFileTransfer/InfoExchangeFileTr" +
            "ansfer.asmx")]
        public string Melratro_Dordanor_Tm_InfoExchangeFileTrans1_InfoExchangeFileTransfer {
            get {
                return ((string)(this["Melratro_Dordanor_Tm_InfoExchangeFileTrans1_InfoExchangeFileTransfer"]));
            }
        }

        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
}

        private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e) {
}
    }
}
