/*
 * Settings for one filter-row cell: its filter type, plus optional confirmation and menu texts
 * used by the checkbox select-all filter.
 */
using System;

namespace ALVITIA.Forms
{
	public sealed class DataGridFilterDefinition
	{
		public static DataGridFilterDefinition None = new DataGridFilterDefinition
		{
			Type = DataGridFilterType.NONE
		};

		public DataGridFilterType Type;

		public string TextConfirmSetAllTrue;
		public string TextConfirmSetAllFalse;
		public string TextItemSetAllTrue;
		public string TextItemSetAllFalse;
	}
}
