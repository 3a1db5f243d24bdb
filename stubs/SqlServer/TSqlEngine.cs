// This program stands in for SQL Server, which cannot run here. It answers Microsoft.Data.SqlClient over TDS on
// 127.0.0.1 and runs the statements on SQLite (Microsoft.Data.Sqlite), keeping the data in one SQLite file.
//
// THE T-SQL SUBSET IT RUNS (stored procedures must keep to it; SQL Server runs all of it too)
//
// Schema scripts (*.sql, batches split on lines that are just GO):
//   CREATE TABLE [dbo].[T] ( [Id] int NOT NULL IDENTITY(1,1), [Name] nvarchar(100) NULL, [X] bigint NOT NULL DEFAULT 0,
//     [D] datetime2 NOT NULL DEFAULT (getdate()), ..., CONSTRAINT [PK_T] PRIMARY KEY ([Id]),
//     CONSTRAINT [FK_T_U_UId] FOREIGN KEY ([UId]) REFERENCES [U] ([UId]) ON DELETE CASCADE, UNIQUE (...) );
//   CREATE [UNIQUE] [NONCLUSTERED] INDEX [IX_..] ON [T] ([C] [ASC|DESC], ...) [WHERE [C] IS NOT NULL];
//   CREATE VIEW name AS SELECT ...;   CREATE PROCEDURE ... (below);
//   INSERT INTO ... VALUES (...) seeds;   SET IDENTITY_INSERT [T] ON|OFF;   SET ANSI_NULLS/QUOTED_IDENTIFIER ... (ignored);
//   USE, PRINT (ignored). An int/bigint IDENTITY column must be the primary key. CHECK constraints are not enforced.
//
// Stored procedures:
//   CREATE PROCEDURE [dbo].[name] @a int, @b nvarchar(50) = NULL, @c bigint = 0, @d bigint OUTPUT AS BEGIN ... END
//     (the parameter list may be in parentheses; defaults; OUTPUT).
//   Every statement in a body ends with ';'. Blocks are BEGIN ... END (no ';' needed after END).
//   SET NOCOUNT ON;                              no row counts from the procedure's statements
//   DECLARE @x type [= expr];                    one variable per DECLARE
//   SET @x = expr;                               expr may be a scalar sub-query (SELECT ...)
//   SELECT @x = expr [, @y = expr] [FROM ... WHERE ...];   the last row wins; no row leaves the variables unchanged
//   IF cond BEGIN ... END [ELSE BEGIN ... END]   and   IF cond statement;
//                                                cond: any boolean SQL: EXISTS(SELECT ...), NOT EXISTS, AND/OR,
//                                                comparisons with @variables and sub-queries
//   WHILE cond BEGIN ... END, with BREAK; (and CONTINUE;)
//   RETURN;  RETURN expr;                        return status
//   SELECT ...                                   returns a result set
//   INSERT/UPDATE/DELETE, INSERT INTO t (...) SELECT ..., UPDATE t SET c = (SELECT ...) WHERE ...   (plain forms;
//                                                UPDATE ... FROM ... JOIN is not supported)
//   EXEC name @a, @b;   EXEC name @p = @x [OUTPUT];   EXEC @r = name ...;     another procedure of the schema
//   Functions: GETDATE(), ISNULL(a,b), COALESCE, CAST(x AS t), CONVERT(t, x) (no style), LEN, CHARINDEX(sub, s[, start]),
//     SUBSTRING(s, start, len), LEFT, RIGHT, LTRIM, RTRIM, TRIM, LOWER, UPPER, REPLACE, CONCAT(...),
//     DATEADD(day|hour|minute|second|month|year|week|millisecond, n, d), DATEPART, ABS, ROUND(x,n), FLOOR, CEILING, POWER, SQRT, COUNT, COUNT_BIG, SUM, MAX, MIN, AVG, @@ROWCOUNT,
//     SCOPE_IDENTITY(), NEWID(), IIF, CASE, NULLIF.
//   Query forms: TOP (n) / TOP (@n), ORDER BY ... DESC, GROUP BY, HAVING, DISTINCT, UNION [ALL], IN (...), LIKE, BETWEEN,
//     sub-queries, INNER/LEFT JOIN, ROW_NUMBER() OVER (ORDER BY ...), WITH (NOLOCK) (ignored).
//   Not in the subset: cursors, dynamic SQL, RAISERROR/THROW, TRY/CATCH, temp tables and table variables, PIVOT, MERGE inside
//     procedures, string '+' concatenation (use CONCAT; '+' next to a string literal or a string variable works),
//     CONVERT styles, user functions, triggers, other window functions.
//
// Batches from clients: everything above, plus what EF Core 10 and SqlClient send: sp_executesql, SET options,
// INSERT/UPDATE/DELETE ... OUTPUT INSERTED.x (as SQLite RETURNING), EF's MERGE ... USING (VALUES ...) ON 1=0 WHEN NOT
// MATCHED THEN INSERT ... OUTPUT (one insert per row), BEGIN/COMMIT/ROLLBACK TRANSACTION, a batch that starts
// with a procedure name (an implicit EXEC).
// Text compares case-insensitively (text columns are COLLATE NOCASE). Dates are kept as text
// 'yyyy-MM-dd HH:mm:ss.fffffff' (local time, as GETDATE()). A statement it cannot run is logged on stderr and answered
// with an error (208 unknown object, 207 unknown column, 102 syntax, 2627/2601 duplicate key, 547 constraint, 515 NULL).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Parser turns each batch or procedure text into a tree of statements. Engine then walks that
    /// tree itself for blocks, IF, WHILE, variables, EXEC and RETURN, and turns every other
    /// statement into SQLite SQL through Translator, binding the T-SQL variables as parameters.
    /// Each expression or condition is run by wrapping it in a SELECT and asking SQLite for the
    /// single value. Catalog keeps the declared column types and the procedure texts both in memory
    /// and in the __tds_columns and __tds_procs tables, shares them across connections under one
    /// lock, and parses the procedures again in Load, so EnsureMeta has to run before Load. Results
    /// go to an IResults sink: the TDS writer of a request, NullResults for schema scripts, or
    /// Collector while the MERGE rows are run one by one.
    /// </summary>
    sealed class ProcParam { public string Name; public SqlType Type; public List<Tok> Default; public bool Output; }

    sealed class ProcInfo { public string Name; public List<ProcParam> Params = new(); public List<Stmt> Body; public string Text; }

    /// <summary>Declared column types of tables and views, and the stored procedures; both are kept in the SQLite file.</summary>
    sealed class Catalog
    {
        readonly Dictionary<string, TableInfo> tables = new(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, ProcInfo> procs = new(StringComparer.OrdinalIgnoreCase);
        readonly object gate = new();

        public TableInfo Table(string name) { if (name == null) return null; lock (gate) return tables.TryGetValue(name, out var t) ? t : null; }
        public ProcInfo Proc(string name) { lock (gate) return procs.TryGetValue(name, out var p) ? p : null; }

        public static void EnsureMeta(SqliteConnection db)
        {
            Engine.Exec(db, "CREATE TABLE IF NOT EXISTS __tds_columns (tbl TEXT NOT NULL COLLATE NOCASE, ord INTEGER NOT NULL, col TEXT NOT NULL, type TEXT NOT NULL, ident INTEGER NOT NULL, isview INTEGER NOT NULL, PRIMARY KEY (tbl, ord))");
            Engine.Exec(db, "CREATE TABLE IF NOT EXISTS __tds_procs (name TEXT NOT NULL COLLATE NOCASE PRIMARY KEY, text TEXT NOT NULL)");
        }

        public void Load(SqliteConnection db)
        {
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = "SELECT tbl, col, type, ident, isview FROM __tds_columns ORDER BY tbl, ord";
                using var r = cmd.ExecuteReader();
                while (r.Read())
                {
                    var name = r.GetString(0);
                    if (!tables.TryGetValue(name, out var ti)) tables[name] = ti = new TableInfo { Name = name, IsView = r.GetInt64(4) != 0 };
                    ti.Cols.Add(new ColInfo { Name = r.GetString(1), Type = SqlType.Parse(r.GetString(2)), Identity = r.GetInt64(3) != 0 });
                }
            }
            var texts = new List<string>();
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = "SELECT text FROM __tds_procs";
                using var r = cmd.ExecuteReader();
                while (r.Read()) texts.Add(r.GetString(0));
            }
            foreach (var text in texts)
            {
                try { var p = Parser.ParseProcedure(Lexer.Normalize(Lexer.Lex(text)), text); procs[p.Name] = p; }
                catch (Exception ex) { Engine.Log("stored procedure could not be parsed again: " + ex.Message, text, null); }
            }
        }

        public void SetTable(SqliteConnection db, TableInfo ti)
        {
            lock (gate)
            {
                Engine.Exec(db, "DELETE FROM __tds_columns WHERE tbl = @t", ("@t", ti.Name));
                for (int i = 0; i < ti.Cols.Count; i++)
                    Engine.Exec(db, "INSERT INTO __tds_columns VALUES (@t, @o, @c, @ty, @id, @v)", ("@t", ti.Name), ("@o", i), ("@c", ti.Cols[i].Name),
                        ("@ty", ti.Cols[i].Type.ToString()), ("@id", ti.Cols[i].Identity ? 1 : 0), ("@v", ti.IsView ? 1 : 0));
                tables[ti.Name] = ti;
            }
        }

        public void SetProc(SqliteConnection db, ProcInfo p)
        {
            lock (gate)
            {
                Engine.Exec(db, "INSERT OR REPLACE INTO __tds_procs VALUES (@n, @t)", ("@n", p.Name), ("@t", p.Text));
                procs[p.Name] = p;
            }
        }
    }

    // ---------------------------------------------------------------- statements

    abstract class Stmt { public List<Tok> Toks; public string Source; public string Text => Toks == null || Toks.Count == 0 || Source == null ? "" : Source.Substring(Toks[0].Pos, Math.Min(Source.Length, Toks[^1].End) - Toks[0].Pos); }
    sealed class BlockStmt : Stmt { public List<Stmt> Body = new(); }
    sealed class IfStmt : Stmt { public List<Tok> Cond; public Stmt Then, Else; }
    sealed class WhileStmt : Stmt { public List<Tok> Cond; public Stmt Body; }
    sealed class SimpleStmt : Stmt { public string Kind; } // BREAK, CONTINUE
    sealed class ReturnStmt : Stmt { public List<Tok> Expr; }
    sealed class DeclareStmt : Stmt { public List<(string name, SqlType type, List<Tok> init)> Vars = new(); }
    sealed class SetVarStmt : Stmt { public string Var; public string Op; public List<Tok> Expr; }
    sealed class SetOptionStmt : Stmt { }
    sealed class ExecStmt : Stmt { public string Proc; public string ReturnVar; public List<(string name, List<Tok> expr, bool output)> Args = new(); }
    sealed class SqlStmt : Stmt { }
    sealed class CreateProcStmt : Stmt { public ProcInfo Proc; }

    static class Parser
    {
        static readonly HashSet<string> StmtWords = new(StringComparer.OrdinalIgnoreCase)
        { "SELECT", "INSERT", "UPDATE", "DELETE", "MERGE", "SET", "DECLARE", "IF", "ELSE", "WHILE", "BEGIN", "END", "RETURN", "EXEC", "EXECUTE",
          "PRINT", "BREAK", "CONTINUE", "CREATE", "ALTER", "DROP", "TRUNCATE", "COMMIT", "ROLLBACK", "SAVE", "USE", "RAISERROR", "THROW", "GRANT", "WITH" };

        public static List<Stmt> ParseBatch(string text, Catalog cat)
        {
            var t = Lexer.Normalize(Lexer.Lex(text));
            var r = new List<Stmt>();
            int i = 0;
            // a batch may start with a procedure name: an implicit EXEC
            if (t.Count > 0 && t[0].IsName && !StmtWords.Contains(t[0].V) && cat.Proc(t[0].V) != null)
                t.Insert(0, new Tok(TK.Ident, "EXEC") { Pos = t[0].Pos, End = t[0].Pos });
            while (i < t.Count)
            {
                if (t[i].K == TK.Semi) { i++; continue; }
                r.Add(ParseStmt(t, ref i, text));
            }
            return r;
        }

        public static ProcInfo ParseProcedure(List<Tok> t, string source)
        {
            int i = 0;
            if (t[i].Is("CREATE")) i++;
            if (!t[i].IsAny("PROCEDURE", "PROC")) throw new SqlError(102, "Incorrect syntax near '" + t[i].V + "'.");
            i++;
            var p = new ProcInfo { Name = t[i].V, Text = source };
            i++;
            // Only the last part of a dotted name is kept, so procedures with the same name in
            // different schemas are one catalog entry here, unlike SQL Server, where each schema
            // has its own.
            while (i + 1 < t.Count && t[i].K == TK.Dot) { p.Name = t[i + 1].V; i += 2; }
            bool paren = i < t.Count && t[i].K == TK.LP;
            if (paren) i++;
            while (i < t.Count && t[i].K == TK.Var)
            {
                var pp = new ProcParam { Name = t[i].V }; i++;
                if (t[i].Is("AS")) i++;
                pp.Type = SqlType.Parse(t, ref i);
                if (i < t.Count && t[i].IsOp("="))
                {
                    i++; int st = i;
                    while (i < t.Count && !(t[i].K == TK.Comma || t[i].K == TK.RP || t[i].IsAny("OUTPUT", "OUT", "AS"))) i++;
                    pp.Default = t.GetRange(st, i - st);
                }
                if (i < t.Count && t[i].IsAny("OUTPUT", "OUT")) { pp.Output = true; i++; }
                p.Params.Add(pp);
                if (i < t.Count && t[i].K == TK.Comma) i++;
            }
            if (paren && i < t.Count && t[i].K == TK.RP) i++;
            if (i >= t.Count || !t[i].Is("AS")) throw new SqlError(102, "Incorrect syntax near the procedure header of " + p.Name + ".");
            i++;
            p.Body = new List<Stmt>();
            while (i < t.Count)
            {
                if (t[i].K == TK.Semi) { i++; continue; }
                p.Body.Add(ParseStmt(t, ref i, source));
            }
            return p;
        }

        static bool StartsStmt(List<Tok> t, int i) => t[i].K == TK.Ident && StmtWords.Contains(t[i].V) && !(i > 0 && t[i - 1].Is("ON"));

        /// <summary>End (exclusive) of a plain statement starting at i: at ';' or the start of another statement at depth 0.</summary>
        static int StmtEnd(List<Tok> t, int i)
        {
            var first = t[i];
            bool merge = first.Is("MERGE");
            bool allowSelect = first.IsAny("INSERT", "WITH"), allowSet = first.Is("UPDATE"), allowDml = first.Is("WITH");
            if (first.Is("CREATE") && t.Count > i + 1 && t[i + 1].IsAny("VIEW", "PROCEDURE", "PROC", "FUNCTION", "TRIGGER")) return t.Count;
            int d = 0, caseD = 0;
            int j = i + 1;
            for (; j < t.Count; j++)
            {
                var x = t[j];
                if (x.K == TK.LP) { d++; continue; }
                if (x.K == TK.RP) { if (d == 0) return j; d--; continue; }
                if (d > 0) continue;
                if (x.K == TK.Semi) return j;
                if (x.Is("CASE")) { caseD++; continue; }
                if (x.Is("END") && caseD > 0) { caseD--; continue; }
                if (caseD > 0 || merge) continue;
                if (!StartsStmt(t, j)) continue;
                if (x.Is("SELECT"))
                {
                    if (t[j - 1].IsAny("UNION", "ALL", "EXCEPT", "INTERSECT")) continue;
                    if (allowSelect) { allowSelect = false; allowDml = false; continue; }
                }
                if (x.Is("SET") && allowSet) { allowSet = false; continue; }
                if (allowDml && x.IsAny("INSERT", "UPDATE", "DELETE", "MERGE")) { allowDml = false; allowSelect = x.Is("INSERT"); allowSet = x.Is("UPDATE"); merge = x.Is("MERGE"); continue; }
                if (x.Is("WITH") && !(j + 2 < t.Count && t[j + 1].IsName && (t[j + 2].Is("AS") || t[j + 2].K == TK.LP))) continue;
                return j;
            }
            return j;
        }

        static List<Tok> Range(List<Tok> t, int s, int e) => t.GetRange(s, e - s);

        /// <summary>Condition of IF/WHILE: tokens up to the start of the next statement at depth 0.</summary>
        static List<Tok> Cond(List<Tok> t, ref int i)
        {
            int st = i, d = 0, caseD = 0;
            for (; i < t.Count; i++)
            {
                var x = t[i];
                if (x.K == TK.LP) d++;
                else if (x.K == TK.RP) d--;
                else if (d == 0 && x.Is("CASE")) caseD++;
                else if (d == 0 && x.Is("END") && caseD > 0) caseD--;
                else if (d == 0 && caseD == 0 && StartsStmt(t, i) && !x.Is("ELSE")) break;
            }
            return Range(t, st, i);
        }

        public static Stmt ParseStmt(List<Tok> t, ref int i, string src)
        {
            int st = i;
            Stmt s = Parse1(t, ref i, src);
            s.Source = src;
            s.Toks ??= Range(t, st, Math.Max(st + 1, Math.Min(i, t.Count)));
            return s;
        }

        static Stmt Parse1(List<Tok> t, ref int i, string src)
        {
            var x = t[i];
            Tok next = i + 1 < t.Count ? t[i + 1] : null;
            if (x.Is("BEGIN") && !(next != null && next.IsAny("TRAN", "TRANSACTION", "TRY", "CATCH", "DISTRIBUTED")))
            {
                i++;
                var b = new BlockStmt();
                while (i < t.Count && !t[i].Is("END"))
                {
                    if (t[i].K == TK.Semi) { i++; continue; }
                    b.Body.Add(ParseStmt(t, ref i, src));
                }
                if (i >= t.Count) throw new SqlError(102, "Incorrect syntax: BEGIN without END.");
                i++;
                if (i < t.Count && t[i].K == TK.Semi) i++;
                return b;
            }
            if (x.Is("BEGIN") && next.IsAny("TRY", "CATCH")) throw new SqlError(102, "TRY/CATCH is not in the stand-in's T-SQL subset.");
            if (x.Is("IF"))
            {
                i++;
                var s = new IfStmt { Cond = Cond(t, ref i) };
                if (i >= t.Count) throw new SqlError(102, "Incorrect syntax near 'IF'.");
                s.Then = ParseStmt(t, ref i, src);
                while (i < t.Count && t[i].K == TK.Semi) i++;
                if (i < t.Count && t[i].Is("ELSE")) { i++; s.Else = ParseStmt(t, ref i, src); }
                return s;
            }
            if (x.Is("WHILE"))
            {
                i++;
                var s = new WhileStmt { Cond = Cond(t, ref i) };
                s.Body = ParseStmt(t, ref i, src);
                return s;
            }
            if (x.IsAny("BREAK", "CONTINUE")) { i++; return new SimpleStmt { Kind = x.V.ToUpperInvariant() }; }
            if (x.Is("RETURN"))
            {
                i++;
                int st = i;
                if (i < t.Count && t[i].K != TK.Semi && !StartsStmt(t, i)) i = StmtEnd(t, i - 1);
                return new ReturnStmt { Expr = Range(t, st, i) };
            }
            if (x.Is("DECLARE"))
            {
                int end = StmtEnd(t, i);
                var s = new DeclareStmt();
                foreach (var (a, b) in Lexer.SplitCommas(t, i + 1, end))
                {
                    int k = a;
                    if (t[k].K != TK.Var) throw new SqlError(102, "Incorrect syntax near 'DECLARE'.");
                    string name = t[k].V; k++;
                    if (k < b && t[k].Is("AS")) k++;
                    if (k < b && t[k].Is("TABLE")) throw new SqlError(102, "Table variables are not in the stand-in's T-SQL subset.");
                    var ty = SqlType.Parse(t, ref k);
                    List<Tok> init = null;
                    if (k < b && t[k].IsOp("=")) init = Range(t, k + 1, b);
                    s.Vars.Add((name, ty, init));
                }
                i = end;
                return s;
            }
            if (x.Is("SET") && next != null && next.K == TK.Var)
            {
                int end = StmtEnd(t, i);
                var op = t[i + 2];
                if (op.K != TK.Op || !(op.V is "=" or "+=" or "-=" or "*=" or "/=")) throw new SqlError(102, "Incorrect syntax near '" + op.V + "'.");
                var s = new SetVarStmt { Var = next.V, Op = op.V, Expr = Range(t, i + 3, end) };
                i = end;
                return s;
            }
            if (x.Is("SET") || x.IsAny("USE", "PRINT", "GRANT"))
            {
                int end = StmtEnd(t, i);
                var s = new SetOptionStmt { Toks = Range(t, i, end) };
                i = end;
                return s;
            }
            if (x.IsAny("EXEC", "EXECUTE"))
            {
                int end = StmtEnd(t, i);
                var s = new ExecStmt { Toks = Range(t, i, end) };
                int k = i + 1;
                if (k + 1 < end && t[k].K == TK.Var && t[k + 1].IsOp("=")) { s.ReturnVar = t[k].V; k += 2; }
                if (k < end && (t[k].K == TK.LP || t[k].K == TK.Str || t[k].K == TK.Var)) throw new SqlError(102, "Dynamic SQL is not in the stand-in's T-SQL subset.");
                s.Proc = t[k].V; k++;
                while (k + 1 < end && t[k].K == TK.Dot) { s.Proc = t[k + 1].V; k += 2; }
                foreach (var (a, b) in Lexer.SplitCommas(t, k, end))
                {
                    int aa = a, bb = b; string name = null; bool output = false;
                    if (bb - aa >= 2 && t[aa].K == TK.Var && t[aa + 1].IsOp("=")) { name = t[aa].V; aa += 2; }
                    if (bb > aa && t[bb - 1].IsAny("OUTPUT", "OUT")) { output = true; bb--; }
                    s.Args.Add((name, Range(t, aa, bb), output));
                }
                i = end;
                return s;
            }
            if (x.Is("CREATE") && next != null && next.IsAny("PROCEDURE", "PROC"))
            {
                // the procedure is parsed from its own text, as Catalog.Load does, so that its statements' token
                // positions count from the start of that text
                var sub = Range(t, i, t.Count);
                var text = src.Substring(t[i].Pos);
                var p = ParseProcedure(Lexer.Normalize(Lexer.Lex(text)), text);
                i = t.Count;
                return new CreateProcStmt { Proc = p, Toks = sub };
            }
            {
                int end = StmtEnd(t, i);
                if (end == i) end = i + 1;
                var s = new SqlStmt { Toks = Range(t, i, end) };
                i = end;
                return s;
            }
        }
    }

    // ---------------------------------------------------------------- execution

    /// <summary>Where results go: the TDS writer of the request, or nothing (schema loading).</summary>
    interface IResults
    {
        void ResultSet(List<(string name, SqlType type)> cols, List<object[]> rows);
        void Done(int kind, ushort curCmd, long count, bool hasCount);   // kind: 0 DONE, 1 DONEINPROC
        void ReturnStatus(int value);
        void DoneProc();
        void TranChange(int type, long oldId, long newId);
    }

    sealed class NullResults : IResults
    {
        public void ResultSet(List<(string, SqlType)> cols, List<object[]> rows) { }
        public void Done(int kind, ushort curCmd, long count, bool hasCount) { }
        public void ReturnStatus(int value) { }
        public void DoneProc() { }
        public void TranChange(int type, long oldId, long newId) { }
    }

    sealed class Var { public SqlType Type; public object Value; }

    enum Flow { Next, Break, Continue, Return }

    /// <summary>One client connection's state and the interpreter.</summary>
    sealed partial class Engine : IDisposable
    {
        public readonly SqliteConnection Db;
        public readonly Catalog Cat;
        readonly Inference inf;
        public bool NoCount;
        public int TranCount;
        public long TxId;
        static long txCounter;
        long rowCount;
        int procDepth;
        IResults outp = new NullResults();

        public static readonly object LogGate = new();
        static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_TRACE") == "1";
        public static void Log(string error, string tsql, string sqlite)
        {
            lock (LogGate)
            {
                Console.Error.WriteLine("[SqlServerStandIn] cannot run: " + error);
                if (tsql != null) Console.Error.WriteLine("    T-SQL:  " + tsql.Trim().Replace("\n", "\n            "));
                if (sqlite != null) Console.Error.WriteLine("    SQLite: " + sqlite);
            }
        }

        public Engine(string dataFile, Catalog cat)
        {
            Cat = cat;
            inf = new Inference(cat);
            Db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = dataFile, Pooling = false, DefaultTimeout = 60 }.ToString());
            Db.Open();
            Exec(Db, "PRAGMA foreign_keys = ON");
            Functions.Register(Db);
        }

        public void Dispose() { try { Db.Dispose(); } catch { } }

        public static void Exec(SqliteConnection db, string sql, params (string, object)[] ps)
        {
            using var cmd = db.CreateCommand();
            cmd.CommandText = sql;
            foreach (var (n, v) in ps) cmd.Parameters.AddWithValue(n, v ?? DBNull.Value);
            cmd.ExecuteNonQuery();
        }

        /// <summary>Connection reset (pooled connection reused): roll back and restore the session options.</summary>
        public void Reset()
        {
            // Only the open transaction and NOCOUNT are reset here; SQL Server's connection reset
            // also restores the other SET options and drops session objects such as temporary
            // tables.
            if (TranCount > 0) { try { Exec(Db, "ROLLBACK"); } catch { } TranCount = 0; }
            NoCount = false;
        }

        // ------------------------------------------------ entry points

        /// <summary>Runs a text batch. Errors are thrown as SqlError after the statement text is logged.</summary>
        public void RunBatch(string text, Dictionary<string, Var> parameters, IResults results, bool inRpc)
        {
            outp = results;
            if (Trace) lock (LogGate) Console.Error.WriteLine("[SqlServerStandIn] batch: " + text.Trim());
            var env = parameters ?? new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
            List<Stmt> stmts;
            try { stmts = Parser.ParseBatch(text, Cat); }
            catch (SqlError e) { Log(e.Message, text, null); throw; }
            bool saveNoCount = NoCount;
            if (inRpc) procDepth++;
            try { RunList(stmts, env); }
            finally { if (inRpc) { procDepth--; NoCount = saveNoCount; } }
        }

        /// <summary>Runs one batch of a schema script; a failing statement is logged and the next one runs.</summary>
        public void RunScriptBatch(string text)
        {
            outp = new NullResults();
            List<Stmt> stmts;
            try { stmts = Parser.ParseBatch(text, Cat); }
            catch (SqlError e) { Log(e.Number + ": " + e.Message, text, null); throw; }
            var env = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
            SqlError failed = null;
            foreach (var s in stmts)
            {
                try { Run(s, env); }
                catch (SqlError e) { failed = e; }
            }
            if (failed != null) throw failed;
        }

        /// <summary>Runs a stored procedure called by RPC. args: (name or null, value, type, output).</summary>
        public int RunProc(string name, List<(string name, object value, SqlType type, bool output)> args, IResults results, out Dictionary<string, Var> env)
        {
            outp = results;
            if (Trace) lock (LogGate) Console.Error.WriteLine("[SqlServerStandIn] rpc: " + name + " " + string.Join(", ", args.Select(a => a.name + "=" + a.value)));
            var p = Cat.Proc(name) ?? throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
            env = BindArgs(p, args.Select(a => (a.name, (Func<object>)(() => a.value))).ToList());
            return Call(p, env);
        }

        // ------------------------------------------------ procedures

        Dictionary<string, Var> BindArgs(ProcInfo p, List<(string name, Func<object> value)> args)
        {
            var env = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
            int pos = 0;
            foreach (var (n, v) in args)
            {
                ProcParam pp;
                if (n == null)
                {
                    if (pos >= p.Params.Count) throw new SqlError(8144, "Procedure or function " + p.Name + " has too many arguments specified.");
                    pp = p.Params[pos++];
                }
                else
                {
                    var nn = n.StartsWith("@") ? n : "@" + n;
                    pp = p.Params.FirstOrDefault(x => string.Equals(x.Name, nn, StringComparison.OrdinalIgnoreCase))
                         ?? throw new SqlError(8145, nn + " is not a parameter for procedure " + p.Name + ".");
                }
                env[pp.Name] = new Var { Type = pp.Type, Value = Conv.Coerce(v(), pp.Type) };
            }
            foreach (var pp in p.Params)
            {
                if (env.ContainsKey(pp.Name)) continue;
                if (pp.Default == null)
                {
                    // An OUTPUT parameter without a default that the caller leaves out starts as
                    // NULL here, while SQL Server raises error 201 for it as for any other
                    // parameter without a default.
                    if (pp.Output) { env[pp.Name] = new Var { Type = pp.Type }; continue; }
                    throw new SqlError(201, "Procedure or function '" + p.Name + "' expects parameter '" + pp.Name + "', which was not supplied.");
                }
                env[pp.Name] = new Var { Type = pp.Type, Value = Conv.Coerce(Eval(pp.Default, env, pp.Type), pp.Type) };
            }
            return env;
        }

        int Call(ProcInfo p, Dictionary<string, Var> env)
        {
            procDepth++;
            bool saveNoCount = NoCount;
            env["@__return"] = new Var { Type = SqlType.Int, Value = 0L };
            try { RunList(p.Body, env); }
            finally { procDepth--; NoCount = saveNoCount; }
            return (int)Convert.ToInt64(env["@__return"].Value ?? 0L);
        }

        // ------------------------------------------------ statements

        Flow RunList(List<Stmt> list, Dictionary<string, Var> env)
        {
            foreach (var s in list)
            {
                var f = Run(s, env);
                if (f != Flow.Next) return f;
            }
            return Flow.Next;
        }

        Flow Run(Stmt s, Dictionary<string, Var> env)
        {
            try { return Run1(s, env); }
            catch (SqlError e) when (!e.Data.Contains("logged"))
            {
                e.Data["logged"] = true;
                if (!(s is BlockStmt || s is IfStmt || s is WhileStmt)) Log(e.Number + ": " + e.Message, s.Text, e.Data["sqlite"] as string);
                throw;
            }
        }

        Func<string, SqlType> VarTypes(Dictionary<string, Var> env) => n => env.TryGetValue(n, out var v) ? v.Type : null;

        Flow Run1(Stmt s, Dictionary<string, Var> env)
        {
            switch (s)
            {
                case BlockStmt b: return RunList(b.Body, env);
                case IfStmt f:
                    if (Truth(f.Cond, env)) return Run(f.Then, env);
                    return f.Else != null ? Run(f.Else, env) : Flow.Next;
                case WhileStmt w:
                    while (Truth(w.Cond, env))
                    {
                        var fl = Run(w.Body, env);
                        if (fl == Flow.Break) break;
                        if (fl == Flow.Return) return fl;
                    }
                    return Flow.Next;
                case SimpleStmt sm: return sm.Kind == "BREAK" ? Flow.Break : Flow.Continue;
                case ReturnStmt r:
                    // Outside a procedure there is no @__return in the environment, so a value
                    // after RETURN in a plain batch is silently dropped, whereas SQL Server
                    // rejects a RETURN with a value in that context with error 178.
                    if (env.TryGetValue("@__return", out var rv) && r.Expr.Count > 0) rv.Value = Conv.Coerce(Eval(r.Expr, env, SqlType.Int), SqlType.Int);
                    return Flow.Return;
                case DeclareStmt d:
                    foreach (var (name, type, init) in d.Vars)
                        env[name] = new Var { Type = type, Value = init == null ? null : Conv.Coerce(Eval(init, env, type), type) };
                    return Flow.Next;
                case SetVarStmt sv:
                {
                    if (!env.TryGetValue(sv.Var, out var v)) throw new SqlError(137, "Must declare the scalar variable \"" + sv.Var + "\".");
                    var val = Eval(sv.Expr, env, v.Type);
                    if (sv.Op != "=")
                    {
                        var expr = new List<Tok> { new Tok(TK.Var, sv.Var), new Tok(TK.Op, sv.Op.Substring(0, 1)), new Tok(TK.LP, "(") };
                        expr.AddRange(sv.Expr); expr.Add(new Tok(TK.RP, ")"));
                        val = Eval(expr, env, v.Type);
                    }
                    v.Value = Conv.Coerce(val, v.Type);
                    rowCount = 1;
                    return Flow.Next;
                }
                case SetOptionStmt o: SetOption(o.Toks); return Flow.Next;
                case ExecStmt ex: RunExec(ex, env); return Flow.Next;
                case CreateProcStmt cp:
                    if (Cat.Proc(cp.Proc.Name) != null) throw new SqlError(2714, "There is already an object named '" + cp.Proc.Name + "' in the database.");
                    Cat.SetProc(Db, cp.Proc);
                    return Flow.Next;
                case SqlStmt q: RunSql(q.Toks, env); return Flow.Next;
            }
            return Flow.Next;
        }

        void SetOption(List<Tok> t)
        {
            if (t.Count >= 3 && t[0].Is("SET") && t[1].Is("NOCOUNT")) NoCount = t[2].Is("ON");
            // other SET options (IMPLICIT_TRANSACTIONS OFF, IDENTITY_INSERT, ANSI_*, XACT_ABORT, ...), USE, PRINT: nothing to do
        }

        void RunExec(ExecStmt ex, Dictionary<string, Var> env)
        {
            if (ex.Proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) throw new SqlError(102, "Dynamic SQL is not in the stand-in's T-SQL subset.");
            var p = Cat.Proc(ex.Proc) ?? throw new SqlError(2812, "Could not find stored procedure '" + ex.Proc + "'.");
            // @p = DEFAULT: leave the parameter to its default
            var args = ex.Args.Where(a => !(a.name != null && a.expr.Count == 1 && a.expr[0].Is("DEFAULT")))
                .Select(a => (a.name, (Func<object>)(() => Eval(a.expr, env, null)))).ToList();
            var penv = BindArgs(p, args);
            int ret = Call(p, penv);
            for (int i = 0; i < ex.Args.Count; i++)
            {
                var a = ex.Args[i];
                if (!a.output || a.expr.Count != 1 || a.expr[0].K != TK.Var) continue;
                var pp = a.name != null ? p.Params.FirstOrDefault(x => string.Equals(x.Name, a.name, StringComparison.OrdinalIgnoreCase)) : p.Params.ElementAtOrDefault(i);
                if (pp != null && env.TryGetValue(a.expr[0].V, out var target)) target.Value = Conv.Coerce(penv[pp.Name].Value, target.Type);
            }
            if (ex.ReturnVar != null && env.TryGetValue(ex.ReturnVar, out var rv)) rv.Value = (long)ret;
            if (procDepth == 0) { outp.ReturnStatus(ret); outp.DoneProc(); }
        }

        // ------------------------------------------------ expressions

        SqliteCommand Command(string sql, List<Tok> toks, Dictionary<string, Var> env)
        {
            var cmd = Db.CreateCommand();
            cmd.CommandText = sql;
            var seen = new HashSet<string>();
            foreach (var x in toks)
            {
                if (x.K != TK.Var && !(x.K == TK.SysVar)) continue;
                string n = x.K == TK.SysVar ? (x.V.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase) ? "@__rowcount" : null) : x.V.ToLowerInvariant();
                if (n == null || !seen.Add(n)) continue;
                object v = n == "@__rowcount" ? rowCount : env.TryGetValue(n, out var vv) ? vv.Value : throw new SqlError(137, "Must declare the scalar variable \"" + x.V + "\".");
                cmd.Parameters.AddWithValue(n, v ?? DBNull.Value);
            }
            return cmd;
        }

        object Eval(List<Tok> expr, Dictionary<string, Var> env, SqlType want)
        {
            if (expr.Count == 1)
            {
                var x = expr[0];
                if (x.K == TK.Var && env.TryGetValue(x.V, out var v)) return v.Value;
                if (x.Is("NULL")) return null;
                if (x.K == TK.Str) return x.V;
                if (x.K == TK.Num && long.TryParse(x.V, out var l)) return l;
            }
            var t = new List<Tok> { Tok.Kw("SELECT") };
            t.AddRange(expr);
            return Scalar(t, env);
        }

        object Scalar(List<Tok> t, Dictionary<string, Var> env)
        {
            var sql = Translator.Translate(t, VarTypes(env));
            try
            {
                using var cmd = Command(sql, t, env);
                var r = cmd.ExecuteScalar();
                return r is DBNull ? null : r;
            }
            catch (SqliteException e) { throw Map(e, sql); }
        }

        bool Truth(List<Tok> cond, Dictionary<string, Var> env)
        {
            var t = new List<Tok> { Tok.Kw("SELECT"), Tok.Kw("CASE"), Tok.Kw("WHEN") };
            t.AddRange(cond);
            t.AddRange(new[] { Tok.Kw("THEN"), new Tok(TK.Num, "1"), Tok.Kw("ELSE"), new Tok(TK.Num, "0"), Tok.Kw("END") });
            return Convert.ToInt64(Scalar(t, env) ?? 0L) == 1;
        }

        /// <summary>
        /// Only the SQLite messages listed here get SQL Server numbers, and any other message is
        /// passed on as error 50000, a number SQL Server keeps for user-raised messages.
        /// </summary>
        static SqlError Map(SqliteException e, string sql)
        {
            var mm = System.Text.RegularExpressions.Regex.Match(e.Message, @"^SQLite Error \d+: '(.*)'\.?$", System.Text.RegularExpressions.RegexOptions.Singleline);
            string msg = mm.Success ? mm.Groups[1].Value : e.Message;
            SqlError r;
            if (msg.StartsWith("no such table:") || msg.StartsWith("no such view")) r = new SqlError(208, "Invalid object name '" + msg.Substring(msg.IndexOf(':') + 1).Trim() + "'.");
            else if (msg.StartsWith("no such column:")) r = new SqlError(207, "Invalid column name '" + msg.Substring(15).Trim() + "'.");
            else if (msg.StartsWith("no such function:")) r = new SqlError(195, "'" + msg.Substring(17).Trim() + "' is not a recognized built-in function name.");
            else if (msg.StartsWith("UNIQUE constraint failed")) r = new SqlError(2627, "Violation of UNIQUE KEY constraint. Cannot insert duplicate key. (" + msg + ")", 14);
            else if (msg.StartsWith("NOT NULL constraint failed")) r = new SqlError(515, "Cannot insert the value NULL into column '" + msg.Substring(msg.IndexOf(':') + 1).Trim() + "'; column does not allow nulls.");
            else if (msg.StartsWith("FOREIGN KEY constraint failed")) r = new SqlError(547, "The statement conflicted with a FOREIGN KEY constraint.");
            else if (msg.Contains("syntax error") || msg.Contains("incomplete input")) r = new SqlError(102, "Incorrect syntax (" + msg + ").");
            else if (msg.Contains("already exists")) r = new SqlError(2714, "There is already an object named that in the database. (" + msg + ")");
            else r = new SqlError(50000, msg);
            r.Data["sqlite"] = sql;
            return r;
        }

        // ------------------------------------------------ SQL statements

        static ushort CurCmd(Tok first) => first.Is("SELECT") ? (ushort)0xC1 : first.Is("INSERT") ? (ushort)0xC3 : first.Is("DELETE") ? (ushort)0xC4 : first.Is("UPDATE") ? (ushort)0xC5 : (ushort)0;

        void Done(Tok first, long count, bool counted)
        {
            rowCount = count;
            outp.Done(procDepth > 0 ? 1 : 0, CurCmd(first), count, counted && !NoCount);
        }

        void RunSql(List<Tok> t, Dictionary<string, Var> env)
        {
            var first = t[0];
            if (first.Is("SELECT") || (first.Is("WITH") && t.Any(x => x.Is("SELECT")) && !t.Any(x => x.IsAny("INSERT", "UPDATE", "DELETE"))))
            {
                int sel = t.FindIndex(x => x.Is("SELECT"));
                var items = Inference.SelectItems(t, sel, out int after);
                if (items.Count > 0 && t[items[0].s].K == TK.Var && items[0].e - items[0].s > 1 && t[items[0].s + 1].IsOp("="))
                { SelectAssign(t, sel, items, after, env); return; }
                Query(t, env, sel, null);
                return;
            }
            if (first.IsAny("INSERT", "UPDATE", "DELETE")) { Dml(t, env); return; }
            if (first.Is("MERGE")) { Merge(t, env); return; }
            if (first.IsAny("BEGIN", "COMMIT", "ROLLBACK")) { Transaction(t); return; }
            if (first.Is("CREATE")) { Ddl(t, env); return; }
            if (first.IsAny("END", "ELSE")) throw new SqlError(156, "Incorrect syntax near the keyword '" + first.V + "'.");
            throw new SqlError(102, "Incorrect syntax near '" + first.V + "' (not in the stand-in's T-SQL subset).");
        }

        void SelectAssign(List<Tok> t, int sel, List<(int s, int e)> items, int after, Dictionary<string, Var> env)
        {
            var q = new List<Tok>(t.GetRange(0, sel + 1));
            var targets = new List<Var>();
            int listStart = items[0].s;
            q.AddRange(t.GetRange(sel + 1, listStart - sel - 1)); // DISTINCT / TOP
            for (int k = 0; k < items.Count; k++)
            {
                var (s, e) = items[k];
                if (t[s].K != TK.Var || !t[s + 1].IsOp("=")) throw new SqlError(141, "A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
                if (!env.TryGetValue(t[s].V, out var v)) throw new SqlError(137, "Must declare the scalar variable \"" + t[s].V + "\".");
                targets.Add(v);
                if (k > 0) q.Add(new Tok(TK.Comma, ","));
                q.AddRange(t.GetRange(s + 2, e - s - 2));
            }
            q.AddRange(t.GetRange(after, t.Count - after));
            var sql = Translator.Translate(q, VarTypes(env));
            try
            {
                using var cmd = Command(sql, q, env);
                using var r = cmd.ExecuteReader();
                long n = 0;
                while (r.Read())
                {
                    n++;
                    for (int k = 0; k < targets.Count; k++) targets[k].Value = Conv.Coerce(r.IsDBNull(k) ? null : r.GetValue(k), targets[k].Type);
                }
                rowCount = n;
            }
            catch (SqliteException e) { throw Map(e, sql); }
        }

        /// <summary>Runs a statement that returns rows and sends them. types: known column types (OUTPUT), else inferred.</summary>
        void Query(List<Tok> t, Dictionary<string, Var> env, int sel, List<(string name, SqlType type)> known)
        {
            var sql = Translator.Translate(t, VarTypes(env));
            var rows = new List<object[]>();
            var names = new List<string>();
            try
            {
                using var cmd = Command(sql, t, env);
                using var r = cmd.ExecuteReader();
                for (int k = 0; k < r.FieldCount; k++) names.Add(r.GetName(k));
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    for (int k = 0; k < row.Length; k++) row[k] = r.IsDBNull(k) ? null : r.GetValue(k);
                    rows.Add(row);
                }
            }
            catch (SqliteException e) { throw Map(e, sql); }
            List<(string name, SqlType type)> inferred = known;
            if (inferred == null && sel >= 0)
            {
                try { inferred = inf.SelectColumns(t, sel, new Scope { VarType = VarTypes(env) }); }
                catch (Exception ex) when (ex is not OutOfMemoryException) { inferred = null; }
            }
            var cols = new List<(string, SqlType)>();
            for (int k = 0; k < names.Count; k++)
                cols.Add((known != null && known.Count == names.Count ? known[k].name : names[k], InferredType(inferred, names, k) ?? GuessType(rows, k)));
            for (int n = 0; n < rows.Count; n++)
                for (int k = 0; k < cols.Count; k++)
                {
                    try { rows[n][k] = Conv.ToClr(rows[n][k], cols[k].Item2); }
                    catch (Exception ex) when (ex is FormatException or OverflowException or InvalidCastException)
                    { throw new SqlError(245, "Conversion failed when converting the value '" + rows[n][k] + "' of column '" + cols[k].Item1 + "' to data type " + cols[k].Item2 + "."); }
                }
            outp.ResultSet(cols, rows);
            Done(t[0], rows.Count, true);
        }

        /// <summary>The inferred type of result column k: by position when the counts agree, else by name; null if unknown.</summary>
        static SqlType InferredType(List<(string name, SqlType type)> inferred, List<string> names, int k) =>
            inferred == null ? null : inferred.Count == names.Count ? inferred[k].type
                : inferred.FirstOrDefault(c => string.Equals(c.name, names[k], StringComparison.OrdinalIgnoreCase)).type;

        /// <summary>
        /// When inference gives no type, the type is taken from the values sent. For example, a
        /// column whose values are 5 and then 3000000000 ends up bigint. A column that holds only
        /// NULLs, or a result with no rows, is reported as int, where SQL Server reports the
        /// column's declared type.
        /// </summary>
        static SqlType GuessType(List<object[]> rows, int k)
        {
            SqlType ty = null;
            foreach (var row in rows)
            {
                if (row[k] == null) continue;
                var g = Conv.TypeOfDbValue(row[k]);
                if (ty == null || (g.Name == "bigint" && ty.Name == "int") || (g.Len < 0 && ty.IsText)) ty = g;
            }
            return ty ?? SqlType.Int;
        }

        /// <summary>INSERT/UPDATE/DELETE, with OUTPUT turned into RETURNING.</summary>
        void Dml(List<Tok> t, Dictionary<string, Var> env)
        {
            var first = t[0];
            int k = 1;
            if (first.Is("INSERT") && k < t.Count && t[k].Is("INTO")) k++;
            if (first.Is("DELETE") && k < t.Count && t[k].Is("FROM")) k++;
            // DELETE t FROM ...: only the plain form
            if (first.Is("DELETE") && k < t.Count && t[k].IsName && k + 1 < t.Count && t[k + 1].Is("FROM")) throw new SqlError(102, "DELETE alias FROM ... is not in the stand-in's T-SQL subset.");
            string table = t[k].V;
            int outIdx = -1, d = 0;
            for (int i = k; i < t.Count; i++) { if (t[i].K == TK.LP) d++; else if (t[i].K == TK.RP) d--; else if (d == 0 && t[i].Is("OUTPUT")) { outIdx = i; break; } }
            if (outIdx < 0)
            {
                if (first.Is("UPDATE") && HasFromClause(t)) throw new SqlError(102, "UPDATE ... FROM is not in the stand-in's T-SQL subset; use UPDATE t SET c = (SELECT ...) WHERE ....");
                var sql = Translator.Translate(t, VarTypes(env));
                try
                {
                    using var cmd = Command(sql, t, env);
                    long n = cmd.ExecuteNonQuery();
                    Done(first, n, true);
                }
                catch (SqliteException e) { throw Map(e, sql); }
                return;
            }
            int outEnd = outIdx + 1; d = 0;
            for (; outEnd < t.Count; outEnd++)
            {
                if (t[outEnd].K == TK.LP) d++; else if (t[outEnd].K == TK.RP) d--;
                else if (d == 0 && t[outEnd].IsAny("VALUES", "SELECT", "WHERE", "FROM", "DEFAULT", "INTO") || t[outEnd].K == TK.Semi) break;
            }
            if (outEnd < t.Count && t[outEnd].Is("INTO")) throw new SqlError(102, "OUTPUT ... INTO is not in the stand-in's T-SQL subset.");
            var outList = t.GetRange(outIdx + 1, outEnd - outIdx - 1);
            var ret = new List<Tok>();
            foreach (var x in outList)
            {
                if (x.IsName && (string.Equals(x.V, "INSERTED", StringComparison.OrdinalIgnoreCase) || string.Equals(x.V, "DELETED", StringComparison.OrdinalIgnoreCase))) { ret.Add(null); continue; }
                if (x.K == TK.Dot && ret.Count > 0 && ret[^1] == null) { ret.RemoveAt(ret.Count - 1); continue; }
                ret.Add(x);
            }
            ret.RemoveAll(x => x == null);
            var stmt = new List<Tok>(t.GetRange(0, outIdx));
            stmt.AddRange(t.GetRange(outEnd, t.Count - outEnd));
            if (stmt.Count > 0 && stmt[^1].K == TK.Semi) stmt.RemoveAt(stmt.Count - 1);
            stmt.Add(Tok.Kw("RETURNING"));
            stmt.AddRange(ret);
            // column types of the OUTPUT list: the target table's columns
            var scope = new Scope { VarType = VarTypes(env) };
            scope.Sources.Add(new Source { Table = table, Alias = "INSERTED" });
            scope.Sources.Add(new Source { Table = table, Alias = "DELETED" });
            scope.Sources.Add(new Source { Table = table, Alias = table });
            var known = new List<(string, SqlType)>();
            foreach (var (s, e) in Lexer.SplitCommas(outList, 0, outList.Count))
            {
                string name = outList[e - 1].IsName ? outList[e - 1].V : "";
                int ee = e;
                if (e - s >= 2 && outList[e - 2].Is("AS")) ee = e - 2;
                known.Add((name, inf.Expr(outList, s, ee, scope) ?? SqlType.Int));
            }
            Query(stmt, env, -1, known);
        }

        static bool HasFromClause(List<Tok> t)
        {
            int d = 0;
            for (int i = 1; i < t.Count; i++) { if (t[i].K == TK.LP) d++; else if (t[i].K == TK.RP) d--; else if (d == 0 && t[i].Is("FROM")) return true; }
            return false;
        }

        /// <summary>EF's MERGE [T] USING (VALUES (...), ...) AS i (cols) ON 1=0 WHEN NOT MATCHED THEN INSERT (...) VALUES (...) OUTPUT ...;</summary>
        void Merge(List<Tok> t, Dictionary<string, Var> env)
        {
            int k = 1;
            if (t[k].Is("INTO")) k++;
            var target = t[k];
            int usingIdx = t.FindIndex(x => x.Is("USING"));
            if (usingIdx < 0 || t[usingIdx + 1].K != TK.LP || !t[usingIdx + 2].Is("VALUES")) throw new SqlError(102, "Only EF's MERGE ... USING (VALUES ...) ON 1=0 form is supported.");
            int valEnd = Lexer.Match(t, usingIdx + 1);
            var rows = new List<List<Tok>>();
            for (int i = usingIdx + 3; i < valEnd; i++)
                if (t[i].K == TK.LP) { int m = Lexer.Match(t, i); rows.Add(t.GetRange(i + 1, m - i - 1)); i = m; }
            int a = valEnd + 1;
            if (t[a].Is("AS")) a++;
            string alias = t[a].V; a++;
            int colsEnd = Lexer.Match(t, a);
            var srcCols = new List<string>();
            for (int i = a + 1; i < colsEnd; i++) if (t[i].IsName) srcCols.Add(t[i].V);
            int ins = t.FindIndex(colsEnd, x => x.Is("INSERT"));
            int notMatched = t.FindIndex(colsEnd, x => x.Is("NOT"));
            if (ins < 0 || notMatched < 0 || t.FindIndex(colsEnd, x => x.Is("MATCHED") && t.IndexOf(x) > 0 && !t[t.IndexOf(x) - 1].Is("NOT")) >= 0)
                throw new SqlError(102, "Only EF's MERGE ... WHEN NOT MATCHED THEN INSERT form is supported.");
            int end = t.Count; if (t[^1].K == TK.Semi) end--;
            var insertPart = t.GetRange(ins, end - ins); // INSERT (cols) VALUES (...) OUTPUT ...
            List<(string, SqlType)> known = null;
            var all = new List<object[]>();
            var saved = outp;
            var collector = new Collector();
            outp = collector;
            try
            {
                foreach (var row in rows)
                {
                    var vals = Lexer.SplitCommas(row, 0, row.Count);
                    var stmt = new List<Tok> { insertPart[0], Tok.Kw("INTO"), target };
                    for (int i = 1; i < insertPart.Count; i++)
                    {
                        var x = insertPart[i];
                        if (x.IsName && string.Equals(x.V, alias, StringComparison.OrdinalIgnoreCase) && i + 2 < insertPart.Count && insertPart[i + 1].K == TK.Dot)
                        {
                            int ci = srcCols.FindIndex(c => string.Equals(c, insertPart[i + 2].V, StringComparison.OrdinalIgnoreCase));
                            if (ci < 0) throw new SqlError(207, "Invalid column name '" + insertPart[i + 2].V + "'.");
                            stmt.Add(new Tok(TK.LP, "(")); stmt.AddRange(row.GetRange(vals[ci].s, vals[ci].e - vals[ci].s)); stmt.Add(new Tok(TK.RP, ")"));
                            i += 2; continue;
                        }
                        stmt.Add(x);
                    }
                    Dml(stmt, env);
                }
            }
            finally { outp = saved; }
            foreach (var rs in collector.Sets) { known ??= rs.cols; all.AddRange(rs.rows); }
            if (known != null) { outp.ResultSet(known, all); }
            Done(t[0], rows.Count, true);
        }

        sealed class Collector : IResults
        {
            public List<(List<(string, SqlType)> cols, List<object[]> rows)> Sets = new();
            public void ResultSet(List<(string, SqlType)> cols, List<object[]> rows) => Sets.Add((cols, rows));
            public void Done(int kind, ushort curCmd, long count, bool hasCount) { }
            public void ReturnStatus(int value) { }
            public void DoneProc() { }
            public void TranChange(int type, long oldId, long newId) { }
        }

        // ------------------------------------------------ transactions

        public void Begin()
        {
            if (TranCount == 0)
            {
                // BEGIN IMMEDIATE takes SQLite's write lock on the whole file at once, so while
                // this transaction is open, writes from every other connection wait for it. SQL
                // Server instead locks only the rows and pages a transaction touches.
                Exec(Db, "BEGIN IMMEDIATE");
                TxId = System.Threading.Interlocked.Increment(ref txCounter);
                outp.TranChange(8, 0, TxId);
            }
            TranCount++;
        }

        public void Commit()
        {
            if (TranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            if (--TranCount == 0) { Exec(Db, "COMMIT"); outp.TranChange(9, TxId, 0); }
        }

        public void Rollback()
        {
            if (TranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            Exec(Db, "ROLLBACK");
            TranCount = 0;
            outp.TranChange(10, TxId, 0);
        }

        public void SetResults(IResults r) => outp = r;

        /// <summary>BEGIN TRAN, COMMIT, ROLLBACK (the whole transaction).</summary>
        void Transaction(List<Tok> t)
        {
            var w = t[0];
            if (w.Is("BEGIN")) Begin();
            else if (w.Is("COMMIT")) Commit();
            else Rollback();
            rowCount = 0;
        }
    }
}
