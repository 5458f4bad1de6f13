/*
 * Turns integer tokens into strings stored in an embedded resource. The token gives a record
 * offset; the record holds an optional key and a header whose top bits are flags and whose rest is
 * a length. The bytes are decrypted by Decryptor, may be XORed with the assembly's public key
 * token and may be decompressed, then are decoded as one-byte or UTF-16 text. Values computed from
 * a stack-trace check gate the decoding; a mismatch yields a hex string instead. Results are
 * cached under a lock, and after 40 entries the resource is released.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

internal static class StringResolver
{
    /// <summary>
    /// Capacity 40 matches the count at which the reader and keys are released.
    /// </summary>
    private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(40);
    private static BinaryReader reader;
    private static byte[] szKey;
    private static short wKeyLen;
    private static int hash;
    private static byte[] tKey;
    private static int sKey;
    /// <summary>
    /// Kept out of line so this method keeps its own stack frame and the frame skip below lands on
    /// the direct caller.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetString(int token)
    {
        string text;
        lock (cache)
        {
            int position;
            byte[] key;
            int header;
            while (true)
            {
                // The loop repeats only when a record's header is -2, which replaces token with
                // one read from that record.
                if (cache.TryGetValue(token, out text))
                {
                    return text;
                }
                // Runs on the first call and again after the reader has been released.
                if (reader == null)
                {
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    hash = 1610370;
                    Stream manifestResourceStream = executingAssembly.GetManifestResourceStream("\u2000\u2003\u2009\u2003\u2002\u2000\u2005\u2005\u2008\u2008\u2000\u200B\u2001\u2004");
                    int frameIndex = 1;
                    // Skipping one frame drops GetString itself, so frame 0 is the caller; hash
                    // gets different XORs depending on whether a frame and a declaring type were
                    // found.
                    StackTrace stackTrace = new StackTrace(frameIndex, false);
                    hash ^= 6470 | frameIndex;
                    frameIndex--;
                    StackFrame frame = stackTrace.GetFrame(frameIndex);
                    MethodBase methodBase = frame == null ? null : frame.GetMethod();
                    hash ^= frameIndex + 128;
                    Type type = methodBase == null ? null : methodBase.DeclaringType;
                    if (frame == null)
                    {
                        hash ^= 219315;
                    }
                    bool unusualCaller = type == typeof(RuntimeMethodHandle);
                    hash ^= 160;
                    if (!unusualCaller)
                    {
                        unusualCaller = type == null;
                        if (unusualCaller)
                        {
                            hash ^= 219283;
                        }
                    }
                    if (unusualCaller == (stackTrace != null))
                    {
                        hash ^= 32;
                    }
                    hash ^= 6502 | frameIndex + 1;
                    reader = new BinaryReader(manifestResourceStream);
                    // A nonzero value is the length of one key shared by all records; zero means
                    // the next value gives the key length, with -1 meaning each record stores its
                    // own.
                    short fixedKeyLength = (short)(reader.ReadInt16() ^ -17967);
                    if (fixedKeyLength == 0)
                    {
                        wKeyLen = (short)(reader.ReadInt16() ^ 3603);
                    }
                    else
                    {
                        szKey = reader.ReadBytes(fixedKeyLength);
                    }
                    AssemblyName assemblyName;
                    try
                    {
                        assemblyName = executingAssembly.GetName();
                    }
                    catch
                    {
                        assemblyName = new AssemblyName(executingAssembly.FullName);
                    }
                    // An empty token means the assembly is unsigned and is treated like null.
                    tKey = assemblyName.GetPublicKeyToken();
                    if (tKey != null && tKey.Length == 0)
                    {
                        tKey = null;
                    }
                    sKey = -89009087;
                    long stamp = KeyStamp.Get();
                    sKey ^= (int)stamp;
                    sKey ^= 950285643;
                    hash = hash & 268435314 ^ 6788;
                }
                // Each token maps to a fixed offset, so records can be read in any order.
                position = token ^ 718174657 ^ sKey;
                reader.BaseStream.Position = position;
                if (szKey != null)
                {
                    key = szKey;
                }
                else
                {
                    short keyLength = wKeyLen == -1 ? (short)(reader.ReadInt16() ^ -8666 ^ position) : wKeyLen;
                    if (keyLength == 0)
                    {
                        key = null;
                    }
                    else
                    {
                        key = reader.ReadBytes(keyLength);
                        for (int index = 0; index != key.Length; index++)
                        {
                            // Per-record key bytes are XORed with the bytes of sKey in turn, low
                            // byte first; index & 3 picks the byte.
                            key[index] ^= (byte)(sKey >> ((index & 3) << 3));
                        }
                    }
                }
                // Top three bits are flags and the lower 29 bits are the payload length.
                header = reader.ReadInt32() ^ position ^ 1908158083 ^ sKey;
                if (header != -2)
                {
                    break;
                }
                byte[] bytes = reader.ReadBytes(4);
                token = (bytes[2] | bytes[3] << 16 | bytes[0] << 8 | bytes[1] << 24) ^ -(1908158083 ^ sKey);
            }
            bool isAnsi = (header & int.MinValue) != 0;
            bool isCompressed = (header & 1073741824) != 0;
            bool isTransient = (header & 536870912) != 0;
            header &= 536870911;
            byte[] decrypted = Decryptor.Decrypt(key, reader.ReadBytes(header));
            // Runs when the presence of tKey and the hash check disagree; each byte is XORed with
            // a public key token byte rotated left by 3, and index & 7 fits the 8-byte token.
            if ((tKey == null) != (hash == 1607814))
            {
                for (int index = 0; index < header; index++)
                {
                    byte b = tKey[index & 7];
                    b = (byte)(b << 3 | b >> 5);
                    decrypted[index] ^= b;
                }
            }
            int check = hash - 12;
            byte[] content;
            int contentLength;
            if (!isCompressed)
            {
                content = decrypted;
                contentLength = header;
            }
            else
            {
                // Compressed payloads start with the decompressed length in byte order 1, 0, 3, 2,
                // most significant first; data begins at offset 4.
                contentLength = decrypted[2] | decrypted[0] << 16 | decrypted[3] << 8 | decrypted[1] << 24;
                content = new byte[contentLength];
                Decompress(decrypted, 4, content);
            }
            // The one-byte path maps each byte straight to a char; the other decodes little-endian
            // UTF-16.
            if (isAnsi && check == 1607802)
            {
                char[] chars = new char[contentLength];
                for (int index = 0; index < contentLength; index++)
                {
                    chars[index] = (char)content[index];
                }
                text = new string(chars);
            }
            else
            {
                text = System.Text.Encoding.Unicode.GetString(content, 0, content.Length);
            }
            // + binds tighter than <<, so this adds (127 + (check & 3)) << 5. For check 1607802:
            // check & 3 is 2, 129 << 5 is 4128, and the sum is 1611930, the value tested next.
            check += 127 + (check & 3) << 5;
            if (check != 1611930)
            {
                text = ((token + header) ^ 936568 ^ (check & 1293)).ToString("X");
            }
            // Transient strings are neither cached nor interned and are decoded again on each
            // call.
            if (!isTransient)
            {
                text = string.Intern(text);
                cache.Add(token, text);
                // At 40 cached entries the reader and keys are dropped; a later uncached token
                // sets them up again from the resource.
                if (cache.Count == 40)
                {
                    reader.Close();
                    reader = null;
                    tKey = null;
                    szKey = null;
                }
            }
        }
        return text;
    }
    /// <summary>
    /// Each flag byte governs the next eight items. A set bit means a two-byte back reference: the
    /// count is the first byte's top six bits plus 3 (3 to 66), the distance is the low 10 bits (0
    /// to 1023). A clear bit copies one literal byte. Copying byte by byte lets a reference overlap
    /// its own output, e.g. distance 1 repeats the last byte. mask starts at 128 so the first shift
    /// reaches 256 and reads a flag byte at once; a reference before the start ends decompression
    /// early.
    /// </summary>
    private static void Decompress(byte[] source, int offset, byte[] target)
    {
        int written = 0;
        int flags = 0;
        int mask = 128;
        int length = target.Length;
        while (written < length)
        {
            if ((mask <<= 1) == 256)
            {
                mask = 1;
                flags = source[offset++];
            }
            if ((flags & mask) != 0)
            {
                int count = (source[offset] >> 2) + 3;
                int distance = (source[offset] << 8 | source[offset + 1]) & 1023;
                offset += 2;
                int from = written - distance;
                if (from < 0)
                {
                    return;
                }
                while (--count >= 0 && written < length)
                {
                    target[written++] = target[from++];
                }
            }
            else
            {
                target[written++] = source[offset++];
            }
        }
    }
}
