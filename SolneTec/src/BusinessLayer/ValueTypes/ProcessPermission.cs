using System;

namespace SolneTec.BusinessLayer.ValueTypes.ProcessPermission
{
    /// <summary>
    /// Kind of access a marked method needs.
    /// </summary>
    public enum UserPermission
    {
        Write
    }

    /// <summary>
    /// Marks a method that needs the given permission on BusinessType. A marker only: nothing
    /// reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MustHavePermissionAttribute : Attribute
    {
        public MustHavePermissionAttribute(UserPermission permission)
        {
            Permission = permission;
        }

        public UserPermission Permission { get; }

        public Type BusinessType { get; set; }
    }

    /// <summary>
    /// Marks a method that must run inside a database transaction. A marker only: nothing reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MustBeTransactableAttribute : Attribute
    {
    }
}
