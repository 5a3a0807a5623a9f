/*
 * Static state shared across components: pause and readiness flags, the shop component, lists of
 * created materials and owned licenses, and default source lists that getDefaultListaSorgenti
 * writes to PlayerPrefs.
 */
using UnityEngine;
using System.Collections;


public class glo {
    public enum STORES {PLAY,OUYA};
    public static int minuti = 15;
    public static bool pausa = false;
    public static bool isAttivo = false;
    public static bool isReady = false;   
    public static bool isDemo = false;
    /// <summary>
    /// Materials created by Modulo.getCache are added here.
    /// </summary>
    public static ArrayList MAT = new ArrayList();
    public static ArrayList NAVIGATOR = new ArrayList();
    /// <summary>
    /// Product ids added by negozio.RegistraAcquisto, which also removes the "senza_licenza" entry.
    /// </summary>
    public static ArrayList LICENZE = new ArrayList();
    
    /// <summary>
    /// Set by negozio.Awake.
    /// </summary>
    public static negozio NEGOZIO;

    /// <summary>
    /// Entries end with "#;#" and fields are split by "#:#": label, icon URL, source URL and a kind
    /// such as lista or sorgente.
    /// </summary>
    private static string Default_ListaSorgenti_Musica = "You Tube#:#http://files.softicons.com/download/system-icons/windows-8-metro-icons-by-dakirby309/png/512x512/Internet%20Shortcuts%20&%20Manufacturers/YouTube.png#:#http://gdata.youtube.com/feeds/api/videos?q=Electro%20House#:#lista#;#Seeker MP3#:#http://icondatabase.net/sites/default/files/icons/senary-system-21319/senary-system-music-mp3-icon-21423.png#:#http://search.example/search.php?e=1&q=#:#lista#;#";
    private static string Default_ListaSorgenti_Film = "RSS FROM You Tube#:#http://files.softicons.com/download/system-icons/windows-8-metro-icons-by-dakirby309/png/512x512/Internet%20Shortcuts%20&%20Manufacturers/YouTube.png#:#http://gdata.youtube.com/feeds/api/videos?q=film%20completo&lr=it&max-results=50#:#lista#;#";
    private static string Default_ListaSorgenti_tv = "TV Italiane#:#http://images.wikia.com/uncyclopedia/images/7/79/Italy-flag.jpg#:#http://www.tvlists.example/mtv.aspx#:#lista#;#International TV#:#http://www.sspa.it/wp-content/uploads/2011/10/international.jpg#:#http://www.tvlists.example/lingue.aspx#:#sorgente#;#";

    public static string STRINGA_DA_SALVARE = "";
    public static string STRINGA_PER_LA_RICERCA = "";

    public static STORES STORE = STORES.OUYA;
    
    public static string versione = "1.0.1";

    public static string mac = "";

    public static string mail = "fake@email.com";
        
    /// <summary>
    /// Each list answers to two key spellings. The default is stored in PlayerPrefs under the key
    /// exactly as passed and saved before it is returned, overwriting any stored list; an unknown
    /// name returns an empty string and writes nothing.
    /// </summary>
    public static string getDefaultListaSorgenti(string nome){
        
        if(nome=="listasorgentimusica" || nome == "LISTA_SORGENTI_MUSICA"){
            PlayerPrefs.SetString(nome,Default_ListaSorgenti_Musica);
            PlayerPrefs.Save();
            return Default_ListaSorgenti_Musica;
        }
        if(nome=="listasorgenti" || nome == "LISTA_SORGENTI_FILM"){
            PlayerPrefs.SetString(nome,Default_ListaSorgenti_Film);
            PlayerPrefs.Save();
            return Default_ListaSorgenti_Film;
        }
        if(nome=="listasorgentitv" || nome == "LISTA_SORGENTI_TV" ){
            PlayerPrefs.SetString(nome,Default_ListaSorgenti_tv);
            PlayerPrefs.Save();
            return Default_ListaSorgenti_tv;
        }

        return "";
        
    }
}
