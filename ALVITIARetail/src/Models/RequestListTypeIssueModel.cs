/*
 * Maps one row of the request_list_type_issue table onto a model whose column properties all read
 * and write through the base Model's GetPropertyValue and SetPropertyValue. Most string columns
 * hold expression code rather than plain values. For the read and write rules, that code is parsed
 * into IExpression objects. For the create rule and the text members, it is evaluated by
 * ExpressionInterpreter inside a RequestRuleContext, with an ExpressionSource naming this table,
 * the column and the row id. Text getters replace an empty result with a "Missing <column>"
 * string. Status lookups query RequestStatusService for rows whose
 * request_status_request_type_issue_id equals this row's id.
 */
using System;
using System.Collections.Generic;
using ALVITIA.Standard;
using Newtonsoft.Json;

using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;

using System.Linq;
using ALVITIA.Logging;
using ALVITIA.Retail;
using ALVITIA.Expressions;

using ALVITIA.Standard.Attributes;
namespace ALVITIA.Models
{
    /// <summary>
    /// IFormEntityType is implemented explicitly, so form_entity_type_id, GetReadRule and
    /// GetWriteRule can only be reached through an IFormEntityType reference, not through the model
    /// type.
    /// </summary>
    [Table("request_list_type_issue")]
    public sealed class RequestListTypeIssueModel : Model<RequestListTypeIssueTable>, IFormEntityType
    {
        /// <summary>
        /// Forwards caller-supplied parameters unchanged to the base model, which decides how the
        /// instance is created from them.
        /// </summary>
        public RequestListTypeIssueModel(ModelParameters parameters) : base(parameters) { }

        /// <summary>
        /// Builds an instance in ModelCreationMode.Default with neither server_id nor id set; being
        /// private, it is reachable only from inside this class or by reflection.
        /// </summary>
        private RequestListTypeIssueModel() : base(new ModelParameters() { Mode = ModelCreationMode.Default }) { }

        /// <summary>
        /// Json.NET calls this private constructor when deserializing, matching server_id and id by
        /// parameter name and creating the model in Normal mode; the other [JsonProperty] members
        /// are then filled through their setters.
        /// </summary>
        [JsonConstructor]
        private RequestListTypeIssueModel(
            [JsonProperty] ServerIdentifier server_id,
            [JsonProperty] RowIdentifier id) :
            base(new ModelParameters() { Mode = ModelCreationMode.Normal, server_id = server_id, id = id })
        { }

