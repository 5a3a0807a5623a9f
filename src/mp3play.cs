/*
 * Plays audio streamed from a URL with volume fades and shows elapsed time or errors in testo.
 * StartMp3 sets the clip and a target volume of 1, Stop sets a target of -1, and Update steps the
 * volume toward the target, pausing at silence and starting playback once the clip is ready.
 */
using UnityEngine;

public class mp3play : MonoBehaviour {
    public TextMesh testo;
    AudioSource AS;
    AudioClip ac;
    WWW www;
    float targetVolume;
    public bool isPlay;
    void Awake(){
        testo.text = "";
        AS = GetComponent<AudioSource>();
    }

    public void StartMp3(string url){
        testo.text = "Loading...";
        if(AS.isPlaying){
            AS.Stop();
        }
        GetComponent<AudioReverbFilter>().enabled = false;
        www = new WWW( url );        
        if(www.error != null && www.error != ""){
            testo.text = "Errore :" + www.error;
        }
        testo.text = "...";
        ac = www.GetAudioClip(false,true);
        AS.clip = ac;        
        targetVolume = 1;
    }
    public void Stop(){
        GetComponent<AudioReverbFilter>().enabled = true;
        // Volume cannot go below 0, so -1 marks a fade-out that ends in Stop rather than Pause.
        targetVolume = -1.0F;
    }
    void Update () {
        // At 0.02 per frame, a full fade takes 50 frames.
        if(AS.volume < targetVolume){
            AS.volume+=0.02f;
        }
        if(AS.volume > targetVolume){
            AS.volume-=0.02f;
        }
        if(AS.volume==0)
            AS.Pause();
        if(AS.volume==0 && targetVolume==-1)
            AS.Stop();
        isPlay = AS.isPlaying;
        if(ac == null){
            testo.text = "";
            return;
        }
        if(AS.isPlaying){
            System.TimeSpan span = System.TimeSpan.FromSeconds(AS.time);			
		    testo.text =  string.Format("{0:D2}:{1:D2}",span.Minutes,span.Seconds);			
        }else{
            testo.text = string.IsNullOrEmpty(www.error) ? "" : "Errore :" + www.error;
        }		
        if(ac.isReadyToPlay && targetVolume > 0){
            if(!AS.isPlaying){
                AS.Play();
            }
        }       
    }
}
