/*
 * Builds the connection screen as a UI scene with a background image, a busy indicator, an
 * editable address field with its label, and a connect button. Construction creates every widget,
 * styles it, adds it to the root widget, places it for the landscape layout and then sets its
 * text. Pressing the button replaces AppMain.client with a new TcpClient, tries to connect it to
 * port 3000 at the typed address, and sets AppMain.Connected only when that succeeds;
 * AppMain.Update sends controller data only while that flag is true. The field and button are
 * hidden when the scene starts showing, and a BunjeeJumpEffect is started on each once it is
 * shown.
 */
using System;
using Sce.Pss.HighLevel.UI;
using Sce.Pss.Core;
using Sce.Pss.Core.Graphics;
using Sce.Pss.Core.Imaging;
using Sce.Pss.Core.Input;

using System.Net.Sockets;
using System.Net;

namespace PSVPAD
{
	public class MainScreen : Scene
	{
		private ImageBox Background;
		private BusyIndicator BusyIndicator;
		private EditableText IP;
		private Label IP_Text;
		private Button Connectbtn;
		private LayoutOrientation _currentLayoutOrientation;

		public MainScreen ()
		{
			this.InitializeWidget ();
		}

		private void InitializeWidget ()
		{
			InitializeWidget (LayoutOrientation.Landscape);
		}

		/// <summary>
		/// Any orientation other than Portrait falls through to the landscape branch of
		/// SetWidgetLayout.
		/// </summary>
		private void InitializeWidget (LayoutOrientation	orientation)
		{
			// All five widgets must exist before SetWidgetLayout and UpdateLanguage run, because
			// both use every field without null checks.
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

			// Background
			Background.Image = new ImageAsset ("/Application/assets/PSVPAD.png");
			
			// IP
			IP.TextColor = new UIColor (0.0f, 0.0f, 0.0f, 1.0f);
			IP.Font = new Font (FontAlias.System, 25, FontStyle.Regular);
			IP.LineBreak = LineBreak.Character;
			// IP_Text
			IP_Text.TextColor = new UIColor (0.0f, 0.0f, 0.0f, 1.0f);
			IP_Text.Font = new Font (FontAlias.System, 25, FontStyle.Regular);
			IP_Text.LineBreak = LineBreak.Character;
			IP_Text.HorizontalAlignment = HorizontalAlignment.Center;
			TextShadowSettings IP_Text_TextShadow = new TextShadowSettings ();
			IP_Text_TextShadow.Color = new UIColor (0.5019608f, 0.5019608f, 0.5019608f, 0.49803922f);
			IP_Text_TextShadow.HorizontalOffset = 2.0f;
			IP_Text_TextShadow.VerticalOffset = 2.0f;
			IP_Text.TextShadow = IP_Text_TextShadow;
			// Connectbtn
			Connectbtn.TextColor = new UIColor (0.0f, 0.0f, 0.0f, 1.0f);
			Connectbtn.TextFont = new Font (FontAlias.System, 25, FontStyle.Regular);
			Connectbtn.BackgroundFilterColor = new UIColor (0.6156863f, 0.7647059f, 0.9098039f, 1.0f);
			// The handler runs from UISystem.Update, which AppMain.Update calls after sending
			// controls, so a new connection is first used on the next frame.
			Connectbtn.ButtonAction += ConnectToServer;
			this.RootWidget.AddChildLast (Background);
			this.RootWidget.AddChildLast (BusyIndicator);
			this.RootWidget.AddChildLast (IP);
			this.RootWidget.AddChildLast (IP_Text);
			this.RootWidget.AddChildLast (Connectbtn);
			// Showing and Shown both branch on _currentLayoutOrientation, which SetWidgetLayout
			// sets before the scene can be shown.
			this.Showing += onShowing;
			this.Shown += onShown;

			SetWidgetLayout(orientation);
			UpdateLanguage();
		}


        private void ConnectToServer (object sender, TouchEventArgs e)
        {
            // Any earlier connection is closed and dropped first, so an address that fails to parse
            // or connect leaves the part unconnected.
            AppMain.Connected = false;
            AppMain.client?.Close();
            // A fresh client is stored before the address is checked, so after a failed parse or
            // connect AppMain.client is an unconnected client rather than the old one.
            AppMain.client = new TcpClient();
            IPAddress ip;
            // The field is parsed as typed, so the address must be complete.
            if (!IPAddress.TryParse(IP.Text, out ip))
            {
                return;
            }
            // The server port is fixed at 3000; only the address comes from the user.
            IPEndPoint serverEndPoint = new IPEndPoint(ip, 3000);

            // A refused or unreachable address is caught here and leaves Connected false.
            try
            {
                AppMain.client.Connect(serverEndPoint);
            }
            catch (SocketException)
            {
                return;
            }

            // Reached only when Connect returned without throwing, so the flag never points at an
            // unconnected client.
            AppMain.Connected = true;
        }

