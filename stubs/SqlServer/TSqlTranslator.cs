// This program stands in for SQL Server (it cannot run here): it answers Microsoft.Data.SqlClient over TDS and runs
// the statements on SQLite. This file holds the T-SQL lexer, the T-SQL data types and value conversions, the
// catalog of declared column types, the rewrite of T-SQL expressions into SQLite, and the inference of result
// column types. The T-SQL subset it runs is described at the top of TSqlEngine.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    enum TK { Ident, QIdent, Var, SysVar, Str, Num, Op, LP, RP, Comma, Semi, Dot, Hex }

    sealed class Tok
    {
        public TK K;
        public string V;      // identifier name (without brackets), string content, operator or number text
        public bool N;        // N'...' literal
        public bool Gen;      // made by the translator (a keyword to print as is)
        public int Pos, End;  // position in the source text
        public Tok(TK k, string v) { K = k; V = v; }
        public bool Is(string word) => K == TK.Ident && string.Equals(V, word, StringComparison.OrdinalIgnoreCase);
        public bool IsAny(params string[] words) => K == TK.Ident && words.Any(w => string.Equals(V, w, StringComparison.OrdinalIgnoreCase));
        public bool IsName => K == TK.Ident || K == TK.QIdent;
        public bool IsOp(string op) => K == TK.Op && V == op;
        public static Tok Kw(string word) => new Tok(TK.Ident, word) { Gen = true };
        public override string ToString() => K switch
        {
            TK.QIdent => "[" + V + "]",
            TK.Str => (N ? "N'" : "'") + V.Replace("'", "''") + "'",
            TK.Var or TK.SysVar or TK.Ident or TK.Num or TK.Op or TK.Hex => V,
            TK.LP => "(", TK.RP => ")", TK.Comma => ",", TK.Semi => ";", TK.Dot => ".", _ => V
        };
    }

    static class Lexer
    {
        public static List<Tok> Lex(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                int st = i;
                Tok t;
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*')
                {
                    int depth = 0;
                    while (i < n)
                    {
                        if (s[i] == '/' && i + 1 < n && s[i + 1] == '*') { depth++; i += 2; }
                        else if (s[i] == '*' && i + 1 < n && s[i + 1] == '/') { depth--; i += 2; if (depth == 0) break; }
                        else i++;
                    }
                    continue;
                }
                bool nstr = (c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'';
                if (c == '\'' || nstr)
                {
                    if (nstr) i++;
                    i++;
                    var sb = new StringBuilder();
                    while (i < n)
                    {
                        if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    t = new Tok(TK.Str, sb.ToString()) { N = nstr };
                }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"';
                    i++;
                    var sb = new StringBuilder();
                    while (i < n)
                    {
                        if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    t = new Tok(TK.QIdent, sb.ToString());
                }
                else if (c == '@')
                {
                    bool sys = i + 1 < n && s[i + 1] == '@';
                    i += sys ? 2 : 1;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$' || s[i] == '@')) i++;
                    t = new Tok(sys ? TK.SysVar : TK.Var, s.Substring(st, i - st));
                }
                else if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                {
                    i += 2;
                    while (i < n && Uri.IsHexDigit(s[i])) i++;
                    t = new Tok(TK.Hex, s.Substring(st + 2, i - st - 2));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '-' || s[i + 1] == '+') && i + 2 < n && char.IsDigit(s[i + 2]))))
                    {
                        i += 2;
                        while (i < n && char.IsDigit(s[i])) i++;
                    }
                    t = new Tok(TK.Num, s.Substring(st, i - st));
                }
                else if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
                    t = new Tok(TK.Ident, s.Substring(st, i - st));
                }
                else if (c == '(') { i++; t = new Tok(TK.LP, "("); }
                else if (c == ')') { i++; t = new Tok(TK.RP, ")"); }
                else if (c == ',') { i++; t = new Tok(TK.Comma, ","); }
                else if (c == ';') { i++; t = new Tok(TK.Semi, ";"); }
                else if (c == '.') { i++; t = new Tok(TK.Dot, "."); }
                else
                {
                    string two = i + 1 < n ? s.Substring(i, 2) : "";
                    if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "+=" or "-=" or "*=" or "/=" or "||") { i += 2; t = new Tok(TK.Op, two); }
                    else { i++; t = new Tok(TK.Op, c.ToString()); }
                }
                t.Pos = st; t.End = i;
                r.Add(t);
            }
            return r;
        }

        /// <summary>Splits a script into batches on lines that are just GO.</summary>
        public static List<string> SplitGo(string script)
        {
            var batches = new List<string>();
            var cur = new StringBuilder();
            foreach (var line in script.Replace("\r\n", "\n").Split('\n'))
            {
                var tl = line.Trim().TrimEnd(';');
                // A GO line followed by a count, such as GO 5, makes sqlcmd and SSMS run the
                // preceding batch that many times; here the count is ignored, and the batch is
                // split off and kept only once.
                if (tl.Equals("GO", StringComparison.OrdinalIgnoreCase) || (tl.StartsWith("GO ", StringComparison.OrdinalIgnoreCase) && tl.Substring(3).Trim().All(char.IsDigit)))
                {
                    if (cur.ToString().Trim().Length > 0) batches.Add(cur.ToString());
                    cur.Clear();
                }
                else cur.Append(line).Append('\n');
            }
            if (cur.ToString().Trim().Length > 0) batches.Add(cur.ToString());
            return batches;
        }

        public static int Match(List<Tok> t, int lp)
        {
            int d = 0;
            for (int i = lp; i < t.Count; i++)
            {
                if (t[i].K == TK.LP) d++;
                else if (t[i].K == TK.RP && --d == 0) return i;
            }
            throw new SqlError(102, "Incorrect syntax near '('.");
        }

        /// <summary>Splits t[s..e) on commas outside parentheses.</summary>
        public static List<(int s, int e)> SplitCommas(List<Tok> t, int s, int e)
        {
            var r = new List<(int, int)>();
            int d = 0, st = s;
            for (int i = s; i < e; i++)
            {
                if (t[i].K == TK.LP) d++;
                else if (t[i].K == TK.RP) d--;
                else if (t[i].K == TK.Comma && d == 0) { r.Add((st, i)); st = i + 1; }
            }
            if (e > st) r.Add((st, e));
            return r;
        }

        static readonly HashSet<string> Hints = new(StringComparer.OrdinalIgnoreCase)
        { "NOLOCK", "READUNCOMMITTED", "UPDLOCK", "ROWLOCK", "HOLDLOCK", "READPAST", "TABLOCK", "TABLOCKX", "PAGLOCK", "XLOCK", "NOWAIT", "SERIALIZABLE", "REPEATABLEREAD", "READCOMMITTED", "NOEXPAND" };

        /// <summary>Drops the dbo schema prefix and table hints such as WITH (NOLOCK).</summary>
        public static List<Tok> Normalize(List<Tok> t)
        {
            var r = new List<Tok>(t.Count);
            for (int i = 0; i < t.Count; i++)
            {
                var x = t[i];
                // [db].[dbo].[X] and [dbo].[X] -> [X]
                if (x.IsName && i + 2 < t.Count && t[i + 1].K == TK.Dot && string.Equals(x.V, "dbo", StringComparison.OrdinalIgnoreCase) && t[i + 2].IsName)
                {
                    if (r.Count >= 2 && r[^1].K == TK.Dot && r[^2].IsName) r.RemoveRange(r.Count - 2, 2);
                    i++; continue;
                }
                // Table hints such as NOLOCK, UPDLOCK or READPAST change locking and blocking in
                // SQL Server. Here a parenthesised list made only of these hints is dropped along
                // with its WITH, and an OPTION (...) query hint is dropped too, so none of them
                // has any effect.
                if (x.K == TK.LP && i + 2 < t.Count && Hints.Contains(t[i + 1].V ?? "") && t[i + 1].K == TK.Ident)
                {
                    int m = Match(t, i);
                    bool all = true;
                    for (int k = i + 1; k < m; k++) if (!(t[k].K == TK.Comma || (t[k].K == TK.Ident && Hints.Contains(t[k].V)))) all = false;
                    if (all)
                    {
                        if (r.Count > 0 && r[^1].Is("WITH")) r.RemoveAt(r.Count - 1);
                        i = m; continue;
                    }
                }
                if (x.Is("OPTION") && i + 1 < t.Count && t[i + 1].K == TK.LP) { i = Match(t, i + 1); continue; }
                r.Add(x);
            }
            return r;
        }
    }

    sealed class SqlError : Exception
    {
        public int Number; public byte Class;
        public SqlError(int number, string message, byte cls = 16) : base(message) { Number = number; Class = cls; }
    }

    /// <summary>A T-SQL data type.</summary>
    sealed class SqlType
    {
        public string Name;   // lower case: int, bigint, nvarchar, decimal, datetime2, ...
        public int Len;       // characters or bytes; -1 = max
        public int Prec, Scale;
        public SqlType(string name, int len = 0, int prec = 0, int scale = 0) { Name = name.ToLowerInvariant(); Len = len; Prec = prec; Scale = scale; }

        public static readonly SqlType Int = new("int"), BigInt = new("bigint"), Bit = new("bit"), Float = new("float"),
            DateTime = new("datetime"), NVarChar = new("nvarchar", 4000), NVarCharMax = new("nvarchar", -1),
            Numeric38 = new("numeric", 0, 38, 0), Guid = new("uniqueidentifier"), DateTime2 = new("datetime2", 0, 0, 7);

        public bool IsIntFamily => Name is "int" or "bigint" or "smallint" or "tinyint";
        public bool IsText => Name is "nvarchar" or "varchar" or "nchar" or "char" or "ntext" or "text" or "xml" or "sysname" or "sql_variant";
        public bool IsDecimal => Name is "decimal" or "numeric" or "money" or "smallmoney";
        public bool IsBinary => Name is "varbinary" or "binary" or "image" or "rowversion" or "timestamp";

        public string Affinity => IsIntFamily || Name == "bit" ? "INTEGER" : Name is "float" or "real" || IsDecimal ? "REAL" : IsBinary ? "BLOB" : "TEXT";

        /// <summary>Rank used to combine operands of arithmetic (SQL Server's data type precedence, roughly).</summary>
        public int Rank => Name switch
        {
            "datetimeoffset" => 20, "datetime2" => 19, "datetime" => 18, "smalldatetime" => 17, "date" => 16, "time" => 15,
            "float" => 14, "real" => 13, "decimal" or "numeric" => 12, "money" => 11, "smallmoney" => 10,
            "bigint" => 9, "int" => 8, "smallint" => 7, "tinyint" => 6, "bit" => 5, "uniqueidentifier" => 4, _ => 1
        };

        public override string ToString()
        {
            if (Name is "nvarchar" or "varchar" or "nchar" or "char" or "varbinary" or "binary") return Name + "(" + (Len < 0 ? "max" : Len.ToString()) + ")";
            if (Name is "decimal" or "numeric") return Name + "(" + Prec + "," + Scale + ")";
            if (Name is "datetime2" or "time" or "datetimeoffset") return Name + "(" + Scale + ")";
            return Name;
        }

        public static SqlType Parse(string text)
        {
            var t = Lexer.Lex(text); int i = 0;
            return Parse(t, ref i);
        }

        /// <summary>Reads a type name with its (arguments) at t[i]; leaves i after it.</summary>
        public static SqlType Parse(List<Tok> t, ref int i)
        {
            if (i >= t.Count || !t[i].IsName) throw new SqlError(102, "A data type was expected.");
            string name = t[i].V.ToLowerInvariant(); i++;
            if (name == "dbo" && i < t.Count && t[i].K == TK.Dot) { i++; name = t[i].V.ToLowerInvariant(); i++; }
            if (name is "national" or "double") { i++; name = name == "double" ? "float" : "nvarchar"; if (i < t.Count && t[i].Is("varying")) i++; }
            var args = new List<string>();
            if (i < t.Count && t[i].K == TK.LP)
            {
                int m = Lexer.Match(t, i);
                for (int k = i + 1; k < m; k++) if (t[k].K != TK.Comma) args.Add(t[k].V);
                i = m + 1;
            }
            int A(int k, int d) => args.Count > k ? (args[k].Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(args[k], CultureInfo.InvariantCulture)) : d;
            switch (name)
            {
                // A character or binary type written without a length gets 1 here in every
                // context. SQL Server uses 1 only in declarations and 30 in CAST and CONVERT, so
                // CAST(x AS varchar) becomes a one-character type here. Inference reports it as
                // varchar(1), and RewriteCast passes 1 to totext_.
                case "nvarchar": case "varchar": case "varbinary": case "nchar": case "char": case "binary": return new SqlType(name, A(0, 1));
                case "decimal": case "numeric": case "dec": return new SqlType(name == "dec" ? "decimal" : name, 0, A(0, 18), A(1, 0));
                case "datetime2": case "time": case "datetimeoffset": return new SqlType(name, 0, 0, A(0, 7));
                case "integer": return new SqlType("int");
                case "float": return args.Count > 0 && A(0, 53) <= 24 ? new SqlType("real") : new SqlType("float");
                case "sysname": return new SqlType("nvarchar", 128);
                // SQL Server keeps text, ntext, xml and image as types of their own, and text is
                // not Unicode. Here they are folded into nvarchar(max) or varbinary(max), so
                // result metadata reports those types instead.
                case "ntext": case "text": case "xml": return new SqlType("nvarchar", -1);
                case "image": return new SqlType("varbinary", -1);
                case "rowversion": case "timestamp": return new SqlType("binary", 8);
                case "int": case "bigint": case "smallint": case "tinyint": case "bit": case "real": case "money": case "smallmoney":
                case "datetime": case "smalldatetime": case "date": case "uniqueidentifier": case "sql_variant":
                    return new SqlType(name);
                default: throw new SqlError(2715, "Column, parameter, or variable: Cannot find data type " + name + ".");
            }
        }
    }

    /// <summary>Values: CLR values from the client, the SQLite representation, and back.</summary>
    static class Conv
    {
        public const string DtFmt = "yyyy-MM-dd HH:mm:ss.fffffff";
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static string Dt(DateTime d) => d.ToString(DtFmt, Inv);

        /// <summary>A CLR value (from a client parameter) to what is kept in SQLite.</summary>
        public static object ToDb(object v)
        {
            switch (v)
            {
                case null: case DBNull: return null;
                case bool b: return b ? 1L : 0L;
                case byte or short or int or long or sbyte or ushort or uint: return Convert.ToInt64(v, Inv);
                case float f: return (double)f;
                case double: return v;
                // SQL Server keeps decimal and money values exact. Here they are stored as double,
                // so a value with more than about 15 to 17 significant digits loses precision
                // before it reaches SQLite.
                case decimal m: return (double)m;
                case DateTime d: return Dt(d);
                case DateTimeOffset o: return o.ToString("yyyy-MM-dd HH:mm:ss.fffffff zzz", Inv);
                case TimeSpan ts: return ts.ToString("hh\\:mm\\:ss\\.fffffff", Inv);
                case Guid g: return g.ToString("D").ToUpperInvariant();
                case string or byte[]: return v;
                default: return Convert.ToString(v, Inv);
            }
        }

        public static DateTime ParseDate(object v)
        {
            if (v is string s)
            {
                s = s.Trim();
                if (DateTime.TryParseExact(s, new[] { DtFmt, "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss.fffffff", "yyyy-MM-ddTHH:mm:ss", "yyyyMMdd" }, Inv, DateTimeStyles.None, out var d)) return d;
                if (DateTime.TryParse(s, Inv, DateTimeStyles.None, out d)) return d;
                throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
            }
            if (v is long l) return new DateTime(1900, 1, 1).AddDays(l);
            if (v is double db) return new DateTime(1900, 1, 1).AddDays(db);
            throw new SqlError(241, "Conversion failed when converting date and/or time.");
        }

        /// <summary>
        /// Converting a string with a fraction, such as '1.5', to an integer type gives 1 here
        /// through the double fallback. SQL Server raises error 245 for that conversion.
        /// NumberStyles.Any also accepts thousands separators and currency symbols that SQL Server
        /// rejects.
        /// </summary>
        static long ToLong(object v) => v switch
        {
            long l => l, double d => (long)Math.Truncate(d), string s => long.TryParse(s.Trim(), NumberStyles.Any, Inv, out var l2) ? l2 :
                double.TryParse(s.Trim(), NumberStyles.Any, Inv, out var d2) ? (long)d2 : throw new SqlError(245, "Conversion failed when converting the value '" + s + "' to data type int."),
            byte[] b => b.Length > 0 ? b[0] : 0, _ => Convert.ToInt64(v, Inv)
        };

        static double ToDouble(object v) => v switch
        {
            long l => l, double d => d, string s => double.TryParse(s.Trim(), NumberStyles.Any, Inv, out var d2) ? d2 : throw new SqlError(8114, "Error converting data type nvarchar to numeric."),
            _ => Convert.ToDouble(v, Inv)
        };

        public static string ToText(object v) => v switch { null => null, string s => s, double d => d.ToString("R", Inv), byte[] b => Encoding.UTF8.GetString(b), _ => Convert.ToString(v, Inv) };

        /// <summary>Normalizes a SQLite value to the representation of a T-SQL type (for variables).</summary>
        public static object Coerce(object v, SqlType t)
        {
            if (v == null || v is DBNull) return null;
            if (t == null) return v;
            if (t.IsIntFamily) return ToLong(v);
            if (t.Name == "bit") return v is string s ? (s.Equals("true", StringComparison.OrdinalIgnoreCase) || (s != "0" && !s.Equals("false", StringComparison.OrdinalIgnoreCase) && ToDouble(s) != 0) ? 1L : 0L) : ToDouble(v) != 0 ? 1L : 0L;
            if (t.Name is "float" or "real") return ToDouble(v);
            // SQL Server raises an arithmetic overflow when a value has more digits than the
            // decimal's precision allows. Here only the scale is applied, by rounding a double,
            // and precision is never checked, so 12345.6 still goes into a decimal(3,1) variable.
            if (t.IsDecimal) return Math.Round(ToDouble(v), t.Name is "money" or "smallmoney" ? 4 : t.Scale);
            if (t.Name == "date") return ParseDate(v).ToString("yyyy-MM-dd", Inv);
            if (t.Name is "datetime" or "datetime2" or "smalldatetime") return Dt(ParseDate(v));
            // SQL Server raises a conversion error when a string is not a valid GUID. Here any
            // text is accepted and only upper-cased.
            if (t.Name == "uniqueidentifier") return ToText(v).ToUpperInvariant();
            if (t.IsBinary) return v is byte[] ? v : v is string s2 ? Encoding.Unicode.GetBytes(s2) : v;
            if (t.IsText) { var s3 = ToText(v); return t.Len > 0 && s3.Length > t.Len ? s3.Substring(0, t.Len) : s3; }
            return v;
        }

        /// <summary>A SQLite value to the CLR value that TDS sends for the type.</summary>
        public static object ToClr(object v, SqlType t)
        {
            if (v == null || v is DBNull) return null;
            switch (t.Name)
            {
                case "int": return (int)ToLong(v);
                case "bigint": return ToLong(v);
                case "smallint": return (short)ToLong(v);
                case "tinyint": return (byte)ToLong(v);
                case "bit": return (long)Coerce(v, t) != 0;
                case "float": return ToDouble(v);
                case "real": return (float)ToDouble(v);
                case "decimal": case "numeric": case "money": case "smallmoney":
                    var dv = v is string ds ? decimal.Parse(ds, NumberStyles.Any, Inv) : v is long l ? (decimal)l : (decimal)ToDouble(v);
                    return Math.Round(dv, t.Name.EndsWith("money") ? 4 : t.Scale);
                case "datetime": case "datetime2": case "smalldatetime": case "date": return ParseDate(v);
                case "datetimeoffset":
                    if (v is string so && DateTimeOffset.TryParse(so, Inv, DateTimeStyles.AssumeUniversal, out var dto)) return dto;
                    return new DateTimeOffset(ParseDate(v), TimeSpan.Zero);
                case "time": return v is string st && TimeSpan.TryParse(st, Inv, out var ts) ? ts : ParseDate(v).TimeOfDay;
                case "uniqueidentifier": return System.Guid.Parse(ToText(v));
                case "varbinary": case "binary": return v is byte[] b ? b : Encoding.UTF8.GetBytes(ToText(v));
                default: return ToText(v);
            }
        }

        /// <summary>The T-SQL type of a CLR value sent by the client (used only when the type info is lost).</summary>
        public static SqlType TypeOfDbValue(object v) => v switch
        {
            long l => l is >= int.MinValue and <= int.MaxValue ? SqlType.Int : SqlType.BigInt,
            double => SqlType.Float, byte[] => new SqlType("varbinary", -1), string s => s.Length > 4000 ? SqlType.NVarCharMax : SqlType.NVarChar,
            _ => SqlType.Int
        };
    }

    sealed class ColInfo { public string Name; public SqlType Type; public bool Identity; }

    sealed class TableInfo
    {
        public string Name; public bool IsView; public List<ColInfo> Cols = new();
        public ColInfo Find(string n) => Cols.FirstOrDefault(c => string.Equals(c.Name, n, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>One source in a FROM clause: a table or view, or a derived table (sub-query).</summary>
    sealed class Source { public string Alias; public string Table; public List<Tok> Sub; }

    /// <summary>A SELECT's scope for resolving column references.</summary>
    sealed class Scope
    {
        public List<Source> Sources = new();
        public Scope Parent;
        public Func<string, SqlType> VarType;
    }

    /// <summary>Infers the T-SQL types of result columns from the T-SQL text and the catalog.</summary>
    sealed class Inference
    {
        readonly Catalog cat;
        public Inference(Catalog c) { cat = c; }

        static readonly string[] ClauseEnd = { "FROM", "WHERE", "GROUP", "ORDER", "HAVING", "UNION", "EXCEPT", "INTERSECT", "INTO", "OFFSET", "FOR", "OPTION" };

        /// <summary>Item ranges of the select list of the SELECT at t[sel], and the index after the list.</summary>
        public static List<(int s, int e)> SelectItems(List<Tok> t, int sel, out int after)
        {
            int i = sel + 1;
            if (i < t.Count && t[i].IsAny("DISTINCT", "ALL")) i++;
            if (i < t.Count && t[i].Is("TOP"))
            {
                i++;
                i = t[i].K == TK.LP ? Lexer.Match(t, i) + 1 : i + 1;
                if (i < t.Count && t[i].Is("PERCENT")) i++;
                if (i + 1 < t.Count && t[i].Is("WITH") && t[i + 1].Is("TIES")) i += 2;
            }
            int st = i, d = 0;
            for (; i < t.Count; i++)
            {
                var x = t[i];
                if (x.K == TK.LP) d++;
                else if (x.K == TK.RP) { if (d == 0) break; d--; }
                else if (d == 0 && (x.K == TK.Semi || (x.K == TK.Ident && ClauseEnd.Any(x.Is)))) break;
            }
            after = i;
            return Lexer.SplitCommas(t, st, i);
        }

        /// <summary>Sources of the FROM clause that follows index i (at the same depth).</summary>
        public List<Source> FromSources(List<Tok> t, int i)
        {
            var r = new List<Source>();
            int d = 0;
            for (; i < t.Count; i++)
            {
                if (t[i].K == TK.LP) d++;
                else if (t[i].K == TK.RP) { if (d == 0) return r; d--; }
                else if (d == 0 && t[i].Is("FROM")) break;
                else if (d == 0 && (t[i].K == TK.Semi || t[i].IsAny("UNION", "EXCEPT", "INTERSECT"))) return r;
            }
            if (i >= t.Count) return r;
            i++;
            bool expectSource = true;
            d = 0;
            for (; i < t.Count; i++)
            {
                var x = t[i];
                if (expectSource)
                {
                    var src = new Source();
                    if (x.K == TK.LP)
                    {
                        int m = Lexer.Match(t, i);
                        src.Sub = t.GetRange(i + 1, m - i - 1);
                        i = m + 1;
                    }
                    else if (x.IsName)
                    {
                        src.Table = x.V; i++;
                        while (i + 1 < t.Count && t[i].K == TK.Dot && t[i + 1].IsName) { src.Table = t[i + 1].V; i += 2; }
                        if (i < t.Count && t[i].K == TK.LP) i = Lexer.Match(t, i) + 1; // table-valued function args
                    }
                    else { expectSource = false; continue; }
                    if (i < t.Count && t[i].Is("AS")) i++;
                    if (i < t.Count && (t[i].K == TK.QIdent || (t[i].K == TK.Ident && !IsClauseWord(t[i])))) { src.Alias = t[i].V; i++; }
                    src.Alias ??= src.Table;
                    r.Add(src);
                    expectSource = false;
                    i--;
                    continue;
                }
                if (x.K == TK.LP) d++;
                else if (x.K == TK.RP) { if (d == 0) break; d--; }
                else if (d == 0)
                {
                    if (x.K == TK.Semi || x.IsAny("WHERE", "GROUP", "ORDER", "HAVING", "UNION", "EXCEPT", "INTERSECT", "OFFSET", "FOR", "OPTION")) break;
                    if (x.K == TK.Comma || x.Is("JOIN") || x.Is("APPLY")) expectSource = true;
                }
            }
            return r;
        }

        static bool IsClauseWord(Tok t) => t.IsAny("WHERE", "GROUP", "ORDER", "HAVING", "UNION", "EXCEPT", "INTERSECT", "INNER", "LEFT", "RIGHT",
            "FULL", "CROSS", "OUTER", "JOIN", "ON", "OFFSET", "FOR", "OPTION", "WITH", "SET", "OUTPUT", "VALUES", "SELECT", "WHEN", "USING",
            "IF", "ELSE", "BEGIN", "END", "RETURN", "INSERT", "UPDATE", "DELETE", "DECLARE", "EXEC", "EXECUTE", "WHILE", "BREAK", "PRINT", "MERGE", "LIMIT");

        /// <summary>Result columns (name, type or null) of the SELECT starting at t[sel].</summary>
        public List<(string name, SqlType type)> SelectColumns(List<Tok> t, int sel, Scope parent)
        {
            var scope = new Scope { Sources = FromSources(t, sel + 1), Parent = parent, VarType = parent?.VarType };
            var items = SelectItems(t, sel, out _);
            var r = new List<(string, SqlType)>();
            foreach (var (s0, e) in items)
            {
                int s = s0;
                if (e - s == 1 && t[s].IsOp("*")) { foreach (var src in scope.Sources) r.AddRange(SourceColumns(src, scope)); continue; }
                if (e - s == 3 && t[s + 2].IsOp("*") && t[s + 1].K == TK.Dot)
                {
                    var src = scope.Sources.FirstOrDefault(x => string.Equals(x.Alias, t[s].V, StringComparison.OrdinalIgnoreCase));
                    if (src != null) r.AddRange(SourceColumns(src, scope));
                    continue;
                }
                int ee = e; string name = null;
                if (e - s >= 2 && (t[e - 1].IsName || t[e - 1].K == TK.Str) && t[e - 2].Is("AS")) { name = t[e - 1].V; ee = e - 2; }
                else if (e - s >= 2 && (t[e - 1].K == TK.QIdent || (t[e - 1].K == TK.Ident && !t[e - 1].IsAny("END", "NULL"))) && t[e - 2].K != TK.Dot && t[e - 2].K != TK.Op && !t[e - 2].IsAny("CASE", "ELSE", "THEN", "WHEN", "AND", "OR", "NOT", "IS")) { name = t[e - 1].V; ee = e - 1; }
                else if (e - s >= 3 && t[s].IsName && t[s + 1].IsOp("=")) { name = t[s].V; s += 2; }
                else if (t[e - 1].IsName) name = t[e - 1].V;
                r.Add((name ?? "", Expr(t, s, ee, scope)));
            }
            return r;
        }

        IEnumerable<(string, SqlType)> SourceColumns(Source src, Scope scope)
        {
            if (src.Sub != null)
            {
                int sel = src.Sub.FindIndex(x => x.Is("SELECT"));
                return sel < 0 ? Enumerable.Empty<(string, SqlType)>() : SelectColumns(src.Sub, sel, scope.Parent);
            }
            var ti = cat.Table(src.Table);
            return ti == null ? Enumerable.Empty<(string, SqlType)>() : ti.Cols.Select(c => (c.Name, c.Type));
        }

        SqlType SourceColumn(Source src, string col, Scope scope)
        {
            if (src.Sub == null) return cat.Table(src.Table)?.Find(col)?.Type;
            foreach (var (n, ty) in SourceColumns(src, scope)) if (string.Equals(n, col, StringComparison.OrdinalIgnoreCase)) return ty;
            return null;
        }

        SqlType Column(string qual, string col, Scope scope)
        {
            for (var sc = scope; sc != null; sc = sc.Parent)
                foreach (var src in sc.Sources)
                {
                    if (qual != null && !string.Equals(src.Alias, qual, StringComparison.OrdinalIgnoreCase) && !string.Equals(src.Table, qual, StringComparison.OrdinalIgnoreCase)) continue;
                    var ty = SourceColumn(src, col, sc);
                    if (ty != null) return ty;
                }
            return null;
        }

        static SqlType Wider(SqlType a, SqlType b)
        {
            if (a == null) return b;
            if (b == null) return a;
            if (a.IsText && b.IsText) return a.Len < 0 || b.Len < 0 ? SqlType.NVarCharMax : new SqlType("nvarchar", Math.Min(4000, a.Len + b.Len));
            if (a.IsText || b.IsText) return a.IsText ? b : a;
            return a.Rank >= b.Rank ? a : b;
        }

        /// <summary>The T-SQL type of the expression t[s..e), or null if unknown.</summary>
        public SqlType Expr(List<Tok> t, int s, int e, Scope scope)
        {
            if (e <= s) return null;
            if (t[s].K == TK.LP && Lexer.Match(t, s) == e - 1)
            {
                if (t[s + 1].Is("SELECT"))
                {
                    var cols = SelectColumns(t.GetRange(s + 1, e - s - 2), 0, scope);
                    return cols.Count > 0 ? cols[0].type : null;
                }
                return Expr(t, s + 1, e - 1, scope);
            }
            // binary arithmetic at depth 0
            var parts = new List<(int, int)>();
            int d = 0, st = s, caseD = 0; bool concat = false;
            for (int i = s; i < e; i++)
            {
                var x = t[i];
                if (x.K == TK.LP) d++;
                else if (x.K == TK.RP) d--;
                else if (x.Is("CASE")) caseD++;
                else if (x.Is("END") && caseD > 0) caseD--;
                else if (d == 0 && caseD == 0 && x.K == TK.Op && x.V is "+" or "-" or "*" or "/" or "%" or "||" && i > st)
                {
                    if (x.V is "+" or "||") concat = true;
                    parts.Add((st, i)); st = i + 1;
                }
            }
            if (parts.Count > 0)
            {
                parts.Add((st, e));
                SqlType r = null;
                foreach (var (a, b) in parts) { var ty = Expr(t, a, b, scope); if (ty != null && ty.IsText && concat) return SqlType.NVarChar; r = r == null ? ty : ty == null ? r : Wider(r, ty); }
                return r;
            }
            var f = t[s];
            if (f.IsOp("-") || f.IsOp("+") || f.IsOp("~")) return Expr(t, s + 1, e, scope);
            if (e - s == 1)
            {
                switch (f.K)
                {
                    case TK.Num:
                        if (f.V.Contains('e') || f.V.Contains('E')) return SqlType.Float;
                        if (f.V.Contains('.')) { var digits = f.V.Replace(".", "").TrimStart('0').Length; int sc = f.V.Length - f.V.IndexOf('.') - 1; return new SqlType("numeric", 0, Math.Max(digits, sc + 1), sc); }
                        // An integer literal beyond the int range is typed bigint here. SQL Server
                        // types such a literal as numeric with scale 0, so 3000000000 is
                        // numeric(10,0) there.
                        return long.TryParse(f.V, out var lv) && lv > int.MaxValue ? SqlType.BigInt : SqlType.Int;
                    case TK.Str: return new SqlType(f.N ? "nvarchar" : "varchar", Math.Max(1, f.V.Length));
                    case TK.Var: return scope.VarType?.Invoke(f.V);
                    case TK.SysVar: return SqlType.Int; // @@ROWCOUNT; any other @@ name is read as 0
                    case TK.Hex: return new SqlType("varbinary", f.V.Length / 2);
                    case TK.Ident or TK.QIdent:
                        if (f.Is("NULL")) return null;
                        if (f.Is("CURRENT_TIMESTAMP")) return SqlType.DateTime;
                        return Column(null, f.V, scope);
                }
                return null;
            }
            if (f.IsName && t[s + 1].K == TK.Dot)
            {
                if (e - s == 3 && t[s + 2].IsName) return Column(f.V, t[s + 2].V, scope);
                if (e - s == 5 && t[s + 4].IsName) return Column(t[s + 2].V, t[s + 4].V, scope);
            }
            if (f.Is("CASE"))
            {
                // type of the first THEN / ELSE branch whose type is known
                int dd = 0, cd = 0;
                SqlType best = null;
                for (int i = s + 1; i < e; i++)
                {
                    var x = t[i];
                    if (x.K == TK.LP) dd++; else if (x.K == TK.RP) dd--;
                    else if (x.Is("CASE")) cd++;
                    else if (x.Is("END") && cd > 0) cd--;
                    else if (dd == 0 && cd == 0 && x.IsAny("THEN", "ELSE"))
                    {
                        int j = i + 1, d2 = 0, c2 = 0;
                        for (; j < e; j++)
                        {
                            var y = t[j];
                            if (y.K == TK.LP) d2++; else if (y.K == TK.RP) d2--;
                            else if (y.Is("CASE")) c2++;
                            else if (y.Is("END")) { if (c2 == 0) break; c2--; }
                            else if (d2 == 0 && c2 == 0 && y.IsAny("WHEN", "ELSE")) break;
                        }
                        var ty = Expr(t, i + 1, j, scope);
                        if (ty != null) best = best == null ? ty : Wider(best, ty);
                        i = j - 1;
                    }
                }
                return best;
            }
            if (f.K == TK.Ident && t[s + 1].K == TK.LP && Lexer.Match(t, s + 1) is int fm && fm < e - 1 && t[fm + 1].Is("OVER"))
                return Expr(t, s, fm + 1, scope); // window function: the type of the function
            if (f.K == TK.Ident && t[s + 1].K == TK.LP && Lexer.Match(t, s + 1) == e - 1)
            {
                var args = Lexer.SplitCommas(t, s + 2, e - 1);
                SqlType Arg(int k) => k < args.Count ? Expr(t, args[k].s, args[k].e, scope) : null;
                switch (f.V.ToUpperInvariant())
                {
                    case "CAST": case "TRY_CAST":
                    {
                        int asIdx = -1, dd = 0;
                        for (int i = s + 2; i < e - 1; i++) { if (t[i].K == TK.LP) dd++; else if (t[i].K == TK.RP) dd--; else if (dd == 0 && t[i].Is("AS")) asIdx = i; }
                        if (asIdx < 0) return null;
                        int k = asIdx + 1; return SqlType.Parse(t, ref k);
                    }
                    case "CONVERT": case "TRY_CONVERT": { int k = s + 2; return SqlType.Parse(t, ref k); }
                    case "COUNT": return SqlType.Int;
                    case "COUNT_BIG": case "ROW_NUMBER": case "RANK": case "DENSE_RANK": return SqlType.BigInt;
                    case "SUM":
                    {
                        var a = Arg(0);
                        if (a == null) return null;
                        if (a.Name is "tinyint" or "smallint" or "bit") return SqlType.Int;
                        if (a.Name is "decimal" or "numeric") return new SqlType("decimal", 0, 38, a.Scale);
                        if (a.Name == "real") return SqlType.Float;
                        return a;
                    }
                    case "AVG":
                    {
                        var a = Arg(0);
                        if (a == null) return null;
                        if (a.Name is "tinyint" or "smallint" or "bit") return SqlType.Int;
                        if (a.Name is "decimal" or "numeric") return new SqlType("decimal", 0, 38, Math.Max(6, a.Scale));
                        return a;
                    }
                    case "MAX": case "MIN": case "ABS": case "FLOOR": case "CEILING": case "ROUND": case "ISNULL": case "NULLIF": case "SIGN":
                    {
                        var a = Arg(0);
                        if (a != null && a.Name is "tinyint" or "smallint" && f.V.ToUpperInvariant() is "ABS" or "FLOOR" or "CEILING" or "ROUND" or "SIGN") return SqlType.Int;
                        return a ?? (f.Is("ISNULL") ? Arg(1) : null);
                    }
                    case "COALESCE": { SqlType r = null; for (int k = 0; k < args.Count; k++) r = Wider(r, Arg(k)); return r; }
                    case "IIF": return Wider(Arg(1), Arg(2));
                    case "LEN": case "CHARINDEX": case "DATEPART": case "UNICODE": case "ASCII": return SqlType.Int;
                    case "DATEADD": { var a = Arg(2); return a == null || a.IsText ? SqlType.DateTime : a; }
                    case "GETDATE": case "GETUTCDATE": return SqlType.DateTime;
                    case "SYSDATETIME": case "SYSUTCDATETIME": return SqlType.DateTime2;
                    case "NEWID": return SqlType.Guid;
                    case "SCOPE_IDENTITY": case "IDENT_CURRENT": return SqlType.Numeric38;
                    // POWER is reported as float here. SQL Server's POWER returns the type of its
                    // first argument, so POWER(2, 3) is int there. SQRT does return float in both.
                    case "POWER": case "SQRT": return SqlType.Float;
                    case "LOWER": case "UPPER": case "LTRIM": case "RTRIM": case "TRIM": case "REPLACE": case "SUBSTRING": case "LEFT": case "RIGHT":
                    { var a = Arg(0); return a != null && a.IsText ? (a.Name.StartsWith("n") ? a : new SqlType("nvarchar", a.Len)) : SqlType.NVarChar; }
                    case "CONCAT": case "CHAR": case "NCHAR": case "STRING_AGG": case "DATENAME": return SqlType.NVarChar;
                }
                return null;
            }
            if (f.Is("EXISTS") || f.Is("NOT")) return SqlType.Bit;
            return null;
        }
    }

    /// <summary>Rewrites T-SQL tokens into SQLite text.</summary>
    static class Translator
    {
        static readonly HashSet<string> SqliteOnlyWords = new(StringComparer.OrdinalIgnoreCase) { "LIMIT", "RETURNING", "GLOB", "REGEXP", "NOTNULL", "FILTER", "WINDOW", "NULLS", "ABORT", "ANALYZE", "ATTACH", "AUTOINCREMENT", "CONFLICT", "DETACH", "EXCLUSIVE", "INDEXED", "INSTEAD", "PRAGMA", "RAISE", "REINDEX", "RENAME", "VACUUM", "VIRTUAL", "ISNULL" };

        static readonly Dictionary<string, string> Renames = new(StringComparer.OrdinalIgnoreCase)
        {
            ["ISNULL"] = "ifnull", ["LEN"] = "len_", ["CHARINDEX"] = "charindex_", ["SUBSTRING"] = "substr",
            ["LEFT"] = "left_", ["RIGHT"] = "right_", ["GETDATE"] = "getdate_", ["SYSDATETIME"] = "getdate_", ["GETUTCDATE"] = "getutcdate_",
            ["SYSUTCDATETIME"] = "getutcdate_", ["NEWID"] = "newid_", ["FLOOR"] = "floor_",
            ["CEILING"] = "ceiling_", ["POWER"] = "power_", ["SQRT"] = "sqrt_", ["CONCAT"] = "concat_",
            ["SCOPE_IDENTITY"] = "last_insert_rowid", ["COUNT_BIG"] = "count",
            ["STRING_AGG"] = "group_concat", ["NCHAR"] = "char", ["ASCII"] = "unicode",
            ["DATEADD"] = "dateadd_", ["DATEPART"] = "datepart_", ["DATENAME"] = "datepart_",
        };

        static bool IsCmp(Tok t) => t != null && ((t.K == TK.Op && t.V is "=" or "<>" or "!=" or "<" or ">" or "<=" or ">=") || t.Is("LIKE"));

        /// <summary>Translates t (a whole statement or an expression) to SQLite. varType gives the type of @variables.</summary>
        public static string Translate(List<Tok> src, Func<string, SqlType> varType)
        {
            var t = new List<Tok>(src);
            for (int i = 0; i < t.Count; i++)
            {
                var x = t[i];
                Tok next = i + 1 < t.Count ? t[i + 1] : null;
                if (x.K == TK.Ident && !x.Gen)
                {
                    if (x.Is("SELECT")) { RewriteTop(t, i); continue; }
                    if (next != null && next.K == TK.LP)
                    {
                        if (x.IsAny("CONVERT", "TRY_CONVERT"))
                        {
                            int m = Lexer.Match(t, i + 1);
                            var args = Lexer.SplitCommas(t, i + 2, m);
                            // Only the first two CONVERT arguments are kept. A third style
                            // argument is dropped, so CONVERT(varchar, d, 112) yields the default
                            // text form of d instead of the style-112 form SQL Server produces.
                            var nt = new List<Tok> { Tok.Kw("CAST"), new Tok(TK.LP, "(") };
                            nt.AddRange(t.GetRange(args[1].s, args[1].e - args[1].s));
                            nt.Add(Tok.Kw("AS"));
                            nt.AddRange(t.GetRange(args[0].s, args[0].e - args[0].s));
                            nt.Add(new Tok(TK.RP, ")"));
                            t.RemoveRange(i, m - i + 1); t.InsertRange(i, nt);
                            x = t[i];
                        }
                        if (x.IsAny("CAST", "TRY_CAST")) { RewriteCast(t, i); continue; }
                        if (x.IsAny("DATEADD", "DATEPART", "DATENAME") && i + 2 < t.Count && t[i + 2].IsName)
                            t[i + 2] = new Tok(TK.Str, t[i + 2].V.ToLowerInvariant());
                        if (Renames.TryGetValue(x.V, out var rn)) { t[i] = Tok.Kw(rn); continue; }
                    }
                    if (x.Is("CURRENT_TIMESTAMP")) { t[i] = Tok.Kw("getdate_"); t.Insert(i + 1, new Tok(TK.LP, "(")); t.Insert(i + 2, new Tok(TK.RP, ")")); continue; }
                }
                else if (x.K == TK.SysVar)
                {
                    t[i] = x.V.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase) ? new Tok(TK.Var, "@__rowcount") : new Tok(TK.Num, "0");
                }
                else if (x.K == TK.Op && x.V == "+" && i > 0 && next != null)
                {
                    bool Textish(Tok y) => y.K == TK.Str || (y.K == TK.Var && varType?.Invoke(y.V) is SqlType vt && vt.IsText);
                    // A + becomes || only when the token right beside it is a string literal or a
                    // text variable. For two text columns, as in a.First + b.Last, SQL Server
                    // concatenates, but here the + stays, and SQLite adds the values as numbers.
                    if (Textish(t[i - 1]) || Textish(next)) t[i] = new Tok(TK.Op, "||");
                }
            }
            // render
            var sb = new StringBuilder();
            for (int i = 0; i < t.Count; i++)
            {
                var x = t[i];
                Tok prev = i > 0 ? t[i - 1] : null, next = i + 1 < t.Count ? t[i + 1] : null;
                string s = x.K switch
                {
                    TK.QIdent => "\"" + x.V.Replace("\"", "\"\"") + "\"",
                    TK.Ident => !x.Gen && SqliteOnlyWords.Contains(x.V) && !(next?.K == TK.LP) ? "\"" + x.V + "\"" : x.V,
                    TK.Str => "'" + x.V.Replace("'", "''") + "'" + (IsCmp(prev) || IsCmp(next) ? " COLLATE NOCASE" : ""),
                    TK.Var => x.V.ToLowerInvariant() + ((IsCmp(prev) || IsCmp(next)) && varType?.Invoke(x.V) is SqlType vt2 && vt2.IsText && x.V != "@__rowcount" ? " COLLATE NOCASE" : ""),
                    TK.Hex => "X'" + (x.V.Length % 2 == 1 ? "0" : "") + x.V + "'",
                    _ => x.ToString()
                };
                if (sb.Length > 0 && x.K != TK.Dot && x.K != TK.Comma && x.K != TK.RP && !(prev != null && (prev.K == TK.Dot || prev.K == TK.LP)) && !(x.K == TK.LP && prev != null && prev.K == TK.Ident)) sb.Append(' ');
                sb.Append(s);
            }
            return sb.ToString();
        }

        /// <summary>SELECT [DISTINCT] TOP (n) ... -> SELECT [DISTINCT] ... LIMIT n (at the end of that SELECT).</summary>
        static void RewriteTop(List<Tok> t, int sel)
        {
            int j = sel + 1;
            if (j < t.Count && t[j].IsAny("DISTINCT", "ALL")) j++;
            if (j >= t.Count || !t[j].Is("TOP")) return;
            int k = j + 1;
            List<Tok> expr;
            if (t[k].K == TK.LP) { int m = Lexer.Match(t, k); expr = t.GetRange(k, m - k + 1); k = m + 1; }
            else { expr = new List<Tok> { t[k] }; k++; }
            bool percent = false;
            // TOP ... PERCENT removes the whole TOP clause and adds no LIMIT, so every row comes
            // back instead of that percentage. WITH TIES is also removed, so rows that tie with
            // the last one past n are not returned as they are in SQL Server.
            if (k < t.Count && t[k].Is("PERCENT")) { percent = true; k++; }
            if (k + 1 < t.Count && t[k].Is("WITH") && t[k + 1].Is("TIES")) k += 2;
            t.RemoveRange(j, k - j);
            if (percent) return;
            int d = 0, end = t.Count;
            for (int i = j; i < t.Count; i++)
            {
                var x = t[i];
                if (x.K == TK.LP) d++;
                else if (x.K == TK.RP) { if (d == 0) { end = i; break; } d--; }
                else if (d == 0 && (x.K == TK.Semi || x.IsAny("UNION", "EXCEPT", "INTERSECT"))) { end = i; break; }
            }
            var ins = new List<Tok> { Tok.Kw("LIMIT") };
            ins.AddRange(expr);
            t.InsertRange(end, ins);
        }

        static void RewriteCast(List<Tok> t, int i)
        {
            int m = Lexer.Match(t, i + 1), asIdx = -1, d = 0;
            for (int k = i + 2; k < m; k++) { if (t[k].K == TK.LP) d++; else if (t[k].K == TK.RP) d--; else if (d == 0 && t[k].Is("AS")) asIdx = k; }
            if (asIdx < 0) return;
            int p = asIdx + 1;
            var ty = SqlType.Parse(t, ref p);
            t.RemoveRange(asIdx, m - asIdx); // drop "AS type"
            string fn = null, aff = null;
            if (ty.IsIntFamily || ty.Name == "bit") aff = "INTEGER";
            else if (ty.Name is "float" or "real" || ty.IsDecimal) aff = "REAL";
            else if (ty.IsBinary) aff = "BLOB";
            else if (ty.Name is "datetime" or "datetime2" or "smalldatetime") fn = "todatetime_";
            else if (ty.Name == "date") fn = "todate_";
            else if (ty.Name == "time") fn = "totime_";
            else if (ty.Name == "uniqueidentifier") fn = "upper";
            else if (ty.Name is "datetimeoffset" or "sql_variant") fn = "";
            else aff = "TEXT";
            if (aff != null)
            {
                t[i] = Tok.Kw("CAST");
                if (ty.Name == "bit") { t[i] = Tok.Kw("tobit_"); }
                else if (ty.IsText && ty.Len > 0) { t[i] = Tok.Kw("totext_"); t.Insert(asIdx, new Tok(TK.Comma, ",")); t.Insert(asIdx + 1, new Tok(TK.Num, ty.Len.ToString())); }
                else { t.Insert(asIdx, Tok.Kw("AS")); t.Insert(asIdx + 1, Tok.Kw(aff)); }
            }
            else t[i] = Tok.Kw(fn);
        }
    }
}
