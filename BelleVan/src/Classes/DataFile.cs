namespace BelleVan.Classes
{
    /// <summary>
    /// A stored file offered in a pick list: Name is shown, Path is opened.
    /// </summary>
    public class DataFile
    {
        public string Name { get; private set; }
        public string Path { get; private set; }

        public DataFile(string fullPath)
        {
            Path = fullPath;
            Name = System.IO.Path.GetFileName(fullPath);
        }
    }
}
