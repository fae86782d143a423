using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.IdentityModel.Tokens;

namespace Talrinix.Optimizely.AIAssistant;

/// <summary>
/// Service for generating JWT tokens
/// </summary>
public class TokenService
{
    /// <summary>
    /// Generates a JWT token with the specified parameters
    /// </summary>
    /// <param name="secretKey">Secret key for signing the token</param>
    /// <param name="issuer">Token issuer</param>
    /// <param name="audience">Intended audience (client ID)</param>
    /// <param name="expiryMinutes">Token expiration time in minutes</param>
    /// <returns>JWT token as string</returns>
    public string GenerateToken(string secretKey, string issuer, string audience, int expiryMinutes)
    {
        // Convert secret key to bytes
        var keyBytes = System.Text.Encoding.UTF8.GetBytes(secretKey);
        
        // Create signing credentials
        var signingCredentials = new SigningCredentials(
            new SymmetricSecurityKey(keyBytes),
            SecurityAlgorithms.HmacSha256);
            
        // Create claims
        var claims = new[]
        {
            new Claim(JwtRegisteredClaimNames.Sub, audience),
            new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString())
        };
            
        // Create the token
        var token = new JwtSecurityToken(
            issuer: issuer,
            audience: audience,
            claims: claims,
            expires: DateTime.UtcNow.AddMinutes(expiryMinutes),
            signingCredentials: signingCredentials);
            
        // Convert token to string
        return new JwtSecurityTokenHandler().WriteToken(token);
    }
}
