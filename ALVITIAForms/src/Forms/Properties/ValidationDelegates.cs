using System.Threading.Tasks;
using Xamarin.Forms;

namespace ALVITIA.Forms.Properties
{
	/// <summary>
	/// Decides whether a view is valid (ViewProperties.SetValidationFunction).
	/// </summary>
	public delegate bool ValidationFunctionDelegate(BindableObject bindable);

	/// <summary>
	/// Runs before a view is validated, e.g. to copy its text into the row.
	/// </summary>
	public delegate void PreValidationFunctionDelegate(BindableObject obj);

	/// <summary>
	/// Decides whether a view is shown (ViewProperties.SetVisibilityFunction).
	/// </summary>
	public delegate bool VisibilityFunctionDelegate(BindableObject bindable);

	/// <summary>
	/// Replaces the default validation a change of the view triggers.
	/// </summary>
	public delegate Task TriggerValidationFunctionDelegate(VisualElement element, ValidationReason reason);

	/// <summary>
	/// Measures a view in place of its own measuring.
	/// </summary>
	public delegate SizeRequest MeasureFunctionDelegate(VisualElement element, double width_constraint, double height_constraint);

	/// <summary>
	/// Receives a page's validation result (IPageValidationController.ResultValidatePageAsync).
	/// </summary>
	public delegate Task ResultPageValidateFunctionAsync(ViewValidationResult validation_result);

	public enum ViewValidationResultEntryType
	{
		FUNC_BEFORE,
		ELEMENT,
		FUNC_AFTER,
		/// <summary>
		/// A control whose own check (a survey control's PerformValidation) gave the result.
		/// </summary>
		SubmitControl
	}

	/// <summary>
	/// How a view is drawn after validation.
	/// </summary>
	public enum RenderState
	{
		Normal,
		Disabled,
		Invalid,
		InvalidRequired
	}
}
