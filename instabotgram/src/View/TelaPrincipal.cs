/*
 * Builds the main window as one filling panel that holds the browser tabs, a log strip at the
 * bottom and the robot list on the left. Each of these is a public readonly field, created once
 * with the form.
 */
using System.Drawing;
using System.Windows.Forms;
using instabotgram.Control.menu;

namespace instabotgram.View
{
    /// <summary>A tela clássica: panelController guarda as telas dos robôs, navegadores e registro.</summary>
    public class TelaPrincipal : Form
    {
        public readonly Panel panelController = new Panel { Dock = DockStyle.Fill };
        public readonly Bots bots = new Bots { Dock = DockStyle.Left, Width = 200 };
        public readonly Browsers browsers = new Browsers { Dock = DockStyle.Fill };
        public readonly Logs logs = new Logs { Dock = DockStyle.Bottom, Height = 160 };

        public TelaPrincipal()
        {
            Text = "FenneRex";
            Size = new Size(1100, 700);
            BackColor = Color.FromArgb(30, 30, 30);
            ForeColor = Color.White;
            // Adding order decides docking: bots, added last, takes the left edge first, logs then
            // takes the bottom, and browsers fills what remains.
            panelController.Controls.Add(browsers);
            panelController.Controls.Add(logs);
            panelController.Controls.Add(bots);
            Controls.Add(panelController);
        }
    }
}
