/*
 * Recolors WinForms windows at runtime: orange becomes the purple Marca, and dark or mid-gray
 * backgrounds become the light Fundo, Cartao and Campo tones. Ligar starts a 400 ms timer that
 * hands every visible open form not yet handled to Aplicar. Aplicar records the control in feitos,
 * paints it, hooks ControlAdded so children added later are painted too, and recurses into the
 * current children. Pintar tests colors with Luz, Laranja, Escuro and Cinza and picks replacements
 * by control kind, returning after the first branch that matches.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace FenneRex.WPF
{
    // Retema a interface clássica do guest no visual novo: laranja vira
    // roxo, fundo e tons escuros viram o verde claro do sistema novo.
    public static class Retema
    {
        /// <summary>
        /// Marca is public and assignable, so other code can change it; only controls painted after
        /// the change pick up the new value.
        /// </summary>
        public static Color Marca = Color.FromArgb(134, 56, 231);
        internal static readonly Color Fundo = Color.FromArgb(242, 245, 244);
        private static readonly Color Cartao = Color.White;
        private static readonly Color Campo = Color.FromArgb(243, 247, 246);
        private static readonly Color Tinta = Color.FromArgb(31, 42, 40);
        private static readonly Color Apagado = Color.FromArgb(91, 107, 103);

        /// <summary>
        /// Holds every control already painted, so no control is repainted or subscribes to
        /// ControlAdded twice; Disposed removes entries.
        /// </summary>
        private static readonly HashSet<Control> feitos = new HashSet<Control>();
        private static Timer relogio;

        public static void Ligar()
        {
            // A repeat call returns here, so only one timer ever scans the forms.
            if (relogio != null)
                return;
            relogio = new Timer { Interval = 400 };
            relogio.Tick += (s, e) =>
            {
                // The snapshot keeps the loop valid if forms open or close while Aplicar runs; a
                // hidden form is retried on a later tick once it becomes visible.
                foreach (Form f in System.Windows.Forms.Application.OpenForms
                    .Cast<Form>().ToList())
                {
                    if (f.Visible && !feitos.Contains(f))
                        Aplicar(f);
                }
            };
            relogio.Start();
        }

        public static void Aplicar(Control raiz)
        {
            if (raiz == null || feitos.Contains(raiz))
                return;
            feitos.Add(raiz);
            raiz.Disposed += (s, e) => feitos.Remove(raiz);
            // Errors while painting are swallowed, so one failing control does not stop its
            // children or siblings from being handled.
            try { Pintar(raiz); } catch { }
            raiz.ControlAdded += (s, e) =>
            {
                try { Aplicar(e.Control); } catch { }
            };
            foreach (Control c in raiz.Controls.Cast<Control>().ToList())
                Aplicar(c);
        }

        private static double Luz(Color c)
        {
            // Perceived brightness from 0 to 1. Example: Marca (134,56,231) gives
            // (40.07+32.87+26.33)/255 ≈ 0.39, and Fundo (242,245,244) gives about 0.96.
            return (0.299 * c.R + 0.587 * c.G + 0.114 * c.B) / 255.0;
        }

        private static bool Laranja(Color c)
        {
            // Hue 10–40°, saturation above 0.6 and brightness above 0.35. Example: (255,128,0) has
            // hue ≈ 30, saturation 1 and brightness 0.5, so it counts as orange.
            float h = c.GetHue();
            return c.A > 0 && h >= 10 && h <= 40
                && c.GetSaturation() > 0.6 && c.GetBrightness() > 0.35;
        }

        private static bool Escuro(Color c)
        {
            // Orange is excluded here so it is always handled by the orange rules, never by the
            // dark-background ones.
            return c.A > 0 && Luz(c) < 0.35 && !Laranja(c);
        }

        private static bool Cinza(Color c)
        {
            // Mid-gray band. Example: (128,128,128) has Luz ≈ 0.50 and saturation 0, so it
            // matches; white (Luz 1) does not.
            return c.A > 0 && Luz(c) >= 0.35 && Luz(c) < 0.72
                && c.GetSaturation() < 0.12;
        }

        // Ícone/logo: opaco e predominantemente claro (branco ou roxo
        // claro) -> dá no roxo da marca; logo colorida fica como está.
        private static bool IconeClaro(Image img)
        {
            try
            {
                var bmp = img as Bitmap;
                if (bmp == null || bmp.Width == 0)
                    return false;
                double total = 0;
                int n = 0;
                // The step is about a twelfth of each side, so a 48×48 image gives 12×12 = 144
                // samples, and images under 12 px wide are read pixel by pixel. Pixels with alpha
                // ≤ 128 are ignored.
                for (int x = 0; x < bmp.Width; x += System.Math.Max(1, bmp.Width / 12))
                    for (int y = 0; y < bmp.Height; y += System.Math.Max(1, bmp.Height / 12))
                    {
                        var px = bmp.GetPixel(x, y);
                        if (px.A > 128)
                        {
                            total += Luz(px);
                            n++;
                        }
                    }
                // True only when the sampled opaque pixels average above 0.85, which is near
                // white; a fully transparent image gives n = 0 and false.
                return n > 0 && (total / n) > 0.85;
            }
            catch { return false; }
        }

        private static void Pintar(Control c)
        {
            // Buttons count as dark only on the Escuro test, so a gray button keeps its color.
            bool escuro = Escuro(c.BackColor) ||
                          (!(c is ButtonBase) && Cinza(c.BackColor));

            if (c is Form f)
            {
                if (escuro)
                    f.BackColor = Fundo;
                f.ForeColor = Tinta;
                return;
            }

            if (c is TextBoxBase || c is ComboBox
                || c is NumericUpDown || c is DateTimePicker)
            {
                // Input fields also take Campo when their background is merely below 0.6, not only
                // when it is dark.
                if (escuro || Luz(c.BackColor) < 0.6)
                    c.BackColor = Campo;
                c.ForeColor = Tinta;
                if (c is TextBox tb && tb.BorderStyle == BorderStyle.None)
                    tb.BorderStyle = BorderStyle.FixedSingle;
                if (c is ComboBox cb && cb.FlatStyle == FlatStyle.Flat)
                    cb.FlatStyle = FlatStyle.Standard;
                return;
            }

            if (c is DataGridView g)
            {
                g.BackgroundColor = Cartao;
                g.GridColor = Color.FromArgb(229, 235, 233);
                g.BorderStyle = System.Windows.Forms.BorderStyle.None;
                g.EnableHeadersVisualStyles = false;
                g.ColumnHeadersDefaultCellStyle.BackColor = Campo;
                g.ColumnHeadersDefaultCellStyle.ForeColor = Apagado;
                g.ColumnHeadersDefaultCellStyle.SelectionBackColor = Campo;
                g.DefaultCellStyle.BackColor = Cartao;
                g.DefaultCellStyle.ForeColor = Tinta;
                g.DefaultCellStyle.SelectionBackColor = Color.FromArgb(228, 243, 239);
                g.DefaultCellStyle.SelectionForeColor = Tinta;
                g.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(250, 251, 251);
                g.RowHeadersDefaultCellStyle.BackColor = Campo;
                return;
            }

            // Check boxes and radio buttons skip this branch and fall through to the generic rules
            // at the end.
            if (c is ButtonBase b && !(b is CheckBox || b is RadioButton))
            {
                bool lar = Laranja(b.BackColor);
                if (lar || escuro)
                {
                    b.BackColor = lar ? Marca : Campo;
                    // Since lar sets Marca and Marca's hue (about 266°) is not orange, this yields
                    // white text on Marca and Tinta on Campo.
                    b.ForeColor = (Laranja(b.BackColor) || b.BackColor == Marca)
                        ? Color.White : Tinta;
                    if (b.FlatStyle == FlatStyle.Flat)
                    {
                        b.FlatAppearance.BorderColor =
                            (b.BackColor == Marca) ? Marca
                            : Color.FromArgb(213, 222, 219);
                        b.FlatAppearance.MouseOverBackColor = b.BackColor;
                    }
                }
                else if (Luz(b.ForeColor) > 0.75 && Luz(b.BackColor) > 0.6)
                    b.ForeColor = Tinta;
                return;
            }

            if (c is PictureBox pb)
            {
                if (pb.Image != null || pb.BackgroundImage != null)
                {
                    // A dark or transparent background, or a light icon, gets Marca behind it, so
                    // a white logo stays visible on the light theme.
                    if (escuro || pb.BackColor.A == 0
                        || IconeClaro(pb.Image ?? pb.BackgroundImage))
                    {
                        pb.BackColor = Marca;
                        return;
                    }
                }
                if (Laranja(pb.BackColor))
                    pb.BackColor = Marca;
                return;
            }

            // Rótulos e demais controles (painéis de cor sólida inclusive)
            if (Laranja(c.BackColor))
            {
                c.BackColor = Marca;
                c.ForeColor = Color.White;
                return;
            }
            if (escuro)
                c.BackColor = (c.Parent is Form) ? Fundo : Cartao;
            if (Laranja(c.ForeColor))
            {
                c.ForeColor = Marca;
                return;
            }
            // Light text on a light background is darkened, with a transparent background judged
            // as Cartao; labels under 9 pt get the softer Apagado.
            if (Luz(c.ForeColor) > 0.6
                && Luz(c.BackColor == Color.Transparent
                        ? Cartao : c.BackColor) > 0.6)
            {
                c.ForeColor = (c is Label && c.Font.Size < 9) ? Apagado : Tinta;
            }
        }
    }
}
