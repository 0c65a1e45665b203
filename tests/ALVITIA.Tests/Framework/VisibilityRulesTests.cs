using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Retail;
using ALVITIA.Standard;
using Xamarin.Forms;
using Xunit;

namespace ALVITIA.Tests.Framework
{
    [Collection("DatabaseTests")]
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

        private static User _user(Wrapper wrapper, string company, string role) => new User(wrapper, new[]
        {
            new ServerSpecificUser { server_id = (ServerIdentifier)1, user_companies = new[] { company }.ToEquatableList(), user_roles = new[] { role }.ToEquatableList() }
        }, null, null);

        /// <summary>
        /// A retail database (an edition gives the shops their server) whose current user is of
        /// company ACME with the role merchandiser.
        /// </summary>
        private static async Task<Wrapper> _retailAsync()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync("garnobex");
            wrapper.AuthenticationDetails.CurrentUser = _user(wrapper, "ACME", "merchandiser");
            return wrapper;
        }

        [Fact]
        public async Task AShopRuleForTheUsersCompanyAppliesAndOneNamingTheUsersRoleDoesNot()
        {
            var wrapper = await _retailAsync();
            async Task<ShopModel> shop(string name, string rule_company)
            {
                await new ShopVisibilityModel(TableInstance.Create(wrapper, (ServerIdentifier)1))
                {
                    shop_visibility_rule = "ALLOW", shop_visibility_importance = 1, shop_visibility_can_enumerate_shop = 1,
                    shop_visibility_source_user_company = rule_company, shop_visibility_target_shop_name = name
                }.SaveAsync();
                var s = new ShopModel(TableInstance.Create(wrapper, (ServerIdentifier)1)) { shop_name = name };
                await s.SaveAsync();
                return s;
            }
            var acme_store = await shop("Acme store", "Acme");
            var other_store = await shop("Other store", "merchandiser");

            // the check the shop search makes of each shop
            var rules = wrapper.Get<ShopVisibilityService>().GetCurrentVisibilityRules();
            Assert.True(await rules.MatchesTargetShopAsync(acme_store, v => v.shop_visibility_can_enumerate_shop == 1));
            Assert.False(await rules.MatchesTargetShopAsync(other_store, v => v.shop_visibility_can_enumerate_shop == 1));

            // a next user of the device with the same role and another company
            wrapper.AuthenticationDetails.CurrentUser = _user(wrapper, "OTHER", "merchandiser");
            rules = wrapper.Get<ShopVisibilityService>().GetCurrentVisibilityRules();
            Assert.False(await rules.MatchesTargetShopAsync(acme_store, v => v.shop_visibility_can_enumerate_shop == 1));
        }

        [Fact]
        public async Task AUserRuleForATargetCompanyShowsTheUsersOfThatCompanyOnly()
        {
            var wrapper = await _retailAsync();
            await new UserVisibilityModel(TableInstance.Create(wrapper, (ServerIdentifier)1))
            {
                user_visibility_rule = "ALLOW", user_visibility_importance = 1, user_visibility_can_see_todo = 1, user_visibility_target_user_company = "Acme"
            }.SaveAsync();

            // the check the to-do list makes of each user it offers
            var rules = wrapper.Get<UserVisibilityService>().GetCurrentVisibilityRules();
            Assert.True(rules.MatchesTargetUser(_user(wrapper, "ACME", "merchandiser"), v => v.user_visibility_can_see_todo == 1));
            Assert.False(rules.MatchesTargetUser(_user(wrapper, "OTHER", "acme"), v => v.user_visibility_can_see_todo == 1));
        }

        [Fact]
        public async Task TheMatrixPageCountsEachPermissionColumnWithItsOwnPermission()
        {
            var wrapper = await _retailAsync();
            await new UserModel(TableInstance.Create(wrapper, (ServerIdentifier)1)) { guid = "anna", user_name = "anna", user_company = "ACME", user_role = "merchandiser" }.SaveAsync();
            await new UserVisibilityModel(TableInstance.Create(wrapper, (ServerIdentifier)1))
            {
                user_visibility_rule = "ALLOW", user_visibility_importance = 1, user_visibility_can_see_todo = 1, user_visibility_target_user_company = "Acme"
            }.SaveAsync();
            wrapper.AuthenticationDetails.CurrentUser = wrapper.Get<StandardUserService>().AllUsers.Single();

            // the matrix the visibility debug page's "Matrix" button opens, as it appears
            var page = new VisibilityDebugMatrixPage(new NullWindowContext(wrapper), VisibilityDebugType.User);
            await ((IPageNavigationController)page).SendAppearedAsync();
            await Device.InvokeOnMainThreadAsync(() => { });
            var cells = page.Descendants().OfType<TextControl>().ToList();
            string cell(string header) => cells.Single(c => Grid.GetRow(c) == 2 && Grid.GetColumn(c) == Grid.GetColumn(cells.Single(h => h.Text == header))).Text;

            Assert.Equal("1 / 1", cell("can_see_todo"));
            Assert.Equal("0 / 1", cell("can_contact_email"));
        }
    }
}
