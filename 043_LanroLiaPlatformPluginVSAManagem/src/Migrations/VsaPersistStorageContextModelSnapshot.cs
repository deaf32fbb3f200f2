/*
 * Records the Entity Framework Core model that migrations compare against. The model has two
 * entities, each keyed by a string Uid and stored in TEXT and INTEGER columns, and both are
 * declared in one BuildModel pass.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using LanroLia.Platform.Plugin.VSAManagement.VSA.Database;

namespace LanroLia.Platform.Plugin.VSAManagement.Migrations
{
    /// <summary>
    /// The attribute ties this snapshot to VsaPersistStorageContext, so migration tooling uses it
    /// when diffing that context for the next migration.
    /// </summary>
    [DbContext(typeof(VsaPersistStorageContext))]
    internal class VsaPersistStorageContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "6.0.10");

            // Entities are named by full type-name strings rather than typeof, so the snapshot
            // does not depend on the entity classes. Type is stored as a plain INTEGER column.
            modelBuilder.Entity("LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance.DtoAppliance", b =>
                {
                    b.Property<string>("Uid")
                        .HasColumnType("TEXT");

                    b.Property<long>("Capacity")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Ip")
                        .HasColumnType("TEXT");

                    b.Property<string>("NodeName")
                        .HasColumnType("TEXT");

                    b.Property<string>("SShPublicKey")
                        .HasColumnType("TEXT");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Username")
                        .HasColumnType("TEXT");

                    b.Property<string>("Version")
                        .HasColumnType("TEXT");

                    // Uid is the only primary key, and no indexes or relationships are declared
                    // for either table.
                    b.HasKey("Uid");

                    b.ToTable("DtoAppliance");
                });

            // File shares are registered under a different namespace string than appliances. The
            // string must match the mapped entity name exactly for the model comparison to treat
            // it as the same entity.
            modelBuilder.Entity("PluginPersist.Entities.DtoFileShare", b =>
                {
                    b.Property<string>("Uid")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    b.Property<string>("ShareUid")
                        .HasColumnType("TEXT");

                    b.Property<int>("State")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.HasKey("Uid");

                    b.ToTable("DtoFileShare");
                });
#pragma warning restore 612, 618
        }
    }
}
