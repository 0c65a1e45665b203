/*
 * Maps one postool_layout_port row to a model object and back, and parses two of its delimited
 * string columns into typed lists. PostoolLayoutPortModel reads and writes each column through the
 * base class's GetPropertyValue and SetPropertyValue, using one fixed key per property.
 * PostoolLayoutPortTable registers the same column names and types for the table.
 * GetTypeProductAlternatives and GetTypeMaterialAlternatives split their column text into groups,
 * build one alternatives object per group, and keep the result in a per-instance field that later
 * calls return.
 */
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Retail.Ui.PostoolUiModel;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;


namespace ALVITIA.Models
{
    /// <summary>
    /// The table name here must match the name passed to the PostoolLayoutPortTable base
    /// constructor below, since both describe the same table.
    /// </summary>
    [Table("postool_layout_port")]
    public sealed class PostoolLayoutPortModel
        : Model<PostoolLayoutPortTable>
    {
        /// <summary>
        /// Used when the caller supplies the creation parameters, mode included, directly.
        /// </summary>
        public PostoolLayoutPortModel(ModelParameters parameters)
            : base(parameters)
        { /**/ }

        /// <summary>
        /// Private parameterless constructor that always builds the model in Offline mode, with no
        /// server or row id set.
        /// </summary>
        PostoolLayoutPortModel()
            : base(new ModelParameters { Mode = ModelCreationMode.Offline })
        { /**/ }

        /// <summary>
        /// Newtonsoft.Json calls this constructor when deserializing and passes the server_id and
        /// id JSON fields, so the model is created in Online mode for that row.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        PostoolLayoutPortModel(
            [Newtonsoft.Json.JsonProperty("server_id")] ServerIdentifier server_id,
            [Newtonsoft.Json.JsonProperty("id")] RowIdentifier id)
            : base(new ModelParameters { Mode = ModelCreationMode.Online, server_id = server_id, id = id })
        { /**/ }

