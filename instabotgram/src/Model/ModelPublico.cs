using System.Collections.Generic;

namespace instabotgram.Model
{
    /// <summary>O público que curtir, comentar e seguir procuram.</summary>
    public class ModelPublico
    {
        /// <summary>Quem posta nos lugares de SetLocation ("cidade|lugar", "ID|" ou "|nome").</summary>
        public bool Location { get; set; }
        public List<string> SetLocation { get; set; } = new List<string>();
        /// <summary>Quem posta com as hashtags de SetHashtags.</summary>
        public bool Hashtags { get; set; }
        public List<string> SetHashtags { get; set; } = new List<string>();
        /// <summary>Quem curte ou comenta os posts dos perfis de SetProfileUsers.</summary>
        public bool ProfileUsers { get; set; }
        public List<string> SetProfileUsers { get; set; } = new List<string>();
        /// <summary>Os perfis cujos seguidores entram no público.</summary>
        public List<string> SetFollowsUsers { get; set; } = new List<string>();
    }
}
