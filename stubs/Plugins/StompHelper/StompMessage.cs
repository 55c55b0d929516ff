// Stands in for the StompHelper library: one STOMP frame (command, headers, body).
using System.Collections.Generic;

namespace StompHelper
{
	public class StompMessage
	{
		public string Command { get; private set; }
		public string Body { get; private set; }
		public Dictionary<string, string> Headers { get; private set; }

		public StompMessage(string command) : this(command, string.Empty)
		{
		}

		public StompMessage(string command, string body) : this(command, body, new Dictionary<string, string>())
		{
		}

		public StompMessage(string command, string body, Dictionary<string, string> headers)
		{
			Command = command;
			Body = body;
			Headers = headers;
		}

		public string this[string header]
		{
			get { string value; return Headers.TryGetValue(header, out value) ? value : string.Empty; }
			set { Headers[header] = value; }
		}

		public override string ToString()
		{
			return new StompMessageSerializer().Serialize(this);
		}
	}
}
