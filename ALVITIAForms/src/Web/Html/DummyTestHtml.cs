/*
 * A test div that starts with one text child. A fire-and-forget background task then swaps text
 * children every 500 ms for 100 rounds to exercise live updates.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace ALVITIA.Web.Html {

    /// <summary>
    /// Dummy text html div.
    /// </summary>
    public sealed class DummyTestHtml : HtmlElement {

        public DummyTestHtml(Wrapper wrapper) : base(wrapper, "div") {
            Set(new HtmlText(wrapper) { Text = "Hallo Halol" });
            Tasks.Forget(
                Task.Run(async () => {
                    for (var i = 0; i < 100; i++) {
                        // Replace targets positions 1..10. The first ten rounds land past the end
                        // and append, later rounds replace, and child 0 keeps its first text.
                        var index = i % 10;
                        Replace(index + 1,
                            new HtmlText(wrapper) {
                                Text = "Hallo " + i.ToString()
                            }
                        );
                        HtmlRenderer.WaitRender(this);
                        await Task.Delay(500);
                    }
                })
            );
        }

    }

}
