using System;
using Microsoft.Win32;

namespace NortaZo {

    /// <summary>
    /// The program's settings, kept in the registry under HKEY_CURRENT_USER\Software\NortaZo.
    /// Prepare and Overwrite hold "Never", "Always" or "Ask" ("" when never set).
    /// </summary>
    public class Settings {
        private const String KeyName = @"Software\NortaZo";

        public String Printer;
        public String Prepare;
        public String Overwrite;

        public Settings() {
            Printer = ReadRegister("Printer");
            Prepare = ReadRegister("Prepare") ?? "";
            Overwrite = ReadRegister("Overwrite") ?? "";
        }

        /// <summary>
        /// The stored text of a setting, null when it was never stored.
        /// </summary>
        public String ReadRegister(String name) {
            using(RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName)) {
                if(key == null) return null;
                return key.GetValue(name) as String;
            }
        }

        public void Save() {
            using(RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName)) {
                if(Printer != null) key.SetValue("Printer", Printer);
                key.SetValue("Prepare", Prepare);
                key.SetValue("Overwrite", Overwrite);
            }
        }
    }
}
