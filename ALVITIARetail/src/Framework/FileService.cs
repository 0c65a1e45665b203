/*
 * Service for FileModel rows, adding nothing to its base.
 */
namespace ALVITIA.Framework
{
	using ALVITIA.Standard;
	using ALVITIA.Models;
	using System.Collections.Immutable;

	public sealed class FileService : AbstractService<FileModel>
	{

	}

}
