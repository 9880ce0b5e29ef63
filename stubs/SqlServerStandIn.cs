// Part of the stand-in for SQL Server: listens on 127.0.0.1:port and speaks enough TDS 7.4 (unencrypted) for
// System.Data.SqlClient: prelogin, login, SQL batches, RPC (sp_executesql and stored procedures), transactions,
// attention and bulk load. The SQL runs on SQLite, one in-memory database per catalog (see Catalog.cs).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace CydeDex.Stubs
{
    /// <summary>
    /// SQL Server stand-in: a TDS listener whose catalogs are SQLite databases made from schema.sql.
    /// </summary>
    public class SqlServerStandIn
    {
        private readonly int _port;
        private readonly ConcurrentDictionary<string, Lazy<Catalog>> _catalogs =
            new ConcurrentDictionary<string, Lazy<Catalog>>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<TcpClient, bool> _clients = new ConcurrentDictionary<TcpClient, bool>();
        private TcpListener _listener;

        static SqlServerStandIn()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public SqlServerStandIn(int port)
        {
            _port = port;
        }

        /// <summary>Listens on 127.0.0.1:port; connections are served on background threads.</summary>
        public void Start()
        {
            _listener = new TcpListener(IPAddress.Loopback, _port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
            foreach (TcpClient client in _clients.Keys)
                client.Close();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                _clients[client] = true;
                new Thread(() =>
                {
                    new Session(this, client).Run();
                    _clients.TryRemove(client, out _);
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>The catalog of that name, created from schema.sql when first opened and kept for the process.</summary>
        internal Catalog GetCatalog(string name)
        {
            return _catalogs.GetOrAdd(name, n => new Lazy<Catalog>(() => new Catalog())).Value;
        }
    }

    /// <summary>
    /// One client connection: each request message gets one response message.
    /// </summary>
    internal class Session
    {
        /// <summary>
        /// A request waits at most this long for the catalog gate and then fails with error 1222;
        /// SQL Server's default lock timeout waits without limit. The gate is one lock per catalog,
        /// so an open transaction holds back every other connection to that catalog, where SQL
        /// Server locks rows, pages or tables.
        /// </summary>
        private const int LockTimeoutMs = 25000;
        private static long _lastTransaction;
        private readonly SqlServerStandIn _server;
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;
        private int _packetSize = 4096;
        private Catalog _catalog;
        private byte[] _transaction;
        private string _bulkTable;

        public Session(SqlServerStandIn server, TcpClient client)
        {
            _server = server;
            _client = client;
            _stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                byte[] msg;
                while ((msg = ReadMessage(out byte type, out byte status)) != null)
                {
                    // With this reset-connection status bit, the stub only rolls back an open
                    // transaction; SQL Server's connection reset also restores the rest of the
                    // session state.
                    if ((status & 0x08) != 0 && _transaction != null)
                        EndTransaction(false);
                    var w = new TdsWriter();
                    switch (type)
                    {
                        case 0x12: Prelogin(w); break;
                        case 0x10: Login(msg, w); break;
                        case 0x01: Request(w, TdsWriter.DONE, () => Batch(msg, w)); break;
                        case 0x03: Request(w, TdsWriter.DONEPROC, () => Rpc(msg, w)); break;
                        case 0x0E: Request(w, TdsWriter.DONE, () => TransactionRequest(msg, w)); break;
                        case 0x07: Request(w, TdsWriter.DONE, () => BulkLoad(msg, w)); break;
                        case 0x06: w.Done(TdsWriter.DONE, TdsWriter.DoneAttention, 0, 0); break;
                        default: throw new NotSupportedException("TDS message type " + type);
                    }
                    Send(w.ToArray());
                }
            }
            catch (Exception)
            {
                // the client went away (or sent what the stand-in does not speak): drop the connection
            }
            finally
            {
                try
                {
                    if (_transaction != null)
                        EndTransaction(false);
                }
                catch (Exception)
                {
                    // the lock is released all the same
                }
                _client.Close();
            }
        }

        private byte[] ReadMessage(out byte type, out byte status)
        {
            var ms = new MemoryStream();
            var header = new byte[8];
            type = status = 0;
            for (bool first = true; ; first = false)
            {
                if (_stream.ReadAtLeast(header, 8, false) < 8)
                    return null;
                if (first)
                {
                    type = header[0];
                    status = header[1];
                }
                var body = new byte[(header[2] << 8 | header[3]) - 8];
                _stream.ReadExactly(body);
                ms.Write(body);
                if ((header[1] & 1) != 0)
                    return ms.ToArray();
            }
        }

        private void Send(byte[] payload)
        {
            int max = _packetSize - 8;
            byte id = 1;
            for (int off = 0; ; off += max)
            {
                int n = Math.Min(max, payload.Length - off);
                bool last = off + n >= payload.Length;
                var packet = new byte[n + 8];
                packet[0] = 4;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[6] = id++;
                Array.Copy(payload, off, packet, 8, n);
                _stream.Write(packet, 0, packet.Length);
                if (last)
                    return;
            }
        }

        /// <summary>VERSION 16.0, ENCRYPTION = ENCRYPT_NOT_SUP, INSTOPT, MARS off.</summary>
        private static void Prelogin(TdsWriter w)
        {
            w.Raw(new byte[] { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                16, 0, 0x10, 0, 0, 0, 0x02, 0, 0 });
        }

        /// <summary>Accepts any login; the database named in it (Initial Catalog) picks the catalog.</summary>
        private void Login(byte[] msg, TdsWriter w)
        {
            string db = Encoding.Unicode.GetString(msg, BitConverter.ToUInt16(msg, 68), BitConverter.ToUInt16(msg, 70) * 2);
            db = db == "" ? "master" : db;
            try
            {
                _catalog = _server.GetCatalog(db);
            }
            catch (Exception e)
            {
                w.Error(4060, "Cannot open database \"" + db + "\": " + e.Message);
                w.Done(TdsWriter.DONE, TdsWriter.DoneError, 0, 0);
                return;
            }
            // The stub takes whatever packet size the client asks for, unchecked; SQL Server keeps
            // network packet sizes between 512 and 32767 bytes.
            int size = (int)BitConverter.ToUInt32(msg, 8);
            w.EnvChange(1, db, "master");
            w.EnvChange(7, TdsWriter.Collation, new byte[0]);
            w.EnvChange(4, size.ToString(), _packetSize.ToString());
            w.LoginAck();
            w.Done(TdsWriter.DONE, 0, 0, 0);
            _packetSize = size;
        }

        /// <summary>
        /// Runs a request under the catalog lock (held from BEGIN to COMMIT/ROLLBACK by a transaction); a failure
        /// goes back as ERROR plus DONE with the error bit. A client that sends its attention while waiting for the
        /// lock gets that answer at once; the main loop then acknowledges the attention.
        /// </summary>
        private void Request(TdsWriter w, byte doneToken, Action body)
        {
            bool locked = false;
            try
            {
                for (int waited = 0; _transaction == null && !locked; waited += 100)
                {
                    if (waited >= LockTimeoutMs)
                        throw new SqlServerError(1222, "Lock request time out period exceeded.");
                    // Any unread bytes from the client count as an attention here, whatever
                    // message they start; SQL Server only cancels on an actual attention message.
                    if (_client.Available > 0)
                        throw new SqlServerError(3980, "The request failed to run because the batch is aborted (attention).");
                    locked = _catalog.Gate.Wait(100);
                }
                body();
            }
            catch (Exception e)
            {
                // Exceptions that are not a SqlServerError all go back as number 50000, carrying
                // the .NET exception's message rather than a SQL Server error number.
                w.Error(e is SqlServerError s ? s.Number : 50000, e.Message);
                w.Done(doneToken, TdsWriter.DoneError, 0, 0);
            }
            finally
            {
                if (locked && _transaction == null)
                    _catalog.Gate.Release();
            }
        }

        private static Dictionary<string, object> NewVars() => new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        private static string TableName(string name)
        {
            name = name.Replace("[", "").Replace("]", "");
            return name.Substring(name.LastIndexOf('.') + 1);
        }

        private static void WriteResult(TdsWriter w, byte token, StatementResult res)
        {
            if (res.Columns != null)
            {
                w.ResultSet(res);
                w.Done(token, TdsWriter.DoneMore | TdsWriter.DoneCount, 0xC1, res.Rows.Count);
            }
            else
            {
                w.Done(token, TdsWriter.DoneMore | (res.CurCmd != 0 ? TdsWriter.DoneCount : 0), res.CurCmd, res.Affected);
            }
        }

        /// <summary>A SQL batch; SqlBulkCopy's metadata query and its "insert bulk" are answered here.</summary>
        private void Batch(byte[] msg, TdsWriter w)
        {
            var r = new TdsReader(msg, 0);
            r.SkipAllHeaders();
            string text = r.Unicode((msg.Length - r.Pos) / 2);
            Match meta = Regex.Match(text, @"SET FMTONLY ON select \* from (.+?) SET FMTONLY OFF", RegexOptions.IgnoreCase);
            Match bulk = Regex.Match(text, @"^\s*insert\s+bulk\s+(\S+)", RegexOptions.IgnoreCase);
            if (meta.Success)
            {
                foreach (StatementResult rs in _catalog.BulkMetadata(TableName(meta.Groups[1].Value), _transaction != null))
                    WriteResult(w, TdsWriter.DONE, rs);
            }
            else if (bulk.Success)
            {
                _bulkTable = TableName(bulk.Groups[1].Value);
            }
            else
            {
                _catalog.RunText(text, NewVars(), res => WriteResult(w, TdsWriter.DONE, res));
            }
            w.Done(TdsWriter.DONE, 0, 0, 0);
        }

        /// <summary>An RPC: sp_executesql (ProcID 10) or a procedure by name; output parameters come back as RETURNVALUEs.</summary>
        private void Rpc(byte[] msg, TdsWriter w)
        {
            var r = new TdsReader(msg, 0);
            r.SkipAllHeaders();
            int nameLength = r.UInt16();
            // A procedure given by ProcID is only recognised as 10 (sp_executesql); any other
            // ProcID, such as sp_prepare or sp_execute, becomes the name "?", while SQL Server
            // serves all of them.
            string name = nameLength == 0xFFFF ? (r.UInt16() == 10 ? "sp_executesql" : "?") : r.Unicode(nameLength);
            r.UInt16();
            var parameters = new List<(string Name, bool Output, TdsType Type, object Value)>();
            while (!r.AtEnd)
            {
                string paramName = r.BVarChar();
                byte status = r.Byte();
                TdsType type = r.TypeInfo();
                parameters.Add((paramName, (status & 1) != 0, type, r.Value(type)));
            }
            Dictionary<string, object> vars = NewVars();
            foreach (var p in parameters)
                vars[p.Name.TrimStart('@')] = p.Value;
            if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                _catalog.RunText((string)parameters[0].Value, vars, res => WriteResult(w, TdsWriter.DONEINPROC, res));
            else
                Procedures.Run(_catalog, name, vars, res => WriteResult(w, TdsWriter.DONEINPROC, res));
            var outputs = new TdsWriter();
            // The return status is always 0; SQL Server sends the value the procedure returned.
            outputs.ReturnStatus(0);
            for (int i = 0; i < parameters.Count; i++)
            {
                object value = vars.GetValueOrDefault(parameters[i].Name.TrimStart('@'));
                if (parameters[i].Output)
                    outputs.ReturnValue(i, parameters[i].Name, OutputType(parameters[i].Type, value), value);
            }
            w.Raw(outputs.ToArray());
            w.Done(TdsWriter.DONEPROC, 0, 0, 0);
        }

        /// <summary>
        /// The type an output parameter comes back in: the client's for INTN and BITN, FLTN 8, DATETIMN 8, a DECIMAL
        /// with the client's precision and scale (or, sent without scale, the scale of its value), MONEY as
        /// DECIMAL(19,4), anything else as NVARCHAR (so text outside code page 1252 survives).
        /// </summary>
        private static TdsType OutputType(TdsType t, object value)
        {
            switch (t.Code)
            {
                case 0x26: case 0x68: return t;
                case 0x6D: return TdsType.Float;
                case 0x6F: return TdsType.DateTime;
                case 0x6E: return TdsType.Decimal(19, 4);
                case 0x6A: case 0x6C:
                    return TdsType.Decimal(t.Scale == 0 ? 38 : t.Precision,
                        t.Scale == 0 && value != null ? (decimal.GetBits(Values.ToDecimal(value))[3] >> 16) & 0xFF : t.Scale);
            }
            int bytes = t.IsUnicode ? t.Length : t.Length * 2;
            return new TdsType { Code = 0xE7, Length = !t.IsText || t.Length == 0xFFFF || bytes > 8000 ? 0xFFFF : bytes };
        }

        /// <summary>Transaction manager request: TM_BEGIN_XACT (5), TM_COMMIT_XACT (7), TM_ROLLBACK_XACT (8).</summary>
        private void TransactionRequest(byte[] msg, TdsWriter w)
        {
            var r = new TdsReader(msg, 0);
            r.SkipAllHeaders();
            int request = r.UInt16();
            if (request == 5)
            {
                _catalog.Execute("BEGIN");
                _transaction = BitConverter.GetBytes(Interlocked.Increment(ref _lastTransaction));
                w.EnvChange(8, _transaction, new byte[0]);
            }
            else if ((request == 7 || request == 8) && _transaction != null)
            {
                byte[] old = _transaction;
                EndTransaction(request == 7);
                w.EnvChange(request == 7 ? 9 : 10, new byte[0], old);
            }
            else if (request != 7 && request != 8)
            {
                throw new SqlServerError(50000, "Transaction manager request " + request + " is not supported.");
            }
            w.Done(TdsWriter.DONE, 0, 0, 0);
        }

        private void EndTransaction(bool commit)
        {
            try
            {
                _catalog.Execute(commit ? "COMMIT" : "ROLLBACK");
            }
            finally
            {
                _transaction = null;
                _catalog.Gate.Release();
            }
        }

        /// <summary>
        /// BulkLoadBCP: COLMETADATA, ROWs and DONE, inserted into the table of the last "insert bulk" (SqlBulkCopy
        /// leaves identity columns out itself, as the metadata marks them).
        /// </summary>
        private void BulkLoad(byte[] msg, TdsWriter w)
        {
            var r = new TdsReader(msg, 0);
            var names = new List<string>();
            var types = new List<TdsType>();
            var rows = new List<object[]>();
            for (byte token = r.Byte(); token == 0x81 || token == 0xD1; token = r.Byte())
            {
                if (token == 0xD1)
                {
                    rows.Add(types.Select(t => r.Value(t)).ToArray());
                    continue;
                }
                for (int n = r.UInt16(); n > 0; n--)
                {
                    r.UInt32();
                    r.UInt16();
                    types.Add(r.TypeInfo());
                    names.Add(r.BVarChar());
                }
            }
            string insert = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", _bulkTable,
                string.Join(",", names.Select(n => "[" + n + "]")), string.Join(",", names.Select((n, i) => "@p" + i)));
            foreach (object[] row in rows)
                _catalog.Run(insert, Enumerable.Range(0, row.Length).ToDictionary(i => "p" + i, i => row[i]));
            w.Done(TdsWriter.DONE, TdsWriter.DoneCount, 0, rows.Count);
        }
    }
}
