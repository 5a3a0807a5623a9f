using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh install in its own working folder, started on the example's scene, with a fresh
/// glo state; what the program prints is kept in Log.</summary>
class Banco
{
    public readonly string Cartella = Directory.CreateTempSubdirectory("mediacentro").FullName;
    public readonly StringWriter Log = new StringWriter();
    public readonly MainMenu Menu;

    /// <param name="prima">Run before the start, in the new working folder (PlayerPrefs, files).</param>
    public Banco(float secondi = 3, Action<string> prima = null)
    {
        Directory.SetCurrentDirectory(Cartella);
        Console.SetOut(Log);
        Scena.Azzera();
        glo.NAVIGATOR.Clear();
        glo.MAT.Clear();
        glo.LICENZE.Clear();
        glo.minuti = 15;
        glo.pausa = glo.isAttivo = glo.isReady = glo.isDemo = false;
        glo.mac = glo.STRINGA_DA_SALVARE = glo.STRINGA_PER_LA_RICERCA = string.Empty;
        glo.mail = "fake@email.com";
        if (prima != null) prima(Cartella);
        PlayerPrefs.Save();
        Menu = Avvio.CostruisciScena(Cartella);
        Attendi(secondi);
    }

    public void Attendi(float secondi)
    {
        for (int i = 0; i < secondi / Avvio.FRAME; i++) Scena.Frame(Avvio.FRAME);
    }

    /// <summary>Each key pressed for one frame, in turn.</summary>
    public void Premi(params KeyCode[] tasti)
    {
        foreach (KeyCode t in tasti)
        {
            Input.Premi(t);
            Scena.Frame(Avvio.FRAME);
        }
    }

    public void Scrivi(string testo)
    {
        Assert.True(TouchScreenKeyboard.Scrivi(testo), "no keyboard is open");
        Scena.Frame(Avvio.FRAME);
    }

    /// <summary>Moves the carousel to the page's item with this label and opens it.</summary>
    public void Scegli(string etichetta)
    {
        int voce = Array.IndexOf(Voci, etichetta);
        Assert.True(voce >= 0, etichetta + " is not on the page: " + Schermo);
        while (Menu.selezione < voce) Premi(KeyCode.RightArrow);
        while (Menu.selezione > voce) Premi(KeyCode.LeftArrow);
        Premi(KeyCode.Return);
        Attendi(0.2f);
    }

    public Modulo Voce(string etichetta)
    {
        return Moduli.First(m => m.LABEL == etichetta);
    }

    public string Schermo { get { return Avvio.Schermo(); } }

    /// <summary>The items of the page, in the carousel's order (the hourglass and the items that
    /// are not in the carousel left out).</summary>
    public string[] Voci
    {
        get
        {
            return Moduli.OrderBy(m => m.transform.position.x).Select(m => m.LABEL).ToArray();
        }
    }

    /// <summary>The page's items: those the carousel has moved up from where they were made.</summary>
    System.Collections.Generic.IEnumerable<Modulo> Moduli
    {
        get { return Scena.Oggetti.Select(o => o.GetComponent<Modulo>()).Where(m => m != null && m.transform.position.y > 0); }
    }
}
