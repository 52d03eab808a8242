using UnityEngine;

namespace TimeManagerEngine
{
[RequireComponent(typeof(tk2dUIItem))]
public class tk2dSpriteButton : MonoBehaviour
{
	public enum eButtonState
	{
		kNormal,
		kHoverOver,
		kPressed,
		kDisabled,
		kNumStates
	}

    eButtonState buttonState = eButtonState.kNormal;

    /// <summary>
    /// A disabled button turns its tk2dUIItem off, so clicks do nothing.
    /// </summary>
    public eButtonState ButtonState
    {
        get
        {
            return buttonState;
        }
        set
        {
            buttonState = value;
            GetComponent<tk2dUIItem>().enabled = buttonState != eButtonState.kDisabled;
        }
    }
}
}
