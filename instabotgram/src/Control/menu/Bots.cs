using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using instabotgram.Constants;
using instabotgram.View;

namespace instabotgram.Control.menu
{
    /// <summary>A tela clássica dos robôs: a lista e o botão de criar.</summary>
    public class Bots : UserControl
    {
        private readonly ListBox lista = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

        public Bots()
        {
            var novo = new Button { Text = "+ Novo robô", Dock = DockStyle.Top, Height = 32, FlatStyle = FlatStyle.Flat,
                BackColor = Color.FromArgb(255, 128, 0), ForeColor = Color.White };
            novo.Click += (s, e) => addNewBotFunction();
            Controls.Add(lista);
            Controls.Add(novo);
            Atualizar();
        }

        internal void Atualizar()
        {
            lista.Items.Clear();
            lista.Items.AddRange(ConstantsBot.botView.Select(r => "Robô " + r.Id).ToArray());
        }

        /// <summary>Um robô novo, com o próximo número: a pasta do navegador dele e a sua entrada em botView.</summary>
        public void addNewBotFunction()
        {
            var robo = new BotView(ConstantsBot.botView.Select(r => r.Id).DefaultIfEmpty(0).Max() + 1);
            Directory.CreateDirectory(robo.Pasta);
            ConstantsBot.botView.Add(robo);
            Atualizar();
        }
    }
}
