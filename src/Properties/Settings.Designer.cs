using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace WmpCreator.Properties {
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0"), CompilerGenerated]
	internal sealed class Settings : ApplicationSettingsBase {
		private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

		public static Settings Default {
			get {
				return defaultInstance;
			}
		}

		[DebuggerNonUserCode, DefaultSettingValue(""), UserScopedSetting]
		public string SerialKey {
			get {
				return (string)this["SerialKey"];
			}
			set {
				this["SerialKey"] = value;
			}
		}
	}
}
