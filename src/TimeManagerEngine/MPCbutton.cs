/*
 * Shows a clickable logo button that opens a website in builds where ProjectSettings marks an MPC
 * build. Start reads the URL from fsdata/website.url and two logo textures from fsdata beside the
 * data folder, and hides the object if any step yields nothing. Hover, down, up and click events
 * from the required tk2dUIItem set ButtonState. The setter swaps the material texture and resizes
 * the transform and collider to that texture's pixel size.
 */
using UnityEngine;
using System.Collections;

namespace TimeManagerEngine
{
[RequireComponent(typeof(tk2dUIItem))]
public class MPCbutton : MonoBehaviour
{
	public Material buttonMaterial;
    public Transform buttonTransform;
    public BoxCollider buttonCollider;
    private Texture2D normalState;
    private Texture2D activeState;

	public enum eMPCButtonState
	{
		kNormal,
		kHoverOver,
		kPressed,
		kDisabled,
		kNumStates
	}

    tk2dUIItem uiItem = null;
    eMPCButtonState buttonState = eMPCButtonState.kNormal;
    string website_url = string.Empty;

    Vector3 scale = Vector3.one;

	IEnumerator Start()
	{
        if (wqGlobalSingletonBehaviour<ProjectSettings>.I.isMPC_build == false)
        {
            gameObject.SetActive(false);
            yield break;
        }

        // Each load runs to completion before Start checks its result.
        yield return StartCoroutine(LoadWebsiteUrl());

        if (string.IsNullOrEmpty(website_url))
        {
            gameObject.SetActive(false);
            yield break;
        }

        yield return StartCoroutine(LoadTextures());
        
        if (normalState == null || activeState == null)
        {
            gameObject.SetActive(false);
            yield break;
        }

        // Reassigning the same state runs the setter, so ChangeTexture takes effect now that both
        // textures exist. Earlier changes returned early because the textures were still missing.
        ButtonState = ButtonState;
	}
	
    IEnumerator LoadWebsiteUrl()
    {
        string filePath = "file://" + Application.dataPath + "/../fsdata/website.url";

        // On the macOS player the data folder sits one level deeper, so fsdata is two levels up.
        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            filePath = "file://" + Application.dataPath + "/../../fsdata/website.url";
        }

        string resStrings = string.Empty;
        WWW www = new WWW(filePath);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            resStrings = www.text;
        }

