/*
 * Declares fetching a hash and resetting the password from a byte array.
 */
using PrineraConsts;

namespace JalroLio.InterfacesConnectHandler
{
    public interface IResetPasswordConnectHandler
    {
        void GetHash();
        void ResetPassword(byte[] arrayResetPassword);
    }
}
