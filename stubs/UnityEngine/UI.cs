/*
 * A plain stand-in for part of the Unity engine: the UI components the scripts set (Graphic,
 * Image, Text, Slider). They only hold their values; nothing is laid out or drawn. Slider keeps its
 * value between minValue and maxValue, and clamps it again when either bound is set.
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
        float m_Value;
        float m_MinValue;
        float m_MaxValue = 1f;

        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
    }
}
