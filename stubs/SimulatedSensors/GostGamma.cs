// Simulated sensors: the advert encryption a PIN-protected sensor applies (GOST 28147-89 gamma, as the app decrypts it).
namespace SimulatedSensors;

internal static class GostGamma
{
    private const uint C1 = 0x01010104;
    private const uint C2 = 0x01010101;

    private static readonly byte[][] S =
    {
        new byte[] { 13, 2, 8, 4, 6, 15, 11, 1, 10, 9, 3, 14, 5, 0, 12, 7 },
        new byte[] { 4, 11, 2, 14, 15, 0, 8, 13, 3, 12, 9, 7, 5, 10, 6, 1 },
        new byte[] { 12, 1, 10, 15, 9, 2, 6, 8, 0, 13, 3, 4, 14, 7, 5, 11 },
        new byte[] { 2, 12, 4, 1, 7, 10, 11, 6, 8, 5, 3, 15, 13, 0, 14, 9 },
        new byte[] { 7, 13, 14, 3, 0, 6, 9, 10, 1, 2, 8, 5, 11, 12, 4, 15 },
        new byte[] { 10, 0, 9, 14, 6, 3, 15, 5, 1, 13, 12, 7, 11, 4, 2, 8 },
        new byte[] { 15, 1, 8, 14, 6, 11, 3, 4, 9, 7, 2, 13, 12, 0, 5, 10 },
        new byte[] { 14, 4, 13, 1, 2, 15, 11, 8, 3, 10, 6, 12, 5, 9, 0, 7 },
    };

    /// <summary>
    /// XORs whole 8-byte blocks of data with the gamma of the key {PIN as u32 LE, 0 x 7}, IV {0, 0}.
    /// </summary>
    internal static void Apply(string pin, byte[] data, int offset, int len)
    {
        uint[] key = new uint[8];
        key[0] = BitConverter.ToUInt32(System.Text.Encoding.UTF8.GetBytes(pin), 0);
        uint[] gamma = Crypt(key, 0, 0);
        for (int block = 0; block < len / 8; block++)
        {
            gamma[0] += C2;
            if (gamma[0] < C2) gamma[0]++;
            gamma[1] += C1;
            if (gamma[1] < C1) gamma[1]++;
            uint[] g = Crypt(key, gamma[0], gamma[1]);
            for (int i = 0; i < 8; i++)
                data[offset + block * 8 + i] ^= (byte)(g[i / 4] >> (8 * (i % 4)));
        }
    }

    private static uint F(uint x)
    {
        uint y = 0;
        for (int i = 0; i < 8; i++)
            y |= (uint)S[i][(x >> (4 * i)) & 0xF] << (4 * i);
        return (y << 11) | (y >> 21);
    }

    private static uint[] Crypt(uint[] key, uint n1, uint n2)
    {
        for (int round = 0; round < 32; round++)
        {
            uint k = key[round < 24 ? round % 8 : 7 - round % 8];
            if (round % 2 == 0) n2 ^= F(n1 + k); else n1 ^= F(n2 + k);
        }
        return new[] { n2, n1 };
    }
}
