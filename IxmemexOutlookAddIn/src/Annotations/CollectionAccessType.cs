using System;
using System.Collections;
using System.Collections.Generic;

namespace IxmemexOutlookAddIn.Annotations
{
    /// <summary>
    /// Describes no access (value none) or which type of access is used (value bits set) to a specific collection  argument.
    /// </summary>
    /// <example><code>
    /// // Describes the fact that the collection is possibly not changed
    /// void Foo([InstantHandle][CollectionAccess(CollectionAccessType.Read)] IEnumerable&lt;T&gt; target) { ... }
    /// </code></example>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>
        /// Non-documented yet (can be used to restore legacy behavop)
        /// </summary>
        None = 0,

        /// <summary>
        /// Method does not change collection contents
        /// </summary>
        Read = 1,

        /// <summary>
        /// Method does not change content of existing collection items (any mutation methods such as adding, removing, or replacing an item are forbidden))
        /// </summary>
        ModifyExistingContent = 2,

        /// <summary>
        /// Method can change the whole collection content
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4
    }
}
