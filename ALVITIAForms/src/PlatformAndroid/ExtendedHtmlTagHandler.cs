/*
 * Android's Html parser passes tags it does not handle itself to HandleTag, and this handler turns
 * list items into plain text: a tab and bullet for items under ul, or a tab and running number for
 * any other li. The last ul or ol tag seen, opening or closing, decides which style is used.
 */
using System;
using System.Linq;
using Android.Text;
using Android.Text.Method;
using Org.Xml.Sax;

namespace ALVITIA.PlatformAndroid
{
    public class ExtendedHtmlTagHandler : Java.Lang.Object, Html.ITagHandler
    {
        /// <summary>
        /// Flipped on every li call, so text is appended on alternate calls. When opening and
        /// closing calls arrive in pairs, only the opening call of each item writes.
        /// </summary>
        bool first = true;
        String parent = null;
        /// <summary>
        /// Starts at 1 and grows after each numbered item, so items read "1. ", "2. " and so on.
        /// </summary>
        int index = 1;

        public void HandleTag(bool opening, string tag, IEditable output, IXMLReader xmlReader)
        {
            if (tag.Equals("ul"))
            {
                parent = "ul";
            }
            else if (tag.Equals("ol"))
            {
                parent = "ol";
            }

            if (tag == "li")
            {
                if (parent == "ul")
                {
                    if (first)
                    {
                        output.Append("\n\t•");
                        first = false;
                    }
                    else
                    {
                        first = true;
                    }
                }
                else
                {
                    if (first)
                    {
                        output.Append("\n\t" + index + ". ");
                        first = false;
                        index++;
                    }
                    else
                    {
                        first = true;
                    }
                }
            }
        }
    }
}
