// Stand-in for SQL Server: speaks the TDS that Mono's SqlClient uses and hands the SQL to a local PostgreSQL through Npgsql.
// This file: the command line, the TDS server (PRELOGIN, LOGIN7, SQL batch, RPC sp_executesql, transaction
// manager requests, attention) and the mapping of PostgreSQL results to TDS tokens. Written from the MS-TDS
// specification and from what the Track-IT component sends; no TLS, no authentication, one PostgreSQL
// connection per client connection.
//
//   dotnet SqlServer.dll [port]                       serve TDS on 127.0.0.1:port (default PGSTANDIN_PORT or 1433)
//   dotnet SqlServer.dll --load <db> <file.sql>...    create database <db> if missing, run T-SQL files into it
//   dotnet SqlServer.dll --drop <db>                  drop database <db> if it exists
//   dotnet SqlServer.dll --translate <T-SQL>          print the PostgreSQL it becomes (no database needed)
// PostgreSQL from PGHOST (127.0.0.1), PGPORT (5432), PGUSER (postgres), PGPASSWORD (empty).
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServerStandIn;

static class Program
{
	static readonly object logLock = new();

	public static void Log(string line)
	{
		lock (logLock) Console.Error.WriteLine(line.Replace('\r', ' ').Replace('\n', ' '));
	}

	static string Env(string name, string fallback) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : fallback;

	public static NpgsqlConnection Open(string database)
	{
		var cs = new NpgsqlConnectionStringBuilder
		{
			Host = Env("PGHOST", "127.0.0.1"),
			Port = int.Parse(Env("PGPORT", "5432")),
			Username = Env("PGUSER", "postgres"),
			Password = Env("PGPASSWORD", ""),
			Database = database,
			Pooling = false,
		};
		var pg = new NpgsqlConnection(cs.ConnectionString);
		pg.Open();
		using (var cmd = new NpgsqlCommand("SET DateStyle = 'ISO, MDY'", pg)) cmd.ExecuteNonQuery();
		return pg;
	}