        if (string.IsNullOrEmpty(resStrings) == false)
        {
            // Lines are split on '\n', and the Trim below removes a trailing '\r' left by Windows
            // line endings.
            string[] splitter = resStrings.Split('\n');
            string parameter = string.Empty;

            for (int i = 0; i < splitter.Length; ++i)
            {
                // This takes the text after the first '='. A line with no '=' gives IndexOf -1, so
                // the whole line is kept. For example, "URL = site" yields "site".
                parameter = splitter[i].Substring(splitter[i].IndexOf("=") + 1);
                parameter = parameter.Trim();

                // The first line containing "URL" or "url" wins. If no line does, website_url
                // stays empty and Start hides the button.
                if (splitter[i].Contains("URL") || splitter[i].Contains("url"))
                {
                    website_url = parameter;
                    break;
                }
            }
        }
    }

	IEnumerator LoadTextures()
	{
		string filePath = "file://" + Application.dataPath + "/../fsdata/logo_na.png";

		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			filePath = "file://" + Application.dataPath + "/../../fsdata/logo_na.png";
		}

        WWW www = new WWW(filePath);
        yield return www;

        // A failed load leaves the texture null, and Start then hides the button.
        if (string.IsNullOrEmpty(www.error) && www.texture != null)
        {
            normalState = www.texture;
        }

		// logo_a becomes activeState, the texture shown while hovering.
		filePath = "file://" + Application.dataPath + "/../fsdata/logo_a.png";

		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			filePath = "file://" + Application.dataPath + "/../../fsdata/logo_a.png";
		}

        www = new WWW(filePath);
        yield return www;

        if (string.IsNullOrEmpty(www.error) && www.texture != null)
        {
            activeState = www.texture;
        }
	}

    public eMPCButtonState ButtonState
    {
        get
        {
            return buttonState;
        }
        set
        {
            buttonState = value;
            ChangeTexture();
        }
    }
    
    void OnEnable()
    {
        uiItem = GetComponent<tk2dUIItem>();

        if (uiItem != null)
        {
            uiItem.OnHoverOver += HandleOnHoverOver;
            uiItem.OnHoverOut  += HandleOnHoverOut;
            uiItem.OnDown      += HandleOnDown;
            uiItem.OnUp        += HandleOnUp;
            // Release is handled the same way as Up.
            uiItem.OnRelease   += HandleOnUp;
            uiItem.OnClick     += HandleOnClick;
        }
    }

    void OnDisable()
    {
        // The same handlers added in OnEnable are removed, so they are not subscribed twice after
        // re-enabling.
        uiItem = GetComponent<tk2dUIItem>();

        if (uiItem != null)
        {
            uiItem.OnHoverOver -= HandleOnHoverOver;
            uiItem.OnHoverOut  -= HandleOnHoverOut;
            uiItem.OnDown      -= HandleOnDown;
            uiItem.OnUp        -= HandleOnUp;
            uiItem.OnRelease   -= HandleOnUp;
            uiItem.OnClick     -= HandleOnClick;
        }
    }

    void ChangeTexture()
    {
        // Start sets the state again once both textures have loaded.
        if (normalState == null || activeState == null)
        {
            return;
        }

        uiItem = GetComponent<tk2dUIItem>();

        // The item is turned on first so that leaving kDisabled restores it; only the kDisabled
        // branch turns it off again.
        uiItem.enabled = true;

        if (buttonState == eMPCButtonState.kHoverOver)
        {
            // Scale is the texture's pixel size, with z kept at 1 from Vector3.one. A 128 by 64
            // texture gives a localScale of (128, 64, 1) and the same collider size.
            scale.x = activeState.width;
            scale.y = activeState.height;

            buttonTransform.localScale = scale;
            buttonCollider.size = scale;

            buttonMaterial.mainTexture = activeState;
            uiItem.enabled = true;
        }
        else if (buttonState == eMPCButtonState.kPressed)
        {
            scale.x = normalState.width;
            scale.y = normalState.height;

            buttonTransform.localScale = scale;
            buttonCollider.size = scale;

            buttonMaterial.mainTexture = normalState;
            uiItem.enabled = true;
        }
        else if (buttonState == eMPCButtonState.kDisabled)
        {
            scale.x = normalState.width;
            scale.y = normalState.height;

            buttonTransform.localScale = scale;
            buttonCollider.size = scale;

            buttonMaterial.mainTexture = normalState;
            // The disabled state turns the item off, and the handlers below also leave kDisabled
            // unchanged.
            uiItem.enabled = false;
        }
        else
        {
            scale.x = normalState.width;
            scale.y = normalState.height;

            buttonTransform.localScale = scale;
            buttonCollider.size = scale;

            buttonMaterial.mainTexture = normalState;
        }
    }

    private void HandleOnHoverOut()
    {
        if (ButtonState != eMPCButtonState.kDisabled)
        {
            ButtonState = eMPCButtonState.kNormal;
        }
    }

    private void HandleOnHoverOver()
    {
        if (ButtonState != eMPCButtonState.kDisabled)
        {
            ButtonState = eMPCButtonState.kHoverOver;
        }
    }
    private void HandleOnDown()
    {
        if (ButtonState != eMPCButtonState.kDisabled)
        {
            ButtonState = eMPCButtonState.kPressed;
        }
    }
    private void HandleOnUp()
    {
        if (ButtonState != eMPCButtonState.kDisabled)
        {
            ButtonState = eMPCButtonState.kNormal;
        }
    }

    private void HandleOnClick()
    {
        // The button resets to normal before opening the URL read in Start.
        HandleOnUp();
        Application.OpenURL(website_url);
    }
}
}
