// Namespaces that ALVITIAFramework's files import with `using` but that hold none of the
// types those files use: declared here so the using lines resolve.
namespace ALVITIA.AppModels { }
namespace ALVITIA.Collections { }
namespace ALVITIA.Sequences { }
namespace ALVITIA.ViewModels { }
namespace ALVITIA.Framework.Modules.Forms { }
