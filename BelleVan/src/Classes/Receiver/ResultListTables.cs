/*
 * Outcome of a table listing together with the found data files.
 */
using System.Collections.Generic;

namespace BelleVan.Classes.Receiver
{
    internal class ResultListTables : ResultTareSave
    {
        internal IList<DataFile> ListFiles;
    }
}
