// Stand-in for the SMTP server DebugEmailer sends its reports through (SmtpClient with EnableSsl off).
//
// Start: dotnet run --project stubs/MailServer -- PORT FOLDER   (listens on 127.0.0.1:PORT only)
// Speaks plain SMTP: EHLO/HELO, MAIL FROM, RCPT TO, DATA, RSET, NOOP, QUIT; it offers no STARTTLS and no
// AUTH, so SmtpClient sends without logging in even when Credentials are set.
// Each message is saved byte for byte as received (dot-unstuffed, attachments MIME-encoded inside) as
// FOLDER/yyyyMMdd-HHmmss-fff-N.eml, N counting the messages since the server started.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class Program
{
	private static string _folder;
	private static int _count;

	public static int Main(string[] args)
	{
		int port;
		if (args.Length != 2 || !int.TryParse(args[0], out port))
		{
			System.Console.Error.WriteLine("usage: MailServer PORT FOLDER");
			return 2;
		}
		_folder = Path.GetFullPath(args[1]);
		Directory.CreateDirectory(_folder);
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		System.Console.WriteLine("listening on smtp://127.0.0.1:" + port + "/");
		while (true)
		{
			TcpClient client = listener.AcceptTcpClient();
			Task.Run(() => Serve(client));
		}
	}

	private static void Serve(TcpClient client)
	{
		using (client)
		{
			try
			{
				Session(client.GetStream());
			}
			catch (IOException)
			{
				// The client went away mid-session; nothing half-received is saved.
			}
		}
	}

	private static void Session(NetworkStream stream)
	{
		BufferedStream input = new BufferedStream(stream);
		string from = null;
		int recipients = 0;
		string line;
		Reply(stream, "220 127.0.0.1 SMTP ready");
		while ((line = ReadLine(input)) != null)
		{
			string command = line.TrimEnd('\r', '\n');
			string upper = command.ToUpperInvariant();
			string verb = upper.Split(' ')[0];
			if (verb == "EHLO" || verb == "HELO" || verb == "RSET")
			{
				from = null;
				recipients = 0;
				Reply(stream, verb == "RSET" ? "250 OK" : "250 127.0.0.1");
			}
			else if (upper.StartsWith("MAIL FROM:"))
			{
				from = command.Substring(10).Trim();
				recipients = 0;
				Reply(stream, "250 OK");
			}
			else if (upper.StartsWith("RCPT TO:"))
			{
				recipients += from == null ? 0 : 1;
				Reply(stream, from == null ? "503 MAIL FROM first" : "250 OK");
			}
			else if (verb == "DATA" && recipients == 0)
			{
				Reply(stream, "503 RCPT TO first");
			}
			else if (verb == "DATA")
			{
				Reply(stream, "354 end with <CRLF>.<CRLF>");
				StringBuilder message = new StringBuilder();
				while ((line = ReadLine(input)) != null && line != ".\r\n" && line != ".\n")
				{
					message.Append(line.StartsWith(".") ? line.Substring(1) : line);
				}
				if (line == null)
				{
					return;
				}
				string name = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + Interlocked.Increment(ref _count) + ".eml";
				File.WriteAllText(Path.Combine(_folder, name), message.ToString(), Encoding.Latin1);
				System.Console.WriteLine("saved " + name + " from " + from + " to " + recipients + " recipient(s)");
				from = null;
				recipients = 0;
				Reply(stream, "250 OK saved as " + name);
			}
			else if (verb == "NOOP")
			{
				Reply(stream, "250 OK");
			}
			else if (verb == "QUIT")
			{
				Reply(stream, "221 bye");
				return;
			}
			else
			{
				Reply(stream, "502 not implemented");
			}
		}
	}

	// Returns one line with its line ending, read byte for byte (Latin-1 keeps every byte as one char); null at the end.
	private static string ReadLine(Stream input)
	{
		StringBuilder line = new StringBuilder();
		int b;
		while ((b = input.ReadByte()) >= 0)
		{
			line.Append((char)b);
			if (b == '\n')
			{
				return line.ToString();
			}
		}
		return line.Length > 0 ? line.ToString() : null;
	}

	private static void Reply(Stream stream, string text)
	{
		byte[] bytes = Encoding.ASCII.GetBytes(text + "\r\n");
		stream.Write(bytes, 0, bytes.Length);
	}
}
