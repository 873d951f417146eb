using System.Threading.Tasks;
using SELRANEX.Net.Configuration;
using SELRANEX.Net.Services.Data;
using SELRANEX.Tests.BraroNix;
using Xunit;

namespace SELRANEX.Tests.Core
{
    /// <summary>
    /// The year parameters the app reads from PVA: each of the four required ones must come exactly once; the
    /// last good set is kept on the device and stands in when a set is refused.
    /// </summary>
    [Collection(DeviceCollection.Name)]
    public class ParametersVoorAppServiceTests
    {
        static string Parameters(string extra = "", string endYear = """{ "naam": "SelranexEndYear", "waarde": "2024" },""") => $$"""
            { "app": "selranex", "parameters": [ { "naam": "SelranexStartYear", "waarde": "2022" }, {{endYear}} {{extra}}
                { "naam": "MaximumLeeftijdKindDagopvang", "waarde": "4" }, { "naam": "MinimumLeeftijdKindBSO", "waarde": "4" } ] }
            """;

        [Fact]
        public async Task Each_required_parameter_must_come_exactly_once()
        {
            var answer = Parameters(extra: """{ "naam": "SelranexStartYear", "waarde": "2023" },""");
            using var setup = new CoreSetup(new AppSettingsMock(), request => CoreSetup.Json(answer));

            // Refused before any good set was kept: nothing to fall back on.
            Assert.Null(await ParametersVoorAppService.Instance.GetParametersAsync());

            answer = Parameters();
            var good = await ParametersVoorAppService.Instance.GetParametersAsync();
            Assert.Equal((2022, 2024, 4, 4), (good.SelranexStartYear, good.SelranexEndYear, good.MaximumLeeftijdKindDagopvang, good.MinimumLeeftijdKindBSO));

            // A duplicated or a missing parameter gives the kept set, not a mix with the new values.
            answer = Parameters(extra: """{ "naam": "MinimumLeeftijdKindBSO", "waarde": "5" },""");
            Assert.Equal(4, (await ParametersVoorAppService.Instance.GetParametersAsync()).MinimumLeeftijdKindBSO);
            answer = Parameters(endYear: "");
            Assert.Equal(2024, (await ParametersVoorAppService.Instance.GetParametersAsync()).SelranexEndYear);
        }
    }
}
