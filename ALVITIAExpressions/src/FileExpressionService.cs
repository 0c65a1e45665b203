/*
 * Turns file and path operator names into expression objects. The constructor hands the base class
 * a fixed list of 23 uppercase operator names, and CreateExpression maps each of those same names
 * to its own expression type, passing the operator text and source through unchanged. A name
 * outside the switch yields null rather than an exception, so callers must check the result.
 */
using System.Collections.Immutable;

namespace ALVITIA.Expressions
{
    public sealed class FileExpressionService : BaseExpressionService
    {
        /// <summary>
        /// Every name in this list has a matching case in CreateExpression; a new operator must be
        /// added in both places, or the names given to the base and the names the switch accepts
        /// will disagree.
        /// </summary>
        public FileExpressionService() : base(new[] { "ISFILE", 
            "ISDIRECTORY", "LISTFILES", "LISTFILESRECURSIVE", "LISTDIRECTORIES", "PATHGETFILENAME",
            "PATHGETDIRECTORYNAME", "PATHCOMBINE", "FILEREADTEXT", "FILEREADBYTES", "FILEREADLINES", 
            "FILEWRITETEXT", "FILEWRITEBYTES", "FILEWRITELINES", "FILEDELETE", "DIRECTORYDELETE", 
            "DIRECTORYCREATE", "GETEXTERNALAPPDIRECTORY", "GETEXTERNALBASEDIRECTORY", 
            "GETINTERNALAPPDIRECTORY", "GETINTERNALBASEDIRECTORY", "GETSDCARDAPPDIRECTORY", "GETSDCARDBASEDIRECTORY"
        })
        {
        }

        /// <summary>
        /// Builds a fresh expression on each call, so two calls with the same operator give two
        /// separate objects.
        /// </summary>
        public override BaseExpression CreateExpression(string @operator, ExpressionSource source)
        {
            // A C# string switch compares exactly and case-sensitively, so "ISFILE" matches but
            // "IsFile" or " ISFILE" falls through to default.
            switch (@operator)
            {
                case "ISFILE":
                    // Each constructor receives the same operator string that selected it, so
                    // every expression carries its own operator name.
                    return new IsFileExpression(@operator, source);
                case "ISDIRECTORY":
                    return new IsDirectoryExpression(@operator, source);
                case "LISTFILES":
                    return new ListFilesExpression(@operator, source);
                case "LISTFILESRECURSIVE":
                    return new ListFilesRecursiveExpression(@operator, source);
                case "LISTDIRECTORIES":
                    return new ListDirectoriesExpression(@operator, source);
                case "PATHGETFILENAME":
                    return new PathGetFileNameExpression(@operator, source);
                case "PATHGETDIRECTORYNAME":
                    return new PathGetDirectoryNameExpression(@operator, source);
                case "PATHCOMBINE":
                    return new PathCombineExpression(@operator, source);
                case "FILEREADTEXT":
                    return new FileReadTextExpression(@operator, source);
                case "FILEREADBYTES":
                    return new FileReadBytesExpression(@operator, source);
                case "FILEREADLINES":
                    return new FileReadLinesExpression(@operator, source);
                case "FILEWRITETEXT":
                    return new FileWriteTextExpression(@operator, source);
                case "FILEWRITEBYTES":
                    return new FileWriteBytesExpression(@operator, source);
                case "FILEWRITELINES":
                    return new FileWriteLinesExpression(@operator, source);
                case "FILEDELETE":
                    return new FileDeleteExpression(@operator, source);
                case "DIRECTORYDELETE":
                    return new DirectoryDeleteExpression(@operator, source);
                case "DIRECTORYCREATE":
                    return new DirectoryCreateExpression(@operator, source);
                case "GETEXTERNALAPPDIRECTORY":
                    return new GetExternalAppDirectoryExpression(@operator, source);
                case "GETEXTERNALBASEDIRECTORY":
                    return new GetExternalBaseDirectoryExpression(@operator, source);
                case "GETINTERNALAPPDIRECTORY":
                    return new GetInternalAppDirectoryExpression(@operator, source);
                case "GETINTERNALBASEDIRECTORY":
                    return new GetInternalBaseDirectoryExpression(@operator, source);
                case "GETSDCARDAPPDIRECTORY":
                    return new GetSdcardAppDirectoryExpression(@operator, source);
                case "GETSDCARDBASEDIRECTORY":
                    return new GetSdcardBaseDirectoryExpression(@operator, source);
                // Unknown operators, including a null operator, which matches no case, return null
                // here instead of throwing.
                default:
                    return null;
            }
        }
    }
}
