/*
 * Holds the user-scoped import and export values in one shared, lock-wrapped instance. Each
 * property reads and writes the base class indexer under its own name. The default string on its
 * attribute applies until a value has been stored. Save writes every property back onto itself
 * before persisting.
 */
using System.Configuration;

namespace vector_cnc.Properties
{
    /// <summary>The import and G-code export settings, kept per user between runs.</summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Built once when the class is first used. Synchronized wraps it so that access through
        /// Default takes a lock.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>Mono writes a setting never set in this run as empty, so each is set to its own value first.</summary>
        public override void Save()
        {
            // Reading a name gives the stored value, or the attribute default converted to the
            // property type. Assigning it back counts it as set in this run. The loop must come
            // before base.Save so that every value is written.
            foreach (SettingsProperty p in Properties) this[p.Name] = this[p.Name];
            base.Save();
        }

        /// <summary>
        /// The key is the property name via nameof, which is how the base class finds its
        /// SettingsProperty. Renaming a property changes the key, so a value saved under the old
        /// name is no longer read and the default applies instead.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool gerb_INCH_MM { get => (bool)this[nameof(gerb_INCH_MM)]; set => this[nameof(gerb_INCH_MM)] = value; }
        [UserScopedSetting, DefaultSettingValue("2")]
        public int gerb_INT { get => (int)this[nameof(gerb_INT)]; set => this[nameof(gerb_INT)] = value; }
        [UserScopedSetting, DefaultSettingValue("3")]
        public int gerb_DEC { get => (int)this[nameof(gerb_DEC)]; set => this[nameof(gerb_DEC)] = value; }
        [UserScopedSetting, DefaultSettingValue("3")]
        public int TrackImp { get => (int)this[nameof(TrackImp)]; set => this[nameof(TrackImp)] = value; }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool drl_INCH_MM { get => (bool)this[nameof(drl_INCH_MM)]; set => this[nameof(drl_INCH_MM)] = value; }
        [UserScopedSetting, DefaultSettingValue("2")]
        public int drl_INT { get => (int)this[nameof(drl_INT)]; set => this[nameof(drl_INT)] = value; }
        [UserScopedSetting, DefaultSettingValue("3")]
        public int drl_DEC { get => (int)this[nameof(drl_DEC)]; set => this[nameof(drl_DEC)] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool drl_INCR_ABS { get => (bool)this[nameof(drl_INCR_ABS)]; set => this[nameof(drl_INCR_ABS)] = value; }
        [UserScopedSetting, DefaultSettingValue("1")]
        public int HolesImp { get => (int)this[nameof(HolesImp)]; set => this[nameof(HolesImp)] = value; }
        [UserScopedSetting, DefaultSettingValue("1")]
        public float DtoolDrl { get => (float)this[nameof(DtoolDrl)]; set => this[nameof(DtoolDrl)] = value; }

        /// <summary>
        /// Defaults are strings converted to the declared type on first read: "5" becomes 5f and
        /// "False" becomes false. The getter casts the indexer result, so the declared type and the
        /// cast must stay the same.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("5")]
        public float gcode_clearance { get => (float)this[nameof(gcode_clearance)]; set => this[nameof(gcode_clearance)] = value; }
        [UserScopedSetting, DefaultSettingValue("500")]
        public float gcode_f1 { get => (float)this[nameof(gcode_f1)]; set => this[nameof(gcode_f1)] = value; }
        [UserScopedSetting, DefaultSettingValue("100")]
        public float gcode_f2 { get => (float)this[nameof(gcode_f2)]; set => this[nameof(gcode_f2)] = value; }
        [UserScopedSetting, DefaultSettingValue("500")]
        public float gcode_f3 { get => (float)this[nameof(gcode_f3)]; set => this[nameof(gcode_f3)] = value; }
        [UserScopedSetting, DefaultSettingValue("1000")]
        public float gcode_f4 { get => (float)this[nameof(gcode_f4)]; set => this[nameof(gcode_f4)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int gcode_p { get => (int)this[nameof(gcode_p)]; set => this[nameof(gcode_p)] = value; }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool gcode_moveC { get => (bool)this[nameof(gcode_moveC)]; set => this[nameof(gcode_moveC)] = value; }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int gcode_feed_export { get => (int)this[nameof(gcode_feed_export)]; set => this[nameof(gcode_feed_export)] = value; }
        [UserScopedSetting, DefaultSettingValue("nc")]
        public string gcode_file_ext { get => (string)this[nameof(gcode_file_ext)]; set => this[nameof(gcode_file_ext)] = value; }
    }
}
