/*
 * Describes one control for permission lookups and reports controls that have no permission entry.
 * From turns a UI element into an info record; it returns null for grid, list, scroll and similar
 * container types so callers skip them, and Default for a null element. ReportMissing writes one
 * JSON log line per distinct page, control type and control name, using a static set guarded by a
 * lock. DefaultControlPermissionsAttribute carries read and write expressions, given either as
 * text or built from role lists.
 */
using ALVITIA.Forms.Properties;
using System.Linq;
using Newtonsoft.Json;

namespace ALVITIA.Forms
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using Xamarin.Forms;

    using PageName = System.String;

    [JsonObject(MemberSerialization.OptIn)]
    public class ControlSecurityInfo
    {
        /// <summary>
        /// Shared fallback with default page, type and name and with reporting off; because its
        /// PageType is default, ReportMissing returns early for it.
        /// </summary>
        public static readonly ControlSecurityInfo Default = new ControlSecurityInfo(default(PageType), default(ControlType), default(ControlName), false, false, false);
        private static readonly object _lockAlreadyReported = new object();
        /// <summary>
        /// Deduplication set keyed by the string values of page type, control type and control
        /// name; it is static, only grows, and is touched only inside the lock.
        /// </summary>
        private static readonly HashSet<(string, string, string)> _alreadyReported = new HashSet<(string, string, string)>();

        public readonly PageType PageType;
        public readonly ControlType ControlType;
        public readonly ControlName ControlName;

        public readonly bool HasWrite;
        public readonly bool HasRequired;
        public readonly bool ShouldReport;

        public ControlSecurityInfo(PageType page_type, ControlType control_type, ControlName control_name, bool has_write, bool has_required, bool should_report = true)
        {
            PageType = page_type;
            ControlType = control_type;
            ControlName = control_name;
            HasWrite = has_write;
            HasRequired = has_required;
            ShouldReport = should_report;
        }

        public static ControlSecurityInfo From(Element element, BasePageControl page)
        {
            if (element == null)
                return Default;

            // A missing page leaves the page type at its default, which later makes ReportMissing
            // a no-op.
            PageType page_type = page?.PageType ?? default;

            if (element.GetType().Name.ContainsAny("GridCell", "FloatingActionButtonContainer", "ResponsiveTable", "GridTable") || element is ListView || element is IListControl || element is ListCellWrapper_Flat || element is Cell || element is Grid || element is ScrollView)
            {
                return null;
            }

            // Only visual elements for which GetMasters yields nothing are reported; any other
            // element gets false.
            bool should_report = element is VisualElement ve && ve.GetMasters().Count() == 0;
            ControlName control_name = (ControlName)element.StyleId;
            ControlType control_type = (ControlType)element.GetType().Name;

            // Write and required capability come from marker interfaces on the element, not from
            // any lookup.
            return new ControlSecurityInfo(page_type, control_type, control_name,
                element is IPermissionsHasWritable,
                element is IPermissionsHasRequired,
                should_report);
        }

        /// <summary>
        /// The key is page and control name only, so two controls with the same name on one page
        /// share a key even if their types differ.
        /// </summary>
        public (PageType, ControlName) GetKey()
        {
            return (PageType, ControlName);
        }

        public override string ToString()
        {
            return $"[{nameof(ControlSecurityInfo)}: PageName={PageType}, ControlType={ControlType}, ControlName={ControlName}, HasWrite={HasWrite}, HasRequired={HasRequired}]";
        }

        public void ReportMissing()
        {
            if (PageType.IsDefault)
                return;

            if (!ShouldReport)
                return;
                
            // Check and add happen under one lock, so two threads racing on the same control
            // cannot both pass and log twice.
            lock (_lockAlreadyReported)
            {
                string page_type = PageType.Value;
                string control_type = ControlType.Value;
                string control_name = ControlName.Value;
                if (_alreadyReported.Contains((page_type, control_type, control_name)))
                {
                    return;
                }
                _alreadyReported.Add((page_type, control_type, control_name));
            }

            var writer = new StringWriter();
            using (var jw = new JsonTextWriter(writer))
            {
                jw.WriteStartObject();
                jw.WritePropertyName("app_permission_control_app_name");
                jw.WriteValue(Platform.ApplicationDetails.AppNameShort);
                jw.WritePropertyName("app_permission_control_app_version_build");
                jw.WriteValue(Platform.MSBuild.AppVersionBuild);
                jw.WritePropertyName("app_permission_control_page_name");
                jw.WriteValue(PageType.Value);
                jw.WritePropertyName("app_permission_control_control_type");
                jw.WriteValue(ControlType.Value);
                jw.WritePropertyName("app_permission_control_control_name");
                jw.WriteValue(ControlName.Value);
                jw.WritePropertyName("app_permission_control_has_write");
                jw.WriteValue(HasWrite);
                jw.WritePropertyName("app_permission_control_has_required");
                jw.WriteValue(HasRequired);
                jw.WriteEndObject();
            }
            string result = writer.ToString();
            Log.State("Missing Control Permission: " + result);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class DefaultControlPermissionsAttribute : Attribute
    {
        private string _code_read;
        private string _code_write;

        /// <summary>
        /// A null code is exposed as an empty string, so readers never see null.
        /// </summary>
        public string CodeRead => _code_read ?? String.Empty;

        public string CodeWrite => _code_write ?? String.Empty;

        public DefaultControlPermissionsAttribute(string code_read, string code_write)
        {
            _code_read = code_read;
            _code_write = code_write;
        }

        public DefaultControlPermissionsAttribute(string code_read)
        {
            _code_read = code_read;
            _code_write = string.Empty;
        }

        public DefaultControlPermissionsAttribute(string[] roles_read, string[] roles_write)
        {
            // Builds an expression from role names: roles { "admin", "editor" } give
            // $user.hasrole([ "admin", "editor" ]), and an empty array gives $user.hasrole([  ]).
            _code_read = $"$user.hasrole([ {string.Join(", ", roles_read.Select(r => $"\"{r}\""))} ])";
            _code_write = $"$user.hasrole([ {string.Join(", ", roles_write.Select(r => $"\"{r}\""))} ])";
        }

        public DefaultControlPermissionsAttribute(string[] roles_read)
        {
            _code_read = $"$user.hasrole([ {string.Join(", ", roles_read.Select(r => $"\"{r}\""))} ])";
            // With read roles only, write is the literal expression true, whereas the
            // single-string constructor leaves write empty.
            _code_write = "true";
        }

    }
}
