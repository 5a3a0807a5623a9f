// The start: a console program doing the engine's part and no more. It builds the scene and the
// resources that the scripts take from it (blank placeholder art), then runs frames at about 60 a
// second, reading one command a line from standard input:
//   RightArrow, LeftArrow, UpArrow, DownArrow, Return, Backspace, U, Y   the key, pressed for one frame
//   type TEXT      types TEXT into the open on-screen keyboard
//   wait SECONDS   lets that much time run
//   show           prints the screen: the GUI's texts of the last frame (the focused control marked
//                  "> "), each TextMesh's text, the LABEL of each scene item carrying a Modulo
// End of input or Application.Quit ends it. Usage: Example [FOLDER for the file explorer].
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Avvio
{
    public const float FRAME = 1f / 60;

    static void Main(string[] args)
    {
        CostruisciScena(args.Length > 0 ? Path.GetFullPath(args[0]) : Directory.GetCurrentDirectory());
        BlockingCollection<string> comandi = new BlockingCollection<string>();
        new Thread(() =>
        {
            string riga;
            while ((riga = Console.ReadLine()) != null) comandi.Add(riga);
            comandi.CompleteAdding();
        }) { IsBackground = true }.Start();

        Stopwatch orologio = Stopwatch.StartNew();
        int attesa = 0;
        for (long frame = 1; !Application.chiusa; frame++)
        {
            string comando;
            if (attesa > 0) attesa--;
            else if (comandi.TryTake(out comando)) attesa = Esegui(comando.Trim());
            else if (comandi.IsCompleted) break;
            Scena.Frame(FRAME);
            int resto = (int)(frame * 1000 * FRAME - orologio.ElapsedMilliseconds);
            if (resto > 0) Thread.Sleep(resto);
        }
        PlayerPrefs.Save();
    }

    /// <summary>Runs one command; answers the frames to run before the next.</summary>
    static int Esegui(string comando)
    {
        KeyCode tasto;
        float secondi;
        if (comando.StartsWith("type "))
        {
            if (!TouchScreenKeyboard.Scrivi(comando.Substring(5))) Console.WriteLine("no keyboard is open");
        }
        else if (comando.StartsWith("wait ") && float.TryParse(comando.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out secondi))
            return (int)(secondi / FRAME);
        else if (comando == "show") Console.WriteLine(Schermo());
        else if (Enum.TryParse(comando, out tasto) && char.IsLetter(comando[0])) Input.Premi(tasto);
        else if (comando != string.Empty) Console.WriteLine("unknown command: " + comando);
        return 0;
    }

    public static string Schermo()
    {
        return "--- screen ---\n" + string.Join("\n", GUI.Schermo)
            + string.Concat(Scena.Oggetti.Select(o => o.GetComponent<TextMesh>()).Where(t => t != null && t.text != string.Empty).Select(t => "\ntext: " + t.text))
            + string.Concat(Scena.Oggetti.Select(o => o.GetComponent<Modulo>()).Where(m => m != null).Select(m => "\nitem: " + Riga(m.LABEL)))
            + "\n---";
    }

    static string Riga(string testo)
    {
        testo = testo.Replace('\n', ' ').Replace('\r', ' ');
        return testo.Length > 70 ? testo.Substring(0, 70) + "..." : testo;
    }

    /// <summary>Builds the scene and the resources from a clean engine, and starts it (Awake).</summary>
    public static MainMenu CostruisciScena(string cartellaEsplora)
    {
        Scena.Azzera();
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.AddComponent<Blur>().enabled = false;

        Resources.Aggiungi("tv", Modello("tv", "elemento", "schermo"));
        Resources.Aggiungi("file", Modello("file", "elemento", "Plane"));
        GameObject piu = Modello("plus", "Untagged", "schermo");
        piu.GetComponent<Modulo>().LABEL = "+";
        Resources.Aggiungi("plus", piu);
        GameObject clessidra = new GameObject("clessidra");
        Modulo attesa = clessidra.AddComponent<Modulo>();
        attesa._tipo = Modulo.TIPO.LOADING;
        attesa.LABEL = "(clessidra)";
        clessidra.AddComponent<ruota>();
        Resources.Aggiungi("clessidra", clessidra);
        Resources.Aggiungi("icone/cartella", new Texture());
        Resources.Aggiungi("icone/blank", new Texture());

        GameObject sfondo = new GameObject("sfondo");
        sfondo.AddComponent<Renderer>();
        GameObject schermo = new GameObject("schermo");
        schermo.AddComponent<Renderer>();
        schermo.transform.parent = sfondo.transform;
        sfondo.AddComponent<ruota_orizzontale>();
        sfondo.AddComponent<video>().frames = new Texture[] { new Texture(), new Texture() };
        SpriteSheet tessere = sfondo.AddComponent<SpriteSheet>();
        tessere._uvTieX = tessere._uvTieY = 2;

        GameObject principale = new GameObject("MainMenu");
        principale.AddComponent<AudioSource>();
        principale.AddComponent<AudioReverbFilter>();
        principale.AddComponent<mp3play>().testo = new GameObject("testo").AddComponent<TextMesh>();
        MainMenu menu = principale.AddComponent<MainMenu>();
        menu.Fascio = menu.Logo = menu.IMGRicerca = menu.RicercaSelezionato = menu.IMGtitolo = menu.IMGNero = new Texture();
        menu.IMGA = menu.IMGO = menu.IMGY = menu.IMGU = menu.AddTexture = new Texture();
        menu.STILE_RICERCA = new GUIStyle();
        menu.STILE_BNT_RICERCA = new GUIStyle();
        menu.font = new Font();
        menu.MenuItem = new GameObject[]
        {
            Voce("Film", Modulo.TIPO.SELEZIONE_SORGENTE, "LISTA_SORGENTI_FILM"),
            Voce("TV", Modulo.TIPO.SELEZIONE_SORGENTE, "LISTA_SORGENTI_TV"),
            Voce("Musica", Modulo.TIPO.SELEZIONE_SORGENTE, "LISTA_SORGENTI_MUSICA"),
            Voce("Esplora", Modulo.TIPO.EXPLORER, cartellaEsplora),
            Voce("Info", Modulo.TIPO.SHOW_INFO, string.Empty),
        };
        Scena.Avvia();
        // As the console's activity does after it starts, the store hears the app resume.
        OuyaSDK.Riprendi();
        return menu;
    }

    static GameObject Modello(string nome, string tag, string figlio)
    {
        GameObject go = Scena.Prefab(new GameObject(nome) { tag = tag });
        go.AddComponent<Modulo>();
        GameObject schermo = new GameObject(figlio);
        schermo.AddComponent<Renderer>();
        schermo.transform.parent = go.transform;
        return go;
    }

    static GameObject Voce(string etichetta, Modulo.TIPO tipo, string url)
    {
        GameObject go = Scena.Prefab(new GameObject(etichetta));
        Modulo voce = go.AddComponent<Modulo>();
        voce.LABEL = etichetta;
        voce._tipo = tipo;
        voce.URL = url;
        return go;
    }
}
