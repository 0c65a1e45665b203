/*
 * Declares abstract contracts for visibility filtering. A service for database models and one for
 * indexed objects each start a filtering process from a list of selector strings. The process has
 * an asynchronous initialization step and a per-object check that says whether that object is
 * filtered.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Framework {
    public abstract class VisibilityModelFilteringService<TModel, TVisibilityModel>: BaseService
        where TModel : Model where TVisibilityModel : IVisibilityModel {

        public abstract VisibilityFilteringProcess<TModel> StartVisibilityFilteringProcess(
            ImmutableArray<string> selectors);
    }

    public abstract class VisibilityIndexedObjectFilteringService<TModel, TVisibilityModel>: BaseService
        where TModel : IIndexedObject where TVisibilityModel : IVisibilityModel {

        public abstract VisibilityFilteringProcess<TModel> StartVisibilityFilteringProcess(
            ImmutableArray<string> selectors);
    }

    public abstract class VisibilityFilteringProcess<TModel> {
        public abstract Task Initialize();
        public abstract bool IsSingleObjectFiltered(TModel obj);
    }
}
