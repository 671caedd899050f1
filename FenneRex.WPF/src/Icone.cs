using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenneRex.WPF
{
    /// <summary>Um glifo da Segoe MDL2 Assets, como o estilo Glifo: o texto é o código do ícone.</summary>
    public class Icone : TextBlock
    {
        public Icone()
        {
            FontFamily = new FontFamily("Segoe MDL2 Assets");
            VerticalAlignment = VerticalAlignment.Center;
        }
    }
}
