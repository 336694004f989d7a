using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Diagnostics;
using System.Text;
using Sce.Pss.Core;
using Sce.Pss.Core.Environment;
using Sce.Pss.Core.Graphics;
using Sce.Pss.Core.Input;
using Sce.Pss.HighLevel.UI;

namespace PSVPAD
{
	public class AppMain
	{
		private static GraphicsContext graphics;

        /// <summary>
        /// Set only by MainScreen after a successful connect; until then Update sends nothing, so
        /// client may still be null.
        /// </summary>
        public static bool Connected = false;
        public static TcpClient client;
        /// <summary>
        /// Shared receive buffer for every acknowledgement; a reply longer than 4096 bytes is cut
        /// at that length.
        /// </summary>
        private static byte[] message = new byte[4096];
        private static ASCIIEncoding encoder = new ASCIIEncoding();
        private static int bytesRead;
        /// <summary>
        /// Retry window per value. SendControlsToServer sends 36 values a frame, so a silent server
        /// can stall one frame for up to about 36 x 50 = 1800 ms.
        /// </summary>
        private static int timeout = 50;      //Number of milliseconds to try communicating with server

        /// <summary>
        /// Taken from the touch itself when a finger is put down, so a new touch reports no motion
        /// in its first frame.
        /// </summary>
        private static Vector2 previousPos = new Vector2(0.0f, 0.0f);   // Previous position of touchpad so relative motion can be sent
        private static bool touching = false;   // Whether a finger was on the touchpad in the last frame sent

        private static List<TouchData> touchData;

		public static void Main (string[] args)
		{
			Initialize ();

			while (true) {
				SystemEvents.CheckEvents ();
				Update ();
				Render ();
			}
		}

        /// <summary>
        /// Set up stuff
        /// </summary>
        public static void Initialize()
        {
            graphics = new GraphicsContext();
            UISystem.Initialize(graphics);
            var scene = new MainScreen();
            UISystem.SetScene(scene);

            ConnectToServer();
        }

        public static void ConnectToServer()
        {
        }


        /// <summary>
        /// Send a string to the server
        /// </summary>
        /// <param name="String"></param>
        /// <returns></returns>
        public static NetworkStream SendStringToServer(string String)
        {
            // Each value goes out as its own write with no separator; the server has to split the
            // stream using the label order.
            NetworkStream clientStream = client.GetStream();
            byte[]Bytes = encoder.GetBytes(String);
            clientStream.Write(Bytes, 0, Bytes.Length);
            clientStream.Flush();

            return clientStream;
        }

        /// <summary>
        /// Send a float to the server
        /// </summary>
        /// <param name="Float"></param>
        /// <returns></returns>
        public static NetworkStream SendFloatToServer(float Float)
        {
            NetworkStream clientStream = AppMain.client.GetStream();
            // Four bytes in the console's native byte order; the server must read them with the
            // same order.
            byte[] Bytes = BitConverter.GetBytes(Float);
            clientStream.Write(Bytes, 0, Bytes.Length);
            clientStream.Flush();

            return clientStream;
        }

