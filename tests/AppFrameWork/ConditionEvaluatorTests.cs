/*
 * Checks how ConditionEvaluator matches a JSON condition against a project's ESDF values. An empty
 * object holds. Each named field must equal one allowed value, given as a single string or an
 * array. A field the project's dictionary lacks makes the whole condition fail.
 */
using System.Collections.Generic;
using AppFrameWork;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.AppFrameWork
{
    /// <summary>
    /// The ESDF conditions of the test database decide which test cases a project runs.
    /// </summary>
    public class ConditionEvaluatorTests
    {
        [Fact]
        public void ConditionHoldsOnlyWhenEveryNamedEsdfFieldHasAnAllowedValue()
        {
            var esdf = new Dictionary<ESDFElement, object>
            {
                { ESDFElement.PowerProfile, "EPP" },
                { ESDFElement.MagneticCoverType, "None" },
            };
            var evaluator = new ConditionEvaluator(esdf);

            Assert.True(evaluator.EvaluateCondition(JObject.Parse("{}")));
            // "epp" matches the stored "EPP", so the comparison ignores letter case.
            Assert.True(evaluator.EvaluateCondition(JObject.Parse("{ \"PowerProfile\": [\"BPP\", \"epp\"], \"MagneticCoverType\": \"None\" }")));
            Assert.False(evaluator.EvaluateCondition(JObject.Parse("{ \"PowerProfile\": \"EPP\", \"MagneticCoverType\": \"Partial\" }")));
            // CoilDeviceType is absent from the dictionary, so naming it fails the condition
            // rather than being skipped.
            Assert.False(evaluator.EvaluateCondition(JObject.Parse("{ \"CoilDeviceType\": \"MP-A1\" }")));
        }
    }
}
