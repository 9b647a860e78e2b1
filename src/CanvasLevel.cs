/*
 * Button handler that loads the scene named Editor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CanvasLevel : MonoBehaviour
{
    #region Event
    public void OnGoToEditor()
    {
        SceneManager.LoadScene("Editor");
    }
    #endregion
}
