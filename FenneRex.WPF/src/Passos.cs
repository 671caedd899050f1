using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace FenneRex.WPF
{
    // Saída sanitizada do executor: NADA de cookie, sessionid, csrf,
    // token, bearer, senha ou corpo de resposta. Gravada em arquivo
    // próprio (nunca no FenneRex.log oficial) e usada para a tela
    // "O que o robô está fazendo", em português amigável.
    internal sealed class Passos : TextWriter
    {
        /// <summary>
        /// One shared instance, so every Console write from any thread goes through the same buffer
        /// and lock.
        /// </summary>
        private static readonly Passos instancia = new Passos();
        private readonly StringBuilder linha = new StringBuilder();
        /// <summary>
        /// Anchored at the start, so only how the trimmed line begins decides; anything not on this
        /// list is dropped.
        /// </summary>
        private static readonly Regex Aceita = new Regex(
            @"^(✅|🔄|⚠️|⚠|🛑|🚫|🎓|❌|👍|💬|👤|👥|📚|🔍|🔎|⏳|⏸|▶|📨|📩|📤|🤖|❤|💡 Dica|Começou:|Todas as tarefas|Task cancelled|Tarefa cancelada|Scheduled task|Software in hibernation|Execução cancelada)",
            RegexOptions.IgnoreCase);
        private static readonly Regex Sensivel = new Regex(
            @"(cookie|session|sessionid|csrf|token|ds_user|authorization|bearer|senha|password|=[A-Za-z0-9%_\-]{12,}|\{|\[\s*\{)",
            RegexOptions.IgnoreCase);

        public static event Action<string> Passo;
        private string ultima = "";
        private readonly object trava = new object();

        private static string Arquivo => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "passos.log");

        public static void Ligar()
        {
            // O iniciador substitui a saída do Console por este coletor seguro.
            Console.SetOut(instancia);
        }

        public override Encoding Encoding => Encoding.UTF8;

        public override void Write(char value)
        {
            // Quebra de linha atômica: sem ela, dois Writes concorrentes
            // leem a mesma linha parcial duas vezes e ela sai duplicada.
            lock (trava)
            {
                // A line ends only at '\n'; '\r' is discarded, so CRLF and LF endings give the
                // same text.
                if (value == '\n')
                {
                    Emitir(linha.ToString());
                    linha.Clear();
                }
                else if (value != '\r')
                {
                    linha.Append(value);
                }
            }
        }

        public override void Write(string value)
        {
            if (value == null)
                return;
            foreach (char c in value)
                Write(c);
        }

        /// <summary>
        /// A null value writes nothing but the '\n' still flushes whatever partial line was
        /// buffered.
        /// </summary>
        public override void WriteLine(string value)
        {
            Write(value);
            Write('\n');
        }

        private void Emitir(string texto)
        {
            texto = (texto ?? "").Trim();
            // Lines over 220 characters are dropped whole, never truncated.
            if (texto.Length == 0 || texto.Length > 220)
                return;
            if (!Aceita.IsMatch(texto))
                return;
            // Passing the allow-list is not enough. The line must also avoid every sensitive word,
            // any "=" followed by 12+ token-like characters, and any "{" or "[{" that looks like a
            // response body.
            if (Sensivel.IsMatch(texto))
                return;
            // Linhas de cronômetro, estatística e dica repetem sem parar.
            if (texto.StartsWith("⏱") || texto.StartsWith("📊") || texto.StartsWith("💡 "))
                return;
            // Failing to write the file must not stop the step from reaching the screen.
            try
            {
                var f = new FileInfo(Arquivo);
                // Past 1,000,000 bytes the file is deleted and restarted, not rotated, so older
                // steps are lost.
                if (f != null && f.Exists && f.Length > 1_000_000)
                    File.Delete(Arquivo);
                File.AppendAllText(Arquivo,
                    DateTime.Now.ToString("HH:mm:ss") + " " + texto + Environment.NewLine,
                    Encoding.UTF8);
            }
            catch { }
            // Only the file keeps repeats. The event skips a line equal to the previous one, but
            // A, B, A still fires three times.
            if (texto == ultima)
                return;
            ultima = texto;
            // Runs on the writing thread while the lock is held. Handlers see every Console write
            // blocked until they return.
            Passo?.Invoke(Traduzir(texto));
        }

        private static string Traduzir(string t)
        {
            // Substring(9) skips exactly "Começou: " (9 characters).
            if (t.StartsWith("Começou: "))
                return "Trabalhando em " + t.Substring(9).Trim();
            // The first match wins and replaces the whole line with a fixed phrase.
            if (t.Contains("AI Engine initialized"))
                return "Robô pronto, começando";
            if (t.Contains("Model loaded"))
                return "Motor de segurança carregado";
            if (t.Contains("Initial training completed"))
                return "Primeira preparação concluída";
            if (t.Contains("Training mode"))
                return "Primeira preparação do robô (só desta vez)…";
            // Mensagens do motor, sem o jargão interno: o operador lê em
            // português o que aconteceu e por que demorou.
            t = t.Replace("Task cancelled by user", "Parado por você")
                 .Replace("Todas as tarefas foram concluídas!", "Terminou todas as tarefas")
                 .Replace("AI recommends stopping automation for safety",
                          "Pausa de segurança recomendada")
                 .Replace("Block detected!", "O Instagram bloqueou uma ação.")
                 .Replace("Task postponed for safety. Will retry in 1 hour.",
                          "Adiado por segurança: tenta de novo em 1 hora.")
                 .Replace("Software in hibernation mode!", "Em pausa (fora do horário)");
            return t;
        }
    }
}
