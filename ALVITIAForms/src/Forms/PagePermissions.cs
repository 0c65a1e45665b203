/*
 * Page-level counterpart of the control permissions holder: it pairs a page's security info and a
 * current-build flag with one async read check, which ReadAsync invokes on every call; Default
 * grants read unconditionally.
 */
namespace ALVITIA.Forms
{
    using Newtonsoft.Json;
    using System;
    using System.Threading.Tasks;

    [JsonObject(MemberSerialization.OptIn)]
    public class PagePermissions
    {
        public readonly PageSecurityInfo Info;
        public readonly bool IsForCurrentBuild;

        public readonly Func<Task<bool>> ReadAsyncFunc;

        public Task<bool> ReadAsync()
        {
            return ReadAsyncFunc.Invoke();
        }

        public PagePermissions(PageSecurityInfo info, bool is_for_current_build, Func<Task<bool>> read_func)
        {
            Info = info;
            IsForCurrentBuild = is_for_current_build;
            ReadAsyncFunc = read_func;
        }

        public static PagePermissions Default(PageSecurityInfo info, bool is_for_current_build = true) => new PagePermissions(info, is_for_current_build, () => Task.FromResult(true));
    }
}
