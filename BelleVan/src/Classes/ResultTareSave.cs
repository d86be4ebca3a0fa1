namespace BelleVan.Classes
{
    /// <summary>
    /// Outcome of a file operation: on success Message holds the file path, on error the reason.
    /// </summary>
    public class ResultTareSave
    {
        public bool IsError { get; set; }
        public string Message { get; set; } = string.Empty;
    }
}
