/*
 * Default log hook that always enables console output in full, non-compact form; subclasses can
 * override either answer.
 */
using ALVITIA.Framework;
using ALVITIA.Logging;

namespace ALVITIA.Framework
{
    public class StandardLogHookService : BaseService, ILogHookService
    {
        public virtual bool IsConsoleOutputEnabled()
        {
            return true;
        }

        public virtual bool IsConsoleOutputCompact()
        {
            return false;
        }
    }
}
