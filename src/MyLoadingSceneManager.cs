using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads a target scene by first showing the loading screen scene, which then loads the target in
/// the background.
/// </summary>
public class MyLoadingSceneManager : MonoBehaviour {

    [Header("Binding")]
    /// The name of the scene to use as a loading screen. This scene should 
    /// be added to the build settings.
    public static string LoadingScreenSceneName="LoadingScreen";

    /// <summary>
    /// Static so the name survives the switch into the loading screen scene.
    /// </summary>
    protected static string _sceneToLoad=string.Empty;
    protected AsyncOperation _asyncOperation;

    /// <summary>
    /// Loads the scene called sceneToLoad, by first loading the loading screen scene, and letting it load the actual scene 
    /// </summary>
    /// <param name="sceneToLoad">Scene to load.</param>
    public static void LoadScene(string sceneToLoad)
    {
        _sceneToLoad = sceneToLoad;
        Application.backgroundLoadingPriority = ThreadPriority.High;
        SceneManager.LoadScene(LoadingScreenSceneName);
    }


	/// <summary>
	/// Starts loading the requested scene, if any
	/// </summary>
	protected virtual void Start () 
    {
		// Opening the loading screen without LoadScene leaves the name empty, and nothing loads.
		if (_sceneToLoad != string.Empty)
		{
			StartCoroutine(LoadAsynchronously());
		}
	}



	/// <summary>
	/// Coroutine that loads the scene whose name is stored in _sceneToLoad, asynchronously
	/// </summary>
	/// <returns>The asynchronously.</returns>
	protected virtual IEnumerator LoadAsynchronously()
	{
		// we start loading the scene
		_asyncOperation = SceneManager.LoadSceneAsync(_sceneToLoad);
		// Activation is held back until memory is freed below.
		_asyncOperation.allowSceneActivation= false;

		// when the load is close to the end
		// we allow the scene to be activated
		while (_asyncOperation.progress < 0.9f)
		{
            // Async loads stop at 0.9 progress while activation is disabled, so this is the last
            // point to wait for.
            yield return null;
		}
        // free some memory
        Resources.UnloadUnusedAssets();
        // Runs before activation, while the old scene is still loaded, which eases the peak memory
        // of the switch.
        System.GC.Collect();
        _asyncOperation.allowSceneActivation= true;
		yield break;

	}

}
