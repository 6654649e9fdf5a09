/*
 * Lets LiteCore use a .NET RSA key as an external key pair. The constructor pins the instance with
 * a GCHandle and passes that handle's pointer, with a static table of callback pointers, to
 * c4keypair_fromExternal. Native code later calls the static callbacks with that pointer. They
 * rebuild the handle, check that it is still allocated, forward to the instance method, and turn
 * any exception into a logged false. Public key bytes are DER-encoded by hand. Signing either
 * hashes-and-signs through SignHash or makes a raw PKCS#1 v1.5 signature. Freeing the handle ends
 * the key's usable life.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

using Microsoft.Win32.SafeHandles;

using Couchbase.Lite.Internal.Logging;
using LiteCore;
using LiteCore.Interop;
using BCrypt = System.Security.Cryptography;

namespace Couchbase.Lite.P2P
{
    /// <summary>
    /// Adds a raw RSA sign operation on RSACng that calls NCrypt directly. With PKCS#1 padding and
    /// a null algorithm id, no digest identifier is added, so the input bytes are padded and signed
    /// exactly as given.
    /// </summary>
    internal static class RSACngExtensions
    {
        #region Structs

        // NOTE: This is internal to netstandard 2.0 code, so it is okay to declare it here
        private struct BCRYPT_PKCS1_PADDING_INFO
        {
            /// <summary>
            /// Wide-string algorithm id for NCrypt PKCS#1 padding; RawSignature leaves it null.
            /// </summary>
            public unsafe ushort* pszAlgId;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Returns an NCrypt status code, where 0 is success; pcbResult receives the number of
        /// signature bytes written.
        /// </summary>
        [DllImport("Ncrypt.dll", SetLastError=true, EntryPoint="NCryptSignHash", ExactSpelling=true)]
        private static extern unsafe int NCryptSignHash(SafeNCryptKeyHandle hKey, BCRYPT_PKCS1_PADDING_INFO* padding,
            [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput,
            [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, ref int pcbResult, int dwFlags);

        #endregion

        public static unsafe byte[] RawSignature(this RSACng rsa, byte[] input)
        {
            var paddingInfo = new BCRYPT_PKCS1_PADDING_INFO
            {
                pszAlgId = null
            };
            
            // The signature is as long as the modulus, e.g. 2048 / 8 = 256 bytes for a 2048-bit
            // key.
            var output = new byte[rsa.KeySize / 8];
            var size = output.Length;
            int hr = NCryptSignHash(rsa.Key.Handle, &paddingInfo, input, input.Length, output, output.Length, ref size, 
                0x00000002); // NCRYPT_PAD_PKCS1_FLAG

            // Any nonzero status gives null instead of a signature.
            if (hr != 0) {
                return null;
            }
            
            return output;
        }
    }

    internal sealed class DotNetKeyPair
    {
        #region Constants

        private const string Tag = nameof(DotNetKeyPair);

        #endregion

        #region Variables

        /// <summary>
        /// These delegates are kept in static fields so they outlive the function pointers handed
        /// to native code; a collected delegate would leave native code calling freed thunks.
        /// </summary>
        private static readonly unsafe PublicKeyDataDelegate PublicKeyData = PublicKeyDataCallback;
        private static readonly unsafe DecryptDelegate Decrypt = DecryptCallback;
        private static readonly unsafe SignDelegate Sign = SignCallback;
        private static readonly unsafe FreeDelegate Free = FreeCallback;

        /// <summary>
        /// Built once in the static constructor from the four delegates above and shared by every
        /// key pair.
        /// </summary>
        private static readonly C4ExternalKeyCallbacks Callbacks;

        /// <summary>
        /// Maps LiteCore digest ids to .NET hash names for SignHash. SignatureDigestNoHash is
        /// deliberately absent because SignCallback handles it first; any other id not listed makes
        /// signing fail.
        /// </summary>
        private static readonly Dictionary<C4SignatureDigestAlgorithm, HashAlgorithmName> AlgoMap =
            new Dictionary<C4SignatureDigestAlgorithm, HashAlgorithmName>
            {
                [C4SignatureDigestAlgorithm.SignatureDigestSHA1] = HashAlgorithmName.SHA1,
                [C4SignatureDigestAlgorithm.SignatureDigestSHA256] = HashAlgorithmName.SHA256,
                [C4SignatureDigestAlgorithm.SignatureDigestSHA384] = HashAlgorithmName.SHA384,
                [C4SignatureDigestAlgorithm.SignatureDigestSHA512] = HashAlgorithmName.SHA512
            };

        private readonly RSA _rsa;
        /// <summary>
        /// Normal handle that keeps this object reachable while native code holds its pointer as
        /// the external key; FreeCallback releases it.
        /// </summary>
        private GCHandle _self;

        #endregion

        #region Properties

        public unsafe C4KeyPair* KeyPair { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// The handle is allocated before the native call because its pointer is the context
        /// LiteCore passes back to every callback.
        /// </summary>
        public unsafe DotNetKeyPair(RSA key)
        {
            _rsa = key;
            _self = GCHandle.Alloc(this, GCHandleType.Normal);
            KeyPair = (C4KeyPair*) LiteCoreBridge.Check(err =>
            {
                var alg = C4KeyPairAlgorithm.RSA;
                // Key size in bits, e.g. 2048, reported to LiteCore with the RSA algorithm.
                var bits = (ulong)key.KeySize;
                var ptr = GCHandle.ToIntPtr(_self);
                return Native.c4keypair_fromExternal(alg, bits, ptr.ToPointer(), Callbacks, err);
            });
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Releases the self handle from managed code, the same step the native free callback
        /// performs.
        /// </summary>
        public void Invalidate()
        {
            FreeCallback();
        }

        /// <summary>
        /// BigInteger reads little-endian two's complement, so the bytes are reversed and a 0x00 is
        /// appended when the top bit is set. Example: {0x80} becomes {0x80, 0x00}, which reads as
        /// 128, not -128. An empty array throws on the index check.
        /// </summary>
        public static BigInteger FromBigEndian(byte[] p)
        {
            p = p.Reverse().ToArray();
            if (p[p.Length - 1] > 0x7F) {
                Array.Resize(ref p, p.Length + 1);
                p[p.Length - 1] = 0;
            }

            return new BigInteger(p);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Converts each delegate to an unmanaged function pointer for the callback table passed to
        /// c4keypair_fromExternal.
        /// </summary>
        static DotNetKeyPair()
        {
            Callbacks = new C4ExternalKeyCallbacks
            {
                decrypt = Marshal.GetFunctionPointerForDelegate(Decrypt),
                free = Marshal.GetFunctionPointerForDelegate(Free),
                publicKeyData = Marshal.GetFunctionPointerForDelegate(PublicKeyData),
                sign = Marshal.GetFunctionPointerForDelegate(Sign)
            };
        }

        /// <summary>
        /// Cdecl signatures that must match what LiteCore invokes; nint lengths are native-sized.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate bool DecryptDelegate(void* externalKey, FLSlice input, void* output,
            nint outputMaxLen, nint* outputLen);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void FreeDelegate(void* externalKey);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate bool PublicKeyDataDelegate(void* externalKey, void* output, 
            nint outputMaxLen, nint* outputLen);
        
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate bool SignDelegate(void* externalKey, C4SignatureDigestAlgorithm digestAlgorithm,
            FLSlice inputData, void* outSignature);

        /// <summary>
        /// Static entry point for native decrypt calls. It resolves the instance from the context
        /// pointer and never lets an exception escape into native code.
        /// </summary>
        private static unsafe bool DecryptCallback(void* externalKey, FLSlice input, void* output,
            nint outputMaxLen, nint* outputLen)
        {
            var h = GCHandle.FromIntPtr(new IntPtr(externalKey));
            if (!h.IsAllocated) {
                WriteLog.To.Sync.E(Tag, "DecryptCallback called on already freed key!");
                return false;
            }

            try {
                return ((DotNetKeyPair) h.Target).DecryptCallback(input, output, outputMaxLen, outputLen);
            } catch (Exception e) {
                WriteLog.To.Sync.E(Tag, "Exception during DecryptCallback", e);
                return false;
            }
        }

        /// <summary>
        /// Decrypts with PKCS#1 v1.5 padding and fails without writing anything when the plaintext
        /// is longer than the space native code offered.
        /// </summary>
        private unsafe bool DecryptCallback(FLSlice input, void* output, IntPtr outputMaxLen, nint* outputLen)
        {
            var buffer = input.ToArrayFast();
            var decrypted = _rsa.Decrypt(buffer, RSAEncryptionPadding.Pkcs1);
            if (decrypted.Length > outputMaxLen.ToInt64()) {
                WriteLog.To.Sync.E(Tag, "Buffer was not long enough to receive decrypted data ({0} < {1})",
                    outputMaxLen.ToInt64(), buffer.Length);
                return false;
            }

            *outputLen = new IntPtr(decrypted.Length);
            Marshal.Copy(decrypted, 0, new IntPtr(output), decrypted.Length);
            return true;
        }

        /// <summary>
        /// Writes a DER INTEGER (tag 0x02) from big-endian bytes. Leading zero bytes are stripped,
        /// and a single 0x00 is prepended when the first remaining byte is at least 0x80, so the
        /// value stays positive. Example: exponent {0x01,0x00,0x01} becomes 02 03 01 00 01. A
        /// 256-byte modulus starting with 0xC3 gets length 257 and a 0x00 prefix.
        /// </summary>
        private static void EncodeIntegerBigEndian(BinaryWriter stream, byte[] value, bool forceUnsigned = true)
        {
            stream.Write((byte)0x02);
            var originalLeadingBytes = 0;
            for (int i = 0; i < value.Length; ++i) {
                if (value[i] != 0) {
                    break;
                }

                originalLeadingBytes++;
            }

            // An all-zero or empty input is encoded as 02 01 00.
            if (value.Length - originalLeadingBytes == 0) {
                // Zero, a special case that needs some handling
                EncodeLength(stream, 1);
                stream.Write((byte)0x00);
                return;
            }

            if (forceUnsigned && value[originalLeadingBytes] > 0x7F) {
                EncodeLength(stream, (value.Length - originalLeadingBytes) + 1);
                stream.Write((byte)0x00);
            } else {
                EncodeLength(stream, value.Length - originalLeadingBytes);
            }

            for (int i = originalLeadingBytes; i < value.Length; ++i) {
                stream.Write(value[i]);
            }
        }

        /// <summary>
        /// Writes a DER length. Values under 128 take one byte. Larger ones take 0x80 OR'd with the
        /// byte count, then the length in big-endian order. Example: 257 becomes 82 01 01.
        /// </summary>
        private static void EncodeLength(BinaryWriter stream, int length)
        {
            if (length < 0) {
                throw new ArgumentOutOfRangeException("length", "Length must be non-negative");
            }

            if (length < 0x80) {
                stream.Write((byte)length);
                return;
            }

            var value = length;
            var lessLength = 0;

            // Counts how many bytes the length needs, e.g. 257 takes 2.
            while (value > 0) {
                value >>= 8;
                lessLength++;
            }

            stream.Write((byte)(lessLength | 0x80));

            for (int i = lessLength - 1; i >= 0; --i) {
                stream.Write((byte)((length >> 8 * i) & 0xff));
            }
        }

        /// <summary>
        /// Called by LiteCore when it releases the external key; it frees the self handle so the
        /// instance can be collected.
        /// </summary>
        private static unsafe void FreeCallback(void* externalKey)
        {
            var h = GCHandle.FromIntPtr(new IntPtr(externalKey));
            if (!h.IsAllocated) {
                WriteLog.To.Sync.E(Tag, "Free called on already freed key!");
                return;
            }

            ((DotNetKeyPair) h.Target).FreeCallback();
        }

        private void FreeCallback()
        {
            _self.Free();
        }

        private static unsafe bool PublicKeyDataCallback(void* externalKey, void* output, nint outputMaxLen, 
            nint* outputLen)
        {
            var h = GCHandle.FromIntPtr(new IntPtr(externalKey));
            if (!h.IsAllocated) {
                WriteLog.To.Sync.E(Tag, "PublicKeyDataCallback called on already freed key!");
                return false;
            }

            try {
                return ((DotNetKeyPair) h.Target).PublicDataKeyCallback(output, outputMaxLen, outputLen);
            } catch (Exception e) {
                WriteLog.To.Sync.E(Tag, "Exception during PublicDataKeyCallback", e);
                return false;
            }
        }

        /// <summary>
        /// For SignatureDigestNoHash, the input is signed as-is after PKCS#1 padding. Otherwise the
        /// input is treated as a digest of the named algorithm, and SignHash adds the matching
        /// DigestInfo before padding.
        /// </summary>
        private unsafe bool SignCallback(C4SignatureDigestAlgorithm digestAlgorithm, FLSlice inputData, void* outSignature)
        {
            byte[] result;
            var buffer = inputData.ToArrayFast();
            if (digestAlgorithm == C4SignatureDigestAlgorithm.SignatureDigestNoHash) {
                // RSACng keys sign through NCrypt. Other RSA types fall back to manual modular
                // exponentiation, which needs the private exponent to be exportable.
                if (_rsa is BCrypt.RSACng cng) {
                    result = cng.RawSignature(buffer);
                } else {
                    result = RawSignature(buffer);
                }
            } else {
                HashAlgorithmName algorithmName;
                if (!AlgoMap.TryGetValue(digestAlgorithm, out algorithmName)) {
                    WriteLog.To.Sync.E(Tag, "Unsupported hash algorithm: {0}", digestAlgorithm);
                    return false;
                }

                result = _rsa.SignHash(buffer, algorithmName, RSASignaturePadding.Pkcs1);
            }

            // The native buffer is expected to hold a full signature, one modulus length of bytes.
            Marshal.Copy(result, 0, new IntPtr(outSignature), result.Length);
            return true;
        }

        /// <summary>
        /// Builds a PKCS#1 v1.5 type-1 block as long as the key: 00 01, then FF fill, then 00, then
        /// the input. Example: with a 256-byte key and 51-byte input, byte 204 is the 00 separator
        /// and bytes 205 to 255 hold the input.
        /// </summary>
        private byte[] RawSignature(byte[] input)
        {
            // Leading 0 to force uint, PKCS v1.5 padding, one more leading 0 for ASN.1, 
            // and DigestInfo for SHA256
            var paddedData = Enumerable.Repeat((byte) 0xff, _rsa.KeySize / 8).ToArray();
            paddedData[0] = 0x00;
            paddedData[1] = 0x01;
            paddedData[paddedData.Length - input.Length - 1] = 0;

            Array.Copy(input, 0, paddedData, paddedData.Length - input.Length, input.Length);
            var pg = _rsa.ExportParameters(true);

            // Reversed to little-endian so the leading 0x00 becomes the top byte and BigInteger
            // reads the block as positive.
            Array.Reverse(paddedData);
            var message = new BigInteger(paddedData);
            var d = FromBigEndian(pg.D);
            var modulus = FromBigEndian(pg.Modulus);

            // Computes message^d mod n, the raw RSA private-key operation.
            var signature = BigInteger.ModPow(message, d, modulus);
            var result = signature.ToByteArray();

            // ToByteArray can add a sign byte or return fewer bytes than the key length; a shorter
            // result is left-padded with zero bytes.
            if (result.Length == paddedData.Length + 1) {
                // There is an extra 0 byte, remove it
                result = result.Take(paddedData.Length).Reverse().ToArray();
            } else {
                // Back to big-endian. A signature whose top bytes happen to be zero comes out
                // short, e.g. 255 bytes, and is left-padded to 256.
                Array.Reverse(result);
                if (result.Length < paddedData.Length) {
                    var padded = new byte[paddedData.Length];
                    Array.Copy(result, 0, padded, padded.Length - result.Length, result.Length);
                    result = padded;
                }
            }

            return result;
        }

        private static unsafe bool SignCallback(void* externalKey, C4SignatureDigestAlgorithm digestAlgorithm,
            FLSlice inputData, void* outSignature)
        {
            var h = GCHandle.FromIntPtr(new IntPtr(externalKey));
            if (!h.IsAllocated) {
                WriteLog.To.Sync.E(Tag, "SignCallback called on already freed key!");
                return false;
            }

            try {
                return ((DotNetKeyPair) h.Target).SignCallback(digestAlgorithm, inputData, outSignature);
            } catch (Exception e) {
                WriteLog.To.Sync.E(Tag, "Exception during SignCallback", e);
                return false;
            }
        }

        /// <summary>
        /// Encodes the public key as a DER SubjectPublicKeyInfo: SEQUENCE { SEQUENCE { OID
        /// rsaEncryption, NULL }, BIT STRING { SEQUENCE { modulus, exponent } } }. Nested streams
        /// are filled from the inside out because each DER length must be known before its content
        /// is written.
        /// </summary>
        private unsafe bool PublicDataKeyCallback(void* output, IntPtr outputMaxLen, nint* outputLen)
        {
            var pg = _rsa.ExportParameters(false);
            using (var stream = new MemoryStream()) {
                var writer = new BinaryWriter(stream);
                writer.Write((byte) 0x30);
                using (var innerStream = new MemoryStream()) {
                    var innerWriter = new BinaryWriter(innerStream);

                    innerWriter.Write((byte) 0x30);
                    // 13 is the algorithm SEQUENCE content: the OID's 2 header bytes plus 9 value
                    // bytes, then 2 bytes for NULL.
                    EncodeLength(innerWriter, 13);
                    innerWriter.Write((byte)0x06);
                    byte[] rsaEncryption = {0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x01};
                    EncodeLength(innerWriter, rsaEncryption.Length);
                    innerWriter.Write(rsaEncryption);

                    innerWriter.Write((byte)0x05);
                    EncodeLength(innerWriter, 0);

                    innerWriter.Write((byte) 0x03);
                    using (var bitStringStream = new MemoryStream()) {
                        var bitStringWriter = new BinaryWriter(bitStringStream);

                        // BIT STRING's leading count of unused bits, always 0 here, followed by
                        // the SEQUENCE tag of the key itself.
                        bitStringWriter.Write((byte) 0x00);
                        bitStringWriter.Write((byte) 0x30);

                        using (var itemsStream = new MemoryStream()) {
                            var itemsWriter = new BinaryWriter(itemsStream);

                            EncodeIntegerBigEndian(itemsWriter, pg.Modulus);
                            EncodeIntegerBigEndian(itemsWriter, pg.Exponent);

                            var itemsLength = (int)itemsStream.Length;
                            EncodeLength(bitStringWriter, itemsLength);
                            // GetBuffer can return more bytes than were written, so only the
                            // stream's Length is copied.
                            bitStringWriter.Write(itemsStream.GetBuffer(), 0, itemsLength);
                        }

                        var bitStringLength = (int)bitStringStream.Length;
                        EncodeLength(innerWriter, bitStringLength);
                        innerWriter.Write(bitStringStream.GetBuffer(), 0, bitStringLength);
                    }
                    
                    var length = (int)innerStream.Length;
                    EncodeLength(writer, length);
                    writer.Write(innerStream.GetBuffer(), 0, length);
                }

                // Fails without writing when the encoded key is larger than the native buffer.
                if (stream.Length > outputMaxLen.ToInt64()) {
                    WriteLog.To.Sync.E(Tag, "Buffer was not long enough to receive PK data ({0} < {1})",
                        outputMaxLen.ToInt64(), stream.Length);
                    return false;
                }

                *outputLen = (IntPtr)stream.Length;
                Marshal.Copy(stream.GetBuffer(), 0, new IntPtr(output), (int)stream.Length);
            }

            return true;
        }

        #endregion
    }
}
