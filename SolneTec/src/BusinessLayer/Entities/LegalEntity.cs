/*
 * Holds a legal entity's id and name; Empty is one shared instance with Guid.Empty and an empty
 * name.
 */
using System;

namespace SolneTec.BusinessLayer.Entities
{
    public class LegalEntity
    {
        public Guid Id;
        public string Name;

        public static LegalEntity Empty = new LegalEntity { Id = Guid.Empty, Name = string.Empty };
    }
}
