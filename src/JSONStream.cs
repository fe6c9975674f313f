/*
 * Parses JSON text by recursive descent into Hashtables, ArrayLists, doubles, strings, bools and
 * nulls. Decode creates a Parser that holds the text and one cursor index, which every read method
 * shares. Each read method starts at the cursor, leaves it just past what it consumed, and returns
 * false on malformed input. A false from any nested read passes up to Decode, which then returns
 * null. loadFile reads a UTF-8 file, optionally decrypts it, and hands the text to Decode.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// JSON reader for server replies and local data files, the JSON counterpart of XMLStream.
/// Objects become Hashtable, arrays ArrayList, numbers double, and true/false/null become bool
/// and null, so callers read numbers with Convert.ToInt32/ToInt64 or (int)(double).
/// </summary>
public static class JSONStream
{
	/// <summary>
	/// Returns null when the text is not one well-formed JSON object.
	/// </summary>
	public static Hashtable Decode(string json)
	{
		// Exactly one value may be followed only by whitespace, so "{} x" fails. A top-level array
		// or string parses, but the as cast turns it into null.
		JSONStream.Parser parser = new JSONStream.Parser(json);
		object value;
		if (!parser.ReadValue(out value))
		{
			return null;
		}
		parser.SkipWhiteSpace();
		if (!parser.AtEnd())
		{
			return null;
		}
		return value as Hashtable;
	}

	/// <summary>
	/// A missing file gives null, as XMLStream.loadFile does.
	/// </summary>
	public static Hashtable loadFile(string path)
	{
		return JSONStream.loadFile(path, false);
	}

	/// <summary>
	/// With decrypt set, the file text is first decrypted with Client.localkey, the key the
	/// legacy Client loaders use for their build-only files.
	/// </summary>
	public static Hashtable loadFile(string path, bool decrypt)
	{
		if (!File.Exists(path))
		{
			return null;
		}
		string text = File.ReadAllText(path, Encoding.UTF8);
		if (decrypt)
		{
			text = Encryption.Decrypt(text, Client.localkey);
		}
		return JSONStream.Decode(text);
	}

	private class Parser
	{
		private readonly string json;
		private int index;

		public Parser(string json)
		{
			this.json = json;
			this.index = 0;
		}

		public bool AtEnd()
		{
			return this.index >= this.json.Length;
		}

		public void SkipWhiteSpace()
		{
			while (this.index < this.json.Length && char.IsWhiteSpace(this.json[this.index]))
			{
				this.index++;
			}
		}

		/// <summary>
		/// The first non-whitespace character picks the branch. A value starting with '+' or '.'
		/// reaches no branch and fails.
		/// </summary>
		public bool ReadValue(out object value)
		{
			value = null;
			this.SkipWhiteSpace();
			if (this.AtEnd())
			{
				return false;
			}
			char c = this.json[this.index];
			if (c == '{')
			{
				Hashtable table;
				bool ok = this.ReadObject(out table);
				value = table;
				return ok;
			}
			if (c == '[')
			{
				ArrayList list;
				bool ok = this.ReadArray(out list);
				value = list;
				return ok;
			}
			if (c == '"')
			{
				string text;
				bool ok = this.ReadString(out text);
				value = text;
				return ok;
			}
			if (c == '-' || (c >= '0' && c <= '9'))
			{
				double number;
				bool ok = this.ReadNumber(out number);
				value = number;
				return ok;
			}
			// Words match as prefixes: "nullx" reads null, and the caller then fails because 'x'
			// is not ',', ']' or '}'.
			if (this.ReadWord("true"))
			{
				value = true;
				return true;
			}
			if (this.ReadWord("false"))
			{
				value = false;
				return true;
			}
			if (this.ReadWord("null"))
			{
				value = null;
				return true;
			}
			return false;
		}

		private bool ReadWord(string word)
		{
			// On a mismatch the index stays put, so the next word can be tried from the same
			// place.
			if (string.CompareOrdinal(this.json, this.index, word, 0, word.Length) == 0)
			{
				this.index += word.Length;
				return true;
			}
			return false;
		}

		private bool ReadObject(out Hashtable table)
		{
			table = new Hashtable();
			// Skip '{'
			this.index++;
			this.SkipWhiteSpace();
			// The empty object is handled before the loop, so the loop can require a key every
			// time. This makes "{,}" and a trailing comma such as {"a":1,} fail.
			if (!this.AtEnd() && this.json[this.index] == '}')
			{
				this.index++;
				return true;
			}
			while (true)
			{
				this.SkipWhiteSpace();
				if (this.AtEnd() || this.json[this.index] != '"')
				{
					return false;
				}
				string key;
				if (!this.ReadString(out key))
				{
					return false;
				}
				this.SkipWhiteSpace();
				if (this.AtEnd() || this.json[this.index] != ':')
				{
					return false;
				}
				this.index++;
				object value;
				if (!this.ReadValue(out value))
				{
					return false;
				}
				// A repeated key keeps the last value.
				table[key] = value;
				this.SkipWhiteSpace();
				if (this.AtEnd())
				{
					return false;
				}
				// The post-increment consumes the separator: '}' ends the object, and ',' goes
				// back for another key.
				char c = this.json[this.index++];
				if (c == '}')
				{
					return true;
				}
				if (c != ',')
				{
					return false;
				}
			}
		}

		private bool ReadArray(out ArrayList list)
		{
			list = new ArrayList();
			// Skip '['
			this.index++;
			this.SkipWhiteSpace();
			// "[1,]" fails because ReadValue finds ']' where it needs a value.
			if (!this.AtEnd() && this.json[this.index] == ']')
			{
				this.index++;
				return true;
			}
			while (true)
			{
				object value;
				if (!this.ReadValue(out value))
				{
					return false;
				}
				list.Add(value);
				this.SkipWhiteSpace();
				if (this.AtEnd())
				{
					return false;
				}
				char c = this.json[this.index++];
				if (c == ']')
				{
					return true;
				}
				if (c != ',')
				{
					return false;
				}
			}
		}

		private bool ReadString(out string text)
		{
			text = null;
			StringBuilder builder = new StringBuilder();
			// Skip the opening quote
			this.index++;
			// Running out of text before a closing quote falls through to the final false.
			while (this.index < this.json.Length)
			{
				char c = this.json[this.index++];
				if (c == '"')
				{
					text = builder.ToString();
					return true;
				}
				if (c != '\\')
				{
					builder.Append(c);
					continue;
				}
				if (this.AtEnd())
				{
					return false;
				}
				char e = this.json[this.index++];
				switch (e)
				{
					case '"': builder.Append('"'); break;
					case '\\': builder.Append('\\'); break;
					case '/': builder.Append('/'); break;
					case 'b': builder.Append('\b'); break;
					case 'f': builder.Append('\f'); break;
					case 'n': builder.Append('\n'); break;
					case 'r': builder.Append('\r'); break;
					case 't': builder.Append('\t'); break;
					case 'u':
						int code;
						if (this.index + 4 > this.json.Length || !int.TryParse(this.json.Substring(this.index, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
						{
							return false;
						}
						builder.Append((char)code);
						this.index += 4;
						break;
					default:
						return false;
				}
			}
			return false;
		}

		private bool ReadNumber(out double number)
		{
			int start = this.index;
			// Any run of these characters is collected without checking their order, and TryParse
			// alone judges it. "-1.5e3" gives -1500, while "1-2" or a lone "-" fails.
			while (this.index < this.json.Length && "+-0123456789.eE".IndexOf(this.json[this.index]) != -1)
			{
				this.index++;
			}
			// Parsed with the invariant culture so that "0.5" reads the same on every device.
			return double.TryParse(this.json.Substring(start, this.index - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}
	}
}
