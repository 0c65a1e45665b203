using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ALVITIA.Xaml
{
	/// <summary>
	/// The framework's XAML step. Every .xaml of the parts is embedded in the assembly
	/// (ALVITIA.csproj); a view's XAML constructor (in its .xaml.gen.cs: the x:Name fields and
	/// the constructor taking XamlParamaters) calls <see cref="Build"/>, which finds
	/// the .xaml whose x:Class is the view's class, creates its elements (with the window context
	/// where an element's constructor takes one), sets their attributes through Xamarin.Forms'
	/// type converters, adds children to the content or named property, and stores each x:Name
	/// element in the view's field of that name and in its name scope (FindByName).
	/// Element names resolve in Xamarin.Forms, then in the namespaces of the root's Usings
	/// attribute; a "clr-namespace:" prefix names its namespace (its assembly part is ignored: the
	/// parts build into one assembly). Attribute values may be {Binding Path, Mode=...} (also
	/// written {x:Bind ...}; on an option control, x:Bind binds its value through XamlBinding and
	/// Save="{Binding ...}" only writes each choice back)
	/// and {x:Reference name}, set once every element exists.
	/// </summary>
	public sealed class XamlViewBuilder
	{
		private const string FormsNamespace = "http://xamarin.com/schemas/2014/forms";
		private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2009/xaml";
		private const string ClrNamespace = "clr-namespace:";

		// Root attributes that only the XAML step reads (plain or with the x: prefix).
		private static readonly string[] _root_only = { "Class", "Usings", "ConstructorArguments", "TypeArguments", "DataType" };

		private static readonly ConcurrentDictionary<Assembly, Dictionary<string, string>> _xaml_by_class = new ConcurrentDictionary<Assembly, Dictionary<string, string>>();
		private static readonly ConcurrentDictionary<string, Type> _types = new ConcurrentDictionary<string, Type>();

		private readonly Element _view;
		private readonly object _window_context;
		private readonly string[] _usings;
		private readonly INameScope _names = new NameScope();
		private readonly string _file;
		private readonly List<Action> _references = new List<Action>();
		private readonly Dictionary<string, ALVITIA.Forms.Group> _groups = new Dictionary<string, ALVITIA.Forms.Group>();

		private XamlViewBuilder(Element view, object window_context, string[] usings, string file)
		{
			_view = view;
			_window_context = window_context;
			_usings = usings;
			_file = file;
		}

		/// <summary>
		/// Builds the view's elements from its .xaml into the view; window_context is handed to
		/// each element whose constructor takes it (an IWindowContext).
		/// </summary>
		public static void Build(Element view, object window_context)
		{
			var type = view.GetType();
			if (!_xaml_by_class.GetOrAdd(type.Assembly, ReadXamlResources).TryGetValue(type.FullName, out var text))
			{
				throw new InvalidOperationException("No embedded .xaml has x:Class=\"" + type.FullName + "\".");
			}
			var root = XDocument.Parse(text, LoadOptions.SetLineInfo).Root;
			var usings = ((string)(root.Attribute("Usings") ?? root.Attribute(XName.Get("Usings", XamlNamespace))) ?? String.Empty)
				.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(u => u.Trim())
				.ToArray();
			var builder = new XamlViewBuilder(view, window_context, usings, type.Name + ".xaml");
			NameScope.SetNameScope(view, builder._names);
			builder.Fill(view, root);
			builder._references.ForEach(set => set());
		}

		private static Dictionary<string, string> ReadXamlResources(Assembly assembly)
		{
			var result = new Dictionary<string, string>();
			foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
			{
				using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
				{
					var text = reader.ReadToEnd();
					var view_class = (string)XDocument.Parse(text).Root.Attribute(XName.Get("Class", XamlNamespace));
					if (view_class != null)
					{
						result[view_class] = text;
					}
				}
			}
			return result;
		}

		private object Create(XElement element)
		{
			var type = ResolveType(element.Name, element);
			var with_context = type.GetConstructors().FirstOrDefault(c =>
			{
				var parameters = c.GetParameters();
				return parameters.Length == 1 && parameters[0].ParameterType != typeof(object) && parameters[0].ParameterType.IsInstanceOfType(_window_context);
			});
			var value = with_context != null
				? with_context.Invoke(new object[] { _window_context })
				: Activator.CreateInstance(type);
			Fill(value, element);
			return value;
		}

		private void Fill(object target, XElement element)
		{
			bool is_root = ReferenceEquals(target, _view);
			foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
			{
				var local = attribute.Name.LocalName;
				if (is_root && _root_only.Contains(local))
				{
					continue;
				}
				if (attribute.Name.NamespaceName == XamlNamespace)
				{
					if (local == "DataType")
					{
						continue;
					}
					if (local != "Name")
					{
						throw Error(attribute, "x:" + local + " is not supported");
					}
					Register(attribute.Value, target, attribute);
					continue;
				}
				int dot = local.IndexOf('.');
				if (dot > 0)
				{
					// Attached property, e.g. Grid.Row="1".
					var owner_namespace = attribute.Name.Namespace == XNamespace.None ? element.GetDefaultNamespace() : attribute.Name.Namespace;
					var owner = ResolveType(owner_namespace + local.Substring(0, dot), attribute);
					SetMember(target, owner, local.Substring(dot + 1), attribute.Value, attribute);
				}
				else if (local == "Group" && target is Element member && FindProperty(target.GetType(), local) == null)
				{
					// Group="name": the element belongs to that group.
					GetGroup(attribute.Value, attribute).Add(new[] { member });
				}
				else
				{
					SetMember(target, null, local, attribute.Value, attribute);
				}
			}
			foreach (var child in element.Elements())
			{
				var local = child.Name.LocalName;
				int dot = local.IndexOf('.');
				if (dot > 0)
				{
					// Property element, e.g. <Grid.RowDefinitions>.
					AddToProperty(target, local.Substring(dot + 1), child.Elements().SelectMany(CreateAll).ToList(), child);
				}
				else
				{
					var content = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)
						?? throw Error(child, target.GetType().Name + " has no content property");
					AddToProperty(target, content.Name, CreateAll(child).ToList(), child);
				}
			}
		}

		/// <summary>
		/// The element, or for a &lt;Group Name="name"&gt; its children (they go to the group's
		/// parent and join the group).
		/// </summary>
		private IEnumerable<object> CreateAll(XElement element)
		{
			if (ResolveType(element.Name, element) != typeof(ALVITIA.Forms.Group))
			{
				return new[] { Create(element) };
			}
			var name = (string)element.Attribute("Name") ?? throw Error(element, "Group without Name");
			var children = element.Elements().SelectMany(CreateAll).ToList();
			GetGroup(name, element).Add(children.OfType<Element>());
			return children;
		}

		/// <summary>
		/// The group of that name, created on first use and stored in the view's field
		/// group_&lt;name&gt;.
		/// </summary>
		private ALVITIA.Forms.Group GetGroup(string name, IXmlLineInfo where)
		{
			if (!_groups.TryGetValue(name, out var group))
			{
				group = ALVITIA.Forms.Group.From(_window_context as ALVITIA.Forms.IWindowContext, name);
				_groups[name] = group;
				Register("group_" + name, group, where);
			}
			return group;
		}

		private void Register(string name, object value, IXmlLineInfo where)
		{
			_names.RegisterName(name, value);
			if (value is Element element && element.StyleId == null)
			{
				element.StyleId = name;
			}
			for (var type = _view.GetType(); type != null; type = type.BaseType)
			{
				var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					if (!field.FieldType.IsInstanceOfType(value))
					{
						throw Error(where, "field " + name + " is " + field.FieldType.Name + ", the element is " + value.GetType().Name);
					}
					field.SetValue(_view, value);
					return;
				}
			}
		}

		private void AddToProperty(object target, string name, List<object> values, IXmlLineInfo where)
		{
			var property = FindProperty(target.GetType(), name) ?? throw Error(where, target.GetType().Name + " has no property " + name);
			// A set-only content property (ResponsiveTable's AutoDetect) takes each value in turn.
			if (property.CanWrite && (values.Count == 1 || !property.CanRead) && values.All(property.PropertyType.IsInstanceOfType))
			{
				values.ForEach(value => property.SetValue(target, value));
				return;
			}
			var collection = property.GetValue(target) ?? throw Error(where, name + " is null");
			foreach (var value in values)
			{
				if (collection is IList list)
				{
					list.Add(value);
					continue;
				}
				// Typed collections such as Grid's children: their ICollection<T>.Add.
				var add = collection.GetType().GetInterfaces()
					.Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>) && i.GenericTypeArguments[0].IsInstanceOfType(value))
					.Select(i => i.GetMethod("Add"))
					.FirstOrDefault() ?? throw Error(where, "cannot add " + value.GetType().Name + " to " + name);
				add.Invoke(collection, new[] { value });
			}
		}

		/// <summary>
		/// Sets a property (owner null) or an attached property of owner from an attribute value.
		/// </summary>
		private void SetMember(object target, Type owner, string name, string text, IXmlLineInfo where)
		{
			if (text.StartsWith("{}", StringComparison.Ordinal))
			{
				text = text.Substring(2);
			}
			else if (text.StartsWith("{", StringComparison.Ordinal))
			{
				var parts = text.Trim('{', '}').Split(new[] { ' ' }, 2);
				var arguments = (parts.Length > 1 ? parts[1] : String.Empty).Split(',').Select(a => a.Trim()).ToList();
				switch (parts[0])
				{
					case "x:Reference":
						_references.Add(() => Assign(target, owner, name, (type, member) => _names.FindByName(arguments[0]) ?? throw Error(where, "no element is named " + arguments[0]), where));
						return;
					case "x:Bind" when target is IXamlBindableControl<OptionKey> control:
						// An option control's value (it has no BindableProperty): loaded from the view's binding
						// context's property of that name and each choice written back to it (XamlBinding).
						Extensions.XamlBinding.BindProperty(() => _view.BindingContext, control, context => new Extensions.XamlStringValue(context?.GetType().GetProperty(arguments[0])?.GetValue(context)?.ToString()),
							(context, e) => SetColumn(context, arguments[0], e.NewValue));
						return;
					case "Binding" when name == "Save" && target is IXamlBindableSaveControl<OptionKey> save_control:
						// Save="{Binding column}" on an option control: each choice is only written back (the page's code shows the row's value).
						Extensions.XamlBinding.BindPropertySave(() => _view.BindingContext, save_control, (context, e) => SetColumn(context, arguments[0], e.NewValue));
						return;
					case "Binding":
					case "x:Bind":
						var property = BindableProperty(owner ?? target.GetType(), name) ?? throw Error(where, name + " cannot be bound");
						var mode = arguments.FirstOrDefault(a => a.StartsWith("Mode=", StringComparison.Ordinal));
						((BindableObject)target).SetBinding(property, new Binding(
							arguments[0].StartsWith("Path=", StringComparison.Ordinal) ? arguments[0].Substring(5) : arguments[0],
							mode == null ? BindingMode.Default : (BindingMode)Enum.Parse(typeof(BindingMode), mode.Substring(5))));
						return;
					default:
						throw Error(where, "markup extension not supported: " + text);
				}
			}
			// A text written in the XAML and marked "#" (or "EN#") is shown translated, as code sets its texts.
			Assign(target, owner, name, (type, member) => Convert(type == typeof(string) ? text.Translate() : text, type, member), where);
		}

		private void Assign(object target, Type owner, string name, Func<Type, MemberInfo, object> make_value, IXmlLineInfo where)
		{
			if (owner == null)
			{
				var property = FindProperty(target.GetType(), name);
				if (property != null && property.CanWrite)
				{
					property.SetValue(target, make_value(property.PropertyType, property));
					return;
				}
				owner = target.GetType();
			}
			var bindable_property = BindableProperty(owner, name);
			if (bindable_property == null || !(target is BindableObject bindable))
			{
				// An attached value without a BindableProperty, e.g. BindingProperties.Master: the
				// owner's static Set<name>(target, value, optional ...).
				var setter = owner.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "Set" + name
					&& m.GetParameters().Length >= 2
					&& m.GetParameters()[0].ParameterType.IsInstanceOfType(target)
					&& m.GetParameters().Skip(2).All(p => p.HasDefaultValue))
					?? throw Error(where, owner.Name + " has no settable property " + name);
				var parameters = setter.GetParameters();
				var arguments = parameters.Select(p => p.HasDefaultValue ? p.DefaultValue : null).ToArray();
				arguments[0] = target;
				arguments[1] = make_value(parameters[1].ParameterType, setter);
				setter.Invoke(null, arguments);
				return;
			}
			bindable.SetValue(bindable_property, make_value(bindable_property.ReturnType, owner.GetMethod("Get" + name)));
		}

		private static BindableProperty BindableProperty(Type owner, string name)
		{
			return owner.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;
		}

		/// <summary>
		/// The most derived public property of that name (a `new` property hides the base one).
		/// </summary>
		private static PropertyInfo FindProperty(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
			{
				var property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (property != null)
				{
					return property;
				}
			}
			return null;
		}

		/// <summary>
		/// Writes an option control's choice to the binding context's property of that name.
		/// </summary>
		private static void SetColumn(object context, string column_name, string value)
		{
			var column = context?.GetType().GetProperty(column_name);
			column?.SetValue(context, Convert(value, column.PropertyType, column));
		}

		private static object Convert(string text, Type type, MemberInfo member)
		{
			var converter = member?.GetCustomAttribute<TypeConverterAttribute>() ?? type.GetCustomAttribute<TypeConverterAttribute>();
			if (converter != null)
			{
				return ((TypeConverter)Activator.CreateInstance(Type.GetType(converter.ConverterTypeName, true))).ConvertFromInvariantString(text);
			}
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (type == typeof(string) || type == typeof(object))
			{
				return text;
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, text, true);
			}
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		private Type ResolveType(XName name, IXmlLineInfo where)
		{
			var ns = name.NamespaceName;
			IEnumerable<string> namespaces;
			if (ns == FormsNamespace)
			{
				namespaces = new[] { "Xamarin.Forms" }.Concat(_usings);
			}
			else if (ns.StartsWith(ClrNamespace, StringComparison.Ordinal))
			{
				namespaces = new[] { ns.Substring(ClrNamespace.Length).Split(';')[0] };
			}
			else
			{
				throw Error(where, "unknown XML namespace " + ns);
			}
			var key = String.Join(",", namespaces) + ":" + name.LocalName;
			var found = _types.GetOrAdd(key, _ =>
				namespaces
					.SelectMany(n => new[] { typeof(Element).Assembly, _view.GetType().Assembly }
						.Concat(AppDomain.CurrentDomain.GetAssemblies())
						.Select(a => a.GetType(n + "." + name.LocalName)))
					.FirstOrDefault(t => t != null));
			if (found == null)
			{
				_types.TryRemove(key, out _);
				throw Error(where, "type " + name.LocalName + " not found in " + String.Join(", ", namespaces));
			}
			return found;
		}

		private Exception Error(IXmlLineInfo where, string message)
		{
			return new InvalidOperationException(_file + "(" + where.LineNumber + "," + where.LinePosition + "): " + message);
		}
	}
}
