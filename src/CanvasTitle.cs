/*
 * Shows the title object for the device's system language when the title screen starts, falling
 * back to English for any other language, and keeps a flag in Static set while the title screen is
 * enabled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CanvasTitle : MonoBehaviour
{
    public GameObject m_titleEn;
    public GameObject m_titleKr;
    public GameObject m_titleJp;
    public GameObject m_titleCn1;
    public GameObject m_titleCn2;

    void Start()
    {
        // Only one title is activated; the others keep whatever active state they had in the
        // scene.
        if (Application.systemLanguage == SystemLanguage.English)
        {
            if (m_titleEn != null)
                m_titleEn.SetActive(true);
        }
        else if (Application.systemLanguage == SystemLanguage.Korean)
        {
            if (m_titleKr != null)
                m_titleKr.SetActive(true);
        }
        else if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            if (m_titleJp != null)
                m_titleJp.SetActive(true);
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            if (m_titleCn1 != null)
                m_titleCn1.SetActive(true);
        }
        else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            if (m_titleCn2 != null)
                m_titleCn2.SetActive(true);
        }
        else
        {
            if (m_titleEn != null)
                m_titleEn.SetActive(true);
        }
    }

    void OnEnable()
    {
        // s_isTitle is true exactly while this component is enabled.
        Static.s_isTitle = true;
    }

    void OnDisable()
    {
        Static.s_isTitle = false;
    }
}
