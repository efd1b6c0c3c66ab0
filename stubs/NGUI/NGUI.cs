// Stand-in for the NGUI widget kit (not the kit): widgets keep their state, tweens only time their end.
using System;
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public Color gradientTop = Color.white;
	public Color gradientBottom = Color.white;
}

public class UIProgressBar : MonoBehaviour
{
	public float value;
}

public class UIButton : MonoBehaviour
{
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
}

public class UITexture : MonoBehaviour
{
	public Texture mainTexture;
}

// Plays for duration seconds of real time (paused time too), then calls what the scene wired to its end.
public class UIPlayTween : MonoBehaviour
{
	public float duration;
	public Action onFinished;
	float left = -1f;

	public void Play(bool forward) { left = duration; }

	void Update()
	{
		if (left < 0f) return;
		left -= Engine.FrameTime;
		if (left < 0f && onFinished != null) onFinished();
	}
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }

	// The one camera draws every layer.
	public static Camera FindCameraForLayer(int layer) { return Camera.main; }
}
