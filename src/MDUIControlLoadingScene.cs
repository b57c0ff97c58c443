/*
 * Loads the scene named in sceneName asynchronously as soon as this screen starts, swapping the
 * logo for the loading view. On Android the payment plugin is set up first. Update copies the load
 * operation's progress into the slider until it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MDUIControlLoadingScene : MDUIControl
{
	public string sceneName;

	public GameObject logoObject;
	public GameObject loadingObject;

	/// <summary>
	/// Shared by the load coroutines, SwitchScene and Update; null until a load starts.
	/// </summary>
	private AsyncOperation async;

	private bool fading;

	public UISlider sliderProgress;

	void Start ()
	{
		StartCoroutine(LoadLevelWithProgress(sceneName));
	}

	/// <summary>
	/// On Android the payment plugin is set up before the game scene loads, with "ShopManager" and
	/// "OnGarraRioCallBack" as its callback target.
	/// </summary>
	IEnumerator LoadLevelWithProgress(string levelToLoad)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			MDMMGarraRio.Instance.Init("ShopManager", "OnGarraRioCallBack");
		}

		logoObject.SetActive(false);
		loadingObject.SetActive(true);

		async = Application.LoadLevelAsync(levelToLoad);
		while (!async.isDone)
		{
			Debug.Log("%: " + async.progress);
			// Yielding the operation resumes the coroutine when loading completes.
			yield return async;
		}
	}

	IEnumerator LoadScene()
	{
		if (sceneName == string.Empty)
		{
			yield break;
		}

		async = Application.LoadLevelAsync(sceneName);
		async.allowSceneActivation = false;
		Debug.Log("start loading");
		yield return async;
	}

	private void SwitchScene()
	{
		Debug.Log("switching");
		if (async != null)
		{
			async.allowSceneActivation = true;
		}
	}

	void Update()
	{
		if (async != null && !async.isDone)
		sliderProgress.sliderValue = async.progress;
	}
}
