/*
 * Runs a Unity main menu made of a horizontal carousel of 3D items (MENU) with IMGUI overlays on
 * top, chosen by VISTA_CORRENTE. Navigation is a stack in glo.NAVIGATOR. selezionato pushes a
 * navInfo built from the centred item's Modulo, Naviga acts on the top entry, and Back pops it and
 * calls Naviga again. Naviga rebuilds the carousel from prefabs, a folder listing, saved
 * PlayerPrefs text or a downloaded feed, or it starts playback. Each frame Update picks the view
 * from glo.isReady, glo.minuti and glo.isAttivo, refills lista (the control names that
 * selezione_gui indexes for keyboard and gamepad focus), then reads input in Controlli and lays
 * out items in Animazioni. Start pushes the root entry, builds the first menu and launches the
 * timer and CheckHaveMac coroutines; CheckHaveMac is what sets glo.isReady.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Xml;
using System;
using System.Collections.Generic;

/// <summary>
/// Awake fetches an mp3play component from the same GameObject and OnGUI reads it every call, so
/// that component must be present; the overlays also toggle a Blur component on Camera.main.
/// </summary>
public class MainMenu : MonoBehaviour {

    public float rot = 180f;
    /// <summary>
    /// Index into lista of the control that keyboard and gamepad focus should sit on; -1 means
    /// none, and the focus-sync blocks skip it.
    /// </summary>
    public int selezione_gui = -1;
    /// <summary>
    /// The four hint-icon rectangles are rebuilt in every OnGUI call, and Controlli hit-tests the
    /// pointer against them, so taps follow the last drawn layout.
    /// </summary>
    private Rect posizione_O = new Rect(Screen.width / 2 - 200, Screen.height - 80, 20, 20);
    private Rect posizione_U = new Rect(Screen.width / 2 - 100, Screen.height - 80, 20, 20);
    private Rect posizione_Y = new Rect(Screen.width / 2 + 30, Screen.height - 80, 20, 20);
    private Rect posizione_A = new Rect(Screen.width / 2 + 130, Screen.height - 80, 20, 20);
    /// <summary>
    /// Ordered control names for the current overlay. Naviga fills it for the info and add forms,
    /// and Update overwrites it every frame for the search box and the BUY view.
    /// </summary>
    private ArrayList lista = new ArrayList();
    /// <summary>
    /// Carousel index of the root menu at the moment an item was opened from it; Naviga restores it
    /// when the stack returns to MAIN_MENU.
    /// </summary>
    public int selezione_menu;

    /// <summary>
    /// Index into MENU of the item that Animazioni centres and selezionato opens.
    /// </summary>
    public int selezione;
    /// <summary>
    /// Horizontal distance in world units between neighbouring carousel slots.
    /// </summary>
    public float Spaziatura = 10f;

    public GameObject[] MenuItem;
    /// <summary>
    /// Serves as a running count while items are created, and as the loop index in Animazioni,
    /// which resets it to 0 every frame.
    /// </summary>
    private int contatore;
    /// <summary>
    /// Resources path of the prefab GeneraMenuRSS creates for each feed entry; Naviga replaces it
    /// with navInfo.modello when a source list opens.
    /// </summary>
    private string nome_modello = "tv";
    /// <summary>
    /// Current y of the search box. SchermataRicerca moves it one pixel per call toward
    /// DestYposRicerca, which OnGUI sets to 35 when the box is shown and -50 when it is hidden.
    /// </summary>
    public int YposRicerca;
    public int DestYposRicerca;
    private string label = "Main Menu";
    private GUIStyle gs = new GUIStyle();
    /// <summary>
    /// GameObjects currently in the carousel, in display order; pulisci destroys them all and
    /// empties the list.
    /// </summary>
    private ArrayList MENU = new ArrayList();
    /// <summary>
    /// Opacity of the full-screen black overlay. Start sets it to 5, and Animazioni removes 0.05
    /// per frame, so the screen stays fully covered for about 80 frames and is clear after about
    /// 100.
    /// </summary>
    private float alphaNero;
    private string titolo = string.Empty;
    private string icona = string.Empty;
    private string url = string.Empty;
    /// <summary>
    /// Type word stored as the fourth field of a saved source record; it is set from nmod in the
    /// add form or read from a .mod script.
    /// </summary>
    private string modulo = "lista";

    public Texture Fascio;
    public Texture Logo;
    public Texture IMGRicerca;
    public Texture RicercaSelezionato;
    public Texture IMGtitolo;
    public Texture IMGNero;
    public Texture IMGA;
    public Texture IMGO;
    public Texture IMGY;
    public Texture IMGU;
    public GUIStyle STILE_RICERCA;
    public GUIStyle STILE_BNT_RICERCA;
    /// <summary>
    /// Most recently opened on-screen keyboard. While it is active, its text is copied into the
    /// field that lista[selezione_gui] names.
    /// </summary>
    private TouchScreenKeyboard keyboard;
    private mp3play MP3CLASS;

    public Font font;

    /// <summary>
    /// Overlay that OnGUI draws over the carousel; NESSUNA means no overlay, and the carousel only
    /// moves in that state.
    /// </summary>
    public enum VISTE
    {
        NESSUNA,
        ADD_URL,
        RICERCA,
        INFO,
        BUY,
        WAIT
    }

    private string stringa_ricerca = string.Empty;

    public VISTE VISTA_CORRENTE = VISTE.NESSUNA;
    private GUIStyle s = new GUIStyle();

    public Texture AddTexture;
    /// <summary>
    /// Written by OnGUI from the search prefix and read by Update and Controlli, so those two see
    /// the previous OnGUI result.
    /// </summary>
    private bool showRicerca = false;

    /// <summary>
    /// Pointer x at the last swipe step; Controlli compares the current x against it.
    /// </summary>
    public float StartXpos;
    /// <summary>
    /// Selected module option in the add form, 0 to 2; Controlli puts any value outside that range
    /// back to 0.
    /// </summary>
    private int nmod = 0;
    private float posx;

    /// <summary>
    /// Caches the audio player and fixes the resolution. Only on the OUYA store build does it also
    /// add the OUYA SDK object and the negozio component that the purchase buttons and CheckHaveMac
    /// use.
    /// </summary>
    private void Awake()
    {
        MP3CLASS = GetComponent<mp3play>();
        // All GUI rectangles below are worked out from Screen.width and Screen.height, so they
        // follow this 800x480 size.
        Screen.SetResolution(800, 480, true);
        switch (glo.STORE)
        {

            case glo.STORES.OUYA:
                gameObject.AddComponent<OuyaGameObject>().DEVELOPER_ID = "YOUR_OUYA_DEVELOPER_ID";
                gameObject.AddComponent<negozio>();
                break;
        }
    }

    /// <summary>
    /// True from the start of a video until 0.5 s after MOCORE.PLAY; while it is set, Animazioni
    /// zooms the camera in and darkens the screen.
    /// </summary>
    private bool aniPlay = false;

    /// <summary>
    /// Runs a search without leaving a trace on the stack. It pushes an entry whose URL is the
    /// saved prefix plus the escaped text, lets Naviga act on it, then pops it again. For example,
    /// prefix "list?q=" and text "a b" give "list?q=a+b". The entry's TIPO is left at its default,
    /// and Naviga dispatches on that.
    /// </summary>
    void Ricerca()
    {
        glo.NAVIGATOR.Add(new navInfo() { URL = glo.STRINGA_PER_LA_RICERCA + WWW.EscapeURL(stringa_ricerca) });
        Naviga();
        // Naviga has only started its coroutines at this point, so popping here does not stop the
        // load.
        glo.NAVIGATOR.RemoveAt(glo.NAVIGATOR.Count - 1);
        // In the three-name list that Update builds while the search box shows, index 2 is
        // "nenti", which no control in this file carries, so focus leaves the text field.
        selezione_gui = 2;
    }

    //uses onGUI so it is not very efficiency just an example
    void OnGUI()
    {
        //CONTROLLO REWIND
        posizione_O = new Rect(Screen.width / 2 - 200, Screen.height - 80, 20, 20);
        // The position of the A hint depends on the screen centre, so it is recomputed like the
        // other three.
        posizione_U = new Rect(Screen.width / 2 - 100, Screen.height - 80, 20, 20);
        posizione_Y = new Rect(Screen.width / 2 + 30, Screen.height - 80, 20, 20);
        posizione_A = new Rect(Screen.width / 2 + 130, Screen.height - 80, 20, 20);

        // The back hint only appears when there is an entry above the root one, because Back never
        // pops the last entry.
        if (glo.NAVIGATOR.Count > 1)
        {
            GUI.DrawTexture(posizione_A, IMGA);
            GUI.Label(new Rect(Screen.width / 2 + 160, Screen.height - 80, 400, 50), "Indietro");
        }


        GUI.DrawTexture(new Rect(0, Screen.height - 50, Screen.width, 50), Fascio);
        GUI.DrawTexture(posizione_O, IMGO);
        GUI.Label(new Rect(Screen.width / 2 - 170, Screen.height - 80, 400, 50), "Seleziona");

        // The STOP hint matches the U key in Controlli, which only does something while mp3play is
        // playing.
        if (MP3CLASS.isPlay)
        {
            GUI.DrawTexture(posizione_U, IMGU);
            GUI.Label(new Rect(Screen.width / 2 - 70, Screen.height - 80, 400, 50), "STOP");
        }

        // label is the Modulo.LABEL of the centred item, which Animazioni writes each frame;
        // CaricaDati clears it while a list loads.
        GUI.Label(new Rect(Screen.width / 2 - 200, Screen.height - 50, 400, 50), label, gs);
        switch (VISTA_CORRENTE)
        {
            // The other overlays switch Blur on every call, so returning to NESSUNA is what
            // switches it off.
            case VISTE.NESSUNA:
                if (Camera.main.GetComponent<Blur>().enabled)
                {
                    Camera.main.GetComponent<Blur>().enabled = false;
                }
                break;
            case VISTE.ADD_URL:
                SchermataAddUrl();
                break;
            case VISTE.INFO:
                SchermataInfo();
                break;
            case VISTE.BUY:
                // Once activated, the view goes back to NESSUNA, but the BUY screen is still drawn
                // for this one call.
                if (glo.isAttivo)
                {
                    VISTA_CORRENTE = VISTE.NESSUNA;
                }
                SchermataBUY();
                break;
            case VISTE.WAIT:
                SchermataWait();
                break;
        }

        // The search box is offered only when the search prefix that Naviga took from a LISTA URL
        // contains "q=" or "s="; the MAIN_MENU, ADD and SELEZIONE_SORGENTE branches empty it.
        if ((glo.STRINGA_PER_LA_RICERCA != string.Empty && glo.STRINGA_PER_LA_RICERCA.Contains("q=")) || (glo.STRINGA_PER_LA_RICERCA != string.Empty && glo.STRINGA_PER_LA_RICERCA.Contains("s=")))
        {
            GUI.DrawTexture(posizione_Y, IMGY);
            GUI.Label(new Rect(Screen.width / 2 + 60, Screen.height - 80, 400, 50), "Ricerca");
            showRicerca = true;
            DestYposRicerca = 35;
        }
        else
        {
            showRicerca = false;
            DestYposRicerca = -50;
        }
        // Called even when hidden: the box then slides up to y -50, and the method also draws the
        // title bar and does focus sync.
        SchermataRicerca();
        // Drawn after the search box and title bar, so the status text and clock sit on top of
        // them.
        SchermataTools();



        // Drawn last so it covers every other control, with the previous GUI.color put back
        // afterwards so later GUI calls are not tinted.
        if (alphaNero != 0f)
        {
            Color color = GUI.color;
            GUI.color = new Color(color.r, color.g, color.b, alphaNero);
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), IMGNero);
            GUI.color = color;
        }
    }



    /// <summary>
    /// Shown by Update until glo.isReady is set; it also shows glo.mac, which stays empty until
    /// CheckHaveMac gets an id.
    /// </summary>
    private void SchermataWait()
    {
        Camera.main.GetComponent<Blur>().enabled = true;
        GUI.DrawTexture(new Rect(0, Screen.height - 50, Screen.width, 50), Fascio);
        GUI.Label(new Rect(Screen.width / 2 - 200, Screen.height - 50, 400, 50), "Attendere... " + glo.mac, gs);
    }

    /// <summary>
    /// The style s is set up again on every call. The top label shows the full title when
    /// activated, "DEMO" with the remaining minutes once ready, and "..." before that.
    /// </summary>
    private void SchermataTools()
    {
        s.normal.textColor = Color.white;
        s.fontStyle = FontStyle.Bold;
        s.alignment = TextAnchor.UpperRight;
        if (glo.isAttivo)
        {
            GUI.Label(new Rect(Screen.width / 2 - 50f, 10f, 100, 50), "Mega One Deluxe", s);
        }
        else if (glo.isReady)
        {
            GUI.Label(new Rect(Screen.width / 2 - 50f, 10f, 100, 50), "DEMO " + glo.minuti, s);
        }
        else
        {
            GUI.Label(new Rect(Screen.width / 2 - 50f, 10f, 100, 50), "...", s);
        }

        // Local time and date in the top-right corner, using the current culture's short formats.
        GUI.Label(new Rect(Screen.width - 150, 5f, 100, 50), System.DateTime.Now.ToShortTimeString() + '\n' + System.DateTime.Now.ToShortDateString(), s);
    }

    /// <summary>
    /// Draws the sliding search field and the title bar, and on OUYA moves IMGUI focus to the
    /// control that selezione_gui points at.
    /// </summary>
    private void SchermataRicerca()
    {

        // Moves one pixel per OnGUI call, and OnGUI runs for several events per frame. Going from
        // -50 to 35 therefore takes 85 calls, not 85 frames.
        if (YposRicerca < DestYposRicerca)
        {
            YposRicerca++;
        }
        if (YposRicerca > DestYposRicerca)
        {
            YposRicerca--;
        }

        // "testo" is the name given to the text field below, so focus changes which background is
        // drawn.
        if (GUI.GetNameOfFocusedControl().Equals("testo"))
        {
            GUI.DrawTexture(new Rect(Screen.width - 250, YposRicerca, 250, 50), RicercaSelezionato);
        }
        else
        {
            GUI.DrawTexture(new Rect(Screen.width - 250, YposRicerca, 250, 50), IMGRicerca);
            GUI.DrawTexture(new Rect(Screen.width - 243, YposRicerca + 10, 20, 20), IMGY);
        }

        // Runs before TextField so that the field shows the keyboard text in this same call.
        if (keyboard != null)
        {
            if (keyboard.active)
            {
                stringa_ricerca = keyboard.text;
            }
        }

        // These names are the strings that lista holds, which lets GetNameOfFocusedControl and
        // FocusControl reach these controls.
        GUI.SetNextControlName("testo");
        stringa_ricerca = GUI.TextField(new Rect(Screen.width - 220, YposRicerca + 13, 180, 20), stringa_ricerca, STILE_RICERCA);
        GUI.SetNextControlName("ricercabnt");
        if (GUI.Button(new Rect(Screen.width - 50, YposRicerca + 2, 38, 38), string.Empty, STILE_BNT_RICERCA))
        {
            Ricerca();
        }
        // Drawn after the search controls, so it overlaps the top of the box while the box is near
        // the top edge.
        GUI.DrawTexture(new Rect(0, 0, Screen.width, 40), IMGtitolo);

        // The bounds test skips the sync when selezione_gui is -1 or past the end after lista
        // shrank. FocusControl is only called when the focused name differs, and only on the OUYA
        // store.
        if (selezione_gui > -1 && selezione_gui < lista.Count && glo.STORE == glo.STORES.OUYA && !(lista[selezione_gui].ToString().Equals(GUI.GetNameOfFocusedControl())))
        {
            GUI.FocusControl(lista[selezione_gui].ToString());
        }
    }

    /// <summary>
    /// Form for adding a source record. The fields are kept between openings and are emptied only
    /// when AggiungiAllaSorgente saves.
    /// </summary>
    private void SchermataAddUrl()
    {
        Camera.main.GetComponent<Blur>().enabled = true;
        GUI.DrawTexture(new Rect(0, Screen.height / 2 - 150, Screen.width, 300), Fascio);

        GUI.DrawTexture(new Rect(50, Screen.height / 2 - 75, 150, 150), AddTexture);
        GUILayout.BeginArea(
           new Rect(
               Screen.width / 2 - 200f,
               Screen.height / 2 - 150f,
               400,
               300));
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        // glo.STRINGA_DA_SALVARE is the PlayerPrefs key the record goes to; underscores are shown
        // as spaces, for example "LISTA_SORGENTI_TV" as "LISTA SORGENTI TV".
        GUILayout.Label("Aggiunta di una sorgente" + '\n' + '\n' + "TIPI: MOD, RSS" + '\n' +"DESTINAZIONE: " + glo.STRINGA_DA_SALVARE.Replace("_", " "));
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.Label("Titolo");
        GUI.SetNextControlName("titolo");
        titolo = GUILayout.TextField(titolo);
        GUILayout.Label("URL Icona");
        GUI.SetNextControlName("urlicona");
        icona = GUILayout.TextField(icona);
        GUILayout.Label("URL Dati");
        GUI.SetNextControlName("urldati");
        url = GUILayout.TextField(url);
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();

        // The toggles only display nmod, and their return values are ignored. nmod is changed by
        // left/right or a swipe through avanti and indietro, and this switch maps it to the saved
        // type word.
        switch (nmod)
        {
            case 0:
                modulo = "lista";
                GUILayout.Toggle(true, "LISTA");
                GUILayout.Toggle(false, "RISORSA");
                GUILayout.Toggle(false, "LINK DIRETTO");
                break;
            case 1:
                modulo = "risorsa";
                GUILayout.Toggle(false, "LISTA");
                GUILayout.Toggle(true, "RISORSA");
                GUILayout.Toggle(false, "LINK DIRETTO");
                break;
            case 2:
                modulo = "link";
                GUILayout.Toggle(false, "LISTA");
                GUILayout.Toggle(false, "RISORSA");
                GUILayout.Toggle(true, "LINK DIRETTO");
                break;
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();

        GUI.SetNextControlName("annulla");
        // Cancel only changes the view; the typed text stays for the next time the form opens.
        if (GUILayout.Button("ANNULLA"))
        {
            VISTA_CORRENTE = VISTE.NESSUNA;
        }
        GUI.SetNextControlName("salva");
        // Back runs even when AggiungiAllaSorgente returns early on an empty field.
        if (GUILayout.Button("SALVA"))
        {
            // Saves only when all three fields are non-empty.
            AggiungiAllaSorgente();
            Back();

        }
        GUILayout.EndHorizontal();
        GUILayout.FlexibleSpace();

        GUILayout.EndArea();

        // Same focus sync as in SchermataRicerca, using the five names that Naviga put in lista
        // for this form.
        if (selezione_gui > -1 && selezione_gui < lista.Count && glo.STORE == glo.STORES.OUYA && !(lista[selezione_gui].ToString().Equals(GUI.GetNameOfFocusedControl())))
        {
            GUI.FocusControl(lista[selezione_gui].ToString());
        }
    }

    /// <summary>
    /// Info overlay. Its buttons are drawn in the same order as the names Naviga puts in lista for
    /// SHOW_INFO, so the gamepad index and the buttons line up.
    /// </summary>
    private void SchermataInfo()
    {
        Camera.main.GetComponent<Blur>().enabled = true;
        GUI.DrawTexture(new Rect(0, Screen.height / 2 - 150, Screen.width, 300), Fascio);

        GUI.DrawTexture(new Rect(50, Screen.height / 2 - 75, 100, 100), Logo);
        GUILayout.BeginArea(
           new Rect(
               Screen.width / 2 - 200f,
               Screen.height / 2 - 150f,
               400,
               300));

        GUILayout.FlexibleSpace();
        GUILayout.Label("Mega One Deluxe");
        GUILayout.FlexibleSpace();
        GUILayout.Label("VERSIONE: " + glo.versione);
        GUILayout.FlexibleSpace();
        GUILayout.Label("Mail: " + glo.mail);
        GUILayout.FlexibleSpace();
        GUILayout.Label("MAC/USER ID: " + glo.mac);
        GUILayout.FlexibleSpace();

        // glo.pausa picks between a waiting label and the ready label.
        if (glo.pausa)
        {
            GUILayout.Label("Licenze: Attendere...");
        }
        else
        {
            GUILayout.Label("Pronto ");
        }

        GUILayout.FlexibleSpace();
        GUI.SetNextControlName("aggiorna");
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("Aggiorna (Update)"))
        {
            MOCORE.getInfo();
        }

         // The buy button is drawn only while not activated, matching the "fortune:-)" name Naviga
         // adds under the same test.
         if (!glo.isAttivo)
        {
            GUI.SetNextControlName("fortune:-)");
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Acquista (BUY)"))
            {
                if (glo.STORE == glo.STORES.OUYA)
                {
                    // Purchases are only started for the OUYA store; on other stores the button
                    // does nothing.
                    glo.NEGOZIO.LanciaAcquistoOUYA("mega_one_deluxe_ouya");
                }

            }
        }


        GUI.SetNextControlName("reset");
        if (GUILayout.Button("Reset Configurazione"))
        {
            // Empties the three saved source lists and closes this overlay.
            Reset();
        }
        GUILayout.FlexibleSpace();
        GUI.SetNextControlName("termini");
        if (GUILayout.Button("Termini e condizioni generali"))
        {
            Application.OpenURL("http://www.talsatro.example/contratto_software.htm");
        }
        GUILayout.FlexibleSpace();
        GUI.SetNextControlName("privacy");
        if (GUILayout.Button("Privacy"))
        {
            Application.OpenURL("http://www.talsatro.example/sito/privacy.aspx");
        }
        GUILayout.FlexibleSpace();
        GUI.SetNextControlName("dmca");
        if (GUILayout.Button("DMCA"))
        {
            Application.OpenURL("http://www.talsatro.example/dmca.html");
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();

        // Focus sync as in the other overlays.
        if (selezione_gui > -1 && selezione_gui < lista.Count && glo.STORE == glo.STORES.OUYA && !(lista[selezione_gui].ToString().Equals(GUI.GetNameOfFocusedControl())))
        {
            GUI.FocusControl(lista[selezione_gui].ToString());
        }

    }

    /// <summary>
    /// Shown when demo time has run out and the app is not activated. While glo.pausa is set, the
    /// three buttons are replaced by a waiting label.
    /// </summary>
    private void SchermataBUY()
    {
        Camera.main.GetComponent<Blur>().enabled = true;
        GUI.DrawTexture(new Rect(0, Screen.height / 2 - 150, Screen.width, 300), Fascio);

        GUI.DrawTexture(new Rect(50, Screen.height / 2 - 75, 100, 100), Logo);
        GUILayout.BeginArea(
           new Rect(
               Screen.width / 2 - 200f,
               Screen.height / 2 - 150f,
               400,
               300));

        GUILayout.FlexibleSpace();
        GUILayout.Label("Mega One Deluxe Demo Terminata");
        GUILayout.FlexibleSpace();
        GUILayout.Label("Hei ! ci dispiace ma la Demo è terminata!" + '\n' + "Quindi se ti piace questa app si prega di procedere con l'acquisto o di chiudere l'applicazione.");
        GUILayout.FlexibleSpace();
        GUILayout.Label("Hei! we are sorry but the demo is finished!" + '\n' + "So if you like this app please proceed with your purchase or close the application.");


        GUILayout.FlexibleSpace();
        GUILayout.FlexibleSpace();
        // The button names here are the three that Update puts in lista while the view is BUY.
        if (!glo.pausa)
        {
            GUI.SetNextControlName("aggiorna");
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Aggiorna (Update) STATUS"))
            {
                MOCORE.getInfo();
            }
            GUI.SetNextControlName("quit");
            if (GUILayout.Button("ESCI (Quit)"))
            {
                Application.Quit();
            }
            GUILayout.FlexibleSpace();
            GUI.SetNextControlName("Fortune;-)");
            if (GUILayout.Button("Acquista (BUY)"))
            {
                if (glo.STORE == glo.STORES.OUYA)
                {
                    glo.NEGOZIO.LanciaAcquistoOUYA("mega_one_deluxe_ouya");
                }
            }
        }
        else
        {
            GUILayout.Label("ATTENDERE...");
            GUILayout.FlexibleSpace();
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();

        // Moves focus to the BUY control that selezione_gui points at, on OUYA only.
        if (selezione_gui > -1 && glo.STORE == glo.STORES.OUYA && !(lista[selezione_gui].ToString().Equals(GUI.GetNameOfFocusedControl())))
        {
            GUI.FocusControl(lista[selezione_gui].ToString());
        }
    }
    /// <summary>
    /// Counts demo time. Before glo.isReady it only re-arms itself every second; once ready it
    /// calls MOCORE.Minuti, waits a second and re-arms while not activated. Each step starts a new
    /// coroutine instead of looping.
    /// </summary>
    IEnumerator timer()
    {
        // Once glo.isAttivo is true, no new timer is started and the chain ends.
        if (glo.isReady)
        {
            MOCORE.Minuti();
            yield return new WaitForSeconds(1);
            if (!glo.isAttivo)
            {
                // Starting a fresh coroutine keeps the chain going after this one finishes.
                StartCoroutine(timer());
            }
        }
        else
        {
            yield return new WaitForSeconds(1);
            StartCoroutine(timer());
        }
    }

    /// <summary>
    /// Waits one second, then checks for a device or user id in glo.mac and retries every second
    /// until one arrives; MOCORE.getInfo runs only after an id is present.
    /// </summary>
    IEnumerator CheckHaveMac()
    {
        yield return new WaitForSeconds(1);
        // The store picks how the id is requested; stores other than OUYA and PLAY mark the app
        // ready without an id.
        if (glo.mac == string.Empty || glo.mac == null)
        {
            switch (glo.STORE)
            {
                case glo.STORES.OUYA:
                    glo.NEGOZIO.RegEvent();
                    OuyaSDK.OuyaJava.JavaFetchGamerUUID();//fetch player UUID
                    StartCoroutine(CheckHaveMac());
                    break;
                case glo.STORES.PLAY:
                    MOCORE.getMac();
                    StartCoroutine(CheckHaveMac());
                    break;
                // Without this branch, Update would keep the WAIT view forever on other stores.
                default:
                    glo.isReady = true;
                    break;
            }


        }
        else
        {
            // settaggio parametri e partenza
            MOCORE.getInfo();
            // Setting this releases the WAIT view in Update and starts the minute counting in
            // timer.
            glo.isReady = true;
        }
    }
    /// <summary>
    /// Start runs a one-time reset, sets up the label style, pushes the root stack entry, builds
    /// the root carousel, loads the demo minutes and starts both coroutines.
    /// </summary>
    void Start()
    {

        // A stored "ver" below 1, including the missing-key default of 0, clears the saved sources
        // once and then records 1 so the reset does not happen again.
        int version = PlayerPrefs.GetInt("ver", 0); //0 default
        if (version < 1)
        {
            Debug.Log("***RESET***");
            PlayerPrefs.SetInt("ver", 1);
            Reset();
        }

        // A value above 1 keeps the overlay opaque for its first frames before it fades out.
        alphaNero = 5f;
        gs.fontSize = 15;
        gs.normal.textColor = Color.white;
        gs.font = font;
        gs.alignment = TextAnchor.MiddleCenter;

        // WaitForSeconds in timer, CheckHaveMac and StartPlay depends on timeScale, so it is set
        // back to 1 here.
        Time.timeScale = 1;
        // This root entry stays at the bottom of the stack, because Back only pops while more than
        // one entry exists.
        glo.NAVIGATOR.Add(new navInfo() { TIPO = Modulo.TIPO.MAIN_MENU });
        CreaMenu();
        // The default is 15 minutes, and stored values above 30 become 0. A stored 45 therefore
        // makes Update switch to BUY as soon as the app is ready and not activated.
        glo.minuti = PlayerPrefs.GetInt("minuti", 15);

        if (glo.minuti > 30)
        {
            glo.minuti = 0;
        }

        // Both coroutines poll once a second on their own, so they can start in either order.
        StartCoroutine(timer());

        StartCoroutine(CheckHaveMac());
    }

    /// <summary>
    /// Clears the three saved source lists stored under fixed PlayerPrefs keys and closes any
    /// overlay.
    /// </summary>
    void Reset()
    {
        PlayerPrefs.SetString("LISTA_SORGENTI_FILM", string.Empty);
        PlayerPrefs.SetString("LISTA_SORGENTI_TV", string.Empty);
        PlayerPrefs.SetString("LISTA_SORGENTI_MUSICA", string.Empty);
        PlayerPrefs.Save();
        VISTA_CORRENTE = VISTE.NESSUNA;
    }
    /// <summary>
    /// Frees the materials collected in glo.MAT, then, unless MOCORE reports playback, pops the top
    /// entry and rebuilds the view for the new top. With only the root entry left it does nothing
    /// else.
    /// </summary>
    public void Back()
    {
        // Materials are released even when the return below skips navigation.
        foreach (Material m in glo.MAT)
        {
            DestroyImmediate(m);
        }
        glo.MAT.Clear();
        // While MOCORE is playing, the stack stays as it is; the back key in Controlli stops
        // playback at the root instead.
        if (MOCORE.isPlay())
        {
            return;
        }
        // The root entry is never popped, so Naviga always has an entry to read.
        if (glo.NAVIGATOR.Count > 1)
        {
            glo.NAVIGATOR.RemoveAt(glo.NAVIGATOR.Count - 1);
            Naviga();
        }

    }
    /// <summary>
    /// Acts on the top stack entry by its TIPO. Overlay entries (SHOW_INFO, ADD) and media entries
    /// (LANCIA, LANCIA_FILE audio or video) pop themselves off the stack, so a later Back lands on
    /// the list that was under them.
    /// </summary>
    public void Naviga()
    {
        navInfo currentNav = (navInfo)glo.NAVIGATOR[glo.NAVIGATOR.Count - 1];

        // Opens the info overlay over the current carousel, which stays as it is.
        if (currentNav.TIPO == Modulo.TIPO.SHOW_INFO)
        {
            selezione_gui = -1;
            lista.Clear();
            lista.Add("aggiorna");
            if (!glo.isAttivo)
            {
                lista.Add("fortune:-)");
            }
            lista.Add("reset");
            lista.Add("termini");
            lista.Add("privacy");
            lista.Add("dmca");
            MOCORE.getInfo();
            VISTA_CORRENTE = VISTE.INFO;
            // The entry is popped at once, so closing the overlay needs no stack change.
            glo.NAVIGATOR.RemoveAt(glo.NAVIGATOR.Count - 1);
        }

        // Builds a carousel from a local folder: subfolders first as EXPLORER items, then files as
        // LANCIA_FILE items.
        if (currentNav.TIPO == Modulo.TIPO.EXPLORER)
        {
            selezione = 0;
            pulisci();
            DirectoryInfo dir = new DirectoryInfo(currentNav.URL);

            // Folders named "megaonecache" are left out of the listing.
            foreach (DirectoryInfo subdir in dir.GetDirectories())
            {
                //STO HACKERANDO LA CARTELLA CACHE PER UNITY MEDIA WEB PLAYER
                if (subdir.Name != "megaonecache")
                {
                    GameObject g = (GameObject)Instantiate(Resources.Load("file"));
                    Modulo md = g.GetComponent<Modulo>();
                    g.transform.FindChild("Plane").renderer.material.mainTexture = (Texture)Instantiate(Resources.Load("icone/cartella"));
                    md.name = subdir.Name;
                    md.LABEL = md.name;
                    md.URL = subdir.FullName;
                    md._tipo = Modulo.TIPO.EXPLORER;
                    MENU.Add(g);
                }
            }

            foreach (FileInfo file in dir.GetFiles())
            {
                GameObject g = (GameObject)Instantiate(Resources.Load("file"));
                Modulo md = g.GetComponent<Modulo>();

                try
                {
                    // The icon resource is picked by lower-cased extension, for example
                    // "Movie.MKV" looks up "icone/mkv".
                    g.transform.FindChild("Plane").renderer.material.mainTexture = (Texture)Instantiate(Resources.Load("icone/" + file.Extension.ToLower().Replace(".", string.Empty)));
                }
                catch
                {
                    // A missing resource makes Instantiate throw on the null result, and that is
                    // caught here so the file gets the blank icon.
                    g.transform.FindChild("Plane").renderer.material.mainTexture = (Texture)Instantiate(Resources.Load("icone/blank"));
                }

                md.name = file.Name;
                md.LABEL = md.name;
                md.URL = file.FullName;
                // LANCIA_FILE items are later opened through isMedia and the .mod check.
                md._tipo = Modulo.TIPO.LANCIA_FILE;

                MENU.Add(g);
            }

        }

        // Opens the add form. The entry's URL, which the plus item copied from its source list,
        // becomes the PlayerPrefs key that AggiungiAllaSorgente writes to.
        if (currentNav.TIPO == Modulo.TIPO.ADD)
        {
            selezione_gui = -1;
            lista.Clear();
            lista.Add("titolo");
            lista.Add("urlicona");
            lista.Add("urldati");
            lista.Add("annulla");
            lista.Add("salva");
            glo.STRINGA_PER_LA_RICERCA = string.Empty;
            glo.STRINGA_DA_SALVARE = currentNav.URL;
            VISTA_CORRENTE = VISTE.ADD_URL;
            // The entry is popped at once, like SHOW_INFO, so the source list stays on top of the
            // stack.
            glo.NAVIGATOR.RemoveAt(glo.NAVIGATOR.Count - 1);

        }

        // Back at the root the search is turned off, the remembered index is restored and the root
        // items are rebuilt.
        if (currentNav.TIPO == Modulo.TIPO.MAIN_MENU)
        {
            glo.STRINGA_PER_LA_RICERCA = string.Empty;
            selezione = selezione_menu;
            CreaMenu();
        }
        // Downloads a list. The hourglass item is shown until CaricaDati clears the carousel and
        // fills it from the response.
        if (currentNav.TIPO == Modulo.TIPO.LISTA)
        {
            pulisci();
            selezione = 0;
            selezione_gui = 2;
            // Index 0 is the hourglass, so this item is what selezione points at while loading.
            MENU.Add((GameObject)Instantiate(Resources.Load("clessidra")));

            // Keeps the URL up to and including the search key as the prefix for Ricerca, for
            // example "feed?q=cats&n=1" gives "feed?q=".
            if (currentNav.URL.Contains("q="))
            {
                glo.STRINGA_PER_LA_RICERCA = currentNav.URL.Substring(0, currentNav.URL.IndexOf("q=") + 2); // PULISCO IL CONTENUTO DI Q PER OTTENERE LA CHIAVE DI RICERCA
            }
            // When both keys occur, this test runs second, so the "s=" prefix is the one kept.
            if (currentNav.URL.Contains("s="))
            {
                glo.STRINGA_PER_LA_RICERCA = currentNav.URL.Substring(0, currentNav.URL.IndexOf("s=") + 2); // PULISCO IL CONTENUTO DI Q PER OTTENERE LA CHIAVE DI RICERCA
            }
            StartCoroutine(CaricaDati(currentNav.URL));
        }
        if (currentNav.TIPO == Modulo.TIPO.SELEZIONE_SORGENTE)
        {
            glo.STRINGA_PER_LA_RICERCA = string.Empty;
            nome_modello = currentNav.modello; // se è una lista imposto un modello

            pulisci();
            selezione = 0;
            selezione_gui = 2;
            // An empty or missing saved value falls back to the default list that glo gives for
            // that key.
            if (!currentNav.URL.Contains("http://"))
            {
                string dati = CaricaDatiSalvati(currentNav.URL);
                
                if (dati == null || dati == string.Empty)
                {
                    dati = glo.getDefaultListaSorgenti(currentNav.URL);
                }
                // StartCoroutine runs GeneraMenu at once up to its first yield. For saved
                // delimited text, its items are therefore added before the plus item below, which
                // ends up last.
                StartCoroutine(GeneraMenu(dati));
            }
            if (currentNav.URL.Contains("http://"))
            {
                StartCoroutine(CaricaDati(currentNav.URL));
            }

            // The plus item carries this list's key, so choosing it opens the add form aimed at
            // this list.
            GameObject add = (GameObject)Instantiate(Resources.Load("plus"));
            add.transform.Rotate(Vector3.up, 60f);
            add.GetComponent<Modulo>()._tipo = Modulo.TIPO.ADD;
            add.GetComponent<Modulo>().URL = currentNav.URL;
            MENU.Add(add);
            contatore++;

        }
        // Plays a remote or listed item. The URL is checked by substring, not by extension, to
        // pick the audio player or the main player.
        if (currentNav.TIPO == Modulo.TIPO.LANCIA)
        {
            selezione_gui = 2;
            if (currentNav.URL.ToLower().Contains(".mp3") || currentNav.URL.ToLower().Contains(".wma") || currentNav.URL.ToLower().Contains(".wav"))
            {
                glo.NAVIGATOR.RemoveAt(glo.NAVIGATOR.Count - 1);
                // lancio il player di unity perchè mythtv ha problemi con l'mp3 ed è sia più veloce che affidabile
                GetComponent<mp3play>().StartMp3(currentNav.URL.Contains("http://") ? currentNav.URL : "file://" + currentNav.URL);
            }
            else
            {
                // Video stops any audio, starts the zoom and fade, and hands the URL to MOCORE
                // after StartPlay's two-second delay.
                MP3CLASS.Stop();
                aniPlay = true;
                glo.NAVIGATOR.RemoveAt(glo.NAVIGATOR.Count - 1);
                StartCoroutine(StartPlay(currentNav.URL));
            }

        }
        // Opens a local file: media files are played as in LANCIA, and .mod files are run as
        // configuration scripts. Other files do nothing.
        if (currentNav.TIPO == Modulo.TIPO.LANCIA_FILE)
        {
            // isMedia checks the exact extension; the audio split below still uses a substring
            // test.
            if (isMedia(currentNav.URL))
            {
                if (currentNav.URL.ToLower().Contains(".mp3") || currentNav.URL.ToLower().Contains(".wma") || currentNav.URL.ToLower().Contains(".wav"))
                {
                    glo.NAVIGATOR.RemoveAt(glo.NAVIGATOR.Count - 1);
                    // lancio il player di unity perchè mythtv ha problemi con l'mp3 ed è sia più veloce che affidabile
                    GetComponent<mp3play>().StartMp3("file://" + currentNav.URL);
                }
                else
                {
                    MP3CLASS.Stop();
                    aniPlay = true;
                    glo.NAVIGATOR.RemoveAt(glo.NAVIGATOR.Count - 1);
                    StartCoroutine(StartPlay(currentNav.URL));
                }
            }
            // ".mod" is not in the media list, so this branch and the one above never both run for
            // the same file.
            if (currentNav.URL.ToLower().Contains(".mod"))
            {
                CaricaConfigurazione(currentNav.URL);
            }
        }
    }

    /// <summary>
    /// Runs a line-based script. Each command line has its spaces removed and is compared without
    /// case, and its arguments are the raw lines that follow. For example "add-url:" is followed by
    /// destination key, title, icon URL, data URL and type word. Commands run in file order, so
    /// "selezione:" then "apri:" opens the item at that index.
    /// </summary>
    private void CaricaConfigurazione(string path)
    {
        string[] righe = System.IO.File.ReadAllLines(path);
        for (int i = 0; i < righe.Length; i++)
        {
            // Only the command line loses its spaces; argument lines are used unchanged.
            string riga = righe[i].Replace(" ", string.Empty);
            if (riga.ToLower() == "reset:")
            {
                Reset();
            }
            if (riga.ToLower() == "back:")
            {
                Back();
            }
            // int.Parse throws on a non-number, and reading past the last line throws too, which
            // stops the rest of the script.
            if (riga.ToLower() == "selezione:")
            {
                selezione = int.Parse(righe[i + 1]);
            }
            if (riga.ToLower() == "apri:")
            {
                selezionato();
            }
            if (riga.ToLower() == "clear:")
            {
                PlayerPrefs.SetString(righe[i + 1], string.Empty);
                PlayerPrefs.Save();
            }
            // These assignments fill the same fields the add form uses, so AggiungiAllaSorgente
            // runs its empty-field checks and saves the record in the same format.
            if (riga.ToLower() == "add-url:")
            {
                titolo = righe[i + 2];
                icona = righe[i + 3];
                url = righe[i + 4];
                modulo = righe[i + 5];
                glo.STRINGA_DA_SALVARE = righe[i + 1];
                AggiungiAllaSorgente();
            }
        }
    }

    /// <summary>
    /// Compares the path's extension, ignoring case, with a fixed list; "clip.MP4" matches ".mp4",
    /// and a name with no dot has an empty extension and returns false.
    /// </summary>
    private bool isMedia(string p)
    {
        string[] mediaType = new string[] { ".mp3", ".wav", ".mp4", ".m4v", ".wmv", ".wma", ".avi", ".mov", ".3gp", ".vob", ".mpeg", ".mpeg2", ".m3u8", ".mkv", ".flv", ".webm" };
        FileInfo f = new FileInfo(p);

        foreach (string t in mediaType)
        {
            // The match must be exact, so ".mpeg2" does not match ".mpeg".
            if (t.ToLower() == f.Extension.ToLower())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The two-second wait runs while Animazioni zooms and darkens the screen; aniPlay is cleared
    /// half a second after PLAY so the screen fades back.
    /// </summary>
    IEnumerator StartPlay(string url)
    {
        // Time-based waits depend on Time.timeScale, which Start sets to 1.
        yield return new WaitForSeconds(2f);
        MOCORE.PLAY(url);
        yield return new WaitForSeconds(0.5f);
        // Clearing aniPlay makes Animazioni fade the overlay out and widen the field of view back
        // to 70.
        aniPlay = false;
    }

    /// <summary>
    /// PlayerPrefs.GetString gives an empty string for a missing key, which Naviga replaces with
    /// the default list.
    /// </summary>
    string CaricaDatiSalvati(string p)
    {
        return PlayerPrefs.GetString(p);
    }

    /// <summary>
    /// Clears the carousel and creates one instance of each MenuItem prefab, spaced Spaziatura
    /// apart starting from the current contatore.
    /// </summary>
    void CreaMenu()
    {
        pulisci();
        foreach (GameObject prefab in MenuItem)
        {
            // These positions are only starting points; Animazioni moves every item toward its
            // slot each frame.
            GameObject i =
               (GameObject)Instantiate(prefab, new Vector3(Spaziatura * contatore, 2, 0), new Quaternion(0, 0, 0, 0));
            i.transform.Rotate(Vector3.up, 60);

            MENU.Add(i);
            contatore++;
        }
    }

    /// <summary>
    /// Order each frame: copy keyboard text into form fields, choose the view from the ready and
    /// demo state, refill lista, read input, then animate.
    /// </summary>
    void Update()
    {
        //AGGIORNO LA RICERCA ALLA TASTIERA DI UNITY
        if (keyboard != null)
        {
            // The keyboard text goes to whichever add-form field lista[selezione_gui] names at
            // this moment.
            if (keyboard.active && lista[selezione_gui].ToString() == "titolo")
            {
                titolo = keyboard.text;
            }
            if (keyboard.active && lista[selezione_gui].ToString() == "urlicona")
            {
                icona = keyboard.text;
            }
            if (keyboard.active && lista[selezione_gui].ToString() == "urldati")
            {
                url = keyboard.text;
            }
        }

        //CONTROLLO SE L'ONE MAIL MI CONFERMA L'ACCESSO E GESTISCO LA VISTA ADEGUATA DI CONSEGUENZA
        if (!glo.isReady)
        {
            // Any view is replaced by WAIT until CheckHaveMac sets glo.isReady.
            VISTA_CORRENTE = VISTE.WAIT;
        }
        if (glo.isReady && VISTA_CORRENTE == VISTE.WAIT)
        {
            VISTA_CORRENTE = VISTE.NESSUNA;
        }

        // GESTIONE STATUS

        if (glo.minuti > 0 && glo.isReady && VISTA_CORRENTE == VISTE.BUY)
        {
            VISTA_CORRENTE = VISTE.NESSUNA;
        }
        // Checked every frame, so an expired, non-activated demo forces BUY whatever overlay was
        // open; the test above lifts it once minutes are above 0 again.
        if (glo.minuti <= 0 && glo.isReady && !glo.isAttivo)
        {
            VISTA_CORRENTE = VISTE.BUY;
        }

        //FINE GESTIONE STATUS
        //CONTROLLO LA PREMSENZA DELLA CASELLA DI RICERCA
        if (showRicerca)
        {
            // While the search box shows, lista is rebuilt to its three names every frame, which
            // replaces any list Naviga set.
            lista.Clear();
            lista.Add("testo");
            lista.Add("ricercabnt");
            lista.Add("nenti");
        }

        // In BUY the list is replaced with the three button names, after the search names above.
        switch (VISTA_CORRENTE)
        {
            case VISTE.BUY:
                lista.Clear();
                lista.Add("aggiorna");
                lista.Add("quit");
                lista.Add("Fortune;-)");
                break;
        }

        // Controlli runs first so that selection changes move the carousel in the same frame.
        Controlli();
        Animazioni();
    }

    /// <summary>
    /// Drives the playback zoom and fade, then lays out every carousel item relative to selezione
    /// and copies the centred item's label.
    /// </summary>
    void Animazioni()
    {


        // Both zoom and fade stop when alpha reaches 1. From 0 that takes 20 frames, in which the
        // field of view drops by 40.
        if (aniPlay && alphaNero < 1f)
        {
            Camera.main.fieldOfView -= 2;
            alphaNero += 0.05f;
        }
        else if (!aniPlay && alphaNero > 0f)
        {
            alphaNero -= 0.05f;
        }

        // Restores the field of view in steps of 2 up to 70 once playback has started.
        if (!aniPlay && Camera.main.fieldOfView < 70)
        {
            Camera.main.fieldOfView += 2;
        }

        // contatore is reused as the running item index here, so it ends each frame equal to
        // MENU.Count.
        contatore = 0;
        foreach (GameObject go in MENU)
        {
            if (selezione > contatore)
            {
                // Items before the selection are placed to the left. With Spaziatura 10 and
                // selezione 2, item 0 goes to x -20 and item 1 to x -10.
                float xpos = (Spaziatura * selezione - contatore * Spaziatura) * -1;
                go.transform.position = Vector3.Lerp(go.transform.position, new Vector3(xpos, 1, transform.position.z), 0.1f);
                go.transform.rotation = Quaternion.Lerp(transform.rotation, new Quaternion(0, 40, 0, 0), 0.1f);

            }
            if (selezione < contatore)
            {
                // Items after the selection are placed to the right; with the same numbers, item 4
                // goes to x 20.
                float xpos = contatore * Spaziatura - Spaziatura * selezione;
                go.transform.position = Vector3.Lerp(go.transform.position, new Vector3(xpos, 1, transform.position.z), 0.1f);
                go.transform.rotation = Quaternion.Lerp(transform.rotation, new Quaternion(0, -40, 0, 0), 0.1f);

            }

            // The selected item sits at x 0, 15 units nearer on z, and gives the bottom label its
            // text.
            if (contatore == selezione)
            {
                label = go.GetComponent<Modulo>().LABEL;

                // Lerp with 0.1 each frame covers a tenth of the remaining distance, so items ease
                // into place.
                go.transform.position = Vector3.Lerp(go.transform.position, new Vector3(0, 1, transform.position.z - 15), 0.1f);
                go.transform.rotation = Quaternion.Lerp(transform.rotation, new Quaternion(0, 5000, 0, 0), 0.1f);


            }
            contatore++;
        }
    }

    /// <summary>
    /// Moves the selection one item forward, stopping at the last item, but only when no overlay is
    /// open. In the add form it steps the module option instead.
    /// </summary>
    void avanti()
    {
        if (selezione < MENU.Count - 1 && VISTA_CORRENTE == VISTE.NESSUNA)
        {
            selezione++;
        }
        // nmod can go past 2 here; Controlli puts it back to 0.
        if (VISTA_CORRENTE == VISTE.ADD_URL)
        {
            nmod++;
        }
    }
    /// <summary>
    /// Mirror of avanti: one item back, stopping at 0, or one module option back in the add form.
    /// </summary>
    void indietro()
    {
        //FORMATTO FISSO I PARAMETRI PER UNA EVENTUALE MOBILITA
        if (selezione > 0 && VISTA_CORRENTE == VISTE.NESSUNA)
        {
            // Stops at the first item.
            selezione--;
        }
        if (VISTA_CORRENTE == VISTE.ADD_URL)
        {
            nmod--;
        }
    }

    /// <summary>
    /// Handles pointer taps and swipes first, then keyboard and gamepad buttons. Many branches
    /// index lista[selezione_gui], so they depend on Update having filled it.
    /// </summary>
    void Controlli()
    {
        //POSIZIONE DEL MOUSE DA TOUCH 
        bool avvenuto = false;
        // A touch counts as a tap on its Began phase; a mouse counts as a tap on button release.
        bool iniziato = false;
        Vector2 dito;
        // Screen coordinates have their origin at the bottom, while GUI rectangles use the top, so
        // y is flipped to Screen.height minus y.
        if (Input.touchCount > 0)
        {
            dito = new Vector2(Input.GetTouch(0).position.x, Screen.height - Input.GetTouch(0).position.y);
            if (Input.GetTouch(0).phase == TouchPhase.Began) iniziato = true;
            if (Input.GetTouch(0).phase == TouchPhase.Moved) avvenuto = true;
        }
        else
        {
            // With a mouse, avvenuto is always true, so moving the mouse even without a button
            // held updates posx and can scroll the carousel.
            dito = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            avvenuto = true;
            if (Input.GetMouseButtonUp(0)) iniziato = true;
        }

        // The hint icons drawn in OnGUI can also be tapped: O opens, A goes back, and Y opens the
        // keyboard for the search field.
        if (posizione_O.Contains(dito) && iniziato)
        {
            selezionato();
        }
        if (posizione_A.Contains(dito) && iniziato)
        {
            Back();
        }
        // Y only opens the keyboard when the search box shows and focus is on its text field.
        if (posizione_Y.Contains(dito) && iniziato && showRicerca && lista[selezione_gui].ToString() == "testo")
        {
            keyboard = TouchScreenKeyboard.Open(stringa_ricerca, TouchScreenKeyboardType.Default, false, false, false, true);
        }


        if (avvenuto)
        {
            posx = dito.x;
        }

        // Swipe paging. The threshold is Screen.width / MENU.Count - 1 in integer pixels, for
        // example 800 / 5 - 1 = 159. Moving right by more than that steps back, moving left steps
        // forward, and StartXpos is reset at each step so one long drag can step several times.
        if (MENU.Count > 0)
        {
            // Guarded by the test above, since MENU.Count is the divisor.
            if (posx - StartXpos > Screen.width / MENU.Count - 1)
            {
                StartXpos = posx;
                indietro();
            }

            if (StartXpos - posx > Screen.width / MENU.Count - 1)
            {
                StartXpos = posx;
                avanti();
            }
        }
        //FINE DEL CONTROLLO SU TOUCH
        if (nmod > 2 || nmod < 0)
        {
            // Makes the three module options wrap around: 3 becomes 0, and so does -1.
            nmod = 0;
        }
        //GESTISCO I CONTROLLI SU TASTIERA E SU GAMEPAD
        if (Input.GetKeyDown(KeyCode.RightArrow) || Input.GetButtonDown("avanti"))
        {
            avanti();
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetButtonDown("indietro"))
        {
            indietro();
        }


        // Down moves through lista and wraps from the last name to the first; from -1 it goes to
        // 0.
        if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetButtonDown("sotto"))
        {
            if (selezione_gui < lista.Count - 1)
            {
                selezione_gui++;
            }
            else
            {
                selezione_gui = 0;
            }
        }
        // Up stops at 0 and does not wrap.
        if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetButtonDown("sopra"))
        {
            if (selezione_gui > 0)
            {
                selezione_gui--;
            }
        }




        // Same as the STOP hint, and only acts while mp3play is playing.
        if (Input.GetKeyUp(KeyCode.U) || Input.GetButtonUp("U"))
        {
            if (MP3CLASS.isPlay)
            {
                MP3CLASS.Stop();
            }
        }
        // Puts focus on the search text field and opens the keyboard with the current search text.
        if (Input.GetKeyUp(KeyCode.Y) || Input.GetButtonUp("Y"))
        {
            if (showRicerca)
            {
                selezione_gui = 0;
                if (lista[selezione_gui].ToString() == "testo")
                {
                    keyboard = TouchScreenKeyboard.Open(stringa_ricerca, TouchScreenKeyboardType.Default, false, false, false, true);
                }
            }
        }
        if (Input.GetKeyUp(KeyCode.Return) || Input.GetButtonUp("O"))
        {
            //gestione generiche
            if (showRicerca)
            {
                // The search controls take the confirm press first, and the early returns stop the
                // view actions below from also firing.
                if (lista[selezione_gui].ToString() == "ricercabnt")
                {
                    Ricerca();
                    return;
                }
                if (lista[selezione_gui].ToString() == "testo")
                {
                    selezione_gui = 0;
                    keyboard = TouchScreenKeyboard.Open(stringa_ricerca, TouchScreenKeyboardType.Default, false, false, false, true);
                    return;
                }
            }


            // gestione a seconda delle viste
            if (VISTA_CORRENTE == VISTE.NESSUNA)
            {
                // In the plain carousel, confirm opens the centred item.
                selezionato();
                return;
            }
            // The BUY actions are matched by name, the same three names Update puts in lista.
            if (VISTA_CORRENTE == VISTE.BUY)
            {
                if (lista[selezione_gui].ToString() == "aggiorna")
                {
                    MOCORE.getInfo();
                }
                if (lista[selezione_gui].ToString() == "quit")
                {
                    Application.Quit();
                }
                if (lista[selezione_gui].ToString() == "Fortune;-)")
                {
                    glo.NEGOZIO.LanciaAcquistoOUYA("mega_one_deluxe_ouya");
                }
            }
            // In the add form, confirm on a text field opens the keyboard with that field's text;
            // Update then copies the typing back.
            if (VISTA_CORRENTE == VISTE.ADD_URL)
            {
                if (lista[selezione_gui].ToString() == "titolo")
                {
                    keyboard = TouchScreenKeyboard.Open(titolo, TouchScreenKeyboardType.Default, false, false, false, true);
                }
                if (lista[selezione_gui].ToString() == "urlicona")
                {
                    keyboard = TouchScreenKeyboard.Open(icona, TouchScreenKeyboardType.Default, false, false, false, true);
                }
                if (lista[selezione_gui].ToString() == "urldati")
                {
                    keyboard = TouchScreenKeyboard.Open(url, TouchScreenKeyboardType.Default, false, false, false, true);
                }
                // Back runs after the save attempt whatever its result, as with the SALVA button.
                if (lista[selezione_gui].ToString() == "salva")
                {
                    AggiungiAllaSorgente();
                    Back();
                }
                if (lista[selezione_gui].ToString() == "annulla")
                {
                    VISTA_CORRENTE = VISTE.NESSUNA;
                }
            }
            // The info actions are matched by the names Naviga listed for SHOW_INFO.
            if (VISTA_CORRENTE == VISTE.INFO)
            {
                if (lista[selezione_gui].ToString() == "reset")
                {
                    Reset();
                }
                if (lista[selezione_gui].ToString() == "termini")
                {
                    Application.OpenURL("http://www.talsatro.example/contratto_software.htm");
                }
                if (lista[selezione_gui].ToString() == "privacy")
                {
                    Application.OpenURL("http://www.talsatro.example/sito/privacy.aspx");
                }
                if (lista[selezione_gui].ToString() == "dmca")
                {
                    Application.OpenURL("http://www.talsatro.example/dmca.html");
                }
                if (lista[selezione_gui].ToString() == "fortune:-)")
                {
                    glo.NEGOZIO.LanciaAcquistoOUYA("mega_one_deluxe_ouya");
                }
                if (lista[selezione_gui].ToString() == "aggiorna")
                {
                    MOCORE.getInfo();
                }
            }

        }

        // The back key first stops MOCORE playback when only the root entry is left, then acts by
        // view. The BUY and WAIT views ignore it.
        if (Input.GetKeyDown(KeyCode.Backspace) || Input.GetButtonUp("A"))
        {
            // Back itself does nothing while MOCORE reports playback, so at the root this is the
            // path that stops it.
            if (MOCORE.isPlay() && glo.NAVIGATOR.Count==1)
            {
                MOCORE.STOP();
            }
            // gestione a seconda delle viste
            switch (VISTA_CORRENTE)
            {
                // NESSUNA pops the stack, while the ADD_URL and INFO forms just close, because
                // their entries were already popped in Naviga.
                case VISTE.NESSUNA:
                    Back();
                    break;
                case VISTE.ADD_URL:
                    VISTA_CORRENTE = VISTE.NESSUNA;
                    break;
                case VISTE.INFO:
                    VISTA_CORRENTE = VISTE.NESSUNA;
                    break;
            }
        }
    }

    /// <summary>
    /// Appends one record to the PlayerPrefs string under glo.STRINGA_DA_SALVARE, provided the
    /// title, icon and URL are all non-empty.
    /// </summary>
    private void AggiungiAllaSorgente()
    {
        // An empty field returns with nothing saved and the form still open.
        if (titolo == string.Empty)
        {
            return;
        }
        if (icona.Equals(string.Empty))
        {
            return;
        }
        if (url.Equals(string.Empty))
        {
            return;
        }


        // The form closes only once all three checks have passed.
        VISTA_CORRENTE = VISTE.NESSUNA;

        string dati = PlayerPrefs.GetString(glo.STRINGA_DA_SALVARE);

        // Fields are joined by "#:#" and records end with "#;#", the format GeneraMenu splits. For
        // example "News", "n.png", "feed", "lista" add "News#:#n.png#:#feed#:#lista#;#".
        dati = dati + titolo + "#:#" + icona + "#:#" + url + "#:#" + modulo + "#;#";
        PlayerPrefs.SetString(glo.STRINGA_DA_SALVARE, dati);
        PlayerPrefs.Save();
        titolo = string.Empty;
        icona = string.Empty;
        url = string.Empty;
        // Focus goes back to the first form field, and the emptied fields are ready for the next
        // entry.
        selezione_gui = 0;
    }

    /// <summary>
    /// Destroys every carousel item and any object tagged "elemento", then empties MENU.
    /// </summary>
    void pulisci()
    {
        foreach (GameObject go in MENU)
        {
            Destroy(go);
        }
        // Objects tagged "elemento" are removed even when they are not in MENU.
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("elemento"))
        {
            Destroy(go);
        }
        MENU.Clear();
    }
    /// <summary>
    /// Opens the centred item: LOADING items are ignored, a root item records its index, and the
    /// item's Modulo data is pushed as a new stack entry for Naviga.
    /// </summary>
    public void selezionato()
    {
        Modulo curme = ((GameObject)MENU[selezione]).GetComponent<Modulo>();
        // The hourglass shown while a list loads is expected to report LOADING, so confirming
        // during a load does nothing.
        if (curme._tipo == Modulo.TIPO.LOADING)
        {
            return;
        }
        // Saved so Naviga can put the carousel back on this item when the stack returns to the
        // root.
        if (curme._tipo == Modulo.TIPO.MAIN_MENU)
        {
            selezione_menu = selezione;
        }




        // The next model name travels with the entry; Naviga uses it for SELEZIONE_SORGENTE lists.
        glo.NAVIGATOR.Add(new navInfo()
        {
            nome = curme.LABEL,
            modello = curme.NOME_PROSSIMO_MODELLO,
            TIPO = curme._tipo,
            URL = curme.URL
        });

        Naviga();
    }

    /// <summary>
    /// Downloads url with a "mindata" header, then replaces the carousel, hourglass included, with
    /// items built from the response text.
    /// </summary>
    IEnumerator CaricaDati(string url)
    {
        Hashtable headers = new Hashtable();
        // The header is sent with the value "300".
        headers.Add("mindata", "300");
        WWW www = new WWW(url, null, headers);
        yield return www;
        // The label is cleared so the bottom bar shows nothing until Animazioni writes the new
        // centred item's label.
        label = string.Empty;
        pulisci();
        StartCoroutine(GeneraMenu(www.text));

    }

    /// <summary>
    /// Builds carousel items from text. Feed-looking input goes to GeneraMenuRSS; the text is then
    /// parsed as "#;#"-separated records of "#:#"-separated fields.
    /// </summary>
    IEnumerator GeneraMenu(string dati)
    {
        // Any of the three markers counts as a feed.
        if (dati.Contains("<item>") || dati.Contains("<?xml") || dati.Contains("<rss"))
        {
            GeneraMenuRSS(dati);
            yield return null;
        }
        // sostituisco gli specificatori di comando
        dati = dati.Replace("#;#", "|").Replace("&amp;", "&");
        // "#;#" was turned into "|" and "&amp;" into "&" just above, so each element here is one
        // record.
        string[] righe = dati.Split('|');

        foreach (string rigo in righe)
        {
            try
            {
                string rig = rigo.Replace("#:#", "|");
                string[] valori = rig.Split('|');
                // Records with fewer than four fields are skipped, including the empty piece after
                // the last "#;#".
                if (valori.Length < 4) continue;

                // Every saved record uses the "tv" prefab, and its fourth field picks the type
                // through getTipo. For example "A#:#i.png#:#u#:#lista" becomes a LISTA item
                // labelled "A".
                GameObject go = (GameObject)Instantiate(Resources.Load("tv"));
                Modulo md = go.GetComponent<Modulo>();
                md.name = valori[0];
                md.LABEL = md.name;
                md.ICONA = valori[1];
                md.URL = valori[2];
                md._tipo = getTipo(valori[3]);
                MENU.Add(go);
            }
            catch
            {

            }

        }
        yield return null;
    }

    /// <summary>
    /// Maps the type word of a record to a Modulo.TIPO. "risorsa" opens a source list, as chosen in
    /// the add form, and "link", "lancia" and "tv" all play.
    /// </summary>
    Modulo.TIPO getTipo(string p)
    {
        switch (p)
        {
            case "link":
                return Modulo.TIPO.LANCIA;
            case "lancia":
                return Modulo.TIPO.LANCIA;
            case "tv":
                return Modulo.TIPO.LANCIA;
            case "lista":
                return Modulo.TIPO.LISTA;
            case "sorgente":
                return Modulo.TIPO.SELEZIONE_SORGENTE;
            case "risorsa":
                return Modulo.TIPO.SELEZIONE_SORGENTE;
            case "explorer":
                return Modulo.TIPO.EXPLORER;
            case "main_menu":
                return Modulo.TIPO.MAIN_MENU;
            // Unknown words are played like a link.
            default:
                return Modulo.TIPO.LANCIA;
        }

    }

    /// <summary>
    /// Reads an RSS-style feed with a forward-only reader. Each title element starts a new item
    /// from the nome_modello prefab, the elements after it fill that item, and the item goes into
    /// MENU when an item or media:group element closes.
    /// </summary>
    void GeneraMenuRSS(string dati)
    {
        XmlReaderSettings set = new XmlReaderSettings();
        // With no resolver, external resources named in the XML are not fetched.
        set.XmlResolver = null;
        string current_prop = string.Empty;

        GameObject go =null;
        Modulo md = null;

        // A read error throws out of this method and out of GeneraMenu's coroutine step.
        using (XmlReader reader = XmlReader.Create(new StringReader(dati), set))
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:

                        current_prop = reader.Name;
  
                        switch (current_prop.ToLower())
                        {
                            // A title element always creates a new GameObject, even when no
                            // closing item or media:group follows to add it to MENU.
                            case "title":
                                go = (GameObject)Instantiate(Resources.Load(nome_modello));
                                md = go.GetComponent<Modulo>();
                                md._tipo = Modulo.TIPO.LANCIA;
                                break;
                            // Takes the first attribute as the icon, and only when no icon is set
                            // yet.
                            case "media:thumbnail":
                                if (md.ICONA == string.Empty)
                                {
                                    md.ICONA =reader.GetAttribute(0);
                                }
                                break;
                            case "link":
                                // Expects rel="alternate" as the link's first attribute; the
                                // address is its href.
                                if (reader.AttributeCount > 0 && reader.GetAttribute(0) == "alternate")
                                {
                                    md.URL = reader.GetAttribute("href");
                                }
                                break;
                            case "description":
                                md.ICONA = reader.ReadString();

                                // If no '>' follows, the marker is used instead of a partial
                                // address.
                                if (md.ICONA.Contains("http://") && md.ICONA.Length < 256)
                                {
                                    
                                    md.ICONA = md.ICONA.Substring(md.ICONA.IndexOf("=") + 1);

                                    md.ICONA = md.ICONA.Replace("\"", string.Empty);

                                    md.ICONA = md.ICONA.Contains(">") ? md.ICONA.Substring(0, md.ICONA.IndexOf(">")) : "trovami";
                                }
                                else {
                                    md.ICONA = "trovami";
                                }

                                break;

                        }
                        break;
                    // Text is assigned by the name of the last opened element. A title's text also
                    // renames its GameObject, and a plain link element's text sets the URL.
                    case XmlNodeType.Text:
                        switch (current_prop.ToLower())
                        {
                            case "title":
                                md.LABEL = reader.Value;
                                go.name = md.LABEL;
                                break;
                            case "link":
                                md.URL = reader.Value;
                                break;
                            case "icona":
                                md.ICONA = reader.Value;
                                break;
                        }
                        break;
                    // Closing names are matched case-sensitively. An item without an icon gets the
                    // "trovami" marker before being added.
                    case XmlNodeType.EndElement:
                        switch (reader.Name)
                        {
                            case "media:group":
                                md._tipo = Modulo.TIPO.LANCIA;
                                if (md.ICONA == string.Empty)
                                {
                                   md.ICONA = "trovami"; 
                                }
                                
                                MENU.Add(go);
                                break;
                            case "item":
                                md._tipo = Modulo.TIPO.LANCIA;

                                if (md.ICONA == string.Empty)
                                {
                                    md.ICONA = "trovami";
                                }
                                MENU.Add(go);
                                break;
                        }
                        break;
                }



            }

        }
    }
}
