using System.Linq;
using System.Windows.Forms;

namespace instabotgram.Control.menu
{
    /// <summary>Os navegadores abertos, uma aba por robô, com o número dele no nome.</summary>
    public class Browsers : UserControl
    {
        public readonly TabControl tabsBrowsers = new TabControl { Dock = DockStyle.Fill };

        public Browsers()
        {
            Controls.Add(tabsBrowsers);
        }

        public void addNewBrowserFunction(string titulo, int id)
        {
            var aba = new TabPage(titulo) { Name = id.ToString() };
            aba.Controls.Add(new BrowserControl(id) { Dock = DockStyle.Fill });
            tabsBrowsers.TabPages.Add(aba);
            tabsBrowsers.SelectedTab = aba;
        }

        /// <summary>A aba do robô, ou null se o navegador dele não está aberto.</summary>
        internal TabPage Aba(int id) => tabsBrowsers.TabPages.Cast<TabPage>().FirstOrDefault(a => a.Name == id.ToString());

        /// <summary>O navegador do robô, aberto agora se ainda não estava.</summary>
        internal BrowserControl Navegador(int id)
        {
            if (Aba(id) == null)
                addNewBrowserFunction("Robô " + id, id);
            return (BrowserControl)Aba(id).Controls[0];
        }
    }
}
