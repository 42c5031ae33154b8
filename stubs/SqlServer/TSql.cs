// Stand-in for SQL Server: speaks the TDS that Mono's SqlClient uses and hands the SQL to a local PostgreSQL through Npgsql.
// This file: the T-SQL to PostgreSQL translation. A small tokenizer splits the text (nothing inside '...' is
// ever rewritten), then the statements are rewritten token by token: [names], TOP, ISNULL, CONVERT, CAST,
// string +, DELETE without FROM, IF ... BEGIN ... END, SQL Server DDL types, and a few functions.
using System.Globalization;
using System.Text;

namespace SqlServerStandIn;

enum K { Word, Quoted, Str, Num, Sym }

sealed class Tok
{
	public K Kind;
	public string Text;
	public string Written;  // for [names] and "names": the name as written, for column aliases

	public Tok(K kind, string text, string written = null)
	{
		Kind = kind;
		Text = text;
		Written = written ?? text;
	}

	public bool Is(string word) => Kind == K.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
	public bool IsAny(params string[] words) => Kind == K.Word && words.Any(w => string.Equals(Text, w, StringComparison.OrdinalIgnoreCase));
	public override string ToString() => Text;
}

// One thing to run: a PostgreSQL statement, or a T-SQL IF whose condition picks Then or Else.
sealed class Step
{
	public string Sql;
	public string Verb = "";                // first word: SELECT, INSERT, UPDATE, DELETE, ... (for DONE's CurCmd)
	public string Cond;                     // IF: a SELECT giving a boolean
	public List<Step> Then = new(), Else = new();
	public Dictionary<string, string> Aliases = new();  // upper-case alias -> alias as written

	public override string ToString() => Cond == null ? Sql
		: "IF " + Cond + " THEN {" + string.Join("; ", Then) + "} ELSE {" + string.Join("; ", Else) + "}";
}

static class TSql
{
	// Translates a T-SQL batch. parameters: "@NAME" (upper-case) -> SQL literal, put in place of the names.
	// columnType: column name (lower-case) -> PostgreSQL data type, or null when unknown.
	public static List<Step> Translate(string tsql, Dictionary<string, string> parameters = null, Func<string, string> columnType = null)
	{
		var toks = Lex(tsql);
		if (parameters != null)
			for (int i = 0; i < toks.Count; i++)
				if (toks[i].Kind == K.Word && toks[i].Text.StartsWith("@") && parameters.TryGetValue(toks[i].Text.ToUpperInvariant(), out var lit))
					toks[i] = new Tok(lit == "NULL" ? K.Word : (lit.StartsWith("'") ? K.Str : K.Num), lit);
		var p = new Parser { T = toks, ColumnType = columnType ?? (_ => null) };
		return p.Block(false);
	}

	// ---- tokenizer ----

	static char At(string s, int i) => i < s.Length ? s[i] : '\0';

