/*
 * Defines the tunable numbers of the planning algorithm, each with a description and an allowed
 * range, and a fixed-order collection of four of them. The collection is randomised as a whole
 * with MakeRandom and copied with Clone. Its named properties read the array by position, so the
 * array order must stay in step with them.
 */
namespace ALVITIA.Retail.Tourplanner.Algorithm.Variables
{
    public class Variable : IFactor
    {
        public double Value { get; set; }
        public string Description { get; set; } = "Unknown";
        public double ValueMin { get; set; }
        public double ValueMax { get; set; }
        public double FactorValue { get { return Value; } set { this.Value = value; } }

        /// <summary>
        /// Scales RandomGenerator.NextDouble() onto the range: for a range of 30 to 100, a draw of
        /// 0.5 gives 65.
        /// </summary>
        public void MakeRandom() => this.Value = (this.ValueMin + (RandomGenerator.NextDouble() * (this.ValueMax - this.ValueMin)));
    }

    public sealed class VariableCollection
    {
        /// <summary>
        /// Indexes 0 to 3 must line up with the entries of the array below.
        /// </summary>
        public Variable UseNearestNShops => this._variables[0];
        public Variable UseNearestShopsWithinNKilometers => this._variables[1];
        public Variable ProtectionRadiusSize => this._variables[2];
        public Variable ProtectionRadiusBelowDensity => this._variables[3];

        public Variable[] _variables = new Variable[]
        {
            new Variable
            {
                Description = "Ziehe bei jeder Entscheidung die nächsten N Shops in Erwägung.",
                ValueMin = 1,
                ValueMax = 50,
            },
            new Variable
            {
                Description = "Ziehe bei jeder Entscheidung nur Shops in Erwägung, die Näher als N km sind.",
                ValueMin = 30,
                ValueMax = 100,
            },
            new Variable
            {
                Description = "Größe von Schutzradien im Verhältnis zur Entfernung nach Hause",
                ValueMin = 0.15,
                ValueMax = 0.45,
            },
            new Variable
            {
                Description = "Erstellen von Schutzradien bei einer Dichte kleiner als X",
                ValueMin = 0.25,
                ValueMax = 0.65,
            },
        };

        public VariableCollection()
        {
        }

        public void MakeRandom()
        {
            foreach (var variable in this._variables)
                variable.MakeRandom();
        }

        /// <summary>
        /// Builds a fresh collection with its own Variable objects and copies only each Value.
        /// Descriptions and ranges come from the new instance's defaults.
        /// </summary>
        public VariableCollection Clone()
        {
            var result = new VariableCollection();
            for (var c = 0; c < this._variables.Length; ++c)
                result._variables[c].Value = this._variables[c].Value;
            return result;
        }

        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            foreach (var variable in this._variables)
            {
                // Prints one variable per line, with the value rounded to three decimals.
                builder.Append(string.Format("{0}: {1:0.000}\n", variable.Description, variable.Value));
            }
            return builder.ToString();
        }
    }
}
