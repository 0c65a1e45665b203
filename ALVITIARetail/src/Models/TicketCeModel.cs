/*
 * Maps one row of the ticket_ce table onto a model whose column values are kept in the base Model
 * storage, each property reading and writing its slot through a fixed PropertyNameHash key. The id
 * properties feed GetRelated for the related-model accessors, and feed the division and
 * division-cluster services in GetDivision and GetDivisionCluster. GetStatusType first resolves
 * the cluster and then checks ticket_ce_status against that cluster's status groups from
 * TicketCeService. Load normalizes ticket_ce_todo after the base load, and three getter-only
 * properties publish extra JSON keys built from current columns.
 */
namespace ALVITIA.Models
{
  using System.Linq;
  using DatabaseSchema;
  using Framework;
  using Newtonsoft.Json;
  using Standard;
  using Standard.Attributes;
  using Standard.JsonConverters;
  using Retail;
  using Retail.Models;

  /// <summary>
  /// Bound to TicketCeTable through the generic base; every property below with a Column attribute
  /// has a mapping of the same name and type in that table's constructor, so adding, renaming or
  /// retyping a column means changing both places.
  /// </summary>
  [Table("ticket_ce")]
  public class TicketCeModel : Model<TicketCeTable>
  {
    /// <summary>
    /// Normal creation path; the given parameters are passed to the base model unchanged.
    /// </summary>
    public TicketCeModel(ModelParameters parameters) : base(parameters)
    {
    }

    /// <summary>
    /// Builds an instance in Empty mode with no parameters from the caller; it is private, so only
    /// code inside this class can use it.
    /// </summary>
    private TicketCeModel() : base(new ModelParameters { Mode = ModelCreationMode.Empty })
    {
    }

    /// <summary>
    /// This one is needed for JSON Deserializer operations.
    /// </summary>
    [JsonConstructor]
    private TicketCeModel(
      [JsonProperty] ServerIdentifier server_id,
      [JsonProperty] RowIdentifier id) : base(new ModelParameters { Mode = ModelCreationMode.Deserializer, server_id = server_id, id = id })
    {
    }

    /// <summary>
    /// Every related-model accessor follows the same pattern: GetRelated is asked for models of one
    /// type keyed by one id column, and the first hit is returned. If GetRelated gives null or an
    /// empty sequence, the result is null, so callers must check before use.
    /// </summary>
    public ListDivisionClusterModel GetListDivisionCluster()
    {
      var _related = GetRelated<ListDivisionClusterModel>(ticket_ce_division_cluster_id);
      return _related?.FirstOrDefault();
    }

    public ListDivisionModel GetListDivision()
    {
      var _related = GetRelated<ListDivisionModel>(ticket_ce_division_id);
      return _related?.FirstOrDefault();
    }

    public FmsSurveyActionModel GetFmsSurveyAction()
    {
      var _related = GetRelated<FmsSurveyActionModel>(fms_survey_action_id);
      return _related?.FirstOrDefault();
    }

    public PostoolModel GetPostool()
    {
      var _related = GetRelated<PostoolModel>(postool_id);
      return _related?.FirstOrDefault();
    }

    public ProductModel GetProduct()
    {
      var _related = GetRelated<ProductModel>(product_id);
      return _related?.FirstOrDefault();
    }

    public ShopContactModel GetShopContact()
    {
      var _related = GetRelated<ShopContactModel>(shop_contact_id);
      return _related?.FirstOrDefault();
    }

    public ShopModel GetShop()
    {
      // The shop is looked up by ticket_ce_shop_id, the same column that the deprecated shop_id
      // JSON key publishes.
      var _related = GetRelated<ShopModel>(ticket_ce_shop_id);
      return _related?.FirstOrDefault();
    }

    public UserModel GetUser()
    {
      var _related = GetRelated<UserModel>(user_id);
      return _related?.FirstOrDefault();
    }

