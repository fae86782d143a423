/*
 * Serves usage statistics to admins. The query's type and date strings go unparsed to the service,
 * whose string result is written back as JSON.
 */
using System.Threading.Tasks;
using EPiServer.Authorization;
using Talrinix.Optimizely.AIAssistant.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
namespace Talrinix.Optimizely.AIAssistant.Administration;

[ApiController]
[Route("api/aiassistant/statistics")]
[Authorize(Policy = AIAssistantPolicies.AdminAccess)]
public class StatisticsApiController : ControllerBase
{
    private readonly AIAssistantService _aiService;

    public StatisticsApiController(AIAssistantService aiService)
    {
        _aiService = aiService;
    }

    [HttpGet]
    public async Task<IActionResult> Get(
        [FromQuery] string type = "total",
        [FromQuery] string startDate = null,
        [FromQuery] string endDate = null)
    {
        // With no query, type is "total" and both dates are null. Any date parsing happens in the
        // service.
        var result = await _aiService.GetStatisticsAsync(type, startDate, endDate);
        // Content writes the string unchanged with a JSON media type, so it is not serialized a
        // second time.
        return Content(result, "application/json");
    }
}
