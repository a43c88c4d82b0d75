// Stands for Unity Standard Assets' AntialiasingAsPostEffect (a camera anti-aliasing image effect): a component the scripts switch on and off; nothing is rendered.
using UnityEngine;

public class AntialiasingAsPostEffect : MonoBehaviour
{
}
