// Stand-in for the UnityEngine game engine, part three: WWW downloads and audio. WWW does real
// reads of file:// and http(s):// addresses, at once, sending the headers passed in; AudioSource
// keeps its play state and time in game time, and no sound is made.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Http;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            bytes = new byte[0];
            try
            {
                if (url.StartsWith("file://"))
                {
                    string percorso = url.Substring("file://".Length);
                    bytes = File.ReadAllBytes(File.Exists(percorso) ? percorso : new Uri(url).LocalPath);
                    return;
                }
                HttpRequestMessage richiesta = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) richiesta.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (DictionaryEntry h in headers) richiesta.Headers.TryAddWithoutValidation(h.Key.ToString(), h.Value.ToString());
                HttpResponseMessage risposta = client.Send(richiesta);
                bytes = risposta.Content.ReadAsByteArrayAsync().Result;
                if (!risposta.IsSuccessStatusCode) error = (int)risposta.StatusCode + " " + risposta.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.GetBaseException().Message;
            }
        }

        public bool isDone { get { return true; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return new StreamReader(new MemoryStream(bytes)).ReadToEnd(); } }
        public Texture texture { get { return new Texture { dati = bytes }; } }

        /// <summary>A clip that is ready to play once the download ended without error.</summary>
        public AudioClip GetAudioClip(bool threeD, bool stream) { return new AudioClip { pronta = string.IsNullOrEmpty(error) }; }

        public static string EscapeURL(string testo) { return WebUtility.UrlEncode(testo); }
    }

    public class AudioClip : Object
    {
        internal bool pronta;
        public bool isReadyToPlay { get { return pronta; } }
    }

    public class AudioSource : Behaviour
    {
        float volumeCorrente = 1, trascorso, avvio;
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        /// <summary>Kept within 0..1.</summary>
        public float volume
        {
            get { return volumeCorrente; }
            set { volumeCorrente = Math.Clamp(value, 0f, 1f); }
        }

        /// <summary>Seconds of game time played since Play; a pause keeps it, Stop resets it.</summary>
        public float time { get { return isPlaying ? trascorso + Time.time - avvio : trascorso; } }

        public void Play()
        {
            if (isPlaying || clip == null) return;
            avvio = Time.time;
            isPlaying = true;
        }

        public void Pause()
        {
            trascorso = time;
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            trascorso = 0;
        }
    }

    public class AudioReverbFilter : Behaviour { }
}
