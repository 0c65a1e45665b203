/*
 * Holds serializable progress for a self-test run, keyed by test type name. SetStarted records a
 * running test and stamps the step time. SetDone moves the test to the success or failure list and
 * resets that time, while IsStarted and IsDone query the recorded state. The count properties are
 * derived from the collections, written to JSON, and summarised by GetProgressText.
 */
using ALVITIA.Standard;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace ALVITIA.Framework
{
    [JsonObject(MemberSerialization.OptIn)]
    public sealed class SelfTestsState
    {
        [JsonProperty("allowed_test_class_names")]
        public string[] allowed_test_class_names;

        [JsonProperty("count_all")]
        public int count_all;

        [JsonProperty("time_start_of_last_step")]
        public UnixTimestamp time_start_of_last_step;

        [JsonProperty("started_tests")]
        public readonly Dictionary<string, PendingSelfTest> started_tests = new Dictionary<string, PendingSelfTest>();

        [JsonProperty("done_success_tests")]
        public readonly List<string> done_success_tests = new List<string>();

        [JsonProperty("done_failure_tests")]
        public readonly List<string> done_failure_tests = new List<string>();

        [JsonProperty("count_success")]
        public int count_success => done_success_tests.Count;

        [JsonProperty("count_failed")]
        public int count_failed => done_failure_tests.Count;

        [JsonProperty("count_started")]
        public int count_started => started_tests.Count;

        /// <summary>
        /// Running tests count as pending: with 10 in all, 3 succeeded, 1 failed and 2 started,
        /// pending is 6.
        /// </summary>
        [JsonProperty("count_pending")]
        public int count_pending => count_all - count_success - count_failed;

        internal string GetProgressText()
        {
            // Zero counts are left out, so the example above reads "3 succeeded, 1 failed, 2
            // running, 6 pending", and all zeros give an empty string.
            return new[]
            {
                count_success != 0 ? $"{count_success} succeeded" : "",
                count_failed != 0 ? $"{count_failed} failed" : "",
                count_started != 0 ? $"{count_started} running" : "",
                count_pending != 0 ? $"{count_pending} pending" : "",
            }.Where(s => s.Length > 0).Join(", ");
        }

        internal bool IsDone(SelfTestDefinition definition)
        {
            return done_success_tests.Contains(definition.TypeName) || done_failure_tests.Contains(definition.TypeName);
        }

        internal bool IsStarted(SelfTestDefinition definition, out PendingSelfTest out_test)
        {
            if(started_tests.TryGetValue(definition.TypeName, out var test))
            {
                out_test = test;
            }
            else
            {
                out_test = null;
            }
            // A stored null entry also counts as not started.
            return out_test != null;
        }

        internal void SetDone(SelfTestDefinition definition, bool is_success)
        {
            if(is_success)
            {
                done_success_tests.Add(definition.TypeName);
            }
            else
            {
                done_failure_tests.Add(definition.TypeName);
            }
            // A finished test leaves started_tests, so it is counted as done and no longer as
            // running.
            started_tests.Remove(definition.TypeName);
            // The step start is reset to Epoch until the next SetStarted stamps the current time.
            time_start_of_last_step = UnixTimestamp.Epoch;
        }

        internal void SetStarted(SelfTestDefinition definition, PendingSelfTest pending_test)
        {
            started_tests[definition.TypeName] = pending_test;
            time_start_of_last_step = UnixTimestamp.Now;
        }
    }

    /// <summary>
    /// Identifier and start time of a running self-test, stored in started_tests.
    /// </summary>
    public sealed class PendingSelfTest
    {
        [JsonProperty("test_id")]
        public RowIdentifier TestId { get; set; }

        [JsonProperty("time_start")]
        public UnixTimestamp TimeStart { get; set; }
    }
}
