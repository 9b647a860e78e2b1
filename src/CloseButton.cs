/*
 * Holds a reference to a close button and adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloseButton : MonoBehaviour
{
    public Button m_closeBtn;
}
