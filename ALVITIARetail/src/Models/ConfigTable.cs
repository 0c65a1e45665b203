/*
 * Maps the _config table to ConfigModel with six columns. Group, key, label and value are strings,
 * and the visibility and priority columns are uint.
 */
using ALVITIA.Standard.Attributes;

using ALVITIA.DatabaseSchema;


namespace ALVITIA.Models
{
    // tbl_table = _config

    public sealed class ConfigTable : Table
    {
        public ConfigTable() : base("_config", typeof(ConfigModel))
        {
            this.AddMapping("config_group"/* <>* */,    typeof(string));
            this.AddMapping("config_is_visible"/* <>* */,    typeof(uint));
            // config_key is the only column given the true flag, which matches its <*> marker.
            this.AddMapping("config_key"/* <*> */,    typeof(string), true);
            this.AddMapping("config_label"/* <>* */,    typeof(string));
            this.AddMapping("config_priority"/* <>* */,    typeof(uint));
            this.AddMapping("config_value"/* <>* */,    typeof(string));
        }      
    }
}
