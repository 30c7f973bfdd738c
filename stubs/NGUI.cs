// Stand-in for NGUI, the Unity widget kit, which no package registry serves. It is not NGUI: it
// holds only the widget members that GM, Drop and the example call. Widgets keep their values and
// draw nothing; the position tween really moves its object, frame by frame.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = string.Empty;
}

public class UISprite : MonoBehaviour
{
    public string spriteName = string.Empty;
}

public class UICheckbox : MonoBehaviour
{
    public bool isChecked;
}

public class UISlider : MonoBehaviour
{
    public float sliderValue;
}

/// <summary>
/// Moves its object's localPosition from where it was to the target over duration seconds. At the
/// end the tween stops and sends callWhenFinished to eventReceiver, which may begin it again.
/// </summary>
public class TweenPosition : MonoBehaviour
{
    public GameObject eventReceiver;
    public string callWhenFinished;
    private Vector3 From;
    private Vector3 To;
    private float Duration;
    private float Factor;

    /// <summary>
    /// Starts, or restarts, the tween of this object toward pos.
    /// </summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition Tween = go.GetComponent<TweenPosition>();
        if (Tween == null)
        {
            Tween = go.AddComponent<TweenPosition>();
        }
        Tween.From = go.transform.localPosition;
        Tween.To = pos;
        Tween.Duration = duration;
        Tween.Factor = 0;
        Tween.enabled = true;
        return Tween;
    }

    private void Update()
    {
        Factor += Time.deltaTime / Duration;
        if (Factor < 1)
        {
            transform.localPosition = From + (To - From) * Factor;
            return;
        }
        transform.localPosition = To;
        enabled = false;
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
        {
            eventReceiver.SendMessage(callWhenFinished, this);
        }
    }
}
