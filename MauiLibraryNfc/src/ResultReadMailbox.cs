/*
 * Result object holding a byte array; the second constructor passes an STException and error
 * message to ResultBase.
 */
using Android.OS;
using MauiLibraryNfc.St25Sdk;

namespace MauiLibraryNfc
{
    public class ResultReadMailbox : ResultBase
    {
        /// <summary>
        /// Neither constructor sets this, so it stays null until assigned.
        /// </summary>
        public byte[] Data;

        internal ResultReadMailbox()
        {

        }

        internal ResultReadMailbox(STException sTException, string messageError) : base(sTException, messageError)
        {

        }
    }
}
