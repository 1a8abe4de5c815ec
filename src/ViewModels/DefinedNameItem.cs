namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// One defined name in a name list; Category is the heading it is grouped under.
    /// </summary>
    public class DefinedNameItem
    {
        public string Name { get; set; }

        public string Category { get; set; }

        public override string ToString() => Name;
    }
}
