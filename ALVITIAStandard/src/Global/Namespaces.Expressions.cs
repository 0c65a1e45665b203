// Namespaces that ALVITIAExpressions' files import with `using` but that hold none of the
// types those files use: declared here so the using lines resolve.
namespace ALVITIA.Ast { }
namespace ALVITIA.Data { }
namespace ALVITIA.DI { }
namespace ALVITIA.Expressions.AutoCompletition { }
namespace ALVITIA.Expressions.i18n { }
namespace ALVITIA.Expressions.Legacy { }
namespace ALVITIA.Scripting { }
namespace ALVITIA.Sql { }
namespace ALVITIA.WindowsApp { }
namespace ExpressionConverter { }
namespace System.ArrayExtended { }
