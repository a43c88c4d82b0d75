// Stands for Marmoset Skyshop's mset.SkyManager (image-based sky lighting): applying the skies is only counted, nothing is rendered.
using UnityEngine;

namespace mset
{
    public class SkyManager : MonoBehaviour
    {
        // How many times the skies were (re)applied, and in which frame the last time.
        private int _appliedCount;
        private int _lastAppliedFrame = -1;

        // Re-applies the global sky to the scene's renderers; forceApply applies even when nothing changed.
        public void EditorApplySkies(bool forceApply)
        {
            _appliedCount++;
            _lastAppliedFrame = Time.frameCount;
        }
    }
}
