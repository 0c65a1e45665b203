/*
 * Represents one row of the ticket_list_type_issue table as a model. Its column values are read
 * and written through the base class property store and mapped to JSON by Newtonsoft attributes.
 * Most columns are either uint flags or strings of rule code that the expression interpreter
 * evaluates at run time. The read and write rules are parsed into expressions through the
 * IFormEntityType members, CanCreateAsync evaluates the create rule to a bool, and the text
 * columns are evaluated into display strings, falling back to a fixed "Missing ..." text. Each
 * evaluation builds its own TicketRuleContext whose ExpressionSource names this class, the method,
 * the table, the column and this row's id. Statuses are looked up through TicketStatusService by
 * matching their type issue id against this row's id.
 */
using ALVITIA.AppEnvironment;
using ALVITIA.Barcode;
using ALVITIA.Barcode.BarcodeScanning;
using ALVITIA.Barcode.Scanbot;
using ALVITIA.DatabaseSchema;
using ALVITIA.Expressions;
using ALVITIA.Forms;
using ALVITIA.Network;
using ALVITIA.Network.Http;
using ALVITIA.PushNotifications;
using ALVITIA.Retail;
using ALVITIA.Standard;
using ALVITIA.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Log = ALVITIA.Logging.Log;

namespace ALVITIA.Models
{
     /// <summary>
     /// The Table attribute binds this model to the ticket_list_type_issue table, and each Column
     /// attribute below maps a property to a column of the same name, because every name is taken
     /// with nameof. Renaming a property therefore renames the column and the JSON key it maps to.
     /// </summary>
     [Standard.Attributes.Table("ticket_list_type_issue")]
    public sealed class TicketListTypeIssueModel : Model<TicketListTypeIssueTable>, IFormEntityType, IComparable, IOptionConvertible
    {
        #region constructors

         /// <summary>
         /// Passes the caller's ModelParameters straight to the base model, so the caller decides
         /// whether a new or an existing row is built.
         /// </summary>
         public TicketListTypeIssueModel(ModelParameters parameters) : base(parameters)
        {
        }

         /// <summary>
         /// Builds a model in New mode with no server id or row id set, for code inside this class
         /// that needs an empty instance.
         /// </summary>
         private TicketListTypeIssueModel() : base(new ModelParameters() { Mode = ModelCreationMode.New })
        {
        }

         /// <summary>
         /// Newtonsoft calls this constructor during deserialization, filling server_id and id from
         /// the JSON keys of the same names. It marks the model as Existing, so a deserialized
         /// object stands for a row that is already stored rather than a new one.
         /// </summary>
         [Newtonsoft.Json.JsonConstructor]
        private TicketListTypeIssueModel([Newtonsoft.Json.JsonProperty(nameof(server_id))] ServerIdentifier server_id, [Newtonsoft.Json.JsonProperty(nameof(id))] RowIdentifier id) : base(new ModelParameters() { Mode = ModelCreationMode.Existing, server_id = server_id, id = id })
        {
        }

        #endregion
        #region model properties

