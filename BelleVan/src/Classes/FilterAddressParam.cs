namespace BelleVan.Classes
{
    /// <summary>
    /// An RS-485 address that GetAddress485 checks alone or leaves out of the occupied list.
    /// </summary>
    public class FilterAddressParam
    {
        public byte Address { get; private set; }

        public FilterAddressParam(byte address)
        {
            Address = address;
        }
    }
}
