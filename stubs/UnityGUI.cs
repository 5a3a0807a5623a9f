// Stand-in for the UnityEngine game engine, part two: its math types, the immediate-mode GUI
// (GUI, GUILayout, GUIStyle), Input and the on-screen keyboard. Nothing is drawn: GUI and GUILayout
// record, frame by frame, the texts they would draw, in order, with the focused control marked
// "> "; buttons return false. Input and the keyboard are fed by the host (example/).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion AngleAxis(float gradi, Vector3 asse)
        {
            double mezzo = gradi * Math.PI / 360;
            float s = (float)Math.Sin(mezzo);
            return new Quaternion(asse.x * s, asse.y * s, asse.z * s, (float)Math.Cos(mezzo));
        }

        /// <summary>Interpolates and normalizes the result, as the engine does.</summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            Quaternion q = new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return n < 1e-6f ? identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    public class Font : Object { }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public Font font;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        static List<string> frame = new List<string>();
        static string prossimo, focus = string.Empty;
        public static Color color = Color.white;

        /// <summary>The texts drawn in the last frame, in order: a label as it is, a button as
        /// [text], a text field as |text|, a toggle as (x) or ( ) text; "> " marks the focus.</summary>
        public static IReadOnlyList<string> Schermo { get; private set; } = new List<string>();

        public static void DrawTexture(Rect posizione, Texture immagine) { }
        public static void Label(Rect posizione, string testo) { frame.Add(testo); }
        public static void Label(Rect posizione, string testo, GUIStyle stile) { frame.Add(testo); }
        /// <summary>
        /// The text always comes back unchanged; in Unity the returned string carries what the user
        /// typed into the field.
        /// </summary>
        public static string TextField(Rect posizione, string testo, GUIStyle stile) { Controllo("|" + testo + "|"); return testo; }
        public static bool Button(Rect posizione, string testo, GUIStyle stile) { Controllo("[" + testo + "]"); return false; }
        public static void SetNextControlName(string nome) { prossimo = nome; }
        public static void FocusControl(string nome) { focus = nome; }
        public static string GetNameOfFocusedControl() { return focus; }

        internal static void Controllo(string testo)
        {
            frame.Add((prossimo != null && prossimo == focus ? "> " : string.Empty) + testo);
            prossimo = null;
        }
        internal static void Inizia() { frame = new List<string>(); }
        internal static void Finisci() { Schermo = frame; }
        internal static void Azzera()
        {
            Schermo = frame = new List<string>();
            focus = string.Empty;
            prossimo = null;
        }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect posizione) { }
        public static void EndArea() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
        public static void FlexibleSpace() { }
        public static void Label(string testo) { GUI.Label(new Rect(), testo); }
        public static string TextField(string testo) { return GUI.TextField(new Rect(), testo, null); }
        public static bool Button(string testo) { return GUI.Button(new Rect(), testo, null); }
        /// <summary>
        /// Returns the value it was given, so a toggle never flips here; Unity's GUILayout.Toggle
        /// returns the new value on the frame it is clicked.
        /// </summary>
        public static bool Toggle(bool valore, string testo)
        {
            GUI.Controllo((valore ? "(x) " : "( ) ") + testo);
            return valore;
        }
    }

    public enum KeyCode { None, Backspace, Return, UpArrow, DownArrow, RightArrow, LeftArrow, U, Y }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Keys the host presses for one frame; no touches, the mouse at (0,0) with no button,
    /// no gamepad buttons.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> premuti = new HashSet<KeyCode>();
        public static int touchCount { get { return 0; } }
        public static Vector3 mousePosition { get { return new Vector3(0, 0, 0); } }
        public static Touch GetTouch(int indice) { throw new ArgumentException("Index out of bounds."); }
        public static bool GetMouseButtonUp(int pulsante) { return false; }
        public static bool GetKeyDown(KeyCode tasto) { return premuti.Contains(tasto); }
        /// <summary>
        /// Reads the same set as GetKeyDown, so a pressed key is both down and up in its one frame;
        /// in Unity GetKeyUp is true only on the frame the key is released.
        /// </summary>
        public static bool GetKeyUp(KeyCode tasto) { return premuti.Contains(tasto); }
        public static bool GetButtonDown(string nome) { return false; }
        public static bool GetButtonUp(string nome) { return false; }
        public static void Premi(KeyCode tasto) { premuti.Add(tasto); }
        internal static void Fine() { premuti.Clear(); }
    }

    public enum TouchScreenKeyboardType { Default }

    /// <summary>Active until the host types a text into it; it then holds that text, stays active
    /// for the next frame and closes.</summary>
    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard aperta;
        bool scritta;
        public string text { get; private set; }
        public bool active { get; private set; }

        /// <summary>
        /// Every argument but text is ignored; in Unity they choose the keyboard type,
        /// autocorrection, multiline, secure and alert modes.
        /// </summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType tipo, bool autocorrection, bool multiline, bool secure, bool alert)
        {
            aperta = new TouchScreenKeyboard { text = text, active = true };
            return aperta;
        }

        public static bool Scrivi(string testo)
        {
            if (aperta == null) return false;
            aperta.text = testo;
            aperta.scritta = true;
            return true;
        }

        internal static void Fine()
        {
            if (aperta == null || !aperta.scritta) return;
            aperta.active = false;
            aperta = null;
        }
    }
}