	static string Ident(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

	static int Main(string[] args)
	{
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		try
		{
			if (args.Length >= 3 && args[0] == "--load") return Load(args[1].ToLowerInvariant(), args.Skip(2).ToArray());
			if (args.Length == 2 && args[0] == "--translate")
			{
				foreach (var step in TSql.Translate(args[1])) Console.WriteLine(step);
				return 0;
			}
			if (args.Length == 2 && args[0] == "--drop")
			{
				using var pg = Open("postgres");
				using var cmd = new NpgsqlCommand("DROP DATABASE IF EXISTS " + Ident(args[1].ToLowerInvariant()) + " WITH (FORCE)", pg);
				cmd.ExecuteNonQuery();
				return 0;
			}
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("error: " + e.Message);
			return 1;
		}
		int port = args.Length > 0 ? int.Parse(args[0]) : int.Parse(Env("PGSTANDIN_PORT", "1433"));
		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Log("SQL Server stand-in listening on 127.0.0.1:" + port + ", PostgreSQL at " + Env("PGHOST", "127.0.0.1") + ":" + Env("PGPORT", "5432"));
		while (true)
		{
			var client = listener.AcceptTcpClient();
			new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
		}
	}

	// --load: run T-SQL files (batches separated by GO lines, statements by ';') into a database.
	static int Load(string database, string[] files)
	{
		try
		{
			using (var pg = Open("postgres"))
			using (var cmd = new NpgsqlCommand("SELECT count(*) FROM pg_database WHERE datname = @n", pg))
			{
				cmd.Parameters.AddWithValue("n", database);
				if ((long)cmd.ExecuteScalar() == 0)
					using (var create = new NpgsqlCommand("CREATE DATABASE " + Ident(database), pg)) create.ExecuteNonQuery();
			}
			using var db = Open(database);
			foreach (var file in files)
				foreach (var batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
					Run(db, TSql.Translate(batch));
			return 0;
		}
		catch (Exception e)
		{
			Console.Error.WriteLine("error: " + e.Message);
			return 1;
		}
	}

	static void Run(NpgsqlConnection pg, List<Step> steps)
	{
		foreach (var s in steps)
		{
			if (s.Cond != null)
			{
				using var c = new NpgsqlCommand(s.Cond, pg);
				Run(pg, c.ExecuteScalar() is true ? s.Then : s.Else);
				continue;
			}
			try
			{
				using var cmd = new NpgsqlCommand(s.Sql, pg);
				cmd.ExecuteNonQuery();
			}
			catch (PostgresException e)
			{
				throw new Exception(e.MessageText + " in: " + s.Sql);
			}
		}
	}
}

// Little-endian writer for TDS tokens.
sealed class W
{
	public readonly MemoryStream M = new();
	public void U8(int v) => M.WriteByte((byte)v);
	public void U16(int v) { U8(v); U8(v >> 8); }
	public void I32(int v) => M.Write(BitConverter.GetBytes(v));
	public void I64(long v) => M.Write(BitConverter.GetBytes(v));
	public void Bytes(byte[] b) => M.Write(b);
	public void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
	public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
	public void BVarByte(byte[] b) { U8(b.Length); Bytes(b); }
	public long Position => M.Position;
	public byte[] ToArray() => M.ToArray();

	// a token with a 2-byte length: token byte, length, body
	public void Token(int token, W body)
	{
		U8(token);
		U16((int)body.M.Length);
		Bytes(body.ToArray());
	}
}

// Little-endian reader of a request's payload.
sealed class R
{
	readonly byte[] d;
	public int P;
	public R(byte[] data, int start) { d = data; P = start; }
	public bool End => P >= d.Length;
	public int Peek => d[P];
	public int U8() => d[P++];
	public int U16() { int v = d[P] | d[P + 1] << 8; P += 2; return v; }
	public short I16() { var v = BitConverter.ToInt16(d, P); P += 2; return v; }
	public int I32() { int v = BitConverter.ToInt32(d, P); P += 4; return v; }
	public uint U32() { uint v = BitConverter.ToUInt32(d, P); P += 4; return v; }
	public long I64() { long v = BitConverter.ToInt64(d, P); P += 8; return v; }
	public byte[] Bytes(int n) { var b = d.AsSpan(P, n).ToArray(); P += n; return b; }
	public string UStr(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
	public string BStr() => UStr(U8());
}

sealed class Session
{
	static int nextId;
	static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };  // SQL_Latin1_General_CP1_CI_AS
	static readonly Encoding Latin = Encoding.GetEncoding(1252);

	readonly int id = Interlocked.Increment(ref nextId);
	readonly TcpClient client;
	readonly NetworkStream net;
	int packetSize = 4096;
	NpgsqlConnection pg;
	string database = "";
	bool inTran;
	long tranId;
	Dictionary<string, string> columnTypes = new();
	HashSet<string> columnNames = new();

	public Session(TcpClient c)
	{
		client = c;
		client.NoDelay = true;
		net = c.GetStream();
	}

	void Log(string what, string text) => Program.Log("[" + id + "] " + what + ": " + text);

	public void Run()
	{
		try
		{
			while (true)
			{
				var msg = Read();
				if (msg == null) break;
				var (type, status, data) = msg.Value;
				if ((status & 0x18) != 0) Reset((status & 0x08) != 0);
				switch (type)
				{
					case 0x12: PreLogin(); break;
					case 0x10: if (!Login(data)) return; break;
					case 0x01: Batch(data); break;
					case 0x03: Rpc(data); break;
					case 0x0E: TransactionManager(data); break;
					case 0x06: Attention(); break;
					default: Log("error", "unknown packet type " + type); return;
				}
			}
		}
		catch (IOException) { }
		catch (Exception e) { Log("error", e.ToString()); }
		finally
		{
			try { pg?.Dispose(); } catch { }
			client.Close();
		}
	}

	// ---- packets ----

	bool ReadExactly(byte[] b, int n)
	{
		int got = 0;
		while (got < n)
		{
			int r = net.Read(b, got, n - got);
			if (r <= 0) return false;
			got += r;
		}
		return true;
	}

	// One message: packets up to the one with the EOM status bit.
	(byte type, byte status, byte[] data)? Read()
	{
		var body = new MemoryStream();
		var header = new byte[8];
		byte type = 0, status = 0;
		bool first = true;
		while (true)
		{
			if (!ReadExactly(header, 8)) return null;
			int len = header[2] << 8 | header[3];
			var part = new byte[Math.Max(0, len - 8)];
			if (!ReadExactly(part, part.Length)) return null;
			if (first) { type = header[0]; status = header[1]; first = false; }
			body.Write(part);
			if ((header[1] & 0x01) != 0) break;
		}
		return (type, status, body.ToArray());
	}

	void Send(byte[] payload, byte type = 0x04)
	{
		int room = packetSize - 8, off = 0;
		byte packetId = 1;
		do
		{
			int n = Math.Min(room, payload.Length - off);
			bool last = off + n >= payload.Length;
			// Bytes 4 and 5 of each packet header, the session id, are left zero here, while SQL
			// Server puts the session's id there.
			var p = new byte[n + 8];
			p[0] = type;
			p[1] = (byte)(last ? 1 : 0);
			p[2] = (byte)((n + 8) >> 8);
			p[3] = (byte)(n + 8);
			p[6] = packetId++;
			Array.Copy(payload, off, p, 8, n);
			net.Write(p);
			off += n;
		} while (off < payload.Length);
	}

	// ---- tokens ----

	static void Done(W w, int token, int status, int curCmd, long count)
	{
		w.U8(token);
		w.U16(status);
		w.U16(curCmd);
		w.I64(count);
	}

	static void EnvChange(W w, int type, string now, string before)
	{
		var b = new W();
		b.U8(type);
		b.BVarChar(now);
		b.BVarChar(before);
		w.Token(0xE3, b);
	}

	static void EnvChange(W w, int type, byte[] now, byte[] before)
	{
		var b = new W();
		b.U8(type);
		b.BVarByte(now);
		b.BVarByte(before);
		w.Token(0xE3, b);
	}

	static void Error(W w, int number, int cls, string message)
	{
		var b = new W();
		b.I32(number);
		b.U8(1);
		b.U8(cls);
		b.UsVarChar(message.Length > 4000 ? message.Substring(0, 4000) : message);
		b.BVarChar("pgstandin");
		b.BVarChar("");
		b.I32(1);
		w.Token(0xAA, b);
	}

	// ---- PRELOGIN and LOGIN7 ----

	void PreLogin()
	{
		// options VERSION, ENCRYPTION (NOT_SUP: no TLS at all), INSTOPT, MARS; offsets from the payload start
		var data = new byte[] { 16, 0, 0x07, 0xD0, 0, 0, /* encryption */ 2, /* instopt */ 0, /* mars */ 0 };
		var w = new W();
		int head = 4 * 5 + 1;
		(int token, int off, int len)[] opts = { (0, 0, 6), (1, 6, 1), (2, 7, 1), (4, 8, 1) };
		foreach (var o in opts)
		{
			w.U8(o.token);
			w.U8((head + o.off) >> 8); w.U8(head + o.off);
			w.U8(o.len >> 8); w.U8(o.len);
		}
		w.U8(0xFF);
		w.Bytes(data);
		Send(w.ToArray());
	}

	bool Login(byte[] d)
	{
		var r = new R(d, 0);
		string Field(int at)
		{
			r.P = at;
			int ib = r.U16(), cch = r.U16();
			return Encoding.Unicode.GetString(d, ib, cch * 2);
		}
		int asked = BitConverter.ToInt32(d, 8);
		// Only the user and application names are read, and only for the log. The password is
		// never read, so a login succeeds whenever the database opens. SQL Server checks the
		// credentials and fails a bad login with error 18456.
		string user = Field(40), app = Field(48);
		database = Field(68);
		if (database == "") database = Environment.GetEnvironmentVariable("PGDATABASE") ?? "postgres";
		Log("login", "user " + user + ", app " + app + ", database " + database + ", packet size " + asked);
		var w = new W();
		try
		{
			pg = Program.Open(database.ToLowerInvariant());
			LoadColumnTypes();
		}
		catch (Exception e)
		{
			Log("error", e.Message);
			Error(w, 4060, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed. (" + e.Message + ")");
			Done(w, 0xFD, 0x02, 0, 0);
			Send(w.ToArray());
			return false;
		}
		int size = asked is >= 512 and <= 32767 ? asked : 4096;
		EnvChange(w, 1, database, "master");
		EnvChange(w, 7, Collation, Array.Empty<byte>());
		EnvChange(w, 2, "us_english", "");
		var ack = new W();
		ack.U8(1);                                        // interface: T-SQL
		ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
		ack.BVarChar("Microsoft SQL Server");
		ack.Bytes(new byte[] { 16, 0, 0x07, 0xD0 });      // 16.0.2000
		w.Token(0xAD, ack);
		EnvChange(w, 4, size.ToString(), "4096");
		Done(w, 0xFD, 0, 0, 0);
		Send(w.ToArray());
		packetSize = size;
		return true;
	}

	// column name -> PostgreSQL type, where all tables agree (for SQL Server's '' conversions)
	void LoadColumnTypes()
	{
		var types = new Dictionary<string, string>();
		using var cmd = new NpgsqlCommand("SELECT lower(column_name), string_agg(DISTINCT data_type, ',') FROM information_schema.columns WHERE table_schema = current_schema() GROUP BY 1", pg);
		using var rd = cmd.ExecuteReader();
		var names = new HashSet<string>();
		while (rd.Read())
		{
			names.Add(rd.GetString(0));
			if (!rd.GetString(1).Contains(','))
				types[rd.GetString(0)] = rd.GetString(1);
		}
		columnTypes = types;
		columnNames = names;
	}

	// The client's pool hands this connection to a new user: roll back what is open, and reconnect to
	// PostgreSQL if that connection was lost (say the database was dropped and made anew).
	void Reset(bool rollback)
	{
		try
		{
			// Of what a connection reset does on SQL Server, only the rollback happens here. With
			// status 0x10 the transaction is kept and PostgreSQL is only pinged. Temporary tables
			// and other PostgreSQL session state carry over to the next user.
			if (rollback && inTran)
			{
				Log("reset", "rolling back the open transaction");
				Pg("ROLLBACK");
				inTran = false;
			}
			else Pg("SELECT 1");
		}
		catch (NpgsqlException e) when (pg.State != System.Data.ConnectionState.Open)
		{
			Log("reset", "reconnecting to PostgreSQL: " + e.Message);
			try { pg.Dispose(); } catch { }
			pg = Program.Open(database.ToLowerInvariant());
			inTran = false;
			LoadColumnTypes();
		}
	}

	void Pg(string sql)
	{
		using var cmd = new NpgsqlCommand(sql, pg);
		cmd.ExecuteNonQuery();
	}

	static int AllHeaders(byte[] d) => d.Length >= 4 && BitConverter.ToInt32(d, 0) is int n && n >= 4 && n <= d.Length ? n : 0;

	// ---- requests ----

	void Attention()
	{
		// The attention is acknowledged at once and nothing is cancelled. Each request runs to its
		// end before the next message is read, so no running batch can be stopped as on SQL
		// Server.
		var w = new W();
		Done(w, 0xFD, 0x20, 0, 0);
		Send(w.ToArray());
	}

	void Batch(byte[] d)
	{
		int at = AllHeaders(d);
		Execute(Encoding.Unicode.GetString(d, at, d.Length - at), null, false);
	}

	void Rpc(byte[] d)
	{
		var r = new R(d, AllHeaders(d));
		int nameLen = r.U16();
		string proc = nameLen == 0xFFFF ? "#" + r.U16() : r.UStr(nameLen);
		r.U16();
		var ps = new List<(string name, object value)>();
		while (!r.End && r.Peek != 0x80 && r.Peek != 0xFF)
		{
			string name = r.BStr();
			// The status byte, which marks output parameters, is skipped. Apart from the
			// @@trancount query below, no output value is sent back, where SQL Server returns a
			// RETURNVALUE token for each output parameter.
			r.U8();
			ps.Add((name, Value(r)));
		}
		if ((proc == "#10" || proc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase)) && ps.Count >= 1)
		{
			if (Regex.IsMatch(ps[0].value as string ?? "", @"^\s*set\s+@out\s*=\s*@@trancount\s*$", RegexOptions.IgnoreCase) && ps.Count == 3)
			{
				// SqlClient asks whether its transaction is still open (after a failed transaction request)
				Log("sql", "set @out = @@trancount -> " + (inTran ? 1 : 0));
				var o = new W();
				Done(o, 0xFF, 0x01, 0, 0);
				o.U8(0x79); o.I32(0);
				o.U8(0xAC); o.U16(2); o.BVarChar(ps[2].name); o.U8(0x01); o.I32(0); o.U16(0x0001);
				o.U8(0x26); o.U8(4); o.U8(4); o.I32(inTran ? 1 : 0);
				Done(o, 0xFE, 0, 0, 0);
				Send(o.ToArray());
				return;
			}
			var values = new Dictionary<string, string>();
			// Values are pasted into the SQL as literals instead of being bound with types as
			// sp_executesql does. The declaration string in the second parameter is skipped and
			// plays no part.
			foreach (var p in ps.Skip(2)) values[p.name.ToUpperInvariant()] = TSql.Literal(p.value);
			Execute(ps[0].value as string ?? "", values, true);
			return;
		}
		// Any procedure other than sp_executesql gets error 2812 here. This includes system
		// procedures such as sp_prepare or sp_prepexec, which SQL Server has.
		Log("error", "RPC " + proc + " is not supported");
		var w = new W();
		Error(w, 2812, 16, "Could not find stored procedure '" + proc + "'.");
		Done(w, 0xFE, 0x02, 0, 0);
		Send(w.ToArray());
	}

	// One RPC parameter: TYPE_INFO then the value.
	static object Value(R r)
	{
		int type = r.U8();
		switch (type)
		{
			case 0x30: return (byte)r.U8();
			case 0x34: return r.I16();
			case 0x38: return r.I32();
			case 0x7F: return r.I64();
			case 0x32: return r.U8() != 0;
			case 0x3E: return BitConverter.Int64BitsToDouble(r.I64());
			case 0x3B: return BitConverter.Int32BitsToSingle(r.I32());
			case 0x3D: return DateTimeValue(r.I32(), r.U32());
			case 0x3A: return new DateTime(1900, 1, 1).AddDays(r.U16()).AddMinutes(r.U16());
			case 0x3C: { long hi = r.I32(); long lo = r.U32(); return (decimal)(hi << 32 | lo) / 10000m; }
			case 0x7A: return r.I32() / 10000m;
			case 0x26: case 0x6D: case 0x68: case 0x24: case 0x6F: case 0x6E:
			{
				r.U8();
				int n = r.U8();
				if (n == 0) return null;
				switch (type)
				{
					case 0x26: return n switch { 1 => (byte)r.U8(), 2 => r.I16(), 4 => r.I32(), _ => r.I64() };
					case 0x6D: return n == 4 ? BitConverter.Int32BitsToSingle(r.I32()) : BitConverter.Int64BitsToDouble(r.I64());
					case 0x68: return r.U8() != 0;
					case 0x24: return new Guid(r.Bytes(16));
					case 0x6F: return n == 4 ? new DateTime(1900, 1, 1).AddDays(r.U16()).AddMinutes(r.U16()) : DateTimeValue(r.I32(), r.U32());
					default: if (n == 4) return r.I32() / 10000m; { long hi = r.I32(); long lo = r.U32(); return (decimal)(hi << 32 | lo) / 10000m; }
				}
			}
			case 0x6A: case 0x6C:
			{
				r.U8();
				r.U8();
				int scale = r.U8();
				int n = r.U8();
				if (n == 0) return null;
				int sign = r.U8();
				var mag = new BigInteger(r.Bytes(n - 1), isUnsigned: true);
				decimal v = (decimal)mag / (decimal)BigInteger.Pow(10, scale);
				return sign == 1 ? v : -v;
			}
			case 0x28: { int n = r.U8(); return n == 0 ? null : Date3(r); }
			case 0x29: case 0x2A: case 0x2B:
			{
				int scale = r.U8();
				int n = r.U8();
				if (n == 0) return null;
				int tlen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
				var tb = r.Bytes(tlen);
				long units = 0;
				for (int k = tlen - 1; k >= 0; k--) units = units << 8 | tb[k];
				var time = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - scale));
				if (type == 0x29) return time;
				var dt = Date3(r) + time;
				if (type == 0x2B) { int minutes = r.I16(); return new DateTimeOffset(dt, TimeSpan.Zero).ToOffset(TimeSpan.FromMinutes(minutes)).DateTime; }
				return dt;
			}
			case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
			{
				int max = r.U16();
				bool text = type is 0xE7 or 0xEF or 0xA7 or 0xAF;
				if (text) r.Bytes(5);
				byte[] b;
				if (max == 0xFFFF) b = Plp(r);
				else { int n = r.U16(); b = n == 0xFFFF ? null : r.Bytes(n); }
				if (b == null) return null;
				if (!text) return b;
				return type is 0xE7 or 0xEF ? Encoding.Unicode.GetString(b) : Latin.GetString(b);
			}
			case 0x63: case 0x23: case 0x22:
			{
				r.I32();
				if (type != 0x22) r.Bytes(5);
				int n = r.I32();
				if (n == -1) return null;
				var b = r.Bytes(n);
				return type == 0x63 ? Encoding.Unicode.GetString(b) : type == 0x23 ? Latin.GetString(b) : b;
			}
		}
		throw new NotSupportedException("parameter type 0x" + type.ToString("X2") + " is not supported");
	}

