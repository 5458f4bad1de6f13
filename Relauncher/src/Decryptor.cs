/// <summary>
/// Decrypts data in place and returns the same array. Each byte is XORed with key[1], with the
/// previous encrypted byte plus 3, and with one byte of a linear congruential stream seeded from
/// key[0], key[2] and the data length, so key needs at least three bytes.
/// </summary>
internal static class Decryptor
{
    public static byte[] Decrypt(byte[] key, byte[] data)
{
    byte salt = key[1];
    int length = data.Length;
    byte previous = (byte) (length + 11 ^ (int) salt + 7);
    uint seed = ((uint) key[0] | (uint) key[2] << 8) + ((uint) previous << 3);
    ushort stream = 0;
    for (int index = 0; index < length; ++index)
    {
      if ((index & 1) == 0)
      {
        seed = unchecked(seed * 214013U + 2531011U);
        stream = (ushort) (seed >> 16);
      }
      byte mask = (byte) stream;
      stream >>= 8;
      byte current = data[index];
      data[index] = (byte) ((uint) current ^ (uint) salt ^ ((uint) previous + 3U) ^ (uint) mask);
      previous = current;
    }
    return data;
}
}
