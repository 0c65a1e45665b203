/*
 * Maps one row of the sis table to a model with two row-identifier columns, which it reads and
 * writes through the base Model's keyed property store. It also follows those identifiers to the
 * related postool and list-type rows. The public constructor takes parameters from the caller. The
 * private constructors build a new item, or, through Json deserialisation, an existing item named
 * by server_id and id.
 */
using System.Collections.Generic;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;
using ALVITIA.Standard.Attributes;
using Newtonsoft.Json;

namespace ALVITIA.Models
{
    [TableAttribute("sis")]
    public sealed class SisModel : Model<SisTable>
    {
        public SisModel(ModelParameters parameters) : base(parameters)
        {
        }
        private SisModel() : base(new ModelParameters { Mode = ModelCreationMode.NewItem })
        {}
        [JsonConstructor]
        private SisModel([JsonProperty] ServerIdentifier server_id, [JsonProperty] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.ExistingItem, server_id = server_id, id = id })
        {
        }

        public PostoolModel GetPostool()
        {
            var x = GetRelated<PostoolModel>(s17_postool_id);
            // GetRelated may return a null list. That case and an empty list both give a null
            // model; otherwise the first related model is returned.
            if (x == default(IReadOnlyList<PostoolModel>)) return default(PostoolModel);
            return x.FirstOrDefault();
        }
        public ListTypeSisModel GetListTypeSis()
        {
            var x = GetRelated<ListTypeSisModel>(type_sis_id);
            if (x == default(IReadOnlyList<ListTypeSisModel>)) return default(ListTypeSisModel);
            return x.FirstOrDefault();
        }
        [ColumnAttribute("s17_postool_id")]
        [JsonProperty("s17_postool_id")]
        [IndexedAttribute]
        public RowIdentifier s17_postool_id
        {
            // The getter and setter must use the same key, or reads would no longer see what
            // writes stored.
            get => GetPropertyValue<RowIdentifier>(-1202097902436051868);
            set => SetPropertyValue(-1202097902436051868, value);
        }

        [ColumnAttribute("type_sis_id")]
        [JsonProperty("type_sis_id")]
        public RowIdentifier type_sis_id
        {
            get => GetPropertyValue<RowIdentifier>(-1463284911825234050);
            set => SetPropertyValue(-1463284911825234050, value);
        }
    }
}
