using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;

namespace PSVPAD
{
	/// <summary>
	/// Single static controller app: the main loop polls the pad and touch screen each frame and,
	/// once Connected is set, streams labelled values to the server over one TcpClient.
	/// </summary>
	public class AppMain
	{
		private static GraphicsContext graphics;
		public static bool Connected = false;
		public static TcpClient client;
		static byte[] message = new byte[4096];
		private static int bytesRead;
		static ASCIIEncoding encoder = new ASCIIEncoding ();
		static int timeout = 50;
		static Vector2 previousPos = new Vector2(0, 0);
		static bool touching = false;
		static List<TouchData> touchData;

		public static void Main (string[] args)
		{
			Initialize ();

			// The loop never exits; each frame does event checks, then input and sending, then
			// drawing, so slow network sends delay drawing of the same frame.
			while (true) {
				SystemEvents.CheckEvents ();
				Update ();
				Render ();
			}
		}

		public static void Initialize ()
		{
			// Set up the graphics system
			graphics = new GraphicsContext ();

			UISystem.Initialize (graphics);

			var scene = new MainScreen ();
			UISystem.SetScene (scene);
			ConnectToServer ();
		}

		public static void ConnectToServer ()
		{
			
		}

		public static NetworkStream SendStringToServer (string String)
		{
			NetworkStream clientStream = client.GetStream ();
			byte[] buffer = encoder.GetBytes (String);
			clientStream.Write (buffer, 0, buffer.Length);
			clientStream.Flush ();

			return clientStream;
		}

		public static NetworkStream SendFloatToServer (float Float)
		{
			NetworkStream clientStream = client.GetStream ();
			byte[] buffer = BitConverter.GetBytes (Float);
			clientStream.Write (buffer, 0, buffer.Length);
			clientStream.Flush ();

			return clientStream;
		}

		public static bool CheckServerOk (NetworkStream clientStream)
		{
			try {
				// A read that throws, or gets no reply within the budget, counts as no
				// acknowledgement, so the caller sends the value again while its time budget lasts.
				clientStream.ReadTimeout = timeout;
				bytesRead = clientStream.Read (message, 0, message.Length);
			} catch {
			
				return false;
			}
			// Only a reply of exactly the two bytes "OK" in one read is accepted; extra or split
			// bytes count as failure.
			if (encoder.GetString (message, 0, bytesRead) == "OK") {
				return true;
			} else {
				return false;
			}
		}

		public static void SendData (string String)
		{
			bool check = false;
			System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch ();
			stopWatch.Start ();
			// Retries resend the whole value, so the server can receive the same label or number
			// more than once within the 50 ms budget.
			while (check == false && stopWatch.ElapsedMilliseconds < timeout) {
				NetworkStream clientStream = SendStringToServer (String);
				check = CheckServerOk (clientStream);
			}
		}

		public static void SendData (float Float)
		{
			bool check = false;
			System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch ();
			stopWatch.Start ();
			while (check == false && stopWatch.ElapsedMilliseconds < timeout) {
				NetworkStream clientStream = SendFloatToServer (Float);
				check = CheckServerOk (clientStream);
			}
		}

		public static void Update ()
		{
			if (Connected) {
				// Sending uses touchData from the previous frame, because it is refreshed only
				// after this call.
				// A connection the server closed or reset ends here; the user can connect again.
				try {
					SendControlsToServer ();
				} catch (Exception e) when (e is System.IO.IOException || e is InvalidOperationException) {
					Connected = false;
				}
			}
			touchData = Touch.GetData (0);
			UISystem.Update (touchData);
		}

		/// <summary>
		/// Each value goes as an ASCII label followed by a 4-byte float, always in this fixed
		/// order, with an acknowledgement awaited after each part.
		/// </summary>
		public static void SendControlsToServer ()
		{
			// Query gamepad for current state
			var gamePadData = GamePad.GetData (0);
			SendData ("ALX");
			SendData (gamePadData.AnalogLeftX);

			SendData ("ALY");
			SendData (gamePadData.AnalogLeftY);

			SendData ("ARY");
			SendData (gamePadData.AnalogRightY);

			SendData ("ARX");
			SendData (gamePadData.AnalogRightX);


			SendData ("T");
			// The masked bit is sent as its own numeric value, not 1, so a pressed button arrives
			// as the flag's value and a released one as 0.
			SendData ((float)(gamePadData.Buttons & GamePadButtons.Triangle));

			SendData ("S");
			SendData ((float)(gamePadData.Buttons & GamePadButtons.Square));

			SendData ("C");
			SendData ((float)(gamePadData.Buttons & GamePadButtons.Circle));

			SendData ("Cr");
			SendData ((float)(gamePadData.Buttons & GamePadButtons.Cross));

			SendData ("L");
			SendData ((float)(gamePadData.Buttons & GamePadButtons.L));

			SendData ("R");
			SendData ((float)(gamePadData.Buttons & GamePadButtons.R));

			SendData ("Left");
			SendData ((float)(gamePadData.Buttons & GamePadButtons.Left));

			SendData ("Right");
			SendData ((float)(gamePadData.Buttons & GamePadButtons.Right));

			SendData ("Up");
			SendData ((float)(gamePadData.Buttons & GamePadButtons.Up));

			SendData ("Down");
			SendData ((float)(gamePadData.Buttons & GamePadButtons.Down));

			SendData ("ST");
			SendData ((float)(gamePadData.Buttons & GamePadButtons.Start));

			SendData ("SE");
			SendData ((float)(gamePadData.Buttons & GamePadButtons.Select));


			//TouchDetect
			if (touchData.Count > 0) {
				// Only the first touch is used; deltas are taken from the last recorded position,
				// which a finger just put down sets to where it lands, so it moves nothing yet.
				if (!touching) {
					previousPos.X = touchData [0].X;
					previousPos.Y = touchData [0].Y;
				}
				touching = true;
				float changeX = touchData[0].X - previousPos.X;
				float changeY = touchData[0].Y - previousPos.Y;
				previousPos.X = touchData [0].X;
				previousPos.Y = touchData [0].Y;
				SendData ("TX");
				SendData (changeX);

				SendData ("TY");
				SendData (changeY);
			} else {
				touching = false;
				//don't move mouse
				SendData ("TX");
				// With no touch, zero movement is still sent so the server receives the same
				// sequence every frame.
				SendData (0.0f);

				SendData ("TY");
				SendData (0.0f);
			}
		}

		public static void Render ()
		{
			// Clear the screen
			graphics.SetViewport (0, 0, graphics.Screen.Width, graphics.Screen.Height);
			graphics.SetClearColor (0.0f, 0.0f, 0.0f, 0.0f);
			graphics.Clear ();

			// Render the UI
			UISystem.Render ();

			// Present the screen
			graphics.SwapBuffers ();
		}
	}
}
