/*
 * Holds the permission callbacks for one control: the security info it was resolved for, a flag
 * saying whether it applies to the current build, and three async delegates. ReadAsync, WriteAsync
 * and RequiredAsync invoke those delegates on each call. Default builds an instance that grants
 * read and write and marks the control as not required.
 */
namespace ALVITIA.Forms
{
    using Newtonsoft.Json;
    using System;
    using System.Threading.Tasks;

    [JsonObject(MemberSerialization.OptIn)]
    public class ControlPermissions
    {
        public readonly ControlSecurityInfo Info;
        public readonly bool IsForCurrentBuild;

        /// <summary>
        /// Each wrapper below invokes its delegate afresh on every call, so no result is kept in
        /// this object.
        /// </summary>
        public readonly Func<Task<bool>> ReadAsyncFunc;
        public readonly Func<Task<bool>> WriteAsyncFunc;

        public readonly Func<Task<bool>> RequiredAsyncFunc;

        public Task<bool> ReadAsync()
        {
            return ReadAsyncFunc.Invoke();
        }

        public Task<bool> WriteAsync()
        {
            return WriteAsyncFunc.Invoke();
        }

        public Task<bool> RequiredAsync()
        {
            return RequiredAsyncFunc.Invoke();
        }

        public ControlPermissions(ControlSecurityInfo info, bool is_for_current_build, Func<Task<bool>> read_func, Func<Task<bool>> write_func, Func<Task<bool>> required_func)
        {
            Info = info;
            IsForCurrentBuild = is_for_current_build;
            ReadAsyncFunc = read_func;
            WriteAsyncFunc = write_func;
            RequiredAsyncFunc = required_func;
        }

        public static ControlPermissions Default(ControlSecurityInfo info, bool is_for_current_build = true) => new ControlPermissions(info, is_for_current_build, () => Task.FromResult(true), () => Task.FromResult(true), () => Task.FromResult(false));
    }
}
