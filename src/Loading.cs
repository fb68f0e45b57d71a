/*
 * Loads saved data, then the chosen scene in the background, stretching the loading bar meanwhile.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class Loading : MonoBehaviour 
{
    GameObject loadingbar;
    AsyncOperation asynco;

    IEnumerator Start()
    {
        ValberixGames.Load();
        loadingbar = GameObject.Find("LoadingBar");
        asynco = SceneManager.LoadSceneAsync(ValberixGames.scenetoload);
        yield return null;
        while(!asynco.isDone)
        {
            // Unity reports progress only up to 0.9 until the scene activates, so dividing by 0.9
            // fills the bar to 1.
            loadingbar.transform.localScale = new Vector3(asynco.progress / 0.9f, loadingbar.transform.localScale.y, loadingbar.transform.localScale.z);
            yield return null;
        }
    }
}
