using System.Collections.Generic;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// Collects the names of the properties that a data update changes, so that the change
    /// notifications can be raised after the new data is in place. Each name is kept once.
    /// </summary>
    internal class PropertyChangeTracker
    {
        internal readonly SortedSet<string> updatedProperties = new SortedSet<string>();

        internal void Track(string propertyName, bool changed)
        {
            if (changed)
                updatedProperties.Add(propertyName);
        }
    }
}
