/*
 * Opens a dialog for one robot that lists its entries from ConstantsBot.listaBotControls, ordered
 * by flow index, and edits the selected one in a PropertyGrid. Selecting a list item makes it the
 * grid's object, so edits change the shared entry objects directly. Closing the form saves the
 * settings.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using instabotgram.Constants;
using instabotgram.Model;

namespace instabotgram.View
{
    /// <summary>A edição clássica: as entradas do robô, com as ações e o limite, num PropertyGrid.</summary>
    public class EditarRobo : Form
    {
        public EditarRobo(BotView robo)
        {
            Text = "Robô " + robo.Id + " · edição avançada";
            Size = new Size(720, 560);
            StartPosition = FormStartPosition.CenterParent;

            // Ações e modos abrem dentro da grade
            foreach (var tipo in typeof(ModelActions).Assembly.GetTypes().Where(t => t.Namespace == typeof(ModelActions).Namespace))
                TypeDescriptor.AddAttributes(tipo, new TypeConverterAttribute(typeof(ExpandableObjectConverter)));

            var grade = new PropertyGrid { Dock = DockStyle.Fill };
            var entradas = new ListBox { Dock = DockStyle.Left, Width = 200, IntegralHeight = false, FormattingEnabled = true };
            entradas.Format += (s, e) =>
            {
                var entrada = (ModelBotControl)e.ListItem;
                // The label uses the first ControleActive property that is true, or "sem ação"
                // when none is; for example, an entry at index 3 with no flag set reads "3: sem
                // ação".
                var acao = typeof(ModelControleActive).GetProperties().FirstOrDefault(p => (bool)p.GetValue(entrada.ControleActive));
                e.Value = entrada.Fluxo.indice + ": " + (acao?.Name ?? "sem ação");
            };
            entradas.SelectedIndexChanged += (s, e) => grade.SelectedObject = entradas.SelectedItem;
            entradas.Items.AddRange(ConstantsBot.listaBotControls.Where(c => c.BotId == robo.Id).OrderBy(c => c.Fluxo.indice).ToArray<object>());
            // The grid is added before the list because WinForms docks the last-added control
            // first. That way the list takes its 200-pixel left strip and the grid fills the rest.
            Controls.Add(grade);
            Controls.Add(entradas);
            if (entradas.Items.Count > 0)
                entradas.SelectedIndex = 0;

            FormClosed += (s, e) => ConstantsConfig.saveSettings.Save();
        }
    }
}
