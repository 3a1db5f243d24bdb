// This program stands in for SQL Server (it cannot run here). This file is the TDS side: it listens on 127.0.0.1,
// answers PRELOGIN (no TLS) and LOGIN7, and serves SQL batches, RPC calls (sp_executesql and stored procedures by
// name) and transaction manager requests, sending each result column with its T-SQL type. The T-SQL subset is
// described at the top of TSqlEngine.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public sealed class TdsServer : IDisposable
    {
        readonly TcpListener listener;
        readonly string dataFile;
        readonly Catalog cat = new();
        readonly List<TcpClient> clients = new();
        volatile bool stopped;
        int spidCounter = 50;

        public int Port { get; }

        TdsServer(int port, string dataFile)
        {
            this.dataFile = Path.GetFullPath(dataFile);
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>Starts the stand-in on 127.0.0.1:port (0 = a free port). The schema scripts run only when dataFile is new.</summary>
        public static TdsServer Start(int port, string dataFile, params string[] schemaPaths)
        {
            var full = Path.GetFullPath(dataFile);
            bool isNew = !File.Exists(full);
            if (Path.GetDirectoryName(full) is string dir && dir.Length > 0) Directory.CreateDirectory(dir);
            if (isNew) { File.Delete(full + "-wal"); File.Delete(full + "-shm"); } // left over from a deleted data file
            var server = new TdsServer(port, full);
            try
            {
                using (var e = new Engine(full, server.cat))
                {
                    Engine.Exec(e.Db, "PRAGMA journal_mode = WAL");
                    Catalog.EnsureMeta(e.Db);
                    server.cat.Load(e.Db);
                    if (isNew) LoadSchema(e, schemaPaths ?? Array.Empty<string>());
                }
            }
            catch { server.listener.Stop(); throw; }
            var th = new Thread(server.AcceptLoop) { IsBackground = true, Name = "tds-accept" };
            th.Start();
            return server;
        }

        static void LoadSchema(Engine e, string[] paths)
        {
            var files = new List<string>();
            foreach (var p in paths)
            {
                if (Directory.Exists(p)) files.AddRange(Directory.GetFiles(p, "*.sql").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal));
                else if (File.Exists(p)) files.Add(p);
                else lock (Engine.LogGate) Console.Error.WriteLine("[SqlServerStandIn] schema path not found: " + p);
            }
            int errors = 0;
            foreach (var f in files)
            {
                foreach (var batch in Lexer.SplitGo(File.ReadAllText(f)))
                {
                    try { e.RunScriptBatch(batch); }
                    catch (SqlError) { errors++; }
                }
            }
            lock (Engine.LogGate) Console.Error.WriteLine("[SqlServerStandIn] schema loaded from " + files.Count + " file(s)" + (errors > 0 ? ", " + errors + " statement(s) failed (see above)" : ""));
        }

        void AcceptLoop()
        {
            while (!stopped)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); }
                catch { if (stopped) return; continue; }
                c.NoDelay = true;
                lock (clients) clients.Add(c);
                int spid = Interlocked.Increment(ref spidCounter);
                var th = new Thread(() => Serve(c, spid)) { IsBackground = true, Name = "tds-" + spid };
                th.Start();
            }
        }

        public void Dispose()
        {
            stopped = true;
            try { listener.Stop(); } catch { }
            lock (clients) { foreach (var c in clients) try { c.Close(); } catch { } clients.Clear(); }
        }

        // ------------------------------------------------------------ connection

        void Serve(TcpClient client, int spid)
        {
            Engine engine = null;
            try
            {
                var ns = client.GetStream();
                int packetSize = 4096;
                while (!stopped)
                {
                    var (type, status, data) = ReadMessage(ns);
                    if (data == null) break;
                    var w = new TdsWriter(ns, packetSize, spid);
                    switch (type)
                    {
                        case 0x12: w.Prelogin(); break;
                        case 0x10:
                        {
                            int ps = BitConverter.ToInt32(data, 8);
                            if (ps >= 512 && ps <= 32767) packetSize = ps;
                            // Any LOGIN7 is accepted. The user name and password are never read,
                            // whereas SQL Server checks them, answers a failed login with error
                            // 18456 and closes the connection.
                            string db = LoginDatabase(data) ?? "master";
                            // The requested database name is only echoed back in the ENVCHANGE
                            // token, and every connection opens the same data file. SQL Server
                            // instead switches the session to that database and fails the login if
                            // the database cannot be opened.
                            engine = new Engine(dataFile, cat);
                            w = new TdsWriter(ns, packetSize, spid);
                            w.LoginAck(db, packetSize);
                            break;
                        }
                        case 0x01: case 0x03: case 0x0E:
                            if (engine == null) return;
                            if ((status & 0x18) != 0) engine.Reset();
                            Handle(engine, type, data, w);
                            break;
                        case 0x06: w.Done(0xFD, 0x0020, 0, 0); break;
                        default: w.Error(102, 16, "Unsupported TDS packet type " + type); break;
                    }
                    w.Flush(0x04);
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (Exception ex) { lock (Engine.LogGate) Console.Error.WriteLine("[SqlServerStandIn] connection error: " + ex); }
            finally
            {
                engine?.Reset();
                engine?.Dispose();
                try { client.Close(); } catch { }
                lock (clients) clients.Remove(client);
            }
        }

        static (byte type, byte status, byte[] data) ReadMessage(Stream s)
        {
            var ms = new MemoryStream();
            byte type = 0, first = 0;
            bool start = true;
            var hdr = new byte[8];
            while (true)
            {
                if (!ReadExact(s, hdr, 8)) return (0, 0, null);
                int len = (hdr[2] << 8) | hdr[3];
                var body = new byte[len - 8];
                if (!ReadExact(s, body, body.Length)) return (0, 0, null);
                if (start) { type = hdr[0]; first = hdr[1]; start = false; }
                ms.Write(body, 0, body.Length);
                if ((hdr[1] & 0x01) != 0) break;
            }
            return (type, first, ms.ToArray());
        }

        static bool ReadExact(Stream s, byte[] b, int n)
        {
            int off = 0;
            while (off < n) { int r = s.Read(b, off, n - off); if (r <= 0) return false; off += r; }
            return true;
        }

        static string LoginDatabase(byte[] d)
        {
            try
            {
                // fixed part: 36 bytes, then offset/length pairs: HostName, UserName, Password, AppName, ServerName, Extension, CltIntName, Language, Database
                int off = BitConverter.ToUInt16(d, 36 + 8 * 4), len = BitConverter.ToUInt16(d, 36 + 8 * 4 + 2);
                return len > 0 ? Encoding.Unicode.GetString(d, off, len * 2) : null;
            }
            catch { return null; }
        }

        // ------------------------------------------------------------ requests

        static void Handle(Engine engine, byte type, byte[] data, TdsWriter w)
        {
            var r = new Reader(data);
            r.SkipAllHeaders();
            engine.SetResults(w);
            try
            {
                if (type == 0x01)
                {
                    string text = Encoding.Unicode.GetString(data, r.Pos, data.Length - r.Pos);
                    Run(w, () => engine.RunBatch(text, null, w, false), 0xFD);
                }
                else if (type == 0x0E) Transaction(engine, r, w);
                else
                {
                    while (r.Pos < data.Length)
                    {
                        Rpc(engine, r, w);
                        if (r.Pos < data.Length && (data[r.Pos] == 0xFF || data[r.Pos] == 0x80)) r.Pos++;
                    }
                }
            }
            catch (SqlError e) { w.Error(e.Number, e.Class, e.Message); w.Done(0xFD, 0x0002, 0, 0); }
        }

        static bool Run(TdsWriter w, Action a, byte doneToken)
        {
            try { a(); return true; }
            catch (SqlError e) { w.Error(e.Number, e.Class, e.Message); w.Done(doneToken, 0x0002, 0, 0); return false; }
            catch (Exception e) when (e is not OutOfMemoryException)
            {
                Engine.Log("internal error: " + e, null, null);
                w.Error(50000, 16, "Stand-in internal error: " + e.Message); w.Done(doneToken, 0x0002, 0, 0);
                return false;
            }
        }

        static void Transaction(Engine engine, Reader r, TdsWriter w)
        {
            int req = r.U16();
            Run(w, () =>
            {
                switch (req)
                {
                    // The isolation-level byte of the begin request is read and dropped. SQL
                    // Server applies that byte as the isolation level of the session's
                    // transaction.
                    case 5: r.U8(); engine.Begin(); break;
                    case 7: r.BVarChar(); while (engine.TranCount > 0) engine.Commit(); break;
                    case 8: r.BVarChar(); engine.Rollback(); break;
                    // Only begin, commit and rollback requests are served here; anything else,
                    // such as a savepoint or a distributed-transaction request, fails with error
                    // 102, whereas SQL Server handles those requests too.
                    default: throw new SqlError(102, "Unsupported transaction manager request " + req + ".");
                }
            }, 0xFD);
        }

        sealed class RpcParam { public string Name; public bool Output; public SqlType Type; public object Value; }

        static void Rpc(Engine engine, Reader r, TdsWriter w)
        {
            int nameLen = r.U16();
            string proc;
            int procId = 0;
            // Of the well-known procedure ids, only 10 is mapped to a name. SQL Server also serves
            // the other ids, such as sp_prepare, sp_execute, sp_prepexec and the cursor
            // procedures, but here those arrive as "#" followed by the number.
            if (nameLen == 0xFFFF) { procId = r.U16(); proc = procId == 10 ? "sp_executesql" : "#" + procId; }
            else proc = r.Chars(nameLen);
            r.U16(); // option flags
            var ps = new List<RpcParam>();
            while (r.Pos < r.Data.Length && r.Data[r.Pos] != 0xFF && r.Data[r.Pos] != 0x80)
            {
                var p = new RpcParam { Name = r.BVarChar() };
                p.Output = (r.U8() & 0x01) != 0;
                var ti = r.TypeInfo();
                p.Type = ti.Type;
                p.Value = r.Value(ti);
                ps.Add(p);
            }
            proc = proc.Trim();
            var parts = proc.Split('.');
            proc = parts[^1].Trim().Trim('[', ']');
            if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var env = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
                string text = ps.Count > 0 ? ps[0].Value as string : null;
                // The second parameter, the parameter-definition string, is skipped, and each
                // value keeps the TDS type it was sent with. SQL Server declares the parameters
                // from that string and converts the values to the declared types.
                foreach (var p in ps.Skip(2))
                    env[p.Name.StartsWith("@") ? p.Name : "@" + p.Name] = new Var { Type = p.Type, Value = Conv.Coerce(Conv.ToDb(p.Value), p.Type) };
                bool ok = Run(w, () => engine.RunBatch(text ?? "", env, w, true), 0xFE);
                if (!ok) return;
                w.ReturnStatus(0);
                for (int i = 2; i < ps.Count; i++)
                    if (ps[i].Output && env.TryGetValue(ps[i].Name.StartsWith("@") ? ps[i].Name : "@" + ps[i].Name, out var v))
                        w.ReturnValue(i, ps[i].Name, ps[i].Type, Conv.ToClr(v.Value, ps[i].Type));
                w.Done(0xFE, 0, 0, 0);
                return;
            }
            Dictionary<string, Var> penv = null;
            int ret = 0;
            bool procOk = Run(w, () =>
            {
                var args = ps.Select(p => (string.IsNullOrEmpty(p.Name) ? null : p.Name, Conv.ToDb(p.Value), p.Type, p.Output)).ToList();
                ret = engine.RunProc(proc, args, w, out penv);
            }, 0xFE);
            if (!procOk) return;
            w.ReturnStatus(ret);
            for (int i = 0; i < ps.Count; i++)
            {
                if (!ps[i].Output) continue;
                var key = string.IsNullOrEmpty(ps[i].Name) ? null : (ps[i].Name.StartsWith("@") ? ps[i].Name : "@" + ps[i].Name);
                if (key != null && penv.TryGetValue(key, out var v)) w.ReturnValue(i, ps[i].Name, ps[i].Type, Conv.ToClr(v.Value, ps[i].Type));
            }
            w.Done(0xFE, 0, 0, 0);
        }

        // ------------------------------------------------------------ reading

        sealed class TypeInfoRec { public byte Tds; public int Len; public bool Plp; public SqlType Type; public byte Scale; }

        sealed class Reader
        {
            public byte[] Data; public int Pos;
            public Reader(byte[] d) { Data = d; }
            public byte U8() => Data[Pos++];
            public int U16() { int v = BitConverter.ToUInt16(Data, Pos); Pos += 2; return v; }
            public int I32() { int v = BitConverter.ToInt32(Data, Pos); Pos += 4; return v; }
            public long I64() { long v = BitConverter.ToInt64(Data, Pos); Pos += 8; return v; }
            public string Chars(int n) { var s = Encoding.Unicode.GetString(Data, Pos, n * 2); Pos += n * 2; return s; }
            public string BVarChar() => Chars(U8());
            public byte[] Bytes(int n) { var b = new byte[n]; Array.Copy(Data, Pos, b, 0, n); Pos += n; return b; }

            public void SkipAllHeaders()
            {
                if (Data.Length < 4) return;
                int total = BitConverter.ToInt32(Data, 0);
                if (total >= 4 && total <= Data.Length) Pos = total;
            }

            public TypeInfoRec TypeInfo()
            {
                var ti = new TypeInfoRec { Tds = U8() };
                switch (ti.Tds)
                {
                    case 0x26: ti.Len = U8(); ti.Type = new SqlType(ti.Len switch { 1 => "tinyint", 2 => "smallint", 8 => "bigint", _ => "int" }); break;
                    case 0x30: ti.Len = 1; ti.Type = new SqlType("tinyint"); break;
                    case 0x34: ti.Len = 2; ti.Type = new SqlType("smallint"); break;
                    case 0x38: ti.Len = 4; ti.Type = SqlType.Int; break;
                    case 0x7F: ti.Len = 8; ti.Type = SqlType.BigInt; break;
                    case 0x32: ti.Len = 1; ti.Type = SqlType.Bit; break;
                    case 0x3B: ti.Len = 4; ti.Type = new SqlType("real"); break;
                    case 0x3E: ti.Len = 8; ti.Type = SqlType.Float; break;
                    case 0x3D: ti.Len = 8; ti.Type = SqlType.DateTime; break;
                    case 0x3A: ti.Len = 4; ti.Type = new SqlType("smalldatetime"); break;
                    case 0x3C: ti.Len = 8; ti.Type = new SqlType("money"); break;
                    case 0x7A: ti.Len = 4; ti.Type = new SqlType("smallmoney"); break;
                    case 0x1F: ti.Len = 0; ti.Type = SqlType.Int; break;
                    case 0x68: ti.Len = U8(); ti.Type = SqlType.Bit; break;
                    case 0x6D: ti.Len = U8(); ti.Type = ti.Len == 4 ? new SqlType("real") : SqlType.Float; break;
                    case 0x6A: case 0x6C: case 0x37: case 0x3F:
                    { ti.Len = U8(); int p = U8(), s = U8(); ti.Type = new SqlType("decimal", 0, p, s); break; }
                    case 0x6E: ti.Len = U8(); ti.Type = new SqlType(ti.Len == 4 ? "smallmoney" : "money"); break;
                    case 0x6F: ti.Len = U8(); ti.Type = ti.Len == 4 ? new SqlType("smalldatetime") : SqlType.DateTime; break;
                    case 0x28: ti.Type = new SqlType("date"); break;
                    case 0x29: ti.Scale = U8(); ti.Type = new SqlType("time", 0, 0, ti.Scale); break;
                    case 0x2A: ti.Scale = U8(); ti.Type = new SqlType("datetime2", 0, 0, ti.Scale); break;
                    case 0x2B: ti.Scale = U8(); ti.Type = new SqlType("datetimeoffset", 0, 0, ti.Scale); break;
                    case 0x24: ti.Len = U8(); ti.Type = SqlType.Guid; break;
                    case 0xE7: case 0xEF: case 0xA7: case 0xAF:
                    {
                        ti.Len = U16(); Pos += 5; ti.Plp = ti.Len == 0xFFFF;
                        bool uni = ti.Tds is 0xE7 or 0xEF;
                        ti.Type = new SqlType(uni ? "nvarchar" : "varchar", ti.Plp ? -1 : uni ? ti.Len / 2 : ti.Len);
                        break;
                    }
                    case 0xA5: case 0xAD: ti.Len = U16(); ti.Plp = ti.Len == 0xFFFF; ti.Type = new SqlType("varbinary", ti.Plp ? -1 : ti.Len); break;
                    case 0x63: case 0x23: ti.Len = I32(); Pos += 5; ti.Type = SqlType.NVarCharMax; break;
                    case 0x22: ti.Len = I32(); ti.Type = new SqlType("varbinary", -1); break;
                    // An xml parameter is read as nvarchar(max) text and its schema names are
                    // discarded, so no XML parsing or schema checking takes place. SQL Server
                    // validates the value as xml.
                    case 0xF1: { if (U8() != 0) { BVarChar(); BVarChar(); Chars(U16()); } ti.Plp = true; ti.Type = SqlType.NVarCharMax; break; }
                    // Parameters of types missing from the switch fail with error 8016, including
                    // sql_variant, user-defined types and table-valued parameters, all of which
                    // SQL Server accepts.
                    default: throw new SqlError(8016, "The stand-in cannot read parameters of TDS type 0x" + ti.Tds.ToString("X2") + ".");
                }
                return ti;
            }

            byte[] Plp()
            {
                long total = I64();
                if (total == -1) return null;
                var ms = new MemoryStream();
                while (true) { int n = I32(); if (n == 0) break; ms.Write(Data, Pos, n); Pos += n; }
                return ms.ToArray();
            }

            public object Value(TypeInfoRec ti)
            {
                switch (ti.Tds)
                {
                    case 0x30: return U8();
                    case 0x34: return (short)U16();
                    case 0x38: return I32();
                    case 0x7F: return I64();
                    case 0x32: return U8() != 0;
                    case 0x3B: { var f = BitConverter.ToSingle(Data, Pos); Pos += 4; return f; }
                    case 0x3E: { var f = BitConverter.ToDouble(Data, Pos); Pos += 8; return f; }
                    case 0x3D: return DateTimeValue(8);
                    case 0x3A: return DateTimeValue(4);
                    case 0x3C: return Money(8);
                    case 0x7A: return Money(4);
                    case 0x1F: return null;
                }
                if (ti.Plp)
                {
                    var b = Plp();
                    if (b == null) return null;
                    return ti.Tds is 0xE7 or 0xEF or 0xF1 ? Encoding.Unicode.GetString(b) : ti.Tds == 0xA7 ? Encoding.Latin1.GetString(b) : b;
                }
                switch (ti.Tds)
                {
                    case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    {
                        int n = U16();
                        if (n == 0xFFFF) return null;
                        var b = Bytes(n);
                        return ti.Tds is 0xE7 or 0xEF ? Encoding.Unicode.GetString(b) : ti.Tds is 0xA7 or 0xAF ? Encoding.Latin1.GetString(b) : b;
                    }
                    case 0x63: case 0x23: case 0x22:
                    {
                        int len = I32(); // a parameter's value has no text pointer, just its length
                        if (len == -1) return null;
                        var b = Bytes(len);
                        return ti.Tds == 0x63 ? Encoding.Unicode.GetString(b) : ti.Tds == 0x23 ? Encoding.Latin1.GetString(b) : b;
                    }
                }
                int vl = U8();
                if (vl == 0) return null;
                switch (ti.Tds)
                {
                    case 0x26: return vl switch { 1 => (object)U8(), 2 => (short)U16(), 4 => I32(), _ => I64() };
                    case 0x68: return U8() != 0;
                    case 0x6D: if (vl == 4) { var f = BitConverter.ToSingle(Data, Pos); Pos += 4; return f; } else { var f = BitConverter.ToDouble(Data, Pos); Pos += 8; return f; }
                    case 0x6A: case 0x6C: case 0x37: case 0x3F:
                    {
                        bool pos = U8() == 1;
                        var mag = new BigInteger(Bytes(vl - 1), isUnsigned: true, isBigEndian: false);
                        var d = (decimal)mag / (decimal)BigInteger.Pow(10, ti.Type.Scale);
                        return pos ? d : -d;
                    }
                    case 0x6E: return Money(vl);
                    case 0x6F: return DateTimeValue(vl);
                    case 0x28: return DateTime.MinValue.AddDays(Int24());
                    case 0x29: return TimeSpan.FromTicks(TimeTicks(vl, ti.Scale));
                    case 0x2A: { long t = TimeTicks(vl - 3, ti.Scale); return DateTime.MinValue.AddDays(Int24()).AddTicks(t); }
                    case 0x2B:
                    {
                        long t = TimeTicks(vl - 5, ti.Scale);
                        var utc = DateTime.MinValue.AddDays(Int24()).AddTicks(t);
                        short off = (short)U16();
                        return new DateTimeOffset(utc.AddMinutes(off).Ticks, TimeSpan.FromMinutes(off));
                    }
                    case 0x24: return new Guid(Bytes(16));
                }
                throw new SqlError(8016, "Unsupported parameter type.");
            }

            int Int24() { int v = Data[Pos] | (Data[Pos + 1] << 8) | (Data[Pos + 2] << 16); Pos += 3; return v; }

            long TimeTicks(int len, int scale)
            {
                long v = 0;
                for (int i = 0; i < len; i++) v |= (long)Data[Pos + i] << (8 * i);
                Pos += len;
                for (int i = scale; i < 7; i++) v *= 10;
                return v;
            }

            object Money(int len)
            {
                if (len == 4) return I32() / 10000m;
                long hi = (uint)I32(), lo = (uint)I32();
                return (decimal)((hi << 32) | lo) / 10000m;
            }

            object DateTimeValue(int len)
            {
                if (len == 4) { int days = U16(), mins = U16(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins); }
                int d = I32(); uint ticks = (uint)I32();
                return new DateTime(1900, 1, 1).AddDays(d).AddTicks((long)Math.Round(ticks * (10_000_000.0 / 300.0)));
            }
        }
    }

    /// <summary>Builds the tokens of one reply and sends them in packets.</summary>
    sealed class TdsWriter : IResults
    {
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly Stream stream;
        readonly int packetSize, spid;
        readonly MemoryStream ms = new();
        (byte token, ushort status, ushort cmd, long count)? pending;
        bool anyDone;

        public TdsWriter(Stream s, int packetSize, int spid) { stream = s; this.packetSize = packetSize; this.spid = spid; }

        void B(byte b) => ms.WriteByte(b);
        void U16(int v) { B((byte)v); B((byte)(v >> 8)); }
        void I32(int v) { U16(v & 0xFFFF); U16((v >> 16) & 0xFFFF); }
        void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
        void Bytes(byte[] b) => ms.Write(b, 0, b.Length);
        void BVarChar(string s) { s ??= ""; B((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        void UsVarChar(string s) { s ??= ""; U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        void FlushPending(bool more)
        {
            if (pending is not { } p) return;
            pending = null;
            B(p.token); U16(p.status | (more ? 0x0001 : 0)); U16(p.cmd); I64(p.count);
        }

        void BeforeToken() => FlushPending(true);

        public void Done(byte token, ushort status, ushort cmd, long count)
        {
            FlushPending(true);
            pending = (token, status, cmd, count);
            anyDone = true;
        }

        public void Flush(byte type)
        {
            if (pending != null) FlushPending(false);
            else if (!anyDone && !loginOrPrelogin) { B(0xFD); U16(0); U16(0); I64(0); }
            var data = ms.ToArray();
            int max = packetSize - 8, off = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                var pkt = new byte[n + 8];
                pkt[0] = type; pkt[1] = (byte)(last ? 1 : 0);
                pkt[2] = (byte)((n + 8) >> 8); pkt[3] = (byte)(n + 8);
                pkt[4] = (byte)(spid >> 8); pkt[5] = (byte)spid; pkt[6] = id++; pkt[7] = 0;
                Array.Copy(data, off, pkt, 8, n);
                stream.Write(pkt, 0, pkt.Length);
                off += n;
            } while (off < data.Length);
            stream.Flush();
        }

        bool loginOrPrelogin;

        public void Prelogin()
        {
            loginOrPrelogin = true;
            // VERSION, ENCRYPTION (NOT_SUP), INSTOPT, THREADID, MARS, terminator
            var opts = new (byte id, byte[] data)[] { (0, new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, Array.Empty<byte>()), (4, new byte[] { 0 }) };
            int off = opts.Length * 5 + 1;
            foreach (var (id, d) in opts) { B(id); B((byte)(off >> 8)); B((byte)off); B((byte)(d.Length >> 8)); B((byte)d.Length); off += d.Length; }
            B(0xFF);
            foreach (var (_, d) in opts) Bytes(d);
        }

        void EnvChangeStrings(byte type, string nv, string ov)
        {
            var nb = Encoding.Unicode.GetBytes(nv); var ob = Encoding.Unicode.GetBytes(ov);
            B(0xE3); U16(1 + 1 + nb.Length + 1 + ob.Length); B(type); B((byte)nv.Length); Bytes(nb); B((byte)ov.Length); Bytes(ob);
        }

        public void LoginAck(string db, int packetSize)
        {
            loginOrPrelogin = true;
            EnvChangeStrings(1, db, "master");
            B(0xE3); U16(1 + 1 + 5 + 1); B(7); B(5); Bytes(Collation); B(0);
            EnvChangeStrings(2, "us_english", "");
            EnvChangeStrings(4, packetSize.ToString(), "4096");
            var prog = Encoding.Unicode.GetBytes("Microsoft SQL Server");
            B(0xAD); U16(1 + 4 + 1 + prog.Length + 4); B(1); B(0x74); B(0x00); B(0x00); B(0x04);
            B((byte)(prog.Length / 2)); Bytes(prog); B(16); B(0); B(0x03); B(0xE8);
            B(0xFD); U16(0); U16(0); I64(0);
        }

        public void Error(int number, byte cls, string msg)
        {
            BeforeToken();
            var m = Encoding.Unicode.GetBytes(msg); var srv = Encoding.Unicode.GetBytes("localhost");
            B(0xAA); U16(4 + 1 + 1 + 2 + m.Length + 1 + srv.Length + 1 + 4);
            // The token always carries state 1, the server name "localhost", an empty procedure
            // name and line number 1. SQL Server sends the real state, its own server name, and
            // the procedure and line of the failing statement.
            I32(number); B(1); B(cls); U16(msg.Length); Bytes(m); B((byte)(srv.Length / 2)); Bytes(srv); B(0); I32(1);
        }

        public void TranChange(int type, long oldId, long newId)
        {
            BeforeToken();
            B(0xE3);
            if (type == 8) { U16(1 + 1 + 8 + 1); B(8); B(8); I64(newId); B(0); }
            else { U16(1 + 1 + 1 + 8); B((byte)type); B(0); B(8); I64(oldId); }
        }

        public void ReturnStatus(int value) { BeforeToken(); B(0x79); I32(value); }

        public void DoneProc() => Done(0xFE, 0, 0, 0);

        public void Done(int kind, ushort curCmd, long count, bool hasCount) => Done(kind == 0 ? (byte)0xFD : (byte)0xFF, (ushort)(hasCount ? 0x0010 : 0), curCmd, count);

        public void ReturnValue(int ordinal, string name, SqlType type, object value)
        {
            BeforeToken();
            B(0xAC); U16(ordinal); BVarChar(name); B(0x01); I32(0); U16(0x0001);
            TypeInfo(type); Value(type, value);
        }

        public void ResultSet(List<(string name, SqlType type)> cols, List<object[]> rows)
        {
            BeforeToken();
            B(0x81); U16(cols.Count);
            // Every column is described with user type 0 and the same flags, nullable with unknown
            // updatability, whatever its definition. SQL Server reports each column's real
            // nullability and also flags identity and computed columns.
            foreach (var (name, type) in cols) { I32(0); U16(0x0001 | 0x0008); TypeInfo(type); BVarChar(name); }
            foreach (var row in rows)
            {
                B(0xD1);
                for (int i = 0; i < cols.Count; i++) Value(cols[i].type, row[i]);
            }
        }

        static int DecLen(int p) => p <= 9 ? 5 : p <= 19 ? 9 : p <= 28 ? 13 : 17;
        static int TimeLen(int s) => s <= 2 ? 3 : s <= 4 ? 4 : 5;
        static bool IsMaxText(SqlType t) => t.IsText && (t.Len < 0 || t.Len > 4000 || t.Name is "ntext" or "text" or "xml" or "sql_variant");

        /// <summary>
        /// Every char, varchar, text and xml column reaches the client as nvarchar with one fixed
        /// collation, and binary and image columns as varbinary. SQL Server sends each of these
        /// with its own TDS type and the column's actual collation.
        /// </summary>
        void TypeInfo(SqlType t)
        {
            switch (t.Name)
            {
                case "tinyint": B(0x26); B(1); return;
                case "smallint": B(0x26); B(2); return;
                case "int": B(0x26); B(4); return;
                case "bigint": B(0x26); B(8); return;
                case "bit": B(0x68); B(1); return;
                case "float": B(0x6D); B(8); return;
                case "real": B(0x6D); B(4); return;
                case "decimal": case "numeric": { int p = t.Prec == 0 ? 18 : t.Prec; B(t.Name == "numeric" ? (byte)0x6C : (byte)0x6A); B((byte)DecLen(p)); B((byte)p); B((byte)t.Scale); return; }
                case "money": B(0x6E); B(8); return;
                case "smallmoney": B(0x6E); B(4); return;
                case "datetime": B(0x6F); B(8); return;
                case "smalldatetime": B(0x6F); B(4); return;
                case "date": B(0x28); return;
                case "time": B(0x29); B((byte)t.Scale); return;
                case "datetime2": B(0x2A); B((byte)t.Scale); return;
                case "datetimeoffset": B(0x2B); B((byte)t.Scale); return;
                case "uniqueidentifier": B(0x24); B(16); return;
                case "varbinary": case "binary": case "image": B(0xA5); U16(t.Len < 0 || t.Len > 8000 ? 0xFFFF : Math.Max(1, t.Len)); return;
            }
            // all text types go as nvarchar
            B(0xE7); U16(IsMaxText(t) ? 0xFFFF : Math.Max(1, t.Len) * 2); Bytes(Collation);
        }

        void Plp(byte[] b)
        {
            if (b == null) { I64(-1); return; }
            I64(b.Length);
            if (b.Length > 0) { I32(b.Length); Bytes(b); }
            I32(0);
        }

        void Value(SqlType t, object v)
        {
            switch (t.Name)
            {
                case "tinyint": if (v == null) B(0); else { B(1); B(Convert.ToByte(v)); } return;
                case "smallint": if (v == null) B(0); else { B(2); U16(Convert.ToInt16(v)); } return;
                case "int": if (v == null) B(0); else { B(4); I32(Convert.ToInt32(v)); } return;
                case "bigint": if (v == null) B(0); else { B(8); I64(Convert.ToInt64(v)); } return;
                case "bit": if (v == null) B(0); else { B(1); B((bool)v ? (byte)1 : (byte)0); } return;
                case "float": if (v == null) B(0); else { B(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); } return;
                case "real": if (v == null) B(0); else { B(4); Bytes(BitConverter.GetBytes(Convert.ToSingle(v))); } return;
                case "decimal": case "numeric":
                {
                    int p = t.Prec == 0 ? 18 : t.Prec;
                    if (v == null) { B(0); return; }
                    var d = Convert.ToDecimal(v);
                    var mag = BigInteger.Abs(Scaled(d, t.Scale));
                    int len = DecLen(p);
                    B((byte)len); B(d >= 0 ? (byte)1 : (byte)0);
                    var mb = mag.ToByteArray(isUnsigned: true, isBigEndian: false);
                    var buf = new byte[len - 1];
                    Array.Copy(mb, buf, Math.Min(mb.Length, buf.Length));
                    Bytes(buf);
                    return;
                }
                case "money": case "smallmoney":
                {
                    if (v == null) { B(0); return; }
                    long units = (long)Math.Round(Convert.ToDecimal(v) * 10000m);
                    if (t.Name == "smallmoney") { B(4); I32((int)units); }
                    else { B(8); I32((int)(units >> 32)); I32((int)units); }
                    return;
                }
                case "datetime":
                {
                    if (v == null) { B(0); return; }
                    var d = (DateTime)v;
                    var b = new DateTime(1900, 1, 1);
                    int days = (int)(d.Date - b).TotalDays;
                    B(8); I32(days); I32((int)Math.Round((d - d.Date).Ticks / (10_000_000.0 / 300.0)));
                    return;
                }
                case "smalldatetime":
                {
                    if (v == null) { B(0); return; }
                    var d = (DateTime)v;
                    B(4); U16((int)(d.Date - new DateTime(1900, 1, 1)).TotalDays); U16((int)(d - d.Date).TotalMinutes);
                    return;
                }
                case "date":
                    if (v == null) { B(0); return; }
                    B(3); Int24((int)(((DateTime)v).Date - DateTime.MinValue).TotalDays); return;
                case "time":
                    if (v == null) { B(0); return; }
                    B((byte)TimeLen(t.Scale)); Time(((TimeSpan)v).Ticks, t.Scale); return;
                case "datetime2":
                {
                    if (v == null) { B(0); return; }
                    var d = (DateTime)v;
                    B((byte)(TimeLen(t.Scale) + 3)); Time(d.TimeOfDay.Ticks, t.Scale); Int24((int)(d.Date - DateTime.MinValue).TotalDays);
                    return;
                }
                case "datetimeoffset":
                {
                    if (v == null) { B(0); return; }
                    var o = (DateTimeOffset)v; var u = o.UtcDateTime;
                    B((byte)(TimeLen(t.Scale) + 5)); Time(u.TimeOfDay.Ticks, t.Scale); Int24((int)(u.Date - DateTime.MinValue).TotalDays); U16((short)o.Offset.TotalMinutes);
                    return;
                }
                case "uniqueidentifier": if (v == null) B(0); else { B(16); Bytes(((Guid)v).ToByteArray()); } return;
                case "varbinary": case "binary": case "image":
                {
                    var b = (byte[])v;
                    if (t.Len < 0 || t.Len > 8000) { Plp(b); return; }
                    if (b == null) { U16(0xFFFF); return; }
                    U16(b.Length); Bytes(b); return;
                }
            }
            var s = v == null ? null : Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
            if (IsMaxText(t)) { Plp(s); return; }
            if (s == null) { U16(0xFFFF); return; }
            if (s.Length > Math.Max(1, t.Len) * 2) s = s.AsSpan(0, Math.Max(1, t.Len) * 2).ToArray();
            U16(s.Length); Bytes(s);
        }

        static BigInteger Scaled(decimal d, int scale)
        {
            d = Math.Round(d, Math.Min(scale, 28));
            int[] bits = decimal.GetBits(d);
            var mant = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
            int sc = (bits[3] >> 16) & 0xFF;
            if (sc < scale) mant *= BigInteger.Pow(10, scale - sc); else if (sc > scale) mant /= BigInteger.Pow(10, sc - scale);
            return mant;
        }

        void Int24(int v) { B((byte)v); B((byte)(v >> 8)); B((byte)(v >> 16)); }

        void Time(long ticks, int scale)
        {
            for (int i = scale; i < 7; i++) ticks /= 10;
            int len = TimeLen(scale);
            for (int i = 0; i < len; i++) B((byte)(ticks >> (8 * i)));
        }
    }
}
