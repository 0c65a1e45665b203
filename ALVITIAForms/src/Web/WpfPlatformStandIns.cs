// Stand-ins for Xamarin.Forms.Platform.WPF's WPFExpressionSearch and WPFIsolatedStorageFile (that
// platform package is not served here), which WebForms hands to Xamarin.Forms.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace ALVITIA.Web
{
	/// <summary>
	/// Finds the objects of type T an expression refers to (captured variables and constants).
	/// </summary>
	public sealed class WPFExpressionSearch : ExpressionVisitor, IExpressionSearch
	{
		private List<object> _results;
		private Type _type;

		public List<T> FindObjects<T>(Expression expression) where T : class
		{
			_results = new List<object>();
			_type = typeof(T);
			Visit(expression);
			var found = new List<T>();
			foreach (var o in _results)
			{
				found.Add((T)o);
			}
			return found;
		}

		protected override Expression VisitMember(MemberExpression node)
		{
			if (node.Expression is ConstantExpression constant && node.Member is System.Reflection.FieldInfo field)
			{
				var value = field.GetValue(constant.Value);
				if (value != null && _type.IsInstanceOfType(value))
				{
					_results.Add(value);
				}
			}
			return base.VisitMember(node);
		}

		protected override Expression VisitConstant(ConstantExpression node)
		{
			if (node.Value != null && _type.IsInstanceOfType(node.Value))
			{
				_results.Add(node.Value);
			}
			return base.VisitConstant(node);
		}
	}

	/// <summary>
	/// Xamarin.Forms' file store (application properties) on a .NET isolated store.
	/// </summary>
	public sealed class WPFIsolatedStorageFile : IIsolatedStorageFile
	{
		private readonly IsolatedStorageFile _store;

		public WPFIsolatedStorageFile(IsolatedStorageFile store)
		{
			_store = store;
		}

		public Task CreateDirectoryAsync(string path)
		{
			_store.CreateDirectory(path);
			return Task.CompletedTask;
		}

		public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(_store.DirectoryExists(path));

		public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(_store.FileExists(path));

		public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(_store.GetLastWriteTime(path));

		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(_store.OpenFile(path, mode, access));

		public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(_store.OpenFile(path, mode, access, share));
	}
}
