/*
 * Tracks four conditions in which the robot must wait: suspended PC, display off, locked or
 * disconnected session, and running screen saver. Each has its own flag, set from SystemEvents
 * handlers, the window message hook Gancho, or a 5 s polling timer, and every change calls
 * Avaliar. Avaliar enters rest at once when any flag is set, logging to saida.log, setting
 * Repouso.Dormindo and raising Mudou(true). Leaving rest waits until all flags have stayed clear
 * for 15 s, so brief wake-ups do not flip the state. Ligar needs a window whose handle already
 * exists, since a zero handle leaves the display hook uninstalled.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using instabotgram.Constants;

namespace FenneRex.WPF
{
    // O PC dormindo (S3) mata as threads; tela apagada, sessão
    // bloqueada ou protetor de tela também deixam o robô em repouso.
    internal static class VigiaRepouso
    {
        // Tela que apaga com o PC ligado (DISPLAY OFF / protetor)
        // também congela o robô: em repouso o app espera e, ao voltar
        // e reabrir a tela, continua.
        private static bool suspenso;
        private static bool telaApagada;
        private static bool bloqueado;
        private static bool protetor;
        /// <summary>
        /// The announced state; it keeps the log line and Mudou to one per transition.
        /// </summary>
        private static bool dormindo;
        private static Guid TelaGuid = new Guid(
            "6FE69556-704A-47A0-8F24-C28D936FDA47");

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterPowerSettingNotification(
            IntPtr hRecipient, ref Guid PowerSettingGuid, int Flags);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SystemParametersInfo(
            int uiAction, int uiParam, ref bool pvParam, int fWinIni);

        /// <summary>
        /// Raised with true on entering rest and false on leaving it.
        /// </summary>
        public static event Action<bool> Mudou;
        private static DispatcherTimer volta;

        public static void Ligar(Window janela)
        {
            Microsoft.Win32.SystemEvents.PowerModeChanged += (s, e) =>
            {
                if (e.Mode == Microsoft.Win32.PowerModes.Suspend)
                    suspenso = true;
                else if (e.Mode == Microsoft.Win32.PowerModes.Resume)
                    suspenso = false;
                Avaliar();
            };
            Microsoft.Win32.SystemEvents.SessionSwitch += (s, e) =>
            {
                // A console disconnect counts like a lock; other switch reasons leave bloqueado
                // unchanged but still re-run Avaliar.
                if (e.Reason == Microsoft.Win32.SessionSwitchReason.SessionLock
                    || e.Reason
                       == Microsoft.Win32.SessionSwitchReason.ConsoleDisconnect)
                    bloqueado = true;
                else if (e.Reason
                         == Microsoft.Win32.SessionSwitchReason.SessionUnlock
                         || e.Reason
                         == Microsoft.Win32.SessionSwitchReason.ConsoleConnect)
                    bloqueado = false;
                Avaliar();
            };
            // Tela apagada (DISPLAY = off)
            try
            {
                var h = new WindowInteropHelper(janela).Handle;
                // Flags 0 sends the notifications to the window handle, where Gancho receives
                // them; the return value is not checked.
                RegisterPowerSettingNotification(h, ref TelaGuid, 0);
                HwndSource.FromHwnd(h)?.AddHook(Gancho);
            }
            catch { }
            // Protetor de tela: consulta a cada 5s.
            olhaProtetor = new DispatcherTimer
            { Interval = TimeSpan.FromSeconds(5) };
            olhaProtetor.Tick += (s, e) =>
            {
                bool ativo = false;
                // If the call fails, ativo stays false, so a failing query counts as no screen
                // saver.
                try { SystemParametersInfo(0x0072, 0, ref ativo, 0); } catch { }
                // Only a change calls Avaliar, so steady polls do not restart the wake countdown.
                if (ativo != protetor)
                {
                    protetor = ativo;
                    Avaliar();
                }
            };
            olhaProtetor.Start();
        }

        private static DispatcherTimer olhaProtetor;

        private static IntPtr Gancho(IntPtr hwnd, int msg, IntPtr wParam,
                                     IntPtr lParam, ref bool handled)
        {
            if (msg == 0x0218 /* WM_POWERBROADCAST */
                && wParam.ToInt64()
                   == 0x8013 /* PBT_POWERSETTINGCHANGE */
                && lParam != IntPtr.Zero)
            {
                try
                {
                    var g = (Guid)Marshal.PtrToStructure(lParam, typeof(Guid));
                    if (g == TelaGuid)
                    {
                        // The notification data holds the setting GUID (16 bytes), a 4-byte
                        // length, then the value at offset 20; only 0 means off, so any other
                        // value counts as on.
                        telaApagada = Marshal.ReadInt32(lParam, 20) == 0;
                        Avaliar();
                    }
                }
                catch { }
            }
            // handled is left false, so other hooks on the window still see the message.
            return IntPtr.Zero;
        }

        private static void Registrar(string t)
        {
            try
            {
                System.IO.File.AppendAllText(
                    System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                           "saida.log"),
                    DateTime.Now.ToString("s") + " " + t + Environment.NewLine);
            }
            catch { }
        }

        private static void Avaliar()
        {
            // Any single flag is enough; stopping volta cancels a pending wake-up.
            if (suspenso || telaApagada || bloqueado || protetor)
            {
                volta?.Stop();
                if (!dormindo)
                {
                    Registrar("em repouso (" + (suspenso ? "PC suspenso " : "")
                              + (telaApagada ? "tela apagada " : "")
                              + (bloqueado ? "sessão bloqueada " : "")
                              + (protetor ? "protetor de tela" : "")
                              + "): envio/robô esperando");
                    dormindo = true;
                    instabotgram.Constants.Repouso.Dormindo = true;
                    Mudou?.Invoke(true);
                }
                return;
            }
            if (!dormindo)
                return;
            // 15s: evita o vai-e-volta de reacordar e suspender de novo.
            if (volta == null)
            {
                volta = new DispatcherTimer
                { Interval = TimeSpan.FromSeconds(15) };
                volta.Tick += (s, e) =>
                {
                    volta.Stop();
                    if (!suspenso && !telaApagada && !bloqueado && !protetor)
                    {
                        Registrar("voltou do repouso: continuando");
                        dormindo = false;
                        instabotgram.Constants.Repouso.Dormindo = false;
                        Mudou?.Invoke(false);
                    }
                };
            }
            // Stop then Start restarts the full 15 s, so each new all-clear event pushes the
            // wake-up back. Example: unlocking at 0 s wakes at 15 s, but a screen saver from 10 s
            // to 12 s moves it to 27 s.
            volta.Stop();
            volta.Start();
        }
    }
}
