// Stand-in of the Unify-wiki JsonFormatter script: indents JSON text.
using System.Text;

/// <summary>Reformats JSON text character by character (it never fails on broken input): one member per line, tab indents.</summary>
public class JsonFormatter
{
	public string PrettyPrint(string input)
	{
		var sb = new StringBuilder();
		int depth = 0;
		bool quoted = false;
		for (int i = 0; i < input.Length; i++) {
			char c = input[i];
			if (quoted) {
				sb.Append(c);
				if (c == '\\' && i + 1 < input.Length) sb.Append(input[++i]);
				else if (c == '"') quoted = false;
				continue;
			}
			switch (c) {
			case '"': quoted = true; sb.Append(c); break;
			case '{': case '[': sb.Append(c); Line(sb, ++depth); break;
			case '}': case ']': Line(sb, depth = depth > 0 ? depth - 1 : 0); sb.Append(c); break;
			case ',': sb.Append(c); Line(sb, depth); break;
			case ':': sb.Append(": "); break;
			default: if (!char.IsWhiteSpace(c)) sb.Append(c); break;
			}
		}
		return sb.ToString();
	}

	static void Line(StringBuilder sb, int depth)
	{
		sb.Append('\n').Append('\t', depth);
	}
}
