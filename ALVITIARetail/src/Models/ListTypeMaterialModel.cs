/*
 * Defines the record type for rows of the list_type_material table and derives readable category
 * names and breadcrumb-style display names from it. Each column property stores its value through
 * the base Model's keyed property store. GetCategory and GetCategorySub use a stored value if it
 * is set; otherwise they derive one from type_material_title by cutting off bracketed parts and
 * trimming trailing size characters. The display-name methods join the division title, looked up
 * through ListDivisionService, with these categories and the material title, separated by " > ".
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using Newtonsoft.Json;
using ALVITIA.Framework;

namespace ALVITIA.Models
{
    /// <summary>
    /// The generic argument links the model to ListTypeMaterialTable, which declares the same
    /// column names and types.
    /// </summary>
    [Table("list_type_material")]
    public sealed class ListTypeMaterialModel : Model<ListTypeMaterialTable>
    {
        public ListTypeMaterialModel(ModelParameters parameters) : base(parameters) { }
        /// <summary>
        /// The private parameterless constructor creates an instance in New mode, while the JSON
        /// constructor rebuilds an Existing row from its server_id and id.
        /// </summary>
        private ListTypeMaterialModel() : base(new ModelParameters() { Mode = ModelCreationMode.New }) { }
        [JsonConstructor] private ListTypeMaterialModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.Existing, server_id = server_id, id = id }) { }

        /// <summary>
        /// Each column property reads and writes through GetPropertyValue/SetPropertyValue using
        /// its own fixed key, and a getter and setter must share the same key. String getters turn
        /// null into an empty string; RowIdentifier getters return the stored value as it is.
        /// </summary>
        [Column("type_material_bg_color"), JsonProperty("type_material_bg_color")] public string type_material_bg_color { get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-6640430887837366253L))) ?? string.Empty; set => SetPropertyValue(unchecked((PropertyNameHash)(-6640430887837366253L)), value); }
        [Column("type_material_category"), JsonProperty("type_material_category")] public string type_material_category { get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-8394887573942332986L))) ?? string.Empty; set => SetPropertyValue(unchecked((PropertyNameHash)(-8394887573942332986L)), value); }
        [Column("type_material_category_sub"), JsonProperty("type_material_category_sub")] public string type_material_category_sub { get => GetPropertyValue<string>((PropertyNameHash)7973610194125560535L) ?? string.Empty; set => SetPropertyValue((PropertyNameHash)7973610194125560535L, value); }
        /// <summary>
        /// Indexed here matches the true flag passed for this column in
        /// ListTypeMaterialTable.AddMapping, and the same holds for the division id and the title.
        /// </summary>
        [Column("type_material_division_cluster_id"), JsonProperty("type_material_division_cluster_id"), Indexed] public RowIdentifier type_material_division_cluster_id { get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-2801214394277406626L))); set => SetPropertyValue(unchecked((PropertyNameHash)(-2801214394277406626L)), value); }
        [Column("type_material_division_id"), JsonProperty("type_material_division_id"), Indexed] public RowIdentifier type_material_division_id { get => GetPropertyValue<RowIdentifier>((PropertyNameHash)1384025574360056217L); set => SetPropertyValue((PropertyNameHash)1384025574360056217L, value); }
        [Column("type_material_ean"), JsonProperty("type_material_ean")] public string type_material_ean { get => GetPropertyValue<string>((PropertyNameHash)6442177311095689333L) ?? string.Empty; set => SetPropertyValue((PropertyNameHash)6442177311095689333L, value); }
        [Column("type_material_file_guid"), JsonProperty("type_material_file_guid")] public string type_material_file_guid { get => GetPropertyValue<string>((PropertyNameHash)5379323264400763492L) ?? string.Empty; set => SetPropertyValue((PropertyNameHash)5379323264400763492L, value); }
        [Column("type_material_title"), JsonProperty("type_material_title"), Indexed] public string type_material_title { get => GetPropertyValue<string>((PropertyNameHash)7530276751843515673L) ?? string.Empty; set => SetPropertyValue((PropertyNameHash)7530276751843515673L, value); }
        [Column("type_material_title_sub"), JsonProperty("type_material_title_sub")] public string type_material_title_sub { get => GetPropertyValue<string>(unchecked((PropertyNameHash)(-3637302009824828658L))) ?? string.Empty; set => SetPropertyValue(unchecked((PropertyNameHash)(-3637302009824828658L)), value); }
        [Column("type_material_type_validator_id"), JsonProperty("type_material_type_validator_id")] public RowIdentifier type_material_type_validator_id { get => GetPropertyValue<RowIdentifier>((PropertyNameHash)3081895328781062481L); set => SetPropertyValue((PropertyNameHash)3081895328781062481L, value); }
        [Column("type_material_user_id"), JsonProperty("type_material_user_id")] public RowIdentifier type_material_user_id { get => GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-9053991355800749347L))); set => SetPropertyValue(unchecked((PropertyNameHash)(-9053991355800749347L)), value); }

        /// <summary>
        /// Both lookups go through a service taken from Wrapper, keyed by the stored id and this
        /// row's server_id.
        /// </summary>
        public Division GetDivision() => Wrapper.Get<ListDivisionService>().Get(type_material_division_id, server_id);
        public DivisionCluster GetDivisionCluster() => Wrapper.Get<ListDivisionClusterService>().Get(type_material_division_cluster_id, server_id);

        /// <summary>
        /// This property has no Column or JsonProperty attribute, so it is not one of the mapped
        /// columns.
        /// </summary>
        public ImageResource ImageResource { get; set; }

        public override void Load()
        {
            base.Load();
        }

        ///<summary>
        ///Returns the stored category, or derives it from the first word of the title.
        ///Returns the translated "#unknown" text if no category could be derived.
        ///</summary>
        public string GetCategory()
        {
            // A stored category that is not blank wins, and no derivation runs.
            if (!string.IsNullOrWhiteSpace(type_material_category)) return type_material_category;

            var category = type_material_title ?? string.Empty;

            // Cutting at the first '[' and then at the first '(' keeps only the text before either
            // bracket, so "Polo-42 [S-M-L]" becomes "Polo-42 ".
            category = category.Split('[')[0];//Remove all numbers and sizes after [t-s-m-l or similar
            category = category.Split('(')[0];//Remove all numbers and sizes after (2-3-4-5-6 )
            category = category.TrimEnd();
            //Get first word ( i.e just the product name )
            var words = category.Split(' ');
            // Split always returns at least one element, so the first word is always taken; an
            // empty title yields "".
            if (words.Length >= 1) category = words[0].ToLowerInvariant().UppercaseFirst();

            // A single word contains no space, so this pattern can only match if a tab or similar
            // whitespace survived the split; in practice the trailing digits, '-', '(', 's', 'f'
            // and 'w' are trimmed, so "Polo-42" becomes "Polo".
            if (!System.Text.RegularExpressions.Regex.IsMatch(category, @"\s[A-Za-z][0-9]$"))
            {
                //Remove trailing numbers and size letters, unless it looks like the end of a true size.
                category = category.TrimEnd(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '-', '(', 's', 'f', 'w' });
            }

            //Uppercase a short leading prefix before a dash.
            category = Regex.Replace(category, @"^([A-Za-z]{1,3})-", m => $"{m.Groups[1].Value.ToUpperInvariant()}-");

            // An empty result, for example from an empty title or one made only of trimmed
            // characters, falls back to the translated "#unknown".
            return category.NullIfEmpty() ?? "#unknown".Translate();
        }
        /// <summary>
        /// Works like GetCategory, but uses the stored sub-category or the first two words of the
        /// title.
        /// </summary>
        public string GetCategorySub()
        {
            if (!string.IsNullOrWhiteSpace(type_material_category_sub)) return type_material_category_sub;

            var category = type_material_title ?? string.Empty;

            category = category.Split('[')[0];//Remove all numbers and sizes after [t-s-m-l or similar
            category = category.Split('(')[0];//Remove all numbers and sizes after (2-3-4-5-6 )
            category = category.TrimEnd();
            //Get first two words
            var words = category.Split(' ');
            // With fewer than two words, the trimmed title is kept as it is, without the case
            // changes.
            if (words.Length >= 2) category = $"{words[0].ToLowerInvariant().UppercaseFirst()} {words[1].ToLowerInvariant().UppercaseFirst()}";

            // Here the pattern can match, because two words are joined by a space: a second word
            // made of one letter and one digit keeps its ending, so "Shirt M2" is not trimmed,
            // while "Polo Shirt42" becomes "Polo Shirt".
            if (!System.Text.RegularExpressions.Regex.IsMatch(category, @"\s[A-Za-z][0-9]$"))
            {
                //Remove trailing numbers and size letters, unless it looks like the end of a true size.
                category = category.TrimEnd(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '-', '(', 's', 'f', 'w' });
            }

            //Uppercase a short leading prefix before a dash.
            category = Regex.Replace(category, @"^([A-Za-z]{1,3})-", m => $"{m.Groups[1].Value.ToUpperInvariant()}-");

            return category.NullIfEmpty() ?? "#unknown".Translate();
        }

        /// <summary>
        /// The short name is "division title &gt; material title", with no category levels.
        /// </summary>
        protected override string _getDisplayNameShort()
        {
            StringBuilder allCategories = new StringBuilder();

            // GetDivision makes a service lookup on each call, and its division_title is used
            // directly.
            allCategories.Append(GetDivision().division_title);
            allCategories.Append(" > ");
            allCategories.Append(type_material_title ?? string.Empty);

            return allCategories.ToString();
        }

        /// <summary>
        /// The long name inserts the derived category and sub-category, giving "division &gt;
        /// category &gt; sub-category &gt; title".
        /// </summary>
        protected override string _getDisplayNameLong()
        {
            StringBuilder allCategories = new StringBuilder();

            allCategories.Append(GetDivision().division_title);
            allCategories.Append(" > ");
            allCategories.Append(GetCategory());
            allCategories.Append(" > ");
            allCategories.Append(GetCategorySub());
            allCategories.Append(" > ");
            allCategories.Append(type_material_title ?? string.Empty);

            return allCategories.ToString();
        }

        /// <summary>
        /// Gives the same path as the long display name but leaves out the material title, so it
        /// names the category level only.
        /// </summary>
        public string GetDisplayNameCategory()
        {
            StringBuilder allCategories = new StringBuilder();

            allCategories.Append(GetDivision().division_title);
            allCategories.Append(" > ");
            allCategories.Append(GetCategory());
            allCategories.Append(" > ");
            allCategories.Append(GetCategorySub());

            return allCategories.ToString();
        }
    }
}
