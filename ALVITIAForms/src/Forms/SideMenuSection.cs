/*
 * Named group of menu items for the side menu. The title defaults to "No Title", and OptIn JSON
 * serializes neither member shown.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ALVITIA.Forms
{
    [JsonObject( MemberSerialization.OptIn )]
    public sealed class SideMenuSection
    {
        public string Title { get; set; }
        public readonly List<MenuItem> MenuItems = new List<MenuItem>();


        public SideMenuSection()
        {
            Title = "No Title";
        }
    }
}
