/*
 * Writes unsigned tokens holding only the given claims and checks that the user key is read from
 * unique_name, and is null when that claim is absent whatever else the token holds.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using SELRANEX.Net.Helpers;
using Xunit;

namespace SELRANEX.Tests.Core
{
    public class JwtTokenHelperTests
    {
        static string Token(params Claim[] claims) => new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: claims));

        [Fact]
        public void The_user_key_is_the_unique_name_claim_of_the_backend_token()
        {
            Assert.Equal("554449201", JwtTokenHelper.GetUserKeyFromToken(Token(new Claim("unique_name", "554449201"), new Claim("sub", "x"))));
            Assert.Null(JwtTokenHelper.GetUserKeyFromToken(Token(new Claim("sub", "x"))));
        }
    }
}
