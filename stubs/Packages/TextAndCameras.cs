// Stand-ins for three engine add-ons: TextMeshPro's texts (TMPro), Cinemachine's camera shake and
// BeautifulTransitions' scale transition. They hold what they are set; nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    // A text in the world.
    public class TextMeshPro : TMP_Text
    {
    }

    // A text on a canvas.
    public class TextMeshProUGUI : TMP_Text
    {
    }
}

namespace Cinemachine
{
    public class CinemachineImpulseSource : MonoBehaviour
    {
        public void GenerateImpulse(Vector3 velocity)
        {
            Engine.Say("camera shake " + velocity);
        }
    }
}

namespace BeautifulTransitions.Scripts.Transitions.Components.GameObject
{
    // Enabled to play its transition.
    public class TransitionScale : MonoBehaviour
    {
    }
}
