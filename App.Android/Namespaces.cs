// Namespaces that the Android head's files import with `using` but that hold none of the types those
// files use: declared here so the using lines resolve (the library declares the same ones for its
// own files, ALVITIAStandard/src/Global/Namespaces.*.cs; such empty namespaces do not reach a
// referencing assembly).
namespace ALVITIA.AppFramework.Translation { }
namespace ALVITIA.AppModels { }
namespace ALVITIA.Barcode.Plat { }
namespace ALVITIA.Exceptions { }
namespace ALVITIA.Framework.Settings { }
namespace ALVITIA.Localization { }
namespace ALVITIA.Localization.Effects { }
namespace ALVITIA.Localization.Properties { }
namespace ALVITIA.MoreLinq { }
namespace ALVITIA.Sequences { }
namespace ALVITIA.Standard.Exceptions { }
namespace ALVITIA.Std { }
namespace ALVITIA.Storage { }
namespace ALVITIA.WidgetWrapper { }
namespace ALVITIA.WidgetWrapper.App.Interfaces { }
namespace ALVITIA.WidgetWrapper.Generics { }
namespace ALVITIA.WidgetWrapper.Interfaces { }
