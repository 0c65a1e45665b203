/*
 * Declares the nullable-analysis attributes of System.Diagnostics.CodeAnalysis as internal types,
 * which the C# compiler recognises by namespace and name, so annotations such as the AllowNull on
 * a parameter in ExpressionCompiler bind to these. The classes hold no logic; constructor
 * arguments are only kept in read-only properties for the compiler to read, and Inherited = false
 * on each keeps them from passing to derived classes or overrides.
 */
namespace System.Diagnostics.CodeAnalysis
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, Inherited = false)]
	internal sealed class AllowNullAttribute : Attribute
	{
		public AllowNullAttribute() {
		}
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property, Inherited = false)]
	internal sealed class DisallowNullAttribute : Attribute
	{
		public DisallowNullAttribute() {
		}
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, Inherited = false)]
	internal sealed class MaybeNullAttribute : Attribute
	{
		public MaybeNullAttribute() {
		}
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, Inherited = false)]
	internal sealed class NotNullAttribute : Attribute
	{
		public NotNullAttribute() {
		}
	}

	/// <summary>
	/// ReturnValue is the bool result for which the annotated parameter may be null, for example
	/// false for a TryGet method.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
	internal sealed class MaybeNullWhenAttribute : Attribute
	{
		public MaybeNullWhenAttribute(bool returnValue) {
			this.ReturnValue = returnValue;
		}

		public bool ReturnValue { get; }
	}

	[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
	internal sealed class NotNullWhenAttribute : Attribute
	{
		public NotNullWhenAttribute(bool returnValue) {
			this.ReturnValue = returnValue;
		}

		public bool ReturnValue { get; }
	}

	/// <summary>
	/// AllowMultiple lets one member name several parameters, with one ParameterName per attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = true, Inherited = false)]
	internal sealed class NotNullIfNotNullAttribute : Attribute
	{
		public NotNullIfNotNullAttribute(string parameterName) {
			this.ParameterName = parameterName;
		}

		public string ParameterName { get; }
	}

	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	internal sealed class DoesNotReturnAttribute : Attribute
	{
		public DoesNotReturnAttribute() {
		}
	}

	/// <summary>
	/// ParameterValue is the bool argument value for which the method does not return.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
	internal sealed class DoesNotReturnIfAttribute : Attribute
	{
		public DoesNotReturnIfAttribute(bool parameterValue) {
			this.ParameterValue = parameterValue;
		}

		public bool ParameterValue { get; }
	}
}
