/*
 * Outcome of a share request: a success flag and a message, which the one-argument constructor
 * sets to an empty string.
 */
namespace BelleVan.Classes
{
    internal class ShareFileResult
    {
        internal bool IsSuccess { get; private set; }
        internal string Message { get; private set; }
        public ShareFileResult(bool isSuccess)
        {
            IsSuccess = isSuccess;
            Message = string.Empty;
        }
        public ShareFileResult(string message, bool isSuccess)
        {
            IsSuccess = isSuccess;
            Message = message;
        }
    }
}
