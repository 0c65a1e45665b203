using System.Collections.Immutable;
using ALVITIA.Framework;
using Xunit;

namespace ALVITIA.Tests.Framework
{
    public class VisibilityRulesTests
    {
        private sealed class Rule : IVisibilityModel
        {
            public string rule { get; set; }
            public long order { get; set; }
            public long importance { get; set; }
            public string Target { get; set; }
            public string GetParameterAsString() => $"{rule} {Target}";
        }

        /// <summary>
        /// Rules for one source (a user name); a rule matches a target row whose name it names, or
        /// every row when it names none.
        /// </summary>
        private sealed class NameRules : VisibilityRules<Rule, string>
        {
            private static ImmutableArray<Rule> _all;

            private NameRules(string user) : base(new Wrapper(), user)
            {
            }

            public static NameRules For(string user, params Rule[] rules)
            {
                _all = rules.ToImmutableArray();
                return new NameRules(user);
            }

            protected override ImmutableArray<Rule> _getRulesThatMatchSource(string source_model) => _all;

            public bool IsVisible(string row) =>
                _matchTargetModel(row, r => true, (target, r) => r.Target == null || r.Target == target, null);
        }

        [Fact]
        public void DenyOfHigherImportanceHidesOnlyTheRowItNames()
        {
            var rules = NameRules.For("anna",
                new Rule { rule = "ALLOW", importance = 1, order = 1 },
                new Rule { rule = "DENY", importance = 2, order = 1, Target = "closed shop" });

            Assert.False(rules.IsVisible("closed shop"));
            Assert.True(rules.IsVisible("open shop"));
        }

        [Fact]
        public void WithoutMatchingRuleARowIsHiddenButANullRowIsShown()
        {
            var rules = NameRules.For("anna", new Rule { rule = "ALLOW", importance = 1, order = 1, Target = "open shop" });

            Assert.False(rules.IsVisible("other shop"));
            Assert.True(rules.IsVisible(null));
        }

        [Fact]
        public void LaterAllowGroupOverridesEarlierDeny()
        {
            var rules = NameRules.For("anna",
                new Rule { rule = "DENY", importance = 1, order = 1 },
                new Rule { rule = "ALLOW", importance = 5, order = 1, Target = "open shop" });

            Assert.True(rules.IsVisible("open shop"));
            Assert.False(rules.IsVisible("closed shop"));
        }
    }
}
