using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace LanroLia.Common.Data.Model.Mapper
{
    /// <summary>
    /// Maps between models and DTOs.
    /// </summary>
    public interface IModelsMapper
    {
        DestT Map<DestT>(object fromObject) where DestT : class;

        IEnumerable<AdapterType> MapItems<AdapterType>(IEnumerable<object> fromObject, bool returnReference = true) where AdapterType : class;

        ModelBase MapToModel(object fromObject);
    }

    /// <summary>
    /// A hand-written mapper: its public From methods each map one source type.
    /// </summary>
    public abstract class ModelDtoMapper
    {
        /// <summary>
        /// The mapper this one is registered in.
        /// </summary>
        protected IModelsMapper Context { get; private set; }

        public void BindContext(IModelsMapper context)
        {
            Context = context;
        }

        /// <summary>
        /// Runs the From method of this mapper that takes the object's type; throws
        /// <see cref="MapperNotFoundException"/> when there is none.
        /// </summary>
        public object From(object fromObject)
        {
            var method = fromObject == null ? null : GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == nameof(From) && m.DeclaringType != typeof(ModelDtoMapper)
                                     && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(fromObject));
            if (method == null)
            {
                throw new MapperNotFoundException(fromObject?.GetType(), null);
            }

            try
            {
                return method.Invoke(this, new[] { fromObject });
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    public class MapperNotFoundException : Exception
    {
        public MapperNotFoundException(Type fromType, Type toType)
            : base($"No mapper from '{fromType?.FullName}' to '{toType?.FullName}'.")
        {
            FromType = fromType;
            ToType = toType;
        }

        public Type FromType { get; }

        public Type ToType { get; }
    }
}
