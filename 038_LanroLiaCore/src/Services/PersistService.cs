/*
 * Opens the platform's SQLite database when the service is created. The constructor picks the file
 * name and builds the connection string, and the storage creates the schema if the database does
 * not exist yet. Each context maps data containers, event sources and events, with event
 * parameters stored as JSON.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Newtonsoft.Json;
using Microsoft.Extensions.Configuration;
using LanroLia.Common.DTO;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.Services;
using LanroLia.Common.Storage;
using LanroLia.Common.Storage.EF;

namespace LanroLia.Core.Services
{
    /// <summary>
    /// The platform's persistent storage: the data containers of the components and the event log in a SQLite file, named by
    /// PersistStorageSettings:DataBaseFileName (relative to the application folder) or "platform.db".
    /// </summary>
    internal class PersistService : IPersistService
    {
        public const string DefaultDataBaseFileName = "platform.db";

        public PersistService(IConfigurationRoot appConfig)
        {
            var fileName = DefaultPersistStorageSettingsProvider.GetPersistStorageDefaultSettings(appConfig)?.DataBaseFileName;
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = DefaultDataBaseFileName;
            }
            // Path.Combine returns fileName unchanged when it is rooted, so an absolute setting
            // ignores the application folder. A relative one such as "data/p.db" resolves under
            // it.
            Storage = new PlatformPersistStorage($"Data Source={Path.Combine(AppContext.BaseDirectory, fileName)}");
        }

        public IPersistStorage Storage { get; }
    }

    internal class PlatformPersistStorage : TransactionalStorageEF<PlatformPersistStorageContext>
    {
        public PlatformPersistStorage(string connectionString) : base(connectionString)
        {
            using var context = CreateDbContext();
            // EnsureCreated creates the database and tables only when the database is missing. An
            // existing file keeps its schema as it is.
            context.Database.EnsureCreated();
        }

        protected override PlatformPersistStorageContext CreateDbContext()
        {
            // Each call returns a new context over the same connection string. The caller disposes
            // it, as the constructor does.
            return new PlatformPersistStorageContext(ConnectionString);
        }
    }

    internal class PlatformPersistStorageContext : DbContext
    {
        private readonly string _connectionString;

        public PlatformPersistStorageContext(string connectionString)
        {
            _connectionString = connectionString;
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(_connectionString);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<DtoVSADataContainer>().HasKey(d => d.Uid);
            modelBuilder.Entity<DtoEventSourceIdentity>().HasKey(d => d.Uid);
            // The value comparer compares parameter lists by their JSON and snapshots them with
            // ToList, so edits inside a tracked list are detected on save.
            modelBuilder.Entity<DtoEvent>(e =>
            {
                e.HasKey(d => d.Uid);
                // Many events can point to one source identity, and the source has no collection
                // leading back to its events.
                e.HasOne(d => d.SourceIdentity).WithMany();
                // The message is an owned type, so by default it is kept in the events table
                // rather than a table of its own.
                e.OwnsOne(d => d.Message);
                // The named values of an event are kept with it, as JSON.
                e.Property(d => d.Parameters).HasConversion(
                    v => JsonConvert.SerializeObject(v),
                    v => JsonConvert.DeserializeObject<List<DtoEventParameter>>(v) ?? new List<DtoEventParameter>(),
                    new ValueComparer<List<DtoEventParameter>>((a, b) => JsonConvert.SerializeObject(a) == JsonConvert.SerializeObject(b),
                        v => JsonConvert.SerializeObject(v).GetHashCode(), v => v.ToList()));
            });
        }
    }
}
