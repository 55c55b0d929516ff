// Stands in for the StompHelper library: writes and parses STOMP frames (COMMAND\nheader:value\n\nbody\0).
using System.Collections.Generic;
using System.Text;

namespace StompHelper
{
	public class StompMessageSerializer
	{
		public string Serialize(StompMessage message)
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append(message.Command).Append('\n');
			foreach (KeyValuePair<string, string> header in message.Headers)
			{
				buffer.Append(header.Key).Append(':').Append(header.Value).Append('\n');
			}
			buffer.Append('\n');
			buffer.Append(message.Body);
			buffer.Append('\0');
			return buffer.ToString();
		}

		public StompMessage Deserialize(string message)
		{
			if (string.IsNullOrEmpty(message))
			{
				return null;
			}
			string text = message.Replace("\r\n", "\n");
			int start = 0;
			while (start < text.Length && text[start] == '\n')
			{
				start++;
			}
			int headEnd = text.IndexOf("\n\n", start);
			string head = headEnd < 0 ? text.Substring(start) : text.Substring(start, headEnd - start);
			string body = headEnd < 0 ? string.Empty : text.Substring(headEnd + 2);
			int nul = body.IndexOf('\0');
			if (0 <= nul)
			{
				body = body.Substring(0, nul);
			}
			string[] lines = head.Split('\n');
			Dictionary<string, string> headers = new Dictionary<string, string>();
			for (int i = 1; i < lines.Length; i++)
			{
				int colon = lines[i].IndexOf(':');
				if (0 < colon && !headers.ContainsKey(lines[i].Substring(0, colon)))
				{
					headers[lines[i].Substring(0, colon)] = lines[i].Substring(colon + 1);
				}
			}
			return new StompMessage(lines[0].TrimEnd('\0'), body, headers);
		}
	}
}
