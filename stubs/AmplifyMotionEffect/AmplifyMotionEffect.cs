// Stands for Amplify Motion's AmplifyMotionEffect (a camera motion-blur image effect): a component the scripts switch on and off; nothing is rendered.
using UnityEngine;

public class AmplifyMotionEffect : MonoBehaviour
{
}
