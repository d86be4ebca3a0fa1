namespace BelleVan.Classes
{
    /// <summary>
    /// Outcome of a password check with the message to show when it is refused.
    /// </summary>
    public class ResultCheckPasswordParam
    {
        public bool IsOk { get; private set; }
        public string ErrorMessage { get; private set; }

        public ResultCheckPasswordParam(bool isOk, string errorMessage)
        {
            IsOk = isOk;
            ErrorMessage = errorMessage;
        }
    }
}
