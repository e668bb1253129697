// STAND-IN: Jet / OLE DB (System.Data.OleDb): the Jet SQL that SQLite does not accept, rewritten
// for SQLite before Mono.Data.Sqlite runs it. See OleDbConnection.cs. Everything else is run as
// the program wrote it: SQLite takes Jet's [bracketed] names, True/False (3.23 and later) and
// the Access type names Text(n), Memo, Bit, Long and DateTime.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	/// <summary>
	/// Rewrites one Jet statement into the SQLite statement(s) that do the same.
	/// </summary>
	/// <remarks>
	/// - Parameters: Jet binds "?" (and any "@name" in the text) by position. Each one becomes
	///   "@p1", "@p2", ... in the order written, so the command binds its n-th parameter to
	///   "@pn" even where a rewrite moves clauses around.
	/// - "DELETE * FROM t" becomes "DELETE FROM t".
	/// - "UPDATE a INNER JOIN b ON cond SET b.col = v WHERE w" becomes
	///   "UPDATE b SET col = v FROM a WHERE (cond) AND (w)" (SQLite 3.33 and later).
	/// - "ALTER TABLE t ALTER COLUMN c type" rebuilds t with c declared as the new type and the
	///   other columns, data, indexes and triggers kept.
	/// </remarks>
	internal static class JetSql
	{
		#region Members

		/// <summary>The name every parameter is given, followed by its position from 1.</summary>
		internal const string ParameterPrefix = "@p";

		private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant;

		private static readonly Regex s_DeleteStar = new Regex(@"^\s*DELETE\s+\*\s*FROM\b", Options);

		private static readonly Regex s_UpdateJoin = new Regex(
			@"^\s*UPDATE\s+(?<a>\S+)\s+(?:INNER\s+)?JOIN\s+(?<b>\S+)\s+ON\s+(?<on>.+?)\s+SET\s+(?<set>.+?)(?:\s+WHERE\s+(?<where>.+?))?\s*;?\s*$", Options);

		private static readonly Regex s_AlterColumn = new Regex(
			@"^\s*ALTER\s+TABLE\s+(?<t>\S+)\s+ALTER\s+COLUMN\s+(?<c>\S+)\s+(?<type>.+?)\s*;?\s*$", Options);

		/// <summary>Words that start a column constraint, i.e. end a column's type name.</summary>
		private static readonly string[] s_ConstraintWords = new string[]
		{
			"CONSTRAINT", "PRIMARY", "NOT", "NULL", "UNIQUE", "CHECK", "DEFAULT", "COLLATE", "REFERENCES", "GENERATED", "AS"
		};

		/// <summary>Words that start a table constraint in a CREATE TABLE body.</summary>
		private static readonly string[] s_TableConstraintWords = new string[]
		{
			"CONSTRAINT", "PRIMARY", "UNIQUE", "CHECK", "FOREIGN"
		};

		#endregion Members

		#region Internal Methods

		/// <summary>
		/// Rewrites a Jet statement for SQLite.
		/// </summary>
		/// <param name="sql">The statement as the program wrote it.</param>
		/// <param name="connection">The open SQLite connection (ALTER COLUMN reads the schema).</param>
		/// <param name="parameterCount">How many parameters the statement takes.</param>
		/// <returns>The SQLite statements to run, in order.</returns>
		internal static string[] Translate(string sql, SqliteConnection connection, out int parameterCount)
		{
			sql = NumberParameters(sql ?? string.Empty, out parameterCount);
			string masked = Mask(sql);

			Match match = s_DeleteStar.Match(masked);
			if (match.Success)
			{
				sql = "DELETE FROM" + sql.Substring(match.Index + match.Length);
				masked = Mask(sql);
			}

			match = s_UpdateJoin.Match(masked);
			if (match.Success)
			{
				return new string[] { RewriteUpdateJoin(sql, masked, match) };
			}

			match = s_AlterColumn.Match(masked);
			if (match.Success)
			{
				return RebuildForAlterColumn(Unquote(Text(sql, match.Groups["t"])), Unquote(Text(sql, match.Groups["c"])),
					Text(sql, match.Groups["type"]), connection);
			}

			return new string[] { sql };
		}

		/// <summary>
		/// Tells whether a statement changes rows (so that its count of changed rows is real).
		/// </summary>
		internal static bool ChangesRows(string sql)
		{
			string word = FirstWord(sql);
			return word == "INSERT" || word == "UPDATE" || word == "DELETE" || word == "REPLACE" || word == "WITH";
		}

		#endregion Internal Methods

		#region Private Methods

		/// <summary>
		/// Replaces each "?" and "@name" outside quotes with "@p1", "@p2", ... in order.
		/// </summary>
		private static string NumberParameters(string sql, out int count)
		{
			string masked = Mask(sql);
			StringBuilder result = new StringBuilder(sql.Length + 16);
			count = 0;
			int i = 0;
			while (i < sql.Length)
			{
				char c = masked[i];
				// "@name" is a parameter to Jet; "@@name" (a system variable) is left alone.
				bool isName = (c == '@') && (i + 1 < sql.Length) && (char.IsLetter(masked[i + 1]) || masked[i + 1] == '_') &&
					(i == 0 || masked[i - 1] != '@');
				if (c == '?' || isName)
				{
					count++;
					result.Append(ParameterPrefix).Append(count.ToString(CultureInfo.InvariantCulture));
					i++;
					if (isName)
					{
						while (i < sql.Length && (char.IsLetterOrDigit(masked[i]) || masked[i] == '_'))
						{
							i++;
						}
					}
					continue;
				}
				result.Append(sql[i]);
				i++;
			}
			return result.ToString();
		}

		/// <summary>
		/// Rewrites Jet's UPDATE with a join into SQLite's UPDATE ... FROM.
		/// </summary>
		private static string RewriteUpdateJoin(string sql, string masked, Match match)
		{
			string tableA = Text(sql, match.Groups["a"]);
			string tableB = Text(sql, match.Groups["b"]);
			string on = Text(sql, match.Groups["on"]);
			Group setGroup = match.Groups["set"];

			// Split "x.c1 = v1, y.c2 = v2" and find which table the assignments are on.
			string target = null;
			List<string> assignments = new List<string>();
			foreach (string assignment in SplitTopLevel(sql.Substring(setGroup.Index, setGroup.Length), ','))
			{
				string maskedAssignment = Mask(assignment);
				int equal = maskedAssignment.IndexOf('=');
				if (equal <= 0)
				{
					throw new InvalidOperationException("Syntax error in UPDATE statement: " + sql);
				}
				string left = assignment.Substring(0, equal).Trim();
				string right = assignment.Substring(equal + 1).Trim();

				int dot = Mask(left).LastIndexOf('.');
				string table = (dot > 0) ? left.Substring(0, dot).Trim() : tableA;
				string column = (dot > 0) ? left.Substring(dot + 1).Trim() : left;
				if (target == null)
				{
					target = SameName(table, tableB) ? tableB : tableA;
				}
				else if (!SameName(table, target))
				{
					throw new NotSupportedException("An UPDATE with a join may set columns of one table only here: " + sql);
				}
				assignments.Add(column + " = " + right);
			}

			string other = SameName(target, tableA) ? tableB : tableA;
			StringBuilder result = new StringBuilder();
			result.Append("UPDATE ").Append(target).Append(" SET ").Append(string.Join(", ", assignments.ToArray()));
			result.Append(" FROM ").Append(other).Append(" WHERE (").Append(on).Append(')');
			if (match.Groups["where"].Success)
			{
				result.Append(" AND (").Append(Text(sql, match.Groups["where"])).Append(')');
			}
			return result.ToString();
		}

		/// <summary>
		/// Builds the statements that give a column a new declared type: the table is made anew
		/// with the same definition except that column's type, the rows copied, and its indexes
		/// and triggers made again.
		/// </summary>
		private static string[] RebuildForAlterColumn(string table, string column, string newType, SqliteConnection connection)
		{
			string tableName = null;
			string createSql = null;
			List<string> dependents = new List<string>();
			using (SqliteCommand command = new SqliteCommand(
				"SELECT [type], [name], [sql] FROM sqlite_master WHERE [tbl_name] = @t COLLATE NOCASE AND [sql] IS NOT NULL", connection))
			{
				command.Parameters.Add(new SqliteParameter("@t", table));
				using (SqliteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						if (reader.GetString(0) == "table")
						{
							tableName = reader.GetString(1);
							createSql = reader.GetString(2);
						}
						else
						{
							dependents.Add(reader.GetString(2));
						}
					}
				}
			}
			if (createSql == null)
			{
				throw new InvalidOperationException(string.Format("The Microsoft Jet database engine cannot find the input table or query '{0}'.", table));
			}

			// The column list runs from the first "(" to the last ")" outside quotes.
			string masked = Mask(createSql);
			int open = masked.IndexOf('(');
			int close = masked.LastIndexOf(')');
			List<string> definitions = SplitTopLevel(createSql.Substring(open + 1, close - open - 1), ',');
			bool found = false;
			for (int i = 0; i < definitions.Count && !found; i++)
			{
				string definition = definitions[i].Trim();
				string name = FirstToken(definition);
				if (IsOneOf(name, s_TableConstraintWords) || !string.Equals(Unquote(name), column, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}

				// The type is the words after the name up to a constraint word, plus "(n)".
				string maskedDefinition = Mask(definition);
				int start = name.Length;
				while (start < definition.Length && char.IsWhiteSpace(definition[start]))
				{
					start++;
				}
				int end = start;
				while (end < definition.Length)
				{
					int wordEnd = end;
					while (wordEnd < definition.Length && (char.IsLetterOrDigit(definition[wordEnd]) || definition[wordEnd] == '_'))
					{
						wordEnd++;
					}
					if (wordEnd == end || IsOneOf(definition.Substring(end, wordEnd - end), s_ConstraintWords))
					{
						break;
					}
					end = wordEnd;
					while (end < definition.Length && char.IsWhiteSpace(definition[end]))
					{
						end++;
					}
				}
				if (end < definition.Length && definition[end] == '(')
				{
					end = maskedDefinition.IndexOf(')', end) + 1;
				}
				string rest = definition.Substring(end).Trim();
				definitions[i] = name + " " + newType.Trim() + (rest.Length > 0 ? " " + rest : string.Empty);
				found = true;
			}
			if (!found)
			{
				throw new InvalidOperationException(string.Format("Field '{0}' does not exist in table '{1}'.", column, table));
			}

			string quotedTable = "[" + tableName + "]";
			string quotedTemp = "[" + tableName + "_jet_alter]";
			List<string> statements = new List<string>();
			statements.Add("CREATE TABLE " + quotedTemp + " (" + string.Join(",", definitions.ToArray()) + ")" + createSql.Substring(close + 1));
			statements.Add("INSERT INTO " + quotedTemp + " SELECT * FROM " + quotedTable);
			statements.Add("DROP TABLE " + quotedTable);
			statements.Add("ALTER TABLE " + quotedTemp + " RENAME TO " + quotedTable);
			statements.AddRange(dependents);
			return statements.ToArray();
		}

		/// <summary>
		/// Returns a copy of the SQL in which the insides of quoted strings and of [names] are
		/// replaced with '_', so that searches for words and punctuation see only the SQL itself.
		/// The copy has the same length, so positions carry over.
		/// </summary>
		private static string Mask(string sql)
		{
			char[] chars = sql.ToCharArray();
			int i = 0;
			while (i < chars.Length)
			{
				char close;
				switch (chars[i])
				{
					case '\'': close = '\''; break;
					case '"': close = '"'; break;
					case '`': close = '`'; break;
					case '[': close = ']'; break;
					default: i++; continue;
				}

				int j = i + 1;
				while (j < chars.Length)
				{
					if (chars[j] == close)
					{
						// A doubled quote inside a string stands for one quote.
						if (close != ']' && j + 1 < chars.Length && chars[j + 1] == close)
						{
							chars[j] = '_';
							chars[j + 1] = '_';
							j += 2;
							continue;
						}
						break;
					}
					chars[j] = '_';
					j++;
				}
				i = j + 1;
			}
			return new string(chars);
		}

		/// <summary>
		/// Splits SQL at a separator that is outside quotes and parentheses.
		/// </summary>
		private static List<string> SplitTopLevel(string sql, char separator)
		{
			string masked = Mask(sql);
			List<string> parts = new List<string>();
			int depth = 0;
			int start = 0;
			for (int i = 0; i < masked.Length; i++)
			{
				if (masked[i] == '(')
				{
					depth++;
				}
				else if (masked[i] == ')')
				{
					depth--;
				}
				else if (masked[i] == separator && depth == 0)
				{
					parts.Add(sql.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(sql.Substring(start));
			return parts;
		}

		/// <summary>
		/// The first name or word of a definition: a quoted name whole, else up to a space or "(".
		/// </summary>
		private static string FirstToken(string definition)
		{
			string masked = Mask(definition);
			int end = 0;
			if (end < masked.Length && (masked[0] == '[' || masked[0] == '"' || masked[0] == '`'))
			{
				char close = (masked[0] == '[') ? ']' : masked[0];
				end = masked.IndexOf(close, 1) + 1;
			}
			else
			{
				while (end < masked.Length && !char.IsWhiteSpace(masked[end]) && masked[end] != '(')
				{
					end++;
				}
			}
			return definition.Substring(0, end);
		}

		/// <summary>
		/// The first word of a statement, in capitals.
		/// </summary>
		private static string FirstWord(string sql)
		{
			string trimmed = (sql ?? string.Empty).TrimStart();
			int end = 0;
			while (end < trimmed.Length && char.IsLetter(trimmed[end]))
			{
				end++;
			}
			return trimmed.Substring(0, end).ToUpperInvariant();
		}

		/// <summary>
		/// A name without its [ ], " " or ` ` quotes.
		/// </summary>
		private static string Unquote(string name)
		{
			name = name.Trim();
			if (name.Length >= 2 &&
				((name[0] == '[' && name[name.Length - 1] == ']') ||
				 (name[0] == '"' && name[name.Length - 1] == '"') ||
				 (name[0] == '`' && name[name.Length - 1] == '`')))
			{
				return name.Substring(1, name.Length - 2);
			}
			return name;
		}

		/// <summary>
		/// Tells whether two table references name the same table, quoted or not, ignoring case.
		/// </summary>
		private static bool SameName(string first, string second)
		{
			return string.Equals(Unquote(first), Unquote(second), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Tells whether an unquoted word is one of the given keywords.
		/// </summary>
		private static bool IsOneOf(string word, string[] keywords)
		{
			foreach (string keyword in keywords)
			{
				if (string.Equals(word, keyword, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The original text of a regex group matched on the masked copy.
		/// </summary>
		private static string Text(string sql, Group group)
		{
			return sql.Substring(group.Index, group.Length);
		}

		#endregion Private Methods
	}
}
