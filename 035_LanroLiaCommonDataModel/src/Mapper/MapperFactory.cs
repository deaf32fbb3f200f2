/*
 * Builds a ComponentsModelMapper from one AutoMapper profile by binding it to a configuration that
 * allows null collections and logs through the given logger factory; the one-argument overload
 * passes a logger factory that discards output.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using LanroLia.Common.Data.Model.Mapper;

namespace LanroLia.Common.Data.Model.Mapper
{
    public abstract class MapperFactory
    {
        public static ComponentsModelMapper Create(Profile profile, ILoggerFactory loggerFactory)
        {
            var mapper = new ComponentsModelMapper().BindAutoMappers(
                new MapperConfiguration(cfg =>
                {
                    cfg.AddProfile(profile);
                    // A null source collection maps to null instead of an empty collection.
                    cfg.AllowNullCollections = true;
                }, loggerFactory)
            );

            return mapper;
        }

        public static ComponentsModelMapper Create(Profile profile)
        {
            return Create(profile, NullLoggerFactory.Instance);
        }
    } // class
} // namespace LanroLia.Common.Data.Model.Mapper
