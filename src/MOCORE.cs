/*
 * Bridges Unity code to methods on the current Android activity through JNI, for playback control,
 * a device identifier and license lookup. Each public method first calls attacca to attach the
 * thread and refresh the cached activity, then invokes a Java method by name; most catch
 * exceptions and log or return a fallback value. getInfo fills shared fields on glo from the
 * activity's reply and needs glo.mac set beforehand, for example by getMac. When the licenses hold
 * a no-registration entry on one store, getInfo calls Registra, which sends a registration request
 * and then calls getInfo again.
 */
using UnityEngine;
using System.Collections;
using System;
internal static class MOCORE
{
    /// <summary>
    /// Cached activity reference, replaced on every attacca call; null until the first call.
    /// </summary>
    private static AndroidJavaObject activity;
    /// <summary>
    /// Attaches the calling thread to the JVM and reads UnityPlayer.currentActivity inside a pushed
    /// local frame, popping it afterwards; every activity.Call below depends on this running first.
    /// </summary>
    private static void attacca()
    {
        AndroidJNI.AttachCurrentThread();
        AndroidJNI.PushLocalFrame(0);
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJNI.PopLocalFrame(IntPtr.Zero);
    }
    public static void PLAY(string url)
    {
        try
        {
            attacca();
            // Shows the player view before starting playback, a step PLAYMusica leaves out.
            activity.Call("ShowPlayer");
            activity.Call("play", url);
        }
        catch (Exception exc)
        {
            Debug.LogError(string.Format("JNI={0}", exc));
        }
    }
    public static void PLAYMusica(string url)
    {
        try
        {
            attacca();
            activity.Call("play", url);
        }
        catch (Exception exc)
        {
            Debug.LogError(string.Format("JNI={0}", exc));
        }
    }
    public static void STOP()
    {
        try
        {
            attacca();
            activity.Call("HidePlayer");
            activity.Call("Stop");
        }
        catch (Exception exc)
        {
            Debug.LogError(string.Format("JNI={0}", exc));
        }
    }

    public static bool isPlay()
    {
        try
        {
            attacca();
            // Any JNI failure reads as not playing.
            return activity.Call<bool>("isPlay");
        }
        catch (Exception)
        {
            return false;
        }
    }


    public static ArrayList getVideoLinks()
    {
        try
        {
            attacca();
           return activity.Call<ArrayList>("getLinks");
        }
        catch (Exception)
        {
            Debug.LogError("JNI GET VIDEO LINK HTSCAN");
            return null;
        }
    }
    public static string getLink(string url)
    {
        try
        {
            attacca();
            return activity.Call<string>("getVideoLink");            
        }
        catch (Exception)
        {
            Debug.LogError("JNI GET VIDEO LINK PROVIDER");
            return null;
        }
    }

    public static void Minuti()
    {
        try
        {
            attacca();
            glo.minuti = activity.Call<int>("minuti");   
        }
        catch (Exception)
        {
            // -1 marks a failed read, distinct from the 0 and 15 values getInfo assigns.
            glo.minuti = -1;
            Debug.LogError("JNI GET Minuti");
        }
    }
    public static void getMac()
    {
            attacca();
            glo.mac = activity.Call<string>("getMac");
    }
    public static void getInfo()
    {
        try
        {
            // Without an identifier nothing is queried, so the glo fields keep their earlier
            // values.
            if (glo.mac == null) return;
            if (glo.mac == string.Empty) return;
            
            attacca();
            // The reply is read as [mail, identifier, semicolon-separated licenses]; a shorter
            // array throws into the empty catch, possibly after mail and mac were already updated.
            string[] res = activity.Call<string[]>("getInfo", glo.mac);

            glo.mail= res[0];            
            glo.mac = res[1];
            string[] lic = res[2].ToLower().Split(';');
            glo.LICENZE.Clear();
            // Defaults before the loop are 15 minutes and inactive; later entries override earlier
            // ones, so an activating entry followed by senza_licenza ends inactive at 15, while
            // the reverse order ends active at 0.
            glo.minuti = 15;
            glo.isAttivo = false;
            foreach (string l in lic)
            {
                // Empty pieces, such as the one after a trailing semicolon, are kept out of
                // LICENZE.
                if(l!=string.Empty)
                glo.LICENZE.Add(l);

                if(l.ToLower()=="mega_one_deluxe_ouya")
                {
                    glo.isAttivo=true;
                    glo.minuti = 0;
                }

                if (l.ToLower() == "senza_licenza")
                {
                    glo.minuti = 15;
                    glo.isAttivo = false;
                }
                if (l.ToLower() == "no_reg")
                {
                    glo.minuti = 15;
                    glo.isAttivo = false;
                    Debug.Log("NO REGISTRATO");
                    if (glo.STORE.Equals(glo.STORES.OUYA))
                    {
                        // Registra calls getInfo again, so a reply that still lists no_reg leads
                        // here once more.
                        Registra();
                    }
                    
                }
                
            }
        }
        catch { }
        

    }
    public static void Registra()
    {
        Debug.Log("START REG");
        string l = string.Empty;
        // Builds "a;b;" from the stored licenses, but stops at a no_reg entry and sends
        // senza_licenza alone.
        foreach (string s in glo.LICENZE)
        {
            if (s == "no_reg") {
                l = "senza_licenza";
                break;
            }
            l = l + s + ";";
        }
        string r = "isSilent=true&nome=OUYA&cognome=Console&mail=ouya@talsatro.it&id=0000&modello=OUYA&licenze="+WWW.EscapeURL(l)+"&mac="+WWW.EscapeURL(glo.mac);
        Debug.Log("http://www.talsatro.it/reg.aspx?" + r);
        WWW www = new WWW("http://www.talsatro.it/reg.aspx?" + r);
        if (string.IsNullOrEmpty(www.error))
            Debug.Log("REG OK");
        else
            Debug.Log("Errore http --------->" + www.error);

        // Re-reads the licenses so glo reflects the registration.
        getInfo();

    }


}

class videolinks
{
    public string nome;
    public string link;
}
