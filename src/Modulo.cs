using System;
using System.Collections;
using System.IO;
using UnityEngine;

class navInfo{
    public string nome="";
    public string URL="";
    public GameObject item;
    public Transform posCam;
    public string modello="";
    public Modulo.TIPO TIPO;
    public int selezione;
}
public class Modulo : MonoBehaviour {
    public enum TIPO {LISTA,LANCIA,MAIN_MENU,SELEZIONE_SORGENTE,LOADING,ADD,EXPLORER,LANCIA_FILE,SHOW_INFO};
    public TIPO _tipo;
    public string LABEL = "";
    public string URL = "";
    public string ICONA;
    public string NOME_PROSSIMO_MODELLO = "tv";
    private DateTime data;
    void Start () {
        try{
            // Missing or unparsable values fall back to now, which counts as zero days.
            data = DateTime.Parse(PlayerPrefs.GetString("cache",DateTime.Now.ToString()));
        }catch{
            data = DateTime.Now;
        }
            if(ICONA!=null && ICONA!=""){
                StartCoroutine(DownloadIcona(ICONA));
            }
            TimeSpan difference = DateTime.Now - data;
            // Days counts whole days, so the cache lasts until 24 hours pass; Abs also clears it
            // if the clock moved back by a day or more.
            if(Math.Abs(difference.Days) > 0){
                if(new DirectoryInfo("/mnt/sdcard/quadetracache").Exists){
                    new DirectoryInfo("/mnt/sdcard/quadetracache").Delete(true);
                }
            }
            PlayerPrefs.SetString("cache",DateTime.Now.ToString());
    }
    /// <summary>
    /// Example: input "ab" sums to 97+98=195, and LABEL "Hi" appends 72 and 105, giving "19572105".
    /// </summary>
    public string getNome(string input){
        char[] ch = input.ToCharArray();
        int r1=0;
        foreach(char c in ch){
            r1+=Convert.ToInt32(c);
        }
        ch = LABEL.ToCharArray();
        
        string r2 = "";
        foreach(char c in ch){
            r2+=Convert.ToInt32(c);
        }        
        
        return r1.ToString() + r2;    
    }
    
    IEnumerator DownloadIcona(string url_icona){
        string nomefile = "/mnt/sdcard/quadetracache/" + getNome(URL);
        
        
        if(url_icona.Contains("http://")){
            if(!File.Exists(nomefile)){
                WWW www = new WWW(url_icona);        
                yield return www;
                if(www.error == null || www.error =="" ){
                    if(!new DirectoryInfo("/mnt/sdcard/quadetracache/").Exists){
                        new DirectoryInfo("/mnt/sdcard/quadetracache/").Create();
                    }
                    File.WriteAllBytes(nomefile,www.bytes);
                    StartCoroutine(getCache("file://"+nomefile));
                }
            }else{                
                StartCoroutine(getCache("file://"+nomefile));
            }
        }
        if(url_icona == "trovami"){
            StartCoroutine(getLocandina());
        }        
        
    }
    
    IEnumerator getCache(string nomefile){
        WWW www = new WWW(nomefile);
        yield return www;
        // Works on a copy of the current material, and the copy is also kept in glo.MAT.
        Material mt = new Material(transform.FindChild("schermo").renderer.material);
        mt.mainTexture = www.texture;
        transform.FindChild("schermo").renderer.material = mt;
        glo.MAT.Add(mt);
    }
    
    IEnumerator getLocandina () {
        string url = "https://ajax.googleapis.com/ajax/services/search/images?" +
             "&v=2.0&q=" +
             WWW.EscapeURL("locandina film " + LABEL.ToLower().Replace("dvdrip","").Replace("streaming",""));
        WWW www = new WWW (url);
        yield return www;
        string[] righe = www.text.Split(',');
        foreach(string rigo in righe){
            if(rigo.Contains("url") && rigo.Contains(":")){
                ICONA = rigo.Substring(rigo.IndexOf(":")+2);
                ICONA = ICONA.Substring(0,ICONA.IndexOf("\""));
                StartCoroutine(DownloadIcona(ICONA));
                break;
            }
        }
    }

    void OnApplicationQuit(){
        
    }
 }
