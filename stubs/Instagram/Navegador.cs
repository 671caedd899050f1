// Stand-in do navegador com o Instagram: um controle WinForms por robô que mostra a página de
// login (usuário, senha, Entrar) e guarda a sessão na pasta do robô, como um navegador guarda o
// perfil. Depois do login, o robô usa o site (Instagram) como a conta logada.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Stubs
{
    public class Navegador : UserControl
    {
        private readonly string pasta;
        private readonly Panel login = new Panel { Dock = DockStyle.Fill, Name = "login" };
        private readonly TextBox usuario = new TextBox { Name = "usuario", Width = 220 };
        private readonly TextBox senha = new TextBox { Name = "senha", Width = 220, UseSystemPasswordChar = true };
        private readonly Label mensagem = new Label { Name = "mensagem", AutoSize = true, ForeColor = Color.Firebrick };
        private readonly Label conectado = new Label { Name = "conectado", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        public Navegador(string pasta)
        {
            this.pasta = pasta;
            var entrar = new Button { Name = "entrar", Text = "Entrar", Width = 220 };
            entrar.Click += (s, e) => Entrar();
            var coluna = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Location = new Point(40, 40) };
            coluna.Controls.AddRange(new Control[] { new Label { Text = "Instagram", AutoSize = true, Font = new Font(Font.FontFamily, 18) },
                new Label { Text = "Usuário", AutoSize = true }, usuario, new Label { Text = "Senha", AutoSize = true }, senha, entrar, mensagem });
            login.Controls.Add(coluna);
            Controls.Add(login);
            Controls.Add(conectado);
            Recarregar();
        }

        private static string Sessao(string pasta) => Path.Combine(pasta, "sessao");

        /// <summary>Quem está logado na pasta deste navegador, sem abri-lo; null se ninguém.</summary>
        public static string UsuarioDaSessao(string pasta)
        {
            // The session here is only the user name that Entrar wrote to a file. It counts as
            // logged in for as long as that profile exists in the site file; unlike Instagram
            // cookies kept by a real browser, nothing expires and no server checks it.
            var nome = File.Exists(Sessao(pasta)) ? File.ReadAllText(Sessao(pasta)).Trim() : "";
            return nome.Length > 0 && Instagram.Ler(s => s.Perfil(nome)) != null ? nome : null;
        }

        public string Usuario => UsuarioDaSessao(pasta);

        public void Recarregar()
        {
            var atual = Usuario;
            login.Visible = atual == null;
            conectado.Visible = atual != null;
            conectado.Text = "Conectado como @" + atual;
            senha.Text = "";
        }

        private void Entrar()
        {
            var nome = usuario.Text.Trim().TrimStart('@');
            if (nome.Length == 0 || senha.Text.Length == 0)
            {
                mensagem.Text = "Preencha o usuário e a senha.";
                return;
            }
            // Login compares the typed password with the one stored for the profile in the site
            // file, with no network request, unlike the real login page.
            if (Instagram.Ler(s => s.Perfil(nome))?.senha != senha.Text)
            {
                mensagem.Text = "Usuário ou senha incorretos.";
                return;
            }
            Directory.CreateDirectory(pasta);
            File.WriteAllText(Sessao(pasta), nome);
            mensagem.Text = "";
            Recarregar();
        }

        // ─── O site, como a conta logada ────────────────────────────

        private string Eu => Usuario ?? throw new InvalidOperationException("Não está conectado ao Instagram.");

        public List<string> Seguidores(string perfil) =>
            Instagram.Ler(s => s.perfis.Where(p => p.seguindo.Contains(perfil)).Select(p => p.usuario).ToList());

        public List<string> Seguindo(string perfil) => Instagram.Ler(s => s.Perfil(perfil)?.seguindo ?? new List<string>());

        public List<Post> PostsDaHashtag(string tag) =>
            Instagram.Ler(s => s.posts.Where(p => p.tags.Any(t => string.Equals(t.TrimStart('#'), tag.TrimStart('#'), StringComparison.OrdinalIgnoreCase))).ToList());

        /// <summary>O local como a janela guarda: "ID|", "|nome" (pesquisa) ou "cidade|lugar".</summary>
        public List<Post> PostsDoLocal(string local)
        {
            var partes = (local + "|").Split('|');
            string cidade = partes[0].Trim(), lugar = partes[1].Trim();
            bool Igual(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
            return Instagram.Ler(s => s.posts.Where(p => cidade.Length > 0 && cidade.All(char.IsDigit) ? p.localId == cidade
                : cidade.Length == 0 ? (p.lugar ?? "").IndexOf(lugar, StringComparison.OrdinalIgnoreCase) >= 0
                : Igual(p.cidade, cidade) && Igual(p.lugar, lugar)).ToList());
        }

        /// <summary>Os posts de um perfil, do mais novo ao mais velho.</summary>
        public List<Post> PostsDe(string perfil) => Instagram.Ler(s => s.posts.Where(p => p.autor == perfil).Reverse().ToList());

        public List<Story> StoriesDe(string perfil) => Instagram.Ler(s => s.stories.Where(x => x.autor == perfil).ToList());

        /// <summary>As mensagens de e para a conta logada, na ordem em que foram mandadas.</summary>
        public List<Mensagem> Directs()
        {
            var eu = Eu;
            return Instagram.Ler(s => s.directs.Where(m => m.de == eu || m.para == eu).ToList());
        }

        public void Curtir(string post) => Mudar((s, eu) =>
        {
            var curtidas = s.posts.First(p => p.id == post).curtidas;
            if (!curtidas.Contains(eu)) curtidas.Add(eu);
        });

        public void Comentar(string post, string texto) =>
            Mudar((s, eu) => s.posts.First(p => p.id == post).comentarios.Add(new Comentario { autor = eu, texto = texto }));

        public void Seguir(string perfil) => Mudar((s, eu) =>
        {
            if (s.Perfil(perfil) == null) throw new InvalidOperationException("Perfil não encontrado: @" + perfil);
            if (!s.Perfil(eu).seguindo.Contains(perfil)) s.Perfil(eu).seguindo.Add(perfil);
        });

        public void DeixarDeSeguir(string perfil) => Mudar((s, eu) => s.Perfil(eu).seguindo.Remove(perfil));

        public void MandarDirect(string perfil, string texto) =>
            Mudar((s, eu) => s.directs.Add(new Mensagem { de = eu, para = perfil, texto = texto }));

        /// <summary>Vê o story; curte e responde quando pedido.</summary>
        public void VerStory(string story, bool curtir, string resposta) => Mudar((s, eu) =>
        {
            var st = s.stories.First(x => x.id == story);
            if (!st.vistos.Contains(eu)) st.vistos.Add(eu);
            if (curtir && !st.curtidas.Contains(eu)) st.curtidas.Add(eu);
            if (!string.IsNullOrEmpty(resposta)) st.respostas.Add(new Comentario { autor = eu, texto = resposta });
        });

        private void Mudar(Action<Instagram, string> acao)
        {
            var eu = Eu;
            Instagram.Mudar(s => acao(s, eu));
        }
    }
}
