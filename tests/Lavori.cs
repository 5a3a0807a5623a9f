/*
 * End-to-end xUnit tests that drive the whole program through Banco, with one fresh install per
 * scenario. Each test seeds PlayerPrefs or files through Banco's prima action. It then advances
 * frames with key presses, keyboard text and waits, and asserts on the drawn texts (Schermo), the
 * carousel's labels (Voci), saved PlayerPrefs, the console log, or the paths a local Servitore was
 * asked for. Saved source lists are strings of records label#:#icon#:#address#:#kind#;#. Keys last
 * one frame each, so the number and order of Premi calls decide which control has the focus.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static UnityEngine.KeyCode;

/// <summary>One short test for each thing the program does.</summary>
public class Lavori
{
    /// <summary>
    /// Fixed path where the icon test expects the program to keep downloaded icons; that test
    /// deletes it first and later checks that the program removed it.
    /// </summary>
    static readonly string CACHE = "/mnt/sdcard/quadetracache";

    /// <summary>Saved source lists, behind the first start's reset ("ver").</summary>
    internal static Action<string> Liste(string chiave, string record)
    {
        return c =>
        {
            // Without "ver" the first start wipes the saved lists, as Reset_AlPrimoAvvioEDaInfo
            // shows with a seeded TV list, so "ver" is stored before the record.
            PlayerPrefs.SetInt("ver", 1);
            PlayerPrefs.SetString(chiave, record);
        };
    }

    [Fact]
    public void Avvio_AttendeUtenteChiedeLicenzaPoiCarosello()
    {
        // Half a second is too short for the licence reply, so the waiting text with the MAC is
        // still shown; three more seconds bring the refusal in the log and the 15-minute demo that
        // Banco put in glo.minuti.
        Banco b = new Banco(0.5f);
        Assert.Contains("Attendere... " + glo.mac, b.Schermo);
        b.Attendi(3);
        Assert.NotEqual(string.Empty, glo.mac);
        Assert.Contains("licence server: " + glo.mac + " refused (senza_licenza)", b.Log.ToString());
        Assert.Contains("\nDEMO 15\n", b.Schermo);
        Assert.Contains("\nFilm\n", b.Schermo);
        Assert.Equal(new[] { "Film", "TV", "Musica", "Esplora", "Info" }, b.Voci);
    }

    [Fact]
    public void Carosello_FrecceETrascinamento()
    {
        Banco b = new Banco();
        b.Premi(RightArrow);
        Assert.Contains("\nTV\n", b.Schermo);
        // From TV the first LeftArrow goes back to Film; the second, already at the first item,
        // still leaves Film shown.
        b.Premi(LeftArrow, LeftArrow);
        Assert.Contains("\nFilm\n", b.Schermo);
        // a drag to the left of more than one step (800 / 5 - 1 pixels) moves forward
        b.Menu.StartXpos = 200;
        // Input.mousePosition is fixed at (0,0) in the stub, so StartXpos 200 stands for a
        // 200-pixel drag, more than the 159-pixel step, and the wait lets frames run on it.
        b.Attendi(0.1f);
        Assert.Contains("\nTV\n", b.Schermo);
    }

    [Fact]
    public void ListaSorgenti_PredefinitaSalvataOScaricata()
    {
        Banco b = new Banco();
        b.Scegli("Film");
        // With no saved list the Film page shows a default source plus the "+" item, and the
        // default record is written to PlayerPrefs.
        Assert.Equal(new[] { "RSS FROM You Tube", "+" }, b.Voci);
        Assert.StartsWith("RSS FROM You Tube#:#", PlayerPrefs.GetString("LISTA_SORGENTI_FILM"));

        using (Servitore s = new Servitore(("/lista", "Remota#:#x#:#file:///a.mp4#:#lancia#;#")))
        {
            // A "sorgente" record points at a list served elsewhere: opening Altrove fetches
            // /lista once and shows the record served there, Remota.
            b = new Banco(prima: Liste("LISTA_SORGENTI_TV", "Altrove#:#x#:#" + s.Url + "lista#:#sorgente#;#"));
            b.Scegli("TV");
            Assert.Equal(new[] { "Altrove", "+" }, b.Voci);
            b.Scegli("Altrove");
            Assert.Contains("Remota", b.Voci);
            Assert.Equal("/lista", s.Richieste.Single());
        }
    }

    [Fact]
    public void Feed_ClessidraPoiTitoli()
    {
        Banco b = new Banco(prima: c =>
        {
            File.WriteAllText(Path.Combine(c, "feed.xml"), "<?xml version=\"1.0\"?><rss><channel><title>Canale</title>"
                + "<item><title>Primo</title><link>http://127.0.0.1:9/1.mp4</link></item>"
                + "<item><title>Secondo</title><link>http://127.0.0.1:9/2.mp4</link></item></channel></rss>");
            Liste("LISTA_SORGENTI_FILM", "Notizie#:#x#:#file://" + Path.Combine(c, "feed.xml") + "#:#lista#;#")(c);
        });
        b.Scegli("Film");
        // The Film page holds Notizie and "+", and Return opens Notizie without any arrow key; at
        // first only the hourglass is shown, and 0.2 s later it is replaced by the two titles in
        // feed order.
        b.Premi(Return);
        Assert.Equal(new[] { "(clessidra)" }, b.Voci);
        b.Attendi(0.2f);
        Assert.Equal(new[] { "Primo", "Secondo" }, b.Voci);
    }

    [Fact]
    public void Ricerca_TestoScrittoDopoQ()
    {
        using (Servitore s = new Servitore(("/cerca", "<rss><channel><item><title>Trovato</title></item></channel></rss>")))
        {
            // The record's own query, q=tutto, is the first request, made when Cerca is opened.
            Banco b = new Banco(prima: Liste("LISTA_SORGENTI_FILM", "Cerca#:#x#:#" + s.Url + "cerca?q=tutto#:#lista#;#"));
            b.Scegli("Film");
            b.Scegli("Cerca");
            Assert.Contains("\nRicerca\n", b.Schermo);
            // Y brings up the on-screen keyboard that Scrivi fills; DownArrow then focuses the
            // empty-labelled search button, drawn as "> []".
            b.Premi(Y);
            b.Scrivi("gatti neri");
            b.Premi(DownArrow);
            b.Attendi(0.05f);
            Assert.Contains("> []", b.Schermo);
            b.Premi(Return);
            b.Attendi(0.2f);
            // The typed words are sent URL-encoded, with the space as "+", replacing the record's
            // query in the second request.
            Assert.Equal(new[] { "/cerca?q=tutto", "/cerca?q=gatti+neri" }, s.Richieste);
            Assert.Equal(new[] { "Trovato" }, b.Voci);
        }
    }

    [Fact]
    public void Video_AlPlayerDelDispositivo_IndietroRifiutato_FermatoAllaRadice()
    {
        Action<string> film = c => File.WriteAllText(Path.Combine(c, "film.mp4"), "x");
        Banco b = new Banco(prima: film);
        b.Scegli("Esplora");
        b.Scegli("film.mp4");
        // Playback shows up only after about 2.5 s, so the wait comes before the checks; Backspace
        // then brings the Esplora listing back.
        b.Attendi(2.5f);
        Assert.True(AttivitaConsole.Corrente.InRiproduzione);
        Assert.Equal(Path.Combine(b.Cartella, "film.mp4"), AttivitaConsole.Corrente.Indirizzo);
        b.Premi(Backspace);
        b.Attendi(0.2f);
        Assert.Contains("film.mp4", b.Voci);

        b = new Banco(prima: film);
        b.Scegli("Esplora");
        b.Scegli("film.mp4");
        // Here Backspace comes before playback: the player still starts, the page is back at the
        // root with one NAVIGATOR entry, and a second Backspace at the root stops playback.
        b.Premi(Backspace);
        b.Attendi(2.5f);
        Assert.True(AttivitaConsole.Corrente.InRiproduzione);
        Assert.Single(glo.NAVIGATOR);
        b.Premi(Backspace);
        Assert.False(AttivitaConsole.Corrente.InRiproduzione);
    }

    [Fact]
    public void Audio_TempoPoiUSfumaInPausa()
    {
        Banco b = new Banco(prima: c => File.WriteAllBytes(Path.Combine(c, "brano.mp3"), new byte[64]));
        b.Scegli("Esplora");
        b.Scegli("brano.mp3");
        b.Attendi(1.5f);
        // After 1.5 s the play time reads 00:01 beside a STOP label; U pauses with a fade, and 1.5
        // s later both are gone.
        Assert.Contains("\ntext: 00:01\n", b.Schermo);
        Assert.Contains("\nSTOP\n", b.Schermo);
        b.Premi(U);
        b.Attendi(1.5f);
        Assert.DoesNotContain("text:", b.Schermo);
        Assert.DoesNotContain("\nSTOP\n", b.Schermo);

        // a feed's item plays from its http:// address
        using (Servitore audio = new Servitore(("/brano.mp3", "x")))
        using (Servitore s = new Servitore(("/feed", "<rss><channel><item><title>Brano</title><link>" + audio.Url + "brano.mp3</link></item></channel></rss>")))
        {
            b = new Banco(prima: Liste("LISTA_SORGENTI_MUSICA", "Radio#:#x#:#" + s.Url + "feed#:#lista#;#"));
            b.Scegli("Musica");
            b.Scegli("Radio");
            b.Scegli("Brano");
            b.Attendi(1.5f);
            // The feed item's http address is requested exactly once, and the item then plays as
            // the local file did.
            Assert.Equal(new[] { "/brano.mp3" }, audio.Richieste);
            Assert.Contains("\ntext: 00:01\n", b.Schermo);
            Assert.Contains("\nSTOP\n", b.Schermo);
        }
    }

    [Fact]
    public void AggiuntaSorgente_SalvaIlRecord_CampoVuotoNulla()
    {
        Banco b = new Banco();
        b.Scegli("Film");
        // The new record is appended to whatever the Film list held, here the default saved when
        // the page was opened.
        string prima = PlayerPrefs.GetString("LISTA_SORGENTI_FILM");
        b.Scegli("+");
        Assert.Contains("DESTINAZIONE: LISTA SORGENTI FILM", b.Schermo);
        // Each field is reached with DownArrow and opened with Return, which brings up the
        // keyboard: first the name, then the icon address, then the source address.
        b.Premi(DownArrow, Return);
        b.Scrivi("Mia");
        b.Premi(DownArrow, Return);
        b.Scrivi("http://127.0.0.1:9/i.png");
        b.Premi(DownArrow, Return);
        b.Scrivi("file:///f.xml");
        b.Premi(RightArrow);
        Assert.Contains("(x) RISORSA", b.Schermo);
        b.Premi(DownArrow, DownArrow);
        b.Attendi(0.05f);
        Assert.Contains("> [SALVA]", b.Schermo);
        b.Premi(Return);
        // RightArrow chose RISORSA, stored as the fourth field "risorsa"; the record is added
        // after the earlier text with no separator beyond its own "#;#".
        Assert.Equal(prima + "Mia#:#http://127.0.0.1:9/i.png#:#file:///f.xml#:#risorsa#;#", PlayerPrefs.GetString("LISTA_SORGENTI_FILM"));

        prima = PlayerPrefs.GetString("LISTA_SORGENTI_FILM");
        b.Scegli("Film");
        b.Scegli("+");
        b.Premi(DownArrow, Return);
        b.Scrivi("Senza URL");
        // Only the name is filled; the four DownArrows reach SALVA past the empty fields, and
        // saving with no source address leaves the list as it was.
        b.Premi(DownArrow, DownArrow, DownArrow, DownArrow, Return);
        Assert.Equal(prima, PlayerPrefs.GetString("LISTA_SORGENTI_FILM"));
    }

    [Fact]
    public void Info_DatiEDocumenti()
    {
        Banco b = new Banco();
        b.Scegli("Info");
        Assert.DoesNotContain("Exception", b.Log.ToString());
        Assert.Contains("\nVERSIONE: 1.0.1\n", b.Schermo);
        Assert.Contains("\nMAC/USER ID: " + glo.mac + "\n", b.Schermo);
        Assert.Contains("[Acquista (BUY)]", b.Schermo);
        // Four DownArrows focus the terms button; Return on it and on the next two buttons each
        // add one OpenURL line to the log.
        b.Premi(DownArrow, DownArrow, DownArrow, DownArrow);
        b.Attendi(0.05f);
        Assert.Contains("> [Termini e condizioni generali]", b.Schermo);
        b.Premi(Return, DownArrow, Return, DownArrow, Return);
        string log = b.Log.ToString();
        Assert.Contains("OpenURL: http://www.talsatro.example/contratto_software.htm", log);
        Assert.Contains("OpenURL: http://www.talsatro.example/sito/privacy.aspx", log);
        Assert.Contains("OpenURL: http://www.talsatro.example/dmca.html", log);
    }

    [Fact]
    public void Reset_AlPrimoAvvioEDaInfo()
    {
        // No "ver" is stored here, so the start wipes the seeded TV list.
        Banco b = new Banco(prima: c => PlayerPrefs.SetString("LISTA_SORGENTI_TV", "x#:#y#:#z#:#lista#;#"));
        Assert.Equal(string.Empty, PlayerPrefs.GetString("LISTA_SORGENTI_TV"));
        b.Scegli("Film");
        Assert.NotEqual(string.Empty, PlayerPrefs.GetString("LISTA_SORGENTI_FILM"));
        b.Premi(Backspace);
        b.Scegli("Info");
        // The third DownArrow on Info focuses the reset button; Return clears the Film list saved
        // a moment ago and closes the Info page.
        b.Premi(DownArrow, DownArrow, DownArrow, Return);
        Assert.Equal(string.Empty, PlayerPrefs.GetString("LISTA_SORGENTI_FILM"));
        Assert.DoesNotContain("VERSIONE", b.Schermo);
    }

    [Fact]
    public void Esplora_CartellePrimaPoiFileConIcona()
    {
        Banco b = new Banco(prima: c =>
        {
            Directory.CreateDirectory(Path.Combine(c, "megaonecache"));
            Directory.CreateDirectory(Path.Combine(c, "sotto"));
            File.WriteAllText(Path.Combine(c, "sotto", "dentro.txt"), "x");
            File.WriteAllText(Path.Combine(c, "nota.txt"), "x");
            File.WriteAllText(Path.Combine(c, "dati.bin"), "x");
        });
        // nota.txt gets the icone/txt resource, told apart by its single byte 7; dati.bin has no
        // matching resource, so its texture holds no data.
        Resources.Aggiungi("icone/txt", new Texture { dati = new byte[] { 7 } });
        b.Scegli("Esplora");
        // Folders come first, so sotto is at index 0, and megaonecache is left out of the listing.
        Assert.Equal("sotto", b.Voci[0]);
        Assert.DoesNotContain("megaonecache", b.Voci);
        Assert.Equal(new byte[] { 7 }, b.Voce("nota.txt").transform.FindChild("Plane").renderer.material.mainTexture.dati);
        Assert.Null(b.Voce("dati.bin").transform.FindChild("Plane").renderer.material.mainTexture.dati);
        b.Scegli("sotto");
        Assert.Equal(new[] { "dentro.txt" }, b.Voci);
    }

    [Fact]
    public void Mod_EseguitoComandoPerComando()
    {
        Banco b = new Banco(prima: c =>
        {
            // Storing "ver" keeps the start from wiping the TV list, so it is the mod's reset:
            // that empties it.
            PlayerPrefs.SetInt("ver", 1);
            PlayerPrefs.SetString("LISTA_SORGENTI_TV", "t#:#i#:#u#:#lista#;#");
            PlayerPrefs.SetString("MIA", "m");
            Directory.CreateDirectory(Path.Combine(c, "sotto"));
            File.WriteAllText(Path.Combine(c, "sotto", "dentro.txt"), "x");
            // Each command ending in ":" is followed by its arguments: MIA for clear:, and key,
            // name, icon, address and kind for add-url:; the spaces around " Apri: " are accepted.
            File.WriteAllLines(Path.Combine(c, "conf.mod"), new[] { "reset:", "clear:", "MIA", "add-url:", "LISTA_SORGENTI_FILM",
                "Nuova", "http://127.0.0.1:9/i.png", "file:///f.xml", "lista", "back:", "selezione:", "0", " Apri: " });
        });
        b.Scegli("Esplora");
        b.Scegli("conf.mod");
        Assert.Equal(string.Empty, PlayerPrefs.GetString("LISTA_SORGENTI_TV"));
        Assert.Equal(string.Empty, PlayerPrefs.GetString("MIA"));
        Assert.Equal("Nuova#:#http://127.0.0.1:9/i.png#:#file:///f.xml#:#lista#;#", PlayerPrefs.GetString("LISTA_SORGENTI_FILM"));
        // After back:, selezione: 0 and Apri:, the folder sotto, first in the listing, is open and
        // shows dentro.txt.
        Assert.Equal(new[] { "dentro.txt" }, b.Voci);
    }

    [Fact]
    public void Indietro_PaginaSuEChiudeLeSovrapposizioni()
    {
        Banco b = new Banco();
        b.Scegli("Film");
        // Backspace from the Film page brings back the five main items; on Info it only closes the
        // overlay, so NAVIGATOR keeps its single entry.
        b.Premi(Backspace);
        b.Attendi(0.2f);
        Assert.Equal(new[] { "Film", "TV", "Musica", "Esplora", "Info" }, b.Voci);
        b.Scegli("Info");
        b.Premi(Backspace);
        Assert.DoesNotContain("VERSIONE", b.Schermo);
        Assert.Single(glo.NAVIGATOR);
    }

    [Fact]
    public void Demo_FinitaOValoreSalvatoNonValido_SchermataAcquisto()
    {
        // With one saved minute the screen shows DEMO 1; after 60 s the demo ends and 0 minutes
        // are stored.
        Banco b = new Banco(prima: c => PlayerPrefs.SetInt("minuti", 1));
        Assert.Contains("\nDEMO 1\n", b.Schermo);
        b.Attendi(60);
        Assert.Contains("Mega One Deluxe Demo Terminata", b.Schermo);
        Assert.Equal(0, PlayerPrefs.GetInt("minuti", 15));

        // A stored 99, above the starting 15, shows the end screen at once; the third button there
        // quits, seen in Application.chiusa.
        b = new Banco(prima: c => PlayerPrefs.SetInt("minuti", 99));
        Assert.Contains("Mega One Deluxe Demo Terminata", b.Schermo);
        Assert.Contains("[Aggiorna (Update) STATUS]", b.Schermo);
        b.Premi(DownArrow, DownArrow, Return);
        Assert.True(Application.chiusa);
    }

    [Fact]
    public void Acquisto_RifiutatoSeNonPagato_RegistratoSePagato_RestituitoAlResume()
    {
        Banco b = new Banco();
        b.Scegli("Info");
        // The second DownArrow on Info focuses the buy button; unpaid, the purchase fails and no
        // registration starts.
        b.Premi(DownArrow, DownArrow, Return);
        Assert.Contains("OuyaPurchaseOnFailure", b.Log.ToString());
        Assert.DoesNotContain("START REG", b.Log.ToString());

        OuyaSDK.SegnaPagato("mega_one_deluxe_ouya");
        // Once the product is marked paid, Return on the still-focused buy button succeeds; the
        // licence server is logged after START REG, and the licence status moves from waiting to
        // Pronto within 3.5 s.
        b.Premi(Return);
        string log = b.Log.ToString();
        Assert.Contains("OK Acquisto di:mega_one_deluxe_ouya", log);
        Assert.Contains("licence server:", log.Substring(log.IndexOf("START REG")));
        Assert.Contains("Licenze: Attendere...", b.Schermo);
        b.Attendi(3.5f);
        Assert.Contains("Pronto", b.Schermo);

        b = new Banco();
        OuyaSDK.SegnaAcquistato("mega_one_deluxe_ouya");
        // On resume a product already bought is logged and registration starts without the buy
        // button.
        OuyaSDK.Riprendi();
        log = b.Log.ToString();
        Assert.Contains("Gia Acquistato mega_one_deluxe_ouya", log);
        Assert.Contains("START REG", log);
    }

    [Fact]
    public void Licenza_RifiutoDelServerTieneLaDemo()
    {
        Banco b = new Banco();
        glo.LICENZE.Add("altra");
        glo.minuti = 3;
        b.Scegli("Info");
        // The refusal on opening Info replaces the planted licence list with only senza_licenza,
        // restores 15 minutes, leaves the app inactive and shows an empty mail line.
        Assert.Equal(new object[] { "senza_licenza" }, glo.LICENZE.ToArray());
        Assert.Equal(15, glo.minuti);
        Assert.False(glo.isAttivo);
        Assert.Contains("\nMail: \n", b.Schermo);
    }

    [Fact]
    public void Icone_ScaricateUnaVoltaNellaCache_SvuotataDopoUnGiorno()
    {
        if (Directory.Exists(CACHE)) Directory.Delete(CACHE, true);
        using (Servitore s = new Servitore(("/icona.png", "PNG")))
        {
            Banco b = new Banco(prima: Liste("LISTA_SORGENTI_FILM", "Con icona#:#" + s.Url + "icona.png#:#file:///x.xml#:#lista#;#"));
            b.Scegli("Film");
            // The served bytes, the text PNG, become the texture of the item's "schermo" child;
            // reopening Film reuses the cached file, so the server sees one request.
            Assert.Equal("PNG"u8.ToArray(), b.Voce("Con icona").transform.FindChild("schermo").renderer.material.mainTexture.dati);
            Assert.Single(Directory.GetFiles(CACHE));
            b.Premi(Backspace);
            b.Scegli("Film");
            Assert.Equal("PNG"u8.ToArray(), b.Voce("Con icona").transform.FindChild("schermo").renderer.material.mainTexture.dati);
            Assert.Single(s.Richieste);
        }
        // A cache date two days old, stored before the start, makes the program delete the whole
        // cache folder.
        new Banco(prima: c => PlayerPrefs.SetString("cache", DateTime.Now.AddDays(-2).ToString()));
        Assert.False(Directory.Exists(CACHE));
    }

    [Fact]
    public void Animazioni_GiranoEScorrono()
    {
        Banco b = new Banco();
        Transform sfondo = Scena.Oggetti.First(o => o.name == "sfondo").transform;
        GameObject clessidra = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("clessidra"));
        Quaternion giro = sfondo.rotation, giroClessidra = clessidra.transform.rotation;
        Texture quadro = sfondo.renderer.material.mainTexture;
        Vector2 tessera = sfondo.renderer.material.offset["_MainTex"];
        // Background and a freshly made hourglass are sampled, then a quarter second of frames
        // must change rotations, the texture object and its offset.
        b.Attendi(0.25f);
        Assert.NotEqual(giro, sfondo.rotation);
        Assert.NotEqual(giroClessidra, clessidra.transform.rotation);
        Assert.NotSame(quadro, sfondo.renderer.material.mainTexture);
        Assert.NotEqual(tessera, sfondo.renderer.material.offset["_MainTex"]);
    }
}
