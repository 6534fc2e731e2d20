// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): GameWindow, a Windows Forms window that shows the
// back buffer and feeds the keyboard and mouse state. Without Open() there is no window (tests).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class GameWindow
    {
        private GameForm form;
        private System.Drawing.Graphics screen;
        private Bitmap lastFrame;
        private string title = string.Empty;
        private int width = 800;
        private int height = 600;
        private bool fullScreen;
        private bool active;
        private bool closed;
        private bool cursorHidden;

        /// <summary>
        /// Title is write-only here, unlike XNA, whose Title can also be read.
        /// </summary>
        public string Title
        {
            set
            {
                title = value ?? string.Empty;
                if (form != null)
                {
                    form.Text = title;
                }
            }
        }

        public Rectangle ClientBounds
        {
            get
            {
                if (form == null)
                {
                    // Without a window the bounds are the stored size at origin zero, a case XNA
                    // never reports since its game always has a window.
                    return new Rectangle(0, 0, width, height);
                }
                System.Drawing.Point origin = form.PointToScreen(System.Drawing.Point.Empty);
                return new Rectangle(origin.X, origin.Y, form.ClientSize.Width, form.ClientSize.Height);
            }
        }

        internal bool IsActive
        {
            get { return form == null || active; }
        }

        internal void Open()
        {
            form = new GameForm(this);
            form.Text = title;
            form.FormClosed += delegate { closed = true; };
            form.Activated += delegate { active = true; };
            form.Deactivate += delegate
            {
                active = false;
                Keyboard.ReleaseAll();
            };
            form.Resize += delegate { DropScreen(); };
            form.KeyDown += delegate(object sender, KeyEventArgs e) { Keyboard.SetKey(MapKey(e.KeyCode), true); };
            form.KeyUp += delegate(object sender, KeyEventArgs e) { Keyboard.SetKey(MapKey(e.KeyCode), false); };
            form.MouseMove += delegate(object sender, MouseEventArgs e) { MouseEvent(e, null); };
            form.MouseDown += delegate(object sender, MouseEventArgs e) { MouseEvent(e, true); };
            form.MouseUp += delegate(object sender, MouseEventArgs e) { MouseEvent(e, false); };
            form.MouseWheel += delegate(object sender, MouseEventArgs e) { Mouse.AddWheel(e.Delta); };
            ApplyFullScreen();
            form.Show();
            form.Activate();
            active = true;
        }

        /// <summary>Handles the window's pending events; false once the window was closed.</summary>
        internal bool Pump()
        {
            Application.DoEvents();
            return !closed;
        }

        internal void Close()
        {
            if (form != null)
            {
                DropScreen();
                if (!form.IsDisposed)
                {
                    form.Close();
                    form.Dispose();
                }
                form = null;
            }
        }

        internal void SetClientSize(int w, int h)
        {
            width = w;
            height = h;
            if (form != null && !fullScreen)
            {
                form.ClientSize = new Size(w, h);
            }
        }

        internal void SetFullScreen(bool value)
        {
            fullScreen = value;
            if (form != null)
            {
                ApplyFullScreen();
            }
        }

        internal void SetMouseVisible(bool visible)
        {
            if (form == null || cursorHidden == !visible)
            {
                return;
            }
            cursorHidden = !visible;
            if (cursorHidden)
            {
                Cursor.Hide();
            }
            else
            {
                Cursor.Show();
            }
        }

        /// <summary>Shows a finished frame; frames drawn on other threads are not shown.</summary>
        internal void Present(Bitmap backBuffer)
        {
            if (form == null || form.IsDisposed || form.InvokeRequired)
            {
                return;
            }
            lastFrame = backBuffer;
            if (screen == null)
            {
                screen = form.CreateGraphics();
                screen.CompositingMode = CompositingMode.SourceCopy;
                screen.InterpolationMode = InterpolationMode.NearestNeighbor;
            }
            Paint(screen);
        }

        private void Paint(System.Drawing.Graphics g)
        {
            Size client = form.ClientSize;
            if (lastFrame == null)
            {
                return;
            }
            if (client.Width == lastFrame.Width && client.Height == lastFrame.Height)
            {
                g.DrawImageUnscaled(lastFrame, 0, 0);
            }
            else
            {
                g.DrawImage(lastFrame, new System.Drawing.Rectangle(0, 0, client.Width, client.Height));
            }
        }

        private void DropScreen()
        {
            if (screen != null)
            {
                screen.Dispose();
                screen = null;
            }
        }

        private void ApplyFullScreen()
        {
            if (fullScreen)
            {
                // Covers the screen by its bounds: maximizing needs a window manager.
                form.FormBorderStyle = FormBorderStyle.None;
                // Unlike XNA, which switches the display to the back buffer's size in full screen,
                // this only stretches the window over the current screen, so Paint scales each
                // frame up and MouseEvent scales positions back; for example, an 800-wide back
                // buffer on a 1600-wide screen turns a click at x 400 into 200.
                form.Bounds = Screen.FromControl(form).Bounds;
            }
            else
            {
                form.WindowState = FormWindowState.Normal;
                form.FormBorderStyle = FormBorderStyle.FixedSingle;
                form.ClientSize = new Size(width, height);
            }
        }

        private void MouseEvent(MouseEventArgs e, bool? pressed)
        {
            Size client = form.ClientSize;
            int x = client.Width > 0 ? e.X * width / client.Width : e.X;
            int y = client.Height > 0 ? e.Y * height / client.Height : e.Y;
            Mouse.SetWindowState(x, y, e.Button, pressed);
        }

        private static Input.Keys MapKey(System.Windows.Forms.Keys key)
        {
            switch (key)
            {
                // Either Shift key comes back as LeftShift here, and likewise for Control and Alt,
                // unlike XNA, which tells left and right apart.
                case System.Windows.Forms.Keys.ShiftKey:
                    return Input.Keys.LeftShift;
                case System.Windows.Forms.Keys.ControlKey:
                    return Input.Keys.LeftControl;
                case System.Windows.Forms.Keys.Menu:
                    return Input.Keys.LeftAlt;
                default:
                    // XNA key values are the Windows virtual-key codes, as are the Forms ones.
                    return (Input.Keys)(int)(key & System.Windows.Forms.Keys.KeyCode);
            }
        }

        private sealed class GameForm : Form
        {
            private readonly GameWindow owner;

            public GameForm(GameWindow owner)
            {
                this.owner = owner;
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
                MaximizeBox = false;
                StartPosition = FormStartPosition.CenterScreen;
            }

            protected override bool IsInputKey(System.Windows.Forms.Keys keyData)
            {
                return true;
            }

            protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
            {
                return false;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                owner.Paint(e.Graphics);
            }
        }
    }
}
