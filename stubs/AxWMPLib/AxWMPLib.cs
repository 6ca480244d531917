// Stand-in for the Windows Media Player ActiveX interop that AxImp generates from wmp.dll
// (AxWMPLib.AxWindowsMediaPlayer and the WMPLib interfaces it exposes). It keeps only the members
// HoorayMediaPlayer calls: a plain WinForms control that holds the URL and the play state and
// renders nothing; a click on it raises ClickEvent.
using System;
using System.Windows.Forms;

namespace WMPLib
{
    public interface IWMPControls
    {
        void play();
        void stop();
    }

    public interface IWMPSettings
    {
        void setMode(string bstrMode, bool varfMode);
    }
}

namespace AxWMPLib
{
    public class _WMPOCXEvents_ClickEvent
    {
        public short nButton;
        public short nShiftState;
        public int fX;
        public int fY;

        public _WMPOCXEvents_ClickEvent(short nButton, short nShiftState, int fX, int fY)
        {
            this.nButton = nButton;
            this.nShiftState = nShiftState;
            this.fX = fX;
            this.fY = fY;
        }
    }

    public delegate void _WMPOCXEvents_ClickEventHandler(object sender, _WMPOCXEvents_ClickEvent e);

    public class AxWindowsMediaPlayer : Control
    {
        private readonly Player _player = new Player();

        public event _WMPOCXEvents_ClickEventHandler ClickEvent;

        public WMPLib.IWMPControls Ctlcontrols
        {
            get { return _player; }
        }

        public WMPLib.IWMPSettings settings
        {
            get { return _player; }
        }

        public string uiMode { get; set; } = "full";

        public bool stretchToFit { get; set; }

        public bool enableContextMenu { get; set; } = true;

        /// <summary>Setting a URL opens that media, as the player does.</summary>
        public string URL
        {
            get { return _player.Url; }
            set { _player.Url = value; }
        }

        public void close()
        {
            _player.stop();
            _player.Url = string.Empty;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (ClickEvent != null)
            {
                short button = (short)(e.Button == MouseButtons.Right ? 2 : 1);
                ClickEvent(this, new _WMPOCXEvents_ClickEvent(button, 0, e.X, e.Y));
            }
        }

        private class Player : WMPLib.IWMPControls, WMPLib.IWMPSettings
        {
            public string Url = string.Empty;
            public bool Playing;
            public bool Loop;

            public void play()
            {
                Playing = !string.IsNullOrEmpty(Url);
            }

            public void stop()
            {
                Playing = false;
            }

            public void setMode(string bstrMode, bool varfMode)
            {
                if (bstrMode == "loop")
                {
                    Loop = varfMode;
                }
            }
        }
    }
}
