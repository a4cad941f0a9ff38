using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the scripts that take part in loading a game scene. A script that loads sub-scenes calls
/// RequiresSubSceneLoad in Awake. Each script runs PreLoadStart in Start, then the loaders run
/// their Load coroutine; when no loader is left, IsReady is set and every script gets
/// PostLoadStart, including scripts that start after that.
/// </summary>
public abstract class MellatroMonoBehaviour : MonoBehaviour
{
	static readonly List<MellatroMonoBehaviour> loaders = new List<MellatroMonoBehaviour>();
	static readonly List<MellatroMonoBehaviour> waiting = new List<MellatroMonoBehaviour>();

	bool isLoader;

	/// <summary>True when no sub-scene load is running.</summary>
	public static bool IsReady
	{
		get
		{
			loaders.RemoveAll(l => l == null);
			return loaders.Count == 0;
		}
	}

	protected void RequiresSubSceneLoad()
	{
		if (!isLoader)
		{
			isLoader = true;
			loaders.Add(this);
		}
	}

	protected virtual void PreLoadStart()
	{
	}

	protected virtual IEnumerator Load()
	{
		yield break;
	}

	protected virtual void PostLoadStart()
	{
	}

	void Start()
	{
		PreLoadStart();
		waiting.Add(this);
		if (isLoader)
			StartCoroutine(LoadThenRelease());
		else
			Release();
	}

	IEnumerator LoadThenRelease()
	{
		yield return StartCoroutine(Load());
		loaders.Remove(this);
		Release();
	}

	static void Release()
	{
		if (!IsReady)
			return;
		MellatroMonoBehaviour[] ready = waiting.ToArray();
		waiting.Clear();
		foreach (MellatroMonoBehaviour script in ready)
		{
			if (script != null)
				script.PostLoadStart();
		}
	}
}
