/*
 * Converts objects between model and DTO types, using registered ModelDtoMapper instances and an
 * optional AutoMapper instance as a fallback. Registration reflects over each mapper type's public
 * declared From methods and files a new instance under each distinct return type, handing that
 * instance this object as its context. Map<DestT> looks up mappers by destination type and tries
 * each in turn before falling back to AutoMapper. MapToModel works from the source side: it tries
 * AutoMapper by source type first, then mappers with a method taking the object's runtime type.
 * The Bind methods return this for chaining and are meant to run before any mapping.
 */
using AutoMapper;
using AutoMapper.Internal;
using LanroLia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LanroLia.Common.Data.Model.Mapper
{
    public class ComponentsModelMapper : IModelsMapper
    {
        #region Private fields and properties ------------------
        /// <summary>
        /// Keyed by the return type of a mapper's From methods; each list keeps registration order,
        /// which is the order Map tries them in.
        /// </summary>
        private readonly Dictionary<Type, List<ModelDtoMapper>> _mappers = new();
        /// <summary>
        /// Stays null unless BindAutoMappers receives a configuration, so every AutoMapper path is
        /// guarded by a null check.
        /// </summary>
        private IMapper? _autoMapper = null;
        #endregion

        #region Constructors -----------------------------------
        public ComponentsModelMapper() {}
        #endregion

        #region Public API methods -----------------------------
        /// <summary>
        /// A null config leaves any earlier AutoMapper in place, while a later non-null config
        /// replaces it.
        /// </summary>
        public ComponentsModelMapper BindAutoMappers(MapperConfiguration? config)
        {
            if (config != null) 
            {
                _autoMapper = config.CreateMapper(); 
            }
            return this;
        }
        public ComponentsModelMapper BindModelMapper<T>() where T : ModelDtoMapper, new() {
            // A false result from RegisterModelMapper is ignored, so a mapper that fails to
            // register is silently absent.
            if (!RegisterModelMapper(typeof(T)))
            {

            }
            return this;
        }
        /// <summary>
        /// Binds the model mappers of the calling assembly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ComponentsModelMapper BindAllModelMappers() {
            // NoInlining keeps GetCallingAssembly reporting the assembly that called this method,
            // not one it was inlined into.
            return BindAllModelMappers(TypesHelper.GetTypesWithBase<ModelDtoMapper>(Assembly.GetCallingAssembly()));
        }
        public ComponentsModelMapper BindAllModelMappers(IEnumerable<Type> mapperTypes) {
            // This filter keeps only types with a public instance constructor, but
            // Activator.CreateInstance still needs a parameterless one; otherwise registration
            // throws, is caught, and the type is skipped.
            foreach (var mapperType in mapperTypes
                .Where(mapperType => mapperType.GetConstructors(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault() != null)) {
                if (!RegisterModelMapper(mapperType))
                {

                }
            }
            return this;
        }
        public IEnumerable<AdapterType> MapItems<AdapterType>(IEnumerable<object> fromObject, bool returnReference = true) where AdapterType : class
            => fromObject.Select(MapList<AdapterType>).ToList();
        public DestT? Map<DestT>(dynamic fromObject) where DestT : class 
        {
            if (fromObject == null) return null;

            // For example, Map<object> throws at once, because ModelObject derives from object.
            if (typeof(DestT) == typeof(ModelObject) || typeof(ModelObject).IsSubclassOf(typeof(DestT)))
            {
                throw new MapperNotFoundException(fromObject.GetType(), typeof(DestT));
            }
            else
            {
                List<ModelDtoMapper>? dtoMappers;
                // Lookup is by exact type, so a mapper registered for a derived type is not found
                // when DestT is its base.
                if (_mappers.TryGetValue(typeof(DestT), out dtoMappers) && dtoMappers != null)
                {
                    foreach (var mapper in dtoMappers) 
                    {
                        try
                        {
                            // The first mapper that does not throw MapperNotFoundException wins;
                            // because of the as cast, a wrong-typed result becomes null rather
                            // than moving on to the next mapper.
                            return mapper.From(fromObject) as DestT;
                        }
                        catch (MapperNotFoundException)
                        {

                        }
                    }
                }
                // Reached only when no mapper matched or every one threw MapperNotFoundException;
                // any other exception propagates.
                if (_autoMapper != null)
                {
                    return this.MapWithAutomapper<DestT>(fromObject);
                }
                throw new MapperNotFoundException(fromObject.GetType(), typeof(DestT));
            }
        }
        public ModelBase? MapToModel(dynamic fromObject) {
            if (fromObject == null) return null;
            if (fromObject is ModelBase) return (fromObject as ModelBase);
            else {
                if (_autoMapper != null)
                {
                    // Yields a value only when exactly one AutoMapper map has this source type;
                    // non-ModelBase results fall through to the DTO mappers.
                    object? modelObject = this.MapWithAutomapperBySource(fromObject);
                    if (modelObject is ModelBase)
                    {
                        return (modelObject as ModelBase);
                    }
                }
                List<ModelDtoMapper>? dtoMappers = GetMappersByDto(fromObject);
                if (dtoMappers?.Count > 0) 
                {
                    foreach (var mapper in dtoMappers)
                    {
                        try
                        {
                            return (mapper.From(fromObject) as ModelBase);
                        }
                        catch (MapperNotFoundException)
                        {

                        }
                    }
                }
                throw new MapperNotFoundException(fromObject.GetType(), typeof(ModelBase));
            }
        }
        #endregion

        #region Private methods  -------------------------------
        /// <summary>
        /// If a mapper declares From returning A twice and From returning B once, handleTypes is
        /// [A, B], and a separate instance is added to each list. Returns false on any exception,
        /// possibly after some lists were already filled.
        /// </summary>
        private bool RegisterModelMapper(Type mapperType)
        {
            try 
            { 
                // Register mappers
                var handleTypes =  mapperType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).Where(t => t.Name == "From").Select(it => it.ReturnType).Distinct().ToList();
                foreach (var handleType in handleTypes) 
                {
                    List<ModelDtoMapper>? dtoMappers;
                    if (!_mappers.TryGetValue(handleType, out dtoMappers))
                    {
                        dtoMappers = new List<ModelDtoMapper>();
                        // The list is stored before the instance is created, so a failed creation
                        // can leave an empty entry behind.
                        _mappers.Add(handleType, dtoMappers);
                    }
                    if (Activator.CreateInstance(mapperType) is not ModelDtoMapper modelDtoMapper)
                    {
                        continue;
                    }
                    modelDtoMapper.BindContext(this);
                    dtoMappers?.Add(modelDtoMapper);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        private List<ModelDtoMapper>? GetMappersByDto(dynamic dto) {
            Type dtoType = dto.GetType();
            // Any public declared method with a parameter of exactly the DTO's runtime type
            // qualifies, not only From. GroupBy keeps one instance per mapper type, since one type
            // may be registered under several return types.
            return _mappers.SelectMany(ms => ms.Value.Where(m => m.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).Where(mi => mi.GetParameters().Any(p => p.ParameterType == dtoType)).Any())).GroupBy(m => m.GetType()).Select(g => g.First()).ToList();
        }
        private DestT? MapWithAutomapper<DestT>(dynamic fromObject) where DestT : class
        {        
            DestT? dest = null;
            try
            {
                dest = _autoMapper.Map<DestT>(fromObject);
            }
            catch (Exception)
            {
                // A failure with no matching type map becomes MapperNotFoundException, so callers
                // treat it as no mapper at all; other failures are rethrown unchanged.
                TypeMap? map = _autoMapper.ConfigurationProvider.Internal().FindTypeMapFor(fromObject.GetType(), typeof(DestT));
                if (map == null) 
                {
                    throw new MapperNotFoundException(fromObject.GetType(), typeof(DestT));
                }
                throw;
            }
            return dest;
        }
        private dynamic? MapWithAutomapperBySource(dynamic fromObject) {
            dynamic? result = null;
            Type fromType = fromObject.GetType();
            List<TypeMap>? maps = _autoMapper.ConfigurationProvider.Internal().GetAllTypeMaps().Where(t => t.SourceType == fromType)?.ToList();
            // With zero or several candidate maps the result stays null, and MapToModel then tries
            // its DTO mappers.
            if (maps.Count == 1) {
                try
                {
                    // Mapping errors are swallowed here, so the null result sends MapToModel on to
                    // its DTO mappers.
                    result = _autoMapper.Map(fromObject, fromType, maps[0].DestinationType);
                }
                catch (Exception)
                {
                    
                }
            }
            else if (maps.Count > 1) {
                // FYI: Can`t to determine the source object type(type system can't to handle user types without fields and properties)
            }
            return result;
        }
        /// <summary>
        /// The cast to dynamic makes Map bind at runtime, matching Map's dynamic parameter.
        /// </summary>
        private AdapterType? MapList<AdapterType>(object obj) where AdapterType : class => Map<AdapterType>((dynamic)obj) as AdapterType;
        #endregion
    }
}