        /// <summary>
        /// Returns true if server received data, false otherwise (times out after given time)
        /// </summary>
        /// <param name="clientStream"></param>
        /// <returns></returns>
        public static bool CheckServerOk(NetworkStream clientStream)
        {
            try
            {
                // A Read that throws counts as a failed acknowledgement rather than ending the
                // app, and so does no reply within the retry window.
                clientStream.ReadTimeout = timeout;
                bytesRead = clientStream.Read(message, 0, message.Length);
            }
            catch
            {
                return false;
            }
            
            // Only an exact "OK" in a single read counts; "OK" split across two reads, or merged
            // with a later reply, is treated as a failure and the value is sent again.
            if (encoder.GetString(message, 0, bytesRead) == "OK")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Send(!) a string to the server over and over until we think it got it
        /// </summary>
        /// <param name="String"></param>
        public static void SendData(string String)
        {
            // A resend can reach the server twice, so the server sees a value repeated whenever an
            // acknowledgement was lost or late.
            bool Success = false;
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();  // Start timing
            // Runs at least once, since the stopwatch has only just started; after the window it
            // gives up silently and the caller moves on.
            while (!Success && stopWatch.ElapsedMilliseconds < timeout)
            {
                NetworkStream clientStream = AppMain.SendStringToServer(String);    // Send string to server, remember what we sent
                Success = CheckServerOk(clientStream);                              // Wait for server to confirm that's what it received
            }
        }

        /// <summary>
        /// Send(!) a float to the server over and over until we think it got it
        /// </summary>
        /// <param name="Float"></param>
        public static void SendData(float Float)
        {
            bool Success = false;
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();  // Start timing
            while (!Success && stopWatch.ElapsedMilliseconds < timeout)
            {
                NetworkStream clientStream = AppMain.SendFloatToServer(Float);      //Send float to server, remember what we sent
                Success = CheckServerOk(clientStream);                              // Wait for server to confirm that's what it recvied
            }
        }

		/// <summary>
		/// Update each frame
		/// </summary>
		public static void Update ()
		{
            // Controls are sent before touch data is read, so the touch delta uses the previous
            // frame's touch list.
            if (AppMain.Connected)
            {
                // A connection the server closed or reset ends here; the user can connect again.
                try
                {
                    SendControlsToServer();
                }
                catch (Exception e) when (e is System.IO.IOException || e is InvalidOperationException)
                {
                    Connected = false;
                }
            }
            
            // Must run before SendControlsToServer is first called, or touchData is still null
            // there.
            touchData = Touch.GetData(0);
            UISystem.Update(touchData);
		}

        /// <summary>
        /// Called each frame if connected to server
        /// </summary>
        public static void SendControlsToServer()
        {
            GamePadData gamePadData = GamePad.GetData(0);       // Get gamepad data
            
            // Send each analog value and corresponding name to the server
            SendData("ALX");
            // Each label is followed at once by its value; swapping or dropping one shifts every
            // later value out of step with its label on the server.
            SendData(gamePadData.AnalogLeftX);

            SendData("ALY");
            SendData(gamePadData.AnalogLeftY);

            SendData("ARY");
            SendData(gamePadData.AnalogRightY);

            SendData("ARX");
            SendData(gamePadData.AnalogRightX);

            // Button values are either 0 (not pressed) or the button's flag value (pressed)
            SendData("T");
            // Sends the flag's own value, not 1, so each button arrives as a different nonzero
            // number when pressed.
            SendData((float)(gamePadData.Buttons & GamePadButtons.Triangle));

            SendData("S");
            SendData((float)(gamePadData.Buttons & GamePadButtons.Square));

            SendData("C");
            SendData((float)(gamePadData.Buttons & GamePadButtons.Circle));

            SendData("Cr");
            SendData((float)(gamePadData.Buttons & GamePadButtons.Cross));

            SendData("L");
            SendData((float)(gamePadData.Buttons & GamePadButtons.L));

            SendData("R");
            SendData((float)(gamePadData.Buttons & GamePadButtons.R));

            SendData("Left");
            SendData((float)(gamePadData.Buttons & GamePadButtons.Left));

            SendData("Right");
            SendData((float)(gamePadData.Buttons & GamePadButtons.Right));

            SendData("Up");
            SendData((float)(gamePadData.Buttons & GamePadButtons.Up));

            SendData("Down");
            SendData((float)(gamePadData.Buttons & GamePadButtons.Down));

            SendData("ST");
            SendData((float)(gamePadData.Buttons & GamePadButtons.Start));


            SendData("SE");
            SendData((float)(gamePadData.Buttons & GamePadButtons.Select));

            // Only the first touch point counts; extra fingers are ignored.
            if (touchData.Count > 0)        // Only send DX and DY if finger currently on touchpad
            {
                if (!touching)                                  // Finger just put down: no motion yet
                {
                    previousPos.X = touchData[0].X;
                    previousPos.Y = touchData[0].Y;
                }
                touching = true;

                // Worked example: with previousPos (100,50) and a touch at (103,48), this sends TX
                // 3 and TY -2.
                float dX = touchData[0].X - previousPos.X;      // Change in x coord since last frame
                float dY = touchData[0].Y - previousPos.Y;      // Change in y coord since last frame

                previousPos.X = touchData[0].X;                 // Save X coord for next loop
                previousPos.Y = touchData[0].Y;                 // Save Y coord for next loop

                // Send dX and dY to the server
                SendData("TX");
                SendData(dX);

                SendData("TY");
                SendData(dY);
            }
            else                                // Otherwise send 0 for dX and dY (so cursor stays still)
            {
                touching = false;
                SendData("TX");
                SendData(0.0f);

                SendData("TY");
                SendData(0.0f);
            }
        }

		/// <summary>
		/// Called each frame
		/// </summary>
		public static void Render ()
		{
			// Set the viewport and the clear color
			graphics.SetViewport (0, 0, graphics.Screen.Width, graphics.Screen.Height);
			// Cleared to black every frame before the UI draws over it.
			graphics.SetClearColor (0.0f, 0.0f, 0.0f, 0.0f);
			// Clear the screen
			graphics.Clear ();
            
            UISystem.Render();
            
            graphics.SwapBuffers();
       }
	}
}