	static DateTime Date3(R r)
	{
		int days = r.U8() | r.U8() << 8 | r.U8() << 16;
		return DateTime.MinValue.AddDays(days);
	}

	static DateTime DateTimeValue(int days, uint ticks) => new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(ticks * (10_000_000.0 / 300)));

	static byte[] Plp(R r)
	{
		long total = r.I64();
		if (total == -1) return null;
		var m = new MemoryStream();
		while (true)
		{
			int n = r.I32();
			if (n == 0) break;
			m.Write(r.Bytes(n));
		}
		return m.ToArray();
	}

	void TransactionManager(byte[] d)
	{
		var r = new R(d, AllHeaders(d));
		int request = r.U16();
		string Name() => r.UStr(r.U8() / 2);  // SqlClient sends the length of a transaction name in bytes
		var w = new W();
		try
		{
			switch (request)
			{
				case 5: // begin
					// The isolation level byte is read and dropped, so each transaction runs at
					// PostgreSQL's default level instead of the level the client asked for.
					r.U8();
					Log("tran", "begin " + Name());
					Begin(w);
					break;
				case 7: // commit
				{
					string name = Name();
					int flags = r.End ? 0 : r.U8();
					Log("tran", "commit " + name);
					Pg("COMMIT");
					inTran = false;
					EnvChange(w, 9, Array.Empty<byte>(), BitConverter.GetBytes(tranId));
					if ((flags & 1) != 0) Begin(w);
					break;
				}
				case 8: // rollback, or rollback to a save point
				{
					string name = Name();
					int flags = r.End ? 0 : r.U8();
					Log("tran", "rollback " + name);
					if (name != "" && inTran)
					{
						Pg("ROLLBACK TO SAVEPOINT \"" + name.Replace("\"", "\"\"") + "\"");
						break;
					}
					Pg("ROLLBACK");
					inTran = false;
					EnvChange(w, 10, Array.Empty<byte>(), BitConverter.GetBytes(tranId));
					if ((flags & 1) != 0) Begin(w);
					break;
				}
				case 9: // save
				{
					string name = Name();
					Log("tran", "save " + name);
					Pg("SAVEPOINT \"" + name.Replace("\"", "\"\"") + "\"");
					break;
				}
				default:
					// Other requests, such as getting the DTC address or propagating a distributed
					// transaction, are answered with a plain DONE and nothing is done.
					Log("tran", "request " + request + " ignored");
					break;
			}
			Done(w, 0xFD, 0, 0, 0);
		}
		catch (Exception e)
		{
			Log("error", e.Message);
			Error(w, 50000, 16, e is PostgresException pe ? pe.MessageText : e.Message);
			Done(w, 0xFD, 0x02, 0, 0);
		}
		Send(w.ToArray());
	}

	void Begin(W w)
	{
		Pg("BEGIN");
		inTran = true;
		tranId++;
		EnvChange(w, 8, BitConverter.GetBytes(tranId), Array.Empty<byte>());
	}

	// ---- statements ----

	string ColumnType(string name) => columnTypes.TryGetValue(name, out var t) ? t : null;

	void Execute(string sql, Dictionary<string, string> parameters, bool rpc)
	{
		Log("sql", sql + (parameters == null || parameters.Count == 0 ? "" : "  with " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
		var w = new W();
		int doneToken = rpc ? 0xFF : 0xFD;
		long lastDone = -1;
		try
		{
			var steps = TSql.Translate(sql, parameters, ColumnType);
			Log("pg", string.Join(" ; ", steps));
			Exec(steps, w, doneToken, ref lastDone);
			if (rpc)
			{
				w.U8(0x79);
				w.I32(0);
				Done(w, 0xFE, 0, 0, 0);
			}
			else if (lastDone < 0) Done(w, 0xFD, 0, 0, 0);
			else
			{
				// the batch's last DONE: no DONE_MORE
				var b = w.M.GetBuffer();
				b[lastDone + 1] &= 0xFE;
			}
		}
		catch (Exception e)
		{
			string message = e is PostgresException pe ? pe.MessageText : e.Message;
			// Only four SQLSTATEs get SQL Server numbers: missing table 208, missing column 207,
			// duplicate key 2627, syntax error 102. Every other failure goes out as 50000.
			int number = e is PostgresException p2 ? p2.SqlState switch { "42P01" => 208, "42703" => 207, "23505" => 2627, "42601" => 102, _ => 50000 } : 50000;
			Log("error", message);
			Error(w, number, 16, message);
			if (rpc) { w.U8(0x79); w.I32(0); }
			Done(w, rpc ? 0xFE : 0xFD, 0x02, 0, 0);
		}
		Send(w.ToArray());
		// a lost PostgreSQL connection: end this client connection, so that the client's pool drops it
		if (pg.State != System.Data.ConnectionState.Open) throw new IOException("PostgreSQL connection lost");
	}

	void Exec(List<Step> steps, W w, int doneToken, ref long lastDone)
	{
		foreach (var s in steps)
		{
			if (s.Cond != null)
			{
				bool yes = false;
				Guarded(() =>
				{
					using var c = new NpgsqlCommand(s.Cond, pg);
					yes = c.ExecuteScalar() is true;
				});
				Exec(yes ? s.Then : s.Else, w, doneToken, ref lastDone);
				continue;
			}
			int curCmd = s.Verb switch { "SELECT" => 0xC1, "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0 };
			long count = 0;
			bool hasCount = curCmd != 0;
			var result = new W();
			Guarded(() =>
			{
				using var cmd = new NpgsqlCommand(s.Sql, pg);
				using var rd = cmd.ExecuteReader();
				if (rd.FieldCount > 0) { count = Rows(result, rd, s); hasCount = true; curCmd = 0xC1; }
				else count = rd.RecordsAffected;
			});
			if (s.Verb == "BEGIN") inTran = true;
			if (s.Verb is "COMMIT" or "ROLLBACK") inTran = false;
			if (s.Verb is "CREATE" or "ALTER" or "DROP") LoadColumnTypes();
			w.Bytes(result.ToArray());
			lastDone = w.Position;
			// A DONE follows each statement, with a count for SELECT, INSERT, UPDATE, DELETE and
			// any statement that returns rows. The translator drops SET NOCOUNT, so these counts
			// are sent even where SQL Server would leave them out.
			Done(w, doneToken, 0x01 | (hasCount ? 0x10 : 0), curCmd, Math.Max(0, count));
		}
	}

	// Inside a transaction a failed statement must not doom the others (SQL Server keeps the transaction).
	void Guarded(Action run)
	{
		if (!inTran) { run(); return; }
		Pg("SAVEPOINT tds_statement");
		try { run(); }
		catch (PostgresException) { Pg("ROLLBACK TO SAVEPOINT tds_statement"); throw; }
		Pg("RELEASE SAVEPOINT tds_statement");
	}

	// ---- results ----

	enum Col { Int, BigInt, Float, Bit, Guid, DateTime, NVarChar, NVarMax, Binary }

	long Rows(W w, NpgsqlDataReader rd, Step s)
	{
		int n = rd.FieldCount;
		var rows = new List<object[]>();
		while (rd.Read())
		{
			var v = new object[n];
			for (int k = 0; k < n; k++) v[k] = rd.IsDBNull(k) ? null : rd.GetValue(k);
			rows.Add(v);
		}
		var cols = new Col[n];
		for (int k = 0; k < n; k++)
		{
			var t = rd.GetFieldType(k);
			// Column types are narrowed to a few TDS types. Numeric and decimal values go out as
			// 8-byte floats, and unmatched types go out as nvarchar text. SQL Server describes
			// each column by its declared type, with precision and scale.
			cols[k] =
				t == typeof(int) || t == typeof(short) || t == typeof(byte) ? Col.Int :
				t == typeof(long) ? (rows.All(r => r[k] == null || (long)r[k] is >= int.MinValue and <= int.MaxValue) ? Col.Int : Col.BigInt) :
				t == typeof(double) || t == typeof(float) || t == typeof(decimal) ? Col.Float :
				t == typeof(bool) ? Col.Bit :
				t == typeof(Guid) ? Col.Guid :
				t == typeof(DateTime) || t == typeof(DateOnly) || t == typeof(DateTimeOffset) ? Col.DateTime :
				t == typeof(byte[]) ? Col.Binary :
				rows.Any(r => r[k] != null && Text(r[k]).Length > 4000) ? Col.NVarMax : Col.NVarChar;
		}
		// COLMETADATA
		w.U8(0x81);
		w.U16(n);
		for (int k = 0; k < n; k++)
		{
			w.I32(0);
			w.U16(0x0001 | 0x0008);
			switch (cols[k])
			{
				case Col.Int: w.U8(0x26); w.U8(4); break;
				case Col.BigInt: w.U8(0x26); w.U8(8); break;
				case Col.Float: w.U8(0x6D); w.U8(8); break;
				case Col.Bit: w.U8(0x68); w.U8(1); break;
				case Col.Guid: w.U8(0x24); w.U8(16); break;
				case Col.DateTime: w.U8(0x6F); w.U8(8); break;
				case Col.NVarChar: w.U8(0xE7); w.U16(8000); w.Bytes(Collation); break;
				case Col.NVarMax: w.U8(0xE7); w.U16(0xFFFF); w.Bytes(Collation); break;
				case Col.Binary: w.U8(0xA5); w.U16(0xFFFF); break;
			}
			string name = rd.GetName(k);
			// an alias as written; a table's column upper-cased; an expression without alias has no name, as on SQL Server
			name = s.Aliases.TryGetValue(name.ToUpperInvariant(), out var written) ? written : columnNames.Contains(name) ? name.ToUpperInvariant() : "";
			w.BVarChar(name);
		}
		// ROWs
		foreach (var row in rows)
		{
			w.U8(0xD1);
			for (int k = 0; k < n; k++)
			{
				var v = row[k];
				switch (cols[k])
				{
					case Col.Int: if (v == null) w.U8(0); else { w.U8(4); w.I32(Convert.ToInt32(v)); } break;
					case Col.BigInt: if (v == null) w.U8(0); else { w.U8(8); w.I64(Convert.ToInt64(v)); } break;
					case Col.Float: if (v == null) w.U8(0); else { w.U8(8); w.I64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); } break;
					case Col.Bit: if (v == null) w.U8(0); else { w.U8(1); w.U8((bool)v ? 1 : 0); } break;
					case Col.Guid: if (v == null) w.U8(0); else { w.U8(16); w.Bytes(((Guid)v).ToByteArray()); } break;
					case Col.DateTime:
						if (v == null) { w.U8(0); break; }
						var dt = v switch { DateOnly d => d.ToDateTime(TimeOnly.MinValue), DateTimeOffset o => o.LocalDateTime, DateTime x when x.Kind == DateTimeKind.Utc => x.ToLocalTime(), _ => (DateTime)v };
						int days = (dt.Date - new DateTime(1900, 1, 1)).Days;
						long ticks = (long)Math.Round((dt - dt.Date).Ticks * 300.0 / 10_000_000);
						if (ticks >= 25_920_000) { days++; ticks = 0; }
						w.U8(8);
						w.I32(days);
						w.I32((int)ticks);
						break;
					case Col.NVarChar:
						if (v == null) { w.U16(0xFFFF); break; }
						var bytes = Encoding.Unicode.GetBytes(Text(v));
						w.U16(bytes.Length);
						w.Bytes(bytes);
						break;
					case Col.NVarMax: case Col.Binary:
						if (v == null) { w.I64(-1); break; }
						var b = cols[k] == Col.Binary ? (byte[])v : Encoding.Unicode.GetBytes(Text(v));
						w.I64(b.Length);
						if (b.Length > 0) { w.I32(b.Length); w.Bytes(b); }
						w.I32(0);
						break;
				}
			}
		}
		return rows.Count;
	}

	static string Text(object v) => v switch
	{
		string s => s,
		IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
		_ => v.ToString(),
	};
}
