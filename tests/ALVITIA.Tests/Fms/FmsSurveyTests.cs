using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Tests.Framework;
using Xunit;

namespace ALVITIA.Tests.Fms
{
    /// <summary>
    /// A survey as FmsSurveyActionControl runs it: the survey row's gzip/base64 JSON goes through
    /// FmsParser (parse, load the action's answers, validate).
    /// </summary>
    public class FmsSurveyTests
    {
        // A block holding a required text field and a weighting whose two parts must add up to 100
        // (param_4 5: ==); the block is required too, else its children are not validated.
        private const string _survey = "{\"data\":[{\"id\":\"root\",\"type\":\"linearLayout\",\"required\":1,\"parentSurveyId\":1,\"data\":[" +
            "{\"id\":\"name\",\"type\":\"editText\",\"required\":1,\"parentSurveyId\":1,\"label\":\"Name\"}," +
            "{\"id\":\"share\",\"type\":\"WEIGHTING\",\"parentSurveyId\":1,\"values\":[\"Shelf\",\"Floor\"],\"param_3\":\"100\",\"param_4\":\"5\"}]}]}";

        // A weighting whose three parts must add up to 1 (param_4 5: ==).
        private const string _survey_fractions = "{\"data\":[{\"id\":\"root\",\"type\":\"linearLayout\",\"parentSurveyId\":1,\"data\":[" +
            "{\"id\":\"share\",\"type\":\"WEIGHTING\",\"parentSurveyId\":1,\"values\":[\"Shelf\",\"Floor\",\"Door\"],\"param_3\":\"1\",\"param_4\":\"5\"}]}]}";

        public FmsSurveyTests()
        {
            FormsTestPlatform.Init();
        }

        private static string _gzipBase64(string text)
        {
            using (var ms = new MemoryStream())
            {
                using (var gz = new GZipStream(ms, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    gz.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Parses and loads the survey with the given saved answers; returns the parser and the
        /// result of its last required-fields check.
        /// </summary>
        private static async Task<(FmsParser parser, bool? required_ok)> _loadAsync(Dictionary<string, string> answers, string survey_json = _survey)
        {
            var wrapper = FrameworkTestWrapper.Create(out _);
            var window = new NullWindowContext(wrapper);
            var server = (ServerIdentifier)1;
            var survey = new FmsSurveyModel(TableInstance.Create(wrapper, server)) { fms_survey_data_gzip_base64 = _gzipBase64(survey_json) };
            var action = new FmsSurveyActionModel(TableInstance.Create(wrapper, server)) { fms_survey_action_data = new ActionDataJson { mValues = answers }.ToJson() };
            var parser = new FmsParser(window, survey, ref action, null, new Dictionary<string, object>(), new SerializableState(), ImmutableArray<ValidationSubmitTextButton>.Empty);
            bool? required_ok = null;
            parser.HandleRequiredFieldsChecked += ok => required_ok = ok;
            await parser.ParseAsync();
            await parser.LoadAsync();
            return (parser, required_ok);
        }

        [Fact]
        public async Task SurveyJsonIsParsedIntoItsControls()
        {
            var (parser, _) = await _loadAsync(new Dictionary<string, string>());

            Assert.Equal(new[] { typeof(FmsLinearLayout), typeof(FmsEditText), typeof(FmsWeighting) }, parser.AllFmsControls.Select(c => c.GetType()));
        }

        [Fact]
        public async Task RequiredFieldFailsEmptyAndPassesFilled()
        {
            var (_, empty_ok) = await _loadAsync(new Dictionary<string, string> { ["share_1"] = "50", ["share_2"] = "50" });
            var (_, filled_ok) = await _loadAsync(new Dictionary<string, string> { ["name"] = "Anna", ["share_1"] = "50", ["share_2"] = "50" });

            Assert.False(empty_ok);
            Assert.True(filled_ok);
        }

        [Fact]
        public async Task WeightingComparesTheSumOfItsParts()
        {
            var (parser, _) = await _loadAsync(new Dictionary<string, string> { ["share_1"] = "30,5", ["share_2"] = "69.5" });
            var weighting = parser.AllFmsControls.OfType<FmsWeighting>().Single();
            Assert.True(weighting.PerformValidation());

            var data = new ActionDataJson();
            data.mValues["share_2"] = "60";
            await weighting.LoadAsync(data);

            Assert.False(weighting.PerformValidation());
        }

        [Fact]
        public async Task WeightingOfDecimalPartsAddingUpToTheLimitIsValid()
        {
            var (parser, _) = await _loadAsync(new Dictionary<string, string> { ["share_1"] = "0.2", ["share_2"] = "0,7", ["share_3"] = "0.1" }, _survey_fractions);

            Assert.True(parser.AllFmsControls.OfType<FmsWeighting>().Single().PerformValidation());
        }
    }
}