         /// <summary>
         /// Holds rule code that CanCreateAsync evaluates to decide whether a ticket of this type
         /// may be created. Like every string column here, the getter turns a stored null into an
         /// empty string, while the setter stores the value exactly as given.
         /// </summary>
         [Standard.Attributes.Column(nameof(ticket_type_issue_create_ticket_rule_code))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_create_ticket_rule_code))]
        public string ticket_type_issue_create_ticket_rule_code { get { return GetPropertyValue<string>(nameof(ticket_type_issue_create_ticket_rule_code)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_create_ticket_rule_code), value); } }

        /// <summary>
        /// Each has_ flag is stored as a uint rather than a bool, and UnsignedIntConverter handles
        /// its JSON form. No code in this class reads these flags.
        /// </summary>
        [Standard.Attributes.Column(nameof(ticket_type_issue_has_assignee))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_has_assignee))]
        [Newtonsoft.Json.JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
        public uint ticket_type_issue_has_assignee { get { return GetPropertyValue<uint>(nameof(ticket_type_issue_has_assignee)); } set { SetPropertyValue<uint>(nameof(ticket_type_issue_has_assignee), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_has_comments))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_has_comments))]
        [Newtonsoft.Json.JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
        public uint ticket_type_issue_has_comments { get { return GetPropertyValue<uint>(nameof(ticket_type_issue_has_comments)); } set { SetPropertyValue<uint>(nameof(ticket_type_issue_has_comments), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_has_description))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_has_description))]
        [Newtonsoft.Json.JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
        public uint ticket_type_issue_has_description { get { return GetPropertyValue<uint>(nameof(ticket_type_issue_has_description)); } set { SetPropertyValue<uint>(nameof(ticket_type_issue_has_description), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_has_group))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_has_group))]
        [Newtonsoft.Json.JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
        public uint ticket_type_issue_has_group { get { return GetPropertyValue<uint>(nameof(ticket_type_issue_has_group)); } set { SetPropertyValue<uint>(nameof(ticket_type_issue_has_group), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_has_photos))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_has_photos))]
        [Newtonsoft.Json.JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
        public uint ticket_type_issue_has_photos { get { return GetPropertyValue<uint>(nameof(ticket_type_issue_has_photos)); } set { SetPropertyValue<uint>(nameof(ticket_type_issue_has_photos), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_has_title))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_has_title))]
        [Newtonsoft.Json.JsonConverter(typeof(ALVITIA.Standard.JsonConverters.UnsignedIntConverter))]
        public uint ticket_type_issue_has_title { get { return GetPropertyValue<uint>(nameof(ticket_type_issue_has_title)); } set { SetPropertyValue<uint>(nameof(ticket_type_issue_has_title), value); } }

        /// <summary>
        /// Holds rule code kept as text. This class never evaluates it.
        /// </summary>
        [Standard.Attributes.Column(nameof(ticket_type_issue_is_todo_code))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_is_todo_code))]
        public string ticket_type_issue_is_todo_code { get { return GetPropertyValue<string>(nameof(ticket_type_issue_is_todo_code)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_is_todo_code), value); } }

        /// <summary>
        /// Plain name column, returned as stored, with null read as empty.
        /// </summary>
        [Standard.Attributes.Column(nameof(ticket_type_issue_name))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_name))]
        public string ticket_type_issue_name { get { return GetPropertyValue<string>(nameof(ticket_type_issue_name)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_name), value); } }

        /// <summary>
        /// Rule code that the explicit GetReadRule member parses into an expression. An empty value
        /// makes that member return null.
        /// </summary>
        [Standard.Attributes.Column(nameof(ticket_type_issue_read_ticket_rule_code))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_read_ticket_rule_code))]
        public string ticket_type_issue_read_ticket_rule_code { get { return GetPropertyValue<string>(nameof(ticket_type_issue_read_ticket_rule_code)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_read_ticket_rule_code), value); } }

        /// <summary>
        /// The text_ columns below each hold code, not literal text. Each one is run by the
        /// matching GetText...Async method, whose result is the display string.
        /// </summary>
        [Standard.Attributes.Column(nameof(ticket_type_issue_text_issue))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_text_issue))]
        public string ticket_type_issue_text_issue { get { return GetPropertyValue<string>(nameof(ticket_type_issue_text_issue)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_text_issue), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_text_issue_group))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_text_issue_group))]
        public string ticket_type_issue_text_issue_group { get { return GetPropertyValue<string>(nameof(ticket_type_issue_text_issue_group)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_text_issue_group), value); } }

        /// <summary>
        /// Evaluated by GetTextIssueGroupLabelAsync, with the issue group bound as the variable
        /// issue_group.
        /// </summary>
        [Standard.Attributes.Column(nameof(ticket_type_issue_text_issue_group_label))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_text_issue_group_label))]
        public string ticket_type_issue_text_issue_group_label { get { return GetPropertyValue<string>(nameof(ticket_type_issue_text_issue_group_label)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_text_issue_group_label), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_text_issue_groups))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_text_issue_groups))]
        public string ticket_type_issue_text_issue_groups { get { return GetPropertyValue<string>(nameof(ticket_type_issue_text_issue_groups)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_text_issue_groups), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_text_issue_in_issue_group))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_text_issue_in_issue_group))]
        public string ticket_type_issue_text_issue_in_issue_group { get { return GetPropertyValue<string>(nameof(ticket_type_issue_text_issue_in_issue_group)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_text_issue_in_issue_group), value); } }

        /// <summary>
        /// Evaluated by GetTextIssueLabelAsync, with the issue bound as the variable issue.
        /// </summary>
        [Standard.Attributes.Column(nameof(ticket_type_issue_text_issue_label))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_text_issue_label))]
        public string ticket_type_issue_text_issue_label { get { return GetPropertyValue<string>(nameof(ticket_type_issue_text_issue_label)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_text_issue_label), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_text_issues))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_text_issues))]
        public string ticket_type_issue_text_issues { get { return GetPropertyValue<string>(nameof(ticket_type_issue_text_issues)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_text_issues), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_text_issues_in_issue_group))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_text_issues_in_issue_group))]
        public string ticket_type_issue_text_issues_in_issue_group { get { return GetPropertyValue<string>(nameof(ticket_type_issue_text_issues_in_issue_group)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_text_issues_in_issue_group), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_text_new_issue))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_text_new_issue))]
        public string ticket_type_issue_text_new_issue { get { return GetPropertyValue<string>(nameof(ticket_type_issue_text_new_issue)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_text_new_issue), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_text_no_issues_found))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_text_no_issues_found))]
        public string ticket_type_issue_text_no_issues_found { get { return GetPropertyValue<string>(nameof(ticket_type_issue_text_no_issues_found)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_text_no_issues_found), value); } }

        /// <summary>
        /// Unlike the other text_ columns, the three shared_fields texts have no evaluating method
        /// here and are exposed only as raw strings.
        /// </summary>
        [Standard.Attributes.Column(nameof(ticket_type_issue_text_shared_fields_confirm_copy))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_text_shared_fields_confirm_copy))]
        public string ticket_type_issue_text_shared_fields_confirm_copy { get { return GetPropertyValue<string>(nameof(ticket_type_issue_text_shared_fields_confirm_copy)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_text_shared_fields_confirm_copy), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_text_shared_fields_create_another))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_text_shared_fields_create_another))]
        public string ticket_type_issue_text_shared_fields_create_another { get { return GetPropertyValue<string>(nameof(ticket_type_issue_text_shared_fields_create_another)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_text_shared_fields_create_another), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_text_shared_fields_list_header))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_text_shared_fields_list_header))]
        public string ticket_type_issue_text_shared_fields_list_header { get { return GetPropertyValue<string>(nameof(ticket_type_issue_text_shared_fields_list_header)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_text_shared_fields_list_header), value); } }

        /// <summary>
        /// Title column, returned as stored. It is not passed through the interpreter.
        /// </summary>
        [Standard.Attributes.Column(nameof(ticket_type_issue_title))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_title))]
        public string ticket_type_issue_title { get { return GetPropertyValue<string>(nameof(ticket_type_issue_title)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_title), value); } }

        /// <summary>
        /// The assignee, watcher and visible-in-app codes are stored and serialized here but are
        /// not evaluated anywhere in this class.
        /// </summary>
        [Standard.Attributes.Column(nameof(ticket_type_issue_users_assignee_rule_code))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_users_assignee_rule_code))]
        public string ticket_type_issue_users_assignee_rule_code { get { return GetPropertyValue<string>(nameof(ticket_type_issue_users_assignee_rule_code)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_users_assignee_rule_code), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_users_watcher_rule_code))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_users_watcher_rule_code))]
        public string ticket_type_issue_users_watcher_rule_code { get { return GetPropertyValue<string>(nameof(ticket_type_issue_users_watcher_rule_code)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_users_watcher_rule_code), value); } }

        [Standard.Attributes.Column(nameof(ticket_type_issue_visible_in_app_code))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_visible_in_app_code))]
        public string ticket_type_issue_visible_in_app_code { get { return GetPropertyValue<string>(nameof(ticket_type_issue_visible_in_app_code)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_visible_in_app_code), value); } }

        /// <summary>
        /// Rule code that the explicit GetWriteRule member parses into an expression. An empty
        /// value makes that member return null.
        /// </summary>
        [Standard.Attributes.Column(nameof(ticket_type_issue_write_ticket_rule_code))]
        [Newtonsoft.Json.JsonProperty(nameof(ticket_type_issue_write_ticket_rule_code))]
        public string ticket_type_issue_write_ticket_rule_code { get { return GetPropertyValue<string>(nameof(ticket_type_issue_write_ticket_rule_code)) ?? string.Empty; } set { SetPropertyValue<string>(nameof(ticket_type_issue_write_ticket_rule_code), value); } }

        #endregion
        #region IFormEntityType

        /// <summary>
        /// Exposes this row's id as the form entity type id, so forms identify the type by the same
        /// key the table uses.
        /// </summary>
        RowIdentifier IFormEntityType.form_entity_type_id => id;

        /// <summary>
        /// Parses the read rule only when IsThereCode accepts the column value; otherwise null is
        /// returned. The ExpressionSource records the table, column and row id so a parse result
        /// can be traced back to the exact cell it came from.
        /// </summary>
        ALVITIA.Expressions.IExpression IFormEntityType.GetReadRule() =>
            ExpressionHelper.IsThereCode(ticket_type_issue_read_ticket_rule_code)
                ? TicketRuleContext.ParseCode(_wrapper, ticket_type_issue_read_ticket_rule_code,
                    new ExpressionSource
                    {
                        CodeTableName = this.Table.TableName,
                        CodeColumnName = nameof(ticket_type_issue_read_ticket_rule_code),
                        CodeEntityId = this.id
                    })
                : null;

        /// <summary>
        /// Same pattern as the read rule but over the write rule column. Null means that no write
        /// rule is defined for this type.
        /// </summary>
        ALVITIA.Expressions.IExpression IFormEntityType.GetWriteRule() =>
            ExpressionHelper.IsThereCode(ticket_type_issue_write_ticket_rule_code)
                ? TicketRuleContext.ParseCode(_wrapper, ticket_type_issue_write_ticket_rule_code,
                    new ExpressionSource
                    {
                        CodeTableName = this.Table.TableName,
                        CodeColumnName =
                            nameof(ticket_type_issue_write_ticket_rule_code),
                        CodeEntityId = this.id
                    })
                : null;

        #endregion

        #region public methods

        /// <summary>
        /// Finds the starting status for tickets of this type. It looks up all statuses linked to
        /// this row, then picks the first one whose ticket_status_is_first_status is non-zero. Any
        /// non-zero value counts as set, so 1 and 2 both qualify. When several statuses are
        /// flagged, the one that comes first in the list returned by GetBy wins.
        /// </summary>
        public TicketStatusModel GetFirstStatus()
        {
            // Reaches the service through the Wrapper property, while the other lookups in this
            // class use the _wrapper field.
            var ticket_statusses = Wrapper.Get<TicketStatusService>().GetBy(rs => rs.ticket_status_ticket_type_issue_id == this.id);
            // The empty case is split off from the no-flag case so that the two failures log
            // different messages.
            if (ticket_statusses.Count > 0)
            {
                //Get first status for list_type_issue
                var first_ticket_status = ticket_statusses.FirstOrDefault(tis => tis.ticket_status_is_first_status != 0);
                if (first_ticket_status != null)
                    return first_ticket_status;
                else
                {
                    // The translated prefix is followed by the untranslated id, for example "...
                    // list_type_issue_id = 42", so the id stays readable in any language. If
                    // Log.Fatal returns, control falls through to return null.
                    Log.Fatal("#there is no ticket_status which can be the first status: ".Translate() +
                        "list_type_issue_id = " + this.id);
                }

            }
            else
            {
                // This branch is reached when no status at all references this row's id.
                Log.Fatal("#there are no ticket_status: ".Translate() + "list_type_issue_id = " + this.id);
            }
            // Null is what callers get in both failure cases, so they must check for it before
            // using the status.
            return null;
        }

        /// <summary>
        /// Returns every status whose ticket_status_ticket_type_issue_id equals this row's id, in
        /// the order GetBy returns them. The list can be empty.
        /// </summary>
        public IReadOnlyList<TicketStatusModel> GetStatuses()
        {
            return _wrapper.Get<TicketStatusService>().GetBy(rs => rs.ticket_status_ticket_type_issue_id == this.id);
        }

        /// <summary>
        /// Evaluates the create rule code with this type issue bound as the type_issue variable.
        /// The interpreter's result goes through ExpressionHelper.ToBool, and that bool is the
        /// answer.
        /// </summary>
        public async Task<bool> CanCreateAsync()
        {
            // The context gets null as its second argument and this row's server_id. The
            // ExpressionSource names this method and the create rule column so evaluation messages
            // point at this cell.
            var context = new TicketRuleContext(_wrapper,
                null,
                this.server_id,
                new ALVITIA.Expressions.ExpressionSource()
                {
                    ClassName = this.GetType().Name,
                    MethodName = nameof(CanCreateAsync),
                    CodeTableName = this.Table.TableName,
                    CodeEntityId = this.id,
                    CodeColumnName = nameof(ticket_type_issue_create_ticket_rule_code)
                }
            );
            // Binds this model under Identifier.type_issue in the GeneratedColumnValues scope, so
            // the rule code can read the type issue's own columns.
            context.SetVariable(ALVITIA.Expressions.Identifier.type_issue, this, VariableScope.GeneratedColumnValues);

            // The code is evaluated as stored, with no IsThereCode check first, so an empty create
            // rule is still passed to the interpreter and whatever ToBool makes of that result is
            // returned.
            var result =
                ExpressionHelper.ToBool(
                    await ALVITIA.Expressions.ExpressionInterpreter.EvaluateCodeAsync(context,
                        this.ticket_type_issue_create_ticket_rule_code));

            return result;
        }

        /// <summary>
        /// Builds the display label for one issue by running the issue label code against that
        /// issue. A null issue returns an empty string at once, without evaluating anything.
        /// </summary>
        public async Task<string> GetTextIssueLabelAsync(TicketIssueModel issue)
        {
            // Guarded first because issue.server_id is read when the context is built.
            if (issue == null)
            {
                return string.Empty;
            }

            // Unlike the other text methods, this one passes the issue as a further context
            // argument and uses the issue's server_id instead of this row's.
            var context = new TicketRuleContext(_wrapper,
                null,
                issue.server_id,
                new ALVITIA.Expressions.ExpressionSource()
                {
                    ClassName = this.GetType().Name,
                    MethodName = nameof(GetTextIssueLabelAsync),
                    CodeTableName = this.Table.TableName,
                    CodeEntityId = this.id,
                    CodeColumnName = nameof(ticket_type_issue_text_issue_label)
                },
                issue
            );
            // The label code reads the issue through the issue variable in the
            // GeneratedColumnValues scope.
            context.SetVariable(ALVITIA.Expressions.Identifier.issue, issue, VariableScope.GeneratedColumnValues);

            // The interpreter result is turned into a string. If that yields null, or NullIfEmpty
            // turns it into null, the fixed text "Missing ticket_type_issue_text_issue_label" is
            // returned instead, so a missing label shows up in the UI rather than as a blank.
            var result =
                ExpressionHelper.ToString(
                    await ALVITIA.Expressions.ExpressionInterpreter.EvaluateCodeAsync(context,
                        this.ticket_type_issue_text_issue_label))?.NullIfEmpty() ??
                "Missing ticket_type_issue_text_issue_label";

            return result;
        }

        /// <summary>
        /// Builds the display label for one issue group from the issue group label code. A null
        /// group gives an empty string, while a code that yields nothing gives the "Missing ..."
        /// text.
        /// </summary>
        public async Task<string> GetTextIssueGroupLabelAsync(TicketIssueGroupModel issue_group)
        {
            if (issue_group == null)
            {
                return string.Empty;
            }

            // The context uses the group's server_id. Unlike GetTextIssueLabelAsync, the group is
            // not passed as a further context argument and reaches the code only through the
            // variable set below.
            var context = new TicketRuleContext(_wrapper,
                null,
                issue_group.server_id,
                new ALVITIA.Expressions.ExpressionSource()
                {
                    ClassName = this.GetType().Name,
                    MethodName = nameof(GetTextIssueGroupLabelAsync),
                    CodeTableName = this.Table.TableName,
                    CodeEntityId = this.id,
                    CodeColumnName = nameof(ticket_type_issue_text_issue_group_label)
                }
            );
            // Binds the group under Identifier.issue_group so the label code can read its columns.
            context.SetVariable(ALVITIA.Expressions.Identifier.issue_group, issue_group, VariableScope.GeneratedColumnValues);

            // Falls back to "Missing ticket_type_issue_text_issue_group_label" when the evaluated
            // text is null or emptied by NullIfEmpty.
            var result =
                ExpressionHelper.ToString(
                    await ALVITIA.Expressions.ExpressionInterpreter.EvaluateCodeAsync(context,
                        this.ticket_type_issue_text_issue_group_label))?.NullIfEmpty() ??
                "Missing ticket_type_issue_text_issue_group_label";

            return result;
        }

        /// <summary>
        /// Evaluates the singular issue noun code with no bound variables and a server id of 0.
        /// This form is shared by all the text methods below it, which differ only in the column
        /// they run and the column named in their ExpressionSource.
        /// </summary>
        public async Task<string> GetTextIssueAsync()
        {
            // The context is built inline and is not kept. The "Missing
            // ticket_type_issue_text_issue" fallback covers a null or empty result.
            var result =
                ExpressionHelper.ToString(
                    await ALVITIA.Expressions.ExpressionInterpreter.EvaluateCodeAsync(
                        new TicketRuleContext(_wrapper,
                            null,
                            0,
                            new ALVITIA.Expressions.ExpressionSource()
                            {
                                ClassName = this.GetType().Name,
                                MethodName = nameof(GetTextIssueAsync),
                                CodeTableName = this.Table.TableName,
                                CodeEntityId = this.id,
                                CodeColumnName = nameof(ticket_type_issue_text_issue)
                            }
                        ),
                        this.ticket_type_issue_text_issue))?.NullIfEmpty() ??
                "Missing ticket_type_issue_text_issue";

            return result;
        }

        /// <summary>
        /// Evaluates the singular issue group noun code in the same context-free way, with a server
        /// id of 0 and no variables.
        /// </summary>
        public async Task<string> GetTextIssueGroupAsync()
        {
            // Returns "Missing ticket_type_issue_text_issue_group" when the evaluated text comes
            // back null or empty.
            var result =
                ExpressionHelper.ToString(
                    await ALVITIA.Expressions.ExpressionInterpreter.EvaluateCodeAsync(
                        new TicketRuleContext(_wrapper,
                            null,
                            0,
                            new ALVITIA.Expressions.ExpressionSource()
                            {
                                ClassName = this.GetType().Name,
                                MethodName = nameof(GetTextIssueGroupAsync),
                                CodeTableName = this.Table.TableName,
                                CodeEntityId = this.id,
                                CodeColumnName = nameof(ticket_type_issue_text_issue_group)
                            }
                        ),
                        this.ticket_type_issue_text_issue_group))?.NullIfEmpty() ??
                "Missing ticket_type_issue_text_issue_group";

            return result;
        }

        /// <summary>
        /// Evaluates the plural issues text code with no variables bound, so the code can only use
        /// values the context gives by default.
        /// </summary>
        public async Task<string> GetTextIssuesAsync()
        {
            // The fallback string names the issues column, which keeps the missing column easy to
            // spot on screen.
            var result =
                ExpressionHelper.ToString(
                    await ALVITIA.Expressions.ExpressionInterpreter.EvaluateCodeAsync(
                        new TicketRuleContext(_wrapper,
                            null,
                            0,
                            new ALVITIA.Expressions.ExpressionSource()
                            {
                                ClassName = this.GetType().Name,
                                MethodName = nameof(GetTextIssuesAsync),
                                CodeTableName = this.Table.TableName,
                                CodeEntityId = this.id,
                                CodeColumnName = nameof(ticket_type_issue_text_issues)
                            }
                        ),
                        this.ticket_type_issue_text_issues))?.NullIfEmpty() ??
                "Missing ticket_type_issue_text_issues";

            return result;
        }

        /// <summary>
        /// Evaluates the plural issue groups text code, using the same context shape as the other
        /// variable-free text methods.
        /// </summary>
        public async Task<string> GetTextIssueGroupsAsync()
        {
            // Falls back to "Missing ticket_type_issue_text_issue_groups" on a null or empty
            // result.
            var result =
                ExpressionHelper.ToString(
                    await ALVITIA.Expressions.ExpressionInterpreter.EvaluateCodeAsync(
                        new TicketRuleContext(_wrapper,
                            null,
                            0,
                            new ALVITIA.Expressions.ExpressionSource()
                            {
                                ClassName = this.GetType().Name,
                                MethodName = nameof(GetTextIssueGroupsAsync),
                                CodeTableName = this.Table.TableName,
                                CodeEntityId = this.id,
                                CodeColumnName = nameof(ticket_type_issue_text_issue_groups)
                            }
                        ),
                        this.ticket_type_issue_text_issue_groups))?.NullIfEmpty() ??
                "Missing ticket_type_issue_text_issue_groups";

            return result;
        }

        /// <summary>
        /// Evaluates the text for one issue inside an issue group. No group is bound here, so this
        /// code cannot refer to a specific group.
        /// </summary>
        public async Task<string> GetTextIssueInIssueGroupAsync()
        {
            // Falls back to "Missing ticket_type_issue_text_issue_in_issue_group" on a null or
            // empty result.
            var result =
                ExpressionHelper.ToString(
                    await ALVITIA.Expressions.ExpressionInterpreter.EvaluateCodeAsync(
                        new TicketRuleContext(_wrapper,
                            null,
                            0,
                            new ALVITIA.Expressions.ExpressionSource()
                            {
                                ClassName = this.GetType().Name,
                                MethodName = nameof(GetTextIssueInIssueGroupAsync),
                                CodeTableName = this.Table.TableName,
                                CodeEntityId = this.id,
                                CodeColumnName = nameof(ticket_type_issue_text_issue_in_issue_group)
                            }
                        ),
                        this.ticket_type_issue_text_issue_in_issue_group))?.NullIfEmpty() ??
                "Missing ticket_type_issue_text_issue_in_issue_group";

            return result;
        }

        /// <summary>
        /// Evaluates the plural form of the issues-in-group text, with no group or issue bound.
        /// </summary>
        public async Task<string> GetTextIssuesInIssueGroupAsync()
        {
            // Falls back to "Missing ticket_type_issue_text_issues_in_issue_group" on a null or
            // empty result.
            var result =
                ExpressionHelper.ToString(
                    await ALVITIA.Expressions.ExpressionInterpreter.EvaluateCodeAsync(
                        new TicketRuleContext(_wrapper,
                            null,
                            0,
                            new ALVITIA.Expressions.ExpressionSource()
                            {
                                ClassName = this.GetType().Name,
                                MethodName = nameof(GetTextIssuesInIssueGroupAsync),
                                CodeTableName = this.Table.TableName,
                                CodeEntityId = this.id,
                                CodeColumnName = nameof(ticket_type_issue_text_issues_in_issue_group)
                            }
                        ),
                        this.ticket_type_issue_text_issues_in_issue_group))?.NullIfEmpty() ??
                "Missing ticket_type_issue_text_issues_in_issue_group";

            return result;
        }

        /// <summary>
        /// Evaluates the text for a new issue, with server id 0 and no variables.
        /// </summary>
        public async Task<string> GetTextNewIssueAsync()
        {
            // Falls back to "Missing ticket_type_issue_text_new_issue" on a null or empty result.
            var result =
                ExpressionHelper.ToString(
                    await ALVITIA.Expressions.ExpressionInterpreter.EvaluateCodeAsync(
                        new TicketRuleContext(_wrapper,
                            null,
                            0,
                            new ALVITIA.Expressions.ExpressionSource()
                            {
                                ClassName = this.GetType().Name,
                                MethodName = nameof(GetTextNewIssueAsync),
                                CodeTableName = this.Table.TableName,
                                CodeEntityId = this.id,
                                CodeColumnName = nameof(ticket_type_issue_text_new_issue)
                            }
                        ),
                        this.ticket_type_issue_text_new_issue))?.NullIfEmpty() ??
                "Missing ticket_type_issue_text_new_issue";

            return result;
        }

        /// <summary>
        /// Evaluates the text shown when a search or list has no issues, in the same variable-free
        /// context.
        /// </summary>
        public async Task<string> GetTextNoIssuesFoundAsync()
        {
            // Falls back to "Missing ticket_type_issue_text_no_issues_found" on a null or empty
            // result, so an empty list still shows a visible message.
            var result =
                ExpressionHelper.ToString(
                    await ALVITIA.Expressions.ExpressionInterpreter.EvaluateCodeAsync(
                        new TicketRuleContext(_wrapper,
                            null,
                            0,
                            new ALVITIA.Expressions.ExpressionSource()
                            {
                                ClassName = this.GetType().Name,
                                MethodName = nameof(GetTextNoIssuesFoundAsync),
                                CodeTableName = this.Table.TableName,
                                CodeEntityId = this.id,
                                CodeColumnName = nameof(ticket_type_issue_text_no_issues_found)
                            }
                        ),
                        this.ticket_type_issue_text_no_issues_found))?.NullIfEmpty() ??
                "Missing ticket_type_issue_text_no_issues_found";

            // Like the other text methods, this returns either the evaluated text or its fixed
            // fallback, never null, unless the interpreter call itself throws.
            return result;
        }

        #endregion

    }
}
