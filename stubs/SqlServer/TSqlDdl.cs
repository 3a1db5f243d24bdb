// This program stands in for SQL Server (it cannot run here). This file turns T-SQL DDL (CREATE TABLE/INDEX/VIEW)
// into SQLite and records the declared T-SQL column types, and registers the SQLite functions that play SQL Server's
// built-in functions. The T-SQL subset is described at the top of TSqlEngine.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    sealed partial class Engine
    {
        static string Q(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        static string QList(List<Tok> t, int s, int e)
        {
            var names = new List<string>();
            for (int i = s; i < e; i++)
            {
                if (t[i].IsName && !t[i].IsAny("ASC", "DESC")) names.Add(Q(t[i].V));
                else if (t[i].IsAny("ASC", "DESC") && names.Count > 0) names[^1] += " " + t[i].V.ToUpperInvariant();
            }
            return string.Join(", ", names);
        }

        static string ObjName(List<Tok> t, ref int k)
        {
            string n = t[k].V; k++;
            while (k + 1 < t.Count && t[k].K == TK.Dot && t[k + 1].IsName) { n = t[k + 1].V; k += 2; }
            return n;
        }

        /// <summary>CREATE TABLE, INDEX, VIEW (and SCHEMA, ignored); CREATE PROCEDURE is parsed with the batch.</summary>
        void Ddl(List<Tok> t, Dictionary<string, Var> env)
        {
            int k = 1;
            if (t[k].Is("TABLE")) { CreateTable(t, k + 1); return; }
            if (t[k].IsAny("UNIQUE", "CLUSTERED", "NONCLUSTERED", "INDEX")) { CreateIndex(t, k); return; }
            if (t[k].Is("VIEW")) { CreateView(t, k + 1); return; }
            if (t[k].Is("SCHEMA")) return;
            throw new SqlError(102, "CREATE " + t[k].V + " is not in the stand-in's T-SQL subset.");
        }

        void RunSqlite(string sql, List<Tok> t)
        {
            try { Exec(Db, sql); }
            catch (SqliteException e) { throw Map(e, sql); }
        }

        /// <summary>One column definition: SQLite text and the recorded column.</summary>
        (string sql, ColInfo col) ColumnDef(List<Tok> t, int s, int e, bool identityPk)
        {
            var col = new ColInfo { Name = t[s].V };
            int k = s + 1;
            bool identity = false;
            if (k < e && t[k].Is("AS")) throw new SqlError(102, "Computed columns are not in the stand-in's T-SQL subset.");
            col.Type = SqlType.Parse(t, ref k);
            bool notNull = false, pk = false, unique = false;
            string dflt = null, refs = null, collate = col.Type.IsText || col.Type.Name == "uniqueidentifier" ? "NOCASE" : null;
            while (k < e)
            {
                var x = t[k];
                if (x.Is("NOT") && k + 1 < e && t[k + 1].Is("NULL")) { notNull = true; k += 2; }
                else if (x.Is("NULL")) k++;
                else if (x.Is("IDENTITY")) { identity = true; k++; if (k < e && t[k].K == TK.LP) k = Lexer.Match(t, k) + 1; }
                else if (x.Is("CONSTRAINT")) k += 2;
                else if (x.Is("DEFAULT"))
                {
                    k++;
                    int st = k;
                    if (t[k].K == TK.LP) k = Lexer.Match(t, k) + 1;
                    else if (t[k].IsOp("-") || t[k].IsOp("+")) k += 2;
                    else if (t[k].K == TK.Ident && k + 1 < e && t[k + 1].K == TK.LP) k = Lexer.Match(t, k + 1) + 1;
                    else k++;
                    dflt = DefaultSql(t.GetRange(st, k - st));
                }
                else if (x.Is("PRIMARY")) { pk = true; k += 2; while (k < e && t[k].IsAny("CLUSTERED", "NONCLUSTERED", "ASC", "DESC")) k++; }
                else if (x.Is("UNIQUE")) { unique = true; k++; while (k < e && t[k].IsAny("CLUSTERED", "NONCLUSTERED")) k++; }
                else if (x.Is("REFERENCES") || x.Is("FOREIGN"))
                {
                    if (x.Is("FOREIGN")) k += 2; else k++;
                    int st = k;
                    while (k < e && !t[k].IsAny("CONSTRAINT", "DEFAULT", "NOT", "NULL", "PRIMARY", "UNIQUE", "CHECK", "COLLATE")) k++;
                    refs = ForeignKeyTail(t, st, k);
                }
                else if (x.Is("COLLATE")) { collate = t[k + 1].V.Contains("_CS", StringComparison.OrdinalIgnoreCase) || t[k + 1].V.Contains("BIN", StringComparison.OrdinalIgnoreCase) ? "BINARY" : "NOCASE"; k += 2; }
                else if (x.Is("CHECK")) k = Lexer.Match(t, k + 1) + 1;
                else if (x.IsAny("ROWGUIDCOL", "SPARSE", "FILESTREAM", "CLUSTERED", "NONCLUSTERED", "PERSISTED")) k++;
                else throw new SqlError(102, "Incorrect syntax near '" + x.V + "' in the definition of column " + col.Name + ".");
            }
            col.Identity = identity;
            var sb = new StringBuilder(Q(col.Name));
            if (identity && identityPk) { sb.Append(" INTEGER PRIMARY KEY AUTOINCREMENT"); return (sb.ToString(), col); }
            sb.Append(' ').Append(col.Type.Affinity);
            if (collate != null) sb.Append(" COLLATE ").Append(collate);
            if (notNull) sb.Append(" NOT NULL");
            if (dflt != null) sb.Append(" DEFAULT ").Append(dflt);
            if (pk) sb.Append(" PRIMARY KEY");
            if (unique) sb.Append(" UNIQUE");
            if (refs != null) sb.Append(" REFERENCES ").Append(refs);
            return (sb.ToString(), col);
        }

        static string DefaultSql(List<Tok> toks)
        {
            var sql = Translator.Translate(toks, null);
            sql = sql.Replace("getdate_()", "(strftime('%Y-%m-%d %H:%M:%f','now','localtime') || '0000')")
                     .Replace("getutcdate_()", "(strftime('%Y-%m-%d %H:%M:%f','now') || '0000')")
                     .Replace("newid_()", "(upper(hex(randomblob(4))) || '-' || upper(hex(randomblob(2))) || '-' || upper(hex(randomblob(2))) || '-' || upper(hex(randomblob(2))) || '-' || upper(hex(randomblob(6))))");
            return "(" + sql + ")";
        }

        /// <summary>"[T] ([c]) ON DELETE CASCADE" -> SQLite.</summary>
        static string ForeignKeyTail(List<Tok> t, int s, int e)
        {
            int k = s;
            var sb = new StringBuilder(Q(ObjName(t, ref k)));
            if (k < e && t[k].K == TK.LP) { int m = Lexer.Match(t, k); sb.Append(" (").Append(QList(t, k + 1, m)).Append(')'); k = m + 1; }
            while (k < e)
            {
                if (t[k].Is("ON") && k + 1 < e)
                {
                    sb.Append(" ON ").Append(t[k + 1].V.ToUpperInvariant());
                    k += 2;
                    if (t[k].Is("CASCADE")) { sb.Append(" CASCADE"); k++; }
                    else if (t[k].Is("NO")) { sb.Append(" NO ACTION"); k += 2; }
                    else if (t[k].Is("SET")) { sb.Append(" SET ").Append(t[k + 1].V.ToUpperInvariant()); k += 2; }
                }
                else k++; // NOT FOR REPLICATION
            }
            return sb.ToString();
        }

        void CreateTable(List<Tok> t, int k)
        {
            string name = ObjName(t, ref k);
            if (name.StartsWith("#")) throw new SqlError(102, "Temporary tables are not in the stand-in's T-SQL subset.");
            if (Cat.Table(name) != null) throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
            if (k >= t.Count || t[k].K != TK.LP) throw new SqlError(102, "Incorrect syntax near '" + name + "'.");
            int m = Lexer.Match(t, k);
            var elems = Lexer.SplitCommas(t, k + 1, m);
            // first pass: the primary key columns and the identity column
            var pkCols = new List<string>();
            string identityCol = null;
            foreach (var (s, e) in elems)
            {
                int a = s;
                if (t[a].Is("CONSTRAINT")) a += 2;
                if (t[a].Is("PRIMARY"))
                {
                    int lp = t.FindIndex(a, x => x.K == TK.LP);
                    int rp = Lexer.Match(t, lp);
                    for (int i = lp + 1; i < rp; i++) if (t[i].IsName && !t[i].IsAny("ASC", "DESC")) pkCols.Add(t[i].V);
                }
                else if (t[a].IsName && !t[a].IsAny("UNIQUE", "FOREIGN", "CHECK", "INDEX"))
                {
                    bool ident = false, colPk = false;
                    for (int i = a + 1; i < e; i++) { if (t[i].Is("IDENTITY")) ident = true; if (t[i].Is("PRIMARY")) colPk = true; }
                    if (ident) identityCol = t[a].V;
                    if (colPk) pkCols.Add(t[a].V);
                }
            }
            bool identityPk = identityCol != null && pkCols.Count == 1 && string.Equals(pkCols[0], identityCol, StringComparison.OrdinalIgnoreCase);
            if (identityCol != null && !identityPk) throw new SqlError(102, "An IDENTITY column must be the table's only primary key column in the stand-in (" + name + "." + identityCol + ").");
            var defs = new List<string>();
            var ti = new TableInfo { Name = name };
            foreach (var (s, e) in elems)
            {
                int a = s;
                if (t[a].Is("CONSTRAINT")) a += 2;
                if (t[a].Is("PRIMARY"))
                {
                    if (identityPk) continue;
                    int lp = t.FindIndex(a, x => x.K == TK.LP);
                    defs.Add("PRIMARY KEY (" + QList(t, lp + 1, Lexer.Match(t, lp)) + ")");
                }
                else if (t[a].Is("UNIQUE"))
                {
                    int lp = t.FindIndex(a, x => x.K == TK.LP);
                    defs.Add("UNIQUE (" + QList(t, lp + 1, Lexer.Match(t, lp)) + ")");
                }
                else if (t[a].Is("FOREIGN"))
                {
                    int lp = t.FindIndex(a, x => x.K == TK.LP);
                    int rp = Lexer.Match(t, lp);
                    int refIdx = rp + 1;
                    defs.Add("FOREIGN KEY (" + QList(t, lp + 1, rp) + ") REFERENCES " + ForeignKeyTail(t, refIdx + 1, e));
                }
                else if (t[a].IsAny("CHECK", "INDEX")) continue;
                else
                {
                    var (sql, col) = ColumnDef(t, a, e, identityPk);
                    defs.Add(sql);
                    ti.Cols.Add(col);
                }
            }
            // columns first, then table constraints (SQLite wants this order)
            var ordered = defs.Where(d => d.StartsWith("\"")).Concat(defs.Where(d => !d.StartsWith("\""))).ToList();
            RunSqlite("CREATE TABLE " + Q(name) + " (\n  " + string.Join(",\n  ", ordered) + "\n)", t);
            Cat.SetTable(Db, ti);
        }

        void CreateIndex(List<Tok> t, int k)
        {
            bool unique = false;
            while (!t[k].Is("INDEX")) { if (t[k].Is("UNIQUE")) unique = true; k++; }
            k++;
            string name = t[k].V; k++;
            if (!t[k].Is("ON")) throw new SqlError(102, "Incorrect syntax near '" + t[k].V + "'.");
            k++;
            string table = ObjName(t, ref k);
            int m = Lexer.Match(t, k);
            var sb = new StringBuilder("CREATE " + (unique ? "UNIQUE " : "") + "INDEX " + Q(name) + " ON " + Q(table) + " (" + QList(t, k + 1, m) + ")");
            k = m + 1;
            while (k < t.Count && t[k].K != TK.Semi)
            {
                if (t[k].Is("INCLUDE") || (t[k].Is("WITH") && k + 1 < t.Count && t[k + 1].K == TK.LP)) { k = Lexer.Match(t, k + 1) + 1; continue; }
                if (t[k].Is("WHERE"))
                {
                    int st = k + 1; k++;
                    while (k < t.Count && t[k].K != TK.Semi && !t[k].Is("WITH") && !(t[k].Is("ON") && k + 1 < t.Count && t[k + 1].IsName && !t[k + 1].Is("DELETE"))) k++;
                    sb.Append(" WHERE ").Append(Translator.Translate(t.GetRange(st, k - st), null));
                    continue;
                }
                if (t[k].Is("ON")) { k += 2; continue; } // ON [PRIMARY]
                k++;
            }
            RunSqlite(sb.ToString(), t);
        }

        void CreateView(List<Tok> t, int k)
        {
            string name = ObjName(t, ref k);
            if (t[k].Is("WITH")) { k++; while (!t[k].Is("AS")) k++; }
            if (!t[k].Is("AS")) throw new SqlError(102, "Incorrect syntax near '" + t[k].V + "'.");
            k++;
            int end = t.Count;
            while (end > k && t[end - 1].K == TK.Semi) end--;
            var body = t.GetRange(k, end - k);
            if (Cat.Table(name) != null) throw new SqlError(2714, "There is already an object named '" + name + "' in the database.");
            var sql = Translator.Translate(body, null);
            RunSqlite("CREATE VIEW " + Q(name) + " AS " + sql, t);
            var names = new List<string>();
            using (var cmd = Db.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM " + Q(name) + " LIMIT 0";
                try { using var r = cmd.ExecuteReader(); for (int i = 0; i < r.FieldCount; i++) names.Add(r.GetName(i)); }
                catch (SqliteException e) { RunSqlite("DROP VIEW IF EXISTS " + Q(name), t); throw Map(e, sql); }
            }
            List<(string name, SqlType type)> inferred = null;
            int sel = body.FindIndex(x => x.Is("SELECT"));
            try { inferred = inf.SelectColumns(body, sel, new Scope()); } catch (Exception) { }
            var ti = new TableInfo { Name = name, IsView = true };
            for (int i = 0; i < names.Count; i++)
            {
                var ty = InferredType(inferred, names, i);
                if (ty == null)
                {
                    ty = SqlType.NVarCharMax;
                    lock (LogGate) Console.Error.WriteLine("[SqlServerStandIn] view " + name + ": the type of column " + names[i] + " is unknown, sent as nvarchar(max); write CAST(... AS type) for it.");
                }
                ti.Cols.Add(new ColInfo { Name = names[i], Type = ty });
            }
            Cat.SetTable(Db, ti);
        }
    }

    /// <summary>SQLite functions that play SQL Server's built-in functions.</summary>
    static class Functions
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static object Nz(object v) => v is DBNull ? null : v;

        static void F(SqliteConnection db, string name, Func<object[], object> f, bool det = true)
            => db.CreateFunction<object>(name, args => f(args.Select(Nz).ToArray()) ?? DBNull.Value, det);

        static string S(object v) => Conv.ToText(v);
        static long L(object v) => v is long l ? l : v is double d ? (long)d : long.Parse(S(v).Trim(), Inv);
        static double D(object v) => v is long l ? l : v is double d ? d : double.Parse(S(v).Trim(), Inv);

        public static void Register(SqliteConnection db)
        {
            F(db, "getdate_", a => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv) + "0000", false);
            F(db, "getutcdate_", a => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv) + "0000", false);
            F(db, "newid_", a => Guid.NewGuid().ToString("D").ToUpperInvariant(), false);
            F(db, "len_", a => a[0] == null ? null : (long)S(a[0]).TrimEnd(' ').Length);
            F(db, "charindex_", a =>
            {
                if (a[0] == null || a[1] == null) return null;
                int start = a.Length > 2 && a[2] != null ? Math.Max(1, (int)L(a[2])) : 1;
                var s = S(a[1]);
                if (start > s.Length) return 0L;
                return (long)(s.IndexOf(S(a[0]), start - 1, StringComparison.OrdinalIgnoreCase) + 1);
            });
            F(db, "left_", a => a[0] == null || a[1] == null ? null : S(a[0]).Substring(0, (int)Math.Clamp(L(a[1]), 0, S(a[0]).Length)));
            F(db, "right_", a => { if (a[0] == null || a[1] == null) return null; var s = S(a[0]); int n = (int)Math.Clamp(L(a[1]), 0, s.Length); return s.Substring(s.Length - n); });
            F(db, "floor_", a => a[0] == null ? null : a[0] is long ? a[0] : Math.Floor(D(a[0])));
            F(db, "ceiling_", a => a[0] == null ? null : a[0] is long ? a[0] : Math.Ceiling(D(a[0])));
            F(db, "power_", a => a[0] == null || a[1] == null ? null : Math.Pow(D(a[0]), D(a[1])));
            F(db, "sqrt_", a => a[0] == null ? null : Math.Sqrt(D(a[0])));
            F(db, "concat_", a => string.Concat(a.Select(x => S(x) ?? "")));
            db.CreateFunction<object, object, object, object>("replace", (s, f, r) =>
            {
                if (s is DBNull || f is DBNull || r is DBNull) return DBNull.Value;
                var ff = S(f);
                return ff.Length == 0 ? S(s) : S(s).Replace(ff, S(r), StringComparison.OrdinalIgnoreCase);
            }, true);
            F(db, "tobit_", a => a[0] == null ? null : a[0] is string s ? (s.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1L : s.Equals("false", StringComparison.OrdinalIgnoreCase) ? 0L : D(s) != 0 ? 1L : 0L) : D(a[0]) != 0 ? 1L : 0L);
            F(db, "totext_", a => { if (a[0] == null) return null; var s = S(a[0]); int n = (int)L(a[1]); return s.Length > n ? s.Substring(0, n) : s; });
            F(db, "todatetime_", a => a[0] == null ? null : Conv.Dt(Conv.ParseDate(a[0])));
            F(db, "todate_", a => a[0] == null ? null : Conv.ParseDate(a[0]).ToString("yyyy-MM-dd", Inv));
            F(db, "totime_", a => a[0] == null ? null : a[0] is string s && TimeSpan.TryParse(s, Inv, out var ts) ? ts.ToString("hh\\:mm\\:ss\\.fffffff", Inv) : Conv.ParseDate(a[0]).ToString("HH:mm:ss.fffffff", Inv));
            F(db, "dateadd_", a =>
            {
                if (a[1] == null || a[2] == null) return null;
                var d = Conv.ParseDate(a[2]); var n = D(a[1]); long ni = (long)n;
                d = Part(S(a[0])) switch
                {
                    "year" => d.AddYears((int)ni), "quarter" => d.AddMonths(3 * (int)ni), "month" => d.AddMonths((int)ni), "week" => d.AddDays(7 * ni),
                    "day" => d.AddDays(ni), "hour" => d.AddHours(ni), "minute" => d.AddMinutes(ni), "second" => d.AddSeconds(ni),
                    "millisecond" => d.AddMilliseconds(ni), _ => throw new SqlError(155, "'" + S(a[0]) + "' is not a recognized dateadd option.")
                };
                return Conv.Dt(d);
            });
            F(db, "datepart_", a =>
            {
                if (a[1] == null) return null;
                var d = Conv.ParseDate(a[1]);
                return Part(S(a[0])) switch
                {
                    "year" => (long)d.Year, "quarter" => (long)((d.Month - 1) / 3 + 1), "month" => (long)d.Month, "dayofyear" => (long)d.DayOfYear,
                    "day" => (long)d.Day, "week" => (long)((d.DayOfYear + (int)new DateTime(d.Year, 1, 1).DayOfWeek - 1) / 7 + 1),
                    "weekday" => (long)d.DayOfWeek + 1, "hour" => (long)d.Hour, "minute" => (long)d.Minute, "second" => (long)d.Second,
                    "millisecond" => (long)d.Millisecond, _ => throw new SqlError(155, "'" + S(a[0]) + "' is not a recognized datepart option.")
                };
            });
        }

        static string Part(string p) => (p ?? "").ToLowerInvariant() switch
        {
            "year" or "yy" or "yyyy" => "year", "quarter" or "qq" or "q" => "quarter", "month" or "mm" or "m" => "month",
            "dayofyear" or "dy" or "y" => "dayofyear", "day" or "dd" or "d" => "day", "week" or "wk" or "ww" => "week",
            "weekday" or "dw" => "weekday", "hour" or "hh" => "hour", "minute" or "mi" or "n" => "minute", "second" or "ss" or "s" => "second",
            "millisecond" or "ms" => "millisecond", var x => x
        };
    }
}
