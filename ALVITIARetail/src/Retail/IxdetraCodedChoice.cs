using System.Text;

namespace ALVITIA.Retail
{
	/// <summary>
	/// A multiple-choice answer coded as a string of flags, one digit per choice index
	/// ("0110": choices 1 and 2 checked). Indexes past the end read as 0; writing one pads with 0.
	/// </summary>
	public sealed class IxdetraCodedChoice
	{
		private readonly StringBuilder _code;

		public IxdetraCodedChoice(string code = null)
		{
			_code = new StringBuilder(code ?? string.Empty);
		}

		public string Code => _code.ToString();

		public uint this[int index]
		{
			get
			{
				return index >= 0 && index < _code.Length && _code[index] == '1' ? 1u : 0u;
			}
			set
			{
				while (_code.Length <= index)
				{
					_code.Append('0');
				}
				_code[index] = value != 0 ? '1' : '0';
			}
		}

		public override string ToString() => Code;
	}
}
