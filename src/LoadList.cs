/*
 * One row's toggle, load button, label, and hidden map id and data.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadList : MonoBehaviour
{
    public Toggle m_toggle;
    public Button m_btnLoad;
    public Text m_textMapName;
    
    [HideInInspector]
    public string m_id;
    [HideInInspector]
    public string m_mapData;
}
