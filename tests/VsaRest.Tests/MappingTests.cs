using System.Linq;
using AutoMapper;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Mappers;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using Xunit;
using StorageDto = LanroLia.Storage.Management.DTO;

namespace VsaRest.Tests
{
    /// <summary>
    /// The REST provider builds its AutoMapper configuration from ModelMappingProfile at start
    /// (VSAManagmentRestProvider.InitializeProviderEnv); the data services map request models
    /// with it before sending them to the VSA plugin.
    /// </summary>
    public class MappingTests
    {
        private static IMapper CreateMapper() => new MapperConfiguration(cfg =>
        {
            cfg.AddProfile(new ModelMappingProfile());
            cfg.AllowNullCollections = true;
        }).CreateMapper();

        [Fact]
        public void WipeDisksRequestReachesThePluginTypeWithEveryDisk()
        {
            var request = new WipeDisksParams
            {
                Disks = new[]
                {
                    new DiskIdentity { NodeId = "n1", DiskName = "sdb" },
                    new DiskIdentity { NodeId = "n2", DiskName = "sdc" }
                }
            };

            var dto = CreateMapper().Map<StorageDto.DtoWipeDisksParams>(request);

            Assert.Equal(new[] { "n1/sdb", "n2/sdc" }, dto.Disks.Select(d => d.NodeId + "/" + d.DiskName));
        }
    }
}
