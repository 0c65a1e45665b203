/*
 * Wraps one postool model; Key is the model's id as text, or an empty string when Postool is null.
 */
namespace ALVITIA.Retail.Ui.PostoolUiModel
{
    public sealed class PostoolLayoutRendering
    {
        public readonly PostoolModel Postool;

        public PostoolLayoutRendering(PostoolModel postool)
        {
            this.Postool = postool;
        }

        public string Key
        {
            get { return $"{this.Postool?.id}"; }
        }
    }
}
