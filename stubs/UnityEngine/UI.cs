/*
 * A plain stand-in for part of the Unity engine: the UI components the scripts set (Graphic,
 * Image, Text, Slider). They only hold their values in public fields so that Instantiate copies
 * them; nothing is laid out or drawn, and Slider does not clamp.
 */
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Slider : Behaviour
    {
        public float value;
        public float minValue;
        public float maxValue = 1f;
    }
}
