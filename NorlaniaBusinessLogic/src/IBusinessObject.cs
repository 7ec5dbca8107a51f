/*
 * Contract for business objects that load from an id or an IData record, persist, delete and
 * validate themselves.
 */
namespace Norlania.BusinessLogic
{
    using System;
    using System.Runtime.InteropServices;

    using Norlania.DataAccess.AbstractClasses;

    public interface IBusinessObject
    {
        Guid Id { get; }
        void Delete();
        void Save();
        void Open(Guid id);
        void SetData(IData data);
        DataValidation Validate();
    }
}
