/*
 * Defines the program's user settings as one shared instance, Default. Each property reads and
 * writes its own key through the base indexer. When nothing is saved, a property falls back to its
 * attribute's default text, converted to the property type. Save first reassigns every loaded
 * value so that values still equal to their default are written as well.
 */
using System.Configuration;

namespace invoice_directprint.Properties
{
    // ユーザー設定（既定値は属性のとおり）
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks the instance so that access to its values is locked and returns the
        /// same object, which is why the cast back to Settings holds.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        // Mono は既定値のままの設定を空の値で保存する（次の起動で文字列の既定値が消える）ため、
        // 保存前に値を入れ直して既定値も書き出す
        public override void Save()
        {
            foreach (SettingsPropertyValue value in PropertyValues)
            {
                // Reassigning through the setter marks the value dirty and no longer using its
                // default, so the provider serializes it rather than skipping it.
                value.PropertyValue = value.PropertyValue;
            }
            base.Save();
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsUpgrade { get { return (bool)this["IsUpgrade"]; } set { this["IsUpgrade"] = value; } }

        /// <summary>
        /// frmSetting limits this to 1 through 65535 with its numeric control.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("8080")]
        public int port { get { return (int)this["port"]; } set { this["port"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string printer_name_1 { get { return (string)this["printer_name_1"]; } set { this["printer_name_1"] = value; } }

        [UserScopedSetting, DefaultSettingValue("1")]
        public decimal pdf_scale { get { return (decimal)this["pdf_scale"]; } set { this["pdf_scale"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public decimal pdf_left { get { return (decimal)this["pdf_left"]; } set { this["pdf_left"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public decimal pdf_top { get { return (decimal)this["pdf_top"]; } set { this["pdf_top"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string data_save_folder { get { return (string)this["data_save_folder"]; } set { this["data_save_folder"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool show_dialog { get { return (bool)this["show_dialog"]; } set { this["show_dialog"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool do_autoupdate { get { return (bool)this["do_autoupdate"]; } set { this["do_autoupdate"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool show_autoupdate_dialog { get { return (bool)this["show_autoupdate_dialog"]; } set { this["show_autoupdate_dialog"] = value; } }

        /// <summary>
        /// Written only by frmSetting's license button after a successful check; its OK button
        /// leaves it unchanged.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string license_key { get { return (string)this["license_key"]; } set { this["license_key"] = value; } }

        // 接続を許可するWebページのオリジン（空白区切り）
        [UserScopedSetting, DefaultSettingValue("")]
        public string allow_origin { get { return (string)this["allow_origin"]; } set { this["allow_origin"] = value; } }

        [UserScopedSetting, DefaultSettingValue("cert.dat")]
        public string cert_file_path { get { return (string)this["cert_file_path"]; } set { this["cert_file_path"] = value; } }
    }
}
