// Stand-in for 2D Toolkit: the UI item, text mesh, text input, sprite animator and camera.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
    public event System.Action OnDown;
    public event System.Action OnUp;
    public event System.Action OnClick;
    public event System.Action OnRelease;
    public event System.Action OnHoverOver;
    public event System.Action OnHoverOut;
    public event System.Action<tk2dUIItem> OnClickUIItem;

    // A press and release over the item, as the UI manager reports a touch; nothing happens while
    // the item is disabled or inactive.
    public void SimulateClick()
    {
        if (!isActiveAndEnabled) return;
        if (OnDown != null) OnDown();
        if (OnUp != null) OnUp();
        if (OnClick != null) OnClick();
        if (OnClickUIItem != null) OnClickUIItem(this);
        if (OnRelease != null) OnRelease();
    }
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;

    // The text and color are applied as they are set.
    public void Commit()
    {
    }
}

public class tk2dUITextInput : MonoBehaviour
{
    public string emptyDisplayText = "";

    public string Text { get; set; } = "";
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public bool Playing { get; private set; }
    public int CurrentFrame { get; private set; }

    public void Play()
    {
        Playing = true;
    }

    public void Stop()
    {
        Playing = false;
    }

    public void SetFrame(int currentFrame)
    {
        CurrentFrame = currentFrame;
    }
}

public class tk2dCamera : MonoBehaviour
{
}
