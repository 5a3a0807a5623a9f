// Stand-in for the engine's Blur camera image effect: a plain behaviour that can be enabled and
// disabled; nothing is drawn.
using UnityEngine;

public class Blur : MonoBehaviour { }
