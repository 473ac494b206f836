/*
 * Turns a stream in a custom layout into a MemoryStream that is rewound to the start. The layout
 * is two flag booleans, a UInt16-length header XORed with a four-byte pad, then a payload. The
 * payload may be AES-decrypted with the header's IV and key, gzip-decompressed, or both.
 * DecryptStream parses this layout, and Decompress and Copy move the payload bytes.
 */
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

internal class DecryptionHelper {
	public static MemoryStream DecryptStream(Stream fileStream)
	{
		MemoryStream memoryStream = new MemoryStream();
		var binaryReader = new BinaryReader(fileStream);
		
		var encryptionSupported = binaryReader.ReadBoolean();
		var compressed = binaryReader.ReadBoolean();
		// ReadUInt16 is little-endian, so bytes 0x10 0x00 give a header of 16 bytes.
		int headerLength = binaryReader.ReadUInt16();

		byte[] headerBytes = new byte[headerLength];
		binaryReader.Read(headerBytes, 0, headerLength);

		byte[] xorpad = new byte[4];
		binaryReader.Read(xorpad, 0, 4);
		
		using (Aes aes = Aes.Create()) {
			for (int i = 0; i < headerLength; i++) {
				// Byte i is XORed with pad byte i mod 4, so header byte 5 uses xorpad[1].
				headerBytes[i] = (byte)(headerBytes[i] ^ xorpad[i % 4]);
			}

			// Read header
			using (var headerReader = new BinaryReader(new MemoryStream(headerBytes, writable: false))) {
				// The leading string and boolean are read only to reach the IV and key fields.
				headerReader.ReadString();
				headerReader.ReadBoolean();

				var ivLength = headerReader.ReadByte();
				byte[] iv = new byte[ivLength];
				headerReader.Read(iv, 0, ivLength);
				
				// Aes throws here unless the IV is 16 bytes, and on the key below unless it is 16,
				// 24 or 32 bytes.
				aes.IV = iv;

				var keyLength = headerReader.ReadByte();
				byte[] key = new byte[keyLength];
				headerReader.Read(key, 0, keyLength);

				aes.Key = key;
			}

			// When this flag is false, the key is still parsed, but the payload is read as plain
			// bytes.
			if (encryptionSupported)
			{
				using (CryptoStream cryptoStream = new CryptoStream(fileStream, aes.CreateDecryptor(), CryptoStreamMode.Read))
				{
					if (compressed)
					{
						Decompress(cryptoStream, memoryStream);
					}
					else
					{
						Copy(cryptoStream, memoryStream);
					}
				}
			}
			else
			{
				if (compressed)
				{
					Decompress(fileStream, memoryStream);
				}
				else
				{
					Copy(fileStream, memoryStream);
				}
			}

			// The stream is rewound so the caller reads from the start, and the caller must
			// dispose it.
			memoryStream.Position = 0;
		}

		return memoryStream;
	}

	private static void Decompress(Stream input, Stream output) {
		// With leaveOpen set, disposing the GZipStream does not dispose the input, whose own owner
		// handles that.
		using (var gzip = new GZipStream(input, CompressionMode.Decompress, leaveOpen: true)) {
			Copy(gzip, output);
		}
	}

	private static void Copy(Stream input, Stream output) {
		byte[] buffer = new byte[4096];
		int read;
		// The loop repeats until Read returns 0, so short reads are handled.
		while ((read = input.Read(buffer, 0, buffer.Length)) > 0) {
			output.Write(buffer, 0, read);
		}
	}
}