        /// <summary>
        /// Every string column getter returns an empty string instead of null, so expression
        /// helpers and the interpreter receive "" when a value was never stored; this one is
        /// evaluated as a boolean by CanCreateAsync.
        /// </summary>
        [Column]
        [JsonProperty]
        public string request_type_issue_create_request_rule_code
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// The uint flag columns use UnsignedIntConverter for JSON; the getter returns whatever
        /// uint the base model holds, and nothing in this class reads these flags.
        /// </summary>
        [Column]
        [JsonProperty]
        [JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
        public uint request_type_issue_has_assignee
        {
            get { return GetPropertyValue<uint>(); }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        [JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
        public uint request_type_issue_has_comments
        {
            get { return GetPropertyValue<uint>(); }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        [JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
        public uint request_type_issue_has_description
        {
            get { return GetPropertyValue<uint>(); }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        [JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
        public uint request_type_issue_has_group
        {
            get { return GetPropertyValue<uint>(); }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        [JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
        public uint request_type_issue_has_photos
        {
            get { return GetPropertyValue<uint>(); }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Local flag (1 = set): the issue type applies to the shop the lists show.
        /// </summary>
        [Column]
        [JsonProperty]
        [JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
        public uint _is_relevant_for_shop
        {
            get { return GetPropertyValue<uint>(); }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        [JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
        public uint request_type_issue_has_title
        {
            get { return GetPropertyValue<uint>(); }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_is_todo_code
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_name
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Code here is only parsed, not evaluated, by GetReadRule; an entry with no code yields a
        /// null rule.
        /// </summary>
        [Column]
        [JsonProperty]
        public string request_type_issue_read_request_rule_code
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_text_issue
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_text_issue_group
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Evaluated per issue by GetTextIssueLabelAsync, with the issue exposed to the code as the
        /// variable "issue".
        /// </summary>
        [Column]
        [JsonProperty]
        public string request_type_issue_text_issue_group_label
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_text_issue_groups
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_text_issue_in_issue_group
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_text_issue_label
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_text_issues
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Like the other text_* columns with a getter below, this holds expression code whose
        /// string result becomes user-facing text.
        /// </summary>
        [Column]
        [JsonProperty]
        public string request_type_issue_text_issues_in_issue_group
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_text_new_issue
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_text_no_issues_found
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// The shared_fields text columns are stored and serialized here, but no method in this
        /// class evaluates them.
        /// </summary>
        [Column]
        [JsonProperty]
        public string request_type_issue_text_shared_fields_confirm_copy
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_text_shared_fields_create_another
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_text_shared_fields_list_header
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_title
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_users_assignee_rule_code
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_users_watcher_rule_code
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        [Column]
        [JsonProperty]
        public string request_type_issue_visible_in_app_code
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// Parsed by GetWriteRule in the same way the read rule code is parsed by GetReadRule.
        /// </summary>
        [Column]
        [JsonProperty]
        public string request_type_issue_write_request_rule_code
        {
            get { return GetPropertyValue<string>() ?? string.Empty; }
            set { SetPropertyValue(value); }
        }

        /// <summary>
        /// The form entity type id is this row's own id, the same value the status queries filter
        /// on.
        /// </summary>
        RowIdentifier IFormEntityType.form_entity_type_id => id;

        /// <summary>
        /// Returns null when ExpressionHelper.IsThereCode reports no code, so callers must treat
        /// null as "no read rule". Otherwise the code is parsed against _wrapper, and the
        /// ExpressionSource records this table, column and row id.
        /// </summary>
        IExpression IFormEntityType.GetReadRule() =>
            !ExpressionHelper.IsThereCode(request_type_issue_read_request_rule_code) ? null :
                RequestRuleContext.ParseCode(_wrapper, request_type_issue_read_request_rule_code, new ExpressionSource()
                {
                    CodeTableName = Table.TableName,
                    CodeColumnName = nameof(request_type_issue_read_request_rule_code),
                    CodeEntityId = id
                });

        /// <summary>
        /// Mirrors GetReadRule for the write rule column: null when there is no code, otherwise the
        /// parsed expression tagged with its table, column and row id.
        /// </summary>
        IExpression IFormEntityType.GetWriteRule() =>
            !ExpressionHelper.IsThereCode(request_type_issue_write_request_rule_code) ? null :
                RequestRuleContext.ParseCode(_wrapper, request_type_issue_write_request_rule_code, new ExpressionSource()
                {
                    CodeTableName = Table.TableName,
                    CodeColumnName = nameof(request_type_issue_write_request_rule_code),
                    CodeEntityId = id
                });

        /// <summary>
        /// Picks the status marked as first among this type's statuses. Both failure cases log at
        /// Fatal level and return null rather than throwing, so callers must check for null.
        /// </summary>
        public RequestStatusModel GetFirstStatus()
        {
            #region Statement

            // Only statuses whose request_status_request_type_issue_id equals this row's id are
            // fetched.
            IReadOnlyList<RequestStatusModel> statuses = Wrapper.Get<RequestStatusService>().GetBy(rs => rs.request_status_request_type_issue_id == id);

            if (statuses.Count > 0)
            {
                // The first match in list order wins when several statuses carry a non-zero flag;
                // for flags 0, 1, 1 the second status is returned, and the third is ignored.
                RequestStatusModel first_status = statuses.FirstOrDefault(tis => tis.request_status_is_first_status != 0);
                if (first_status != null)
                {
                    return first_status;
                }
                else
                {
                    // Statuses exist, but none has a non-zero request_status_is_first_status flag;
                    // the message text goes through Translate() while the id suffix does not.
                    Log.Fatal("#there is no request_status which can be the first status: ".Translate() + "list_type_issue_id = " + id);
                }
            }
            else
            {
                // No status rows reference this type at all.
                Log.Fatal("#there are no request_status: ".Translate() + "list_type_issue_id = " + id);
            }

            #endregion

            // Reached only after one of the two Fatal logs above.
            return null;
        }

        /// <summary>
        /// Runs the same filter as GetFirstStatus but neither logs nor selects, so an empty list is
        /// a normal result here.
        /// </summary>
        public IReadOnlyList<RequestStatusModel> GetStatuses()
        {
            #region Statement

            return _wrapper.Get<RequestStatusService>().GetBy(rs => rs.request_status_request_type_issue_id == id);

            #endregion
        }

        /// <summary>
        /// Evaluates the create rule code and converts the result to a bool with
        /// ExpressionHelper.ToBool. The context carries this row's server_id, and the source names
        /// this class, method, table, column and row id.
        /// </summary>
        public async Task<bool> CanCreateAsync()
        {
            #region Statement

            var context = new RequestRuleContext(_wrapper, source: new ExpressionSource()
            {
                ClassName = GetType().Name,
                MethodName = nameof(CanCreateAsync),
                CodeTableName = Table.TableName,
                CodeEntityId = id,
                CodeColumnName = nameof(request_type_issue_create_request_rule_code)
            }, server_id: server_id);

            // The rule code can refer to this model as "type_issue"; the variable is set before
            // evaluation so it is in scope when the code runs.
            context.SetVariable("type_issue", this);

            return ExpressionHelper.ToBool(await ExpressionInterpreter.EvaluateCodeAsync(context, request_type_issue_create_request_rule_code));

            #endregion
        }

        /// <summary>
        /// A null issue returns an empty string, not the "Missing ..." fallback, so callers cannot
        /// tell a null argument apart from a label that evaluated to "".
        /// </summary>
        public async Task<string> GetTextIssueLabelAsync(RequestIssueModel issue)
        {
            #region Statement

            if (issue == null)
                return string.Empty;

            // Unlike the parameterless text getters, this context takes server_id from the issue
            // and also receives the issue itself.
            var context = new RequestRuleContext(_wrapper, source: new ExpressionSource()
            {
                ClassName = GetType().Name,
                MethodName = nameof(GetTextIssueLabelAsync),
                CodeTableName = Table.TableName,
                CodeEntityId = id,
                CodeColumnName = nameof(request_type_issue_text_issue_label)
            }, server_id: issue.server_id, issue: issue);

            context.SetVariable("issue", issue);

            // A null result from ToString and an empty string both end up as the fallback; for
            // example, code that evaluates to "" yields "Missing
            // request_type_issue_text_issue_label".
            return ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateCodeAsync(context, request_type_issue_text_issue_label))?.NullIfEmpty() ?? "Missing request_type_issue_text_issue_label";

            #endregion
        }

        /// <summary>
        /// Same pattern as GetTextIssueGroupLabelAsync's issue counterpart, but server_id comes
        /// from the issue group and no issue is passed to the context.
        /// </summary>
        public async Task<string> GetTextIssueGroupLabelAsync(RequestIssueGroupModel issue_group)
        {
            #region Statement

            if (issue_group == null)
                return string.Empty;

            var context = new RequestRuleContext(_wrapper, source: new ExpressionSource()
            {
                ClassName = GetType().Name,
                MethodName = nameof(GetTextIssueGroupLabelAsync),
                CodeTableName = Table.TableName,
                CodeEntityId = id,
                CodeColumnName = nameof(request_type_issue_text_issue_group_label)
            }, server_id: issue_group.server_id);

            // The label code sees the group as "issue_group"; it has no "issue" variable.
            context.SetVariable("issue_group", issue_group);

            // An empty or null evaluation result is replaced by the "Missing
            // request_type_issue_text_issue_group_label" text.
            return ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateCodeAsync(context, request_type_issue_text_issue_group_label))?.NullIfEmpty() ?? "Missing request_type_issue_text_issue_group_label";

            #endregion
        }

        /// <summary>
        /// The context for this and the remaining text getters gets no server_id and no variables,
        /// so the code can use only what RequestRuleContext supplies by default.
        /// </summary>
        public async Task<string> GetTextIssueAsync()
        {
            #region Statement

            var context = new RequestRuleContext(_wrapper, source: new ExpressionSource()
            {
                ClassName = GetType().Name,
                MethodName = nameof(GetTextIssueAsync),
                CodeTableName = Table.TableName,
                CodeEntityId = id,
                CodeColumnName = nameof(request_type_issue_text_issue)
            });

            // Returns the evaluated text, or "Missing request_type_issue_text_issue" when the
            // result is null or empty.
            return ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateCodeAsync(context, request_type_issue_text_issue))?.NullIfEmpty() ?? "Missing request_type_issue_text_issue";

            #endregion
        }

        /// <summary>
        /// Singular group caption, evaluated without variables, like GetTextIssueAsync.
        /// </summary>
        public async Task<string> GetTextIssueGroupAsync()
        {
            #region Statement

            var context = new RequestRuleContext(_wrapper, source: new ExpressionSource()
            {
                ClassName = GetType().Name,
                MethodName = nameof(GetTextIssueGroupAsync),
                CodeTableName = Table.TableName,
                CodeEntityId = id,
                CodeColumnName = nameof(request_type_issue_text_issue_group)
            });

            // Falls back to "Missing request_type_issue_text_issue_group" on an empty result.
            return ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateCodeAsync(context, request_type_issue_text_issue_group))?.NullIfEmpty() ?? "Missing request_type_issue_text_issue_group";

            #endregion
        }

        /// <summary>
        /// Plural counterpart of GetTextIssueAsync, read from request_type_issue_text_issues.
        /// </summary>
        public async Task<string> GetTextIssuesAsync()
        {
            #region Statement

            var context = new RequestRuleContext(_wrapper, source: new ExpressionSource()
            {
                ClassName = GetType().Name,
                MethodName = nameof(GetTextIssuesAsync),
                CodeTableName = Table.TableName,
                CodeEntityId = id,
                CodeColumnName = nameof(request_type_issue_text_issues)
            });

            // Falls back to "Missing request_type_issue_text_issues" on an empty result.
            return ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateCodeAsync(context, request_type_issue_text_issues))?.NullIfEmpty() ?? "Missing request_type_issue_text_issues";

            #endregion
        }

        /// <summary>
        /// Plural group caption from request_type_issue_text_issue_groups, evaluated without
        /// variables.
        /// </summary>
        public async Task<string> GetTextIssueGroupsAsync()
        {
            #region Statement

            var context = new RequestRuleContext(_wrapper, source: new ExpressionSource()
            {
                ClassName = GetType().Name,
                MethodName = nameof(GetTextIssueGroupsAsync),
                CodeTableName = Table.TableName,
                CodeEntityId = id,
                CodeColumnName = nameof(request_type_issue_text_issue_groups)
            });

            return ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateCodeAsync(context, request_type_issue_text_issue_groups))?.NullIfEmpty() ?? "Missing request_type_issue_text_issue_groups";

            #endregion
        }

        /// <summary>
        /// Evaluated without a group variable, so the code cannot refer to a particular issue
        /// group.
        /// </summary>
        public async Task<string> GetTextIssueInIssueGroupAsync()
        {
            #region Statement

            var context = new RequestRuleContext(_wrapper, source: new ExpressionSource()
            {
                ClassName = GetType().Name,
                MethodName = nameof(GetTextIssueInIssueGroupAsync),
                CodeTableName = Table.TableName,
                CodeEntityId = id,
                CodeColumnName = nameof(request_type_issue_text_issue_in_issue_group)
            });

            return ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateCodeAsync(context, request_type_issue_text_issue_in_issue_group))?.NullIfEmpty() ?? "Missing request_type_issue_text_issue_in_issue_group";

            #endregion
        }

        /// <summary>
        /// Plural counterpart of GetTextIssueInIssueGroupAsync, read from
        /// request_type_issue_text_issues_in_issue_group.
        /// </summary>
        public async Task<string> GetTextIssuesInIssueGroupAsync()
        {
            #region Statement

            var context = new RequestRuleContext(_wrapper, source: new ExpressionSource()
            {
                ClassName = GetType().Name,
                MethodName = nameof(GetTextIssuesInIssueGroupAsync),
                CodeTableName = Table.TableName,
                CodeEntityId = id,
                CodeColumnName = nameof(request_type_issue_text_issues_in_issue_group)
            });

            return ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateCodeAsync(context, request_type_issue_text_issues_in_issue_group))?.NullIfEmpty() ?? "Missing request_type_issue_text_issues_in_issue_group";

            #endregion
        }

        /// <summary>
        /// Caption evaluated from request_type_issue_text_new_issue, with the same empty-result
        /// fallback as the other text getters.
        /// </summary>
        public async Task<string> GetTextNewIssueAsync()
        {
            #region Statement

            var context = new RequestRuleContext(_wrapper, source: new ExpressionSource()
            {
                ClassName = GetType().Name,
                MethodName = nameof(GetTextNewIssueAsync),
                CodeTableName = Table.TableName,
                CodeEntityId = id,
                CodeColumnName = nameof(request_type_issue_text_new_issue)
            });

            return ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateCodeAsync(context, request_type_issue_text_new_issue))?.NullIfEmpty() ?? "Missing request_type_issue_text_new_issue";

            #endregion
        }

        /// <summary>
        /// Evaluated from request_type_issue_text_no_issues_found; an empty result becomes its
        /// "Missing ..." text like every other text getter.
        /// </summary>
        public async Task<string> GetTextNoIssuesFoundAsync()
        {
            #region Statement

            var context = new RequestRuleContext(_wrapper, source: new ExpressionSource()
            {
                ClassName = GetType().Name,
                MethodName = nameof(GetTextNoIssuesFoundAsync),
                CodeTableName = Table.TableName,
                CodeEntityId = id,
                CodeColumnName = nameof(request_type_issue_text_no_issues_found)
            });

            return ExpressionHelper.ToString(await ExpressionInterpreter.EvaluateCodeAsync(context, request_type_issue_text_no_issues_found))?.NullIfEmpty() ?? "Missing request_type_issue_text_no_issues_found";

            #endregion
        }
    }
}
