/*
 * Wraps a non-generic enumerator over IData records and presents each record as a business object
 * of type E. Current builds an E lazily on first access and caches it. MoveNext and Reset clear
 * that cache, so the next access wraps the new underlying record.
 */
namespace Norlania.BusinessLogic
{
    using System.Collections;
    using System.Collections.Generic;

    using Norlania.DataAccess.AbstractClasses;

    internal class GenericEntityEnumerator<E> : IEnumerator<E>
        where E : class, IBusinessObject, new()
    {
        private IEnumerator _enumerator;
        private E _current;

        private GenericEntityEnumerator() { }


        public GenericEntityEnumerator(ICollection collection)
        {
            _enumerator = collection.GetEnumerator();
            // Although Reset supposedly is not needed just after the creation of an enumerator, it is otherwise impossible to walk a
            // collection in a foreach statement for more than once.
            Reset();
        }

        public E Current
        {
            get
            {
                // Repeated reads of Current at one position return the same E instance, and
                // SetData runs only once per position.
                if (_current == null)
                {
                    _current = new E();
                    _current.SetData((IData)_enumerator.Current);
                }

                return _current;
            }
        }

        public void Dispose()
        {
            // After Dispose the underlying enumerator is null, so any later MoveNext or Reset call
            // throws NullReferenceException.
            _enumerator = null;
            _current = null;
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public bool MoveNext()
        {
            _current = null;
            return _enumerator.MoveNext();
        }

        public void Reset()
        {
            _current = null;
            _enumerator.Reset();
        }

        void System.IDisposable.Dispose()
        {
            this.Dispose();
        }

        bool System.Collections.IEnumerator.MoveNext()
        {
            return this.MoveNext();
        }

        void System.Collections.IEnumerator.Reset()
        {
            Reset();
        }
    }
}
