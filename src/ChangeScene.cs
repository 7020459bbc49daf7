using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeScene : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// The scene name must be in the build settings for LoadScene to find it.
    /// </summary>
    public void changeScene(string newScene)
    {
        SceneManager.LoadScene(newScene);
    }
}