    [Column("fms_survey_action_id")]
    [JsonProperty("fms_survey_action_id")]
    public RowIdentifier fms_survey_action_id
    {
      // The getter and setter must use the same hash constant; if they differ, written values
      // would not be read back. Id, uint and timestamp properties return whatever the base storage
      // yields, with no null replacement.
      get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)8607582758803078867L); }
      set { SetPropertyValue<RowIdentifier>((PropertyNameHash)8607582758803078867L, value); }
    }

    [Column("postool_id")]
    [JsonProperty("postool_id")]
    public RowIdentifier postool_id
    {
      // Negative hash constants are wrapped in unchecked, matching the other negative keys in this
      // class; positive keys are cast directly.
      get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8230990462477713809L))); }
      set { SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-8230990462477713809L)), value); }
    }

    [Column("product_id")]
    [JsonProperty("product_id")]
    public RowIdentifier product_id
    {
      get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)1533110091135167939L); }
      set { SetPropertyValue<RowIdentifier>((PropertyNameHash)1533110091135167939L, value); }
    }

    [Column("shop_contact_id")]
    [JsonProperty("shop_contact_id")]
    public RowIdentifier shop_contact_id
    {
      get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-1844748450997260505L))); }
      set { SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-1844748450997260505L)), value); }
    }

    [Column("ticket_ce_assigned_to")]
    [JsonProperty("ticket_ce_assigned_to")]
    public string ticket_ce_assigned_to
    {
      // A missing or null stored value reads as an empty string, so string properties never return
      // null. The setter stores the value as given, so null can still be written.
      get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-913186710652895709L))) ?? string.Empty; }
      set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-913186710652895709L)), value); }
    }

    [Column("ticket_ce_category")]
    [JsonProperty("ticket_ce_category")]
    public string ticket_ce_category
    {
      get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-5507512582905833097L))) ?? string.Empty; }
      set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-5507512582905833097L)), value); }
    }

    [Column("ticket_ce_comment")]
    [JsonProperty("ticket_ce_comment")]
    public string ticket_ce_comment
    {
      get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-5477207215404588679L))) ?? string.Empty; }
      set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-5477207215404588679L)), value); }
    }

    [Column("ticket_ce_comment2")]
    [JsonProperty("ticket_ce_comment2")]
    public string ticket_ce_comment2
    {
      get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-6908772996638896107L))) ?? string.Empty; }
      set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-6908772996638896107L)), value); }
    }

    [Column("ticket_ce_comment3")]
    [JsonProperty("ticket_ce_comment3")]
    public string ticket_ce_comment3
    {
      get { return GetPropertyValue<string>((PropertyNameHash)6467338083960698061L) ?? string.Empty; }
      set { SetPropertyValue<string>((PropertyNameHash)6467338083960698061L, value); }
    }

    [Column("ticket_ce_comment4")]
    [JsonProperty("ticket_ce_comment4")]
    public string ticket_ce_comment4
    {
      get { return GetPropertyValue<string>((PropertyNameHash)6947916610241396104L) ?? string.Empty; }
      set { SetPropertyValue<string>((PropertyNameHash)6947916610241396104L, value); }
    }

    [Column("ticket_ce_comment6")]
    [JsonProperty("ticket_ce_comment6")]
    public string ticket_ce_comment6
    {
      get { return GetPropertyValue<string>((PropertyNameHash)1175383905152792843L) ?? string.Empty; }
      set { SetPropertyValue<string>((PropertyNameHash)1175383905152792843L, value); }
    }

    [Column("ticket_ce_comment7")]
    [JsonProperty("ticket_ce_comment7")]
    public string ticket_ce_comment7
    {
      get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-3227054333642441496L))) ?? string.Empty; }
      set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-3227054333642441496L)), value); }
    }

    [Column("ticket_ce_confirm_date")]
    [JsonProperty("ticket_ce_confirm_date")]
    public string ticket_ce_confirm_date
    {
      get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-1290457695769488250L))) ?? string.Empty; }
      set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-1290457695769488250L)), value); }
    }

    /// <summary>
    /// Marked Indexed; the same three columns, division cluster, division and shop, are the ones
    /// mapped with the extra true flag in TicketCeTable.
    /// </summary>
    [Column("ticket_ce_division_cluster_id")]
    [JsonProperty("ticket_ce_division_cluster_id")]
    [Indexed]
    public RowIdentifier ticket_ce_division_cluster_id
    {
      get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)2562057573054225083L); }
      set { SetPropertyValue<RowIdentifier>((PropertyNameHash)2562057573054225083L, value); }
    }

    [Column("ticket_ce_division_id")]
    [JsonProperty("ticket_ce_division_id")]
    [Indexed]
    public RowIdentifier ticket_ce_division_id
    {
      get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)6764470586440472172L); }
      set { SetPropertyValue<RowIdentifier>((PropertyNameHash)6764470586440472172L, value); }
    }

    [Column("ticket_ce_email_cc_user_id")]
    [JsonProperty("ticket_ce_email_cc_user_id")]
    public RowIdentifier ticket_ce_email_cc_user_id
    {
      get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)7254790694293343208L); }
      set { SetPropertyValue<RowIdentifier>((PropertyNameHash)7254790694293343208L, value); }
    }

    [Column("ticket_ce_id_followup")]
    [JsonProperty("ticket_ce_id_followup")]
    public RowIdentifier ticket_ce_id_followup
    {
      get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-6347546380749584999L))); }
      set { SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-6347546380749584999L)), value); }
    }

    [Column("ticket_ce_label")]
    [JsonProperty("ticket_ce_label")]
    public string ticket_ce_label
    {
      get { return GetPropertyValue<string>((PropertyNameHash)8848391002073910606L) ?? string.Empty; }
      set { SetPropertyValue<string>((PropertyNameHash)8848391002073910606L, value); }
    }

    [Column("ticket_ce_pickup_date_desired")]
    [JsonProperty("ticket_ce_pickup_date_desired")]
    public string ticket_ce_pickup_date_desired
    {
      get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-11877006707968624L))) ?? string.Empty; }
      set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-11877006707968624L)), value); }
    }

    [Column("ticket_ce_priority")]
    [JsonProperty("ticket_ce_priority")]
    public string ticket_ce_priority
    {
      get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-5252905282002869661L))) ?? string.Empty; }
      set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-5252905282002869661L)), value); }
    }

    /// <summary>
    /// Indexed like the division columns, and also read by GetShop and by the deprecated shop_id
    /// JSON key.
    /// </summary>
    [Column("ticket_ce_shop_id")]
    [JsonProperty("ticket_ce_shop_id")]
    [Indexed]
    public RowIdentifier ticket_ce_shop_id
    {
      get { return GetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-2268766183390149884L))); }
      set { SetPropertyValue<RowIdentifier>(unchecked((PropertyNameHash)(-2268766183390149884L)), value); }
    }

    [Column("ticket_ce_spare_parts")]
    [JsonProperty("ticket_ce_spare_parts")]
    public string ticket_ce_spare_parts
    {
      get { return GetPropertyValue<string>((PropertyNameHash)306488418384936004L) ?? string.Empty; }
      set { SetPropertyValue<string>((PropertyNameHash)306488418384936004L, value); }
    }

    [Column("ticket_ce_status")]
    [JsonProperty("ticket_ce_status")]
    public string ticket_ce_status
    {
      get { return GetPropertyValue<string>((PropertyNameHash)3193002566130246368L) ?? string.Empty; }
      set { SetPropertyValue<string>((PropertyNameHash)3193002566130246368L, value); }
    }

    [Column("ticket_ce_target_date")]
    [JsonProperty("ticket_ce_target_date")]
    public string ticket_ce_target_date
    {
      get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-479070852329451965L))) ?? string.Empty; }
      set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-479070852329451965L)), value); }
    }

    [Column("ticket_ce_target_shop_paceline_id")]
    [JsonProperty("ticket_ce_target_shop_paceline_id")]
    public string ticket_ce_target_shop_paceline_id
    {
      get { return GetPropertyValue<string>((PropertyNameHash)8495536511001404376L) ?? string.Empty; }
      set { SetPropertyValue<string>((PropertyNameHash)8495536511001404376L, value); }
    }

    /// <summary>
    /// JSON reads and writes of this count go through UnsignedIntConverter rather than the default
    /// number handling, like the two worktime columns below.
    /// </summary>
    [Column("ticket_ce_technicians_planned")]
    [JsonProperty("ticket_ce_technicians_planned")]
    [JsonConverter(typeof(UnsignedIntConverter))]
    public uint ticket_ce_technicians_planned
    {
      get { return GetPropertyValue<uint>((PropertyNameHash)7175969862387164855L); }
      set { SetPropertyValue<uint>((PropertyNameHash)7175969862387164855L, value); }
    }

    /// <summary>
    /// The three timestamp columns use UnixTimestampWrittenOutConverter for their JSON form, while
    /// storage uses the UnixTimestamp mapping in the table.
    /// </summary>
    [Column("ticket_ce_time_created")]
    [JsonProperty("ticket_ce_time_created")]
    [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
    public UnixTimestamp ticket_ce_time_created
    {
      get { return GetPropertyValue<UnixTimestamp>((PropertyNameHash)400594627795122139L); }
      set { SetPropertyValue<UnixTimestamp>((PropertyNameHash)400594627795122139L, value); }
    }

    [Column("ticket_ce_time_done")]
    [JsonProperty("ticket_ce_time_done")]
    [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
    public UnixTimestamp ticket_ce_time_done
    {
      get { return GetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-798236168001339424L))); }
      set { SetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-798236168001339424L)), value); }
    }

    [Column("ticket_ce_time_technician_done")]
    [JsonProperty("ticket_ce_time_technician_done")]
    [JsonConverter(typeof(UnixTimestampWrittenOutConverter))]
    public UnixTimestamp ticket_ce_time_technician_done
    {
      get { return GetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-4374101890239675187L))); }
      set { SetPropertyValue<UnixTimestamp>(unchecked((PropertyNameHash)(-4374101890239675187L)), value); }
    }

    [Column("ticket_ce_todo")]
    [JsonProperty("ticket_ce_todo")]
    public string ticket_ce_todo
    {
      get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-5200296423201259285L))) ?? string.Empty; }
      set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-5200296423201259285L)), value); }
    }

    [Column("ticket_ce_todo_description")]
    [JsonProperty("ticket_ce_todo_description")]
    public string ticket_ce_todo_description
    {
      get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-3096431715403261958L))) ?? string.Empty; }
      set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-3096431715403261958L)), value); }
    }

    [Column("ticket_ce_todo_reason")]
    [JsonProperty("ticket_ce_todo_reason")]
    public string ticket_ce_todo_reason
    {
      get { return GetPropertyValue<string>((PropertyNameHash)234025233314869982L) ?? string.Empty; }
      set { SetPropertyValue<string>((PropertyNameHash)234025233314869982L, value); }
    }

    [Column("ticket_ce_user_company_technician")]
    [JsonProperty("ticket_ce_user_company_technician")]
    public string ticket_ce_user_company_technician
    {
      get { return GetPropertyValue<string>(unchecked((PropertyNameHash)(-737649425676145924L))) ?? string.Empty; }
      set { SetPropertyValue<string>(unchecked((PropertyNameHash)(-737649425676145924L)), value); }
    }

    [Column("ticket_ce_worktime")]
    [JsonProperty("ticket_ce_worktime")]
    [JsonConverter(typeof(UnsignedIntConverter))]
    public uint ticket_ce_worktime
    {
      get { return GetPropertyValue<uint>((PropertyNameHash)8602369967017557741L); }
      set { SetPropertyValue<uint>((PropertyNameHash)8602369967017557741L, value); }
    }

    [Column("ticket_ce_worktime_planned")]
    [JsonProperty("ticket_ce_worktime_planned")]
    [JsonConverter(typeof(UnsignedIntConverter))]
    public uint ticket_ce_worktime_planned
    {
      get { return GetPropertyValue<uint>((PropertyNameHash)6138766070267969933L); }
      set { SetPropertyValue<uint>((PropertyNameHash)6138766070267969933L, value); }
    }

    [Column("user_id")]
    [JsonProperty("user_id")]
    public RowIdentifier user_id
    {
      get { return GetPropertyValue<RowIdentifier>((PropertyNameHash)4697893641688686072L); }
      set { SetPropertyValue<RowIdentifier>((PropertyNameHash)4697893641688686072L, value); }
    }

    /// <summary>
    /// Fetches the division from ListDivisionService using this row's division id together with its
    /// server_id, so the same id on different servers can resolve to different divisions.
    /// </summary>
    public Division GetDivision()
    {
      return Wrapper.Get<ListDivisionService>().Get(ticket_ce_division_id, server_id);
    }

    /// <summary>
    /// Prefers the ticket's own cluster id. When that id is RowIdentifier.Zero, the cluster is
    /// taken from the ticket's division instead, so a ticket with only a division set still gets a
    /// cluster.
    /// </summary>
    public DivisionCluster GetDivisionCluster()
    {
      if (ticket_ce_division_cluster_id == RowIdentifier.Zero)
      {
        return GetDivision().GetDivisionCluster();
      }

      return Wrapper.Get<ListDivisionClusterService>().Get(ticket_ce_division_cluster_id, server_id);
    }

    /// <summary>
    /// Classifies the free-text status into one of four groups, using the status lists that belong
    /// to the resolved cluster, so the same status code can fall into different groups for tickets
    /// in different clusters.
    /// </summary>
    public TicketCeStatusType GetStatusType()
    {
      var cluster = GetDivisionCluster();

      // The checks run in a fixed order, OPEN, PROGRESS, EVIDENCE, DONE, and the first match wins.
      // For example, a status listed for both open and done in one cluster returns OPEN.
      if (ticket_ce_status.IsAny(Wrapper.Get<TicketCeService>().GetStatusesForOpen(cluster)))
      {
        return TicketCeStatusType.OPEN;
      }

      if (ticket_ce_status.IsAny(Wrapper.Get<TicketCeService>().GetStatusesForProgress(cluster)))
      {
        return TicketCeStatusType.PROGRESS;
      }

      if (ticket_ce_status.IsAny(Wrapper.Get<TicketCeService>().GetStatusesForEvidence(cluster)))
      {
        return TicketCeStatusType.EVIDENCE;
      }

      if (ticket_ce_status.IsAny(Wrapper.Get<TicketCeService>().GetStatusesForDone(cluster)))
      {
        return TicketCeStatusType.DONE;
      }

      // Reached when the status, including an empty one, is in none of the four lists.
      return TicketCeStatusType.UNKNOWN;
    }

    /// <summary>
    /// Display text only, excluded from JSON. It is recomputed on every read through ListService
    /// lookups.
    /// </summary>
    [JsonIgnore]
    public string ticket_ce_status_readable
    {
      get
      {
        // For the ASSIGNED status, the text names the party being waited for: a fixed prefix plus
        // the ticket_ce_assigned_to value looked up in the assigned-to list, with the raw value
        // passed as the second argument.
        if (ticket_ce_status == "ASSIGNED")
        {
          return "Warten auf " + Wrapper.Get<ListService>().ListTicketCeAssignedTo.Get((OptionKey)ticket_ce_assigned_to, ticket_ce_assigned_to);
        }

        // Every other status, including an empty one, is looked up in the status list by its code,
        // with the raw code passed as the second argument.
        return Wrapper.Get<ListService>().ListTicketCeStatus.Get((OptionKey)ticket_ce_status, ticket_ce_status);
      }
    }

    public override void Load()
    {
      base.Load();

      if (!string.IsNullOrEmpty(ticket_ce_todo))
      {
        ticket_ce_todo = ticket_ce_todo?.ToUpper() ?? string.Empty;
      }
    }

    /// <summary>
    /// Adds an extra JSON key "devision_id" holding the division id as text; it has no setter, so
    /// it only appears on serialization and is not a table column.
    /// </summary>
    [JsonProperty("devision_id")]
    public string __deprecated_devision_id
    {
      get { return ticket_ce_division_id.ToString(); }
    }

    [JsonProperty("shop_id")]
    public string __deprecated_shop_id
    {
      get { return ticket_ce_shop_id.ToString(); }
    }

    /// <summary>
    /// Adds "shop_id_target" with the target shop paceline value unchanged; because that getter
    /// never returns null, this key is an empty string rather than null when unset.
    /// </summary>
    [JsonProperty("shop_id_target")]
    public string __deprecated_shop_id_target
    {
      get { return ticket_ce_target_shop_paceline_id; }
    }
  }
}
