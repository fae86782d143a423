/*
 * Reads and saves the list of ignored accessibility rules over GET and PUT. Both actions return
 * 404 when the WCAG checker option is off. A PUT is validated first, then handed to the store. A
 * null result from the store is reported as 409 Conflict, and any other result goes back as the
 * saved list.
 */
using System.Linq;
using EPiServer.Authorization;
using Talrinix.Optimizely.AIAssistant.Stores;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;

namespace Talrinix.Optimizely.AIAssistant.Administration;

[ApiController]
[Route("api/aiassistant/seo-manager/wcag/ignored-rules")]
[Authorize(Policy = AIAssistantPolicies.SeoManagerAccess)]
public sealed class SeoWcagIgnoredRulesController : ControllerBase
{
    private readonly SeoWcagIgnoredRuleStore _store;
    private readonly IOptions<AIAssistantOptions> _options;

    public SeoWcagIgnoredRulesController(SeoWcagIgnoredRuleStore store, IOptions<AIAssistantOptions> options)
    {
        _store = store;
        _options = options;
    }

    [HttpGet]
    [ResponseCache(Location = ResponseCacheLocation.None, NoStore = true)]
    public IActionResult Get()
    {
        // The option is read on every request, so switching the checker off hides the endpoint as
        // 404 without a restart.
        if (!_options.Value.EnableWcagChecker)
        {
            return NotFound();
        }

        return Ok(_store.Get());
    }

    [HttpPut]
    public IActionResult Save([FromBody] SeoWcagIgnoredRules request)
    {
        if (!_options.Value.EnableWcagChecker)
        {
            return NotFound();
        }

        // This rejects an empty revision, a null list, or any null or invalid rule. The
        // null-conditional gives null for a null entry, and `!= true` catches it. An empty list
        // passes.
        if (string.IsNullOrEmpty(request.Revision)
            || request.Rules == null
            || request.Rules.Any(rule => rule?.IsValid() != true))
        {
            return BadRequest(new ProblemDetails { Title = "The ignored accessibility rules are invalid." });
        }

        SeoWcagIgnoredRules saved = _store.TrySave(request);

        // A null result becomes 409 with a reload hint, and any other result is returned as saved.
        return saved is null
            ? Conflict(new ProblemDetails
            {
                Title = "Another editor saved changes to the ignored rules. Reload the page to get the latest rules."
            })
            : Ok(saved);
    }
}
