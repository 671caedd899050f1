using System.Windows;

namespace FenneRex.WPF
{
    /// <summary>A caixa de mensagem da janela, sempre presa à janela dona.</summary>
    public static class Aviso
    {
        public static MessageBoxResult Show(Window dono, string texto, string titulo) =>
            Show(dono, texto, titulo, MessageBoxButton.OK, MessageBoxImage.Information);

        public static MessageBoxResult Show(Window dono, string texto, string titulo, MessageBoxButton botoes, MessageBoxImage imagem) =>
            MessageBox.Show(dono, texto, titulo, botoes, imagem);
    }
}
