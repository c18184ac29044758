// Stand-in for 2D Toolkit's tk2dTextMesh: keeps its text and scale.
using UnityEngine;

public class tk2dTextMesh : BaseMonoBehaviour
{
    [SerializeField] string _text = "";
    [SerializeField] Vector3 _scale = Vector3.one;

    public string text
    {
        get { return _text; }
        set { _text = value ?? ""; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }
}