	public static List<Tok> Lex(string s)
	{
		var r = new List<Tok>();
		int i = 0;
		while (i < s.Length)
		{
			char c = s[i];
			if (char.IsWhiteSpace(c)) { i++; continue; }
			if (c == '-' && At(s, i + 1) == '-') { while (i < s.Length && s[i] != '\n') i++; continue; }
			if (c == '/' && At(s, i + 1) == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; continue; }
			if ((c == 'N' || c == 'n') && At(s, i + 1) == '\'') { i++; c = '\''; }
			if (c == '\'')
			{
				int j = i + 1;
				while (j < s.Length && !(s[j] == '\'' && At(s, j + 1) != '\'')) j += s[j] == '\'' ? 2 : 1;
				r.Add(new Tok(K.Str, s.Substring(i, Math.Min(j + 1, s.Length) - i)));
				i = j + 1;
				continue;
			}
			if (c == '[' || c == '"')
			{
				char end = c == '[' ? ']' : '"';
				var name = new StringBuilder();
				int j = i + 1;
				while (j < s.Length)
				{
					if (s[j] == end) { if (At(s, j + 1) == end) { name.Append(end); j += 2; continue; } break; }
					name.Append(s[j++]);
				}
				string n = name.ToString();
				r.Add(new Tok(K.Quoted, "\"" + n.ToLowerInvariant().Replace("\"", "\"\"") + "\"", n));
				i = j + 1;
				continue;
			}
			if (char.IsDigit(c) || (c == '.' && char.IsDigit(At(s, i + 1))))
			{
				int j = i;
				while (j < s.Length && (char.IsDigit(s[j]) || s[j] == '.')) j++;
				if ((At(s, j) == 'e' || At(s, j) == 'E') && (char.IsDigit(At(s, j + 1)) || ((At(s, j + 1) == '-' || At(s, j + 1) == '+') && char.IsDigit(At(s, j + 2)))))
				{
					j += 2;
					while (j < s.Length && char.IsDigit(s[j])) j++;
				}
				r.Add(new Tok(K.Num, s.Substring(i, j - i)));
				i = j;
				continue;
			}
			if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
			{
				int j = i + 1;
				while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '_' || s[j] == '@' || s[j] == '#' || s[j] == '$')) j++;
				r.Add(new Tok(K.Word, s.Substring(i, j - i)));
				i = j;
				continue;
			}
			string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
			if (two is "<>" or "<=" or ">=" or "!=" or "||" or "::")
			{
				r.Add(new Tok(K.Sym, two));
				i += 2;
				continue;
			}
			if (two == "!<") { r.Add(new Tok(K.Sym, ">=")); i += 2; continue; }
			if (two == "!>") { r.Add(new Tok(K.Sym, "<=")); i += 2; continue; }
			r.Add(new Tok(K.Sym, c.ToString()));
			i++;
		}
		return r;
	}

	static readonly string[] Keywords = { "IN", "AND", "OR", "NOT", "ON", "FROM", "JOIN", "WHERE", "SELECT", "VALUES", "AS", "EXISTS", "INTO", "SET", "BY", "WHEN", "THEN", "ELSE", "CASE", "UNION", "ALL", "TABLE", "KEY", "REFERENCES", "IS", "LIKE", "BETWEEN", "DISTINCT", "RETURNS", "OVER" };

	public static string Join(List<Tok> t)
	{
		var sb = new StringBuilder();
		for (int i = 0; i < t.Count; i++)
		{
			bool call = t[i].Text == "(" && t[i - 1 < 0 ? 0 : i - 1].Kind == K.Word && !t[i - 1].IsAny(Keywords);
			if (i > 0 && !call && !(t[i - 1].Text is "." or "(" || t[i].Text is "." or ")" or ","))
				sb.Append(' ');
			sb.Append(t[i].Text);
		}
		return sb.ToString();
	}

	// ---- types ----

	// SQL Server type (word plus its (n) tokens) -> PostgreSQL type tokens.
	public static List<Tok> MapType(List<Tok> type)
	{
		if (type.Count == 0) return type;
		string name = type[0].Kind == K.Quoted ? type[0].Written.ToLowerInvariant() : type[0].Text.ToLowerInvariant();
		var args = type.Skip(1).ToList();
		bool max = args.Any(a => a.Is("max"));
		// timestamp and rowversion become plain bytea, which nothing fills or updates, unlike SQL
		// Server, which sets a new value on every insert and update. tinyint becomes smallint, so
		// its 0 to 255 range is not enforced.
		string pg = name switch
		{
			"uniqueidentifier" => "uuid",
			"datetime" or "smalldatetime" or "datetime2" => "timestamp",
			"datetimeoffset" => "timestamptz",
			"float" => "double precision",
			"real" => "real",
			"int" or "integer" => "integer",
			"tinyint" => "smallint",
			"bit" => "boolean",
			"money" or "smallmoney" => "numeric(19,4)",
			"text" or "ntext" or "sql_variant" or "xml" or "sysname" => "text",
			"image" or "varbinary" or "binary" or "timestamp" or "rowversion" => "bytea",
			"nvarchar" or "varchar" => max ? "text" : null,
			"nchar" or "char" => null,
			_ => null,
		};
		if (pg != null) return Lex(pg);
		if (name is "nvarchar" or "nchar") return new List<Tok> { new Tok(K.Word, name.Substring(1)) }.Concat(args).ToList();
		var r = new List<Tok> { new Tok(K.Word, name) };
		r.AddRange(args);
		return r;
	}

	static bool IsStringType(string t) => t.Contains("char") || t.Contains("text") || t == "sysname" || t == "sql_variant";

	static string Unit(string part) => part.ToLowerInvariant() switch
	{
		"year" or "yy" or "yyyy" => "year",
		"quarter" or "qq" or "q" => "quarter",
		"month" or "mm" or "m" => "month",
		"week" or "wk" or "ww" => "week",
		"day" or "dd" or "d" or "dayofyear" or "dy" or "y" => "day",
		"weekday" or "dw" or "w" => "dow",
		"hour" or "hh" => "hour",
		"minute" or "mi" or "n" => "minute",
		"second" or "ss" or "s" => "second",
		"millisecond" or "ms" => "milliseconds",
		_ => part.ToLowerInvariant(),
	};

	// ---- parser and rewriter ----

	sealed class Parser
	{
		public List<Tok> T;
		public Func<string, string> ColumnType;
		int i;

		static readonly string[] Starters = { "SELECT", "INSERT", "UPDATE", "DELETE", "IF", "CREATE", "DROP", "ALTER", "TRUNCATE", "USE", "SET", "DECLARE", "PRINT", "EXEC", "EXECUTE", "COMMIT", "ROLLBACK", "RETURN" };

		// A block of statements: the whole batch, or BEGIN ... END when inBlock.
		public List<Step> Block(bool inBlock)
		{
			var steps = new List<Step>();
			while (i < T.Count)
			{
				if (T[i].Text == ";") { i++; continue; }
				if (inBlock && T[i].Is("END")) { i++; break; }
				if (T[i].Is("ELSE")) break;
				var s = Statement();
				if (s != null) steps.Add(s);
			}
			return steps;
		}

		Step Statement()
		{
			if (T[i].Is("BEGIN") && !(i + 1 < T.Count && T[i + 1].IsAny("TRAN", "TRANSACTION")))
			{
				i++;
				var inner = Block(true);
				return inner.Count == 1 ? inner[0] : new Step { Cond = "SELECT true", Then = inner };
			}
			if (T[i].Is("IF"))
			{
				int start = ++i;
				int depth = 0;
				while (i < T.Count)
				{
					if (T[i].Text == "(") depth++;
					else if (T[i].Text == ")") depth--;
					else if (depth == 0 && (T[i].Is("BEGIN") || T[i].IsAny(Starters))) break;
					i++;
				}
				var step = new Step { Cond = "SELECT " + Join(Rewrite(T.GetRange(start, i - start))) };
				if (i < T.Count) { var s = Statement(); if (s != null) step.Then.Add(s); }
				while (i < T.Count && T[i].Text == ";") i++;
				if (i < T.Count && T[i].Is("ELSE"))
				{
					i++;
					if (i < T.Count) { var s = Statement(); if (s != null) step.Else.Add(s); }
				}
				return step;
			}
			// a plain statement: up to ';', END of the block, ELSE, or the first word of the next statement
			int from = i;
			var open = new Stack<string>();
			for (; i < T.Count; i++)
			{
				var t = T[i];
				if (t.Text == "(") { open.Push("("); continue; }
				if (t.Is("CASE")) { open.Push("CASE"); continue; }
				if (t.Text == ")" && open.Count > 0) { open.Pop(); continue; }
				if (t.Is("END") && open.Count > 0 && open.Peek() == "CASE") { open.Pop(); continue; }
				if (open.Count > 0) continue;
				if (t.Text == ";" || t.Is("END") || t.Is("ELSE")) break;
				if (i > from && t.IsAny(Starters) && NewStatement(from, i)) break;
			}
			var toks = T.GetRange(from, i - from);
			return toks.Count == 0 ? null : Simple(toks);
		}

		// Does the word at j start a new statement, the current one having begun at from?
		bool NewStatement(int from, int j)
		{
			var prev = T[j - 1];
			if (prev.IsAny("ON", "UNION", "ALL", "EXCEPT", "INTERSECT", "FOR", "AS", "DISTINCT") || prev.Text == "(") return false;
			var first = T[from];
			var w = T[j];
			if (w.Is("SELECT") && first.Is("CREATE")) return false;
			if (w.Is("SELECT") && first.Is("INSERT")) return HasValues(from, j);
			if (w.Is("SET") && first.IsAny("UPDATE", "ALTER")) return false;
			if (w.Is("DELETE") || w.Is("UPDATE")) return !first.Is("CREATE") && !first.Is("ALTER");
			return true;
		}

		// INSERT ... VALUES (...) before j, at the statement's own level
		bool HasValues(int from, int j)
		{
			int d = 0;
			for (int k = from; k < j; k++)
			{
				if (T[k].Text == "(") d++;
				else if (T[k].Text == ")") d--;
				else if (d == 0 && T[k].Is("VALUES")) return true;
			}
			return false;
		}

		Step Simple(List<Tok> t)
		{
			string verb = t[0].Text.ToUpperInvariant();
			// session settings SQL Server knows and PostgreSQL does not: nothing to run
			if (verb == "SET" && t.Count > 1 && t[1].IsAny("NOCOUNT", "ANSI_NULLS", "ANSI_PADDING", "ANSI_WARNINGS", "QUOTED_IDENTIFIER", "ARITHABORT", "CONCAT_NULL_YIELDS_NULL", "XACT_ABORT", "DATEFORMAT", "LANGUAGE", "TEXTSIZE", "IMPLICIT_TRANSACTIONS", "NUMERIC_ROUNDABORT", "DATEFIRST", "LOCK_TIMEOUT", "STATISTICS", "FMTONLY", "ROWCOUNT"))
				return null;
			// USE is dropped, so the session stays on the database chosen at login. SQL Server
			// would switch to the named database.
			if (verb == "USE") return null;
			// dbo. and [dbo]. prefixes
			for (int k = t.Count - 2; k >= 0; k--)
				if ((t[k].Is("dbo") || (t[k].Kind == K.Quoted && t[k].Written.Equals("dbo", StringComparison.OrdinalIgnoreCase))) && t[k + 1].Text == ".")
					t.RemoveRange(k, 2);
			// DELETE X WHERE -> DELETE FROM X WHERE; INSERT X VALUES -> INSERT INTO X VALUES
			if (verb == "DELETE" && t.Count > 1 && !t[1].Is("FROM")) t.Insert(1, new Tok(K.Word, "FROM"));
			if (verb == "INSERT" && t.Count > 1 && !t[1].Is("INTO")) t.Insert(1, new Tok(K.Word, "INTO"));
			if (verb is "BEGIN" or "COMMIT" or "ROLLBACK" && t.Count > 1 && t[1].IsAny("TRAN", "TRANSACTION"))
				t = new List<Tok> { new Tok(K.Word, verb) };
			if (verb == "CREATE" && t.Count > 2 && t[1].Is("TABLE")) t = Table(t);
			var step = new Step { Verb = verb };
			for (int k = 0; k + 1 < t.Count; k++)
				if (t[k].Is("AS") && t[k + 1].Kind is K.Word or K.Quoted)
					step.Aliases[t[k + 1].Written.ToUpperInvariant()] = t[k + 1].Written;
			step.Sql = Join(Rewrite(t));
			return step;
		}

		// CREATE TABLE: map each column's type; drop CLUSTERED, ON [PRIMARY], IDENTITY(a,b) -> identity.
		List<Tok> Table(List<Tok> t)
		{
			var r = new List<Tok>();
			int depth = 0;
			bool atName = false;
			for (int k = 0; k < t.Count; k++)
			{
				var x = t[k];
				if (x.IsAny("CLUSTERED", "NONCLUSTERED")) continue;
				if (depth == 0 && x.Is("ON") && r.Count > 0 && r[^1].Text == ")") { k++; continue; }
				if (x.Is("TEXTIMAGE_ON")) { k++; continue; }
				if (x.Is("IDENTITY"))
				{
					// The seed and increment of IDENTITY(seed, increment) are skipped, so
					// numbering starts at 1 and steps by 1 whatever the table declared.
					if (k + 1 < t.Count && t[k + 1].Text == "(") k = Close(t, k + 1);
					r.AddRange(Lex("GENERATED BY DEFAULT AS IDENTITY"));
					continue;
				}
				if (x.Text == "(") { depth++; atName = depth == 1; r.Add(x); continue; }
				if (x.Text == ")") { depth--; r.Add(x); continue; }
				if (depth == 1 && x.Text == ",") { atName = true; r.Add(x); continue; }
				if (depth == 1 && atName)
				{
					atName = false;
					r.Add(x);
					if (x.IsAny("CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "INDEX")) continue;
					// the type: a word and maybe (n) or (p,s)
					if (k + 1 < t.Count)
					{
						int e = k + 2;
						if (e < t.Count && t[e].Text == "(") e = Close(t, e) + 1;
						r.AddRange(MapType(t.GetRange(k + 1, e - k - 1)));
						k = e - 1;
					}
					continue;
				}
				r.Add(x);
			}
			return r;
		}

		static int Close(List<Tok> t, int open)
		{
			int d = 0;
			for (int k = open; k < t.Count; k++)
			{
				if (t[k].Text == "(") d++;
				else if (t[k].Text == ")" && --d == 0) return k;
			}
			return t.Count - 1;
		}

		// comma-separated ranges of t between open+1 and close
		static List<List<Tok>> Args(List<Tok> t, int open, int close)
		{
			var r = new List<List<Tok>> { new() };
			int d = 0;
			for (int k = open + 1; k < close; k++)
			{
				if (t[k].Text == "(") d++;
				if (t[k].Text == ")") d--;
				if (d == 0 && t[k].Text == ",") { r.Add(new()); continue; }
				r[^1].Add(t[k]);
			}
			return r;
		}

		static List<Tok> Paren(List<Tok> x) => new List<Tok> { new Tok(K.Sym, "(") }.Concat(x).Append(new Tok(K.Sym, ")")).ToList();
		static List<Tok> Words(string sql) => Lex(sql);

		// Rewrites one level of an expression or statement (nested parentheses recursively).
		public List<Tok> Rewrite(List<Tok> t)
		{
			var o = new List<Tok>();
			string limit = null;
			for (int k = 0; k < t.Count; k++)
			{
				var x = t[k];
				if (x.Text == "(")
				{
					int c = Close(t, k);
					o.Add(x);
					o.AddRange(Rewrite(t.GetRange(k + 1, Math.Max(0, c - k - 1))));
					if (c < t.Count && t[c].Text == ")") o.Add(t[c]);
					k = c;
					continue;
				}
				if (x.Is("TOP") && k > 0 && (t[k - 1].Is("SELECT") || t[k - 1].Is("DISTINCT")) && k + 1 < t.Count)
				{
					if (t[k + 1].Text == "(") { int c = Close(t, k + 1); limit = Join(Rewrite(t.GetRange(k + 2, c - k - 2))); k = c; }
					else limit = t[++k].Text;
					// With PERCENT the number becomes a plain LIMIT. TOP 10 PERCENT returns 10
					// rows here, not a tenth of the rows as on SQL Server.
					if (k + 1 < t.Count && t[k + 1].Is("PERCENT")) k++;
					continue;
				}
				if (x.Kind == K.Word && k + 1 < t.Count && t[k + 1].Text == "(")
				{
					int c = Close(t, k + 1);
					var rep = Function(x.Text.ToUpperInvariant(), Args(t, k + 1, c));
					if (rep != null) { o.AddRange(rep); k = c; continue; }
				}
				o.Add(x);
			}
			Concat(o);
			EmptyStrings(o);
			o = NullsFirst(o);
			if (limit != null) { o.Add(new Tok(K.Word, "LIMIT")); o.Add(new Tok(K.Num, limit)); }
			return o;
		}

		// Functions that differ; null when the call stays as it is.
		List<Tok> Function(string f, List<List<Tok>> a)
		{
			List<Tok> R(List<Tok> x) => Rewrite(x);
			List<Tok> Call(string name, params List<Tok>[] args)
			{
				var r = new List<Tok> { new Tok(K.Word, name), new Tok(K.Sym, "(") };
				for (int n = 0; n < args.Length; n++)
				{
					if (n > 0) r.Add(new Tok(K.Sym, ","));
					r.AddRange(args[n]);
				}
				r.Add(new Tok(K.Sym, ")"));
				return r;
			}
			List<Tok> Cast(List<Tok> e, List<Tok> type) => Words("CAST (").Concat(e).Append(new Tok(K.Word, "AS")).Concat(type).Append(new Tok(K.Sym, ")")).ToList();
			bool empty = a.Count == 1 && a[0].Count == 0;
			switch (f)
			{
				case "ISNULL": return Call("COALESCE", a.Select(R).ToArray());
				case "LEN": return Call("length", Call("rtrim", R(a[0])));
				case "GETDATE" when empty: return Words("LOCALTIMESTAMP");
				case "GETUTCDATE" when empty: return Words("(now() AT TIME ZONE 'UTC')");
				case "NEWID" when empty: return Words("gen_random_uuid()");
				case "CHARINDEX" when a.Count == 2: return Call("strpos", R(a[1]), R(a[0]));
				case "ROUND" when a.Count >= 2: return Call("round", Cast(R(a[0]), Words("numeric")), R(a[1]));
				case "YEAR" or "MONTH" or "DAY" when a.Count == 1:
					return Cast(Words("extract(" + f.ToLowerInvariant() + " from").Concat(R(a[0])).Append(new Tok(K.Sym, ")")).ToList(), Words("integer"));
				case "DATEPART" when a.Count == 2:
				{
					string u = Unit(a[0][0].Text);
					var e = Words("extract(" + u + " from").Concat(R(a[1])).Append(new Tok(K.Sym, ")")).ToList();
					// extract(dow) counts Sunday as 0, so adding 1 gives SQL Server's numbering
					// only under its default DATEFIRST of 7.
					if (u == "dow") e = e.Concat(Words("+ 1")).ToList();
					return Cast(e, Words("integer"));
				}
				case "DATEADD" when a.Count == 3:
				{
					string u = Unit(a[0][0].Text);
					if (u == "dow") u = "day";
					return Paren(Paren(R(a[2])).Concat(Words("+")).Concat(Paren(R(a[1]))).Concat(Words("* interval '1 " + u + "'")).ToList());
				}
				case "DATEDIFF" when a.Count == 3:
				{
					string u = Unit(a[0][0].Text);
					var x = Paren(R(a[1]));
					var y = Paren(R(a[2]));
					List<Tok> Ex(string part, List<Tok> d) => Words("extract(" + part + " from").Concat(d).Append(new Tok(K.Sym, ")")).ToList();
					// For hour, minute, week and second, whole elapsed periods are counted, while
					// SQL Server counts boundaries crossed. From 10:59 to 11:01 an hour difference
					// is 0 here and 1 on SQL Server. Units not handled, such as quarter or
					// millisecond, come out as seconds.
					List<Tok> e = u switch
					{
						"day" => Cast(y, Words("date")).Concat(Words("-")).Concat(Cast(x, Words("date"))).ToList(),
						"year" => Ex("year", y).Concat(Words("-")).Concat(Ex("year", x)).ToList(),
						"month" => Paren(Ex("year", y).Concat(Words("-")).Concat(Ex("year", x)).ToList()).Concat(Words("* 12 +")).Concat(Ex("month", y)).Concat(Words("-")).Concat(Ex("month", x)).ToList(),
						_ => Words("floor(extract(epoch from").Concat(y).Concat(Words("-")).Concat(x).Concat(Words(") / " + (u switch { "hour" => "3600", "minute" => "60", "week" => "604800", _ => "1" }) + ")")).ToList(),
					};
					return Cast(e, Words("integer"));
				}
				case "CAST":
				{
					var all = a.SelectMany((x, n) => n == 0 ? x : new List<Tok> { new Tok(K.Sym, ",") }.Concat(x)).ToList();
					int asAt = -1, d = 0;
					for (int n = 0; n < all.Count; n++)
					{
						if (all[n].Text == "(") d++;
						if (all[n].Text == ")") d--;
						if (d == 0 && all[n].Is("AS")) asAt = n;
					}
					if (asAt < 0) return null;
					return Cast(R(all.GetRange(0, asAt)), MapType(all.Skip(asAt + 1).ToList()));
				}
				case "CONVERT" when a.Count >= 2:
				{
					var type = MapType(a[0]);
					var e = R(a[1]);
					string name = a[0][0].Text.ToLowerInvariant();
					if (a.Count == 3 && IsStringType(name))
					{
						// Only the styles listed get a to_char format. Any other style, or a style
						// on a non-string target, is ignored and the value is plainly cast,
						// whereas SQL Server applies each style it defines.
						string fmt = a[2].Count == 1 ? a[2][0].Text switch
						{
							"101" => "MM/DD/YYYY", "1" => "MM/DD/YY", "103" => "DD/MM/YYYY", "3" => "DD/MM/YY",
							"102" => "YYYY.MM.DD", "110" => "MM-DD-YYYY", "111" => "YYYY/MM/DD", "112" => "YYYYMMDD",
							"108" or "8" => "HH24:MI:SS", "120" or "20" => "YYYY-MM-DD HH24:MI:SS", "121" or "21" => "YYYY-MM-DD HH24:MI:SS.MS",
							"126" => "YYYY-MM-DD\"T\"HH24:MI:SS.MS", _ => null,
						} : null;
						if (fmt != null) return Call("to_char", Cast(e, Words("timestamp")), new List<Tok> { new Tok(K.Str, "'" + fmt + "'") });
					}
					return Cast(e, type);
				}
			}
			return null;
		}

		static readonly string[] StringFunctions = { "RTRIM", "LTRIM", "TRIM", "SUBSTRING", "UPPER", "LOWER", "REPLACE", "LEFT", "RIGHT", "TO_CHAR", "STR", "SPACE", "REPLICATE", "CONCAT" };

		// string + string -> ||, where an operand next to the + is plainly a string
		static void Concat(List<Tok> o)
		{
			for (int k = 1; k + 1 < o.Count; k++)
			{
				if (o[k].Text != "+") continue;
				if (StringLeft(o, k - 1) || StringRight(o, k + 1)) o[k] = new Tok(K.Sym, "||");
			}
		}

		static bool StringLeft(List<Tok> o, int k)
		{
			if (o[k].Kind == K.Str) return true;
			if (o[k].Text != ")") return false;
			int d = 0, j = k;
			for (; j >= 0; j--)
			{
				if (o[j].Text == ")") d++;
				else if (o[j].Text == "(" && --d == 0) break;
			}
			if (j < 0) return false;
			// (a || b) or (... ) holding a || at its own level
			int dd = 0;
			for (int n = j + 1; n < k; n++)
			{
				if (o[n].Text == "(") dd++;
				else if (o[n].Text == ")") dd--;
				else if (dd == 0 && o[n].Text == "||") return true;
			}
			if (j == 0) return false;
			var f = o[j - 1];
			if (f.IsAny(StringFunctions)) return true;
			if (f.Is("CAST") && k >= 1)
			{
				// CAST(x AS varchar(n)) / CAST(x AS text)
				for (int n = k - 1; n > j; n--)
					if (o[n].Is("AS")) return n + 1 < k && IsStringType(o[n + 1].Text.ToLowerInvariant());
			}
			return false;
		}

		static bool StringRight(List<Tok> o, int k)
		{
			if (o[k].Kind == K.Str) return true;
			if (o[k].IsAny(StringFunctions) && k + 1 < o.Count && o[k + 1].Text == "(") return true;
			if (o[k].Is("CAST") && k + 1 < o.Count && o[k + 1].Text == "(")
			{
				int c = Close(o, k + 1);
				for (int n = c - 1; n > k; n--)
					if (o[n].Is("AS")) return IsStringType(o[n + 1].Text.ToLowerInvariant());
			}
			return false;
		}

		// SQL Server turns '' into 0 for numbers and 1900-01-01 for dates; PostgreSQL refuses it.
		void EmptyStrings(List<Tok> o)
		{
			for (int k = 0; k < o.Count; k++)
			{
				if (o[k].Kind != K.Str || o[k].Text != "''") continue;
				Tok col = null;
				if (k >= 2 && IsCompare(o[k - 1]) && o[k - 2].Kind is K.Word or K.Quoted) col = o[k - 2];
				else if (k + 2 < o.Count && IsCompare(o[k + 1]) && o[k + 2].Kind is K.Word or K.Quoted && !(k + 3 < o.Count && o[k + 3].Text == ".")) col = o[k + 2];
				if (col == null) continue;
				string type = ColumnType(col.Kind == K.Quoted ? col.Written.ToLowerInvariant() : col.Text.ToLowerInvariant());
				if (type == null) continue;
				if (type is "integer" or "smallint" or "bigint" or "double precision" or "real" or "numeric") o[k] = new Tok(K.Num, "0");
				else if (type.StartsWith("timestamp") || type == "date") o[k] = new Tok(K.Str, "'1900-01-01'");
			}
		}

		// SQL Server sorts NULL as the lowest value: ORDER BY x -> x NULLS FIRST, x DESC -> x DESC NULLS LAST
		static List<Tok> NullsFirst(List<Tok> o)
		{
			var r = new List<Tok>();
			int d = 0;
			bool inOrder = false, seen = false;
			void EndItem()
			{
				if (!inOrder || !seen) return;
				bool desc = r[^1].Is("DESC");
				r.AddRange(Lex(desc ? "NULLS LAST" : "NULLS FIRST"));
				seen = false;
			}
			for (int k = 0; k < o.Count; k++)
			{
				var x = o[k];
				if (x.Text == "(") d++;
				else if (x.Text == ")") d--;
				if (d == 0)
				{
					if (x.Is("ORDER") && k + 1 < o.Count && o[k + 1].Is("BY")) { r.Add(x); r.Add(o[++k]); inOrder = true; seen = false; continue; }
					if (inOrder && (x.Text == "," || x.IsAny("LIMIT", "OFFSET", "FOR", "UNION"))) { EndItem(); if (x.Text != ",") inOrder = false; }
					else if (inOrder && x.Is("NULLS")) inOrder = false;
					else if (inOrder) seen = true;
				}
				else if (inOrder) seen = true;
				r.Add(x);
			}
			EndItem();
			return r;
		}

		static bool IsCompare(Tok t) => t.Text is "=" or "<>" or "!=" or "<" or ">" or "<=" or ">=";
	}

	// A .NET value as a SQL literal (for sp_executesql parameters).
	public static string Literal(object v)
	{
		switch (v)
		{
			case null: return "NULL";
			case string s: return "'" + s.Replace("'", "''") + "'";
			case bool b: return b ? "'1'" : "'0'";
			case DateTime d: return "'" + d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
			case Guid g: return "'" + g + "'";
			case byte[] bytes: return "'\\x" + Convert.ToHexString(bytes) + "'";
			case double x: return x.ToString("R", CultureInfo.InvariantCulture);
			case float x: return x.ToString("R", CultureInfo.InvariantCulture);
			case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
			default: return "'" + v.ToString().Replace("'", "''") + "'";
		}
	}
}
