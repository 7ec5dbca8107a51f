/*
 * Non-generic and generic contracts for entity lists: a count, loading all records, and typed
 * enumeration of business objects.
 */
namespace Norlania.BusinessLogic
{
    using System.Collections;
    using System.Collections.Generic;

    public interface IEntityList : IEnumerable
    {
        int Count { get; }
        void ReadAll();
    }
    
    public interface IEntityList<E> : IEntityList, IEnumerable<E> where E : IBusinessObject
    {
        new IEnumerator<E> GetEnumerator();
    }
}
