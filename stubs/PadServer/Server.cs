// Stand-in for the PC-side pad server, which can't be had here: it listens on TCP port 3000 on this
// machine, answers each read with "OK", reads alternately an ASCII label and a 4-byte float, and
// prints each frame (ending with TY) as label=value on one line when it differs from the last one.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace PadServer
{
	public static class Server
	{
		public static void Main (string[] args)
		{
			TcpListener listener = Listen ();
			Console.WriteLine ("pad server listening on {0}", listener.LocalEndpoint);
			Serve (listener, Console.WriteLine);
		}

		public static TcpListener Listen ()
		{
			var listener = new TcpListener (IPAddress.Loopback, 3000);
			listener.Start ();
			return listener;
		}

		/// <summary>
		/// Serves one connection after another, handing each changed frame line to print.
		/// </summary>
		public static void Serve (TcpListener listener, Action<string> print)
		{
			string printed = null;
			while (true) {
				using TcpClient client = listener.AcceptTcpClient ();
				NetworkStream stream = client.GetStream ();
				byte[] buffer = new byte[4096];
				byte[] ok = Encoding.ASCII.GetBytes ("OK");
				var frame = new StringBuilder ();
				string label = null;
				try {
					int read;
					while ((read = stream.Read (buffer, 0, buffer.Length)) > 0) {
						stream.Write (ok, 0, ok.Length);
						if (label == null) {
							label = Encoding.ASCII.GetString (buffer, 0, read);
							continue;
						}
						float value = BitConverter.ToSingle (buffer, 0);
						frame.Append (frame.Length == 0 ? "" : " ").Append (label).Append ('=')
							.Append (value.ToString (CultureInfo.InvariantCulture));
						if (label == "TY") {
							if (frame.ToString () != printed)
								print (printed = frame.ToString ());
							frame.Clear ();
						}
						label = null;
					}
				} catch (IOException) {
				}
			}
		}
	}
}
