/*
 * Load result for a receiver table: open flag and item array; sensor and marker subclasses add
 * nothing.
 */
using JalroLio;

namespace BelleVan.Classes.Receiver
{
    internal class ResultTableBaseLoad : ResultTareSave
    {
        internal bool IsOpen;
        internal BaseItemInReceiver[] Array;
    }
    internal class ResultTableSensorsLoad : ResultTableBaseLoad { }
    internal class ResultTableMarkersLoad : ResultTableBaseLoad { }
}
