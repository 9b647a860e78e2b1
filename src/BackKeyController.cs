/*
 * Turns an Escape key release into closing the open popup or, when none is open, activating the
 * exit-game entry's object. Each BackKeyPop entry pairs a popup object with flags for canvas and
 * exit-game; Update closes a popup by invoking the click of its CloseButton's button.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BackKeyPop
{
	public GameObject m_object;
	public bool m_isPuase;
	public bool m_isExitGame;
    public bool m_isCanvas;

}

public class BackKeyController : MonoBehaviour
{
    public List<BackKeyPop> m_objects;

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // The key is ignored while the tile switcher is mid-switch or absent.
            if (TileManager.Instance != null && TileManager.Instance.m_switcher != null && !TileManager.Instance.m_switcher.m_isSwitching)
            {
                // FindIndex returns the first match, so list order sets priority, and all active
                // non-canvas entries are tried before any canvas entry.
                int index = m_objects.FindIndex(x => x.m_object != null && x.m_object.activeSelf && x.m_isCanvas == false);

                if (index >= 0)
                {
                    // Non-canvas entries keep their CloseButton on the first child, and the click
                    // is invoked only while that button is active.
                    if (m_objects[index].m_object.transform.childCount > 0 && m_objects[index].m_object.transform.GetChild(0).GetComponent<CloseButton>() != null && m_objects[index].m_object.transform.GetChild(0).GetComponent<CloseButton>().m_closeBtn != null && m_objects[index].m_object.transform.GetChild(0).GetComponent<CloseButton>().m_closeBtn.gameObject.activeSelf)
                    {
                        m_objects[index].m_object.transform.GetChild(0).GetComponent<CloseButton>().m_closeBtn.onClick.Invoke();
                    }
                }
                else
                {
                    index = m_objects.FindIndex(x => x.m_object != null && x.m_object.activeSelf && x.m_isCanvas == true);

                    if (index >= 0)
                    {
                        if (m_objects[index].m_object.GetComponent<CloseButton>().m_closeBtn != null)
                        {
                            m_objects[index].m_object.GetComponent<CloseButton>().m_closeBtn.onClick.Invoke();
                        }
                    }
                    else
                    {
                        index = m_objects.FindIndex(x => x.m_isExitGame == true);

                        if (index >= 0)
                        {
                            m_objects[index].m_object.SetActive(true);
                        }
                    }
                }
                
            }
        }
    }
}
