/*
 * Builds the start screen where the user types a server address and presses a button to connect.
 * The connection it opens lives in AppMain's shared client and Connected fields, which the frame
 * loop reads each frame to decide whether to send controller data. The constructor creates five
 * widgets, styles them, adds them to the root widget, lays them out for landscape and then fills
 * in their text. When the scene is shown, the address box and button are first hidden in
 * onShowing, then each gets an entrance effect in onShown.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.HighLevel.UI;
using System.Net;
using System.Net.Sockets;

namespace PSVPAD
{
	public class MainScreen : Scene
	{
		private ImageBox Background;
		private BusyIndicator BusyIndicator;
		private EditableText IP;
		private Label IP_Text;
		private Button Connectbtn;
		/// <summary>
		/// Holds the orientation last applied by SetWidgetLayout, so the Showing and Shown handlers
		/// can branch on the active layout.
		/// </summary>
		private LayoutOrientation _currentLayoutOrientation;

		public MainScreen ()
		{
			InitializeWidget ();
		}

		private void InitializeWidget ()
		{
			// The screen always starts in horizontal layout, with a 960 by 544 design size.
			this.InitializeWidget (LayoutOrientation.Horizontal);
		}

		private void InitializeWidget (LayoutOrientation orientation)
		{
			// Construct all the controls
			this.Background = new ImageBox ();
			this.Background.Name = "Background";
			this.BusyIndicator = new BusyIndicator ();
			this.BusyIndicator.Name = "BusyIndicator";
			this.IP = new EditableText ();
			this.IP.Name = "IP";
			this.IP_Text = new Label ();
			this.IP_Text.Name = "IP_Text";
			this.Connectbtn = new Button ();
			this.Connectbtn.Name = "Connectbtn";
			// Set properties for all the controls
			this.Background.Image = new ImageAsset ("/Application/assets/PSVPAD.png");

			this.IP.TextColor = new UIColor(0f, 0f, 0f, 1f);
			this.IP.Font = new Font(FontAlias.System, 25, FontStyle.Regular);
			this.IP.LineBreak = LineBreak.Character;

			this.IP_Text.TextColor = new UIColor(0f, 0f, 0f, 1f);
			this.IP_Text.Font = new Font(FontAlias.System, 25, FontStyle.Regular);
			this.IP_Text.LineBreak = LineBreak.Character;
			this.IP_Text.HorizontalAlignment = HorizontalAlignment.Center;
			{
				TextShadowSettings shadowSettings = new TextShadowSettings();
				shadowSettings.Color = new UIColor(0.5019608f, 0.5019608f, 0.5019608f, 0.49803922f);
				shadowSettings.HorizontalOffset = 2.0f;
				shadowSettings.VerticalOffset = 2.0f;
				this.IP_Text.TextShadow = shadowSettings;
			}
			this.Connectbtn.TextColor = new UIColor(0f, 0f, 0f, 1f);
			this.Connectbtn.TextFont = new Font(FontAlias.System, 25, FontStyle.Regular);
			this.Connectbtn.BackgroundFilterColor = new UIColor(0.6156863f, 0.7647059f, 0.9098039f, 1f);
			// A press runs the handler below, which replaces AppMain.client and sets
			// AppMain.Connected for the frame loop.
			this.Connectbtn.ButtonAction += ConnectToServer;
			this.RootWidget.AddChildLast (this.Background);
			this.RootWidget.AddChildLast (this.BusyIndicator);
			this.RootWidget.AddChildLast (this.IP);
			this.RootWidget.AddChildLast (this.IP_Text);
			this.RootWidget.AddChildLast (this.Connectbtn);
			// Showing runs before the scene appears and hides two widgets; Shown runs afterwards
			// and starts their effects.
			this.Showing += onShowing;
			this.Shown += onShown;
			// Layout must come after every widget is created and added, because it positions each
			// one; UpdateLanguage then sets the text.
			SetWidgetLayout(orientation);	
			UpdateLanguage();
		}
		private void ConnectToServer(object sender, TouchEventArgs e)
		{
			// Any earlier connection is closed and dropped before the address is checked, so a
			// failed attempt leaves the part unconnected.
			AppMain.Connected = false;
			AppMain.client?.Close ();
			// A new client is made on every attempt, because the earlier one has just been closed.
			AppMain.client = new TcpClient ();
			IPAddress address;
			// Text that fails to parse as an address returns here, leaving Connected false and no
			// connection attempt made.
			if (!IPAddress.TryParse (IP.Text, out address)) {
				return;
			}
			// The server port is fixed at 3000; only the address comes from the text box.
			IPEndPoint serverEndPoint = new IPEndPoint (address, 3000);

			try {
				// Connect blocks the UI thread until it succeeds or throws; on failure Connected
				// stays false.
				AppMain.client.Connect (serverEndPoint);
			} catch (SocketException) {
				return;
			}
			// Set only after Connect returns, so AppMain.Update sends nothing until the socket is
			// connected.
			AppMain.Connected = true;
		}
		public void SetWidgetLayout (LayoutOrientation orientation)
		{
			// Vertical uses a 544 by 960 design size; any other orientation falls to the landscape
			// branch.
			switch (orientation) {
			case LayoutOrientation.Vertical:
				{
					this.DesignWidth = 544;
					this.DesignHeight = 960;
					{
						Background.SetPosition (363f, 52f);
						Background.SetSize (200f, 200f);
						Background.Anchors = Anchors.Left | Anchors.Right | Anchors.Top | Anchors.Bottom;
						Background.Visible = true;
						
					}
					{
						BusyIndicator.SetPosition (449f, 259f);
						BusyIndicator.SetSize (48f, 48f);
						BusyIndicator.Anchors = Anchors.Left | Anchors.Right | Anchors.Top | Anchors.Bottom;
						BusyIndicator.Visible = true;
						
					}
					{
						IP.SetPosition (-75f, 28f);
						IP.SetSize (360f, 56f);
						IP.Anchors = Anchors.Left | Anchors.Right | Anchors.Top | Anchors.Bottom;
						IP.Visible = true;
						
					}
					{
						IP_Text.SetPosition (25f, 28f);
						IP_Text.SetSize (214f, 36f);
						IP_Text.Anchors = Anchors.Left | Anchors.Right | Anchors.Top | Anchors.Bottom;
						IP_Text.Visible = true;
						
					}
					{
						Connectbtn.SetPosition (496f, 18f);
						Connectbtn.SetSize (214f, 56f);
						Connectbtn.Anchors = Anchors.Left | Anchors.Right | Anchors.Top | Anchors.Bottom;
						Connectbtn.Visible = true;
						
					}
				}
				break;
			default:
				{
					this.DesignWidth = 960;
					this.DesignHeight = 544;
					{
						Background.SetPosition (1f, 1f);
						Background.SetSize (959f, 543f);
						Background.Anchors = Anchors.Left | Anchors.Right | Anchors.Top | Anchors.Bottom;
						Background.Visible = true;
						
					}
					{
						BusyIndicator.SetPosition (455f, 235f);
						BusyIndicator.SetSize (48f, 48f);
						BusyIndicator.Anchors = Anchors.Left | Anchors.Right | Anchors.Top | Anchors.Bottom;
						BusyIndicator.Visible = true;
						
					}
					{
						IP.SetPosition (276f, 28f);
						IP.SetSize (178f, 56f);
						IP.Anchors = Anchors.Left | Anchors.Right | Anchors.Top | Anchors.Bottom;
						IP.Visible = true;
						
					}
					{
						IP_Text.SetPosition (24f, 38f);
						IP_Text.SetSize (214f, 36f);
						IP_Text.Anchors = Anchors.Left | Anchors.Right | Anchors.Top | Anchors.Bottom;
						IP_Text.Visible = true;
						
					}
					{
						Connectbtn.SetPosition (482f, 28f);
						Connectbtn.SetSize (214f, 56f);
						Connectbtn.Anchors = Anchors.Left | Anchors.Right | Anchors.Top | Anchors.Bottom;
						Connectbtn.Visible = true;
						
					}
				}
				break;
			}
			// Recorded after the positions are applied, so later show events see the layout that
			// is actually in effect.
			_currentLayoutOrientation = orientation;
		}

		public void UpdateLanguage ()
		{
			// The address box starts with a partial address for the user to complete; the other
			// two lines set the label and button captions.
			IP.Text = "192.168.1.";
			IP_Text.Text = "IP Address";
			Connectbtn.Text = "Connect";
		}

		private void onShowing(object sender, System.EventArgs e)
		{
			// Both branches do the same thing, so the hiding does not depend on orientation.
			switch (_currentLayoutOrientation)
			{
			case LayoutOrientation.Vertical:
				{
					IP.Visible = false;
					Connectbtn.Visible = false;
				}
				break;
			default:
				{
					IP.Visible = false;
					Connectbtn.Visible = false;
				}
				break;
			}
		}

		private void onShown(object sender, System.EventArgs e)
		{
			switch (_currentLayoutOrientation)
			{
			case LayoutOrientation.Vertical:
				{
					// Effects start only once the scene is fully shown and are applied to the same
					// two widgets hidden in onShowing.
					new BunjeeJumpEffect {Widget = IP}.Start();
					new BunjeeJumpEffect {Widget = Connectbtn}.Start();
				}
				break;
			default:
				{
					new BunjeeJumpEffect {Widget = IP}.Start();
					new BunjeeJumpEffect {Widget = Connectbtn}.Start();
				}
				break;
			}
		}
	}
}
