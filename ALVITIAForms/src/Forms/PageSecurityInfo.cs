/*
 * Describes a page for permission lookups and reports pages that have no permission entry.
 * From(BasePageControl) forwards to From(Type, PageType), which checks whether the page class
 * implements IPermissionsDisable and takes a default read expression from its
 * DefaultPagePermissionsAttribute. ReportMissing logs one JSON line per distinct page type value,
 * deduplicated through a static set under a lock. DefaultPagePermissionsAttribute supplies the
 * read expression either as text or built from role names.
 */
namespace ALVITIA.Forms
{
    using Newtonsoft.Json;
    using System;

    using PageName = System.String;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;

    [JsonObject(MemberSerialization.OptIn)]
    public class PageSecurityInfo
    {
        /// <summary>
        /// Fallback used for a null page: permissions are disabled and the read expression is true;
        /// its default PageType makes ReportMissing return at once.
        /// </summary>
        public static readonly PageSecurityInfo Default = new PageSecurityInfo(default(PageType), true, "true");

        private static readonly object _lockAlreadyReported = new object();
        private static readonly HashSet<string> _alreadyReported = new HashSet<string>();

        public readonly PageType PageType;
        public readonly bool ArePermissionsDisabled;

        public readonly string DefaultCodeRead;

        /// <summary>
        /// Private constructor, so instances come only from From or Default.
        /// </summary>
        private PageSecurityInfo(PageType page_type, bool are_permissions_disabled, string default_code_read)
        {
            PageType = page_type;
            ArePermissionsDisabled = are_permissions_disabled;
            DefaultCodeRead = default_code_read;
        }

        public static PageSecurityInfo From(Type native_page_type, PageType page_type)
        {
            bool are_permissions_disabled = false;
            if (native_page_type != null && typeof(IPermissionsDisable).IsAssignableFrom(native_page_type))
            {
                are_permissions_disabled = true;
            }

            // A type with no matching attribute leaves the code null here.
            _getDefaultPermissions(native_page_type, out string default_code_read);
            // A disabled page whose code is null or empty gets a quoted message as its read
            // expression; an enabled page with no attribute ends with an empty string, never null.
            if (are_permissions_disabled && string.IsNullOrEmpty(default_code_read))
            {
                default_code_read = "\"permissions are disabled for page\"";
            }
            return new PageSecurityInfo(page_type, are_permissions_disabled, default_code_read ?? string.Empty);
        }

        public static PageSecurityInfo From(BasePageControl page)
        {
            if (page == null)
                return Default;

            return From(page.GetType(), page.PageType);
        }

        private static void _getDefaultPermissions(Type type, out string out_code_read)
        {
            out_code_read = null;

            if (type != null)
            {
                // If more than one DefaultPagePermissionsAttribute is returned, the last one found
                // is kept.
                foreach (Attribute a in Attribute.GetCustomAttributes(type))
                {
                    if (a is DefaultPagePermissionsAttribute dppa)
                    {
                        out_code_read = dppa.CodeRead;
                    }
                }
            }
        }

        public PageType GetKey()
        {
            return PageType;
        }

        public override string ToString()
        {
            return $"[{nameof(PageSecurityInfo)}: PageName={PageType}]";
        }

        public void ReportMissing()
        {
            if (PageType.IsDefault)
                return;
                
            // Check and add share one lock, so concurrent callers for the same page log it only
            // once.
            lock (_lockAlreadyReported)
            {
                string key = PageType.Value;
                if (_alreadyReported.Contains(key))
                {
                    return;
                }
                _alreadyReported.Add(key);
            }

            var writer = new StringWriter();
            using (var jw = new JsonTextWriter(writer))
            {
                jw.WriteStartObject();
                jw.WritePropertyName("app_permission_page_app_name");
                jw.WriteValue(Platform.ApplicationDetails.AppNameShort);
                jw.WritePropertyName("app_permission_page_app_version_build");
                jw.WriteValue(Platform.MSBuild.AppVersionBuild);
                jw.WritePropertyName("app_permission_page_page_name");
                jw.WriteValue(PageType.Value);
                jw.WritePropertyName("_default_code_read");
                jw.WriteValue(DefaultCodeRead);
                jw.WritePropertyName("app_permission_page_is_disabled");
                // Disabled state is written as the strings 1 or 0, unlike the control report,
                // which writes booleans.
                jw.WriteValue(ArePermissionsDisabled ? "1" : "0");
                jw.WriteEndObject();
            }
            string result = writer.ToString();
            Log.State("Missing Page Permission: " + result);
        }

    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class DefaultPagePermissionsAttribute : Attribute
    {
        private string _code_read;

        public string CodeRead => _code_read ?? String.Empty;

        public DefaultPagePermissionsAttribute(string code_read)
        {
            this._code_read = code_read;
        }

        public DefaultPagePermissionsAttribute(string[] roles_read)
        {
            // For roles { "admin" } this yields $user.hasrole([ "admin" ]).
            _code_read = $"$user.hasrole([ {string.Join(", ", roles_read.Select(r => $"\"{r}\""))} ])";
        }

    }
}
