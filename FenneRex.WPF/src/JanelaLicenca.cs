/*
 * Asks for an activation key and sends it with the product code to the license library. On
 * acceptance the dialog closes with DialogResult true. On refusal it shows the text the service
 * returned and stays open for another try. App shows this dialog when the stored license is not
 * accepted and shuts down unless it returns true.
 */
using System.Windows;
using System.Windows.Controls;
using LicenseValidate;
using LicenseValidate.Model;

namespace FenneRex.WPF
{
    /// <summary>Pede a chave da licença e a ativa; recusada, mostra a mensagem do serviço e espera outra.</summary>
    internal class JanelaLicenca : Window
    {
        private readonly TextBox chave = new TextBox { Margin = new Thickness(0, 0, 0, 10), Padding = new Thickness(6) };
        private readonly TextBlock mensagem = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) };

        public JanelaLicenca(string motivo)
        {
            Title = "FenneRex · licença";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // motivo is the refusal text from the startup check, and it stays on screen until an
            // activation attempt replaces it.
            mensagem.Text = motivo;

            var ativar = new Button { Content = "Ativar", IsDefault = true, Padding = new Thickness(14, 6, 14, 6) };
            var cancelar = new Button { Content = "Cancelar", IsCancel = true, Padding = new Thickness(14, 6, 14, 6), Margin = new Thickness(8, 0, 0, 0) };
            ativar.Click += async (s, e) =>
            {
                // The button is off during the await so the same key cannot be sent twice at once,
                // and it comes back on once an answer arrives.
                ativar.IsEnabled = false;
                var resultado = await LicenseValidator.ActivateAsync(new ModelLicenseActivate { chave = chave.Text.Trim(), product_code = App.Produto });
                ativar.IsEnabled = true;
                // The result is a dictionary keyed by bool: a true key means the key was
                // activated, and otherwise the false entry holds the message to show.
                if (resultado.ContainsKey(true))
                    DialogResult = true;
                else
                    mensagem.Text = resultado[false];
            };

            var botoes = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            botoes.Children.Add(ativar);
            botoes.Children.Add(cancelar);
            var corpo = new StackPanel { Margin = new Thickness(20) };
            corpo.Children.Add(new TextBlock { Text = "Digite a chave de ativação do FenneRex:", Margin = new Thickness(0, 0, 0, 8) });
            corpo.Children.Add(chave);
            corpo.Children.Add(mensagem);
            corpo.Children.Add(botoes);
            Content = corpo;
            Loaded += (s, e) => chave.Focus();
        }
    }
}
