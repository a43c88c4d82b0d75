// Stands for Colorful's CC_RadialBlur (a camera image effect): holds the blur amount and centre the scripts set; nothing is rendered.
using UnityEngine;

public class CC_RadialBlur : MonoBehaviour
{
    public float amount = 0.1f;
    public Vector2 center = new Vector2(0.5f, 0.5f);
}
