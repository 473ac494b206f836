/*
 * Reads a stream laid out as two flag bytes, a length-prefixed header masked with four XOR bytes,
 * then a body, and returns the body as a MemoryStream rewound to position zero. The unmasked
 * header supplies the AES IV and key. The body is AES-decrypted when the encrypted flag is set and
 * gzip-decompressed when the compressed flag is set, with decryption applied first.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

internal class StreamDecryptor
{
    public static MemoryStream DecryptToStream(Stream input)
    {
        BinaryReader reader = new BinaryReader(input);
        Aes aes = Aes.Create();
        bool isEncrypted = reader.ReadBoolean();
        bool isCompressed = reader.ReadBoolean();
        // ReadUInt16 caps the header at 65535 bytes.
        int headerLength = reader.ReadUInt16();
        byte[] header = new byte[headerLength];
        reader.Read(header, 0, headerLength);
        byte[] mask = new byte[4];
        reader.Read(mask, 0, 4);

        // Each header byte is XORed with mask[index % 4], so the four mask bytes repeat; for
        // example, header byte 5 uses mask[1].
        for (int index = 0; index < headerLength; index++)
            header[index] = (byte)(header[index] ^ mask[index % 4]);

        BinaryReader headerReader = new BinaryReader(new MemoryStream(header, false));
        // The leading string and flag are read only to move past them, and their values are
        // discarded.
        headerReader.ReadString();
        headerReader.ReadBoolean();

        // The IV and the key are each a one-byte length followed by that many bytes, so each is at
        // most 255 bytes; a length AES does not accept makes the setter throw.
        int ivLength = headerReader.ReadByte();
        byte[] iv = new byte[ivLength];
        headerReader.Read(iv, 0, ivLength);
        aes.IV = iv;

        int keyLength = headerReader.ReadByte();
        byte[] key = new byte[keyLength];
        headerReader.Read(key, 0, keyLength);
        aes.Key = key;

        MemoryStream result = new MemoryStream();

        if (isEncrypted)
        {
            // The CryptoStream reads from input just past the mask, where the body starts, because
            // the header was already consumed.
            CryptoStream cryptoStream = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read);
            try
            {
                // When both flags are set, gzip wraps the decrypted stream, so the body must have
                // been compressed before it was encrypted.
                if (isCompressed)
                    Decompress(cryptoStream, result);
                else
                    CopyStream(cryptoStream, result);
            }
            finally
            {
                if (cryptoStream != null)
                    ((IDisposable)cryptoStream).Dispose();
            }
        }
        else if (isCompressed)
        {
            Decompress(input, result);
        }
        else
        {
            CopyStream(input, result);
        }

        result.Position = 0L;
        return result;
    }

    private static void Decompress(Stream source, Stream destination)
    {
        // leaveOpen keeps the source open after the GZipStream is disposed, so the caller keeps
        // control of the source.
        using (var gzip = new GZipStream(source, CompressionMode.Decompress, leaveOpen: true))
            CopyStream(gzip, destination);
    }

    private static void CopyStream(Stream source, Stream destination)
    {
        // Copies in 4096-byte chunks until Read returns 0 at end of stream.
        byte[] buffer = new byte[4096];
        int read;
        while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
            destination.Write(buffer, 0, read);
    }
}
