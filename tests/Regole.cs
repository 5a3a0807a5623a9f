/*
 * Checks how records get their type, which files the explorer plays, how RSS and Atom feeds become
 * entries, and that a short feed record is dropped. Each test writes files or a source list into
 * the folder passed to the setup callback. It then selects entries by title, waits where loading
 * is involved, and asserts on the listed titles and each entry's fields.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules and branches the program rests on.</summary>
public class Regole
{
    [Fact]
    public void TipoDelRecord_OgniNomeEIlRipiego()
    {
        // Each record's title equals its type word, so looking an entry up by name gives the type
        // that word produced. Both altro and the uppercase LISTA end up as LANCIA, so the type
        // words are matched case-sensitively.
        string[] nomi = { "link", "lancia", "tv", "lista", "sorgente", "risorsa", "explorer", "main_menu", "altro", "LISTA" };
        // Records separate their four fields with #:# and end with #;#; for example, lista becomes
        // lista#:#i#:#u#:#lista#;#.
        Banco b = new Banco(prima: Lavori.Liste("LISTA_SORGENTI_FILM", string.Concat(nomi.Select(n => n + "#:#i#:#u#:#" + n + "#;#"))));
        b.Scegli("Film");
        Assert.Equal(new[] { Modulo.TIPO.LANCIA, Modulo.TIPO.LANCIA, Modulo.TIPO.LANCIA, Modulo.TIPO.LISTA, Modulo.TIPO.SELEZIONE_SORGENTE,
            Modulo.TIPO.SELEZIONE_SORGENTE, Modulo.TIPO.EXPLORER, Modulo.TIPO.MAIN_MENU, Modulo.TIPO.LANCIA, Modulo.TIPO.LANCIA },
            nomi.Select(n => b.Voce(n)._tipo));
    }

    [Fact]
    public void Media_SoloLEstensioneEsatta_InOgniCaso()
    {
        Banco b = new Banco(prima: c =>
        {
            File.WriteAllText(Path.Combine(c, "b.mp4.txt"), "x");
            File.WriteAllText(Path.Combine(c, "A.MKV"), "x");
        });
        b.Scegli("Esplora");
        // The name ends in .txt, so the address must stay null after the wait; the .mp4 inside the
        // name does not count.
        b.Scegli("b.mp4.txt");
        b.Attendi(2.5f);
        Assert.Null(AttivitaConsole.Corrente.Indirizzo);
        b.Scegli("A.MKV");
        b.Attendi(2.5f);
        // The uppercase .MKV is accepted, and the address is the full path inside the test folder.
        Assert.Equal(Path.Combine(b.Cartella, "A.MKV"), AttivitaConsole.Corrente.Indirizzo);
    }

    [Fact]
    public void VociDelFeed_RssEAtom()
    {
        Banco b = new Banco(prima: c =>
        {
            // Uno has a media thumbnail and Due an img tag inside CDATA. Tre's description has no
            // image, Cinque's holds only a bare address, and Quattro has no link at all.
            File.WriteAllText(Path.Combine(c, "rss.xml"), "<?xml version=\"1.0\"?><rss xmlns:media=\"http://search.yahoo.com/mrss/\"><channel><title>Canale</title>"
                + "<item><title>Uno</title><link>http://127.0.0.1:9/1.mp4</link><media:thumbnail url=\"http://127.0.0.1:9/1.jpg\"/></item>"
                + "<item><title>Due</title><link>http://127.0.0.1:9/2.mp4</link><description><![CDATA[<img src=\"http://127.0.0.1:9/2.jpg\">]]></description>\n</item>"
                + "<item><title>Tre</title><link>http://127.0.0.1:9/3.mp4</link><description>solo testo</description>\n</item>"
                + "<item><title>Quattro</title></item>"
                + "<item><title>Cinque</title><link>http://127.0.0.1:9/5.mp4</link><description>vedi http://127.0.0.1:9/</description></item></channel></rss>");
            // Atom entries carry the link in an href attribute and the thumbnail inside
            // media:group; Sei's group is empty.
            File.WriteAllText(Path.Combine(c, "atom.xml"), "<?xml version=\"1.0\"?><feed xmlns=\"http://www.w3.org/2005/Atom\" xmlns:media=\"http://search.yahoo.com/mrss/\">"
                + "<entry><title>Cinque</title><link rel=\"alternate\" type=\"text/html\" href=\"http://127.0.0.1:9/5.mp4\"/>"
                + "<media:group><media:thumbnail url=\"http://127.0.0.1:9/5.jpg\"/></media:group></entry>"
                + "<entry><title>Sei</title><link rel=\"alternate\" href=\"http://127.0.0.1:9/6.mp4\"/><media:group></media:group></entry></feed>");
            Lavori.Liste("LISTA_SORGENTI_FILM", "RSS#:#i#:#file://" + Path.Combine(c, "rss.xml") + "#:#lista#;#Atom#:#i#:#file://" + Path.Combine(c, "atom.xml") + "#:#lista#;#")(c);
        });
        b.Scegli("Film");
        b.Scegli("RSS");
        b.Attendi(0.2f);
        // Quattro is still listed, so a missing link does not drop an item.
        Assert.Equal(new[] { "Uno", "Due", "Tre", "Quattro", "Cinque" }, b.Voci);
        Assert.Equal(new[] { "http://127.0.0.1:9/1.mp4", "http://127.0.0.1:9/2.mp4", "http://127.0.0.1:9/3.mp4" }, b.Voci.Take(3).Select(v => b.Voce(v).URL));
        // Items with no thumbnail and no img tag get trovami as their icon, even when the
        // description contains an address.
        Assert.Equal(new[] { "http://127.0.0.1:9/1.jpg", "http://127.0.0.1:9/2.jpg", "trovami", "trovami", "trovami" }, b.Voci.Select(v => b.Voce(v).ICONA));
        Assert.All(b.Voci, v => Assert.Equal(Modulo.TIPO.LANCIA, b.Voce(v)._tipo));
        // Backspace goes back to the source list so that Atom can be chosen next.
        b.Premi(KeyCode.Backspace);
        b.Scegli("Atom");
        b.Attendi(0.2f);
        Modulo cinque = b.Voce("Cinque");
        Assert.Equal(new[] { "http://127.0.0.1:9/5.mp4", "http://127.0.0.1:9/5.jpg" }, new[] { cinque.URL, cinque.ICONA });
        // An empty media:group does not stop Sei's link from being read.
        Assert.Equal("http://127.0.0.1:9/6.mp4", b.Voce("Sei").URL);
    }

    [Fact]
    public void RecordDelFeed_QuelloCortoSaltato()
    {
        Banco b = new Banco(prima: c =>
        {
            // The middle record has only two fields and must be skipped.
            File.WriteAllText(Path.Combine(c, "lista.txt"), "A#:#i#:#file:///a.mp4#:#lancia#;#corto#:#i#;#B#:#i#:#file:///b.mp4#:#lancia#;#");
            Lavori.Liste("LISTA_SORGENTI_FILM", "Registro#:#i#:#file://" + Path.Combine(c, "lista.txt") + "#:#lista#;#")(c);
        });
        b.Scegli("Film");
        b.Scegli("Registro");
        b.Attendi(0.2f);
        Assert.Equal(new[] { "A", "B" }, b.Voci);
        // B keeps its own address, so skipping the short record did not shift fields between
        // records.
        Assert.Equal("file:///b.mp4", b.Voce("B").URL);
    }
}
