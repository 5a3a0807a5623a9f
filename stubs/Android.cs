// Stand-in for the engine's Android bridge (AndroidJNI, AndroidJavaClass, AndroidJavaObject) and,
// behind it, for the console's Android activity (AttivitaConsole), a device this machine lacks:
// its video player, its network address, the demo counter and the licence server it asks, which
// always refuses. A name the activity doesn't have fails as a missing Java method would.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string messaggio) : base(messaggio) { }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
        public static int PushLocalFrame(int capacita) { return 0; }
        public static IntPtr PopLocalFrame(IntPtr risultato) { return risultato; }
    }

    public class AndroidJavaObject : IDisposable
    {
        public void Dispose() { }
        public void Call(string metodo, params object[] argomenti) { Chiama(metodo, argomenti); }
        public T Call<T>(string metodo, params object[] argomenti) { return (T)Chiama(metodo, argomenti); }

        protected virtual object Chiama(string metodo, object[] argomenti)
        {
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no method with name='" + metodo + "'");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string classe;
        public AndroidJavaClass(string nome) { classe = nome; }

        public T GetStatic<T>(string campo)
        {
            if (classe == "com.unity3d.player.UnityPlayer" && campo == "currentActivity") return (T)(object)AttivitaConsole.Corrente;
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field with name='" + campo + "' in " + classe);
        }
    }

    /// <summary>The console's activity.</summary>
    public class AttivitaConsole : AndroidJavaObject
    {
        public static AttivitaConsole Corrente { get; private set; } = new AttivitaConsole();
        public bool PlayerVisibile { get; private set; }
        public bool InRiproduzione { get; private set; }
        /// <summary>The address the player was last handed.</summary>
        public string Indirizzo { get; private set; }
        float minutiContati;

        internal static void Azzera() { Corrente = new AttivitaConsole(); }

        protected override object Chiama(string metodo, object[] argomenti)
        {
            switch (metodo)
            {
                case "ShowPlayer": PlayerVisibile = true; break;
                case "HidePlayer": PlayerVisibile = false; break;
                case "play": Indirizzo = (string)argomenti[0]; InRiproduzione = true; break;
                case "Stop": InRiproduzione = false; break;
                case "isPlay": return InRiproduzione;
                case "getMac": return Mac();
                case "minuti": return Minuti();
                case "getInfo":
                    Console.WriteLine("licence server: " + argomenti[0] + " refused (senza_licenza)");
                    return new string[] { string.Empty, (string)argomenti[0], "senza_licenza" };
                default: return base.Chiama(metodo, argomenti);
            }
            Console.WriteLine("player: " + metodo + " -> " + (PlayerVisibile ? "shown" : "hidden") + ", " + (InRiproduzione ? "playing " + Indirizzo : "stopped"));
            return null;
        }

        /// <summary>The demo counter, kept in PlayerPrefs "minuti" (15 at first): lowered by one for
        /// each minute of game time, never raised. A count above 30, more than the app ever allows
        /// (MainMenu.Start), was not given by the device and counts as used up.</summary>
        int Minuti()
        {
            int salvati = PlayerPrefs.GetInt("minuti", 15), minuti = salvati > 30 ? 0 : salvati;
            for (; Time.time - minutiContati >= 60; minutiContati += 60) minuti = Math.Max(0, minuti - 1);
            if (minuti == salvati) return minuti;
            PlayerPrefs.SetInt("minuti", minuti);
            PlayerPrefs.Save();
            return minuti;
        }

        /// <summary>This machine's network (hardware) address.</summary>
        static string Mac()
        {
            PhysicalAddress indirizzo = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress()).FirstOrDefault(a => a.GetAddressBytes().Length > 0);
            return indirizzo == null ? string.Empty : string.Join(":", indirizzo.GetAddressBytes().Select(b => b.ToString("X2")));
        }
    }
}
