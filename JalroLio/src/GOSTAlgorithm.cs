/*
 * Decrypts byte data with the GOST 28147-89 block cipher in gamma mode. The constructor stores the
 * sync vector and key and merges the eight 16-entry substitution tables into four 256-entry byte
 * tables. gostofb encrypts the sync vector once, steps the result as a two-word counter, encrypts
 * each step with gostcrypt, and XORs that keystream over 8-byte blocks. gostcrypt relies on f for
 * the substitution and rotation of each round. Neither the sync vector nor the key is changed, so
 * every gostofb call restarts from the same keystream.
 */
namespace JalroLio;

/// <summary>
/// Класс реализующий функции алгоритма ГОСТ 28147-89
/// </summary>
sealed class GOSTAlgorithm
{
	/// <summary>
	/// Size of each merged table: one entry for every byte value.
	/// </summary>
	private const int LENGTH = 256;

	private const uint C1 = 0x01010104;
	private const uint C2 = 0x01010101;

	/// <summary>
	/// Two 32-bit words; gostcrypt reads In[0] and In[1].
	/// </summary>
	private uint[] _iv;
	/// <summary>
	/// gostcrypt indexes _key[0] through _key[7], so the key needs at least eight words.
	/// </summary>
	private uint[] _key;

	/// <summary>
	/// Each table maps a 4-bit value to another 4-bit value; k8 acts on the highest nibble of a
	/// 32-bit word and k1 on the lowest.
	/// </summary>
	private byte[] k8 = new byte[] { 14, 4, 13, 1, 2, 15, 11, 8, 3, 10, 6, 12, 5, 9, 0, 7 };
	private byte[] k7 = new byte[] { 15, 1, 8, 14, 6, 11, 3, 4, 9, 7, 2, 13, 12, 0, 5, 10 };
	private byte[] k6 = new byte[] { 10, 0, 9, 14, 6, 3, 15, 5, 1, 13, 12, 7, 11, 4, 2, 8 };
	private byte[] k5 = new byte[] { 7, 13, 14, 3, 0, 6, 9, 10, 1, 2, 8, 5, 11, 12, 4, 15 };
	private byte[] k4 = new byte[] { 2, 12, 4, 1, 7, 10, 11, 6, 8, 5, 3, 15, 13, 0, 14, 9 };
	private byte[] k3 = new byte[] { 12, 1, 10, 15, 9, 2, 6, 8, 0, 13, 3, 4, 14, 7, 5, 11 };
	private byte[] k2 = new byte[] { 4, 11, 2, 14, 15, 0, 8, 13, 3, 12, 9, 7, 5, 10, 6, 1 };
	private byte[] k1 = new byte[] { 13, 2, 8, 4, 6, 15, 11, 1, 10, 9, 3, 14, 5, 0, 12, 7 };

	/// <summary>
	/// Merged tables substitute two nibbles with one lookup and are filled only in the constructor.
	/// </summary>
	private byte[] k87 = new byte[LENGTH];
	private byte[] k65 = new byte[LENGTH];
	private byte[] k43 = new byte[LENGTH];
	private byte[] k21 = new byte[LENGTH];

	/// <summary>
	/// Конструктор
	/// </summary>
	/// <param name="iv">Синхропосылка</param>
	/// <param name="key">Ключ</param>
	internal GOSTAlgorithm(uint[] iv, uint[] key)
	{
		// Both arrays are kept by reference, so later changes the caller makes to them affect
		// decryption.
		_iv = iv;

		_key = key;

		for (int i = 0; i < LENGTH; i++)
		{
			// The high nibble of i goes through the first table and the low nibble through the
			// second; for example, i = 0xAB gives (k8[0xA] << 4) | k7[0xB].
			k87[i] = (byte)((k8[i >> 4] << 4) | k7[i & 15]);
			k65[i] = (byte)((k6[i >> 4] << 4) | k5[i & 15]);
			k43[i] = (byte)((k4[i >> 4] << 4) | k3[i & 15]);
			k21[i] = (byte)((k2[i >> 4] << 4) | k1[i & 15]);
		}
	}

