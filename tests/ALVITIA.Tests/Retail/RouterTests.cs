using ALVITIA.Retail;
using Xunit;

namespace ALVITIA.Tests.Retail
{
    /// <summary>
    /// A deep link (app link) names the page and the user it opens for; the router reads the
    /// user from the link's parameters, e-mail first, then id, name and guid, in lower case.
    /// </summary>
    public class RouterTests
    {
        [Fact]
        public void DeepLinkGivesItsUserByEmailFirst()
        {
            var user = Router.GetUserIdentifier(null, "alvitia://open?page=postool&token=ab12cd34&shop_id=7&user_name=Max&user_email=Max.M@Example.com");

            Assert.Equal("user_email:max.m@example.com", user);
        }

        [Fact]
        public void WithoutEmailTheUserIdComesBeforeTheName()
        {
            Assert.Equal("user_id:42", Router.GetUserIdentifier(null, "alvitia://open?page=fms&user_name=Max&user_id=42"));
        }

        [Fact]
        public void LinkWithoutUserGivesNoUser()
        {
            Assert.Null(Router.GetUserIdentifier(null, "alvitia://open?page=product&shop_id=7"));
        }
    }
}