		public void SetWidgetLayout(LayoutOrientation orientation) 
		{
			// Portrait gives a 544 by 960 design area and landscape 960 by 544, each with its own
			// positions and sizes.
			switch(orientation) {
				case LayoutOrientation.Portrait:
					this.DesignWidth = 544;
					this.DesignHeight = 960;
					this.Background.SetPosition	(363.0f, 52.0f);
					this.Background.SetSize	(200.0f, 200.0f);
					this.Background.Anchors = Anchors.Top | Anchors.Height | Anchors.Left | Anchors.Width;
					this.Background.Visible = true;
					this.BusyIndicator.SetPosition	(449.0f, 259.0f);
					this.BusyIndicator.SetSize	(48.0f, 48.0f);
					this.BusyIndicator.Anchors = Anchors.Top | Anchors.Height | Anchors.Left | Anchors.Width;
					this.BusyIndicator.Visible = true;
					this.IP.SetPosition	(-75.0f, 28.0f);
					this.IP.SetSize	(360.0f, 56.0f);
					this.IP.Anchors = Anchors.Top | Anchors.Height | Anchors.Left | Anchors.Width;
					this.IP.Visible = true;
					this.IP_Text.SetPosition	(25.0f, 28.0f);
					this.IP_Text.SetSize	(214.0f, 36.0f);
					this.IP_Text.Anchors = Anchors.Top | Anchors.Height | Anchors.Left | Anchors.Width;
					this.IP_Text.Visible = true;
					this.Connectbtn.SetPosition	(496.0f, 18.0f);
					this.Connectbtn.SetSize	(214.0f, 56.0f);
					this.Connectbtn.Anchors = Anchors.Top | Anchors.Height | Anchors.Left | Anchors.Width;
					this.Connectbtn.Visible = true;
					break;
				default:
					this.DesignWidth = 960;
					this.DesignHeight = 544;
					// The 959 by 543 image starts at 1, 1, so it reaches the far edges of the 960
					// by 544 area.
					this.Background.SetPosition	(1.0f, 1.0f);
					this.Background.SetSize	(959.0f, 543.0f);
					this.Background.Anchors = Anchors.Top | Anchors.Height | Anchors.Left | Anchors.Width;
					this.Background.Visible = true;
					this.BusyIndicator.SetPosition	(455.0f, 235.0f);
					this.BusyIndicator.SetSize	(48.0f, 48.0f);
					this.BusyIndicator.Anchors = Anchors.Top | Anchors.Height | Anchors.Left | Anchors.Width;
					this.BusyIndicator.Visible = true;
					this.IP.SetPosition	(276.0f, 28.0f);
					this.IP.SetSize	(178.0f, 56.0f);
					this.IP.Anchors = Anchors.Top | Anchors.Height | Anchors.Left | Anchors.Width;
					this.IP.Visible = true;
					this.IP_Text.SetPosition	(24.0f, 38.0f);
					this.IP_Text.SetSize	(214.0f, 36.0f);
					this.IP_Text.Anchors = Anchors.Top | Anchors.Height | Anchors.Left | Anchors.Width;
					this.IP_Text.Visible = true;
					this.Connectbtn.SetPosition	(482.0f, 28.0f);
					this.Connectbtn.SetSize	(214.0f, 56.0f);
					this.Connectbtn.Anchors = Anchors.Top | Anchors.Height | Anchors.Left | Anchors.Width;
					this.Connectbtn.Visible = true;
					break;
			}
			// Kept so onShowing and onShown can choose a case after layout is done.
			_currentLayoutOrientation = orientation;
		}

		public void UpdateLanguage()
		{
			// Prefills the start of an address for the user to finish before pressing Connect.
			IP.Text = "192.168.1.";
			IP_Text.Text = "IP Address";
			Connectbtn.Text = "Connect";
		}
		private void onShowing (object sender, EventArgs e)
		{
			// Both cases hide the same two widgets, so orientation makes no difference here.
			switch(_currentLayoutOrientation) {
				case LayoutOrientation.Portrait:
					this.IP.Visible = false;
					this.Connectbtn.Visible = false;
					break;
				default:
					this.IP.Visible = false;
					this.Connectbtn.Visible = false;
					break;
			}
		}
		
		private void onShown(object sender, EventArgs e)
		{
			// Both cases start a BunjeeJumpEffect on the same two widgets hidden in onShowing;
			// each effect is created and started here and not stored.
			switch(_currentLayoutOrientation) {
				case LayoutOrientation.Portrait:
					BunjeeJumpEffect IP_BunjeeJumpEffect = new BunjeeJumpEffect ();
					IP_BunjeeJumpEffect.Widget = IP;
					IP_BunjeeJumpEffect.Start ();
					BunjeeJumpEffect Connectbtn_BunjeeJumpEffect = new BunjeeJumpEffect ();
					Connectbtn_BunjeeJumpEffect.Widget = Connectbtn;
					Connectbtn_BunjeeJumpEffect.Start ();
					break;
				default:
					BunjeeJumpEffect IP_Effect = new BunjeeJumpEffect ();
					IP_Effect.Widget = IP;
					IP_Effect.Start ();
					BunjeeJumpEffect Connectbtn_Effect = new BunjeeJumpEffect ();
					Connectbtn_Effect.Widget = Connectbtn;
					Connectbtn_Effect.Start ();
					break;
			}
		}
	}
}
