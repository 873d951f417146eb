using System.IdentityModel.Tokens.Jwt;
using System.Linq;

namespace SELRANEX.Net.Helpers
{
    public static class JwtTokenHelper
    {
        /// <summary>
        /// Zet een token-string om in een JwtSecurityToken object.
        /// </summary>
        /// <param name="token">String</param>
        /// <returns>JwtSecurityToken</returns>
        public static JwtSecurityToken StringToToken(string token)
        {
            // Parses only. Signature and lifetime are not checked here, and a malformed string
            // throws.
            var jwtToken = new JwtSecurityTokenHandler().ReadJwtToken(token);

            return jwtToken;
        }
        /// <summary>
        /// Haalt de uniqueKey uit een token-string.
        /// </summary>
        /// <param name="token">String</param>
        /// <returns>String</returns>
        public static string GetUserKeyFromToken(string token)
        {
            var jwtToken = StringToToken(token);

            // Returns null when the unique_name claim is absent. More than one such claim throws
            // InvalidOperationException.
            return jwtToken.Claims.SingleOrDefault(x => x.Type.Equals("unique_name"))?.Value;
        }
    }
}
