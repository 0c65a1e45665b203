using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text;
using System.Threading.Tasks;
using ALVITIA;
using ALVITIA.Expressions;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    public sealed class TodoCache
    {
        /// <summary>
        /// Separates the key and the four id lists in the serialized text. It must not occur inside
        /// the key, or the text splits into more than five parts and FromString returns null.
        /// </summary>
        private static readonly string _separator = "--##--";

        /// <summary>
        /// Identifies which cache this is; FromString rejects text whose stored key differs from
        /// the one requested.
        /// </summary>
        public readonly string Key;
        /// <summary>
        /// The arrays start empty rather than as default arrays, so Serialize can enumerate them
        /// even if a list is never assigned.
        /// </summary>
        public ImmutableArray<long> RequestTodoYesUniqueIds = ImmutableArray<long>.Empty;
        public ImmutableArray<long> RequestTodoNoUniqueIds = ImmutableArray<long>.Empty;
        public ImmutableArray<long> TicketTodoYesUniqueIds = ImmutableArray<long>.Empty;
        public ImmutableArray<long> TicketTodoNoUniqueIds = ImmutableArray<long>.Empty;

        /// <summary>
        /// Instances come only from FromString or CreateNewAsync, and both of them fill the four
        /// lists.
        /// </summary>
        private TodoCache(string key)
        {
            Key = key;
        }
        public static TodoCache FromString(string serialized, string key_desired)
        {
            // StringSplitOptions.None keeps empty parts, so empty lists still count:
            // "k--##--1,2,--##----##----##--" splits into "k", "1,2," and three empty strings. A
            // null serialized argument throws here.
            string[] p = serialized.Split(new string[] { _separator }, StringSplitOptions.None);
            // Any count other than five means the text does not match the layout Serialize writes,
            // and the method gives null instead of a partial cache.
            if (p.Length != 5)
            {
                return null;
            }

            string key = p[0];

            if (key != key_desired)
            {
                return null;
            }

            // These local lists shadow the fields of the same name and are converted to immutable
            // arrays when the cache is built.
            var RequestTodoYesUniqueIds = new List<long>();
            var RequestTodoNoUniqueIds = new List<long>();
            var TicketTodoYesUniqueIds = new List<long>();
            var TicketTodoNoUniqueIds = new List<long>();

            // Each part is parsed into its own list in the order Serialize writes them: request
            // yes, request no, ticket yes, ticket no.
            p[1].FastConvertToLongsAndAddToList(RequestTodoYesUniqueIds);
            p[2].FastConvertToLongsAndAddToList(RequestTodoNoUniqueIds);
            p[3].FastConvertToLongsAndAddToList(TicketTodoYesUniqueIds);
            p[4].FastConvertToLongsAndAddToList(TicketTodoNoUniqueIds);

            return new TodoCache(key)
            {
                RequestTodoYesUniqueIds = RequestTodoYesUniqueIds.ToImmutableArray(),
                RequestTodoNoUniqueIds = RequestTodoNoUniqueIds.ToImmutableArray(),
                TicketTodoYesUniqueIds = TicketTodoYesUniqueIds.ToImmutableArray(),
                TicketTodoNoUniqueIds = TicketTodoNoUniqueIds.ToImmutableArray()
            };
        }
        /// <summary>
        /// Every id is followed by a comma, so a trailing comma ends each non-empty list. Key "k"
        /// with request-yes ids 1 and 2 and nothing else gives "k--##--1,2,--##----##----##--".
        /// </summary>
        public string Serialize()
        {
            var builder = new StringBuilder();

            builder.Append(Key);

            builder.Append(_separator);
            foreach (var x in RequestTodoYesUniqueIds)
            {
                builder.Append(x);
                builder.Append(",");
            }

            builder.Append(_separator);
            foreach (var x in RequestTodoNoUniqueIds)
            {
                builder.Append(x);
                builder.Append(",");
            }

            builder.Append(_separator);
            foreach (var x in TicketTodoYesUniqueIds)
            {
                builder.Append(x);
                builder.Append(",");
            }

            builder.Append(_separator);
            foreach (var x in TicketTodoNoUniqueIds)
            {
                builder.Append(x);
                builder.Append(",");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Collects all request issues first, then all ticket issues, with each pass awaited before
        /// the next. The lists are frozen into the cache only after both passes finish.
        /// </summary>
        internal static async Task<TodoCache> CreateNewAsync(Wrapper wrapper, string key, IUser user)
        {
            var cache = new TodoCache(key);

            var request_todo_yes_unique_ids = new List<long>();
            var request_todo_no_unique_ids = new List<long>();

            var ticket_todo_yes_unique_ids = new List<long>();
            var ticket_todo_no_unique_ids = new List<long>();

            // Passed as the batch size to both ForeachAsync passes; it does not affect which list
            // an issue lands in.
            int batch_size = 50;

            await wrapper.Get<RequestIssueService>().ForeachAsync(
                wrapper.Get<RequestIssueService>().GetSelect(),
                async (issue) =>
                {
                    // Null issues, and issues whose status or status type cannot be found, are
                    // skipped and appear in neither list.
                    if (issue != null)
                    {
                        var status = issue.GetRequestStatus();
                        var type_issue = status?.GetRequestListTypeIssue();

                        if (status != null && type_issue != null)
                        {
                            bool is_todo = false;

                            // The type's script runs whenever it is non-empty, and it starts with
                            // is_todo set to false.
                            if (!is_todo && type_issue.request_type_issue_is_todo_code.IsNotEmpty(out string code_1))
                            {
                                var context = new RequestRuleContext(
                                    wrapper,
                                    null,
                                    default(ServerIdentifier),
                                    new ExpressionSource
                                    {
                                        ClassName = nameof(TodoCache),
                                        MethodName = nameof(CreateNewAsync),
                                        CodeTableName = type_issue.Table.TableName,
                                        CodeEntityId = type_issue.id,
                                        CodeColumnName = nameof(type_issue.request_type_issue_is_todo_code),
                                    });

                                // The four inputs are handed to the script as values, while
                                // is_todo is registered as a variable so the script can assign it;
                                // the result is read back after evaluation.
                                context.SetVariable("user", user, VariableScope.Value);
                                context.SetVariable("issue", issue, VariableScope.Value);
                                context.SetVariable("status", status, VariableScope.Value);
                                context.SetVariable("type_issue", type_issue, VariableScope.Value);
                                context.SetVariable("is_todo", is_todo, VariableScope.Variable);

                                await ExpressionInterpreter.EvaluateCodeAsync(context, code_1);

                                is_todo = context.GetVariable("is_todo").ToBool();
                            }

                            // The status script runs only when the type script was empty or left
                            // is_todo false, so a true from the type decides the issue and the
                            // status script is skipped. For example, an empty type script and a
                            // status script that sets is_todo to true put the issue in the yes
                            // list.
                            if (!is_todo && status.request_status_is_todo_code.IsNotEmpty(out string code_2))
                            {
                                var context = new RequestRuleContext(
                                    wrapper,
                                    null,
                                    default(ServerIdentifier),
                                    new ExpressionSource
                                    {
                                        ClassName = nameof(TodoCache),
                                        MethodName = nameof(CreateNewAsync),
                                        CodeTableName = status.Table.TableName,
                                        CodeEntityId = status.id,
                                        CodeColumnName = nameof(status.request_status_is_todo_code),
                                    });

                                context.SetVariable("user", user, VariableScope.Value);
                                context.SetVariable("issue", issue, VariableScope.Value);
                                context.SetVariable("status", status, VariableScope.Value);
                                context.SetVariable("type_issue", type_issue, VariableScope.Value);
                                context.SetVariable("is_todo", is_todo, VariableScope.Variable);

                                await ExpressionInterpreter.EvaluateCodeAsync(context, code_2);

                                is_todo = context.GetVariable("is_todo").ToBool();
                            }

                            // Each examined issue lands in exactly one list, keyed by its
                            // unique_key cast to long. With both scripts empty, it goes to the no
                            // list.
                            if (is_todo)
                            {
                                request_todo_yes_unique_ids.Add((long)issue.unique_key);
                            }
                            else
                            {
                                request_todo_no_unique_ids.Add((long)issue.unique_key);
                            }
                        }
                    }
                }, batch_size);

            // Makes the same decision for ticket issues, using the ticket services, statuses,
            // types, script columns and TicketRuleContext.
            await wrapper.Get<TicketIssueService>().ForeachAsync(
                wrapper.Get<TicketIssueService>().GetSelect(),
                async (issue) =>
                {
                    if (issue != null)
                    {
                        var status = issue.GetTicketStatus();
                        var type_issue = status?.GetTicketListTypeIssue();

                        if (status != null && type_issue != null)
                        {
                            bool is_todo = false;

                            // As for requests, the ticket type's script runs first, and the status
                            // script runs only if is_todo is still false afterwards.
                            if (!is_todo && type_issue.ticket_type_issue_is_todo_code.IsNotEmpty(out string code_1))
                            {
                                var context = new TicketRuleContext(
                                    wrapper,
                                    null,
                                    default(ServerIdentifier),
                                    new ExpressionSource
                                    {
                                        ClassName = nameof(TodoCache),
                                        MethodName = nameof(CreateNewAsync),
                                        CodeTableName = type_issue.Table.TableName,
                                        CodeEntityId = type_issue.id,
                                        CodeColumnName = nameof(type_issue.ticket_type_issue_is_todo_code),
                                    });

                                context.SetVariable("user", user, VariableScope.Value);
                                context.SetVariable("issue", issue, VariableScope.Value);
                                context.SetVariable("status", status, VariableScope.Value);
                                context.SetVariable("type_issue", type_issue, VariableScope.Value);
                                context.SetVariable("is_todo", is_todo, VariableScope.Variable);

                                await ExpressionInterpreter.EvaluateCodeAsync(context, code_1);

                                is_todo = context.GetVariable("is_todo").ToBool();
                            }

                            if (!is_todo && status.ticket_status_is_todo_code.IsNotEmpty(out string code_2))
                            {
                                var context = new TicketRuleContext(
                                    wrapper,
                                    null,
                                    default(ServerIdentifier),
                                    new ExpressionSource
                                    {
                                        ClassName = nameof(TodoCache),
                                        MethodName = nameof(CreateNewAsync),
                                        CodeTableName = status.Table.TableName,
                                        CodeEntityId = status.id,
                                        CodeColumnName = nameof(status.ticket_status_is_todo_code),
                                    });

                                context.SetVariable("user", user, VariableScope.Value);
                                context.SetVariable("issue", issue, VariableScope.Value);
                                context.SetVariable("status", status, VariableScope.Value);
                                context.SetVariable("type_issue", type_issue, VariableScope.Value);
                                context.SetVariable("is_todo", is_todo, VariableScope.Variable);

                                await ExpressionInterpreter.EvaluateCodeAsync(context, code_2);

                                is_todo = context.GetVariable("is_todo").ToBool();
                            }

                            // Ticket issues are split into their own yes and no lists, separate
                            // from the request lists.
                            if (is_todo)
                            {
                                ticket_todo_yes_unique_ids.Add((long)issue.unique_key);
                            }
                            else
                            {
                                ticket_todo_no_unique_ids.Add((long)issue.unique_key);
                            }
                        }
                    }
                }, batch_size);

            // The arrays replace the empty defaults only here, after both passes complete.
            cache.RequestTodoYesUniqueIds = request_todo_yes_unique_ids.ToImmutableArray();
            cache.RequestTodoNoUniqueIds = request_todo_no_unique_ids.ToImmutableArray();

            cache.TicketTodoYesUniqueIds = ticket_todo_yes_unique_ids.ToImmutableArray();
            cache.TicketTodoNoUniqueIds = ticket_todo_no_unique_ids.ToImmutableArray();

            return cache;
        }
    }
}
