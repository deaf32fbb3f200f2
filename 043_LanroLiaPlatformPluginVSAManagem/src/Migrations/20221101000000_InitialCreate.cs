/*
 * Two Entity Framework Core migrations for the VsaPersistStorageContext database, each creating
 * one table in Up and dropping it in Down, so applying and reverting them mirror each other. The
 * first creates DtoAppliance and the second DtoFileShare, both keyed by a non-nullable text Uid.
 * The migration ids in the attributes set their order: EF applies migrations in ascending id
 * order, so AddFileShares runs after InitialCreate and is reverted before it. Column store types
 * are given explicitly as TEXT or INTEGER.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using LanroLia.Platform.Plugin.VSAManagement.VSA.Database;

namespace LanroLia.Platform.Plugin.VSAManagement.Migrations
{
    /// <summary>
    /// The appliances table of the model snapshot.
    /// </summary>
    [DbContext(typeof(VsaPersistStorageContext))]
    [Migration("20221101000000_InitialCreate")]
    internal class InitialCreate : Migration
    {
        /// <summary>
        /// Only Uid, Capacity and Type are non-nullable, so an appliance row can be saved without
        /// an IP, node name, SSH key, username or version.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "DtoAppliance",
                columns: table => new
                {
                    Uid = table.Column<string>(type: "TEXT", nullable: false),
                    Capacity = table.Column<long>(type: "INTEGER", nullable: false),
                    Ip = table.Column<string>(type: "TEXT", nullable: true),
                    NodeName = table.Column<string>(type: "TEXT", nullable: true),
                    SShPublicKey = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Username = table.Column<string>(type: "TEXT", nullable: true),
                    Version = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table => table.PrimaryKey("PK_DtoAppliance", x => x.Uid));
        }

        /// <summary>
        /// Reverting drops the whole table, so every stored appliance row is lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(name: "DtoAppliance");
        }
    }

    /// <summary>
    /// The records of the file shares the plugin manages.
    /// </summary>
    [DbContext(typeof(VsaPersistStorageContext))]
    [Migration("20261214000000_AddFileShares")]
    internal class AddFileShares : Migration
    {
        /// <summary>
        /// State and Type are non-nullable integer columns, so every file share row must carry both
        /// values; Name and ShareUid may be null.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "DtoFileShare",
                columns: table => new
                {
                    Uid = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    ShareUid = table.Column<string>(type: "TEXT", nullable: true),
                    State = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table => table.PrimaryKey("PK_DtoFileShare", x => x.Uid));
        }

        /// <summary>
        /// This runs before InitialCreate's Down when both are reverted, because its id sorts
        /// later; it deletes all file share rows.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(name: "DtoFileShare");
        }
    }
}
