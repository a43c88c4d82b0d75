// Stands for SSAO Pro (a camera ambient-occlusion image effect): a component the scripts switch on and off; nothing is rendered.
using UnityEngine;

public class SSAOPro : MonoBehaviour
{
}
