// Namespaces that 006_ALVITIA/src/Framework's files import with `using` but that hold none of the
// types those files use: declared here so the using lines resolve.
namespace ALVITIA.AppFramework.Database.Access { }
namespace ALVITIA.AppFramework.Expressions { }
namespace ALVITIA.Applications { }
namespace ALVITIA.Collections { }
namespace ALVITIA.CrossPlatformServices { }
namespace ALVITIA.DataSources { }
namespace ALVITIA.DisplayText { }
namespace ALVITIA.Exchange { }
namespace ALVITIA.Expressions.Symbols { }
namespace ALVITIA.Forms.Assets { }
namespace ALVITIA.Forms.Lock { }
namespace ALVITIA.Framework.Animations { }
namespace ALVITIA.Framework.Extensions { }
namespace ALVITIA.Framework.Interfaces { }
namespace ALVITIA.Helpers { }
namespace ALVITIA.Ioc.Attributes { }
namespace ALVITIA.Net { }
namespace ALVITIA.QrCode { }
namespace ALVITIA.Services.Implementation.Http { }
namespace ALVITIA.Std.Attributes { }
namespace ALVITIA.Threading { }
namespace ALVITIA.TypeResolution { }
namespace ALVITIA.ViewModels { }
namespace ALVITIA.WsdlCompiler { }
namespace Sqlite { }
