// Stand-in for the UnityEngine game engine, the host this machine lacks: objects in a scene,
// components and their life cycle (Awake, Start, Update, OnGUI, OnDestroy), coroutines, Instantiate
// and Destroy, tags, Time, Screen, Camera, renderers, Resources, PlayerPrefs, Application and
// Debug. Only what the scripts in src/ call, plus class Scena, through which the host (example/)
// builds a scene and runs its frames. Nothing is drawn: see UnityGUI.cs for what is recorded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool distrutto;
        string nome;
        public virtual string name { get { return nome; } set { nome = value; } }

        /// <summary>A GameObject is copied with its children, tag, components and their field values;
        /// any other object (a Texture) as it is.</summary>
        public static Object Instantiate(Object originale)
        {
            if (originale == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = originale as GameObject;
            // Anything but a GameObject is a member-wise shallow copy here, so its array and
            // reference fields stay shared with the original, while Unity gives the clone its own
            // data.
            return go == null ? originale.Clona() : Instantiate(go, go.transform.position, go.transform.rotation);
        }

        public static Object Instantiate(Object originale, Vector3 posizione, Quaternion rotazione)
        {
            GameObject copia = ((GameObject)originale).Copia(null);
            copia.transform.position = posizione;
            copia.transform.rotation = rotazione;
            Scena.Sveglia(copia);
            return copia;
        }

        /// <summary>
        /// Destruction happens at once, and a destroyed component stays in its object's list, so
        /// GetComponent still finds it; Unity destroys at the end of the frame and removes the
        /// component.
        /// </summary>
        public static void Destroy(Object o) { if (o != null && !o.distrutto) o.Distruggi(); }
        public static void DestroyImmediate(Object o) { Destroy(o); }
        internal virtual void Distruggi() { distrutto = true; }
        internal Object Clona() { return (Object)MemberwiseClone(); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> componenti = new List<Component>();
        /// <summary>
        /// Any tag is accepted, and FindGameObjectsWithTag gives an empty array for a tag nobody
        /// set, unlike Unity, which throws for a tag that is not defined.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string nome)
        {
            name = nome;
            transform = new Transform();
            transform.gameObject = this;
            componenti.Add(transform);
            Scena.oggetti.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            // As the engine's serializer does, public string fields are never null.
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (f.FieldType == typeof(string) && f.GetValue(c) == null) f.SetValue(c, string.Empty);
            componenti.Add(c);
            if (Scena.avviata && Scena.oggetti.Contains(this)) Scena.Sveglia(c);
            return c;
        }

        public T GetComponent<T>() where T : Component { return componenti.OfType<T>().FirstOrDefault(); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Scena.oggetti.Where(o => o.tag == tag).ToArray();
        }

        internal GameObject Copia(Transform padre)
        {
            GameObject c = new GameObject(name) { tag = tag };
            c.transform.position = transform.position;
            c.transform.rotation = transform.rotation;
            foreach (Component k in componenti.Where(k => !(k is Transform)))
            {
                // Components are cloned member by member, so arrays, lists and references to
                // objects inside the copied hierarchy stay shared with the original, whereas Unity
                // copies serialized arrays and points such references at the copies.
                Component nuovo = (Component)k.Clona();
                nuovo.gameObject = c;
                nuovo.sveglio = nuovo.avviato = false;
                if (nuovo is Renderer) ((Renderer)nuovo).material = new Material(((Renderer)nuovo).material);
                c.componenti.Add(nuovo);
            }
            foreach (Transform figlio in transform.figli) figlio.gameObject.Copia(c.transform);
            if (padre != null) c.transform.parent = padre;
            return c;
        }

        internal override void Distruggi()
        {
            base.Distruggi();
            foreach (Transform figlio in transform.figli.ToArray()) Destroy(figlio.gameObject);
            foreach (Component c in componenti)
            {
                if (c.sveglio) Scena.Invia(c, "OnDestroy");
                c.distrutto = true;
            }
            Scena.oggetti.Remove(this);
        }
    }

    public class Component : Object
    {
        internal bool sveglio, avviato;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: changing it sends no OnEnable or OnDisable, as Unity would.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine at once up to its first yield; the engine resumes it later.</summary>
        public Coroutine StartCoroutine(IEnumerator corpo)
        {
            Coroutine c = new Coroutine { corpo = corpo, padrone = this };
            Scena.routine.Add(c);
            c.Passo();
            return c;
        }
    }

    public class Coroutine
    {
        internal IEnumerator corpo;
        internal MonoBehaviour padrone;
        internal object attesa;
        internal float finoA;
        internal int frame;
        internal bool finita;

        /// <summary>Never in the frame that yielded.</summary>
        internal bool Pronta()
        {
            if (Time.frameCount <= frame) return false;
            if (attesa is WaitForSeconds) return Time.time >= finoA;
            if (attesa is WWW) return ((WWW)attesa).isDone;
            if (attesa is Coroutine) return ((Coroutine)attesa).finita;
            return true;
        }

        internal void Passo()
        {
            try
            {
                finita = !corpo.MoveNext();
            }
            catch (Exception e)
            {
                finita = true;
                Debug.LogError(e);
            }
            if (finita) return;
            attesa = corpo.Current;
            frame = Time.frameCount;
            if (attesa is WaitForSeconds) finoA = Time.time + ((WaitForSeconds)attesa).secondi;
        }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float secondi;
        public WaitForSeconds(float seconds) { secondi = seconds; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> figli = new List<Transform>();
        Transform padre;
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        /// <summary>A child follows its parent in or out of the scene.</summary>
        public Transform parent
        {
            get { return padre; }
            set
            {
                if (padre != null) padre.figli.Remove(this);
                padre = value;
                // A null parent throws NullReferenceException here, unlike Unity, where it moves
                // the object to the scene root.
                padre.figli.Add(this);
                if (!Scena.oggetti.Contains(padre.gameObject)) Scena.Prefab(gameObject);
            }
        }

        /// <summary>
        /// Only a direct child with exactly that name is found; Unity also follows a path such as
        /// a/b.
        /// </summary>
        public Transform FindChild(string nome) { return figli.FirstOrDefault(f => f.gameObject.name == nome); }

        public void Rotate(Vector3 asse, float gradi) { rotation = rotation * Quaternion.AngleAxis(gradi, asse); }
    }

    public class Texture : Object
    {
        /// <summary>The image's bytes, as downloaded; blank placeholder art has none.</summary>
        public byte[] dati;
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public readonly Dictionary<string, Vector2> offset = new Dictionary<string, Vector2>(), scala = new Dictionary<string, Vector2>();
        public Material() { }
        /// <summary>
        /// Only mainTexture is copied, so offsets and scales are lost, unlike Unity's copy
        /// constructor, which copies every property.
        /// </summary>
        public Material(Material origine) { mainTexture = origine.mainTexture; }
        public void SetTextureOffset(string nome, Vector2 valore) { offset[nome] = valore; }
        public void SetTextureScale(string nome, Vector2 valore) { scala[nome] = valore; }
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main
        {
            // Ignores enabled, unlike Unity, which gives the first enabled camera tagged
            // MainCamera.
            get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get { return time; } }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static void SetResolution(int larghezza, int altezza, bool schermoIntero)
        {
            width = larghezza;
            height = altezza;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> contenuto = new Dictionary<string, Object>();
        public static Object Load(string percorso)
        {
            Object o;
            return contenuto.TryGetValue(percorso, out o) ? o : null;
        }
        /// <summary>The host fills the resources: a GameObject given here stays out of the scene.</summary>
        public static void Aggiungi(string percorso, Object o)
        {
            if (o is GameObject) Scena.Prefab((GameObject)o);
            contenuto[percorso] = o;
        }
    }

    /// <summary>Kept in the file PlayerPrefs.json in the working folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> valori;

        static string Percorso { get { return Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.json"); } }

        static Dictionary<string, string> Valori
        {
            get
            {
                if (valori == null)
                    valori = File.Exists(Percorso) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Percorso)) : new Dictionary<string, string>();
                return valori;
            }
        }

        public static string GetString(string chiave) { return GetString(chiave, string.Empty); }
        public static string GetString(string chiave, string predefinito)
        {
            string v;
            return Valori.TryGetValue(chiave, out v) ? v : predefinito;
        }
        public static int GetInt(string chiave, int predefinito)
        {
            int n;
            // Whole numbers are kept as text, so GetInt also reads a key set by SetString; Unity
            // keeps the types apart and gives the default.
            return int.TryParse(GetString(chiave, null), out n) ? n : predefinito;
        }
        public static void SetString(string chiave, string valore) { Valori[chiave] = valore; }
        public static void SetInt(string chiave, int valore) { Valori[chiave] = valore.ToString(); }
        public static void Save() { File.WriteAllText(Percorso, JsonSerializer.Serialize(Valori)); }
        internal static void Azzera() { valori = null; }
    }

    public static class Application
    {
        public static bool chiusa { get; private set; }
        /// <summary>
        /// Only prints the address, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            chiusa = true;
        }
        internal static void Azzera() { chiusa = false; }
    }

    public static class Debug
    {
        public static void Log(object messaggio) { Console.WriteLine(messaggio); }
        public static void LogError(object messaggio) { Console.WriteLine("ERROR: " + messaggio); }
    }

    /// <summary>The host's side of the engine: builds and runs the scene.</summary>
    public static class Scena
    {
        internal static readonly List<GameObject> oggetti = new List<GameObject>();
        internal static readonly List<Coroutine> routine = new List<Coroutine>();
        internal static bool avviata;
        static readonly Dictionary<string, MethodInfo> metodi = new Dictionary<string, MethodInfo>();

        public static GameObject[] Oggetti { get { return oggetti.ToArray(); } }

        /// <summary>Takes an object and its children out of the scene: a template (prefab).</summary>
        public static GameObject Prefab(GameObject go)
        {
            oggetti.Remove(go);
            foreach (Transform figlio in go.transform.figli) Prefab(figlio.gameObject);
            return go;
        }

        /// <summary>Empties the scene and the engine's state, for a new start.</summary>
        public static void Azzera()
        {
            oggetti.Clear();
            routine.Clear();
            Resources.contenuto.Clear();
            avviata = false;
            Time.time = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            PlayerPrefs.Azzera();
            Application.Azzera();
            Input.Fine();
            TouchScreenKeyboard.aperta = null;
            GUI.Azzera();
            AttivitaConsole.Azzera();
            OuyaSDK.Azzera();
        }

        /// <summary>Awake for every component the host put in the scene, after their fields are set.</summary>
        public static void Avvia()
        {
            avviata = true;
            foreach (GameObject o in Oggetti) Sveglia(o);
        }

        public static void Frame(float secondi)
        {
            Time.frameCount++;
            Time.deltaTime = secondi * Time.timeScale;
            Time.time += Time.deltaTime;
            Behaviour[] attivi = oggetti.ToArray().SelectMany(o => o.componenti).OfType<Behaviour>().ToArray();
            foreach (Behaviour b in attivi.Where(b => b.enabled && !b.avviato && !b.distrutto))
            {
                b.avviato = true;
                Invia(b, "Start");
            }
            // No OnEnable, LateUpdate or FixedUpdate is sent, though Unity sends them.
            foreach (Behaviour b in attivi.Where(b => b.enabled && b.avviato && !b.distrutto)) Invia(b, "Update");
            routine.RemoveAll(c => c.finita || c.padrone.distrutto);
            foreach (Coroutine c in routine.ToArray())
                if (!c.finita && !c.padrone.distrutto && c.Pronta()) c.Passo();
            GUI.Inizia();
            // OnGUI is sent once per frame, where Unity sends it for each GUI event, at least a
            // layout and a repaint pass.
            foreach (Behaviour b in oggetti.ToArray().SelectMany(o => o.componenti).OfType<Behaviour>().Where(b => b.enabled && !b.distrutto))
                Invia(b, "OnGUI");
            GUI.Finisci();
            Input.Fine();
            TouchScreenKeyboard.Fine();
        }

        internal static void Sveglia(GameObject go)
        {
            foreach (Component c in go.componenti.ToArray()) Sveglia(c);
            foreach (Transform figlio in go.transform.figli.ToArray()) Sveglia(figlio.gameObject);
        }

        internal static void Sveglia(Component c)
        {
            if (c.sveglio) return;
            c.sveglio = true;
            Invia(c, "Awake");
        }

        /// <summary>Calls a script's message method, private ones included, found by name; as the
        /// engine does, an exception is printed and the frame goes on.</summary>
        internal static void Invia(Component c, string messaggio)
        {
            string chiave = c.GetType().FullName + "." + messaggio;
            MethodInfo m;
            if (!metodi.TryGetValue(chiave, out m))
                metodi[chiave] = m = c.GetType().GetMethod(messaggio, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m == null) return;
            try
            {
                m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + " in " + c.GetType().Name + "." + messaggio + ": " + e.InnerException.Message);
            }
        }
    }
}
