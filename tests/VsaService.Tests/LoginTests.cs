/*
 * Checks that logging in as the fixture's administrator returns an access token starting with
 * "Bearer ", and that a wrong password returns no token.
 */
using Xunit;

namespace VsaService.Tests;

[Collection(VsaServiceCollection.Name)]
public class LoginTests
{
    private readonly VsaServiceFixture _service;

    public LoginTests(VsaServiceFixture service) => _service = service;

    [Fact]
    public void Login_RightPassword_GivesToken_WrongPassword_Refused()
    {
        Assert.StartsWith("Bearer ", _service.Login(VsaServiceFixture.AdminName, VsaServiceFixture.AdminPassword)["accessToken"]?.ToString());
        Assert.Null(_service.Login(VsaServiceFixture.AdminName, "wrong")["accessToken"]);
    }
}
