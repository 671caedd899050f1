// Stand-in do Instagram, que não se alcança daqui: o site é um arquivo JSON com os perfis (senha,
// foto e quem cada um segue), os posts (tags, local, curtidas e comentários), os stories e os
// Directs. As ações do robô mudam esse arquivo, e o resultado de uma execução se lê nele.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Stubs
{
    public class Instagram
    {
        /// <summary>A configuração que aponta o arquivo do site; por padrão ao lado do programa.</summary>
        public static string Arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "instagram.json");
        private static readonly object trava = new object();

        public List<Perfil> perfis { get; set; } = new List<Perfil>();
        /// <summary>Na ordem em que foram postados: o último de um autor é o mais novo.</summary>
        public List<Post> posts { get; set; } = new List<Post>();
        public List<Story> stories { get; set; } = new List<Story>();
        /// <summary>Na ordem em que foram mandados.</summary>
        public List<Mensagem> directs { get; set; } = new List<Mensagem>();

        public Perfil Perfil(string usuario) => perfis.FirstOrDefault(p => p.usuario == usuario);

        public static T Ler<T>(Func<Instagram, T> consulta)
        {
            lock (trava)
                return consulta(File.Exists(Arquivo) ? JsonConvert.DeserializeObject<Instagram>(File.ReadAllText(Arquivo)) : new Instagram());
        }

        /// <summary>Lê, muda e grava de volta: cada ação no site acontece inteira ou não acontece.</summary>
        public static void Mudar(Action<Instagram> mudanca)
        {
            lock (trava)
            {
                var site = Ler(s => s);
                mudanca(site);
                File.WriteAllText(Arquivo, JsonConvert.SerializeObject(site, Formatting.Indented));
            }
        }
    }

    public class Perfil
    {
        public string usuario { get; set; }
        public string senha { get; set; }
        /// <summary>A foto do perfil, uma imagem em base64.</summary>
        public string foto { get; set; }
        public List<string> seguindo { get; set; } = new List<string>();
    }

    public class Comentario
    {
        public string autor { get; set; }
        public string texto { get; set; }
    }

    public class Post
    {
        public string id { get; set; }
        public string autor { get; set; }
        public List<string> tags { get; set; } = new List<string>();
        public string localId { get; set; }
        public string cidade { get; set; }
        public string lugar { get; set; }
        public List<string> curtidas { get; set; } = new List<string>();
        public List<Comentario> comentarios { get; set; } = new List<Comentario>();
    }

    public class Story
    {
        public string id { get; set; }
        public string autor { get; set; }
        public List<string> vistos { get; set; } = new List<string>();
        public List<string> curtidas { get; set; } = new List<string>();
        public List<Comentario> respostas { get; set; } = new List<Comentario>();
    }

    public class Mensagem
    {
        public string de { get; set; }
        public string para { get; set; }
        public string texto { get; set; }
    }
}
