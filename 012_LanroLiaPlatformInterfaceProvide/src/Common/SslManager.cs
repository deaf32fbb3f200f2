/*
 * Reads an uploaded certificate file fully into memory and passes the raw bytes to the platform's
 * security provider. It returns whatever that provider's AddCertificate reports.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using LanroLia.Platform.InterfaceProvider.VSAManagement.WebService;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common;

public static class SslManager
{
    public static async Task<bool> SaveSSL(IFormFile file)
    {
        using (var ms = new System.IO.MemoryStream())
        {
            await file.CopyToAsync(ms);
            var certBytes = ms.ToArray();

            var securityProvider = VSAManagmentRestProvider.Platform.GetSecurityProvider();

            var result = securityProvider.AddCertificate(certBytes);

            return result;
        }
    }
}
