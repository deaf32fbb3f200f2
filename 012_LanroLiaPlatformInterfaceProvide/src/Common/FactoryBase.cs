/*
 * Produces a batch of items by calling the injected creator once per element, using the count
 * fixed at construction.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Common
{
    public class FactoryBase<T> : IFactory<T>
    {
        private readonly int _quantity;
        private readonly ICreator<T> _creator;

        public FactoryBase(ICreator<T> creator, int quantityElements)
        {
            _quantity = quantityElements;
            _creator = creator;
        }

        public IEnumerable<T> Create()
        {
            // Each call builds a new list with fresh creator calls. A quantity of 0 yields an
            // empty list, and a negative one makes the List constructor throw
            // ArgumentOutOfRangeException.
            List<T> list = new List<T>(_quantity);
            for (int i = 0; i < _quantity; i++)
            {
                list.Add(_creator.Create());
            }

            return list;
        }
    }
}
