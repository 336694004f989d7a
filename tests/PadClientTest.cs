extern alias Part001;
extern alias Part002;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using PadServer;
using Xunit;

namespace PSVPAD.Tests
{
	/// <summary>
	/// Runs each part as its Main does (Initialize, then frames of CheckEvents, Update and
	/// Render), driven by the SDK stand-in's input lines, against the pad server stand-in on port
	/// 3000. The tests run one after another, as they share that port.
	/// </summary>
	public class PadClientTest
	{
		/// <summary>
		/// One part: what its standard input and output are, and what the tests read of AppMain.
		/// </summary>
		public sealed class Part : TextReader
		{
			readonly BlockingCollection<string> input = new BlockingCollection<string> ();
			public Action Initialize, Frame, Disconnect;
			public Func<TcpClient> Client;
			public Func<bool> Connected;
			public StringWriter Screen;

			public override string ReadLine () => input.Take ();

			public void Start ()
			{
				Console.SetIn (this);
				Console.SetOut (Screen = new StringWriter ());
				Initialize ();
				Type ("up");
			}

			public void Type (params string[] lines)
			{
				foreach (string line in lines)
					input.Add (line);
			}

			public void RunUntil (Func<bool> done)
			{
				for (int frame = 0; frame < 300 && !done (); frame++)
					Frame ();
			}

			public void Enter (string address)
			{
				Type ("touch 365 56", "up", address);
				RunUntil (() => Screen.ToString ().Contains ("IP[" + address + "]"));
			}

			public void TapConnect ()
			{
				TcpClient before = Client ();
				Type ("touch 589 56", "up");
				RunUntil (() => Client () != before);
			}
		}

		static readonly Dictionary<string, Part> Parts = new Dictionary<string, Part> {
			["001"] = new Part {
				Initialize = Part001::PSVPAD.AppMain.Initialize,
				Frame = () => {
					Part001::Sce.Pss.Core.Environment.SystemEvents.CheckEvents ();
					Part001::PSVPAD.AppMain.Update ();
					Part001::PSVPAD.AppMain.Render ();
				},
				Client = () => Part001::PSVPAD.AppMain.client,
				Connected = () => Part001::PSVPAD.AppMain.Connected,
				Disconnect = () => {
					Part001::PSVPAD.AppMain.Connected = false;
					Part001::PSVPAD.AppMain.client.Close ();
				},
			},
			["002"] = new Part {
				Initialize = Part002::PSVPAD.AppMain.Initialize,
				Frame = () => {
					Part002::Sce.PlayStation.Core.Environment.SystemEvents.CheckEvents ();
					Part002::PSVPAD.AppMain.Update ();
					Part002::PSVPAD.AppMain.Render ();
				},
				Client = () => Part002::PSVPAD.AppMain.client,
				Connected = () => Part002::PSVPAD.AppMain.Connected,
				Disconnect = () => {
					Part002::PSVPAD.AppMain.Connected = false;
					Part002::PSVPAD.AppMain.client.Close ();
				},
			},
		};

		static readonly BlockingCollection<string> Printed = new BlockingCollection<string> ();

		static PadClientTest ()
		{
			TcpListener listener = Server.Listen ();
			new Thread (() => Server.Serve (listener, Printed.Add)) { IsBackground = true }.Start ();
		}

		[Theory, InlineData ("001"), InlineData ("002")]
		public void StartShowsTheAddressFieldAndConnectButton (string name)
		{
			Part part = Parts[name];
			part.Start ();
			part.RunUntil (() => part.Screen.ToString ().Contains ("Connectbtn"));

			string screen = part.Screen.ToString ();
			Assert.Contains ("IP_Text[IP Address]", screen);
			Assert.Contains ("IP[192.168.1.]", screen);
			Assert.Contains ("Connectbtn[Connect]", screen);
		}

		[Theory, InlineData ("001"), InlineData ("002")]
		public void ConnectsOnlyToAnAddressThatAccepts (string name)
		{
			Part part = Parts[name];
			part.Start ();
			part.TapConnect ();
			Assert.False (part.Connected ());

			// Nothing listens on 127.0.0.2: the pad server stand-in takes 127.0.0.1 only.
			part.Enter ("127.0.0.2");
			part.TapConnect ();
			Assert.False (part.Connected ());

			part.Enter ("127.0.0.1");
			part.TapConnect ();
			Assert.True (part.Connected ());

			// Connect again with no address: the connection is dropped, not kept on a new client.
			part.Enter ("pc");
			part.TapConnect ();
			Assert.False (part.Connected ());
			part.Frame ();
		}

		[Theory, InlineData ("001"), InlineData ("002")]
		public void StreamsSticksButtonsAndTouchMovement (string name)
		{
			Part part = Parts[name];
			part.Start ();
			part.Enter ("127.0.0.1");
			part.TapConnect ();
			while (Printed.TryTake (out _)) {
			}

			// A finger put down moves nothing in its first frame, after launch or after a lift.
			part.Type ("pad Cross Up", "stick 0.5 -0.25 0 1", "touch 100 100", "touch 103 98", "up", "touch 300 200", "touch 305 201", "up");
			string controls = "ALX=0.5 ALY=-0.25 ARY=1 ARX=0 T=0 S=0 C=0 Cr=8 L=0 R=0 Left=0 Right=0 Up=256 Down=0 ST=0 SE=0 ";
			var frames = new List<string> ();
			part.RunUntil (() => {
				while (Printed.TryTake (out string line))
					frames.Add (line);
				return frames.Contains (controls + "TX=5 TY=1");
			});
			part.Disconnect ();
			Assert.Equal (new[] { "TX=0 TY=0", "TX=3 TY=-2", "TX=0 TY=0", "TX=5 TY=1" },
				frames.Where (line => line.StartsWith (controls)).Select (line => line.Substring (controls.Length)));

			// A server that answers nothing (a listener that never accepts) costs each value its
			// 50 ms; once it goes away the part drops the connection and runs on.
			using var silent = new TcpListener (IPAddress.Parse ("127.0.0.3"), 3000);
			silent.Start ();
			part.Enter ("127.0.0.3");
			part.TapConnect ();
			Assert.True (Task.Run (part.Frame).Wait (TimeSpan.FromSeconds (20)));
			silent.Stop ();
			part.Frame ();
			Assert.False (part.Connected ());
		}
	}
}
