/*
 * Decides which type_postools a shop may request by testing each one against request orderlimit
 * rules. FilterTypePostoolsAsync first checks an account setting, then builds a signed tally of
 * type_postools already in the shop or pending in open inquiries. It passes a per-rule predicate
 * to the base class's _matchTargetModelAsync. That predicate combines shop and type_postool
 * criteria, the inquiry layout, an amount comparison against the tally and optional rule code, and
 * each step can only narrow the result. An optional debug list collects a readable trace of every
 * step.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Standard;
using ALVITIA.Logging;

namespace ALVITIA.Retail
{
	public sealed class RequestOrderlimitRuleRules : VisibilityRulesWithSourceUser<RequestOrderlimitRuleModel> {
		public RequestOrderlimitRuleRules (Wrapper wrapper, IUser source_user) : base(wrapper, source_user) {

		}

		/// <summary>
		/// Supplies the rule set the base class evaluates, read through
		/// RequestOrderlimitRuleService.
		/// </summary>
		protected override IReadOnlyList<RequestOrderlimitRuleModel> _getAllRules ()
		{
			// Upper bound handed to GetAll, so at most this many rules take part in any
			// evaluation.
			const int MaxNumberOfRules = 10000;

			return _wrapper.Get<RequestOrderlimitRuleService> ().GetAll (MaxNumberOfRules);
		}

		/// <summary>Filters the list of type_postools the user may request, given the shop and possibly type_postools already ordered.</summary>
		/// <param name="shop">The shop in which the parcel will be ordered.</param>
		/// <param name="type_postools">List of type_postools.</param>
		/// <param name="request_entity">Represents the kind of request that raised the need of this method (eg inquiry, parceltransfer, discoveryticket).</param>
		/// <param name="debug">List to which debug output will be appended, or null if no debug output shall be created.</param>
		/// <returns>Returns the filtered type_postools.</returns>
		public async Task<IEnumerable<ListTypePostoolModel>> FilterTypePostoolsAsync (ShopModel shop, IEnumerable<ListTypePostoolModel> type_postools, Model request_entity, List<string> debug)
		{
			// The table name becomes part of the settings key, so enabling is switched per target
			// table.
			var table_name = Tables.GetTable (typeof(ListTypePostoolModel)).TableName;

			// check if enabled:

			if (!_wrapper.Settings ().GetOrEnsureExists ((SettingsKey) ("request.orderlimit."+table_name+".enabled"), () => true, new SettingsStorageParameters { Priority = SettingsPriority.Default, Storage = SettingsStorage.Account })) {
				// With the setting off, the input is returned unchanged; the setting is created
				// with value true in account storage if missing.
				return type_postools;
			}

			// get information about postools

			var type_postools_in_shop = this._getTheoreticalAmountOfTypePostools (shop, request_entity);

			// The tally is computed once per call and shared by every rule evaluation below.
			debug?.Add ("Amount of type_postools in shop:\n\n" + (type_postools_in_shop.Select (s => "- " + s.ToString ())).Join ("\n") + "\n\n");

			var ret = new List<ListTypePostoolModel> ();

			foreach (var type_postool in type_postools) {
				// Every rule is offered to the predicate; a type_postool is kept only when
				// _matchTargetModelAsync reports true for it.
				if (await _matchTargetModelAsync (type_postool, (rule) => true, async (tp, r) => {

					// Shop and type_postool criteria come first; later checks use &= and so can
					// only turn a match off.
					var is_match = this._matchShop (shop, r) && this._matchTypePostool (tp, r);

					if (is_match) {

						// The layout check runs only when the request is an inquiry; other request
						// kinds skip it.
						var inquiry = request_entity as InquiryModel;

						if (inquiry != null) {
							// The rule's layout ids are resolved and joined with commas into one
							// VisibilityValue, then matched against the inquiry's layout.
							var value = (VisibilityValue) this._wrapper.Get<ListTypePostoolLayoutService> ().ResolveKeys (r.request_orderlimit_rule_type_postool_layout_id).Join (",");

							var matches = value.Match (inquiry.type_postool_layout_id);

							is_match &= matches;

							debug?.Add ($"Layout in inquiry is '{inquiry.type_postool_layout_id}', layout in rule is '{value}' => {matches} => result is {is_match}");
						}
					}

					// Amount of type_postools in shop matched by the rule

					var amount = (type_postools_in_shop.Where (tuple => this._matchTypePostool (tuple.TypePostool, r)).Select (tuple => (int)tuple.Amount)).DefaultIfEmpty (0).Sum ();

					// Amount, computed just above, sums the signed tally entries whose
					// type_postool this rule matches, or 0 if none do. Example: two postools in
					// the shop (+1 each) and one pickup inquiry of that type (-1) give 1; with
					// operator "<" and param 2, 1 < 2 holds and the rule still matches.
					if (is_match) {
						var amount_operator = r.request_orderlimit_rule_entity_amount_operator;

						// A null or empty operator means no amount limit for this rule.
						if (amount_operator != null && !string.IsNullOrEmpty (amount_operator)) {
							// The limit is read as an integer, with 0 given to ToInteger as the
							// fallback.
							var param_amount = r.request_orderlimit_rule_entity_amount_param.ToInteger (0);

							var matches = false;

							switch (amount_operator) {
							case "":
								matches = true;
								break;
							case ">":
							// HTML-escaped operators are accepted alongside the plain forms.
							case "&gt;":
								matches = amount > param_amount;
								break;
							case ">=":
							case "&gt;=":
								matches = amount >= param_amount;
								break;
							case "<":
							case "&lt;":
								matches = amount < param_amount;
								break;
							case "<=":
							case "&lt;=":
								matches = amount <= param_amount;
								break;
							case "==":
								matches = amount == param_amount;
								break;
							// An unknown operator leaves matches false, so the rule fails, and the
							// rule is logged as JSON.
							default:
								debug?.Add ($"Invalid amount operator: {amount_operator} in rule {r.id}");

								Log.Warning ("Invalid request_orderlimit_rule_entity_amount_operator: " + r.ToJson ());
								break;
							}

							is_match &= matches;

							debug?.Add ($"Evaluated amount {amount} {amount_operator} {param_amount}: {matches} => result is {is_match}");
						}
					}

					if (is_match)
					{
						// Rule code is evaluated only when every earlier check passed, so the
						// interpreter is not run for rules already rejected.
						var code = r.request_orderlimit_rule_request_rule_code;

						if (code != null && !string.IsNullOrEmpty(code))
						{
							// The ExpressionSource records which rule row and column the code came
							// from.
							var db = new RequestRuleContext(_wrapper, null, 0, new ExpressionSource
							{
								ClassName = "RequestOrderlimitRuleService",
								MethodName = "FilterTypePostoolsAsync",
								CodeTableName = r.Table.TableName,
								CodeEntityId = r.id,
								CodeColumnName = nameof(r.request_orderlimit_rule_request_rule_code)
							});

							// The code can read the candidate type_postool, the shop and the rule
							// itself as call-scoped variables.
							db.SetVariable("type_postool", tp, VariableScope.ScopeOfCall);

							db.SetVariable("shop", shop, VariableScope.ScopeOfCall);

							db.SetVariable("request_orderlimit_rule", r, VariableScope.ScopeOfCall);

							var result = await ExpressionInterpreter.EvaluateCodeAsync(db, code);

							// Whatever the code returns is reduced to a boolean that narrows the
							// match.
							var booleanResult = result.ToBool();

							is_match &= booleanResult;

							debug?.Add($"Evaluated code {code}: {booleanResult.FormatForDebugOutput()} => result is {is_match}");

							Log.Debug($"request_orderlimit_rule_request_rule_code of request_orderlimit_rule_id = {r.id} evaluated to {result.FormatForDebugOutput()} (bool: {booleanResult.FormatForDebugOutput()})");
						}
					}

					return is_match;
				}, debug)) {
					ret.Add (type_postool);
				}
			}

			return ret;
		}

		/// <summary>
		/// One signed entry in the shop's tally: which type_postool, which record produced it, and
		/// whether it adds or removes one.
		/// </summary>
		public struct TypePostoolInShop {
			public ListTypePostoolModel TypePostool;
			public Model SourceModel;
			public string SourceDescription;
			/// <summary>
			/// +1 for a postool present or ordered, -1 for one being picked up.
			/// </summary>
			public long Amount;

			public TypePostoolInShop (ListTypePostoolModel type_postool, Model source_model, string source_description, long amount)
			{
				this.TypePostool = type_postool;
				this.SourceModel = source_model;
				this.SourceDescription = source_description;
				this.Amount = amount;
			}

			public override string ToString ()
			{
				// A plus sign is printed for non-negative amounts, so debug output shows the
				// direction of each entry.
				return $"Amount {(Amount >= 0 ? "+" : "")}{Amount}: type_postool {TypePostool?.id}: {SourceDescription} ({SourceModel?.Table.TableName}_id={SourceModel?.id})";
			}
		}

		/// <summary>Returns a list of type_postools that the shop (specified by shop_id) may order in inquiries (predominantly in type_postool-realignments). The list includes the type_postools which are in inprogress inquiries.</summary>
		/// <param name="shop">The shop for which to get a list of type_postools the shop may order.</param>
		/// <param name="request_entity">Represents the kind of request that raised the need of this method (eg inquiry, parceltransfer, discoveryticket).</param>
		/// <returns>Returns a list of type_postools the shop may order in a typerealignment.</returns>
		ImmutableArray<TypePostoolInShop> _getTheoreticalAmountOfTypePostools (ShopModel shop, Model request_entity)
		{
			var ret = new List<TypePostoolInShop> ();

			// Postools of the shop with no pickup time count +1 each; those whose type_postool
			// cannot be resolved are skipped.
			foreach (var postool in _wrapper.Get<PostoolService>().GetBy(p => p.shop_id == shop.id).Where (p => p.postool_time_pickup.IsNull())) {
				var tp = postool?.GetListTypePostool ();

				if (tp != null) {
					ret.Add (new TypePostoolInShop (tp, postool, "in shop", 1));
				}
			}

			// Only inquiries not DECLINED, DONE or CANCELED affect the tally.
			var inquiries = _wrapper.Get<InquiryService>().GetBy (i => i.shop_id == shop.id).Where (i => i.inquiry_status.IsNone ("DECLINED", "DONE", "CANCELED")).ToImmutableArray();

			var edited_inquiry = request_entity as InquiryModel;

			// The inquiry being edited is added when it is not among them, e.g. not yet stored or
			// in an excluded status, so its own effect is counted.
			if (edited_inquiry != null && inquiries.None(inq => inq.id == edited_inquiry.id)) {
				inquiries = inquiries.Concat( new [] { edited_inquiry }).ToImmutableArray();
			}

			// A realignment inquiry orders its type_postool: +1.
			foreach (var i in inquiries.Where(i => i.inquiry_action == "realignment")) {
				var type_postool = i?.GetListTypePostool ();

				if (type_postool != null) {
					ret.Add (new TypePostoolInShop (type_postool, i, $"inquiry {i.id} of type realignment (ordered postool in inquiry.type_postool_id))", 1));
				}
			}

			// A realignpick inquiry adds its ordered type_postool (+1) and removes the picked-up
			// postool's type (-1), so a swap within one type nets zero.
			foreach (var i in inquiries.Where(i => i.inquiry_action == "realignpick")) {
				var type_postool = i?.GetListTypePostool ();

				if (type_postool != null) {
					ret.Add (new TypePostoolInShop (type_postool, i, $"inquiry {i.id} of type realignpick (ordered postool in inquiry.type_postool_id))", 1));
				}

				var postool = i?.GetPostool ();

				if (postool != null) {
					var tp = postool.GetListTypePostool ();

					if (tp != null) {
						ret.Add (new TypePostoolInShop (tp, i, $"inquiry {i.id} of type realignpick (picked up postool (in inquiry.postool_id))", -1));
					}
				}
			}

			// A pickup inquiry subtracts both its type_postool and its postool's type, so one
			// inquiry can contribute -2 when both are set.
			foreach (var i in inquiries.Where(i => i.inquiry_action == "pickup")) {
				var type_postool = i?.GetListTypePostool ();

				if (type_postool != null) {
					ret.Add (new TypePostoolInShop (type_postool, i, $"inquiry {i.id} of type pickup (picked up type_postool (in inquiry.type_postool_id))", -1));
				}

				var postool = i?.GetPostool ();

				if (postool != null) {
					var tp = postool.GetListTypePostool ();

					if (tp != null) {
						ret.Add (new TypePostoolInShop (tp, i, $"inquiry {i.id} of type pickup (picked up postool (in inquiry.postool_id))", -1));
					}
				}
			}

			return ret.ToImmutableArray();
		}

		/// <summary>Returns true if the given type_postool is matched by the given rule.</summary>
		/// <param name="type_postool">The type_postool.</param>
		/// <param name="rule">The rule.</param>
		/// <returns>Returns true if the given type_postool is matched by the given rule.</returns>
		bool _matchTypePostool (ListTypePostoolModel type_postool, RequestOrderlimitRuleModel rule)
		{
			// All criteria must match; the first failing Match short-circuits the rest.
			const bool no_match = false;

			// The rule's table and entity id are resolved into group members, joined with commas
			// and matched against the type_postool id.
			if (    ((VisibilityValue) _wrapper.Get<RequestOrderlimitGroupService>().ResolveGroups (rule.request_orderlimit_rule_table_name, rule.request_orderlimit_rule_entity_id) .Join (","))
			         .Match (type_postool.id)
			     && rule.target_entity_group.Match (type_postool.type_postool_group)
			     && rule.target_entity_type.Match (type_postool.type_postool_type)
			     && rule.target_entity_generation.Match (type_postool.type_postool_generation)
			     && rule.target_entity_title.Match (type_postool.type_postool_title)
			     && rule.target_entity_family.Match (type_postool.type_postool_family)
			     && rule.target_entity_family_cluster.Match (type_postool.type_postool_family_cluster)
			     && rule.target_entity_family_sub.Match (type_postool.type_postool_family_sub)
			     && rule.target_entity_division_id.Match (type_postool.type_postool_division_id)) {
				return true;
			}

			return no_match;
		}

		/// <summary>Returns true if the given shop is matched by the given rule.</summary>
		/// <param name="shop">The shop.</param>
		/// <param name="rule">The rule.</param>
		/// <returns>Returns true if the given shop is matched by the given rule.</returns>
		bool _matchShop (ShopModel shop, RequestOrderlimitRuleModel rule)
		{
			const bool no_match = false;

			// Each shop field is compared with the rule's matching target field; one mismatch
			// rejects the shop.
			if (    rule.target_shop_criteria.Match (shop.shop_criteria)
			     && rule.target_shop_account_id.Match (shop.shop_account_id)
			     && rule.target_shop_channel.Match (shop.shop_channel)
			     && rule.target_shop_channel_cluster.Match (shop.shop_channel_cluster)
			     && rule.target_shop_detail_channel.Match (shop.shop_detail_channel)
			     && rule.target_shop_ext_id1.Match (shop.shop_ext_id1)
			     && rule.target_shop_ext_id2.Match (shop.shop_ext_id2)
			     && rule.target_shop_ext_id3.Match (shop.shop_ext_id3)
			     && rule.target_shop_addr_zip.Match (shop.shop_addr_zip)
			     && rule.target_shop_addr_city.Match (shop.shop_addr_city)
			     && rule.target_shop_addr_country_id.Match (shop.shop_addr_country_id)
			     && rule.target_shop_param1.Match (shop.shop_param1)
			     && rule.target_shop_param2.Match (shop.shop_param2)
			     && rule.target_shop_param3.Match (shop.shop_param3)
			     && rule.target_shop_param4.Match (shop.shop_param4)) {
				return true;
			}

			return no_match;
		}
	}
}
