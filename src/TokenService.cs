/*
 * Builds a compact signed JWT. The secret's UTF-8 bytes become an HMAC-SHA256 key, and the token
 * carries the issuer, the audience, an expiry counted from now in UTC, and two claims.
 */
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;

namespace Talrinix.Optimizely.AIAssistant;

public class TokenService
{
    public string GenerateToken(
        string secretKey,
        string issuer,
        string audience,
        int expiryMinutes)
    {
        var key = new SymmetricSecurityKey(
            Encoding.UTF8.GetBytes(secretKey));

        var credentials = new SigningCredentials(
            key,
            SecurityAlgorithms.HmacSha256);

        // Sub holds the audience value. Jti gets a fresh GUID, so two tokens made in the same
        // instant still differ.
        var claims = new[]
        {
            new Claim(JwtRegisteredClaimNames.Sub, audience),
            new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString())
        };

        var token = new JwtSecurityToken(
            issuer: issuer,
            audience: audience,
            claims: claims,
            expires: DateTime.UtcNow.AddMinutes(expiryMinutes),
            signingCredentials: credentials);

        return new JwtSecurityTokenHandler()
            .WriteToken(token);
    }
}
