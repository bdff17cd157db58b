/*
 * Shows a single status message in a borderless, taskbar-less form while the calling thread does
 * long work. The constructor fits the designer's panel inside the form and wires clicks on the
 * panel and label to close when CloseOnClick is set. Each Update recentres the label, repaints at
 * once and pumps pending messages. The Hide and Close overloads can post a final message and then
 * block the calling thread for CloseWaitMillis before hiding or closing.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace JALTAVIK
{
    /// <summary>
    /// A simple form to (pseudo) display progress on long operations and the message associated with that progress
    /// </summary>
    public partial class Progress : Form
    {
        private const int BORDER_WIDTH = 3;
        private const int DEFAULT_CLOSE_WAIT_MILLIS = 0;
        private const String INITIAL_PROGRESS_MESSAGE = "created progress window";

        bool closeOnClick;
        int closeWaitMillis;

        public Progress(bool closeOnClick)
            : this(closeOnClick, DEFAULT_CLOSE_WAIT_MILLIS)
        { }

        public Progress(bool closeOnClick, int closeWaitMillis)
        {
            InitializeComponent();

            // Insets the panel by BORDER_WIDTH on every side, e.g. a 676 by 329 form gives a 670
            // by 323 panel.
            panel.Left = BORDER_WIDTH;
            panel.Top = BORDER_WIDTH;
            panel.Width = Width - panel.Left - BORDER_WIDTH;
            panel.Height = Height - panel.Top - BORDER_WIDTH;
            panel.BorderStyle = BorderStyle.FixedSingle;
            panel.Click += new System.EventHandler(panel_Click);

            label.AutoSize = true;
            label.Top = (panel.Height - label.Height) / 2;
            label.TextAlign = ContentAlignment.MiddleCenter;
            // The label covers part of the panel and takes its own clicks, so it needs the same
            // handler.
            label.Click += new System.EventHandler(panel_Click);
            label.Font = new Font(FontFamily.GenericSansSerif, 9F);
            panel.Controls.Add(label);

            CloseOnClick = closeOnClick;
            TextAlignment = ContentAlignment.MiddleCenter;
            CloseWaitMillis = closeWaitMillis;

            Update(INITIAL_PROGRESS_MESSAGE);
        }

        void panel_Click(object sender, EventArgs e)
        {
            if(CloseOnClick) base.Close();
        }

        /// <summary>
        /// These use new rather than override, so a call through a Form or Control reference skips
        /// the message and the wait.
        /// </summary>
        public new void Hide(String message)
        {
            Update(message);
            Hide();
        }

        public new void Hide()
        {
            // Blocks the calling thread so the last message stays visible; the default of 0 adds
            // no delay.
            Thread.Sleep(CloseWaitMillis);
            base.Hide();
        }

        public new void Close(String message)
        {
            Update(message);
            Close();
        }

        public new void Close()
        {
            Thread.Sleep(CloseWaitMillis);
            base.Close();
        }

        public void Update(String message)
        {
            this.BringToFront();
            label.Text = message;
            // Recentres after the text changes, since AutoSize resizes the label to fit the new
            // message.
            label.Left = (panel.Width - label.Width) / 2;
            label.Top = (panel.Height - label.Height) / 2;
            Thread.Sleep(0);
            // Refresh paints now and DoEvents handles pending messages, so the window stays
            // current while its own thread is busy.
            Refresh();
            Application.DoEvents();
        }

        public bool CloseOnClick
        {
            get { return closeOnClick; }
            set { closeOnClick = value; }
        }

        public ContentAlignment TextAlignment
        {
            get { return label.TextAlign; }
            set { label.TextAlign = value; }
        }

        public int CloseWaitMillis
        {
            get { return closeWaitMillis; }
            set { closeWaitMillis = value; }
        }
    }
}
