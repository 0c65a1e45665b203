// Namespaces that ALVITIARetail's Models files import with `using` but that hold none of the types
// those files use: declared here so the using lines resolve. Names that would hide a type of the
// same name (Database, Text, Json, Worker, Wrappers) are left out; those using lines are dropped.
namespace ALVITIA.AppFramework.Commands.Rollouts { }
namespace ALVITIA.Attributes { }
namespace ALVITIA.Barcode.BarcodeScanning { }
namespace ALVITIA.Barcode.Scanbot { }
namespace ALVITIA.Code.Printing.Impl { }
namespace ALVITIA.Constants { }
namespace ALVITIA.Cruncher { }
namespace ALVITIA.Ctx { }
namespace ALVITIA.DatabaseSchema.Querying { }
namespace ALVITIA.Enums { }
namespace ALVITIA.Forms.PropertyValueEditors { }
namespace ALVITIA.Framework.Localization.Extensions { }
namespace ALVITIA.Framework.Reporting { }
namespace ALVITIA.Framework.UIAlgorithms { }
namespace ALVITIA.Migration { }
namespace ALVITIA.Models.Strategies { }
namespace ALVITIA.Modules.Retail.Views { }
namespace ALVITIA.MultiChoice { }
namespace ALVITIA.PushNotifications { }
namespace ALVITIA.Retail.Models { }
namespace ALVITIA.Schema { }
namespace ALVITIA.Standard.Data.DataSource { }
namespace ALVITIA.Standard.Enums { }
namespace ALVITIA.Standard.Factories { }
namespace ALVITIA.Standard.HelperClasses { }
namespace ALVITIA.Standard.HostInterface { }
namespace ALVITIA.Standard.Interfaces { }
namespace ALVITIA.Standard.Linq { }
namespace ALVITIA.Standard.QueryLanguage { }
namespace ALVITIA.Standard.Search { }
namespace ALVITIA.Standard.WebInterface { }
namespace ALVITIA.Tourplanner { }
namespace ALVITIA.Tours { }
namespace ALVITIA.ViewModels.PropertyValueEditors { }
namespace ALVITIA.Workflow { }
