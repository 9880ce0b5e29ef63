// Part of the stand-in for SQL Server: the TDS 7.4 wire layer (TYPE_INFO, values, token writing).
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace CydeDex.Stubs
{
    /// <summary>
    /// A TDS TYPE_INFO: type code, maximum length, precision and scale.
    /// </summary>
    internal class TdsType
    {
        public byte Code;
        public int Length;
        public byte Precision;
        public byte Scale;

        public static readonly TdsType Int = new TdsType { Code = 0x26, Length = 4 };
        public static readonly TdsType BigInt = new TdsType { Code = 0x26, Length = 8 };
        public static readonly TdsType Bit = new TdsType { Code = 0x68, Length = 1 };
        public static readonly TdsType Float = new TdsType { Code = 0x6D, Length = 8 };
        public static readonly TdsType DateTime = new TdsType { Code = 0x6F, Length = 8 };
        public static readonly TdsType Text = new TdsType { Code = 0xE7, Length = 0xFFFF };

        public static TdsType Decimal(int precision, int scale)
        {
            return new TdsType { Code = 0x6A, Length = 17, Precision = (byte)precision, Scale = (byte)scale };
        }

        /// <summary>NVARCHAR, VARCHAR, NCHAR, CHAR.</summary>
        public bool IsText => Code == 0xE7 || Code == 0xA7 || Code == 0xEF || Code == 0xAF;

        /// <summary>Types with a 2-byte length: the text types and VARBINARY/BINARY.</summary>
        public bool IsShortLen => IsText || Code == 0xA5 || Code == 0xAD;

        /// <summary>(MAX) types, whose values go as partially length-prefixed chunks.</summary>
        public bool IsPlp => IsShortLen && Length == 0xFFFF;

        public bool IsUnicode => Code == 0xE7 || Code == 0xEF;
    }

    /// <summary>
    /// Reads the little-endian fields, TYPE_INFOs and values of a client message.
    /// </summary>
    internal class TdsReader
    {
        private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);
        private readonly byte[] _data;
        public int Pos;

        public TdsReader(byte[] data, int pos)
        {
            _data = data;
            Pos = pos;
        }

        public bool AtEnd => Pos >= _data.Length;
        public byte Byte() => _data[Pos++];
        public ushort UInt16() { Pos += 2; return BitConverter.ToUInt16(_data, Pos - 2); }
        public uint UInt32() { Pos += 4; return BitConverter.ToUInt32(_data, Pos - 4); }
        public string Unicode(int chars) { Pos += chars * 2; return Encoding.Unicode.GetString(_data, Pos - chars * 2, chars * 2); }
        public string BVarChar() => Unicode(Byte());

        public byte[] Bytes(int n)
        {
            var b = new byte[n];
            Array.Copy(_data, Pos, b, 0, n);
            Pos += n;
            return b;
        }

        /// <summary>Skips the ALL_HEADERS block that starts batch, RPC and transaction requests.</summary>
        public void SkipAllHeaders() => Pos += (int)BitConverter.ToUInt32(_data, Pos);

        public TdsType TypeInfo()
        {
            var t = new TdsType { Code = Byte() };
            switch (t.Code)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    t.Length = Byte();
                    break;
                case 0x6A: case 0x6C:
                    t.Length = Byte(); t.Precision = Byte(); t.Scale = Byte();
                    break;
                case 0xE7: case 0xA7: case 0xEF: case 0xAF:
                    // The five collation bytes are skipped without being read, so the client's
                    // collation has no effect.
                    t.Length = UInt16(); Pos += 5;
                    break;
                case 0xA5: case 0xAD:
                    t.Length = UInt16();
                    break;
                default:
                    // Types such as DATE, TIME, DATETIME2, DATETIMEOFFSET, XML or table-valued
                    // parameters are refused here, though SQL Server accepts them.
                    throw new NotSupportedException("TDS type 0x" + t.Code.ToString("X2") + " is not supported by the stand-in.");
            }
            return t;
        }

        /// <summary>Reads a value as long, bool, double, decimal, DateTime, Guid, string, byte[] or null.</summary>
        public object Value(TdsType t)
        {
            if (t.IsShortLen)
            {
                byte[] raw = t.IsPlp ? Plp() : ShortLenBytes();
                if (raw == null)
                    return null;
                if (!t.IsText)
                    return raw;
                // Non-Unicode text is always decoded as code page 1252, whatever collation came
                // with it; SQL Server uses the code page of that collation.
                return (t.IsUnicode ? Encoding.Unicode : Encoding.GetEncoding(1252)).GetString(raw);
            }
            int len = Byte();
            if (len == 0)
                return null;
            int p = Pos;
            Pos += len;
            switch (t.Code)
            {
                case 0x26:
                    return len == 1 ? _data[p] : len == 2 ? BitConverter.ToInt16(_data, p) : len == 4 ? BitConverter.ToInt32(_data, p) : BitConverter.ToInt64(_data, p);
                case 0x68:
                    return _data[p] != 0;
                case 0x6D:
                    return len == 4 ? BitConverter.ToSingle(_data, p) : BitConverter.ToDouble(_data, p);
                case 0x6E:
                    long money = len == 4 ? BitConverter.ToInt32(_data, p) : ((long)BitConverter.ToInt32(_data, p) << 32) | BitConverter.ToUInt32(_data, p + 4);
                    return money / 10000m;
                case 0x6F:
                    return Epoch1900.AddDays(BitConverter.ToInt32(_data, p)).AddTicks(BitConverter.ToUInt32(_data, p + 4) * 100000L / 3);
                case 0x6A: case 0x6C:
                    var magnitude = new byte[16];
                    Array.Copy(_data, p + 1, magnitude, 0, len - 1);
                    return new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), _data[p] == 0, t.Scale);
                case 0x24:
                    return new Guid(new ReadOnlySpan<byte>(_data, p, 16));
            }
            throw new NotSupportedException("TDS type 0x" + t.Code.ToString("X2"));
        }

        private byte[] ShortLenBytes()
        {
            int n = UInt16();
            return n == 0xFFFF ? null : Bytes(n);
        }

        private byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(_data, Pos);
            Pos += 8;
            if (total == ulong.MaxValue)
                return null;
            var ms = new MemoryStream();
            for (uint chunk = UInt32(); chunk != 0; chunk = UInt32())
                ms.Write(Bytes((int)chunk));
            return ms.ToArray();
        }
    }

    /// <summary>
    /// Builds a server response: tokens and values, little-endian.
    /// </summary>
    internal class TdsWriter
    {
        /// <summary>SQL_Latin1_General_CP1_CI_AS, sent for every text column and parameter.</summary>
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
        public const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;

        private readonly MemoryStream _ms = new MemoryStream();

        public byte[] ToArray() => _ms.ToArray();
        public void Byte(int b) => _ms.WriteByte((byte)b);
        public void UInt16(int v) { Byte(v); Byte(v >> 8); }
        public void Int32(int v) => Raw(BitConverter.GetBytes(v));
        public void Int64(long v) => Raw(BitConverter.GetBytes(v));
        public void Raw(byte[] b) => _ms.Write(b, 0, b.Length);
        public void BVarChar(string s) { Byte(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { UInt16(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }

        /// <summary>Writes a token whose body is prefixed by its 2-byte length.</summary>
        private void Token(byte token, Action<TdsWriter> body)
        {
            var w = new TdsWriter();
            body(w);
            byte[] b = w.ToArray();
            Byte(token);
            UInt16(b.Length);
            Raw(b);
        }

        public void EnvChange(int type, string newValue, string oldValue)
        {
            Token(0xE3, w => { w.Byte(type); w.BVarChar(newValue); w.BVarChar(oldValue); });
        }

        public void EnvChange(int type, byte[] newValue, byte[] oldValue)
        {
            Token(0xE3, w => { w.Byte(type); w.Byte(newValue.Length); w.Raw(newValue); w.Byte(oldValue.Length); w.Raw(oldValue); });
        }

        /// <summary>LOGINACK for TDS 7.4 (bytes 74 00 00 04), program version 16.0.</summary>
        public void LoginAck()
        {
            Token(0xAD, w => { w.Byte(1); w.Raw(new byte[] { 0x74, 0, 0, 4 }); w.BVarChar("Microsoft SQL Server"); w.Raw(new byte[] { 16, 0, 0x10, 0 }); });
        }

        public void Error(int number, string message)
        {
            Token(0xAA, w => { w.Int32(number); w.Byte(1); w.Byte(16); w.UsVarChar(message); w.BVarChar("standin"); w.BVarChar(""); w.Int32(1); });
        }

        public void Done(byte token, int status, int curCmd, long count)
        {
            Byte(token);
            UInt16(status);
            UInt16(curCmd);
            Int64(count);
        }

        public void ReturnStatus(int value)
        {
            Byte(0x79);
            Int32(value);
        }

        public void ReturnValue(int ordinal, string name, TdsType type, object value)
        {
            Byte(0xAC);
            UInt16(ordinal);
            BVarChar(name);
            Byte(1);
            Int32(0);
            UInt16(1);
            TypeInfo(type);
            Value(type, value);
        }

        /// <summary>COLMETADATA and one ROW per row; built aside first so a failing value leaves no half token.</summary>
        public void ResultSet(StatementResult rs)
        {
            var w = new TdsWriter();
            w.Byte(0x81);
            w.UInt16(rs.Columns.Count);
            foreach (Column c in rs.Columns)
            {
                w.Int32(0);
                w.UInt16(c.Identity ? 0x11 : 0x01);
                w.TypeInfo(c.Type);
                w.BVarChar(c.Name);
            }
            foreach (object[] row in rs.Rows)
            {
                w.Byte(0xD1);
                for (int i = 0; i < row.Length; i++)
                    w.Value(rs.Columns[i].Type, row[i]);
            }
            Raw(w.ToArray());
        }

        /// <summary>TYPE_INFO of the types the stand-in sends: INTN, BITN, FLTN, DECIMALN, DATETIMN, NVARCHAR.</summary>
        public void TypeInfo(TdsType t)
        {
            Byte(t.Code);
            if (t.Code == 0x6A)
            {
                // DECIMALN always goes out with a 17-byte length, and Value always writes 16
                // magnitude bytes; SQL Server sizes decimals by precision (5, 9, 13 or 17 bytes).
                Byte(17);
                Byte(t.Precision);
                Byte(t.Scale);
            }
            else if (t.Code == 0xE7)
            {
                UInt16(t.Length);
                Raw(Collation);
            }
            else
            {
                Byte(t.Length);
            }
        }

        /// <summary>Writes a value (SQLite or .NET) in one of the types above, converting it as SQL Server would.</summary>
        public void Value(TdsType t, object v)
        {
            if (v == null || v is DBNull)
            {
                if (t.IsPlp)
                    Int64(-1);
                else if (t.IsText)
                    UInt16(0xFFFF);
                else
                    Byte(0);
                return;
            }
            switch (t.Code)
            {
                case 0x26:
                    Byte(t.Length);
                    // Only the low t.Length bytes of the 64-bit value are written, so a value
                    // outside the column's range wraps silently; SQL Server raises an arithmetic
                    // overflow error instead.
                    _ms.Write(BitConverter.GetBytes(Values.ToInt64(v)), 0, t.Length);
                    return;
                case 0x68:
                    Byte(1);
                    Byte(Values.ToBool(v) ? 1 : 0);
                    return;
                case 0x6D:
                    Byte(8);
                    Raw(BitConverter.GetBytes(Values.ToDouble(v)));
                    return;
                case 0x6A:
                    decimal d = Math.Round(Values.ToDecimal(v), t.Scale, MidpointRounding.AwayFromZero);
                    int[] bits = decimal.GetBits(d);
                    var m = new BigInteger((uint)bits[0]) | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[2]) << 64;
                    m *= BigInteger.Pow(10, t.Scale - ((bits[3] >> 16) & 0xFF));
                    var magnitude = new byte[16];
                    m.TryWriteBytes(magnitude, out _, true);
                    Byte(17);
                    Byte(d < 0 ? 0 : 1);
                    Raw(magnitude);
                    return;
                case 0x6F:
                    long units = (long)Math.Round((Values.ToDateTime(v) - new DateTime(1900, 1, 1)).Ticks * 3 / 100000.0);
                    long days = (long)Math.Floor(units / (300.0 * 86400));
                    Byte(8);
                    Int32((int)days);
                    Int32((int)(units - days * 300 * 86400));
                    return;
            }
            byte[] b = Encoding.Unicode.GetBytes(Values.ToText(v));
            if (!t.IsPlp)
            {
                UInt16(b.Length);
                Raw(b);
                return;
            }
            Int64(b.Length);
            if (b.Length > 0)
            {
                Int32(b.Length);
                Raw(b);
            }
            Int32(0);
        }
    }

    /// <summary>
    /// Conversions between SQLite/.NET values as SQL Server makes them; dates are stored as 'yyyy-MM-dd HH:mm:ss.fff'.
    /// </summary>
    internal static class Values
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static long ToInt64(object v)
        {
            if (v is string s)
                v = s.Trim() == "" ? 0m : decimal.Parse(s, NumberStyles.Float, Inv);
            return v is double || v is decimal ? (long)Math.Truncate(Convert.ToDecimal(v, Inv)) : Convert.ToInt64(v, Inv);
        }

        public static decimal ToDecimal(object v) => v is string s ? decimal.Parse(s, NumberStyles.Float, Inv) : Convert.ToDecimal(v, Inv);

        public static double ToDouble(object v) => Convert.ToDouble(v, Inv);

        public static bool ToBool(object v) => v is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(v, Inv);

        /// <summary>A DATETIME from a DateTime or text ('' is 1900-01-01, as SQL Server converts it).</summary>
        public static DateTime ToDateTime(object v)
        {
            return v is DateTime dt ? dt : v.ToString().Trim() == "" ? new DateTime(1900, 1, 1) : DateTime.Parse(v.ToString(), Inv);
        }

        public static string ToText(object v)
        {
            switch (v)
            {
                case string s: return s;
                case double d: return d.ToString("R", Inv);
                case DateTime dt: return dt.ToString(DateFormat, Inv);
                case bool b: return b ? "1" : "0";
                case Guid g: return g.ToString().ToUpperInvariant();
            }
            return Convert.ToString(v, Inv);
        }

        /// <summary>A client value as it is bound on SQLite: dates (and 'M/d/yyyy H:mm:ss' strings) in the stored form.</summary>
        public static object ToSqlite(object v)
        {
            switch (v)
            {
                case null: return DBNull.Value;
                case string s: return Sql.StoredDate(s) ?? s;
                case DateTime dt: return dt.ToString(DateFormat, Inv);
                case decimal m: return (double)m;
                case float f: return (double)f;
                case bool b: return b ? 1L : 0L;
                case Guid g: return ToText(g);
                case byte or short or int: return Convert.ToInt64(v, Inv);
            }
            return v;
        }
    }
}
