/*
 * Declares chainable binding of component types that have public parameterless constructors.
 */
using System.Linq.Expressions;

namespace LanroLia.Common.Configuration
{
    public interface IPlatformComponentBinder
    {
        IPlatformComponentBinder Bind<T>() where T: class, new();
    }

}
