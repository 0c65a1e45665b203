using System.Collections.Generic;
using ALVITIA.Standard.Attributes;
using Import = ALVITIA.Standard.Attributes.ImportAttribute;

using ALVITIA.Standard.Enums;
using KeyAttribute = ALVITIA.Standard.Attributes.KeyAttribute;
using ALVITIA.Standard;

namespace ALVITIA.Models {
	/// <summary>
	/// Free-form answer set stored as JSON in fms_survey_action_data.
	/// </summary>
	public sealed class   ActionDataJson {
		#region ++ Constructor ++
		public ActionDataJson() {

		}
		#endregion ++ Constructor ++

		#region ++ PropertyListFinish ++
		/// <summary>
		/// flag to determine if if this model is serializing
		/// </summary>
		public bool is_serializing { get; set; }
		/// <summary>
		/// flag to determine if if this model is saving
		/// </summary>
		public bool is_saving { get; set; }
		/// <summary>
		/// Answers as string key/value pairs. Starts empty so a new instance never holds null.
		/// </summary>
		public Dictionary<string, string> mValues { get; set; } = new Dictionary<string, string>();
		#endregion ++ PropertyListFinish ++
	}
}