        /// <summary>
        /// The column name, the JSON name and the table mapping all use the same string, and
        /// renaming one without the others breaks the link between them.
        /// </summary>
        [Column("postool_layout_port_comment")]
        [Newtonsoft.Json.JsonProperty("postool_layout_port_comment")]
        public string postool_layout_port_comment
        {
            // The getter turns a stored null into string.Empty, so callers never see null here,
            // while the setter stores the value as given.
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-3234544886085979860L))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-3234544886085979860L)), value);
        }

        [Column("postool_layout_port_division_id")]
        [Newtonsoft.Json.JsonProperty("postool_layout_port_division_id")]
        public RowIdentifier postool_layout_port_division_id
        {
            // RowIdentifier properties have no fallback and return whatever the base class holds
            // for this key.
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-2654372623209552338L)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-2654372623209552338L)), value);
        }

        /// <summary>
        /// Marked Indexed, matching is_indexed: true for this column in PostoolLayoutPortTable, so
        /// the two flags should be changed together.
        /// </summary>
        [Column("postool_layout_port_postool_layout_id")]
        [Newtonsoft.Json.JsonProperty("postool_layout_port_postool_layout_id")]
        [Indexed]
        public RowIdentifier postool_layout_port_postool_layout_id
        {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-2257578012465086133L)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-2257578012465086133L)), value);
        }

        [Column("postool_layout_port_postool_port")]
        [Newtonsoft.Json.JsonProperty("postool_layout_port_postool_port")]
        public string postool_layout_port_postool_port
        {
            // Getter and setter share one key constant; if they differed, a stored value would
            // land where the getter never reads it.
            get => GetPropertyValue<string>((PropertyNameHash)8294703851389457251L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)8294703851389457251L, value);
        }

        /// <summary>
        /// Raw text parsed by GetTypeMaterialAlternatives, in the same format as the product ids
        /// column.
        /// </summary>
        [Column("postool_layout_port_type_material_ids")]
        [Newtonsoft.Json.JsonProperty("postool_layout_port_type_material_ids")]
        public string postool_layout_port_type_material_ids
        {
            get => GetPropertyValue<string>((PropertyNameHash)8960309985068885158L) ?? string.Empty;
            set => SetPropertyValue((PropertyNameHash)8960309985068885158L, value);
        }

        [Column("postool_layout_port_type_postool_id")]
        [Newtonsoft.Json.JsonProperty("postool_layout_port_type_postool_id")]
        public RowIdentifier postool_layout_port_type_postool_id
        {
            get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-4193660302391614763L)));
            set => SetPropertyValue(unchecked((PropertyNameHash)(-4193660302391614763L)), value);
        }

        /// <summary>
        /// Raw text parsed by GetTypeProductAlternatives: groups are separated by ';' and the ids
        /// within a group by ','.
        /// </summary>
        [Column("postool_layout_port_type_product_ids")]
        [Newtonsoft.Json.JsonProperty("postool_layout_port_type_product_ids")]
        public string postool_layout_port_type_product_ids
        {
            get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-5663516339952725137L))) ?? string.Empty;
            set => SetPropertyValue(unchecked((PropertyNameHash)(-5663516339952725137L)), value);
        }

        /// <summary>
        /// Null until GetTypeProductAlternatives first runs; after that it holds the parsed array,
        /// which is returned without reading the column again.
        /// </summary>
        System.Collections.Immutable.ImmutableArray<PostoolLayoutPortTypeProductAlternatives>? _cache_type_product_ids = null;
        /// <summary>
        /// Builds one PostoolLayoutPortTypeProductAlternatives per non-empty ';' group. Example:
        /// "12,34;?5;+0,7" gives three groups: [12,34] with no flags, [5] marked optional, and [7]
        /// marked additional, with the 0 dropped.
        /// </summary>
        public System.Collections.Immutable.ImmutableArray<PostoolLayoutPortTypeProductAlternatives> GetTypeProductAlternatives()
        {
            if(_cache_type_product_ids.HasValue)
            {
                return _cache_type_product_ids!.Value;
            }

            // Empty segments from a leading, trailing or doubled ';' are skipped, so an empty
            // column yields an empty array.
            var values = System.Collections.Immutable.ImmutableArray.ToImmutableArray(
                postool_layout_port_type_product_ids.Split(';')
                .Where(s => !string.IsNullOrEmpty(s))
                .Select(s =>
                {
                    // Flags are detected anywhere in the group, not only as a prefix, and both can
                    // be set on the same group.
                    var is_additional = s.Contains('+');
                    var is_optional = s.Contains('?');
                    // Every character other than digits and ',' is then removed, which strips the
                    // '+' and '?' markers before the ids are parsed.
                    if(!s.All(c => char.IsDigit(c) || c == ','))
                    {
                        s = new string(s.Where(c => char.IsDigit(c) || c == ',').ToArray());
                    }

                    // Ids are parsed with ToLong, and any id equal to 0 is left out. Select and
                    // Where form a deferred sequence, which is handed to the constructor along
                    // with the wrapper, this model and both flags.
                    return new PostoolLayoutPortTypeProductAlternatives(
                        _wrapper,
                        this,
                        s.Split(',').Select(i => (RowIdentifier)i.ToLong()).Where(i => (long)i != 0),
                        is_optional,
                        is_additional);
                }));

            // Storing the array here makes later calls return this same instance.
            _cache_type_product_ids = values;

            return values;
        }

        /// <summary>
        /// Follows the same caching rule as _cache_type_product_ids, for the material alternatives.
        /// </summary>
        System.Collections.Immutable.ImmutableArray<PostoolLayoutPortTypeMaterialAlternatives>? _cache_type_material_ids = null;
        /// <summary>
        /// Applies the same parsing as GetTypeProductAlternatives to
        /// postool_layout_port_type_material_ids and produces
        /// PostoolLayoutPortTypeMaterialAlternatives objects.
        /// </summary>
        public System.Collections.Immutable.ImmutableArray<PostoolLayoutPortTypeMaterialAlternatives> GetTypeMaterialAlternatives()
        {
            if(_cache_type_material_ids.HasValue)
            {
                return _cache_type_material_ids!.Value;
            }

            var values = System.Collections.Immutable.ImmutableArray.ToImmutableArray(
                postool_layout_port_type_material_ids.Split(';')
                .Where(s => !string.IsNullOrEmpty(s))
                .Select(s =>
                {
                    var is_additional = s.Contains('+');
                    var is_optional = s.Contains('?');
                    if(!s.All(c => char.IsDigit(c) || c == ','))
                    {
                        s = new string(s.Where(c => char.IsDigit(c) || c == ',').ToArray());
                    }

                    return new PostoolLayoutPortTypeMaterialAlternatives(
                        _wrapper,
                        this,
                        s.Split(',').Select(i => (RowIdentifier)i.ToLong()).Where(i => (long)i != 0),
                        is_optional,
                        is_additional);
                }));

            _cache_type_material_ids = values;

            return values;
        }
    }

    /// <summary>
    /// Describes the postool_layout_port table: its name, the model type that represents a row, and
    /// each column's name and type.
    /// </summary>
    public sealed class PostoolLayoutPortTable
        : Table
    {
        public PostoolLayoutPortTable()
            : base("postool_layout_port", typeof(PostoolLayoutPortModel))
        {
            // One mapping per model property, with names and types matching the Column attributes
            // in PostoolLayoutPortModel.
            AddMapping("postool_layout_port_comment", typeof(string));
            AddMapping("postool_layout_port_division_id", typeof(RowIdentifier));
            AddMapping("postool_layout_port_postool_layout_id", typeof(RowIdentifier), is_indexed: true);
            AddMapping("postool_layout_port_postool_port", typeof(string));
            AddMapping("postool_layout_port_type_material_ids", typeof(string));
            AddMapping("postool_layout_port_type_postool_id", typeof(RowIdentifier));
            AddMapping("postool_layout_port_type_product_ids", typeof(string));
        }
    }
}
