using Microsoft.AspNetCore.Mvc;
using LanroLia.Common.Authentication.Extensions;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Extensions
{
    public static class ControllerExtension
    {
        public static string GetUserToken(this Controller controller)
        {
            string token = "";
            // Only the first Authorization value is examined. A missing header gives an empty
            // string.
            if (controller.HttpContext.Request.Headers.TryGetValue("Authorization", out var values) && values.Count > 0)
            {
                var line = values[0].Trim();
                // Matching is case-insensitive and is done on the trimmed value. The substring is
                // taken from the trimmed value, after the scheme and its following space. For
                // example, "Bearer abc" gives "abc".
                if (line.ToLower().StartsWith("bearer "))
                {
                    token = line.Substring("bearer ".Length).Trim();
                }
            }
            return token;
        }
    }
}
