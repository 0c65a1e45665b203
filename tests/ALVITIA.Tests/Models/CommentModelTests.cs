using System.Linq;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework;
using Xunit;

namespace ALVITIA.Tests.Models
{
    /// <summary>
    /// The comments of a row, read with the query CommentControl makes.
    /// </summary>
    [Collection("DatabaseTests")]
    public class CommentModelTests
    {
        [Fact]
        public async Task CommentsOfARowAreFoundByTheCommentControlsQuery()
        {
            FormsTestPlatform.Init();
            var wrapper = await FrameworkTestWrapper.CreateRetailAsync();
            wrapper.AuthenticationDetails.CurrentUser = User.Empty(wrapper);
            var comment = CommentModel.CreateNew(wrapper, (ServerIdentifier)1, "shop", (RowIdentifier)5L, "shop_comment");
            comment.comment_text = "closed on mondays";
            await comment.SaveAsync();

            var comments = await CommentModel.SelectAll("WHERE entity_table = ? AND entity_id = ? ORDER BY date DESC", "shop", (RowIdentifier)5L).ToListAsync();

            Assert.Equal("closed on mondays", comments.Single().comment_text);
        }
    }
}
