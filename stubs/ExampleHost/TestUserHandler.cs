/*
 * STAND-IN for the host CMS's sign-in: the user name and roles come from the X-Test-User and
 * X-Test-Roles (comma-separated) request headers, or from cookies of the same names for a browser
 * (set by /example-sign-in?user=...&roles=...). Without a user the request is anonymous.
 */
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Options;

namespace ExampleHost;

public class TestUserHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
    : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    public const string Scheme = "TestUser";

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var name = Header("X-Test-User");
        if (string.IsNullOrEmpty(name))
        {
            return Task.FromResult(AuthenticateResult.NoResult());
        }
        var claims = new List<Claim> { new(ClaimTypes.Name, name), new(ClaimTypes.NameIdentifier, name) };
        claims.AddRange(Header("X-Test-Roles").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(role => new Claim(ClaimTypes.Role, role)));
        var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, Scheme));
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, Scheme)));
    }

    private string Header(string name) => Request.Headers.TryGetValue(name, out var value) ? value.ToString() : Request.Cookies[name] ?? "";
}
