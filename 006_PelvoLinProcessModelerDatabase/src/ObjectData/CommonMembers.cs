/*
 * Requires each persisted data class to expose modification time and user.
 */
namespace PelvoLin.ProcessModeler.Database.ObjectData
{
    using System;

    public abstract class CommonMembers
    {
        public abstract DateTime ModifiedOn { get; set; }
        public abstract string ModifiedBy { get; set; }
    }
}