	/// <summary>
	/// Функция расшифровки методом гаммирования с обратной связью
	/// </summary>
	/// <param name="InArray">Шифрованные данные</param>
	/// <param name="startIndexIn">Начальный индекс расшифровываемых данных</param>
	/// <param name="OutArray">Расшифрованные данные</param>
	/// <param name="startIndexOut">Начальный индекс записи расшифровываемых данных</param>
	/// <param name="len">Длина данных</param>
	internal void gostofb(byte[] InArray, int startIndexIn, byte[] OutArray, int startIndexOut, int len)
	{
		uint[] gamma = new uint[2];
		uint[] tempOut = new uint[2];

		// The starting counter is the encrypted sync vector, not the sync vector itself.
		gostcrypt(_iv, gamma);

		// Only whole 8-byte blocks are processed: len 20 gives 2 blocks, so 16 bytes are written
		// and the last 4 output bytes stay untouched; a len below 8 writes nothing.
		len /= 8;

		while (len-- != 0)
		{
			// When the sum wraps below the constant, one extra is added, which makes this an
			// addition modulo 2^32−1; gamma[1] below is stepped the same way with C1.
			gamma[0] += C2;
			if (gamma[0] < C2)
				gamma[0]++;

			gamma[1] += C1;
			if (gamma[1] < C1)
				gamma[1]++;

			// The keystream depends only on the counter and never on earlier data, so running the
			// same call on the output gives back the input.
			gostcrypt(gamma, tempOut);

			// Each keystream word is applied low byte first, so the words are laid over the data
			// in little-endian order.
			OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ tempOut[0]);
			OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ (tempOut[0] >> 8));
			OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ (tempOut[0] >> 16));
			OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ (tempOut[0] >> 24));
			OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ tempOut[1]);
			OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ (tempOut[1] >> 8));
			OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ (tempOut[1] >> 16));
			OutArray[startIndexOut++] = (byte)(InArray[startIndexIn++] ^ (tempOut[1] >> 24));
		}
	}

	/// <summary>
	/// Функция G - сдвиг и подстановка
	/// </summary>
	/// <param name="x">Входное значение</param>
	/// <returns>Результат подстановки и циклического сдвига</returns>
	private uint f(uint x)
	{
		// Each byte of x is replaced through its merged table, with the top byte through k87 and
		// the lowest through k21, and the result is then rotated left by 11 bits.
		x = (uint)(k87[(x >> 24) & 0xFF] << 24 | k65[(x >> 16) & 0xFF] << 16 | k43[(x >> 8) & 0xFF] << 8 | k21[x & 0xFF]);
		return (x << 11) | (x >> (32 - 11));
	}

	/// <summary>
	/// Функция шифрования блока
	/// </summary>
	/// <param name="In">Входной блок</param>
	/// <param name="Out">Выходной блок</param>
	private void gostcrypt(uint[] In, uint[] Out)
	{
		// The halves alternate, each round XORing f of the other half plus one key word into the
		// current one.
		uint n1 = In[0];
		uint n2 = In[1];

		//32 раунда
		n2 ^= f(n1 + _key[0]); n1 ^= f(n2 + _key[1]); n2 ^= f(n1 + _key[2]); n1 ^= f(n2 + _key[3]);
		n2 ^= f(n1 + _key[4]); n1 ^= f(n2 + _key[5]); n2 ^= f(n1 + _key[6]); n1 ^= f(n2 + _key[7]);
		n2 ^= f(n1 + _key[0]); n1 ^= f(n2 + _key[1]); n2 ^= f(n1 + _key[2]); n1 ^= f(n2 + _key[3]);
		n2 ^= f(n1 + _key[4]); n1 ^= f(n2 + _key[5]); n2 ^= f(n1 + _key[6]); n1 ^= f(n2 + _key[7]);
		n2 ^= f(n1 + _key[0]); n1 ^= f(n2 + _key[1]); n2 ^= f(n1 + _key[2]); n1 ^= f(n2 + _key[3]);
		n2 ^= f(n1 + _key[4]); n1 ^= f(n2 + _key[5]); n2 ^= f(n1 + _key[6]); n1 ^= f(n2 + _key[7]);
		// The first 24 rounds take key words 0 to 7 three times; these last 8 rounds take them in
		// reverse, 7 down to 0.
		n2 ^= f(n1 + _key[7]); n1 ^= f(n2 + _key[6]); n2 ^= f(n1 + _key[5]); n1 ^= f(n2 + _key[4]);
		n2 ^= f(n1 + _key[3]); n1 ^= f(n2 + _key[2]); n2 ^= f(n1 + _key[1]); n1 ^= f(n2 + _key[0]);

		// The halves are written back swapped, so Out[0] holds the half the last round changed.
		Out[0] = n2;
		Out[1] = n1;
	}
}
