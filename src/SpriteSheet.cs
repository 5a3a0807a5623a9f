using UnityEngine;

public class SpriteSheet : MonoBehaviour
{
    public int _uvTieX = 1;         //how many tiles does this texture has in X direction
    public int _uvTieY = 1;         //how many tiles does this texture has in Y direction
    public int _fps = 10;            //how many tiles are shown per second
    private Vector2 _size;          //how large is each uv piece
    private Renderer _myRenderer;   //renderer
    private int _lastIndex = -1;    //Optimize. Change uv offset only when u have to

    // Use this for initialization
    void Start()
    {
        // _uvTieX and _uvTieY must be at least 1. Zero makes the tile size infinite and makes the
        // modulo in Update divide by zero.
        _size = new Vector2(1.0f / _uvTieX, 1.0f / _uvTieY); //set size to each UV

        _myRenderer = renderer;
        if (_myRenderer == null)     //without renderer this script will not work
        {
            enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // calculate index
        int index = (int)(Time.timeSinceLevelLoad * _fps) % (_uvTieX * _uvTieY);
        // The index wraps over the tile count. With 2x2 tiles at 10 fps, 1.25 s gives 12 % 4 = 0.
        // The material is only touched when the index changes.
        if (index != _lastIndex)        //Optimize
        {
            int tX = index % _uvTieX; //calculate index in x
            int tY = index / _uvTieX; //calculate index in y



            // UV origin is bottom-left, so rows count down from the top. With 2 rows, tY 0 gives a
            // y offset of 1 - 0.5 - 0 = 0.5.
            Vector2 tiling = new Vector2(tX * _size.x, 1.0f - _size.y - tY * _size.y);

            //change material properties
            _myRenderer.material.SetTextureOffset("_MainTex", tiling);
            _myRenderer.material.SetTextureScale("_MainTex", _size);

            _lastIndex = index;
        }
    }
}
