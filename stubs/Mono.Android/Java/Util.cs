// Stand-in for Mono.Android's Java.Util and Java.Nio: UUID and the ByteBuffer reads that are called.
using System;

namespace Java.IO
{
    public interface ISerializable : Android.Runtime.IJavaObject
    {
    }
}

namespace Java.Util
{
    public sealed partial class Locale : Java.Lang.Object, Java.IO.ISerializable
    {
        readonly System.Globalization.CultureInfo _culture;

        Locale(System.Globalization.CultureInfo culture)
        {
            _culture = culture;
        }

        /// <summary>
        /// The device's locale: the process culture, or en-US (Android's own default) where the
        /// process has none (the invariant culture).
        /// </summary>
        public static Locale Default => new Locale(System.Globalization.CultureInfo.CurrentCulture.Name.Length > 0
            ? System.Globalization.CultureInfo.CurrentCulture
            : new System.Globalization.CultureInfo("en-US"));

        public override string ToString() => _culture.Name.Replace('-', '_');
    }

    /// <summary>java.util.UUID over a Guid (same text form).</summary>
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid _value;

        UUID(Guid value)
        {
            _value = value;
        }

        /// <summary>
        /// Bad text throws FormatException here, through Guid.Parse, unlike Java, which throws
        /// IllegalArgumentException; Guid.Parse also accepts braced or unhyphenated text, which
        /// Java rejects.
        /// </summary>
        public static UUID FromString(string name) => new UUID(Guid.Parse(name));

        public override string ToString() => _value.ToString("D");

        public override bool Equals(object obj) => obj is UUID other && other._value == _value;

        public override int GetHashCode() => _value.GetHashCode();
    }
}

namespace Java.Nio
{
    public sealed class ByteOrder : Java.Lang.Object
    {
        public static ByteOrder BigEndian { get; } = new ByteOrder();
        public static ByteOrder LittleEndian { get; } = new ByteOrder();
    }

    /// <summary>java.nio.ByteBuffer: a window on a byte array.</summary>
    public sealed class ByteBuffer : Java.Lang.Object
    {
        readonly byte[] _array;
        int _position;
        readonly int _limit;
        ByteOrder _order = ByteOrder.BigEndian;

        ByteBuffer(byte[] array, int offset, int length)
        {
            _array = array;
            _position = offset;
            _limit = offset + length;
        }

        public static ByteBuffer Wrap(byte[] array, int offset, int length)
        {
            if (offset < 0 || length < 0 || offset + length > array.Length)
                throw new Java.Lang.IndexOutOfBoundsException($"offset {offset}, length {length}, array {array.Length}");
            return new ByteBuffer(array, offset, length);
        }

        public ByteBuffer Order(ByteOrder order)
        {
            _order = order;
            return this;
        }

        public int Remaining() => _limit - _position;

        public ByteBuffer Get(byte[] dst)
        {
            // When too few bytes remain, this stub throws a plain Java.Lang.Exception whose
            // message names BufferUnderflowException, unlike Java, which throws
            // java.nio.BufferUnderflowException itself.
            if (dst.Length > Remaining())
                throw new Java.Lang.Exception("BufferUnderflowException");
            Array.Copy(_array, _position, dst, 0, dst.Length);
            _position += dst.Length;
            return this;
        }
    }
}
