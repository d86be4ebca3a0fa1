/*
 * Holds the result of one password-reset step: either an operation type with a loader command, or
 * a hash, which always sets GetHash and lcOk.
 */
namespace PrineraConsts
{
    public class ResultResetPassword
    {
        public TypeOperationResetPassword TypeOperation { get; private set; }
        public ELoaderCmd ELoaderCmd { get; private set; }

        public byte[] Hash { get; private set; }

        internal ResultResetPassword(TypeOperationResetPassword typeOperation, ELoaderCmd eLoaderCmd)
        {
            TypeOperation = typeOperation;
            ELoaderCmd = eLoaderCmd;
            Hash = null;
        }

        /// <summary>
        /// Keeps the array passed in as Hash.
        /// </summary>
        internal ResultResetPassword(byte[] hash)
        {
            TypeOperation = TypeOperationResetPassword.GetHash;
            ELoaderCmd = ELoaderCmd.lcOk;
            Hash = hash;
        }
    }
}
