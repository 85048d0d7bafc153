using System;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
    /// <summary>
    /// Dieser Enum gibt für das Dokument an, ob es in der Tabelle document eingetragen ist oder in der Tabelle documenthistory.
    /// Das bedingt die Strategie der sql querys.
    /// </summary>
    public enum DocumentLocation
    {
        /// <summary>
        /// Selects whether queries target the document table or the history table.
        /// </summary>
        Current = 0,
        // The live document table; callers name it in these three ways.
        Repository = Current,
        User = Current,
        Restore = 1,
        History = 2
    }
}
