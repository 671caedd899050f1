/*
 * Builds a dialog entirely in code where the user types a request or picks an example. It posts
 * the request, together with the caller's system text, as JSON to a remote service and exposes the
 * JSON object cut out of the reply as Resultado. Success closes the dialog with DialogResult true.
 * Any failure leaves the dialog open with a message and the button enabled again, so the user can
 * retry.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;

namespace FenneRex.WPF
{
    /// <summary>A pessoa descreve o que quer; a IA do fornecedor devolve a configuração em JSON (Resultado).</summary>
    internal class JanelaIa : Window
    {
        private const string Endereco = "https://fornecedor.example/ia/";

        /// <summary>
        /// Set only on success, just before DialogResult becomes true, so after a cancel it stays
        /// null.
        /// </summary>
        public JObject Resultado { get; private set; }

        public JanelaIa(string sistema, string explicacao, string[] exemplos)
        {
            Title = "Montar com IA";
            Width = 520;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var caixa = new TextBox { AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, Height = 90, Padding = new Thickness(6), Margin = new Thickness(0, 0, 0, 8) };
            var aviso = new TextBlock { TextWrapping = TextWrapping.Wrap, Foreground = System.Windows.Media.Brushes.Firebrick, Margin = new Thickness(0, 0, 0, 8) };
            var corpo = new StackPanel { Margin = new Thickness(20) };
            corpo.Children.Add(new TextBlock { Text = explicacao, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) });

            // Cada exemplo é um botão que preenche a caixa
            var lista = new WrapPanel { Margin = new Thickness(0, 0, 0, 8) };
            foreach (var exemplo in exemplos)
            {
                var botao = new Button { Content = exemplo, Padding = new Thickness(10, 4, 10, 4), Margin = new Thickness(0, 0, 6, 6) };
                // Each lambda captures its own exemplo, because foreach gives a fresh variable on
                // every pass, so every button fills in its own text.
                botao.Click += (s, e) => caixa.Text = exemplo;
                lista.Children.Add(botao);
            }
            corpo.Children.Add(lista);
            corpo.Children.Add(caixa);
            corpo.Children.Add(aviso);

            var montar = new Button { Content = "Montar", Padding = new Thickness(14, 6, 14, 6) };
            var cancelar = new Button { Content = "Cancelar", IsCancel = true, Padding = new Thickness(14, 6, 14, 6), Margin = new Thickness(8, 0, 0, 0) };
            montar.Click += async (s, e) =>
            {
                var texto = caixa.Text.Trim();
                if (texto.Length == 0)
                {
                    aviso.Text = "Escreva o que você quer antes de montar.";
                    return;
                }
                // The button stays disabled while the request runs, so a second click cannot send
                // another post.
                montar.IsEnabled = false;
                aviso.Text = "Montando…";
                try
                {
                    using (var cliente = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
                    {
                        // The body is an object with two string fields, sistema and texto,
                        // serialized through JObject so quotes and line breaks typed by the user
                        // are escaped.
                        var pedido = new StringContent(new JObject { ["sistema"] = sistema, ["texto"] = texto }.ToString(), Encoding.UTF8, "application/json");
                        var resposta = await cliente.PostAsync(Endereco, pedido);
                        resposta.EnsureSuccessStatusCode();
                        // O objeto JSON de dentro da resposta, sem o texto em volta
                        var corpoResposta = await resposta.Content.ReadAsStringAsync();
                        // The slice runs from the first '{' to the last '}', so a reply like ok
                        // {"a":1} fim parses as {"a":1}. With no '{' in the reply, IndexOf returns
                        // -1 and Substring throws, and the catch handles it.
                        int inicio = corpoResposta.IndexOf('{');
                        Resultado = JObject.Parse(corpoResposta.Substring(inicio, corpoResposta.LastIndexOf('}') - inicio + 1));
                    }
                    // Closes a window opened with ShowDialog and makes that call return true.
                    DialogResult = true;
                }
                catch (Exception)
                {
                    // Timeouts, error statuses raised by EnsureSuccessStatusCode and unparsable
                    // replies all end here with the same message.
                    aviso.Text = "Não deu para montar agora. Confira a internet e tente de novo.";
                    montar.IsEnabled = true;
                }
            };
            var botoes = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            botoes.Children.Add(montar);
            botoes.Children.Add(cancelar);
            corpo.Children.Add(botoes);
            Content = corpo;
        }
    }
}
